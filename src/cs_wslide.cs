/*
 * Ends a swimring or rc ride when the player, carried under a trigger_swimring, trigger_swimring2
 * or trigger_rc parent, enters this trigger. It releases the camera lock and, if a character or
 * pillow rides along, ends the ride with code 2 for swimrings or 3 otherwise.
 */
using UnityEngine;
using System.Collections;

public class cs_wslide : MonoBehaviour
{
    /// <summary>
    /// After one second, re-enables the ring's sphere collider and sets drag and angular drag to 3
    /// on the ring's parent body, so it slows down.
    /// </summary>
    IEnumerator f_swimring_enable(Transform check_parent)
    {
        yield return new WaitForSeconds(1.0f);
        check_parent.gameObject.GetComponent<SphereCollider>().enabled = true;
        check_parent.parent.gameObject.GetComponent<Rigidbody>().drag = 3;
        check_parent.parent.gameObject.GetComponent<Rigidbody>().angularDrag = 3;
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.name != "obj_player")
        {
            return;
        }

        Transform check_parent = coll.gameObject.transform.parent;
        if (check_parent == null)
        {
            return;
        }

        // Any other parent carrying the player is ignored.
        if (check_parent.gameObject.name != "trigger_swimring" &&
            check_parent.gameObject.name != "trigger_swimring2" &&
            check_parent.gameObject.name != "trigger_rc")
        {
            return;
        }

        if (check_parent.gameObject.name == "trigger_swimring" ||
            check_parent.gameObject.name == "trigger_swimring2")
        {
            // Stops the splash sound if the ring has one.
            Transform splash = check_parent.parent.gameObject.transform.Find("ps_splash");
            if (splash != null)
            {
                splash.GetComponent<AudioSource>().Stop();
            }

            Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
            StartCoroutine(f_swimring_enable(check_parent));
            if (check_parent.Find("obj_chara") != null || check_parent.Find("pf_pillow") != null)
            {
                cs_main.gui_ref.GetComponent<cs_main>().f_ride_end(2);
            }

        }
        else
        {
            Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
            if (check_parent.Find("obj_chara") != null || check_parent.Find("pf_pillow") != null)
            {
                cs_main.gui_ref.GetComponent<cs_main>().f_ride_end(3);
            }
        }
    }
}
