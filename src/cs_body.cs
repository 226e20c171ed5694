using System.Collections;
using UnityEngine;

/// <summary>
/// The player's body on obj_player, twin of cs_chara. The axes walk it relative to the camera (run
/// with left shift) and swim it; the "e" key sits on the seat in cs_main.bench_spot, on the ground,
/// or stands up again. A seat change sets target_pos with target_pos_counter, and FixedUpdate
/// finishes it when the counter reaches 1; while a counter runs the body takes no input.
/// </summary>
public class cs_body : MonoBehaviour
{
	public static int sit_state = 0;
	public static float kiss_angle = 0f;
	public static float kissp_angle = 0f;
	public static float kiss_angle_target = 0f;
	// The tool in hand: 2 water gun, 3 tennis racket, 4 broom, 5 watering can.
	public static int wgun = 0;

	public Transform head_bone;
	public GameObject obj_h_dummy;
	public float shoes_offset = 0f;
	public Vector3 target_pos = Vector3.zero;
	public int target_pos_counter = 0;

	private Quaternion target_rot;
	private GameObject target_bench;
	private float lerp_time = 0f;
	private float run_speed = 0f;
	private string walk_state = "idle";
	private int wgun_rem = 0;
	private int action_cooldown = 0;
	private int idle_counter = 200;
	private float pedal_time = 0f;
	private Vector3 head_rot_current = Vector3.zero;
	private Vector3 head_rot_target = Vector3.zero;
	private Rigidbody rb_comp;
	private Animator animator_comp;
	private AudioSource audio_src;
	// Seated or on the way down: the seat in bench_spot is kept when its trigger is left.
	private static int[] seated_states = { 1, 5, 6, 8, 9, 11, 15, 53, 54, 55, 57, 58, 59 };

	void Start ()
	{
		rb_comp = GetComponent<Rigidbody>();
		animator_comp = GetComponentInChildren<Animator>();
		audio_src = GetComponent<AudioSource>();
		head_bone = transform.Find("body/metarig/hips/spine/chest/neck/head");
		obj_h_dummy.transform.parent = head_bone;
		obj_h_dummy.transform.localPosition = new Vector3(0f, 0.0009f, 0.00045f);
		obj_h_dummy.transform.localRotation = Quaternion.identity;
		GetComponent<cs_customize>().f_initialize();
		GetComponent<cs_clothes>().f_initialize();
		GetComponent<cs_customize>().f_body_rebuild();
		GetComponent<cs_clothes>().f_clothes_update();
		animator_comp.Play("metarig|AAAIdle", 0);
	}

	private void f_enable_kinematic ()
	{
		rb_comp.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
		rb_comp.isKinematic = true;
		rb_comp.interpolation = RigidbodyInterpolation.None;
	}

	private void f_disable_kinematic ()
	{
		rb_comp.isKinematic = false;
		rb_comp.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		rb_comp.interpolation = RigidbodyInterpolation.Interpolate;
	}

	public void f_rb_reset ()
	{
		transform.parent = null;
		f_disable_kinematic();
	}

	/// <summary>
	/// Eases the shoe lift toward 0.015 in shoes, or 0 barefoot or seated, by 0.0005 a call (at once
	/// when instant). The capsule is lowered by the lift, so the body stands that much higher.
	/// </summary>
	public void f_fix_height (bool instant)
	{
		float shoes_target = 0.015f;
		if (cs_main.player.equip[3] == "0" || sit_state == 1 || sit_state == 5 || sit_state == 6 || sit_state == 8 || sit_state == 9 || sit_state == 11 || sit_state == 13 || sit_state == 15)
		{
			shoes_target = 0f;
		}
		if (instant || Mathf.Abs(shoes_target - shoes_offset) <= 0.0005f)
		{
			shoes_offset = shoes_target;
		}
		else
		{
			shoes_offset += Mathf.Clamp(shoes_target - shoes_offset, -0.0005f, 0.0005f);
		}
		GetComponent<CapsuleCollider>().center = new Vector3(0f, 0.8f - shoes_offset, 0f);
	}

	public void f_idle_stop ()
	{
		head_rot_target = Vector3.zero;
	}

	private void f_target (Vector3 new_pos, Quaternion new_rot, int new_sit_state, int counter)
	{
		target_pos = new_pos;
		target_rot = new_rot;
		sit_state = new_sit_state;
		target_pos_counter = counter;
		lerp_time = 0f;
	}

	// Levels a ride body to its yaw and holds it still.
	private void f_level (Transform ride)
	{
		ride.rotation = Quaternion.Euler(0f, ride.eulerAngles.y, 0f);
		if (ride.GetComponent<Rigidbody>() != null)
		{
			ride.GetComponent<Rigidbody>().isKinematic = true;
		}
	}

	private void f_sit ()
	{
		if (sit_state == 11)
		{
			animator_comp.Play("metarig|SitGroundUp", 0);
			f_target(Vector3.zero, transform.rotation, 12, 60);
		}
		else if (sit_state == 1 || sit_state == 6 || sit_state == 9 || sit_state == 53 || sit_state == 55 || sit_state == 57 || sit_state == 58)
		{
			f_bench_up();
		}
		else if ((sit_state == 0 || sit_state == 50) && cs_main.bench_spot != null && cs_main.bench_spot.name != "trigger_table")
		{
			f_bench_down(cs_main.bench_spot);
		}
		else if (sit_state == 0)
		{
			// Held items listed in sit_disallow, by id or by category, keep the player standing.
			string hold_id = cs_main.player.equip[8];
			if (hold_id.Length > 5)
			{
				hold_id = hold_id.Substring(0, 5);
			}
			if (hold_id != "0" && (System.Array.IndexOf(cs_main.sit_disallow, hold_id) > -1 || System.Array.IndexOf(cs_main.sit_disallow, hold_id.Substring(0, 3)) > -1))
			{
				return;
			}
			if (cs_main.bench_spot != null)
			{
				GetComponent<cs_clothes>().f_change_hold("0");
			}
			f_enable_kinematic();
			animator_comp.Play("metarig|SitGround", 0);
			f_target(Vector3.zero, transform.rotation, 15, 60);
		}
	}

	/// <summary>
	/// Moves onto the seat: state 5 settles on a bench (1) or a ride (9), 8 at a desk (6), 54 on the
	/// deck (53), a swim ring (55), the dolphin or the bicycle (57); the bed is 58 at once.
	/// </summary>
	private void f_bench_down (GameObject bench)
	{
		Transform b = bench.transform;
		string n = bench.name;
		float bscale = GetComponent<cs_customize>().bscale;
		bool is_float = n == "trigger_swimring2" || n == "trigger_dolphin";
		// A float is mounted only while it is afloat or already kinematic, the bed only from 15:00.
		if (is_float && !b.parent.GetComponent<Buoyancy>().water_float && !b.parent.GetComponent<Rigidbody>().isKinematic)
		{
			return;
		}
		if (sit_state == 50 && !is_float)
		{
			return;
		}
		if (n == "trigger_bed" && cs_main.player.timecount < 15f)
		{
			return;
		}
		target_bench = bench;
		f_enable_kinematic();
		if (n != "trigger_bench" && n != "trigger_chair" && n != "trigger_fw")
		{
			GetComponent<cs_clothes>().f_change_hold("0");
		}
		Vector3 pos = new Vector3(b.position.x, transform.position.y, b.position.z) + b.forward * 0.28f;
		string anim = "metarig|SitBench";
		int state = 5;
		if (n == "trigger_swing")
		{
			f_level(b.parent);
			pos = b.position + b.up * bscale / 2.1f - b.forward * bscale / 3f;
		}
		else if (n == "trigger_saw" || n == "trigger_horse" || n == "trigger_rhorse")
		{
			anim = "metarig|SitSaw";
			pos = b.position + b.up * bscale / 2f + b.forward * bscale / 8f;
		}
		else if (n.Contains("desk") || n == "trigger_2table")
		{
			anim = "metarig|SitCafe";
			pos = new Vector3(b.position.x, transform.position.y, b.position.z) + b.forward * (0.53f - bscale / 3f);
			state = 8;
		}
		else if (n == "trigger_bed")
		{
			GetComponent<cs_clothes>().f_hide_hat();
			GetComponent<cs_customize>().f_emotion("sleep");
			anim = "metarig|Sleep";
			pos = b.position + b.up * bscale / 2.2f;
			state = 58;
		}
		else if (n == "trigger_deck")
		{
			anim = "metarig|SitDeck";
			pos = b.position + b.up * bscale / 3f;
			state = 54;
		}
		else if (n == "trigger_swimring2")
		{
			anim = "metarig|Swimring";
			pos = b.position + b.forward * 0.4f + b.up * bscale / 2.8f;
			state = 54;
		}
		else if (n == "trigger_dolphin")
		{
			anim = "metarig|SitDolphin";
			pos = b.position + b.up * (bscale / 2f - 0.27f) + b.forward * (bscale / 4f - 0.35f);
			state = 54;
		}
		else if (n == "trigger_bicycle")
		{
			anim = "metarig|SitDolphin";
			pos = b.position + b.up * (bscale / 2f - 0.14f) + b.forward * (bscale / 3f - 0.36f);
			state = 54;
		}
		if (state == 8 || state == 58 || n == "trigger_deck" || n == "trigger_swimring2")
		{
			GetComponent<cs_clothes>().f_hide_tail();
		}
		if (state == 54)
		{
			transform.parent = b;
		}
		if (is_float)
		{
			// Layer 9 keeps the ridden float out of the exit probes.
			b.parent.gameObject.layer = 9;
			b.parent.GetComponent<Buoyancy>().f_splash_delay(0.5f);
		}
		animator_comp.Play(anim, 0);
		f_target(pos, b.rotation, state, 90);
	}

	private void f_bench_up ()
	{
		string n = "none";
		if (target_bench != null)
		{
			n = target_bench.name;
		}
		// The coaster is left only while its cart stands (steps 0 and 4).
		if (n == "trigger_rc")
		{
			int cart_step = target_bench.transform.parent.parent.GetComponent<cs_cart>().cart_step;
			if (cart_step != 0 && cart_step != 4)
			{
				return;
			}
		}
		if (cs_main.gui_state == "gui_btns")
		{
			cs_main.gui_ref.GetComponent<cs_main>().gui_btns.GetComponent<cs_gui_btns>().f_activate("none");
		}
		if (n != "trigger_fw")
		{
			transform.parent = null;
		}
		Vector3 pos = transform.position + transform.forward * 0.4f;
		string anim = "metarig|SitBenchUp";
		int state = 2;
		if (sit_state == 58)
		{
			animator_comp.Play("metarig|SleepUp", 0);
			f_target(Vector3.zero, transform.rotation, 59, 0);
			StartCoroutine(f_restore_sleep());
			return;
		}
		else if (sit_state == 6)
		{
			anim = "metarig|SitCafeUp";
			pos = transform.position + transform.right * -0.7f - transform.forward * 0.2f;
			state = 7;
		}
		else if (n == "trigger_deck")
		{
			anim = "metarig|SitDeckUp";
			pos = transform.position + transform.right * 0.8f + transform.forward * 0.5f;
			state = 56;
		}
		else if (n == "trigger_swimring2" || n == "trigger_dolphin")
		{
			anim = "metarig|SwimringUp";
			float density = 450f;
			if (n == "trigger_dolphin")
			{
				anim = "metarig|SitDolphinUp";
				density = 150f;
			}
			pos = transform.position + transform.right * 1.1f + transform.up * 0.6f;
			state = 56;
			Transform ride = target_bench.transform.parent;
			// The float goes back to its empty buoyancy unless the partner still rides it.
			if (target_bench.transform.Find("obj_chara") == null)
			{
				ride.GetComponent<Buoyancy>().f_new_density(density);
				ride.gameObject.layer = 0;
			}
			ride.GetComponent<Buoyancy>().f_splash();
		}
		else if (n == "trigger_bicycle")
		{
			anim = "metarig|SitSawUp";
			pos = transform.position - transform.forward * 0.5f + transform.up * 0.6f;
			target_bench.GetComponentInParent<cs_bicycle>().f_deactivate();
		}
		else if (n == "trigger_saw" || n == "trigger_horse" || n == "trigger_rhorse")
		{
			anim = "metarig|SitSawUp";
			pos = transform.position - transform.forward * 0.6f;
			if (n == "trigger_saw")
			{
				cs_gui_btns.swing_stop = true;
				f_level(target_bench.transform.parent.parent);
			}
			else if (n == "trigger_rhorse")
			{
				f_level(target_bench.transform.parent);
			}
		}
		else if (n == "trigger_swing")
		{
			f_level(target_bench.transform.parent);
		}
		animator_comp.Play(anim, 0);
		f_target(pos, transform.rotation, state, 60);
	}

	IEnumerator f_restore_sleep ()
	{
		yield return new WaitForSeconds(2.5f);
		GetComponent<cs_clothes>().f_restore_hat();
		GetComponent<cs_customize>().f_reset_emotion(0);
		f_target(transform.position + transform.forward * 0.35f, transform.rotation, 7, 50);
	}

	/// <summary>
	/// Night sleep without a partner: lies down at once on the bed, or where the player stands.
	/// </summary>
	public void f_begin_sleep ()
	{
		GameObject bed = GameObject.Find("trigger_bed");
		f_rb_reset();
		f_enable_kinematic();
		GetComponent<cs_clothes>().f_hide_hat();
		GetComponent<cs_clothes>().f_hide_tail();
		GetComponent<cs_clothes>().f_change_hold("0");
		GetComponent<cs_customize>().f_emotion("sleep");
		animator_comp.Play("metarig|SleepIdle", 0);
		target_bench = bed;
		if (bed != null)
		{
			transform.rotation = bed.transform.rotation;
			transform.position = bed.transform.position + bed.transform.up * GetComponent<cs_customize>().bscale / 2.2f;
		}
		f_target(Vector3.zero, transform.rotation, 58, 0);
	}

	// Counter at 1: snap to the target and move the seat state on.
	private void f_settle ()
	{
		lerp_time = 0f;
		if (target_pos != Vector3.zero)
		{
			transform.position = target_pos;
			transform.rotation = target_rot;
			target_pos = Vector3.zero;
		}
		string n = "none";
		if (target_bench != null)
		{
			n = target_bench.name;
		}
		if (sit_state == 5)
		{
			sit_state = 1;
			if (n == "trigger_swing" || n == "trigger_saw" || n == "trigger_horse" || n == "trigger_rhorse" || n == "trigger_rc")
			{
				transform.parent = target_bench.transform;
				sit_state = 9;
				if (n == "trigger_swing")
				{
					animator_comp.CrossFade("metarig|SwingIdle", 0.2f, 0);
				}
				else if (n != "trigger_rc")
				{
					animator_comp.CrossFade("metarig|SitSawIdle", 0.2f, 0);
				}
				// The A button pushes the swing, the see-saw and the rodeo horse.
				if (n != "trigger_rc" && n != "trigger_horse")
				{
					cs_gui_btns.swing_stop = false;
					cs_main.gui_ref.GetComponent<cs_main>().gui_btns.GetComponent<cs_gui_btns>().f_activate("gui_btns");
				}
			}
		}
		else if (sit_state == 8)
		{
			sit_state = 6;
		}
		else if (sit_state == 15)
		{
			sit_state = 11;
		}
		else if (sit_state == 54)
		{
			// Riding densities: the dolphin 220, the swim ring 550.
			sit_state = 57;
			if (n == "trigger_deck")
			{
				sit_state = 53;
			}
			else if (n == "trigger_swimring2")
			{
				target_bench.transform.parent.GetComponent<Buoyancy>().f_new_density(550f);
				sit_state = 55;
			}
			else if (n == "trigger_dolphin")
			{
				GetComponent<cs_customize>().f_emotion("dolphin");
				target_bench.transform.parent.GetComponent<Buoyancy>().f_new_density(220f);
			}
			else if (n == "trigger_bicycle")
			{
				GetComponent<cs_customize>().f_emotion("bicycle");
				cs_bicycle bicycle = target_bench.GetComponentInParent<cs_bicycle>();
				bicycle.footl_bone = GetComponent<cs_customize>().footl_bone;
				bicycle.footr_bone = GetComponent<cs_customize>().footr_bone;
				bicycle.f_activate(GetComponent<cs_customize>().bscale);
			}
		}
		else if (sit_state == 2 || sit_state == 7 || sit_state == 12 || sit_state == 52 || sit_state == 56)
		{
			f_disable_kinematic();
			GetComponent<Buoyancy>().water_float = false;
			GetComponent<cs_clothes>().f_restore_tail();
			GetComponent<cs_clothes>().f_restore_hold();
			sit_state = 0;
			target_bench = null;
		}
		Camera.main.GetComponent<cs_camera>().f_default_height();
	}

	// Into the water (true) or out of it on foot (false).
	private void f_swim (bool swim)
	{
		Buoyancy buoy = GetComponent<Buoyancy>();
		buoy.water_float = swim;
		if (swim)
		{
			GetComponent<cs_clothes>().f_change_hold("0");
			f_rb_reset();
			transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
			animator_comp.Play("metarig|SwimIdle", 0);
			buoy.f_splash();
			sit_state = 50;
		}
		else
		{
			animator_comp.CrossFade("metarig|AAAIdle", 0.2f, 0);
			GetComponent<cs_clothes>().f_restore_hold();
			sit_state = 0;
		}
		walk_state = "idle";
		Camera.main.GetComponent<cs_camera>().f_default_height();
	}

	// The tool follows the event: the water gun in the VR battle, the broom at the leaf job and the
	// racket while the partner plays tennis. A tool set from outside stays until this changes.
	private void f_wgun_update ()
	{
		int tool = 0;
		if (cs_main.vr == 1)
		{
			tool = 2;
		}
		else if (cs_main.vr == 4)
		{
			tool = 4;
		}
		else if (cs_chara.behavior == "tennis")
		{
			tool = 3;
		}
		if (tool != wgun_rem)
		{
			wgun_rem = tool;
			wgun = tool;
			if (tool > 1)
			{
				Camera.main.GetComponent<cs_camera>().f_wgun_lock(tool);
			}
			else
			{
				Camera.main.GetComponent<cs_camera>().f_wgun_reset();
			}
		}
	}

	public void f_wgun_use ()
	{
		if (action_cooldown > 0)
		{
			return;
		}
		action_cooldown = 10;
		// Shoots along the camera's yaw, lowered by half the camera pitch as the arms aim.
		cs_camera cam = Camera.main.GetComponent<cs_camera>();
		transform.rotation = Quaternion.Euler(0f, cam.camera_x_current, 0f);
		Vector3 dir = Quaternion.Euler(Mathf.Clamp(cam.camera_y_wgun, -20f, 30f) / 2f, cam.camera_x_current, 0f) * Vector3.forward;
		GameObject pf_wball = Resources.Load("pf_wball", typeof(GameObject)) as GameObject;
		GameObject wball = Instantiate(pf_wball, transform.position + transform.up * 1.1f + dir * 0.5f, transform.rotation);
		wball.name = "obj_wball";
		wball.GetComponent<Rigidbody>().velocity = dir * 15f;
	}

	/// <summary>
	/// Returns the tennis ball when it is within 2 of the chest, 25 degrees up along the facing.
	/// </summary>
	public IEnumerator f_tennis_use ()
	{
		if (action_cooldown > 0)
		{
			yield break;
		}
		action_cooldown = 50;
		animator_comp.Play("metarig|RHandNone", 2);
		animator_comp.Play("metarig|UseTennis", 4);
		yield return new WaitForSeconds(0.3f);
		audio_src.PlayOneShot(cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_tennis, 1f);
		Transform tennis_ball = GameObject.Find("obj_tennis_net").transform.Find("pf_tennis_ball");
		if (Vector3.Distance(transform.position + transform.up * 1f, tennis_ball.position) < 2f)
		{
			Vector3 dir = Quaternion.AngleAxis(-25f, transform.right) * transform.forward;
			tennis_ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
			tennis_ball.GetComponent<Rigidbody>().AddForce(dir * 24f, ForceMode.Impulse);
			tennis_ball.GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Sweeps the leaves (colliders under a "leaves" object of the job) within 1 in front; the job
	/// ends when all are swept.
	/// </summary>
	public IEnumerator f_broom_use ()
	{
		if (action_cooldown > 0)
		{
			yield break;
		}
		action_cooldown = 25;
		animator_comp.Play("metarig|UseBroom", 4);
		yield return new WaitForSeconds(0.3f);
		foreach (Collider leaf in Physics.OverlapSphere(transform.position + transform.forward * 0.7f, 1f))
		{
			if (leaf.transform.parent != null && leaf.transform.parent.name == "leaves")
			{
				cs_arubaito job = leaf.GetComponentInParent<cs_arubaito>();
				Destroy(leaf.gameObject);
				job.leaves_done++;
				cs_main.gui_ref.GetComponent<cs_main>().f_arubaito_update(job.leaves_done);
				if (job.leaves_done == job.leaves_total)
				{
					job.f_event_end();
				}
			}
		}
	}

	/// <summary>
	/// Waters with the can in hand: its "ps_water" child, when it has one, pours.
	/// </summary>
	public IEnumerator f_wcan_use ()
	{
		if (action_cooldown > 0)
		{
			yield break;
		}
		action_cooldown = 50;
		animator_comp.Play("metarig|UseWcan", 4);
		yield return new WaitForSeconds(0.3f);
		GameObject obj_hold = GetComponent<cs_clothes>().obj_hold;
		if (obj_hold != null && obj_hold.transform.Find("ps_water") != null)
		{
			obj_hold.transform.Find("ps_water").GetComponent<ParticleSystem>().Play();
		}
	}

	/// <summary>
	/// One tap of the 100 m dash: each tap adds speed, which fades between taps.
	/// </summary>
	public void f_run ()
	{
		if (sit_state == 0)
		{
			run_speed = Mathf.Clamp(run_speed + 0.8f, 0f, 10f);
		}
	}

	public void f_swing ()
	{
		// Pushes only while the seat leans less than 50 degrees.
		if (transform.parent != null && Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.x, 0f)) < 50f)
		{
			animator_comp.Play("metarig|Swing", 0);
			Rigidbody body = transform.parent.parent.GetComponent<Rigidbody>();
			body.isKinematic = false;
			body.AddForce(transform.forward * 30f, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// The rodeo horse rocks on its spring: a push tips it forward about its right axis.
	/// </summary>
	public void f_horse ()
	{
		if (transform.parent != null)
		{
			Rigidbody body = transform.parent.parent.GetComponent<Rigidbody>();
			body.isKinematic = false;
			body.AddTorque(transform.right * 20f, ForceMode.Impulse);
		}
	}

	void Update ()
	{
		f_fix_height(false);
		f_wgun_update();
		// Standing up ends a date.
		if (Input.GetKeyDown("e") && cs_main.gui_state == "date")
		{
			cs_main.gui_ref.GetComponent<cs_main>().f_spot_close();
		}
		if (Input.GetKeyDown("e") && (cs_main.gui_state == "none" || cs_main.gui_state == "gui_btns") && target_pos_counter == 0)
		{
			f_sit();
		}
		// A click on the spot at hand uses it (cs_main.f_action), as cs_trigger_menu's spots are;
		// in a job ("nogui") too.
		RaycastHit hit;
		if (Input.GetKeyDown("mouse 0") && (cs_main.gui_state == "none" || cs_main.gui_state == "nogui") && cs_main.interact_spot != null && cs_main.interact_spot.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10f))
		{
			cs_main.gui_ref.GetComponent<cs_main>().f_action(cs_main.interact_spot);
		}
		// On the bicycle the pedals turn with its front wheel.
		if (sit_state == 57 && target_bench.name == "trigger_bicycle")
		{
			cs_bicycle bicycle = target_bench.GetComponentInParent<cs_bicycle>();
			pedal_time = (pedal_time + bicycle.wheelColliders[0].rpm / 60f * Time.deltaTime) % 1f;
			bicycle.f_pedals(pedal_time);
		}
	}

	void FixedUpdate ()
	{
		if (action_cooldown > 0)
		{
			action_cooldown -= 1;
		}
		// Walking, swimming, the dash, or pushing the float ridden.
		Vector3 dir = Vector3.zero;
		if (target_pos_counter == 0 && (cs_main.gui_state == "none" || cs_main.gui_state == "nogui"))
		{
			dir = Quaternion.Euler(0f, Camera.main.GetComponent<cs_camera>().camera_x_current, 0f) * new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), 0f, CnControls.CnInputManager.GetAxis("Vertical"));
			if (dir.magnitude > 1f)
			{
				dir = dir.normalized;
			}
		}
		Vector3 velo = rb_comp.velocity;
		if (cs_main.vr == 6 && sit_state == 0)
		{
			run_speed = run_speed * 0.98f;
			rb_comp.velocity = new Vector3(0f, velo.y, 0f) + transform.forward * run_speed;
		}
		else if (target_pos_counter == 0 && (sit_state == 0 || sit_state == 50))
		{
			float speed = 2.5f;
			if (Input.GetKey("left shift"))
			{
				speed = 6f;
			}
			if (sit_state == 50)
			{
				speed = speed / 2f;
			}
			rb_comp.velocity = new Vector3(dir.x * speed, velo.y, dir.z * speed);
			if (dir.magnitude > 0.1f)
			{
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), 0.2f);
			}
		}
		else if ((sit_state == 55 || sit_state == 57) && dir.magnitude > 0.1f && target_bench.name != "trigger_bicycle")
		{
			target_bench.transform.parent.GetComponent<Rigidbody>().AddForce(dir * 5f);
		}
		f_walk_anim(new Vector3(rb_comp.velocity.x, 0f, rb_comp.velocity.z).magnitude);

		// Left the water while swimming.
		if (sit_state == 50 && !GetComponent<Buoyancy>().water_float)
		{
			f_swim(false);
		}

		// Standing still, the head turns to a random side now and then, and back again.
		if (idle_counter > 0)
		{
			idle_counter -= 1;
		}
		else
		{
			idle_counter = UnityEngine.Random.Range(150, 250);
			if (head_rot_target == Vector3.zero && sit_state == 0 && walk_state == "idle" && cs_main.gui_state == "none")
			{
				head_rot_target = new Vector3(UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-15, 15), 0f);
			}
			else
			{
				f_idle_stop();
			}
		}

		if (target_pos_counter > 0)
		{
			target_pos_counter -= 1;
		}
		if (target_pos_counter > 0 && target_pos != Vector3.zero)
		{
			lerp_time += Time.deltaTime / 2f;
			transform.position = Vector3.Lerp(transform.position, target_pos, lerp_time);
			transform.rotation = Quaternion.Slerp(transform.rotation, target_rot, 0.1f);
			if (Vector3.Distance(transform.position, target_pos) < 0.0001f && Quaternion.Angle(transform.rotation, target_rot) < 1f)
			{
				target_pos_counter = 1;
			}
		}
		if (target_pos_counter == 1)
		{
			f_settle();
		}
	}

	// Animator triggers from the speed, as cs_walk sets them for the other bodies.
	private void f_walk_anim (float speed)
	{
		string new_state = "idle";
		if (speed > 3f && sit_state == 0 || speed > 1.5f && sit_state == 50)
		{
			new_state = "run";
		}
		else if (speed > 0.1f)
		{
			new_state = "walk";
		}
		if (sit_state != 0 && sit_state != 50)
		{
			walk_state = "idle";
		}
		else if (new_state != walk_state && !animator_comp.IsInTransition(0))
		{
			if (sit_state == 0)
			{
				animator_comp.SetTrigger(walk_state + "_" + new_state);
			}
			else if (new_state == "run")
			{
				animator_comp.SetTrigger("idle_swim");
			}
			else if (walk_state == "run")
			{
				animator_comp.SetTrigger("swim_idle");
			}
			walk_state = new_state;
		}
	}

	void LateUpdate ()
	{
		head_rot_current = Vector3.Lerp(head_rot_current, head_rot_target, Time.deltaTime * 3f);
		head_bone.Rotate(head_rot_current);
	}

	void OnTriggerEnter (Collider other)
	{
		GameObject spot = other.gameObject;
		bool seated = System.Array.IndexOf(seated_states, sit_state) > -1;
		// The seat or table the player is at; the menus, the partner and the rides read it.
		if (other.tag == "tag_bench" || spot.name == "trigger_table" || spot.name == "trigger_2table" || spot.name == "trigger_2desk")
		{
			if (!seated)
			{
				cs_main.bench_spot = spot;
			}
			// In the café job the dish in hand is served at the customer's desk.
			cs_cafe.f_serve(spot);
		}
		else if (spot.GetComponent<cs_shop>() != null)
		{
			cs_main.interact_spot = spot;
		}
		else if (other.tag == "tag_action" && spot.GetComponent<cs_action>().action == "door")
		{
			cs_door door = spot.transform.parent.GetComponent<cs_door>();
			if (door.door_state == 0 && door.door_lock == "0")
			{
				audio_src.PlayOneShot(cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_door, 1f);
				door.f_door();
			}
		}
		else if (other.tag == "tag_action")
		{
			cs_main.interact_spot = spot;
		}
		else if (spot.name == "trigger_goal" && cs_main.vr == 6)
		{
			run_speed = 0f;
			spot.GetComponentInParent<cs_100m>().f_event_end();
		}
		else if (spot.name == "trigger_final")
		{
			// The day-8 ending is reached at the partner: her top, or the pillow, is her ending's
			// achievement on the title, kept with the settings.
			int g = cs_main.player.gfref;
			cs_main.sett.achievements[g] = g == 8 ? cs_main.player.pillow : cs_main.girls[g].bequip[2];
			cs_main.gui_ref.GetComponent<cs_save>().f_save_sett();
			// The story closes there as the shrine's ending does (cs_loader.f_game_end), framing her.
			cs_main.gui_state = "final";
			Camera.main.GetComponent<cs_camera>().f_zoom_spot(g == 8 ? spot.transform.Find("pf_pillow").gameObject : cs_main.gui_ref.GetComponent<cs_main>().obj_chara);
			GameObject gui_game_end = FindObjectOfType<cs_loader>().gui_game_end;
			gui_game_end.SetActive(true);
			gui_game_end.transform.Find("game_over").gameObject.SetActive(false);
			gui_game_end.transform.Find("game_end").gameObject.SetActive(true);
			cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();
		}
		else if (spot.name.StartsWith("trigger_swimup") && sit_state == 50)
		{
			// Climbs out onto the ledge at the exit's trigger_spot.
			Transform exit_spot = spot.transform.Find("trigger_spot");
			f_enable_kinematic();
			GetComponent<Buoyancy>().f_splash_delay(0.5f);
			animator_comp.Play("metarig|SwimUp", 0);
			f_target(exit_spot.position, exit_spot.rotation, 52, 50);
		}
		OnTriggerStay(other);
	}

	void OnTriggerStay (Collider other)
	{
		if (other.gameObject.name == "obj_pool" || other.gameObject.name == "obj_river")
		{
			Buoyancy buoy = GetComponent<Buoyancy>();
			// Positive when the surface is above the feet; deeper than 1.2 - bscale is swimming.
			float sea_level = other.transform.position.y - transform.position.y;
			float swim_level = 1.2f - GetComponent<cs_customize>().bscale;
			if (sea_level > 0f)
			{
				buoy.sea_delay = 90;
			}
			if (buoy.water_ref == null)
			{
				buoy.f_activate(other.gameObject);
			}
			if (sea_level > swim_level && sit_state == 0 && target_pos_counter == 0)
			{
				f_swim(true);
			}
			else if (sea_level < swim_level - 0.1f && sit_state == 50)
			{
				f_swim(false);
			}
		}
	}

	void OnCollisionEnter (Collision coll)
	{
		// Touching the one who hides finds her; a cat's fireball costs a hit point, and the last one
		// loses the battle.
		string n = coll.transform.name;
		if (cs_main.vr == 3 && (n == "obj_chara" || n == "pf_pillow"))
		{
			cs_main.date_spot.GetComponentInParent<cs_hideseek>().f_hideseek_win();
		}
		else if (cs_main.vr == 1 && n == "pf_fireball")
		{
			Destroy(coll.transform.gameObject);
			cs_main.gui_ref.GetComponent<cs_main>().f_hp_update(-1);
			if (cs_main.player.hp == 0)
			{
				cs_main.date_spot.GetComponentInParent<cs_wg>().f_defeat();
			}
		}
	}

	void OnTriggerExit (Collider other)
	{
		// Walking off forgets the spot; while seated it is kept.
		if (other.gameObject == cs_main.bench_spot && System.Array.IndexOf(seated_states, sit_state) == -1)
		{
			cs_main.bench_spot = null;
		}
		else if (other.gameObject == cs_main.interact_spot)
		{
			cs_main.interact_spot = null;
		}
		else if (other.tag == "tag_action" && other.GetComponent<cs_action>().action == "door" && other.transform.parent.GetComponent<cs_door>().door_state == 2)
		{
			other.transform.parent.GetComponent<cs_door>().f_door();
		}
	}
}
