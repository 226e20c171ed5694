/*
 * Activates the hidden pf_item_obtain child of anything entering this trigger, then may post the
 * win message.
 */
using UnityEngine;

public class cs_ufo_assign : MonoBehaviour
{
    public GameObject pf_item_obtain;

    public void f_ufo_chara()
    {
        GameObject obj_chara = GameObject.Find("obj_chara");
        // Shown when f_check_pillow returns 1, or when obj_chara exists, cs_chara.behavior is
        // "ufo" and gfref is neither 0 nor 8.
        if (cs_main.gui_ref.GetComponent<cs_main>().f_check_pillow() == 1 || 
            (cs_main.player.gfref != 8 &&
            cs_main.player.gfref != 0 &&
            obj_chara != null &&
            cs_chara.behavior == "ufo"))
        {
            cs_message.f_gui_message("ufowin");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.Find("pf_item_obtain") != null)
        {
            GameObject prize = other.transform.Find("pf_item_obtain").gameObject;

            // Only an inactive prize counts, so re-entry doesn't repeat this.
            if (!prize.activeInHierarchy)
            {
                prize.SetActive(true);
                f_ufo_chara();
            }
        }
    }
}
