/*
 * Animates a small creature that rides on another object and has no navigation of its own. The
 * tail follows the forward speed and yaw rate of the parent's NavMeshAgent or Rigidbody, and the
 * eyes blink on a tick counter. Clicking the creature calls f_jump, which, unless the GUI state
 * blocks it, sets a 35-tick cooldown that FixedUpdate counts down. While the cooldown runs the
 * tail flicks, a heart icon appears, a message may show, and a creature whose parent is named head
 * hops. is_moving resets to false on each enable and turns true only after f_check_parent finds a
 * Rigidbody.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class cs_sq_simple : MonoBehaviour
{
    private Transform tail_bone1;
    private Transform tail_bone2;
    private Transform tail_bone3;
    private float tail_x_target;
    private float tail_x_current;
    private float tail_z_target;
    private float tail_z_current;
    public Texture sq_blink;
    public Texture sq_eyes;
    public Texture sq_cute;
    private int blink_state = 0;
    private int blink_count = 0;
    public bool is_moving = true;
    private int jump_cooldown = 0;
    private string parent_name = string.Empty;
    private float start_y;
    private float target_y;
    private Rigidbody parent_body;
    public GameObject pf_ico_alert;

    public void f_jump()
    {
        parent_name = transform.parent.gameObject.name;
        
        bool jump_stop = false;
        //フェイスで停止
        if (parent_name != "head" && cs_main.gui_state == "date")
        {
            jump_stop = true;
        }
        //インタビューで停止
        if (cs_main.gui_state == "phone_zoom")
        {
            jump_stop = true;
        }

        if (jump_stop == false)
        {
            // Of the 35 ticks, ticks 35 to 26 flick the tail up and 25 to 6 flick it down; a
            // creature on the head rises during the first ten ticks and settles after.
            jump_cooldown = 35;
            target_y = start_y + 0.0008f;

            GetComponent<AudioSource>().Play();
            GetComponentInChildren<Renderer>().material.SetTexture("_MainTex2", sq_cute);
            blink_count = 0;
            blink_state = 0;
            // The heart icon spawns 0.1 above the creature, with a random horizontal offset of up
            // to 0.1 each way.
            GameObject ico_alert = Instantiate(pf_ico_alert,
                new Vector3(transform.position.x + Random.Range(-0.1f, 0.1f), transform.position.y + 0.1f, transform.position.z + Random.Range(-0.1f, 0.1f)),
                transform.rotation);
            ico_alert.GetComponent<cs_ico_alert>().kind = "heart";
            // A message is shown only when the root object is obj_chara, and cs_chara.mood picks
            // which one.
            if (transform.root.gameObject.name == "obj_chara")
            {
                if (cs_chara.mood == "angry" || cs_chara.mood == "hungry")
                {
                    cs_message.f_gui_message("sqangry");
                }
                else
                {
                    cs_message.f_gui_message("sqblush");
                }
            }
        }
    }

    private IEnumerator f_check_parent()
    {
        // The 0.1 s wait means a parent attached shortly after enabling is the one searched.
        yield return new WaitForSeconds(0.1f);
        parent_body = GetComponentInParent<Rigidbody>();
        if (parent_body != null)
        {
            is_moving = true;
        }
    }

    void Start()
    {
        is_moving = false;
        StartCoroutine(f_check_parent());

        tail_bone1 = transform.Find("rig_sq/bone_sq/bone_tail");
        tail_bone2 = transform.Find("rig_sq/bone_sq/bone_tail/bone_tail.001");
        tail_bone3 = transform.Find("rig_sq/bone_sq/bone_tail/bone_tail.001/bone_tail.002");
        GetComponent<Animator>().Play("Rig|Tail", 1);
        GetComponent<Animator>().SetFloat("sqtail_speed", 0.5f);

        start_y = transform.localPosition.y;
        target_y = start_y;
    }

    private void OnEnable()
    {
        is_moving = false;
        StartCoroutine(f_check_parent());
        GetComponent<Animator>().Play("Rig|Tail", 1);
        GetComponent<Animator>().SetFloat("sqtail_speed", 0.5f);
    }

    void Update()
    {
        if (is_moving == true)
        {
            if (parent_body != null)
            {
                if (GetComponentInParent<NavMeshAgent>() != null)
                {
                    // A NavMeshAgent above takes priority over the Rigidbody. The velocity is
                    // taken into this object's local space, so only its forward (z) part moves the
                    // tail.
                    tail_x_target = transform.InverseTransformDirection(GetComponentInParent<NavMeshAgent>().velocity).z;
                }
                else if (transform.parent != null)
                {
                    tail_x_target = transform.InverseTransformDirection(parent_body.velocity).z;
                }
                // Backward or near-zero speed gives no sway: 0.005 becomes 0, and a speed of 8 is
                // clamped to 6.
                if (tail_x_target < 0.01f)
                {
                    tail_x_target = 0;
                }
                tail_x_target = Mathf.Clamp(tail_x_target, 0, 6);

                if (transform.parent != null)
                {
                    tail_z_target = transform.InverseTransformDirection(parent_body.angularVelocity).y;
                }
            }
        }

        if (Input.GetKeyDown("mouse 0"))
        {
            if (jump_cooldown == 0)
            {
                // The ray is tested only against this object's own collider, up to 5 units, and
                // not at all while a jump's cooldown runs.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit raycastHit;
                if (GetComponent<Collider>().Raycast(ray, out raycastHit, 5.0f))
                {
                    f_jump();
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (blink_count < 250)
        {
            blink_count += 1;
        }
        else
        {
            blink_count = 0;
        }
        // f_jump zeroes both blink counters, so its cute texture holds until the count passes 245,
        // about 246 ticks later.
        if (blink_count < 245 && blink_state == 1)
        {
            blink_state = 0;
            GetComponentInChildren<Renderer>().material.SetTexture("_MainTex2", sq_eyes);
        }
        if (blink_count > 245 && blink_state == 0)
        {
            blink_state = 1;
            GetComponentInChildren<Renderer>().material.SetTexture("_MainTex2", sq_blink);
        }

        //頭してるとき
        if (jump_cooldown > 0)
        {
            jump_cooldown -= 1;
            if (parent_name == "head")
            {
                // The target stays raised until the cooldown drops below 25. The Lerp at
                // 16×deltaTime covers only part of the gap each tick, so the snap at 1 leaves the
                // creature exactly at start_y.
                if (jump_cooldown < 25)
                {
                    target_y = start_y;
                }
                float new_y = Mathf.Lerp(transform.localPosition.y, target_y, Time.deltaTime * 16.0f);
                transform.localPosition = new Vector3(transform.localPosition.x, new_y, transform.localPosition.z);

                if (jump_cooldown <= 1)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, start_y, transform.localPosition.z);
                }
            }
        }
    }

    void LateUpdate()
    {
        // LateUpdate runs after Update, so these jump poses override the speed-based target set
        // there.
        if (jump_cooldown > 25)
        {
            tail_x_target = 6.0f;
        }
        else if (jump_cooldown > 5)
        {
            tail_x_target = -5.0f;
        }
        else if (is_moving == false)
        {
            tail_x_target = 0.0f;
        }

        //止まっているときは計算しない
        if (is_moving == true || jump_cooldown > 0 || tail_x_current != 0.0f)
        {
            tail_x_current = Mathf.Lerp(tail_x_current, tail_x_target, Time.deltaTime * 6.0f);
            tail_z_current = Mathf.Lerp(tail_z_current, tail_z_target, Time.deltaTime * 8.0f);
            // Snapping to exactly 0 is what lets the condition above turn false, so an idle tail
            // stops being rotated; a plain Lerp would only approach zero.
            if (tail_x_current > -0.01f && tail_x_current < 0.01f)
            {
                //0付近は計算打ち切り
                tail_x_current = 0.0f;
            }
            tail_bone1.Rotate(tail_x_current * -4.0f, 0, tail_z_current * -5.0f);
            tail_bone2.Rotate(tail_x_current * -4.0f, 0, tail_z_current * -5.0f);
            tail_bone3.Rotate(tail_x_current * -4.0f, 0, tail_z_current * -5.0f);
        }
    }
}
