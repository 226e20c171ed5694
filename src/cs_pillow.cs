/*
 * Bends a pillow rig and runs the kiss mood for the character indexed by cs_main.player.gfref.
 * FixedUpdate runs a six-step mood cycle and counts down the shared cs_main.kiss_counter, opening
 * a 7200-step window once dayscore passes 15. It shows trigger_pillow only while that window is
 * open in mode 0. LateUpdate bends pbone to follow the player's skirt bones and hbone to follow
 * cs_body.kiss_angle.
 */
using UnityEngine;

public class cs_pillow : MonoBehaviour
{
    /// <summary>
    /// Cycles from 5 down to 0; the mood logic runs on the step where it is 0, once every six fixed
    /// steps.
    /// </summary>
    int mood_counter = 5;
    GameObject obj_player;
    Transform pbone;
    Transform hbone;
    Transform leg_l;
    Transform leg_r;
    GameObject trigger_pillow;
    public GameObject pf_ico_alert;
    /// <summary>
    /// Cycles from 0 to 5 across f_ico_spawn calls; heart and bubble icons can appear only when it
    /// reaches 5, and then only on a further 50% roll.
    /// </summary>
    int ico_spawn_counter = 0;
    public int mode; //0 = couch, 1 = sleep
    public GameObject spot; //bench, sleep    
    /// <summary>
    /// Returns before initialization has found the bones; otherwise it sets pbone and hbone to
    /// fixed rotations and clears spot.
    /// </summary>
    public void f_reset()
    {
        if (pbone == null || hbone == null)
        {
            return;
        }
        pbone.localRotation = Quaternion.Euler(-90f,0f,0f); //leave boy off pillow
        hbone.localRotation = Quaternion.Euler(0f,0f,0f);
        spot = null;
    }
    void f_ico_spawn(string kind)
    {
        if (ico_spawn_counter < 5)
        {
            ico_spawn_counter ++;
        }
        else
        {
            ico_spawn_counter = 0;
        }
        if (kind == "heart" || kind == "bubble")
        {
            if (ico_spawn_counter == 5 && Random.Range(0,2) == 1)
            {
                GameObject alert = Instantiate(pf_ico_alert, new Vector3(pbone.transform.position.x + Random.Range(-0.1f,0.1f),pbone.transform.position.y + 0.35f,pbone.transform.position.z + Random.Range(-0.1f,0.1f)), this.transform.rotation);
                alert.GetComponent<cs_ico_alert>().kind = kind;
            }
        }
        else if (kind == "chuu")
        {
            GameObject alert = Instantiate(pf_ico_alert, (pbone.transform.forward * 0.1f) + new Vector3(pbone.transform.position.x + Random.Range(-0.1f,0.1f),pbone.transform.position.y + 0.35f,pbone.transform.position.z + Random.Range(-0.1f,0.1f)), this.transform.rotation);
            alert.GetComponent<cs_ico_alert>().kind = kind;
        }
    }

    void f_initialize()
    {
        // Leg bones stay null when there is no player, and LateUpdate bends nothing until they are
        // found.
        obj_player = cs_main.gui_ref.GetComponent<cs_main>().obj_player;
        pbone = transform.Find("prig/pbone.002");
        hbone = transform.Find("prig/pbone.001/pbone.003");
        if (obj_player != null)
        {
            leg_l = obj_player.transform.Find("body/metarig/hips/bone_skirt_l");
            leg_r = obj_player.transform.Find("body/metarig/hips/bone_skirt_r");
        }
        trigger_pillow = transform.Find("trigger_pillow").gameObject;
    }

    void Start()
    {
        if (obj_player == null)
        {
            f_initialize();
        }
    }

    void FixedUpdate()
    {
        // In mode 0, initialization is retried every fixed step until a player is found.
        if (mode == 0 && obj_player == null)
        {
            f_initialize();
        }
        if (mood_counter > 0)
        {
            mood_counter --;
        }
        else
        {
            mood_counter = 5;
        }

        // A counter of exactly 1 means the window ran out: the intimacy penalty applies, the
        // trigger hides, and the baka message shows unless the GUI is in date or kiss state.
        if (cs_main.kiss_counter == 1)
        {
            if (cs_main.gui_state != "date" && cs_main.gui_state != "kiss")
            {
                cs_message.f_gui_message("baka");
            }
            cs_main.f_intimacy_effect(-1f);
            cs_main.kiss_counter = 0;
            trigger_pillow.SetActive(false);
        }
        if (cs_main.kiss_counter > 0)
        {
            cs_main.kiss_counter --;
            // Moving more than 50 units away also ends the window with the penalty, and a waiting
            // cs_chara goes back to following.
            if (obj_player != null && Vector3.Distance(obj_player.transform.position, transform.position) > 50f)
            {
                cs_message.f_gui_message("baka");
                cs_main.f_intimacy_effect(-1f);
                cs_main.kiss_counter = 0;
                if (cs_chara.behavior == "wait")
                {
                    cs_chara.behavior = "follow";
                }
            }
        }

        if (mood_counter == 0)
        {
            if (cs_main.gui_state == "date" || cs_main.gui_state == "kiss")
            {
                // During date or kiss GUI states, the mood and the trigger are left as they are.
                return;
            }
            bool kiss_able = false;
            // kissready 0 lets the window open; setting it to 1 prevents reopening until that flag
            // is cleared. Example: dayscore 16 with kissready 0 sets the counter to 7200 fixed
            // steps.
            if (cs_main.girls[cs_main.player.gfref].kissready == 0 && cs_main.girls[cs_main.player.gfref].dayscore > 15f) //mood 15 //date
            {
                cs_main.girls[cs_main.player.gfref].kissready = 1;
                cs_main.kiss_counter = 7200;
            }
            if (cs_main.kiss_counter > 1)
            {
                kiss_able = true;
            }
            if (kiss_able)
            {
                cs_chara.mood = "kiss";
                f_ico_spawn("heart");
            }
            else
            {
                cs_chara.mood = "std";
            }
            if (kiss_able && mode == 0)
            {
                if (!trigger_pillow.activeInHierarchy)
                {
                    trigger_pillow.SetActive(true);
                }
            }
            else
            {
                if (trigger_pillow.activeInHierarchy)
                {
                    trigger_pillow.SetActive(false);
                }
            }
        }
    }

    void LateUpdate() //yay
    {
        if (mode == 0 && leg_l != null && leg_r != null)
        {
            // Runs in LateUpdate, after animation, so these rotations override the animated pose
            // each frame.
            float lb_rot = 0f;

            float leg_l_x = leg_l.transform.rotation.eulerAngles.x;
            float leg_r_x = leg_r.transform.rotation.eulerAngles.x;
            // Euler x is given in 0 to 360 and is mapped to -180 to 180 so the legs compare
            // correctly; for example, 350 becomes -10.
            if (leg_l_x > 180f)
            {
                leg_l_x -=360f;
            }
            if (leg_r_x > 180f)
            {
                leg_r_x -=360f;
            }
            // The larger leg angle gives lb_rot = -x - 80, capped at -95: x of 5 gives -85, which
            // is capped to -95, while x of 30 gives -110.
            if (leg_l_x > leg_r_x)
            {
                lb_rot = -1f * leg_l_x - 80f;
            }
            else
            {
                lb_rot = -1f * leg_r_x - 80f;
            }
            if (lb_rot > -95f)
            {
                lb_rot = -95f;
            }
            // While kissing and standing, hbone tilts by kiss_angle; while sitting, it tilts by
            // kiss_angle / 1.1 and pbone lifts by 1.5 × kiss_angle, so an angle of 20 adds 30.
            if (cs_body.kiss_angle > 0f && cs_body.sit_state == 0)
            {
                hbone.localRotation = Quaternion.Euler(cs_body.kiss_angle, 0f, 0f);
            }
            else if (cs_body.kiss_angle > 0f && cs_body.sit_state != 0)
            {
                hbone.localRotation = Quaternion.Euler(cs_body.kiss_angle/1.1f, 0f, 0f);
                lb_rot += (cs_body.kiss_angle * 1.5f);
            }
            pbone.localRotation = Quaternion.Euler(lb_rot, 0f, 0f);
        }
    }
}
