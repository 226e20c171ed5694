/*
 * Drives a companion character's body: sitting down on and getting up from benches, desks, beds,
 * floats, a bicycle and the ground, plus swimming, head, chest and eye aim, mood and pose
 * selection, eating from held or served food, door opening, and footstep and splash sounds. Most
 * posture changes follow one pattern: an entry method sets target_pos, target_rot,
 * target_pos_counter and a sit_state code. FixedUpdate then steers the body toward that target,
 * and when the counter reaches 1 it finishes the change by moving sit_state to its next code.
 * f_initialize must run first, from OnEnable or Start, to cache the components every other method
 * uses. Update manages rigidbody drag and height offsets, LateUpdate adds head, chest and eye
 * offsets on top of the animated pose, and the trigger callbacks switch swimming on and off. The
 * static mood, behavior and sit_state fields are shared with the other cs_* components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.RainMaker;
using UnityEngine.AI;
public class cs_chara : MonoBehaviour 
{
    /// <summary>
    /// Set from FixedUpdate on the tick when mood_counter reaches 0. Priority order is "kiss",
    /// "hungry", "angry", "camera", "overeat", otherwise "std". It is static, so every instance and
    /// class reads the same value.
    /// </summary>
    public static string mood = "std";
    /// <summary>
    /// Movement mode string. This class writes "follow", "wait", "swim", "beachup", "eat", "swing"
    /// and "fw", and restores "walktobench" or "walktospot" after a door pause. Several guards
    /// compare against these exact strings, so a new mode must be added to those checks as well.
    /// </summary>
    public static string behavior = "follow";
    /// <summary>
    /// Posture code. 0 means free standing, and most exits return to it. Entry methods set
    /// transitional codes, and the completion branch in FixedUpdate advances them: 5 becomes 1 or
    /// 9, 8 becomes 6, 15 becomes 11, 14 calls f_ground_down, 2, 7, 12, 21 and 56 return to 0, 51
    /// starts f_swim_up, and 54 becomes 53, 55 or 57. Codes 50 to 56 are the swim and float range
    /// that OnTriggerEnter skips. Code 99 blocks hits, mood changes and pose changes.
    /// </summary>
    public static int sit_state = 0;

    private GameObject obj_player;
    public GameObject pf_ico_alert;
    public Transform head_bone;
    private Transform chest_bone;
    private GameObject gui_main;
    public GameObject obj_h_dummy;
    public GameObject obj_look_target;
    /// <summary>
    /// 1 keeps the head following a look target whose yaw has drifted between 50 and 60 degrees
    /// (hysteresis). A non-zero value also turns on the eye-yaw correction in LateUpdate.
    /// </summary>
    private int look_target_lock = 0;
    private int idle_state = 0; // 0 - normal, with head targeting and random stares; 1 - head bone rotation override; 2 - action overrride
    /// <summary>
    /// Counts 5 down to 0 and then resets to 5, so the mood block in FixedUpdate runs once every
    /// six physics ticks. For example, starting at 5, evaluation happens on the fifth and eleventh
    /// ticks.
    /// </summary>
    private int mood_counter = 5;
    /// <summary>
    /// Physics ticks left before the next idle or feeding decision. At 0, FixedUpdate runs the
    /// food, eating, mood-emotion and idle-gesture block and reloads it: 150 to 249 before a
    /// gesture, 300 to 699 after one, 200 to 219 after a bite, or 230 for reading or hunger.
    /// </summary>
    public int idle_counter = 90;
    /// <summary>
    /// Frames Update waits while the body stands still without the nav agent before it probes the
    /// floor and chooses pinned drag (50) or normal drag (5). f_fix_height resets it to 60 whenever
    /// offsets change.
    /// </summary>
    private int rb_lock_counter = 60;
    /// <summary>
    /// Euler offsets added onto the animated head and chest bones each LateUpdate. The *_current
    /// values ease toward the *_target values at rate 3 per second, so any code can change a target
    /// and the pose blends in.
    /// </summary>
    private Vector3 head_rot_current = new Vector3(0,0,0);
    private Vector3 head_rot_target = new Vector3(0,0,0);
    private Vector3 chest_rot_current = new Vector3(0,0,0);
    private Vector3 chest_rot_target = new Vector3(0,0,0);
    private float action_h_angle = 0f;
    /// <summary>
    /// Eye texture offset actually applied to the eye material. It eases toward eye_target at rate
    /// 6 per second, and the saccade jitter is added on top.
    /// </summary>
    private Vector2 eye_current = new Vector2(0,0);
    private float eye_x_target = 0f;
    /// <summary>
    /// Raw yaw from the character to its look target before the head clamp. LateUpdate uses the
    /// part beyond 20 degrees to turn the eyes further than the head.
    /// </summary>
    private float look_yaw = 0f;
    private Vector2 eye_target = new Vector2(0,0);
    /// <summary>
    /// Random jitter target of up to ±0.025 in each axis, refreshed every 2 or 3 seconds by
    /// f_saccade. eye_saccade_current chases it at rate 15 per second.
    /// </summary>
    private Vector2 eye_saccade_target = new Vector2(0,0);
    private Vector2 eye_saccade_current = new Vector2(0,0);
    /// <summary>
    /// True while date mode has a cursor target. The frame this flips from true to false resets the
    /// look target and the chest, and may switch the "scared" emotion to "surprize".
    /// </summary>
    private bool cursor_track = false;
    /// <summary>
    /// Smoothed value written to the animator float "crouch_speed". It eases toward the
    /// cursor-based target at low dayscore and back toward 0 otherwise.
    /// </summary>
    private float crouch_current = 0f;
    private Material[] body_materials;
    /// <summary>
    /// Seat trigger the character is moving to or sitting on. Entry methods and the completion
    /// branch read its name to choose offsets and next states. It is cleared whenever a completion
    /// leaves sit_state at 0.
    /// </summary>
    public GameObject target_bench;
    public static string[] sit_array = new string[] {
        "trigger_swimring2", // swimring_sit
        "trigger_dolphin",   // dolphin_sit
        "trigger_bicycle",   // bicycle_sit
        "trigger_swing",  // swing sit
        "trigger_saw",    // saw sit
        "trigger_rc",     // rc car sit
        "trigger_bench",  // bench sit
        "trigger_fw",      // fw lab seat
        "trigger_2desk",    // cafe sit
        "trigger_table",    // cafe
        "trigger_2table"    // cafe2  
    };
    /// <summary>
    /// Seats whose occupancy check ignores colliders named obj_player or pf_pillow, so the
    /// character can sit there even when those are present. It is looked up with Array.IndexOf, so
    /// a repeated entry has no extra effect.
    /// </summary>
    public static string[] sit_ignore_array = new string[] {
        "trigger_swimring2", // swimring_sit
        "trigger_dolphin",   // dolphin_sit
        "trigger_bicycle",   // bicycle_sit
        "trigger_rc",     // rc car sit
        "trigger_bench",  // bench sit
        "trigger_fw",      // fw lab seat
        "trigger_2desk",    // cafe sit
        "trigger_table",    // cafe
        "trigger_2table",    // cafe2
        "trigger_bicycle"
    };
    /// <summary>
    /// Physics-tick budget for the current move. FixedUpdate decrements it while above 0. Reaching
    /// 1, or being forced to 1 on arrival, runs the completion branch for sit_state. 0 means no
    /// move is pending, which Update requires before it pins the body.
    /// </summary>
    public int target_pos_counter = 0;
    /// <summary>
    /// Vector3.zero is the "no position" marker. Entry methods set zero when they only need to wait
    /// for an animation, and FixedUpdate neither steers nor snaps while it is zero.
    /// </summary>
    public Vector3 target_pos = Vector3.zero;
    public Quaternion target_rot;
    /// <summary>
    /// Behavior saved by f_wait_door before it switches to "wait". Only "walktobench" and
    /// "walktospot" are restored from it.
    /// </summary>
    private string behavior_rem = "follow";
    /// <summary>
    /// Cycles 0, 1, ..., 25 and back to 0 on each f_ico_spawn call. The repeating icons fire on
    /// value 5, so at most once per 26 calls.
    /// </summary>
    private int ico_spawn_counter = 0;
    /// <summary>
    /// Extra height for shoes, eased between 0 and 0.015 by f_fix_height. Together with
    /// scale_offset it raises the nav agent's baseOffset and lowers the capsule center by the same
    /// amount.
    /// </summary>
    public float shoes_offset = 0f;
    /// <summary>
    /// Capsule center height with no offsets. f_fix_height and f_initialize_reset subtract
    /// shoes_offset and scale_offset from it.
    /// </summary>
    private float caps_center = 0.8f;
    /// <summary>
    /// Seat height correction. It eases toward bscale/2 in seated states and back toward 0 when
    /// standing, so differently sized bodies rest at the right height.
    /// </summary>
    public float scale_offset = 0f;
    /// <summary>
    /// Raycast mask covering every layer except 8, 11, 14 and 15. It is used for ground-flatness,
    /// floor and footstep checks.
    /// </summary>
    private int player_mask = ~(1 << 8 | 1 << 11 | 1 << 14 | 1 << 15);
    /// <summary>
    /// Set to 1 for 0.5 s after a pose switch, so the mood block cannot flip poses on consecutive
    /// evaluations.
    /// </summary>
    private int anim_cooldown = 0;
    public AudioSource audio_src;
    public AudioSource audio_fsteps;
    private AudioClip sfx_bite;
    private AudioClip sfx_sip;
    private AudioClip sfx_impact;
    private AudioClip sfx_splash;
    private AudioClip sfx_fsteps;
    private AudioClip sfx_fsteps1;
    private AudioClip sfx_fsteps2;
    private AudioClip sfx_swim;
    private AudioClip sfx_swim1;
    /// <summary>
    /// Each of these cooldowns is 1 while its coroutine waits and 0 otherwise. If two coroutines
    /// overlap, the earlier one finishing clears the flag early.
    /// </summary>
    private int sfx_cooldown = 0;
    private int ps_cooldown = 0;
    private int action_cooldown = 0;
    private Animator animator_comp;
    private Rigidbody rb_comp;
    private NavMeshAgent navmesh_comp;
    /// <summary>
    /// Reused output of NavMesh.SamplePosition in f_swim_cancel. If sampling fails, its position
    /// keeps the previous value.
    /// </summary>
    private NavMeshHit hit;
    /// <summary>
    /// Body scale copied from cs_customize in f_initialize_reset. Seat, bed and float offsets scale
    /// with it; for example, a bed places the root at bscale/2.2 above the bed, which is 0.5 for
    /// bscale 1.1.
    /// </summary>
    private float bscale;
    /// <summary>
    /// Growing interpolation fraction for the close-range phase of a move. FixedUpdate adds
    /// deltaTime/2 each tick (inside FixedUpdate deltaTime is the fixed step, so 0.01 per tick at
    /// 0.02 s). It is reset to 0 at completion.
    /// </summary>
    private float lerp_time = 0f;
    /// <summary>
    /// Splash particle system created on first need as a child of the character and reused
    /// afterwards.
    /// </summary>
    private GameObject pf_ground_splash;
    /// <summary>
    /// Set by f_bench_up when a swing, saw or horse seat is still tilted. FixedUpdate then eases
    /// the seat base level and retries f_bench_up once it is within 0.1 degrees.
    /// </summary>
    private bool swing_stop = false;
    /// <summary>
    /// Water surface height minus the character's root height, written by OnTriggerStay. Positive
    /// means the feet are under water. Values between 0 and 0.3 give shallow splashes, and values
    /// above swim_depth start swimming.
    /// </summary>
    public float sea_level = 0f;

    /// <summary>
    /// Hands the body over to direct transform placement for seats and beds. The collision mode is
    /// switched to speculative before isKinematic is set, because kinematic bodies do not support
    /// ContinuousDynamic. The null check covers calls made before f_initialize.
    /// </summary>
    public void f_enable_kinematic () {
        if (rb_comp == null)
        {
            return;
        }
        rb_comp.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        rb_comp.isKinematic = true;
        rb_comp.interpolation = RigidbodyInterpolation.None;
    }
    /// <summary>
    /// Returns the body to physics. isKinematic is cleared before ContinuousDynamic is set, which
    /// is the reverse of the enable order for the same reason, and interpolation is turned back on
    /// to smooth rendered motion.
    /// </summary>
    public void f_disable_kinematic () {
        if (rb_comp == null)
        {
            return;
        }
        rb_comp.isKinematic = false;
        rb_comp.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        rb_comp.interpolation = RigidbodyInterpolation.Interpolate;
    }

    /// <summary>
    /// Waits 3 s and then looks for a seat under the character. If the seat's grandparent has a
    /// deep child named trigger_pc, it activates that child's pf_game_flappy. Otherwise it passes
    /// the hold code "90000" to cs_clothes. With no seat, it does nothing.
    /// </summary>
    public IEnumerator f_start_pc ()
    {
        yield return new WaitForSeconds(3f);
        GameObject check_bench = f_check_bench(false);
        if (check_bench == null) {
            yield break;
        }
        Transform trigger_pc = class_deepchild.FindDeepChild(check_bench.transform.parent.parent, "trigger_pc");
        if (trigger_pc != null)
        {
            Transform pf_game = trigger_pc.Find("pf_game_flappy");
            pf_game.gameObject.SetActive(true);
        }
        else {
            this.GetComponent<cs_clothes>().f_change_hold("90000");
        }
    }

    /// <summary>
    /// Blocks repeated splash and swim one-shots for 0.3 s. The swim-sound window in FixedUpdate
    /// depends on it firing only once per stroke.
    /// </summary>
    private IEnumerator f_sfx_cooldown () {
        sfx_cooldown = 1;
        yield return new WaitForSeconds(0.3f);
        sfx_cooldown = 0;
    }
    private IEnumerator f_ps_cooldown (float delay) {
        ps_cooldown = 1;
        yield return new WaitForSeconds(delay);
        ps_cooldown = 0;
    }
    private IEnumerator f_action_cooldown (float delay) {
        action_cooldown = 1;
        yield return new WaitForSeconds(delay);
        action_cooldown = 0;
    }

    private IEnumerator f_anim_cooldown () {
        anim_cooldown = 1;
        yield return new WaitForSeconds(0.5f);
        anim_cooldown = 0;
    }

    /// <summary>
    /// Called each FixedUpdate while sleeping, in kiss mood or overeating. "heart", "bubble" and
    /// "zzz" appear only when the cycling counter equals 5, and then with a 50% chance, scattered
    /// ±0.1 around the head dummy and 0.2 above it. "chuu" spawns on every call, 0.1 ahead of the
    /// head bone and 0.3 above it.
    /// </summary>
    private void f_ico_spawn (string kind) {
        if (ico_spawn_counter < 25) {
            ico_spawn_counter += 1;
        }
        else {
            ico_spawn_counter = 0;
        }
        if (kind == "heart" || kind == "bubble" || kind == "zzz") {
            if (ico_spawn_counter == 5 && UnityEngine.Random.Range(0,2) == 1) {
                GameObject ico_alert;
                ico_alert = Instantiate(pf_ico_alert, new Vector3(obj_h_dummy.transform.position.x + UnityEngine.Random.Range(-0.1f,0.1f), obj_h_dummy.transform.position.y + 0.2f, obj_h_dummy.transform.position.z + UnityEngine.Random.Range(-0.1f,0.1f)), this.transform.rotation);
                ico_alert.GetComponent<cs_ico_alert>().kind = kind;
            }
        }
        if (kind == "chuu") {
            GameObject ico_alert;
            ico_alert = Instantiate(pf_ico_alert, head_bone.transform.forward*0.1f + new Vector3(head_bone.transform.position.x + UnityEngine.Random.Range(-0.1f,0.1f), head_bone.transform.position.y + 0.3f, head_bone.transform.position.z + UnityEngine.Random.Range(-0.1f,0.1f)), this.transform.rotation);
            ico_alert.GetComponent<cs_ico_alert>().kind = kind;
        }
    }

    /// <summary>
    /// Returns the seat if it is free, otherwise null. It probes a 0.35 radius sphere 0.5 above the
    /// seat, skipping layers 0, 1 and 9, so a collider on a float root that f_bench_down moved to
    /// layer 9 is not counted. Any layer-12 collider marks the seat as taken. A collider named
    /// obj_player or pf_pillow also marks it as taken unless the seat is in sit_ignore_array. The
    /// loop does not stop early, but once null is set it stays null.
    /// </summary>
    private GameObject f_check_occupied (GameObject bench_detect) {
        if (bench_detect == null) {
            return null;
        }
        int trigger_layers = ~(1 << 0 | 1 << 1 | 1 << 9);
        GameObject return_bench = bench_detect;

        Collider[] trigger_items = Physics.OverlapSphere(new Vector3(bench_detect.transform.position.x, bench_detect.transform.position.y + 0.5f,  bench_detect.transform.position.z), 0.35f, trigger_layers);
        foreach (Collider trigger_item in trigger_items)
        {
            if (trigger_item.gameObject.name == "obj_player" || trigger_item.gameObject.name == "pf_pillow")
            {
                if (Array.IndexOf(sit_ignore_array, bench_detect.name) == -1) {
                    return_bench = null;
                    continue;
                }
            }
            if (trigger_item.gameObject.layer == 12)
            {
                return_bench = null;
                continue;
            }
        }
        return return_bench;
    }
    /// <summary>
    /// Finds a seat within 0.55 of a point 0.5 above the feet, on all layers, counting tag_bench
    /// colliders and the trigger_table, trigger_2table and trigger_2desk names. If several match,
    /// the last one in the returned array wins. With occupied set to true, a seat found this way is
    /// filtered through f_check_occupied.
    /// </summary>
    public GameObject f_check_bench (bool occupied) {
        Collider[] trigger_items = Physics.OverlapSphere(new Vector3(transform.position.x, transform.position.y + 0.5f,  transform.position.z), 0.55f);
        GameObject bench_check = null;
        foreach (Collider trigger_item in trigger_items)
        {
            if (trigger_item.tag == "tag_bench")
            {
                bench_check = trigger_item.gameObject;
            }
            else if (trigger_item.gameObject.name == "trigger_table" || trigger_item.gameObject.name == "trigger_2table" || trigger_item.gameObject.name == "trigger_2desk") {
                bench_check = trigger_item.gameObject;
            }
        }

        if (occupied && bench_check != null) {
            bench_check = f_check_occupied(bench_check);
        } 
        return bench_check;
    }

    /// <summary>
    /// Puts the character straight into the bed's sleep pose with no walk or lie-down animation. It
    /// refuses while sit_state is 7, 58 or 59, or while a move is pending, so it cannot interrupt
    /// getting up or lying down. The accessory hiding, emotion and kinematic switch match
    /// f_bench_down's bed branch, but here the position is set immediately and the state is 58.
    /// </summary>
    public void f_instant_sleep (GameObject bed) {
        if (sit_state == 7 || sit_state == 58 || sit_state == 59 || target_pos_counter > 0) {
            return;
        }
        behavior = "follow";
        cs_main.walk_spot = null;
        target_pos = Vector3.zero;
        target_pos_counter = 0;
        navmesh_comp.enabled = false;
        this.GetComponent<cs_clothes>().f_hide_hat();
        this.GetComponent<cs_clothes>().f_hide_tail();
        this.GetComponent<cs_clothes>().f_change_hold("0");
        obj_h_dummy.SetActive(false);
        transform.Find("player_projector").GetComponent<Projector>().enabled = false;
        this.GetComponent<cs_customize>().f_emotion("sleep");
        animator_comp.Play("metarig|SleepIdle",0);
        f_enable_kinematic();
        transform.rotation = bed.transform.rotation;
        transform.position = bed.transform.position + bed.transform.up*bscale/2.2f;
        sit_state = 58;
    }

    /// <summary>
    /// Runs after the SleepUp animation starts. It clears navigation targets at once, waits 2.5 s,
    /// then uses state 7 to walk 0.35 forward over 50 ticks, which the completion branch turns into
    /// 0. After 2 more seconds, if the character is standing freely (0), it hands over to
    /// cs_behavior.f_check_apartment.
    /// </summary>
    public IEnumerator f_restore_sleep () {
        behavior = "follow";
        cs_main.walk_spot = null;
        target_pos = Vector3.zero;
        target_pos_counter = 0;
        yield return new WaitForSeconds(2.5f);
        f_disable_kinematic();
        sit_state = 7;
        GetComponent<cs_clothes>().f_restore_hold();
        GetComponent<cs_clothes>().f_restore_hat();
        GetComponent<cs_clothes>().f_restore_tail();
        obj_h_dummy.SetActive(true);
        transform.Find("player_projector").GetComponent<Projector>().enabled = true;
        target_pos = transform.position + transform.forward*0.35f;
        target_pos_counter = 50;
        yield return new WaitForSeconds(2f);
        if (sit_state == 0) {
            GetComponent<cs_behavior>().f_check_apartment();
        }
    }

    /// <summary>
    /// Delayed second leg of a move. f_bench_down's desk branches use it to step sideways first
    /// and, 0.5 s later, into the chair. It resets the counter to 60 and reapplies the given state.
    /// </summary>
    public IEnumerator f_target_pos (Vector3 new_pos, float delay, int new_sit_state) {
        yield return new WaitForSeconds(delay);
        f_disable_kinematic();
        sit_state = new_sit_state;
        target_pos = new_pos;
        target_pos_counter = 60;
    }

    /// <summary>
    /// Starts a straight move to a spot, keeping the current height so only horizontal steering
    /// happens. The nav agent is turned off so it does not fight the rigidbody force applied in
    /// FixedUpdate.
    /// </summary>
    public void f_walkto_spot(Vector3 new_pos, Quaternion new_rot) {
        navmesh_comp.enabled = false;
        target_pos = new Vector3(new_pos.x,transform.position.y,new_pos.z);
        target_rot = new_rot;
        target_pos_counter = 90;
    }
    /// <summary>
    /// Same as f_walkto_spot, but sets state 14, so arrival calls f_ground_down and the character
    /// sits on the ground there.
    /// </summary>
    public void f_walkto_sit(Vector3 new_pos, Quaternion new_rot) {
        navmesh_comp.enabled = false;
        target_pos = new Vector3(new_pos.x,transform.position.y,new_pos.z);
        target_rot = new_rot;
        target_pos_counter = 90;
        sit_state = 14;
    }

    /// <summary>
    /// Pushes the swing while seated. The character's parent is the seat trigger and its
    /// grandparent the swing base body, which gets a 30-unit forward impulse. There is no push if
    /// the character is not parented or its pitch is 50 degrees or more.
    /// </summary>
    public void f_swing() {
        float  x_angle = Mathf.DeltaAngle(transform.rotation.eulerAngles.x, 0);
        if (transform.parent != null && Mathf.Abs(x_angle) < 50f)
        {
            animator_comp.Play("metarig|Swing",0);
            Rigidbody body = transform.parent.transform.parent.GetComponent<Rigidbody>();
            if (body != null) {
                body.isKinematic = false;
                body.AddForce(transform.forward*30f, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Sit/stand toggle. Standing from the ground (11) or from a seat (1, 6, 9, 53, 55, 57, 58)
    /// requires an idle animation. Sitting down from 0 accepts idle, walk or rotate animations, and
    /// chooses a seat if one is nearby, otherwise the ground.
    /// </summary>
    public void f_sit () {
        if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle") && sit_state == 11)
        {
            f_ground_up();
        }
        else if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle") && (sit_state == 1 || sit_state == 6 || sit_state == 9 || sit_state == 53 || sit_state == 55 || sit_state == 57 || sit_state == 58))
        {
            f_bench_up();
        }
        else if ((animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle") || animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_walk") || animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_rotate")) && sit_state == 0)
        {
            GameObject check_bench = f_check_bench(false);
            if (check_bench != null) {
                if (check_bench.name == "trigger_swimring2" || check_bench.name == "trigger_dolphin" || check_bench.name == "trigger_bicycle") {
                    // Floats and the bicycle can tip over, so sitting on them is only allowed
                    // while their up axis is within 15 degrees of world up.
                    float x_angle = Vector3.Angle(Vector3.up, check_bench.transform.up); 

                    if (x_angle < 15f) {
                        f_bench_down();
                    }
                }
                else {
                    f_bench_down();
                }
            }
            else if (sit_state == 0 && Mathf.Abs(sea_level) < 0.1f) {
                // Ground sitting is allowed only out of water (sea_level within 0.1 of 0) and on
                // flat ground, tested by four downward rays from 0.5 above the root, offset 0.5
                // forward, back, right and left.
                Vector3 ray_fw = transform.position + transform.up*0.5f + transform.forward*0.5f;
                Vector3 ray_bw = transform.position + transform.up*0.5f + transform.forward*-0.5f;
                Vector3 ray_r = transform.position + transform.up*0.5f + transform.right*0.5f;
                Vector3 ray_l = transform.position + transform.up*0.5f + transform.right*-0.5f;
                RaycastHit hit_fw;
                RaycastHit hit_bw;
                RaycastHit hit_r;
                RaycastHit hit_l;
                Physics.Raycast(ray_fw, Vector3.down, out hit_fw, 10f, player_mask, QueryTriggerInteraction.Ignore);
                Physics.Raycast(ray_bw, Vector3.down, out hit_bw, 10f, player_mask, QueryTriggerInteraction.Ignore);
                Physics.Raycast(ray_r, Vector3.down, out hit_r, 10f, player_mask, QueryTriggerInteraction.Ignore);
                Physics.Raycast(ray_l, Vector3.down, out hit_l, 10f, player_mask, QueryTriggerInteraction.Ignore);
                // Heights are rounded to millimetres before comparing; for example, 0.1234 and
                // 0.1232 both become 0.123. A ray that misses leaves the hit point at zero, which
                // counts as height 0.
                float height_fw = Mathf.Round(hit_fw.point.y * 1000f) / 1000f;
                float height_bw = Mathf.Round(hit_bw.point.y * 1000f) / 1000f;
                float height_r = Mathf.Round(hit_r.point.y * 1000f) / 1000f;
                float height_l = Mathf.Round(hit_l.point.y * 1000f) / 1000f;
                if (height_fw == height_bw && height_bw == height_r && height_r == height_l) {
                    f_ground_down();
                }
            }
        }
    }
    /// <summary>
    /// Plays the stand-up-from-ground animation and waits 60 ticks without moving (target zero).
    /// State 12 then completes to 0, returning physics and the held item.
    /// </summary>
    public void f_ground_up () {
        audio_src.PlayOneShot(sfx_impact,1f);
        animator_comp.Play("metarig|SitGroundUp",0);
        sit_state = 12;
        target_pos = Vector3.zero;
        target_pos_counter = 60;
    }

    /// <summary>
    /// Leaves the current seat. It first checks guards that may abort: a float in state 55 must be
    /// a swimring moving under 1 m/s, an rc cart in state 9 must be at cart step 0 or 4, and a
    /// tilted swing, saw or horse in state 9 sets swing_stop and waits. Then, per seat name, it
    /// plays a get-up animation and picks an exit point and next state (2, 7, 56 or 59), which the
    /// completion branch later turns back into 0.
    /// </summary>
    public void f_bench_up () {
        target_bench = f_check_bench(false);

        if (target_bench != null)
        {
            // State 55 is the swimring float state reached through f_bench_down's swimring branch.
            if (sit_state == 55) {
                if (target_bench.name != "trigger_swimring" && target_bench.name != "trigger_swimring2") {
                    return;
                }
                if (transform.parent.parent.GetComponent<Rigidbody>().velocity.magnitude > 1f) {
                    return;
                }
            }
            if (sit_state == 9 && transform.parent != null && target_bench.name == "trigger_rc")
            {
                int tmp_cart_step = target_bench.transform.parent.parent.GetComponent<cs_cart>().cart_step;
                if (tmp_cart_step != 0 && tmp_cart_step != 4) {
                    return;
                }
            }
            // DeltaAngle maps the seat pitch into -180..180; for example, eulerAngles.x 359.95
            // gives 0.05, which passes the 0.1 degree tolerance.
            float x_angle = Mathf.DeltaAngle(target_bench.transform.eulerAngles.x, 0);
            if (sit_state == 9 && Mathf.Abs(x_angle) > 0.1f)
            {
                if (target_bench.name == "trigger_saw" || target_bench.name == "trigger_horse" || target_bench.name == "trigger_swing") {
                    swing_stop = true;
                    return;
                }
            }
            
            // Hands the seat's parent body back to physics and wakes it, because sitting on swings
            // and saws made it kinematic. Floats are skipped here because their own branches
            // manage them.
            if (target_bench.transform.parent != null)
            {
                Rigidbody rb = target_bench.transform.parent.GetComponent<Rigidbody>();
                if (rb != null && target_bench.name != "trigger_swimring2" && target_bench.name != "trigger_dolphin")
                {
                    rb.isKinematic = false;
                    rb.WakeUp(); 
                }
            }
            audio_src.PlayOneShot(sfx_impact,1f);
            // Desk exits move back out sideways, mirroring the two-step approach in f_bench_down:
            // left-hand desks move -0.7 along the character's right axis, right-hand desks +0.7,
            // and both move 0.53 back from the desk front.
            if (target_bench.name == "trigger_desk" || target_bench.name == "trigger_sdesk") {
                animator_comp.Play("metarig|SitCafeUp",0);
                target_pos = new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.right * -0.7f + target_bench.transform.forward * -0.53f;
                sit_state = 7;
            }
            else if (target_bench.name == "trigger_bed") {
                // The bed exit delegates the rest to f_restore_sleep, and state 59 blocks
                // f_instant_sleep during the transition.
                animator_comp.Play("metarig|SleepUp",0);
                target_rot = target_bench.transform.rotation;
                target_pos = target_bench.transform.position + target_bench.transform.up*bscale/2.2f ;
                sit_state = 59;
                this.GetComponent<cs_customize>().f_reset_emotion(0);
                StartCoroutine(f_restore_sleep());
            }
            else if (target_bench.name == "trigger_deskr" || target_bench.name == "trigger_sdeskr") {
                animator_comp.Play("metarig|SitCafeUp",0);
                target_pos = new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.right * 0.7f + target_bench.transform.forward * -0.53f;
                sit_state = 7;
            }
            else if (target_bench.name == "trigger_2desk" || target_bench.name == "trigger_2table") {
                animator_comp.Play("metarig|SitCafeUp",0);
                target_pos = new Vector3(transform.position.x, transform.position.y, transform.position.z) + transform.right * 0.9f + transform.forward * -0.2f;
                sit_state = 7;
            }
            else if (target_bench.name == "trigger_deck")
            {
                animator_comp.CrossFade("metarig|SitDeckUp",0.3f,0);
                this.GetComponent<cs_customize>().f_reset_emotion(0);
                target_pos = transform.position + transform.right * 0.8f + transform.forward * 0.5f;
                sit_state = 56;  
            }
            else if (target_bench.name == "trigger_swimring2")
            {
                // Looks for a clear landing spot: 1.1 to the right, then 1.1 to the left, each 0.6
                // up and tested with a 0.5 radius sphere, and otherwise straight up 0.5 as a last
                // resort.
                int ray_layer = ~(1 << 9 | 1 << 11 | 1 << 14 | 1 << 15);
                target_pos = transform.position + transform.right * 1.1f + transform.up * 0.6f;
                bool hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                if (hit_obs) {
                    target_pos = transform.position + transform.right * -1.1f + transform.up * 0.6f;
                    hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                }
                if (hit_obs) {
                    target_pos = transform.position + Vector3.up * 0.5f;
                }
                // If the player is not also riding the float (no obj_player child), its density,
                // layer and drag are restored to their unoccupied values.
                if (target_bench.transform.parent.Find("obj_player") == null) {
                    target_bench.transform.parent.GetComponent<Buoyancy>().f_new_density(450f);
                    target_bench.transform.parent.gameObject.layer = 0;
                    target_bench.transform.parent.GetComponent<Rigidbody>().drag = 3f;
                    target_bench.transform.parent.GetComponent<Rigidbody>().angularDrag = 3f;
                }
                animator_comp.Play("metarig|SwimringUp",0);
                target_bench.transform.parent.GetComponent<Buoyancy>().f_splash();
                target_rot = target_bench.transform.rotation;
                sit_state = 56;  
            }
            else if (target_bench.name == "trigger_dolphin")
            {
                int ray_layer = ~(1 << 9 | 1 << 11 | 1 << 14 | 1 << 15);
                target_pos = transform.position + transform.right * 1.1f + transform.up * 0.6f;
                bool hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                if (hit_obs) {
                    target_pos = transform.position + transform.right * -1.1f + transform.up * 0.6f;
                    hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                }
                if (hit_obs) {
                    target_pos = transform.position + Vector3.up * 0.5f;
                }
                if (target_bench.transform.parent.Find("obj_player") == null) {
                    target_bench.transform.parent.GetComponent<Buoyancy>().f_new_density(150f);
                    target_bench.transform.parent.gameObject.layer = 0;
                }
                sit_state = 56; 
                animator_comp.Play("metarig|SitDolphinUp",0);
                this.GetComponent<cs_customize>().f_emotion("std");
                target_bench.transform.parent.GetComponent<Buoyancy>().f_splash();
                target_rot = transform.rotation;
            }
            else if (target_bench.name == "trigger_bicycle")
            {
                // The bicycle checks four exits in order (0.5 behind, 0.7 right, 0.7 left, 1.25
                // ahead), each tested with a 0.5 sphere, and falls back to 0.5 straight up. This
                // mask also excludes layer 8, which the float masks keep.
                int ray_layer = ~(1 << 8 | 1 << 9 | 1 << 11 | 1 << 14 | 1 << 15);
                target_pos = transform.position + transform.forward * -0.5f + transform.up * 0.6f;
                bool hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                if (hit_obs) {
                    target_pos = transform.position + transform.right * 0.7f + transform.up * 0.6f;
                    hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                }
                if (hit_obs) {
                    target_pos = transform.position + transform.right * -0.7f + transform.up * 0.6f;
                    hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                }
                if (hit_obs) {
                    target_pos = transform.position + transform.forward * 1.25f + transform.up * 0.6f;
                    hit_obs = Physics.CheckSphere(target_pos, 0.5f, ray_layer, QueryTriggerInteraction.Ignore);
                }
                if (hit_obs) {
                    target_pos = transform.position + Vector3.up * 0.5f;
                }
                // The bicycle reuses the saw get-up animation and state 2, which completes back to
                // 0 with physics restored.
                sit_state = 2; 
                animator_comp.Play("metarig|SitSawUp",0);
                this.GetComponent<cs_customize>().f_emotion("std");
                target_rot = transform.rotation;
            }
            else if (target_bench.name == "trigger_saw") {
                animator_comp.Play("metarig|SitSawUp",0);
                target_pos = transform.position + transform.forward * -0.6f;
                sit_state = 2;  
            }
            else if (target_bench.name == "trigger_horse") {
                animator_comp.Play("metarig|SitSawUp",0);
                target_pos = transform.position + transform.forward * -0.85f;
                sit_state = 2;  
            }
            else {
                sit_state = 2;
                animator_comp.Play("metarig|SitBenchUp",0);
                target_pos = transform.position + transform.forward * 0.4f;
            }
            // Swing and bed exits keep the body kinematic here. For the bed, f_restore_sleep
            // re-enables physics after 2.5 s. For the swing, the state 2 completion does it.
            if (target_bench.name != "trigger_swing" && target_bench.name != "trigger_bed") {
                f_disable_kinematic();
            }
            // The ride seat stays parented, so the character keeps moving with the ride while
            // stepping off. Every other exit unparents immediately.
            if (target_bench.name != "trigger_fw") {
                transform.parent = null;
            }
            
            // Each successful exit gets 60 ticks to reach its exit point before the completion
            // branch forces the final snap.
            target_pos_counter = 60;
        }
        else {
            // When no seat is found, the ground stand-up is used, except in the float and swing
            // states (55, 9), where standing in place would drop the character.
            if (sit_state != 55 && sit_state != 9) {
                f_ground_up();
            }
        }
    }
    /// <summary>
    /// Sits on the ground. When called from standing (0), the held item blocks it if its
    /// five-character id or three-character category prefix appears in cs_main.sit_disallow. For
    /// example, "12345/100/3" is checked as "12345" and "123". Arrivals through state 14 skip this
    /// check. The target is zero, so the completion at 60 ticks turns state 15 into 11.
    /// </summary>
    public void f_ground_down () {
        string equip_check = cs_main.girls[cs_main.player.gfref].equip[8].ToString();
        if (equip_check != "0") {
            if (equip_check.Length > 5) {
                equip_check = equip_check.Substring(0,5);
            }
            string food_category = equip_check.Substring(0,3);
            if (sit_state == 0) {
                if (System.Array.IndexOf(cs_main.sit_disallow, equip_check) > -1 || System.Array.IndexOf(cs_main.sit_disallow, food_category) > -1) {
                    return;
                }
            }
        }
        navmesh_comp.enabled = false;
        audio_src.PlayOneShot(sfx_impact,1f);
        animator_comp.Play("metarig|SitGround",0);
        sit_state = 15;
        target_pos = Vector3.zero;
        target_pos_counter = 60;
        // Sitting at the table bench spot also drops the held item.
        if (cs_main.bench_spot != null && cs_main.bench_spot.name == "trigger_table") {
            GetComponent<cs_clothes>().f_change_hold("0");
        }
    }

    /// <summary>
    /// Sits on an unoccupied seat in range. Each seat name sets an animation, an exact seat pose
    /// (scaled by bscale where height matters), a tick budget and a state: 5 for benches, swings,
    /// saws and chairs (later 1 or 9), 8 for desks (later 6), 54 for floats and the deck (later 53,
    /// 55 or 57), 58 for the bed, and 14 for the table (later a ground sit). With no free seat, it
    /// restores the held item and resets walk behaviors.
    /// </summary>
    public void f_bench_down () {
        target_bench = f_check_bench(true);

        if (target_bench != null)
        {
            // A bed is refused while cs_main.player.timecount is below 15.
            if (target_bench.name == "trigger_bed" && cs_main.player.timecount < 15f) {
                return;
            }
            target_pos = Vector3.zero;
            Transform cs_spot = target_bench.transform.Find("trigger_cspot");
            // Swings and saws are levelled to yaw-only rotation and frozen, so the character lands
            // on a still seat. Continuous mode is switched before freezing, as in
            // f_enable_kinematic.
            if (target_bench.name == "trigger_swing" || target_bench.name == "trigger_saw") {
                Rigidbody rb = target_bench.transform.parent.GetComponent<Rigidbody>();
                if (rb != null) {
                    float cur_y_r = target_bench.transform.parent.transform.rotation.eulerAngles.y;
                    target_bench.transform.parent.transform.rotation = Quaternion.Euler(0,cur_y_r,0);
                    rb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                    rb.isKinematic = true;
                }
            }
            // A float that is neither floating on water nor already frozen cannot be mounted.
            if (target_bench.name == "trigger_swimring" || target_bench.name == "trigger_swimring2" || target_bench.name == "trigger_dolphin") {
                if (!target_bench.transform.parent.GetComponent<Buoyancy>().water_float && !target_bench.transform.parent.GetComponent<Rigidbody>().isKinematic) {
                    return;
                }
            }

            navmesh_comp.enabled = false;
            if (target_bench.name != "trigger_table") {
                audio_src.PlayOneShot(sfx_impact,1f);
            }
            // The tail is hidden except on seats where it stays visible: bench, swing, saw, horse,
            // dolphin, table and bicycle.
            if (target_bench.name != "trigger_bench" && target_bench.name != "trigger_swing" && target_bench.name != "trigger_saw" && target_bench.name != "trigger_horse" && target_bench.name != "trigger_dolphin" && target_bench.name != "trigger_table" && target_bench.name != "trigger_bicycle") {
                this.GetComponent<cs_clothes>().f_hide_tail();
            }
            if (target_bench.name == "trigger_table" && cs_spot != null) {
                target_pos = cs_spot.position;
                target_rot = cs_spot.rotation;
                target_pos_counter = 90;
                sit_state = 14;
            }
            else if (target_bench.name == "trigger_bed") {
                this.GetComponent<cs_clothes>().f_hide_hat();
                this.GetComponent<cs_clothes>().f_hide_tail();
                this.GetComponent<cs_clothes>().f_change_hold("0");
                obj_h_dummy.SetActive(false);
                transform.Find("player_projector").GetComponent<Projector>().enabled = false;
                this.GetComponent<cs_customize>().f_emotion("sleep");
                animator_comp.Play("metarig|Sleep",0);
                f_enable_kinematic();
                target_rot = target_bench.transform.rotation;
                target_pos = target_bench.transform.position + target_bench.transform.up*bscale/2.2f;
                target_pos_counter = 90;
                sit_state = 58;
            }
            else if (target_bench.name == "trigger_desk" || target_bench.name == "trigger_sdesk") {
                this.GetComponent<cs_clothes>().f_change_hold("0");

                animator_comp.Play("metarig|SitCafe",0);
                // Desk seating is done in two legs. The first leg goes 0.7 beside the desk at the
                // current height. f_target_pos then moves into the chair 0.5 s later at 0.53 -
                // bscale/3 in front; for example, bscale 0.9 gives 0.23. The 120-tick budget
                // covers the first leg, and the second leg gets a fresh 60.
                target_pos = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.right * -0.7f ;
                target_rot = target_bench.transform.rotation;
                Vector3 target_pos2 = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.forward * 0.53f - target_bench.transform.forward * bscale/3f;
                StartCoroutine(f_target_pos(target_pos2, 0.5f, 8));
                target_pos_counter = 120;
                sit_state = 8;
            }
            else if (target_bench.name == "trigger_deskr" || target_bench.name == "trigger_sdeskr") {
                this.GetComponent<cs_clothes>().f_change_hold("0");

                animator_comp.Play("metarig|SitCafe",0);
                target_pos = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.right * 0.7f ;
                target_rot = target_bench.transform.rotation;
                Vector3 target_pos2 = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.forward * 0.53f - target_bench.transform.forward * bscale/3f;
                StartCoroutine(f_target_pos(target_pos2, 0.5f, 8));
                target_pos_counter = 120;
                sit_state = 8;
            }
            else if (target_bench.name == "trigger_2desk" || target_bench.name == "trigger_2table") {
                this.GetComponent<cs_clothes>().f_change_hold("0");

                animator_comp.Play("metarig|SitCafe",0);
                target_pos = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.forward * 1.05f;
                // Two-person desks seat the character on the far side at 1.05, facing back toward
                // the desk (yaw minus 180 degrees).
                target_rot = Quaternion.Euler(new Vector3(0,target_bench.transform.rotation.eulerAngles.y - 180f,0));
                target_pos_counter = 90;
                sit_state = 8;
            }
            else if (target_bench.name == "trigger_deck")
            {
                // The deck parents the character to the trigger so it moves with the deck, and
                // sets the emotion to "sleep". Arrival turns 54 into 53, which the idle and icon
                // code treat as sleeping.
                f_enable_kinematic();
                this.GetComponent<cs_customize>().f_emotion("sleep");
                animator_comp.Play("metarig|SitDeck",0);
                transform.parent = target_bench.transform;
                target_pos = target_bench.transform.position + target_bench.transform.up*bscale/3f;
                target_rot = target_bench.transform.rotation;
                target_pos_counter = 90;
                sit_state = 54;
            }
            else if (target_bench.name == "trigger_swimring2")
            {
                // While occupied, the float root goes to layer 9, which f_check_occupied ignores.
                // f_bench_up restores layer 0 if the player is not aboard.
                target_bench.transform.parent.gameObject.layer = 9;
                target_bench.transform.parent.GetComponent<Buoyancy>().f_splash_delay(0.5f);

                transform.parent = target_bench.transform;
                f_enable_kinematic();
                this.GetComponent<cs_clothes>().f_change_hold("0");
                animator_comp.Play("metarig|Swimring",0);
                target_rot = target_bench.transform.rotation;
                target_pos = target_bench.transform.position + target_bench.transform.forward*0.4f + target_bench.transform.up*bscale/2.8f;
                target_pos_counter = 90;
                sit_state = 54;
            }
            else if (target_bench.name == "trigger_dolphin")
            {
                target_bench.transform.parent.gameObject.layer = 9;
                target_bench.transform.parent.GetComponent<Buoyancy>().f_splash_delay(0.5f);

                transform.parent = target_bench.transform;
                f_enable_kinematic();
                this.GetComponent<cs_clothes>().f_change_hold("0");
                animator_comp.Play("metarig|SitDolphin",0);
                target_rot = target_bench.transform.rotation;
                // The dolphin and bicycle seat poses combine fixed offsets with bscale terms so
                // larger bodies sit higher and further forward. FixedUpdate recomputes the same
                // expressions each tick in state 54 so the character follows the moving seat.
                target_pos = target_bench.transform.position + target_bench.transform.up*-0.27f + target_bench.transform.up*bscale/2f + target_bench.transform.forward*-0.35f + target_bench.transform.forward*bscale/4f;
                target_pos_counter = 90;
                sit_state = 54;
            }
            else if (target_bench.name == "trigger_bicycle")
            {
                transform.parent = target_bench.transform;
                f_enable_kinematic();
                this.GetComponent<cs_clothes>().f_change_hold("0");
                animator_comp.Play("metarig|SitDolphin",0);
                target_rot = target_bench.transform.rotation;
                target_pos = target_bench.transform.position + target_bench.transform.up*-0.14f + target_bench.transform.up*bscale/2f + target_bench.transform.forward*-0.36f + target_bench.transform.forward*bscale/3f;
                target_pos_counter = 90;
                sit_state = 54;
            }
            else if (target_bench.name == "trigger_swing") {
                this.GetComponent<cs_clothes>().f_change_hold("0");
                f_enable_kinematic();
                target_pos = target_bench.transform.position + target_bench.transform.up*bscale/2.1f - target_bench.transform.forward*bscale/3f;
                target_rot = target_bench.transform.rotation;
                animator_comp.Play("metarig|SitBench",0);
                target_pos_counter = 90;
                sit_state = 5;
            }
            else if (target_bench.name == "trigger_saw" || target_bench.name == "trigger_horse") {
                this.GetComponent<cs_clothes>().f_change_hold("0");
                f_enable_kinematic();
                animator_comp.Play("metarig|SitSaw",0);
                target_pos = target_bench.transform.position + target_bench.transform.up*bscale/2f + target_bench.transform.forward*bscale/8f;
                target_rot = target_bench.transform.rotation;
                target_pos_counter = 90;
                sit_state = 5;
            }
            else if (target_bench.name == "trigger_rc") {
                target_pos = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.forward * 0.28f + target_bench.transform.right * 0.55f;
                target_rot = target_bench.transform.rotation;
                this.GetComponent<cs_clothes>().f_change_hold("0");
                animator_comp.Play("metarig|SitBench",0);
                target_pos_counter = 90;
                sit_state = 5;
            }
            else if (target_bench.name == "trigger_chair") {
                target_pos = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.forward * 0.28f;
                target_rot = target_bench.transform.rotation;
                animator_comp.Play("metarig|SitBench",0);
                target_pos_counter = 90;
                sit_state = 5;
            }
            else if (target_bench.name == "trigger_fw" && cs_spot != null) {
                target_pos = cs_spot.transform.position;
                target_rot = cs_spot.transform.rotation;
                animator_comp.Play("metarig|SitBench",0);
                target_pos_counter = 90;
                sit_state = 5;
            }
            else if (target_bench.name == "trigger_bench") {
                target_pos = new Vector3(target_bench.transform.position.x, transform.position.y, target_bench.transform.position.z) + target_bench.transform.forward * 0.28f + target_bench.transform.right * -0.8f;
                target_rot = target_bench.transform.rotation;
                animator_comp.Play("metarig|SitBench",0);
                target_pos_counter = 90;
                sit_state = 5;
            }
        }
        else {
            // Reached when f_check_bench finds no free seat, including when called from the state
            // 5 completion path through f_fw_warp.
            this.GetComponent<cs_clothes>().f_restore_hold();
            if (behavior == "walktospot" || behavior == "walktobench" || behavior == "wait") {
                behavior = "follow";
            }
            sit_state = 0;
        }
    }

    /// <summary>
    /// Shuffles sideways along a bench by dist along the character's right axis over 30 ticks. It
    /// uses state 5 so the completion re-runs the occupancy check and settles back into 1.
    /// </summary>
    public void f_bench_move (float dist) {
        if (sit_state == 1)
        {
            animator_comp.Play("metarig|SitMove",0);
            target_pos = transform.position + transform.right * dist;
            sit_state = 5;
            target_pos_counter = 30;
        }
    }

    /// <summary>
    /// Swings a racket at a ball. It does nothing during the action cooldown. It waits 0.3 s for
    /// the swing animation, then, if the ball is still active, places it 1 up and 1 forward, clears
    /// its velocity and applies an impulse of dir × 20 × force. The 1 s cooldown starts only when
    /// the ball was hit.
    /// </summary>
    public IEnumerator f_tennis_use (GameObject tennis_ball, float force, Vector3 dir) {
        if (action_cooldown != 0)
        {
            yield break;
        }

        animator_comp.Play("metarig|RHandNone",2);
        animator_comp.Play("metarig|UseTennis",4);
        yield return new WaitForSeconds(0.3f);
        AudioClip sfx_tennis = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_tennis;
        audio_src.PlayOneShot(sfx_tennis,1f);

        if (tennis_ball.activeInHierarchy)
        {
            tennis_ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
            tennis_ball.transform.position = this.transform.position + this.transform.up*1.0f + this.transform.forward*1.0f;
            tennis_ball.GetComponent<Rigidbody>().AddForce(dir*20f*force,ForceMode.Impulse);
            tennis_ball.GetComponent<AudioSource>().Play();
            StartCoroutine(f_action_cooldown(1f));
        }
    }

    /// <summary>
    /// Plays the hand gesture on animator layer 3 only for one-hand holds while standing (0) or in
    /// state 99.
    /// </summary>
    public void f_hand () {
        string held_object_name = "none";
        if (GetComponent<cs_clothes>().obj_hold != null)
        {
            held_object_name = GetComponent<cs_clothes>().obj_hold.name;
        }
        if ((sit_state == 0 || sit_state == 99) && System.Array.IndexOf(cs_main.holds_onehand, held_object_name) > -1)
        {
            animator_comp.CrossFade("metarig|Hand",0.3f,3);
        }
    }
    /// <summary>
    /// Sets idle_state 2 so LateUpdate's look-target code leaves the 10 degree downward head tilt
    /// in place while eating.
    /// </summary>
    public void f_hand_eat () {
        animator_comp.CrossFade("metarig|HandEat",0.3f,3);
        idle_state = 2;
        head_rot_target = new Vector3(10,0,0);
    }

    /// <summary>
    /// Catch reaction while standing with a one-hand hold. There is no movement (target zero), and
    /// state 21 returns to 0 after 30 ticks.
    /// </summary>
    public void f_catch () {
        string held_object_name = "none";
        if (GetComponent<cs_clothes>().obj_hold != null)
        {
            held_object_name = GetComponent<cs_clothes>().obj_hold.name;
        }
        if (sit_state == 0 && System.Array.IndexOf(cs_main.holds_onehand, held_object_name) > -1)
        {
            sit_state = 21;
            target_pos = Vector3.zero;
            target_pos_counter = 30;
            animator_comp.Play("metarig|SitCatch",0);
        }
    }

    /// <summary>
    /// Runs for the object's lifetime, picking a new jitter target after an integer delay of 2 or 3
    /// s (the integer Random.Range excludes 4). Started once by f_initialize.
    /// </summary>
    IEnumerator f_saccade()
    {
        while (true)
        {
            int delay = UnityEngine.Random.Range(2,4);
            yield return new WaitForSeconds(delay);
            float eye_h = UnityEngine.Random.Range(-0.025f,0.025f);
            float eye_v = UnityEngine.Random.Range(-0.025f,0.025f);
            eye_saccade_target = new Vector2(eye_h,eye_v);
        }
    }

    /// <summary>
    /// Starts an idle gesture by choosing head and chest offsets and setting idle_state 1 so
    /// LateUpdate does not replace them. Integer Random.Range calls exclude their upper bound. The
    /// eyes follow the head at 1/200 of its angles; for example, a head yaw of 12 gives an eye
    /// offset of 0.06.
    /// </summary>
    public void f_idle_begin (string kind) {
        idle_state = 1; 
        // In date mode it aborts while the right mouse button drags the camera, and otherwise
        // picks between a head tilt and a head turn.
        if (cs_main.gui_state == "date") {
            if (cs_camera.mouse_rb_active) {
                idle_state = 0;
                return;
            }
            if (head_rot_target != Vector3.zero) {
                head_rot_target = new Vector3(0,0,0);
                chest_rot_target = new Vector3(0,0,0);
            }
            // Tilt gesture: head roll of ±3 to 5 degrees. Half the time the chest also leans 6 to
            // 11 degrees forward while the head pitches back by half of that; for example, chest 8
            // gives head -4.
            if (UnityEngine.Random.Range(0,2) == 0) {
                // heads shake
                head_rot_target = new Vector3(0, 0,0);
                head_rot_target.z = UnityEngine.Random.Range(3,6);
                if (UnityEngine.Random.Range(0,2) == 0) {
                    head_rot_target.z = head_rot_target.z * -1f;
                }
                chest_rot_target = new Vector3(0, 0,0);
                if (UnityEngine.Random.Range(0,2) == 0) {
                    chest_rot_target = new Vector3(UnityEngine.Random.Range(6,12), 0,0);
                    head_rot_target.x = -1f*chest_rot_target.x/2f;
                }
            }
            else {
                head_rot_target = new Vector3(UnityEngine.Random.Range(0,12), UnityEngine.Random.Range(3,8),0);
                
                if (UnityEngine.Random.Range(0,2) == 0) {
                    head_rot_target.y = head_rot_target.y*-1f;
                }
                // Turn gesture: the chest yaws twice as far as the head in the opposite direction;
                // for example, head y 5 gives chest y -10.
                chest_rot_target = new Vector3(0, -2f*head_rot_target.y, 0);
            }
        }
        else if (kind == "sleep") {
            // Sleep gestures only turn the head -2 to 1 degrees, and the chest follows at two
            // thirds of that.
            head_rot_target = new Vector3(0,UnityEngine.Random.Range(-2,2),0);
            chest_rot_target = new Vector3(0,head_rot_target.y/1.5f,0);
        }
        else {
            // Free gestures cover pitch -12 to 11 and yaw -15 to 14. The "head" kind (used in
            // state 13) leaves the chest target unchanged.
            head_rot_target = new Vector3(UnityEngine.Random.Range(-12,12), UnityEngine.Random.Range(-15,15),0); 
            if (kind != "head") {
                chest_rot_target = new Vector3(0,head_rot_target.y/1.5f,0);
            }
        }
        eye_target = new Vector2(head_rot_target.y/200,head_rot_target.x/200);
    }
    public void f_idle_stop () {
        idle_state = 0; 
        head_rot_target = new Vector3(0,0,0);
        chest_rot_target = new Vector3(0,0,0);
        eye_target = new Vector2(0,0);
    }
    public IEnumerator f_idle_stop_delay (float delay) {
        yield return new WaitForSeconds(delay);
        f_idle_stop();
    }

    /// <summary>
    /// Runs on each idle expiry in player mode 0. Food and drink each drop by 0.02, clamped to the
    /// range -50 to 150, and the stats panel is refreshed if it is open.
    /// </summary>
    private void f_food_decrease () {
        float food_delta = 0.02f;
        float drink_delta = 0.02f;
        cs_main.girls[cs_main.player.gfref].food = Mathf.Clamp(cs_main.girls[cs_main.player.gfref].food-food_delta,-50f,150f);
        cs_main.girls[cs_main.player.gfref].drink = Mathf.Clamp(cs_main.girls[cs_main.player.gfref].drink-drink_delta,-50f,150f);
        if (cs_main.gui_state == "stats_chara") {
            cs_main.gui_ref.GetComponent<cs_main>().f_chara_stats();
        }
    }

    /// <summary>
    /// Delayed feedback for one bite or sip of tmp_food (codes shaped "id/uses/count"; "0" means
    /// none). It waits 0.7 s for category 330 and 1 s otherwise, plays a sip for 300 or a bite for
    /// 310 and 330, spawns a food icon with the five-character id parented to the character, and
    /// passes the full code to f_food_effect.
    /// </summary>
    private IEnumerator f_ico_alert(string tmp_food){
        if (tmp_food != "0") {
            string food_full = tmp_food;
            if (tmp_food.Length > 5) {
                tmp_food = tmp_food.Substring(0,5);
            }
            string tmp_food_category = tmp_food.Substring(0,3);

            if (tmp_food_category == "330")
            {
                yield return new WaitForSeconds(0.7f);
            }
            else {
                yield return new WaitForSeconds(1f);
            }
            if (tmp_food_category == "300") {
                audio_src.PlayOneShot(sfx_sip,1f);
            }
            else if (tmp_food_category == "310" || tmp_food_category == "330") {
                audio_src.PlayOneShot(sfx_bite,1f);
            }

            GameObject obj_ico_alert;
            obj_ico_alert = Instantiate(pf_ico_alert, new Vector3(obj_h_dummy.transform.position.x, obj_h_dummy.transform.position.y + 0.3f, obj_h_dummy.transform.position.z), transform.rotation);
            obj_ico_alert.transform.parent = this.transform;
            obj_ico_alert.GetComponent<cs_ico_alert>().item_id = tmp_food;
            obj_ico_alert.GetComponent<cs_ico_alert>().kind = "food";
            cs_main.gui_ref.GetComponent<cs_main>().f_food_effect(food_full,1);
        }
    }
   
   /// <summary>
   /// Pauses the character for 1 s while a door swings. Only the walk-to behaviors are resumed
   /// afterwards, and the nav agent is re-enabled only if the body is not kinematic, since a
   /// kinematic body is seated.
   /// </summary>
   public IEnumerator f_wait_door () {
        behavior_rem = behavior;
        behavior = "wait";
        navmesh_comp.enabled = false;
        yield return new WaitForSeconds(1f);
        if (behavior_rem == "walktobench" || behavior_rem == "walktospot") {
            behavior = behavior_rem;
        }
        else {
            behavior = "follow";
        }
        // f_navmesh_enable is in cs_behavior. Skipping it while kinematic keeps the agent off for
        // seated states.
        if (!GetComponent<Rigidbody>().isKinematic) {
            GetComponent<cs_behavior>().f_navmesh_enable();
        }
   }

    public void f_rb_reset () {
        transform.parent = null;
        f_disable_kinematic();
    }

    /// <summary>
    /// Boards the ride the player is parented to. It resets physics, disables collisions between
    /// layers 8 and 11 for the whole physics scene, teleports to 0.3 in front of the ride's
    /// trigger_fw/trigger_cspot, parents to the ride, and calls f_bench_down, which finds
    /// trigger_fw and seats the character at that spot.
    /// </summary>
    public void f_fw_warp () {
        if (obj_player.transform.parent != null) {
            sit_state = 0;
            f_rb_reset();
            animator_comp.Play("metarig|AAAIdle", 0);
            navmesh_comp.enabled = false;
            behavior = "fw";
            Physics.IgnoreLayerCollision(8, 11, true);
            Transform tmp_fw = obj_player.transform.parent;
            Transform tmp_cspot = tmp_fw.transform.Find("trigger_fw/trigger_cspot");
            cs_main.walk_spot = tmp_cspot.gameObject;
            transform.position = tmp_cspot.position + tmp_cspot.forward*0.3f;
            transform.rotation = tmp_cspot.rotation;
            transform.parent = tmp_fw;
            rb_comp.interpolation = RigidbodyInterpolation.None;

            f_bench_down();
        }
    }
    /// <summary>
    /// Leaves the ride by warping to whichever of the ride root's two entrance return spots is
    /// nearer the player. The parent's parent must be the ride root that contains obj_entrance.
    /// </summary>
    public void f_fw_end () {
        if (transform.parent != null) {
            Transform spot_return1 = transform.parent.parent.Find("obj_entrance/return_spot1");
            Transform spot_return2 = transform.parent.parent.Find("obj_entrance/return_spot2");
            if (Vector3.Distance(obj_player.transform.position, spot_return1.position) > Vector3.Distance(obj_player.transform.position, spot_return2.position)) {
                spot_return1 = spot_return2;
            }
            f_spot_warp(spot_return1);
        }
    }
    /// <summary>
    /// Hard-resets onto a spot. The agent's destination is set to the current position before Warp,
    /// so the agent does not resume an old path. States 99 and 13 survive the warp, and every other
    /// state becomes 0.
    /// </summary>
    public void f_spot_warp (Transform return_spot) {
        f_rb_reset();
        animator_comp.Play("metarig|AAAIdle", 0);
        GetComponent<cs_clothes>().f_restore_tail();
        transform.position = return_spot.position;
        GetComponent<cs_behavior>().f_navmesh_enable();
        navmesh_comp.destination = transform.position;
        navmesh_comp.Warp(return_spot.position);
        this.GetComponent<cs_customize>().f_reset_emotion(0);
        behavior = "follow";
        if (sit_state != 99 && sit_state != 13) {
            sit_state = 0;
        }
        target_pos = Vector3.zero;
        target_pos_counter = 0;
    }

    /// <summary>
    /// First step of leaving the water from state 50. The body turns kinematic and rises to
    /// target_bench's trigger_spot plus bscale × 1.5 up over 50 ticks, and state 51 then triggers
    /// f_swim_up on arrival.
    /// </summary>
    public void f_swim_up_pre () {
        if (sit_state == 50) {
            sit_state = 51;
            f_enable_kinematic();
            Transform cs_spot = target_bench.transform.Find("trigger_spot");
            target_rot = cs_spot.transform.rotation;
            target_pos = cs_spot.transform.position + cs_spot.transform.up*bscale*1.5f;
            target_pos_counter = 50;
        }
    }
    /// <summary>
    /// Plays the climb-out, then f_swim_up_after waits for it to finish. If the player stands
    /// within 0.5 of the exit, they are shoved forward with a 200-unit impulse and drag 5 so the
    /// character has room to land.
    /// </summary>
    public void f_swim_up () {
        GetComponent<Buoyancy>().f_splash_delay(0.5f);
        audio_src.PlayOneShot(sfx_splash,1f);
        animator_comp.Play("metarig|SwimUp",0);
        f_enable_kinematic();
        sit_state = 52;
        if (Vector3.Distance(obj_player.transform.position,target_bench.transform.position) < 0.5f) {
            obj_player.GetComponent<Rigidbody>().drag = 5f;
            obj_player.GetComponent<cs_body>().target_pos_counter = 30;
            obj_player.GetComponent<Rigidbody>().AddForce(transform.forward*200f,ForceMode.Impulse);
        }
        StartCoroutine(f_swim_up_after(target_bench.transform.position));
    }

    /// <summary>
    /// Polls every 0.1 s until animation layer 0 passes 99% of its clip. It then clears floating,
    /// places the character at the exit, restores physics, gives the held item back, adds a
    /// 100-unit forward impulse, and switches to "follow" 0.1 s later.
    /// </summary>
    IEnumerator f_swim_up_after (Vector3 exit_pos) {
        while (true) {
            yield return new WaitForSeconds(0.1f);
            if (animator_comp.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.99f)
            {
                GetComponent<Buoyancy>().water_float = false;
                sea_level = 0f;
                sit_state = 0;
                transform.position = exit_pos;
                animator_comp.Play("metarig|AAAIdle",0);
                f_disable_kinematic();
                yield return new WaitForSeconds(0.1f);
                GetComponent<cs_clothes>().f_restore_hold();
                rb_comp.AddForce(transform.forward*100f,ForceMode.Impulse);
                yield return new WaitForSeconds(0.1f);
                behavior = "follow";
                yield break;
            }
            else {
                continue;
            }
        }
    }

    /// <summary>
    /// Enters swimming: drops the held item, splashes once per 0.3 s cooldown, levels the body to
    /// yaw only, unparents and unfreezes it, then pushes down with a 150-unit impulse so it settles
    /// into the water before cs_behavior picks a swim direction.
    /// </summary>
    private void f_swim_down () {
        GetComponent<cs_clothes>().f_change_hold("0");
        if (sfx_cooldown == 0) {
            audio_src.PlayOneShot(sfx_splash,1f);
        }
        StartCoroutine(f_sfx_cooldown());
        StartCoroutine(f_ps_cooldown(0.2f));
        transform.rotation = Quaternion.Euler(new Vector3(0f,transform.rotation.eulerAngles.y,0f));
        f_rb_reset();
        sit_state = 50;
        behavior = "swim";
        navmesh_comp.enabled = false;
        animator_comp.Play("metarig|SwimIdle",0);
        rb_comp.AddForce(transform.up*-150f,ForceMode.Impulse);
        GetComponent<cs_behavior>().f_swim_rand();
    }

    /// <summary>
    /// Leaves swimming in shallow water. sit_state is set to 0 first, so the LateUpdate and
    /// OnTriggerStay conditions that start this coroutine stop firing. After 0.5 s, a "swimup" exit
    /// walks the nav agent to the navmesh point nearest 3 units along world -Z and 1 up (searched
    /// within 2) for 3 s, while a plain "swim" returns to "follow".
    /// </summary>
    IEnumerator f_swim_cancel () {
        sit_state = 0;
        f_rb_reset();
        if (sfx_cooldown == 0) {
            audio_src.PlayOneShot(sfx_splash,1f);
        }
        StartCoroutine(f_sfx_cooldown());
        animator_comp.CrossFade("metarig|AAAIdle",0.2f,0);
        yield return new WaitForSeconds(0.5f);
        GetComponent<cs_clothes>().f_restore_hold();
        if (behavior == "swimup") {
            behavior = "beachup";
            cs_main.walk_spot = target_bench;
            navmesh_comp.enabled = true;
            NavMesh.SamplePosition(transform.position + -1f*Vector3.forward*3f + transform.up*1f, out hit, 2f, NavMesh.AllAreas);
            navmesh_comp.destination = hit.position;
            navmesh_comp.stoppingDistance = 0f;
            yield return new WaitForSeconds(3f);
            behavior = "follow";
        }
        else if (behavior == "swim") {
            behavior = "follow";
        }
    }

    /// <summary>
    /// Called every frame from Update. It eases the seat and shoe offsets and applies them to the
    /// nav agent and capsule when either changes. instant skips the shoe easing.
    /// </summary>
    public void f_fix_height (bool instant) {
        bool offsets_changed = false;
        if (sit_state == 1 || sit_state == 5 || sit_state == 6 || sit_state == 8 || sit_state == 9)
        {
            // Seated states move scale_offset toward bscale/2 by 0.005 per call and snap once
            // within 0.005. For example, bscale 1.0 goes from 0 to 0.5 in 100 frames. Standing (0)
            // eases it back to 0, and other states leave it as it is.
            if (scale_offset != bscale/2f) {
                if (scale_offset > bscale/2f) {
                    scale_offset -= 0.005f;
                }
                else if (scale_offset < bscale/2f) {
                    scale_offset += 0.005f;
                }
                if (Mathf.Abs(scale_offset - bscale/2f) < 0.005) {
                    scale_offset = bscale/2f;
                }
                offsets_changed = true;
            }
        }
        else if (sit_state == 0)
        {
            if (scale_offset > 0) {
                scale_offset -= 0.005f;
                if (scale_offset < 0f) {
                    scale_offset = 0f;
                }
                offsets_changed = true;
            }
        }

        string shoes_id = cs_main.girls[cs_main.player.gfref].equip[3].ToString();
        // The shoe offset eases down by 0.0005 per call when barefoot or in seated and ground
        // states, and up to 0.015 otherwise, which takes 30 frames from 0.
        if (sit_state == 1 || sit_state == 5 || sit_state == 6 || sit_state == 8 || sit_state == 9 || sit_state == 11 || sit_state == 13 || sit_state == 15 || shoes_id == "0") {
            if (shoes_offset > 0) {
                shoes_offset -= 0.0005f;
                if (shoes_offset < 0f) {
                    shoes_offset = 0f;
                }
                offsets_changed = true;
            }
            if (instant) {
                shoes_offset = 0f;
            }
        }
        else if (shoes_id != "0") {
            if (shoes_offset < 0.015f) {
                shoes_offset += 0.0005f;
                offsets_changed = true;
            }
            if (instant) {
                shoes_offset = 0.015f;
            }
        }

        // When anything changed, drag goes back to 5 and the drag-pin timer restarts, so the body
        // is not pinned mid-adjustment. For example, with caps_center 0.8, shoes 0.015 and scale
        // 0.5, the capsule center becomes 0.285 and baseOffset 0.515.
        if (offsets_changed) {
            rb_lock_counter = 60;
            rb_comp.drag = 5f;
            navmesh_comp.baseOffset = shoes_offset + scale_offset;
            GetComponent<CapsuleCollider>().center = new Vector3(0f,caps_center - shoes_offset - scale_offset,0f);
        }
    }

    /// <summary>
    /// One-time setup: registers the character with cs_main and the camera, caches sound clips,
    /// bones and components, and starts navigation. The character deactivates itself for gfref 0 or
    /// 8, for player mode 1, or in mode 2 when an active trigger_bed exists (GameObject.Find only
    /// sees active objects). Otherwise it applies the body rebuild and starts the saccades.
    /// </summary>
    private void f_initialize () {
        cs_main.gui_ref.GetComponent<cs_main>().obj_chara = this.gameObject;
        Camera.main.GetComponent<cs_camera>().obj_chara = this.gameObject;
        GameObject obj_bed = GameObject.Find("trigger_bed");

        rb_comp = GetComponent<Rigidbody>();
        sfx_bite = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_bite;
        sfx_sip = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_sip;
        sfx_impact = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_impact;
        sfx_splash = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_splash;
        sfx_fsteps = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_fsteps;
        sfx_fsteps1 = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_fsteps1;
        sfx_fsteps2 = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_fsteps2;
        sfx_swim = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_swim;
        sfx_swim1 = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_swim1;

        obj_player = GameObject.Find("obj_player");
        head_bone = transform.Find("body/metarig/hips/spine/chest/neck/head");
        chest_bone = transform.Find("body/metarig/hips/spine/chest");
        // The head dummy is the look and icon origin. It is reparented to the head bone at a fixed
        // local offset so it follows animation.
        if (obj_h_dummy.GetComponent<cs_action>() != null) {
            obj_h_dummy.GetComponent<cs_action>().parent_obj = gameObject;
        }
        obj_h_dummy.transform.parent = head_bone.transform;
        obj_h_dummy.transform.localPosition = new Vector3(0f,0.0009f,0.00045f);
        obj_h_dummy.transform.localRotation = Quaternion.identity;

        // The block collider follows the head bone. The phone_zoom raycast in FixedUpdate looks
        // for obj_chara_block to detect that the camera is aimed at the character.
        Transform body_block = transform.Find("obj_chara_block");
        body_block.transform.parent = head_bone.transform;

        animator_comp = GetComponentInChildren<Animator>();
        rb_comp = GetComponent<Rigidbody>();
        navmesh_comp = GetComponent<NavMeshAgent>();
        // The agent is disabled before cs_behavior.f_navmesh_enable, so that method starts it from
        // a known state.
        navmesh_comp.enabled = false;
        GetComponent<cs_behavior>().f_navmesh_enable();
        animator_comp.Play("metarig|AAAIdle",0);
        GetComponent<cs_customize>().f_initialize();
        this.GetComponent<cs_clothes>().f_initialize();

        if (cs_main.player.gfref == 0 || cs_main.player.gfref == 8 || cs_main.player.mode == 1 || (cs_main.player.mode == 2 && obj_bed != null)) {
            this.gameObject.SetActive(false);
        }
        else {
            f_initialize_reset();
            StartCoroutine(f_saccade());
        }
    }

    /// <summary>
    /// Reapplies the current companion's identity and body. It copies bscale from cs_customize
    /// after the rebuild, so every seat offset computed afterwards uses the new scale.
    /// </summary>
    public void f_initialize_reset () {
        this.GetComponent<cs_ref>().ref_id = cs_main.player.gfref;
        this.GetComponent<cs_customize>().f_body_rebuild();
        this.GetComponent<cs_clothes>().f_clothes_update();
        bscale = this.GetComponent<cs_customize>().bscale;
        // The large y component makes the AddTorque turns in FixedUpdate build up slowly compared
        // with rotation about x or z.
        rb_comp.inertiaTensor = new Vector3(0.1f,2.4f,0.1f);
        navmesh_comp.baseOffset = shoes_offset + scale_offset;
        GetComponent<CapsuleCollider>().center = new Vector3(0f,caps_center - shoes_offset - scale_offset,0f);
    }

    /// <summary>
    /// OnEnable runs before Start on first activation, and both are guarded by animator_comp, so
    /// f_initialize runs once whichever comes first.
    /// </summary>
    private void OnEnable () {
        if (animator_comp == null)
        {
            f_initialize();
        }
    }

    void Start () {
        if (animator_comp == null)
        {
            f_initialize();
        }
    }

    /// <summary>
    /// Keeps a standing, non-navigating body from sliding. Horizontal velocity is zeroed each
    /// frame, and every 60 frames a 0.06 floor probe just under the feet chooses drag 50 (grounded
    /// and not rotating) or drag 5. Moving, navigating or swimming (50) resets the timer and uses
    /// drag 5.
    /// </summary>
    void Update () {
        f_fix_height(false);
        if (!navmesh_comp.enabled && target_pos_counter == 0 && sit_state != 50) {
            rb_comp.velocity = new Vector3(0f, rb_comp.velocity.y, 0f);
            if (rb_lock_counter > 0) {
                rb_lock_counter -= 1;
            }
            if (rb_lock_counter == 0) {
                string cur_walk_state = GetComponent<cs_walk>().walk_state;
                rb_lock_counter = 60;
                // The probe starts 0.01 above the root and reaches 0.05 below it, so only a body
                // that is practically on the floor gets pinned.
                bool hit_floor = Physics.Raycast(transform.position + transform.up*0.01f, Vector3.down, 0.06f, player_mask);
                if (hit_floor && cur_walk_state != "rotate") {
                    rb_comp.drag = 50f;
                }
                else {
                    rb_comp.drag = 5f;
                }
            }
        }
        else {
            rb_lock_counter = 60;
            rb_comp.drag = 5f;
        }
    }

    /// <summary>
    /// Physics-rate logic, in order: the idle block when idle_counter reaches 0, the interaction
    /// scan, extra fall speed, the kiss window, mood every sixth tick, icons, steering toward
    /// target_pos and the completion state table, then sounds, splashes and swing damping.
    /// </summary>
    void FixedUpdate () {
        if (idle_counter > 0) {
            idle_counter -= 1;
        }
        // Runs once per idle_counter expiry. Branches that start an action reload idle_counter,
        // which also stops the gesture choice at the end of this block from running on the same
        // tick.
        if (idle_counter == 0) {
            if (cs_main.player.mode == 0) {
                f_food_decrease();
            }
            GameObject held_object = GetComponent<cs_clothes>().obj_hold;
            string equip_check = "0";
            string food_category = "0";
            int food_count = 3;
            int food_uses = 100;

            // In the eat screen, a character sitting on the ground (11) or at a desk (6) at the
            // chosen bench spot switches to "eat".
            if (cs_main.gui_state == "eat") {
                if (sit_state == 11 || sit_state == 6) {
                    if (f_check_bench(false) == cs_main.bench_spot) {
                        behavior = "eat";
                    }

                }
            }
            // On a shared bench with the player, dayscore sets the distance. Below 1 with the
            // player closer than 0.6, the character shuffles -0.38 along its right axis. Above 10
            // with the player farther than 0.5, it shuffles +0.38.
            if (sit_state == 1 && cs_body.sit_state == 1 && cs_main.bench_spot != null && cs_main.gui_state == "none" && cs_main.bench_spot.name == "trigger_bench") {
                float tmp_dist = Vector3.Distance(obj_player.transform.position, transform.position);

                if (cs_main.girls[cs_main.player.gfref].dayscore < 1f && tmp_dist < 0.6f) {
                    f_bench_move(-0.38f);
                }
                else if (cs_main.girls[cs_main.player.gfref].dayscore > 10f && tmp_dist > 0.5f) {
                    f_bench_move(0.38f);
                }
            }
            if (sit_state == 1 || sit_state == 6 || sit_state == 11) {
                if (behavior == "eat" && held_object == null) {
                    int cafe_need = 0;
                    int array_id = -1;
                    // Served dinner comes from rack 2, slot 0, or from the café array when seated
                    // at a two-person desk whose top has a spawner.
                    equip_check = cs_main.storage.racks[2].items[0].ToString();
                    if (cs_main.bench_spot != null && cs_main.bench_spot.name == "trigger_2desk") {
                        Transform spawn_top = cs_main.bench_spot.transform.parent.Find("obj_spawn_top");
                        if (spawn_top != null) {
                            array_id = spawn_top.GetComponent<cs_spawn_top>().array_id;
                            equip_check = cs_cafe.cafe_array[array_id].ToString();
                            cafe_need = 1;
                        }
                    }
                    // Codes longer than five characters are "id/uses/count". The "0" prefix lets
                    // an empty field parse as 0. Without a count the default is 3; for example,
                    // "12345" is written back as "12345/100/2" after one bite.
                    if (equip_check != "0") {
                        if (equip_check.Length > 5) {
                            string[] tmp_food_split = equip_check.Split("/"[0]);
                            if (tmp_food_split.Length > 1) {
                                food_uses = int.Parse("0" + tmp_food_split[1]);
                            }
                            if (tmp_food_split.Length > 2) {
                                food_count = int.Parse("0" + tmp_food_split[2]);
                            }
                        }
                        // A bite consumes one count, writes the code back to where it came from
                        // (café slot or rack), pauses idle gestures, and schedules sound and icon
                        // through f_ico_alert.
                        if (food_count > 0) {
                            food_count -= 1; 
                            if (cafe_need == 1 && array_id != -1) {
                                cs_cafe.cafe_array[array_id] = equip_check.Substring(0,5) + "/" + food_uses.ToString() + "/" + food_count.ToString();
                            }
                            else {
                                cs_main.storage.racks[2].items[0] = equip_check.Substring(0,5) + "/" + food_uses.ToString() + "/" + food_count.ToString();
                            }
                            idle_counter = UnityEngine.Random.Range(200,220);
                            if (idle_state != 0) {
                                f_idle_stop();
                            }
                            f_hand_eat();
                            StartCoroutine(f_ico_alert(equip_check));
                        }
                        else {
                            // An empty dish ends the dinner with a message and
                            // cs_main.f_dinner_end.
                            cs_message.f_gui_message("dinnerend");
                            cs_main.gui_ref.GetComponent<cs_main>().f_dinner_end();
                        }
                    }
                }
            }
            // Held-item reactions use equipment slot 8, which holds the same "id/uses/count"
            // format. Categories 300 and 310 are consumed one count per idle expiry, and some
            // named reading and phone items tilt the head down instead.
            if (held_object != null) {
                equip_check = cs_main.girls[cs_main.player.gfref].equip[8].ToString();
                if (equip_check != "0") {
                    food_category = equip_check.Substring(0,3);
                    if (equip_check.Length > 5) {
                        string[] tmp_food_split = equip_check.Split("/"[0]);
                        if (tmp_food_split.Length > 1) {
                            food_uses = int.Parse("0" + tmp_food_split[1]);
                        }
                        if (tmp_food_split.Length > 2) {
                            food_count = int.Parse("0" + tmp_food_split[2]);
                        }
                    }
                }
                // The animation on layer 1 is chosen by object name, cup or taiyaki style,
                // defaulting to the orange animation. idle_state 2 protects the head tilt from
                // LateUpdate, and f_idle_stop_delay releases it 2 s later.
                if (food_category == "300" || food_category == "310") {
                    if (food_count > 0) {
                        food_count -= 1; 
                        cs_main.girls[cs_main.player.gfref].equip[8] = equip_check.Substring(0,5) + "/" + food_uses.ToString() + "/" + food_count.ToString();
                        StartCoroutine(f_ico_alert(equip_check));
                        if (held_object.name == "obj_cola" || held_object.name == "obj_ikayaki" || held_object.name == "obj_pet_open" || held_object.name == "obj_icecream" || held_object.name == "obj_icecream1" || held_object.name == "obj_crepe" || held_object.name == "obj_crepe1" || held_object.name == "obj_kakigoori" || held_object.name == "obj_mikan" || held_object.name == "obj_banana") {
                            animator_comp.Play("metarig|DrinkCup",1);
                        }
                        else if (held_object.name == "obj_taiyaki" || held_object.name == "obj_onigiri" || held_object.name == "obj_pocky" || held_object.name == "obj_yakibox" || held_object.name == "obj_jar") {
                            animator_comp.Play("metarig|EatTaiyaki",1);
                        }
                        else {
                            animator_comp.Play("metarig|EatOrange",1);
                        }
                        if (obj_look_target != null) {
                            look_target_lock = 1;
                        }
                        idle_state = 2; 
                        chest_rot_target = new Vector3(0,0,0);
                        // These four items tilt the head 10 degrees back instead of forward.
                        if (held_object.name == "obj_pet_open" || held_object.name == "obj_icecream1" || held_object.name == "obj_banana" || held_object.name == "obj_ikayaki") {
                            head_rot_target = new Vector3(-10,0,0);
                        }
                        else {
                            head_rot_target = new Vector3(10,0,0);
                        }
                        idle_counter = UnityEngine.Random.Range(200,220);
                        StartCoroutine(f_idle_stop_delay(2f));
                    }
                    else {
                        // With the count used up, the slot and the held object are cleared, and
                        // any open inventory cell for slot "900" is refreshed with the new empty
                        // code.
                        cs_main.girls[cs_main.player.gfref].equip[8] = "0";
                        GetComponent<cs_clothes>().f_change_hold("0");
                        if (cs_main.gui_state == "inv_chara") {
                            GameObject[] inv_cells = GameObject.FindGameObjectsWithTag("tag_inv_cell");
                            foreach (GameObject tmp_cell in inv_cells) {
                                if (tmp_cell.GetComponent<cs_inv_cell>().cell_slot[0] == "900") {
                                    tmp_cell.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.girls[cs_main.player.gfref].equip[8].ToString());
                                }
                            }
                        }
                    }
                }
                else if (held_object.name == "obj_phone" || held_object.name == "pf_phone2" || held_object.name == "obj_book_hold" || held_object.name == "obj_pencil" || held_object.name == "pf_ema") {
                    // Phones, books, pencils and ema hold the head 15 degrees down for 230 ticks
                    // with idle_state 2.
                    if (obj_look_target != null) {
                        look_target_lock = 1;
                    }
                    head_rot_target = new Vector3(15,0,0);
                    chest_rot_target = new Vector3(0,0,0);
                    idle_counter = 230;
                    idle_state = 2;
                }
            } 
            // idle select
            if (cs_main.gui_state != "date" && cs_main.gui_state != "kiss" && sit_state != 99) {
                // Outside date, kiss and state 99, once cs_customize's emotion timer has run out,
                // the face is reset whenever mood and the displayed emotion disagree about hungry,
                // angry or overeat in either direction.
                string emotion_rem = this.GetComponent<cs_customize>().emotion_state;
                int e_timer = this.GetComponent<cs_customize>().emotion_counter;
                if (e_timer == 0) {
                    if (mood == "hungry" && emotion_rem != "hungry") {
                        this.GetComponent<cs_customize>().f_reset_emotion(0);
                    }
                    else if (mood != "hungry" && emotion_rem == "hungry") {
                        this.GetComponent<cs_customize>().f_reset_emotion(0);
                    }
                    else if (mood == "angry" && emotion_rem != "angry") {
                        this.GetComponent<cs_customize>().f_reset_emotion(0);
                    }
                    else if (mood != "angry" && emotion_rem == "angry") {
                        this.GetComponent<cs_customize>().f_reset_emotion(0);
                    }
                    else if (mood == "overeat" && emotion_rem != "overeat") {
                        this.GetComponent<cs_customize>().f_reset_emotion(0);
                    }
                    else if (mood != "overeat" && emotion_rem == "overeat") {
                        this.GetComponent<cs_customize>().f_reset_emotion(0);
                    }
                }
                // A hungry face also looks down 15 degrees for 230 ticks.
                if (emotion_rem == "hungry") {
                    if (idle_counter == 0) {
                        head_rot_target = new Vector3(15,0,0);
                        idle_counter = 230;
                        idle_state = 2;
                        chest_rot_target = new Vector3(0,0,0);
                    }
                }
            }

            // Alternates gestures and rest. From idle_state 0 it starts a sleep, head or free
            // gesture and waits 150 to 249 ticks. From any other idle_state it stops and waits 300
            // to 699. During a kiss, neither start nor stop happens, but the counter still
            // reloads.
            if (idle_counter == 0)
            {
                if (idle_state == 0) {
                    idle_counter = UnityEngine.Random.Range(150,250);
                    if (sit_state == 58 || sit_state == 53) {
                        f_idle_begin("sleep");
                    }
                    else if (sit_state == 13) {
                        f_idle_begin("head");
                    }
                    else if (cs_main.gui_state != "kiss") {
                        f_idle_begin("free");
                    }
                }
                else {
                    idle_counter = UnityEngine.Random.Range(300,700);
                    if (cs_main.gui_state != "kiss") {
                        f_idle_stop();
                    }
                }
            }
        }
        
        //interaction objects check
        Collider[] trigger_items = Physics.OverlapSphere(new Vector3(transform.position.x, transform.position.y + 0.5f,  transform.position.z), 0.95f);
        // Scans a 0.95 radius sphere 0.5 above the feet for interaction colliders. h_targeted
        // records whether any look-at target was within ±50 degrees on this tick.
        int h_targeted = 0;
        foreach (Collider trigger_item in trigger_items)
        {
            // The yaw from the head dummy to the target is wrapped into -180..180. Within ±50
            // degrees it becomes the look target. Beyond that, a follower, waiter or swimmer in
            // state 0 or 50 is turned toward it with torque 38/(1 + 2 × bscale); for example,
            // bscale 1 gives about 12.7.
            if (trigger_item.tag == "tag_action_p") {
                Vector3 vec_action_target = trigger_item.transform.position - obj_h_dummy.transform.position;
                Quaternion quat_action_target = Quaternion.LookRotation(vec_action_target, Vector3.up);
                action_h_angle = quat_action_target.eulerAngles.y - transform.eulerAngles.y;
            
                if (action_h_angle > 180) {
                    action_h_angle = action_h_angle - 360;
                }
                else if (action_h_angle < -180) {
                    action_h_angle = action_h_angle + 360;
                }
                int max_rot_angle = 50;
                if (action_h_angle > -1*max_rot_angle && action_h_angle < max_rot_angle) { //lock it
                    obj_look_target = trigger_item.gameObject;
                    h_targeted = 1;
                }
                else  {
                    if (sit_state == 0 || sit_state == 50) {
                        if (behavior == "follow" || behavior == "wait" || behavior == "swim") {
                            if (action_h_angle >= max_rot_angle) {
                                rb_comp.AddTorque(transform.up * 38f / (1f + bscale*2f));
                            }
                            else if (action_h_angle <= -1*max_rot_angle) {
                                rb_comp.AddTorque(transform.up * -38f / (1f + bscale*2f));
                            }
                        }
                    }
                }
            }
            else if (trigger_item.tag == "tag_action" && behavior != "wait") {
                // Closed, unlocked doors that have a move target are opened automatically, with a
                // sound and a 1 s "wait" so the character does not walk through the moving leaf.
                // The behavior check stops retriggering during that pause.
                string action_name = trigger_item.GetComponent<cs_action>().action;
                if (action_name == "door") {
                    cs_door door_comp = trigger_item.transform.parent.GetComponent<cs_door>();
                    if (door_comp.door_state == 0 && door_comp.move_target != 0 && door_comp.door_lock == "0") {
                        AudioClip sfx_dopen = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_door;
                        audio_src.PlayOneShot(sfx_dopen,1f);
                        
                        StartCoroutine(f_wait_door());
                        door_comp.f_door();
                    }
                }
            }
        }
        // The look target is dropped if none was in range on this tick, and always while lying or
        // floating (53, 57, 58).
        if (h_targeted == 0 || sit_state == 53 || sit_state == 57 || sit_state == 58) {
            obj_look_target = null;
            look_target_lock = 0;
        }
        
        // Adds fall speed: while descending faster than 0.2 and slower than 12, each tick
        // subtracts 0.35 more. For example, -0.3 becomes -0.65. Swimming (50) is excluded.
        if (rb_comp.velocity.y < -0.2f) {
            if (rb_comp.velocity.y > -12f && sit_state != 50) {
                rb_comp.velocity -= new Vector3(0.0f,0.35f,0.0f);
            }
        }

        // Mood evaluation below runs on the tick this reaches 0, and the next tick reloads it to
        // 5.
        if (mood_counter > 0) {
            mood_counter -= 1;
        }
        else {
            mood_counter = 5;
        }
        // A kiss window counts down in ticks. If it runs out (reaches 1) without a kiss, the
        // character complains, intimacy drops by 1, and any "wait" is released.
        if (cs_main.kiss_counter == 1) {
            if (cs_main.gui_state != "date" && cs_main.gui_state != "kiss") {
                cs_message.f_gui_message("baka");
            }
            cs_main.f_intimacy_effect(-1f);
            cs_main.kiss_counter = 0;
            if (behavior == "wait") {
                behavior = "follow";
            }
        }
        if (cs_main.kiss_counter > 0) {
            cs_main.kiss_counter -= 1;
            // Moving more than 50 from the character during an open kiss window forfeits it with
            // the same penalty.
            if (obj_player != null && Vector3.Distance(obj_player.transform.position, transform.position) > 50f) {
                cs_message.f_gui_message("baka");
                cs_main.f_intimacy_effect(-1f);
                cs_main.kiss_counter = 0;
                if (behavior == "wait") {
                    behavior = "follow";
                }
            }
        }

        if (mood_counter == 0)
        {
            if (cs_main.gui_state != "date" && cs_main.gui_state != "kiss" && sit_state != 99) {
                string pose_shape_rem = this.GetComponent<cs_customize>().pose_shape;
                // Mood inputs. "Overeat" needs food or drink above 100 without being hungry, and
                // "angry" needs dayscore below 0. The first time kissready is 0 with dayscore
                // above 15 and score above 100, a 7200-tick kiss window opens, and mood_kiss holds
                // while more than 1 tick remains.
                bool mood_hungry = cs_main.f_check_hungry(25);
                bool mood_overeat = false;
                if (cs_main.girls[cs_main.player.gfref].food > 100f || cs_main.girls[cs_main.player.gfref].drink > 100f) {
                    if (mood_hungry == false) {
                        mood_overeat = true;
                    }
                }
                bool mood_angry = false;
                if (cs_main.girls[cs_main.player.gfref].dayscore < 0f) {
                    mood_angry = true;
                }
                bool mood_kiss = false;
                if (cs_main.girls[cs_main.player.gfref].kissready == 0 && cs_main.girls[cs_main.player.gfref].dayscore > 15f && cs_main.girls[cs_main.player.gfref].score > 100f) {
                    cs_main.girls[cs_main.player.gfref].kissready = 1;
                    cs_main.kiss_counter = 7200;
                }
                if (cs_main.kiss_counter > 1) {
                    mood_kiss = true;
                }
                bool mood_camera = false;
                if (cs_main.gui_state == "phone_zoom") {
                    // In phone zoom, a 3.5 ray from the camera (skipping layers 2 and 17 and
                    // triggers) that hits obj_chara_block means the player is photographing the
                    // character.
                    int ray_layer = ~(1 << 2 | 1 << 17);
                    RaycastHit hit; 
                    Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, 3.5f, ray_layer, QueryTriggerInteraction.Ignore);
                    if (hit.collider != null && hit.collider.gameObject.name == "obj_chara_block") {
                        mood_camera = true;
                    }
                }
                if (mood_kiss) {
                    mood = "kiss";
                }
                else if (mood_hungry) {
                    mood = "hungry";
                }
                else if (mood_angry) {
                    mood = "angry";
                }
                else if (mood_camera) {
                    mood = "camera";
                }
                else if (mood_overeat) {
                    mood = "overeat";
                }
                else {
                    mood = "std";
                }
                // Pose switches only happen while idle or rotating, standing (0) or benched (1),
                // outside a transition and after the 0.5 s anim cooldown. The chain sets or clears
                // the "kiss" and "camera" poses to match mood.
                bool ready_mood = false;
                if ((animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle") || animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_rotate")) && (sit_state == 0 || sit_state == 1)) {
                    ready_mood = true;
                }
                if (ready_mood && mood == "kiss" && pose_shape_rem != "kiss" && pose_shape_rem != "shy" && sit_state != 99) { //special anims
                    if (!animator_comp.IsInTransition(0) && anim_cooldown == 0)
                    {
                        this.GetComponent<cs_customize>().f_emotion("kiss");
                        StartCoroutine(f_anim_cooldown());
                    }
                }
                else if ((!ready_mood || mood != "kiss") && pose_shape_rem == "kiss" && sit_state != 99) { //special anims
                    if (!animator_comp.IsInTransition(0) && anim_cooldown == 0)
                    {
                        this.GetComponent<cs_customize>().f_emotion("std");
                        StartCoroutine(f_anim_cooldown());
                    }
                }
                else if (mood == "camera" && ready_mood && pose_shape_rem != "camera") { //pose set
                    if (!animator_comp.IsInTransition(0) && anim_cooldown == 0)
                    {
                        this.GetComponent<cs_customize>().f_emotion("camera");
                        StartCoroutine(f_anim_cooldown());
                    }
                }
                else if ((!ready_mood || mood != "camera") && pose_shape_rem == "camera") { //pose unset
                    if (!animator_comp.IsInTransition(0) && anim_cooldown == 0)
                    {
                        this.GetComponent<cs_customize>().f_reset_emotion(0);
                        StartCoroutine(f_anim_cooldown());
                    }
                }
            }
        }

        // Sleeping states show zzz, an open kiss window in kiss mood shows hearts, and overeating
        // shows bubbles, each through f_ico_spawn's throttle.
        if (sit_state == 58 || sit_state == 53) {
            f_ico_spawn("zzz");
        }
        else if (mood == "kiss" && cs_main.kiss_counter > 0) {
            f_ico_spawn("heart");
        }
        else if (mood == "overeat") {
            f_ico_spawn("bubble");
        }

        // Steering runs while the budget lasts and a target exists. The ride seat keeps following
        // its moving spot even after the budget runs out.
        if (target_pos_counter > 0) {
            target_pos_counter -= 1;
        }
        if ((target_pos_counter > 0 && target_pos != Vector3.zero) || (target_pos != Vector3.zero && target_bench != null && target_bench.name == "trigger_fw")) {
            // Seats that move are re-targeted every tick: the ride spot (sitting at 5 or stepping
            // off at 2, 0.4 ahead), and floats and the bicycle while mounting (54), using the same
            // offsets as f_bench_down.
            if (target_bench != null)
            {
                if (target_bench.name == "trigger_fw") {
                    Transform cs_spot = target_bench.transform.Find("trigger_cspot");
                    if (sit_state == 5)
                    {
                        target_pos = new Vector3(cs_spot.transform.position.x,transform.position.y,cs_spot.transform.position.z);
                    }
                    else if (sit_state == 2)
                    {
                        target_pos = new Vector3(cs_spot.transform.position.x,transform.position.y,cs_spot.transform.position.z) + cs_spot.transform.forward*0.4f;
                    }
                }
                else if (target_bench.name == "trigger_swimring2" && sit_state == 54) {
                    target_pos = target_bench.transform.position + target_bench.transform.forward*0.4f + target_bench.transform.up*bscale/2.8f;
                    target_rot = target_bench.transform.rotation;
                }
                else if (target_bench.name == "trigger_dolphin" && sit_state == 54) {
                    target_pos = target_bench.transform.position + target_bench.transform.up*-0.27f + target_bench.transform.up*bscale/2f + target_bench.transform.forward*-0.35f + target_bench.transform.forward*bscale/4f;
                    target_rot = target_bench.transform.rotation;
                }
                else if (target_bench.name == "trigger_bicycle" && sit_state == 54) {
                    target_pos = target_bench.transform.position + target_bench.transform.up*-0.14f + target_bench.transform.up*bscale/2f + target_bench.transform.forward*-0.36f + target_bench.transform.forward*bscale/3f;
                    target_rot = target_bench.transform.rotation;
                }
            }

            float target_angle = Quaternion.Angle(transform.rotation, target_rot);
            // A dynamic body steers only horizontally, so its target height is matched to its
            // current height.
            if (!rb_comp.isKinematic) {
                target_pos.y = transform.position.y;
            }
            if (Vector3.Distance(transform.position, target_pos) > 0.0001f || target_angle > 1f) {
                Vector3 vel_target = target_pos - transform.position;
                // Far targets on a dynamic body get a force with each horizontal axis clamped to a
                // magnitude of 0.3 to 2, times 410; for example, 0.1 off on x is raised to 0.3 and
                // gives 123. Close or kinematic moves use a position Lerp with the growing
                // lerp_time.
                if (Vector3.Distance(transform.position, target_pos) > 0.03f && !rb_comp.isKinematic) {
                    if (vel_target.x > 0f) {
                        vel_target.x = Mathf.Clamp(vel_target.x,0.3f,2f);
                    }
                    else if (vel_target.x < 0f) {
                        vel_target.x = Mathf.Clamp(vel_target.x,-2,-0.3f);
                    }
                    if (vel_target.z > 0f) {
                        vel_target.z = Mathf.Clamp(vel_target.z,0.3f,2f);
                    }
                    else if (vel_target.z < 0f) {
                        vel_target.z = Mathf.Clamp(vel_target.z,-2,-0.3f);
                    }
                    rb_comp.AddForce(vel_target*410f);
                }
                else {
                    lerp_time += Time.deltaTime/2f;
                    transform.position = Vector3.Lerp(transform.position, target_pos, lerp_time);
                }
                // Rotation slerps 10% per tick toward target_rot. Dynamic bodies are then forced
                // back to yaw only, so they cannot tip.
                transform.rotation = Quaternion.Slerp(transform.rotation, target_rot, 0.1f);
                if (!rb_comp.isKinematic) {
                    transform.rotation = Quaternion.Euler(new Vector3(0,transform.rotation.eulerAngles.y,0));
                }
            }
            else {
                // Within 0.0001 and 1 degree the move counts as arrived, and forcing the counter
                // to 1 runs the completion on this same tick.
                target_pos_counter = 1;
            }
        }

        // Completion: snaps to the exact target (yaw only for dynamic bodies), clears the target,
        // then advances sit_state by the table below.
        if (target_pos_counter == 1) {
            lerp_time = 0f;
            if (target_pos != Vector3.zero) {
                transform.position = target_pos; 
                if (!rb_comp.isKinematic) {
                    transform.rotation = Quaternion.Euler(new Vector3(0,target_rot.eulerAngles.y,0));
                }
                else {
                    transform.rotation = target_rot;
                }
                target_pos = Vector3.zero;
            }
            // Arrival at a bench re-checks occupancy, since someone may have taken the seat
            // meanwhile, and if so stands up again. Otherwise it freezes into 1, or into 9
            // parented to the seat for swings, saws, horses and the rc cart.
            if (sit_state == 5) {
                target_bench = f_check_bench(false);
                if (f_check_occupied(target_bench) == null) {
                    if (behavior == "wait") {
                        behavior = "follow";
                    }
                    f_bench_up();
                }
                else {
                    f_enable_kinematic();
                    sit_state = 1;
                    if (target_bench.name == "trigger_swing") {
                        behavior = "swing";
                        transform.parent = target_bench.transform;
                        animator_comp.CrossFade("metarig|SwingIdle",0.2f,0);
                        sit_state = 9;
                    }
                    else if (target_bench.name == "trigger_saw" || target_bench.name == "trigger_horse") {
                        transform.parent = target_bench.transform;
                        animator_comp.CrossFade("metarig|SitSawIdle",0.2f,0);
                        sit_state = 9;
                    }
                    else if (target_bench.name == "trigger_rc") {
                        transform.parent = target_bench.transform;
                        sit_state = 9;
                    }
                }
            }
            else if (sit_state == 2 || sit_state == 7 || sit_state == 56) {
                // Get-up moves (2, 7, 56) end standing with physics, tail and held item restored.
                f_disable_kinematic();
                GetComponent<cs_clothes>().f_restore_tail();
                GetComponent<cs_clothes>().f_restore_hold();
                sit_state = 0;
            }
            else if (sit_state == 8) {
                // Desk arrival re-checks occupancy like benches and settles into 6.
                target_bench = f_check_bench(false);
                if (f_check_occupied(target_bench) == null) {
                    if (behavior == "wait") {
                        behavior = "follow";
                    }
                    f_bench_up();
                }
                else {
                    sit_state = 6;
                    f_enable_kinematic();
                }
            }
            else if (sit_state == 12) {
                f_disable_kinematic();
                sit_state = 0;
                GetComponent<cs_clothes>().f_restore_hold();
            }
            else if (sit_state == 14) {
                // Walk-to-sit arrival (14) sits on the ground at the spot.
                f_ground_down();
            }
            else if (sit_state == 15) {
                // Ground sit (15) settles into 11 with the body frozen.
                sit_state = 11;
                f_enable_kinematic();
            }
            else if (sit_state == 21) {
                sit_state = 0;
            }
            else if (sit_state == 51) {
                f_swim_up();
            }
            else if (sit_state == 54) {
                // Float mounts (54) settle by seat: the deck to 53, the dolphin to 57 with the
                // "dolphin" face and density 220, the bicycle to 57 with the "bicycle" face, and
                // any other float to 55 with density 550.
                if (target_bench.name == "trigger_deck") {
                    sit_state = 53; 
                }
                else if (target_bench.name == "trigger_dolphin") {
                    this.GetComponent<cs_customize>().f_emotion("dolphin");
                    target_bench.transform.parent.GetComponent<Buoyancy>().f_new_density(220f);
                    sit_state = 57;
                }
                else if (target_bench.name == "trigger_bicycle") {
                    this.GetComponent<cs_customize>().f_emotion("bicycle");
                    sit_state = 57;
                }
                else {
                    target_bench.transform.parent.GetComponent<Buoyancy>().f_new_density(550f);
                    sit_state = 55;
                }
                f_enable_kinematic();
            }
            // Any completion that ends standing releases the seat reference.
            if (sit_state == 0) {
                target_bench = null;
            }
        }

        // Footsteps loop while walking and stop when idle or swimming. The clip is the water step
        // in any water, bare feet when barefoot or in state 30, and shoes otherwise. Running plays
        // at pitch 2, everything else at 1.5.
        string walk_state = GetComponent<cs_walk>().walk_state;
        // FOOTSTEPS
        if (walk_state != "idle" && !audio_fsteps.isPlaying && sit_state != 50)
        {
            audio_fsteps.Play();
        }
        else if (sit_state == 50 || walk_state == "idle") {
            if (audio_fsteps.isPlaying) {
                audio_fsteps.Stop();
            }
        }
        if (audio_fsteps.isPlaying) {
            if (sea_level > 0f) {
                audio_fsteps.clip = sfx_fsteps2;
            }
            else if (cs_main.girls[cs_main.player.gfref].equip[3] == "0" || sit_state == 30) {
                audio_fsteps.clip = sfx_fsteps1;
            }
            else {
                audio_fsteps.clip = sfx_fsteps;
            }
        }
        if (walk_state == "walk") {
            audio_fsteps.pitch = 1.5f;
        }
        else if (walk_state == "run") {
            audio_fsteps.pitch = 2f;
        }
        else {
            audio_fsteps.pitch = 1.5f;
        }
        
        // SWIM SOUNDS
        if (sit_state == 50) {
            // One swim stroke sound per cycle: within 0.3 to 0.5 of the looping stroke, with the
            // 0.3 s cooldown stopping repeats, it plays the fast clip when running and the slow
            // one when walking.
            float normalized_time_swim = Mathf.Repeat(animator_comp.GetCurrentAnimatorStateInfo(0).normalizedTime,1f);

            if (normalized_time_swim > 0.3f && normalized_time_swim < 0.5f && sfx_cooldown == 0)
            {
                StartCoroutine(f_sfx_cooldown());
                if (walk_state == "run") {
                    audio_src.PlayOneShot(sfx_swim,1f);
                }
                else if (walk_state == "walk") {
                    audio_src.PlayOneShot(sfx_swim1,1f);
                }
            }

        }
        // If Buoyancy has lost its water reference, a stale sea_level would keep water effects
        // running, so it is cleared.
        if (sea_level != 0 && GetComponent<Buoyancy>().water_ref == null) {
            sea_level = 0;
        }
        // WALK SPLASH
        if ((cs_weather.weather > 2 && cs_weather.weather < 5 && !cs_weather.under_roof) || (sea_level > 0f && sea_level < 0.3f)) {
            // Running in weather 3 or 4 outside cover, or in water shallower than 0.3, emits 15 to
            // 34 splash particles in two windows of each run cycle (0.1 to 0.3 and 0.6 to 0.8),
            // throttled to one burst per 0.2 s. In water it also adds two ripples.
            if (sit_state == 0 && walk_state == "run") {
                if (pf_ground_splash == null) {
                    pf_ground_splash = Instantiate(cs_weather.pf_ground_splash, transform.position, transform.rotation);
                    pf_ground_splash.transform.parent = this.gameObject.transform;
                }
                float normalized_time = Mathf.Repeat(animator_comp.GetCurrentAnimatorStateInfo(0).normalizedTime,1f);

                if ((normalized_time > 0.1f && normalized_time < 0.3f) || (normalized_time > 0.6f && normalized_time < 0.8f))
                {
                    if (ps_cooldown == 0)
                    {
                        pf_ground_splash.GetComponent<ParticleSystem>().Emit(UnityEngine.Random.Range(15,35));
                        if (sea_level > 0 && GetComponent<Buoyancy>().pf_ripple != null) {
                            GetComponent<Buoyancy>().pf_ripple.GetComponent<ParticleSystem>().Emit(2);
                        }
                        StartCoroutine(f_ps_cooldown(0.2f));
                    }
                }
            }
        }  
        // Deeper water (above 0.3) only leaves ripples while running, also throttled to 0.2 s.
        if (sea_level > 0.3f && walk_state == "run" && ps_cooldown == 0)
        {
            if (GetComponent<Buoyancy>().pf_ripple != null) {
                GetComponent<Buoyancy>().pf_ripple.GetComponent<ParticleSystem>().Emit(2);
            }
            StartCoroutine(f_ps_cooldown(0.2f));
        }

        // Swing damping started by f_bench_up. The seat base is frozen and its pitch eased toward
        // 0 by the fixed step × 6 per tick, which is 12% per tick at 0.02 s. Within 0.1 degrees it
        // stops and, if still seated (9), tries getting up again.
        if (swing_stop)
        {
            if (transform.parent != null) {
                Transform target_swbase = this.transform.parent.transform.parent;
                if (target_swbase.GetComponent<Rigidbody>() != null) {
                    target_swbase.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                    target_swbase.GetComponent<Rigidbody>().isKinematic = true;
                }
                float x_angle = Mathf.DeltaAngle(target_swbase.transform.rotation.eulerAngles.x, 0);

                if (Mathf.Abs(x_angle) > 0.1f) {
                    float tmp_x = Mathf.LerpAngle(target_swbase.transform.rotation.eulerAngles.x, 0, Time.deltaTime*6f);
                    target_swbase.transform.rotation = Quaternion.Euler(tmp_x, target_swbase.transform.rotation.eulerAngles.y, target_swbase.transform.rotation.eulerAngles.z);
                }
                else {
                    swing_stop = false;
                    if (sit_state == 9) {
                        f_bench_up();
                    }
                }
            }
        }

    }

    /// <summary>
    /// Runs after animation has posed the bones for the frame, so the Rotate calls below add
    /// offsets onto the fresh animated pose instead of accumulating.
    /// </summary>
    void LateUpdate () {
        // During a selfie, the character looks at the camera's target once the selfie cooldown is
        // below 1.
        if (cs_main.gui_state == "phone_selfie") {
            GameObject selfie_target = Camera.main.GetComponent<cs_camera>().cam_inv_target;
            if (selfie_target != null && Camera.main.GetComponent<cs_camera>().selfie_cooldown < 1) {
                obj_look_target = selfie_target;
            }
        }
        else if (cs_main.gui_state == "date") {
            // In date mode the cursor drives the look target, the chest (pitch from mouse y, yaw
            // and roll from mouse x) and, at low dayscore, a clamped lean and a crouch; for
            // example, mouse x 0.2 gives chest yaw -5 and a crouch target of 0.2/1.25 = 0.16. The
            // first tracked frame at low dayscore shows "scared".
            GameObject cursor_target = Camera.main.GetComponent<cs_camera>().cam_inv_target;
            if (cursor_target != null) {
                if (!cursor_track && cs_main.girls[cs_main.player.gfref].dayscore < 1f) {
                    GetComponent<cs_customize>().f_emotion("scared");
                }
                cursor_track = true;
                if (idle_state != 0) {
                    f_idle_stop();
                }
                obj_look_target = cursor_target;
                float chest_x = -1f * cs_camera.mouse_pos_y;
                if (cs_main.girls[cs_main.player.gfref].dayscore < 1f) {
                    chest_x = Mathf.Clamp(cs_camera.mouse_pos_y, 0f, 0.5f);
                }
                float crouch_target = 0.4f - Mathf.Abs(cs_camera.mouse_pos_x);
                chest_rot_target = new Vector3(chest_x * -20f, cs_camera.mouse_pos_x * -25f, cs_camera.mouse_pos_x * -15f);
                if (cs_main.girls[cs_main.player.gfref].dayscore < 1f) {
                    crouch_current = Mathf.LerpAngle(crouch_current, crouch_target / 1.25f, Time.deltaTime * 6f);
                    animator_comp.SetFloat("crouch_speed", crouch_current);
                }
            }
            else if (cursor_track) {
                // When tracking ends, a scared face turns to "surprize" and the chest and look
                // target are released. The crouch then eases back to 0 on later frames.
                if (GetComponent<cs_customize>().emotion_state == "scared") {
                    GetComponent<cs_customize>().f_emotion("surprize");
                }
                cursor_track = false;
                obj_look_target = null;
                chest_rot_target = new Vector3(0,0,0);
            }
            else if (crouch_current != 0f) {
                crouch_current = Mathf.LerpAngle(crouch_current, 0f, Time.deltaTime * 6f);
                animator_comp.SetFloat("crouch_speed", crouch_current);
            }
        }

        // With no gesture running, the head aims at the look target. Pitch is wrapped and clamped
        // to ±20, and yaw is clamped to ±20 inside ±50 degrees. A locked target is kept up to ±60,
        // and beyond that the head recentres and the lock drops; for example, yaw 55 gives 20 when
        // locked and 0 when not.
        if (idle_state == 0 && obj_look_target != null) {
            Vector3 vec_look_target = obj_look_target.transform.position - obj_h_dummy.transform.position;
            Quaternion quat_look_target = Quaternion.LookRotation(vec_look_target, Vector3.up);
            head_rot_target.y = quat_look_target.eulerAngles.y - transform.eulerAngles.y;
            head_rot_target.x = quat_look_target.eulerAngles.x;
            if (head_rot_target.y > 180f) {
                head_rot_target.y = head_rot_target.y - 360f;
            }
            else if (head_rot_target.y < -180f) {
                head_rot_target.y = head_rot_target.y + 360f;
            }
            look_yaw = head_rot_target.y;
            if (head_rot_target.x > 180f) {
                head_rot_target.x = head_rot_target.x - 360f;
            }
            else if (head_rot_target.x < -180f) {
                head_rot_target.x = head_rot_target.x + 360f;
            }
            head_rot_target.x = Mathf.Clamp(head_rot_target.x, -20f, 20f);
            if (head_rot_target.y > -50f && head_rot_target.y < 50f) {
                head_rot_target.y = Mathf.Clamp(head_rot_target.y, -20f, 20f);
                look_target_lock = 1;
            }
            else if (head_rot_target.y > -60f && head_rot_target.y < 60f && look_target_lock == 1) {
                head_rot_target.y = Mathf.Clamp(head_rot_target.y, -20f, 20f);
            }
            else {
                head_rot_target = Vector3.zero;
                look_yaw = 0f;
                look_target_lock = 0;
            }
        }
        else if (idle_state != 2) {
            // A gesture (idle_state 1) keeps its own targets, and eating or reading (2) keeps the
            // lock and head tilt. Only plain idle recentres the head.
            look_target_lock = 0;
            if (head_rot_target != Vector3.zero && idle_state == 0) {
                head_rot_target = Vector3.zero;
                look_yaw = 0f;
            }
        }
        // A kiss in progress (cs_body.kiss_angle above 0) neutralises head and chest so the kiss
        // pose is not disturbed.
        if (cs_body.kiss_angle > 0f) {
            head_rot_target = Vector3.zero;
            chest_rot_target = new Vector3(0,0,0);
        }
        // The chest twist is kept only when standing (0), sitting on the ground (11) or in date
        // behavior.
        if (sit_state != 0 && sit_state != 11 && behavior != "date") {
            chest_rot_target = new Vector3(0,0,0);
        }
        head_rot_current = Vector3.Lerp(head_rot_current, head_rot_target, Time.deltaTime * 3f);
        chest_rot_current = Vector3.Lerp(chest_rot_current, chest_rot_target, Time.deltaTime * 3f);
        head_bone.Rotate(head_rot_current);
        chest_bone.Rotate(chest_rot_current);

        // Outside date mode, a locked look turns the eyes by the yaw beyond the head's 20 degree
        // limit, divided by 120 and clamped to ±0.1; for example, a look yaw of 32 gives 0.1 and
        // 25 gives about 0.04. Within ±20 the eyes centre.
        if (look_target_lock != 0 && cs_main.gui_state != "date") {
            if (look_yaw < -20f || look_yaw > 20f) {
                if (look_yaw < -20f) {
                    look_yaw = look_yaw + 20f;
                }
                if (look_yaw > 20f) {
                    look_yaw = look_yaw - 20f;
                }
                eye_x_target = look_yaw / 120f;
                eye_x_target = Mathf.Clamp(eye_x_target, -0.1f, 0.1f);
            }
            else {
                eye_x_target = 0f;
            }
            eye_target = new Vector2(eye_x_target, 0f);
        }
        // The material update runs only while the eyes are moving, since Unity's Vector2 equality
        // is approximate and stops matching once the values converge. Renderer.materials returns a
        // copy of the array, so the modified array must be assigned back. Slot 4 carries the eye
        // texture offset in _MainTex2.
        if (eye_target != eye_current || eye_saccade_current != eye_saccade_target) {
            eye_saccade_current = Vector2.Lerp(eye_saccade_current, eye_saccade_target, Time.deltaTime * 15f);
            eye_current = Vector2.Lerp(eye_current, eye_target, Time.deltaTime * 6f);
            body_materials = GetComponentInChildren<Renderer>().materials;
            body_materials[4].SetTextureOffset("_MainTex2", eye_current + eye_saccade_current);
            GetComponentInChildren<Renderer>().materials = body_materials;
        }
        // Swimming ends when Buoyancy reports the body is no longer floating. sea_level is cleared
        // and f_swim_cancel sets state 0 at once, so this fires once.
        if (sit_state == 50 && !GetComponent<Buoyancy>().water_float) {
            sea_level = 0f;
            StartCoroutine(f_swim_cancel());
        }
    }

    /// <summary>
    /// Entering a pool or river hands the water object to Buoyancy, except in the swim and float
    /// states (50 to 56), which already have it.
    /// </summary>
    void OnTriggerEnter (Collider other)
    {
        if (other.gameObject.name == "obj_pool" || other.gameObject.name == "obj_river")
        {
            if (sit_state < 50 || sit_state > 56) {
                GetComponent<Buoyancy>().f_activate(other.gameObject);
            }
        }
    }

    /// <summary>
    /// Per-tick water logic while inside a pool or river, paused during a kiss. It measures depth
    /// and keeps Buoyancy active, pins ripple particles to the surface, and starts or ends swimming
    /// by comparing depth with swim_depth.
    /// </summary>
    void OnTriggerStay (Collider other)
    {
        if (other.gameObject.name == "obj_river" || other.gameObject.name == "obj_pool") {
            if (cs_main.gui_state == "kiss") {
                return;
            }
            // Surface height minus root height; for example, a surface at 1.0 with the root at 0.4
            // gives 0.6. Any positive depth refreshes Buoyancy's sea_delay to 90.
            sea_level = other.gameObject.transform.position.y - transform.position.y;
            // Swim depth shrinks as the body grows; for example, bscale 0.9 gives 0.3, so deeper
            // than 0.3 starts swimming.
            float swim_depth = 1.2f - bscale;
            if (sea_level > 0) {
                GetComponent<Buoyancy>().sea_delay = 90;
            }
            if (GetComponent<Buoyancy>().water_ref == null) {
                GetComponent<Buoyancy>().f_activate(other.gameObject);

            }
            // Each ripple particle's height is set 0.003 above the water object's height, so
            // ripples lie on the surface wherever the character moved.
            if (GetComponent<Buoyancy>().pf_ripple != null) {
                ParticleSystem tmp_parts = GetComponent<Buoyancy>().pf_ripple.GetComponent<ParticleSystem>();
                var particles = new ParticleSystem.Particle[tmp_parts.particleCount];
                tmp_parts.GetParticles(particles);
                if (particles != null) {
                    for (int i = 0; i < particles.Length; i++) {
                        particles[i].position = new Vector3(particles[i].position.x, other.gameObject.transform.position.y + 0.003f, particles[i].position.z);
                    }
                }
                tmp_parts.SetParticles(particles, particles.Length);
            }

            // Deep enough starts swimming unless climbing out ("swimup"). f_swim_down is skipped
            // while already swimming in the 50 to 56 range, so it is not restarted every tick.
            if (sea_level > swim_depth && behavior != "swimup") {
                if (sit_state < 50 || sit_state > 56 || behavior != "swim") {
                    f_swim_down();
                }
                GetComponent<Buoyancy>().water_float = true;
            }
            else if (sea_level < swim_depth - 0.1f && sit_state == 50) {
                // Swimming (50) stops only below swim_depth - 0.1. The 0.1 gap keeps swimming from
                // toggling at the threshold.
                StartCoroutine(f_swim_cancel());
                GetComponent<Buoyancy>().water_float = false;
            }
            else if (sea_level < swim_depth && sit_state != 21 && sit_state != 0 && sit_state != 3 && sit_state < 50) {
                // Other shallow-water states below 50, except 0, 3 and 21, also go through the
                // shallow-water exit.
                StartCoroutine(f_swim_cancel());
                GetComponent<Buoyancy>().water_float = false;
            }

        }
    }

    /// <summary>
    /// Penalty for being hit: a message, intimacy -1, the kiss window closed and any "wait"
    /// released. State 99 is exempt.
    /// </summary>
    public void f_hit () {
        if (sit_state == 99) {
            return;
        }
        cs_message.f_gui_message("baka");
        cs_main.f_intimacy_effect(-1f);
        cs_main.kiss_counter = 0;
        if (behavior == "wait") {
            behavior = "follow";
        }
    }

    /// <summary>
    /// A colliding obj_wball is destroyed before the hit penalty, so each ball counts once.
    /// </summary>
    void OnCollisionEnter(Collision coll) 
    {
        if (coll.transform.gameObject.name == "obj_wball") {
            Destroy(coll.transform.gameObject);
            f_hit();
        }
    }
}
