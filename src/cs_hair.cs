/*
 * Drives procedural sway for a character's hair rig. f_initialize looks up the hair bones by path
 * under this object and the spine under parent_body. Each Update samples the body's forward speed
 * and yaw rate. Each LateUpdate turns those values, the hair root's tilt and the parent's local
 * yaw into local rotations for the front, side, back and tail bones. The *_delayed fields carry
 * smoothed values from one frame to the next. f_randoseru can pose the tail bones and reparent
 * them onto another object, and f_rot_reset zeroes the back and tail bones.
 */
using UnityEngine;

public class cs_hair : MonoBehaviour
{
    /// <summary>
    /// Roll of the hair root, computed as 180 minus its world z angle and clamped to ±25;
    /// h_rot_z_delayed keeps the smoothed copy between frames.
    /// </summary>
    private float h_rot_z;
    private float h_rot_z_delayed;
    /// <summary>
    /// Pitch of the hair root, mapped into -180..180 and clamped to ±25.
    /// </summary>
    private float h_rot_x;
    private float h_rot_x_delayed;
    /// <summary>
    /// Local yaw of this object's parent, mapped and clamped the same way as h_rot_x.
    /// </summary>
    private float h_rot_y;
    /// <summary>
    /// Forward speed along this object's local z, eased toward body_vel by 10×deltaTime each
    /// Update.
    /// </summary>
    private float tmp_velf;
    /// <summary>
    /// Yaw rate around local y, read from the rigidbody, clamped to ±3 and snapped to 0 inside
    /// ±0.01.
    /// </summary>
    private float tmp_velr;
    private float tmp_velr_delayed;
    private float body_vel;
    /// <summary>
    /// Must be assigned before Start. f_initialize reads its Rigidbody, its NavMeshAgent and its
    /// body/metarig/hips/spine child, and the spine lookup throws if that path is missing.
    /// </summary>
    public GameObject parent_body;
    /// <summary>
    /// Also serves as the "initialized" flag: Start and f_randoseru call f_initialize only while
    /// this field is null.
    /// </summary>
    private Transform hair_base;
    private Transform body_bone;
    private Transform front_bone1;
    private Transform front_bone2;
    private Transform front_bone3;
    private Transform side_bone_left;
    private Transform side_bone_right;
    private Transform back_bone1;
    private Transform back_bone2;
    private Transform back_bone3;
    private Transform tail_bone1;
    private Transform tail_bone2;
    private Transform tail_bone3;
    private Transform tail_bone4;
    private Transform tail_bone5;
    private Transform tail_bone_left1;
    private Transform tail_bone_right1;
    private Transform tail_bone_left2;
    private Transform tail_bone_right2;
    private Transform tail_bone_left3;
    private Transform tail_bone_right3;
    private float angle_diff;
    private Rigidbody rb_comp;
    private UnityEngine.AI.NavMeshAgent navmesh_comp;
    /// <summary>
    /// True when a child named front_fix exists. It flips the sign of the yaw-rate roll, scales
    /// angle_diff by 1.25 and changes how body pitch feeds into angle_diff.
    /// </summary>
    private bool front_fix;
    /// <summary>
    /// When false, the three tail-bearing branches of LateUpdate leave their bones alone, so a pose
    /// set by f_randoseru is kept; the front and side bones still move.
    /// </summary>
    public bool back_enable = true;

   /// <summary>
   /// Sets the back and tail bones to identity local rotation and skips any bone that was not
   /// found. Only the first bone of each tail chain is null-checked, so a rig that has that bone
   /// must have the rest of its chain.
   /// </summary>
   public void f_rot_reset()
   {
       parent_body.GetComponent<cs_customize>().f_rot_reset();
       if (back_bone1 != null)
       {
           back_bone1.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
       }
       if (back_bone2 != null)
       {
           back_bone2.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
       }
       if (back_bone3 != null)
       {
           back_bone3.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
       }
       if (tail_bone_left1 != null)
       {
           back_bone3.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone_left1.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone_left2.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone_left3.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
       }
       if (tail_bone_right1 != null)
       {
           back_bone1.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone_right1.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone_right2.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone_right3.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
       }
       if (tail_bone1 != null)
       {
           back_bone2.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone1.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone2.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           tail_bone3.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           if (tail_bone4 != null)
           {
               tail_bone4.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
           }
       }
   }

   /// <summary>
   /// For the listed prefab names, switches off back sway, sets fixed angles and moves part of the
   /// tail chain under randoseru so that part follows that object. The reset runs first so every
   /// pose starts from zero, and any other name gets only the reset. Nothing in this method parents
   /// the bones back.
   /// </summary>
   public void f_randoseru(GameObject randoseru)
   {
       if (this.hair_base == null)
       {
           f_initialize();
       }
       f_rot_reset();
       // The braid branch null-checks every bone. The branches below use bones directly, so those
       // prefabs must contain them.
       if (gameObject.name == "pf_hair_braid" || gameObject.name == "pf_hair_2braid")
       {
           back_enable = false;
           if (back_bone1 != null)
           {
               back_bone1.transform.localRotation = Quaternion.Euler(new Vector3(-13f, 0f, 0f));
           }
           if (back_bone2 != null)
           {
               back_bone2.transform.localRotation = Quaternion.Euler(new Vector3(-13f, 0f, 0f));
           }
           if (back_bone3 != null)
           {
               back_bone3.transform.localRotation = Quaternion.Euler(new Vector3(-13f, 0f, 0f));
           }
           if (tail_bone3 != null)
           {
               tail_bone3.transform.localRotation = Quaternion.Euler(new Vector3(13f, 0f, 0f));
           }
           if (tail_bone4 != null)
           {
               tail_bone4.transform.localRotation = Quaternion.Euler(new Vector3(20f, 0f, 0f));
           }
           if (tail_bone_left3 != null)
           {
               tail_bone_left3.transform.localRotation = Quaternion.Euler(new Vector3(13f, 0f, 0f));
           }
           if (tail_bone_right3 != null)
           {
               tail_bone_right3.transform.localRotation = Quaternion.Euler(new Vector3(13f, 0f, 0f));
           }
           if (tail_bone1 != null)
           {
               // Reparenting the first tail bone takes its whole child chain along, so tail_bone3
               // and tail_bone4, posed above, move with randoseru too.
               tail_bone1.parent = randoseru.transform;
           }
           if (tail_bone_left1 != null)
           {
               tail_bone_left1.parent = randoseru.transform;
           }
           if (tail_bone_right1 != null)
           {
               tail_bone_right1.parent = randoseru.transform;
           }
       }
       if (gameObject.name == "pf_hair_2stail")
       {
           back_enable = false;
           back_bone1.transform.localRotation = Quaternion.Euler(new Vector3(-20f, 0f, 0f));
           back_bone3.transform.localRotation = Quaternion.Euler(new Vector3(-20f, 0f, 0f));
           tail_bone_left3.transform.localRotation = Quaternion.Euler(new Vector3(10f, 0f, 0f));
           tail_bone_right3.transform.localRotation = Quaternion.Euler(new Vector3(10f, 0f, 0f));
           tail_bone_left1.parent = randoseru.transform;
           tail_bone_right1.parent = randoseru.transform;
       }
       if (gameObject.name == "pf_hair_2rtail")
       {
           back_enable = false;
           back_bone1.transform.localRotation = Quaternion.Euler(new Vector3(-35f, 0f, -5f));
           back_bone3.transform.localRotation = Quaternion.Euler(new Vector3(-35f, 0f, 5f));
           tail_bone_left1.parent = randoseru.transform;
           tail_bone_right1.parent = randoseru.transform;
       }
       if (gameObject.name == "pf_hair_long" || gameObject.name == "pf_hair_long2" || gameObject.name == "pf_hair_longbun")
       {
           back_enable = false;
           tail_bone_left1.transform.localRotation = Quaternion.Euler(new Vector3(-10f, 0f, 0f));
           tail_bone1.transform.localRotation = Quaternion.Euler(new Vector3(-10f, 0f, 0f));
           tail_bone_right1.transform.localRotation = Quaternion.Euler(new Vector3(-10f, 0f, 0f));
           // Long hair is reparented from the second bone, so the first bones stay on the head at
           // -10 degrees.
           tail_bone2.parent = randoseru.transform;
           tail_bone_left2.parent = randoseru.transform;
           tail_bone_right2.parent = randoseru.transform;
       }
       if (gameObject.name == "pf_hair_2tail" || gameObject.name == "pf_hair_2tailbun")
       {
           back_enable = false;
           back_bone1.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -5f));
           back_bone3.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 5f));
           tail_bone_left1.parent = randoseru.transform;
           tail_bone_right1.parent = randoseru.transform;
       }
       if (gameObject.name == "pf_hair_medium")
       {
           back_enable = false;
           tail_bone_left1.transform.localRotation = Quaternion.Euler(new Vector3(-10f, 15f, 15f));
           tail_bone1.transform.localRotation = Quaternion.Euler(new Vector3(-20f, 0f, 0f));
           tail_bone_right1.transform.localRotation = Quaternion.Euler(new Vector3(-10f, -15f, -15f));
           tail_bone1.parent = randoseru.transform;
           tail_bone_left1.parent = randoseru.transform;
           tail_bone_right1.parent = randoseru.transform;
       }
       if (gameObject.name == "pf_hair_ponytail")
       {
           back_enable = false;
           back_bone2.transform.localRotation = Quaternion.Euler(new Vector3(-15f, 0f, 0f));
           tail_bone2.transform.localRotation = Quaternion.Euler(new Vector3(-30f, 0f, 35f));
           tail_bone3.transform.localRotation = Quaternion.Euler(new Vector3(0f, 10f, 35f));
           // Only tail_bone3 and the bones below it go to randoseru; tail_bone1 and tail_bone2
           // keep following the head.
           tail_bone3.parent = randoseru.transform;
       }
  }


    /// <summary>
    /// The left tail hangs under back.003, the right tail under back.001 and the centre tail under
    /// back.002. LateUpdate therefore drives back_bone3 together with the left chain and back_bone1
    /// together with the right chain. Any path not found leaves its field null.
    /// </summary>
    void f_initialize()
    {
        if (transform.Find("front_fix") != null)
        {
            this.front_fix = true;
        }
        this.rb_comp = this.parent_body.GetComponent<Rigidbody>();
        navmesh_comp = this.parent_body.GetComponent<UnityEngine.AI.NavMeshAgent>();
        this.hair_base = transform.Find("metarig/bone_hroot");
        this.body_bone = this.parent_body.transform.Find("body/metarig/hips/spine").transform;
        this.front_bone1 = transform.Find("metarig/bone_hroot/bone_htop.001");
        this.front_bone2 = transform.Find("metarig/bone_hroot/bone_htop.002");
        this.front_bone3 = transform.Find("metarig/bone_hroot/bone_htop.003");
        this.side_bone_left = transform.Find("metarig/bone_hroot/bone_hleft");
        this.side_bone_right = transform.Find("metarig/bone_hroot/bone_hright");
        this.back_bone1 = transform.Find("metarig/bone_hroot/bone_hback.001");
        this.back_bone2 = transform.Find("metarig/bone_hroot/bone_hback.002");
        this.back_bone3 = transform.Find("metarig/bone_hroot/bone_hback.003");
        this.tail_bone1 = transform.Find("metarig/bone_hroot/bone_hback.002/bone_htail.001");
        this.tail_bone2 = transform.Find("metarig/bone_hroot/bone_hback.002/bone_htail.001/bone_htail.002");
        this.tail_bone3 = transform.Find("metarig/bone_hroot/bone_hback.002/bone_htail.001/bone_htail.002/bone_htail.003");
        this.tail_bone4 = transform.Find("metarig/bone_hroot/bone_hback.002/bone_htail.001/bone_htail.002/bone_htail.003/bone_htail.004");
        this.tail_bone_left1 = transform.Find("metarig/bone_hroot/bone_hback.003/bone_htail_left.001");
        this.tail_bone_right1 = transform.Find("metarig/bone_hroot/bone_hback.001/bone_htail_right.001");
        this.tail_bone_left2 = transform.Find("metarig/bone_hroot/bone_hback.003/bone_htail_left.001/bone_htail_left.002");
        this.tail_bone_right2 = transform.Find("metarig/bone_hroot/bone_hback.001/bone_htail_right.001/bone_htail_right.002");
        this.tail_bone_left3 = transform.Find("metarig/bone_hroot/bone_hback.003/bone_htail_left.001/bone_htail_left.002/bone_htail_left.003");
        this.tail_bone_right3 = transform.Find("metarig/bone_hroot/bone_hback.001/bone_htail_right.001/bone_htail_right.002/bone_htail_right.003");
    }

    /// <summary>
    /// Skips initialization if f_randoseru already ran it.
    /// </summary>
    void Start()
   {
       if (this.hair_base == null)
       {
           f_initialize();
       }
   }

    /// <summary>
    /// Uses the NavMeshAgent when one exists and falls back to the Rigidbody. With neither,
    /// body_vel keeps its last value.
    /// </summary>
    void Update()
    {
        if (this.navmesh_comp != null)
       {
           // If the agent wants no forward motion, body_vel is forced to 0 even while the agent is
           // still moving. For example, velocity 1.5 forward with desiredVelocity zero gives 0, so
           // the hair settles as the body stops.
           float desired_speed = Vector3.Project(navmesh_comp.desiredVelocity, this.transform.forward).magnitude;
           this.body_vel = transform.InverseTransformDirection(this.navmesh_comp.velocity).z;
           if (desired_speed == 0) this.body_vel = 0f;
       }
       else if (this.rb_comp != null)
       {
           this.body_vel = transform.InverseTransformDirection(this.rb_comp.velocity).z;
       }
       // At 60 fps the factor is about 0.167, so moving from 0 toward a speed of 3 gives 0.5 after
       // the first frame.
       this.tmp_velf = Mathf.Lerp(this.tmp_velf, this.body_vel, Time.deltaTime * 10f);

       // The yaw rate comes only from a rigidbody. Without one, tmp_velr stays at its last value,
       // which is 0 at start.
       if (this.rb_comp != null)
       {
           this.tmp_velr = transform.InverseTransformDirection(this.rb_comp.angularVelocity).y;
       }
       this.tmp_velr = Mathf.Clamp(this.tmp_velr, -3f, 3f);
       if (this.tmp_velr < 0.01f && this.tmp_velr > -0.01f)
       {
           this.tmp_velr = 0f;
       }
    }

    /// <summary>
    /// Needs f_initialize to have run: hair_base, body_bone and the front and side bones are used
    /// without checks, and transform.parent must exist.
    /// </summary>
    void LateUpdate()
    {
        this.h_rot_x = this.hair_base.eulerAngles.x;

       // Euler angles come back in 0..360, so 350 becomes -10 here.
       if (this.h_rot_x > 180f)
       {
           this.h_rot_x -= 360f;
       }
       this.h_rot_x = Mathf.Clamp(this.h_rot_x, -25f, 25f);

       // A root z angle of 170 gives 10 and 190 gives -10, while a z angle near 0 gives 180, which
       // clamps to 25.
       this.h_rot_z = 180f - this.hair_base.transform.eulerAngles.z;
       this.h_rot_z = Mathf.Clamp(this.h_rot_z, -25f, 25f);


       this.h_rot_y = transform.parent.localEulerAngles.y;
       if (this.h_rot_y > 180f)
       {
           this.h_rot_y -= 360f;
       }
       this.h_rot_y = Mathf.Clamp(this.h_rot_y, -25f, 25f);

       float bone_y = 0f;
       float bone_y2 = 0f;
       // Positive yaw puts half its size into bone_y, which the left chain uses; negative yaw puts
       // half into bone_y2, which the right chain uses. For example, h_rot_y 20 gives bone_y 10
       // and bone_y2 0.
       if (this.h_rot_y > 0f)
       {
           bone_y = Mathf.Abs(this.h_rot_y) / 2f;
           bone_y2 = 0f;
       }
       else if (this.h_rot_y < 0f)
       {
           bone_y2 = Mathf.Abs(this.h_rot_y) / 2f;
           bone_y = 0f;
       }

       if (cs_main.gui_state == "kiss")
       {
           // rot_diff is how far the body and hair-root yaws are from being opposite. Body 0 and
           // hair 90 gives 90, so the offsets double; body 0 and hair 180 gives 0, so they stay as
           // they are.
           float rot_diff = Mathf.Abs(Mathf.Abs(this.parent_body.transform.rotation.eulerAngles.y - this.hair_base.rotation.eulerAngles.y) - 180f);
           if (rot_diff > 50f)
           {
               bone_y2 *= 2;
               bone_y *= 2;
           }

       }

       // World pitches of the spine and the hair root, mapped into -180..180.
       float body_x = this.body_bone.rotation.eulerAngles.x;
       float hair_x = this.hair_base.rotation.eulerAngles.x;
       if (body_x > 180f) body_x -= 360f;
       if (hair_x > 180f) hair_x -= 360f;

       // This negation and the one after the delayed copies cancel, giving body_x + hair_x - tmp_velf,
       // e.g. body 10, hair 5, speed 2 gives 13 before the 1.07 scale.
       this.angle_diff = -1 * (body_x + 195f + hair_x);

       // Eases the yaw rate at 15×deltaTime per frame, so the roll trails the turn.
       float tmp_velr_dly = Mathf.Lerp(this.tmp_velr_delayed, this.tmp_velr, Time.deltaTime * 50.0f * 0.3f);
       if (this.tmp_velr_delayed < 0.1 && this.tmp_velr_delayed > -0.1)
       {
           this.tmp_velr_delayed = 0f;
       }

       this.angle_diff = -1 * this.angle_diff - tmp_velf - 195f;

       // The factor is a fixed 0.1 per frame, not scaled by deltaTime, so each frame closes 10% of
       // the gap.
       float h_rot_x_dly = Mathf.Lerp(this.h_rot_x_delayed, this.h_rot_x, 0.1f);
       if (this.h_rot_x_delayed < 0.1 && this.h_rot_x_delayed > -0.1)
       {
           this.h_rot_x_delayed = 0f;
       }


       float h_rot_z_dly = Mathf.Lerp(this.h_rot_z_delayed, this.h_rot_z, 0.1f);
       if (this.h_rot_z_delayed < 0.1 && this.h_rot_z_delayed > -0.1f)
       {
           this.h_rot_z_delayed = 0f;
       }
       // Continuing the example above, 13 becomes 13.91.
       this.angle_diff = this.angle_diff * 1.07f;
       // Clears the field itself, not a copy. The bone angles below then ignore speed, and
       // Update's Lerp starts again from 0.
       if (body_x > 60)
       {
           tmp_velf = 0f;
       }

       // When the body leans back, subtracting the clamped negative pitch adds up to 50 degrees,
       // or up to 10 under trigger_rc. For example, body_x -20 adds 20, or 10 under trigger_rc.
       // Under trigger_deck, angle_diff is set to -15 instead.
       if (body_x < 0 && !this.front_fix)
       {
           if(parent_body.transform.parent != null)
           {
               if (parent_body.transform.parent.name == "trigger_deck")
               {
                   angle_diff = -15;
               }
               else if (parent_body.transform.parent.name == "trigger_rc")
               {
                   angle_diff = angle_diff - Mathf.Clamp(body_x, -10f, 0f);
               }
               else
               {
                   angle_diff = angle_diff - Mathf.Clamp(body_x, -50f, 0f);
               }
           }
           else
           {
               angle_diff = angle_diff - Mathf.Clamp(body_x, -50f, 0f);
           }
       }
       // For example, with body_x 40 the 1.25-scaled value drops by a further 20.
       if (this.front_fix)
       {
           this.angle_diff = this.angle_diff * 1.25f;
           if (body_x > 0)
           {
               angle_diff = angle_diff - Mathf.Clamp(body_x, 0f, 90f) / 2f;
           }
       }

       // turn_sign applies only to the side chains; the centre tail and the tail-less branch
       // always use the plain sign.
       int turn_sign = 1;
       if (this.front_fix) turn_sign = -1;
       // Down each chain the yaw-rate roll grows by one multiple (-1 to -4), so the tip swings
       // most. For example, tmp_velr_dly 0.5 gives -0.5, -1, -1.5 and -2 degrees of z.
       if (this.tail_bone_left1 != null && back_enable)
       {
           this.back_bone3.localRotation = Quaternion.Euler(bone_y + this.angle_diff / 1.2f + tmp_velf * 1.5f, this.h_rot_y / 2, -1 * bone_y + h_rot_z_dly / 5 + tmp_velr_dly * -1 * turn_sign);
           this.tail_bone_left1.localRotation = Quaternion.Euler(tmp_velf * 1.5f, 0, h_rot_z_dly / 5 + tmp_velr_dly * -2 * turn_sign);
           this.tail_bone_left2.localRotation = Quaternion.Euler(-1 * bone_y + tmp_velf * 1.5f, 0, bone_y + h_rot_z_dly / 5 + tmp_velr_dly * -3 * turn_sign);
           this.tail_bone_left3.localRotation = Quaternion.Euler(this.angle_diff / 4 + tmp_velf * 1.5f, 0, h_rot_z_dly / 5 + tmp_velr_dly * -4 * turn_sign);

       }
       // Mirrors the left chain, with bone_y2 in place of bone_y and opposite signs where bone_y2
       // enters the roll.
       if (this.tail_bone_right1 != null && back_enable)
       {
           this.back_bone1.localRotation = Quaternion.Euler(bone_y2 + this.angle_diff / 1.2f + tmp_velf * 1.5f, this.h_rot_y / 2, bone_y2 + h_rot_z_dly / 5 + tmp_velr_dly * -1f * turn_sign);
           this.tail_bone_right1.localRotation = Quaternion.Euler(tmp_velf * 1.5f, 0, h_rot_z_dly / 5 + tmp_velr_dly * -2 * turn_sign);
           this.tail_bone_right2.localRotation = Quaternion.Euler(-1 * bone_y2 + tmp_velf * 1.5f, 0, -1 * bone_y2 + h_rot_z_dly / 5 + tmp_velr_dly * -3 * turn_sign);
           this.tail_bone_right3.localRotation = Quaternion.Euler(this.angle_diff / 4 + tmp_velf * 1.5f, 0, h_rot_z_dly / 5 + tmp_velr_dly * -4 * turn_sign);

       }

       // The centre tail turns with a third of the parent yaw, and its tip bones add a constant 3
       // degrees of pitch.
       if (this.tail_bone1 != null && back_enable)
       {
           this.back_bone2.localRotation = Quaternion.Euler(this.angle_diff / 1.4f + tmp_velf * 1.5f, this.h_rot_y / 3, -1 * this.h_rot_y / 3 + h_rot_z_dly / 5 + tmp_velr_dly * -1f);

           this.tail_bone1.localRotation = Quaternion.Euler(this.angle_diff / 4 + tmp_velf * 1.5f, 0, h_rot_z_dly / 5 + tmp_velr_dly * -2);

           this.tail_bone2.localRotation = Quaternion.Euler(tmp_velf * 1.5f, 0, this.h_rot_y / 3 + h_rot_z_dly / 5 + tmp_velr_dly * -3);

           this.tail_bone3.localRotation = Quaternion.Euler(this.angle_diff / 4 + 3 + tmp_velf * 1.5f, 0, h_rot_z_dly / 5 + tmp_velr_dly * -3.5f);
           if (this.tail_bone4 != null)
           {
               this.tail_bone4.localRotation = Quaternion.Euler(3 + tmp_velf * 1.5f, 0, h_rot_z_dly / 5 + tmp_velr_dly * -4);
           }
       }
       else if (this.back_bone1 != null && this.tail_bone_left1 == null && this.tail_bone_right1 == null && this.tail_bone1 == null)
       {
           this.back_bone2.localRotation = Quaternion.Euler(this.angle_diff / 1.5f + h_rot_x_dly / 2 + tmp_velf * 4f, 0, h_rot_z_dly + tmp_velr_dly * -5);
           this.back_bone1.localRotation = Quaternion.Euler(this.angle_diff / 2 + tmp_velr_dly * -5 + h_rot_x_dly / 2 + tmp_velf * 4f, 0, h_rot_z_dly + tmp_velr_dly * -5);
           this.back_bone3.localRotation = Quaternion.Euler(this.angle_diff / 2 + tmp_velr_dly * 5 + h_rot_x_dly / 2 + tmp_velf * 4f, 0, h_rot_z_dly + tmp_velr_dly * -5);
       }


       // Stored before the clamps below, so the next frame's Lerp works from the unclamped
       // smoothed values.
       this.tmp_velr_delayed = tmp_velr_dly;


       this.h_rot_x_delayed = h_rot_x_dly;
       this.h_rot_z_delayed = h_rot_z_dly;

       // These clamps limit only the front and side bones. Pitch gets an uneven range of -25..11.
       h_rot_z_dly = Mathf.Clamp(h_rot_z_dly, -11f, 11f);
       float velf = Mathf.Clamp(tmp_velf, -7f, 7f);
       h_rot_x_dly = Mathf.Clamp(h_rot_x_dly, -25f, 11f);
       this.front_bone1.localRotation = Quaternion.Euler(h_rot_x_dly / 1.5f + velf * 1f, 0f, h_rot_z_dly + tmp_velr_delayed * 5f);
       // The middle front bone leans twice as far with speed as its neighbours.
       this.front_bone2.localRotation = Quaternion.Euler(h_rot_x_dly / 1.5f + velf * 2f, 0f, h_rot_z_dly + tmp_velr_delayed * 5f);
       this.front_bone3.localRotation = Quaternion.Euler(h_rot_x_dly / 1.5f + velf * 1f, 0f, h_rot_z_dly + tmp_velr_delayed * 5f);
       // The side bones pitch in opposite directions with the yaw rate and lean five times the
       // clamped speed.
       this.side_bone_left.localRotation = Quaternion.Euler(tmp_velr_delayed * 5f + h_rot_x_dly + velf * 5f, 0f, h_rot_z_dly + tmp_velr_delayed * 5f);
       this.side_bone_right.localRotation = Quaternion.Euler(tmp_velr_delayed * -5f + h_rot_x_dly + velf * 5f, 0f, h_rot_z_dly + tmp_velr_delayed * 5f);

    }
}
