/*
 * Sways skirt bones from the body's turning rate. Each LateUpdate reads the Rigidbody's angular
 * velocity about its own up axis, clamps and smooths it, and rotates the left and right skirt
 * bones by scaled amounts. Start caches the bones from the cs_clothes component above this object.
 * The miniskirt path moves three bone pairs and the other path six.
 */
using UnityEngine;

public class cs_skirt : MonoBehaviour
{
    public bool miniskirt = true;
    private Rigidbody rb_comp;
    private Animator animator_comp;
    private float tmp_velr;
    private float tmp_velr_delayed;
    private Transform bone_skirt_l;
    private Transform bone_skirt_l_001;
    private Transform bone_skirt_l_002;
    private Transform bone_skirt_r;
    private Transform bone_skirt_r_001;
    private Transform bone_skirt_r_002;
    private Transform bone_skirt_l_003;
    private Transform bone_skirt_l_004;
    private Transform bone_skirt_l_005;
    private Transform bone_skirt_r_003;
    private Transform bone_skirt_r_004;
    private Transform bone_skirt_r_005;

    void Start()
    {
        bone_skirt_l = GetComponentInParent<cs_clothes>().body_skirt_l.transform;
        bone_skirt_r = GetComponentInParent<cs_clothes>().body_skirt_r.transform;

        bone_skirt_l_001 = GetComponentInParent<cs_clothes>().body_skirt_l_001.transform;
        bone_skirt_r_001 = GetComponentInParent<cs_clothes>().body_skirt_r_001.transform;

        bone_skirt_l_002 = GetComponentInParent<cs_clothes>().body_skirt_l_002.transform;
        bone_skirt_r_002 = GetComponentInParent<cs_clothes>().body_skirt_r_002.transform;

        // The 003 to 005 bones are looked up only when body_skirt_l_003 is set, and the non-mini
        // branch of LateUpdate rotates them, so miniskirt must stay true when they are absent.
        if (GetComponentInParent<cs_clothes>().body_skirt_l_003 != null)
        {
            bone_skirt_l_003 = GetComponentInParent<cs_clothes>().body_skirt_l_003.transform;
            bone_skirt_r_003 = GetComponentInParent<cs_clothes>().body_skirt_r_003.transform;

            bone_skirt_l_004 = GetComponentInParent<cs_clothes>().body_skirt_l_004.transform;
            bone_skirt_r_004 = GetComponentInParent<cs_clothes>().body_skirt_r_004.transform;

            bone_skirt_l_005 = GetComponentInParent<cs_clothes>().body_skirt_l_005.transform;
            bone_skirt_r_005 = GetComponentInParent<cs_clothes>().body_skirt_r_005.transform;
        }
        else
        {
            bone_skirt_l_003 = null;
        }

        rb_comp = GetComponent<Rigidbody>();
        animator_comp = GetComponentInChildren<Animator>();
    }

    void LateUpdate()
    {
        // Only the yaw rate is used, taken in local space so the sway does not depend on which way
        // the body faces; the clamp to ±3 bounds how far a fast spin can tilt the skirt.
        tmp_velr = transform.InverseTransformDirection(rb_comp.angularVelocity).y;
        tmp_velr = Mathf.Clamp(tmp_velr, -3, 3);

        // Dead zone: rates within ±0.05 count as still, so tiny jitter does not wiggle the skirt.
        if (tmp_velr < 0.05f && tmp_velr > -0.05f)
        {
            tmp_velr = 0.0f;
        }

        //ジャンプとランの時は揺れない
        if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_run"))
        {
            tmp_velr = 0.0f;
        }

        // Eases from last frame's applied value toward the new rate. At 60 fps t is about 0.17, so
        // a jump in rate from 0 to 2 gives 0.33 this frame.
        float tmp_velr_new = Mathf.Lerp(tmp_velr_delayed, tmp_velr, Time.deltaTime * 10.0f);

        if (tmp_velr_delayed < 0.05f && tmp_velr_delayed > -0.05f)
        {
            tmp_velr_delayed = 0.0f;
        }


        if (miniskirt == true)
        {
            // Rotate adds to each bone's current local rotation after animation has run for the
            // frame. The 001 pair uses opposite signs so the two sides bend mirrored, and at a
            // rate of 0.33 the top bones turn 1.67 degrees.
            bone_skirt_l.Rotate(0, 0, tmp_velr_new * 5.0f);
            bone_skirt_r.Rotate(0, 0, tmp_velr_new * 5.0f);
            bone_skirt_l_001.Rotate(tmp_velr_new * 4.0f, 0, 0);
            bone_skirt_r_001.Rotate(tmp_velr_new * -4.0f, 0, 0);
            bone_skirt_l_002.Rotate(0, 0, tmp_velr_new * -4.0f);
            bone_skirt_r_002.Rotate(0, 0, tmp_velr_new * -4.0f);
        }
        else
        {
            bone_skirt_l.Rotate(0, 0, tmp_velr_new * 1.0f);
            bone_skirt_r.Rotate(0, 0, tmp_velr_new * 1.0f);
            bone_skirt_l_001.Rotate(tmp_velr_new * 2.0f, 0, 0);
            bone_skirt_r_001.Rotate(tmp_velr_new * -2.0f, 0, 0);
            bone_skirt_l_002.Rotate(0, 0, tmp_velr_new * -2.0f);
            bone_skirt_r_002.Rotate(0, 0, tmp_velr_new * -2.0f);

            bone_skirt_l_003.Rotate(0, 0, tmp_velr_new * 2.0f);
            bone_skirt_r_003.Rotate(0, 0, tmp_velr_new * 2.0f);
            bone_skirt_l_004.Rotate(tmp_velr_new * 3.0f, 0, 0);
            bone_skirt_r_004.Rotate(tmp_velr_new * -3.0f, 0, 0);
            bone_skirt_l_005.Rotate(0, 0, tmp_velr_new * -3.0f);
            bone_skirt_r_005.Rotate(0, 0, tmp_velr_new * -3.0f);
        }
        // Stored so that next frame's Lerp starts from the value actually applied.
        tmp_velr_delayed = tmp_velr_new;
    }
}
