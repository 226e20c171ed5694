/*
 * Runs a VR fight. f_wg_start charges stamina, sets hp to 5, enables three cs_teleport spawners
 * and starts f_action. Every 3 seconds f_action tops the cats, the NavMeshAgent children, up
 * toward two by spawning at a random spawner that still has hp. The fight ends in f_victory once
 * every spawner is below 1 hp and no cats remain, or in f_defeat, which unsets cs_main.vr so the
 * loop stops at its next check. Both endings hide the block, reactivate and clear
 * cs_main.date_spot, stop the music and change the sports skill by +3 or -3.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public class cs_wg : MonoBehaviour
{
    public GameObject pf_cat;
    public GameObject pf_cat1;
    public GameObject teleport;
    public GameObject teleport1;
    public GameObject teleport2;

    public void f_wg_start()
    {
        // Stamina changes by the negative of the date spot's stamina value; a spot without
        // cs_action costs nothing, but cs_main.date_spot itself must be set.
        int stm_diff = 0;

        if (cs_main.date_spot.GetComponent<cs_action>() != null){
            stm_diff = -1 * cs_main.date_spot.GetComponent<cs_action>().stamina;
        }

        cs_main.f_stamina_effect(stm_diff);

        Transform obj_wg_block = transform.Find("obj_wg_block");

        if (obj_wg_block != null)
        {
            obj_wg_block.gameObject.SetActive(true);
        }

        Transform prizes = transform.Find("prizes");

        // Destroy is deferred to frame end, so removing children while iterating them doesn't
        // disturb the loop.
        foreach (Transform child in prizes)
        {
            GameObject.Destroy(child.gameObject);
        }

        cs_main.player.hp = 5;
        cs_main.gui_ref.GetComponent<cs_main>().f_hp_update(0);
        cs_sfx.f_gui_bgm("bgm_vr");
        teleport.SetActive(true);
        teleport1.SetActive(true);
        teleport2.SetActive(true);
        teleport.GetComponent<cs_teleport>().f_enable();
        teleport1.GetComponent<cs_teleport>().f_enable();
        teleport2.GetComponent<cs_teleport>().f_enable();
        // vr = 1 is what keeps f_action looping.
        cs_main.vr = 1;
        cs_main.gui_state = "nogui";
        cs_main.gui_ref.GetComponent<cs_main>().f_vr_activate();
        cs_message.f_gui_announce("getready", 1);
        StartCoroutine(f_action());
    }

    public void f_defeat()
    {
        Transform obj_wg_block = transform.Find("obj_wg_block");
        if (obj_wg_block != null)
        {
            obj_wg_block.gameObject.SetActive(false);
        }

        // Hands control back to the date spot before the reference is cleared.
        if (cs_main.date_spot != null)
        {
            cs_main.date_spot.GetComponent<cs_action>().f_activate();
        }
        cs_main.date_spot = null;
        cs_main.vr = 0;
        Transform prizes = transform.Find("prizes");

        foreach (Transform child in prizes)
        {
            GameObject.Destroy(child.gameObject);
        }

        cs_sfx.f_bgm_stop();
        cs_sfx.f_gui_sfx("sfx_bgmend");

        cs_main.player.hp = 0;
        teleport.SetActive(false);
        teleport1.SetActive(false);
        teleport2.SetActive(false);
        // Removes every remaining cat, found by its NavMeshAgent.
        NavMeshAgent[] all_cats = GetComponentsInChildren<NavMeshAgent>();
        if (all_cats.Length > 0)
        {
            foreach (NavMeshAgent cat_agent in all_cats)
            {
                GameObject.Destroy(cat_agent.transform.gameObject);
            }
        }
        cs_main.gui_state = "announce";
        
        cs_message.f_gui_announce("defeat", 0);
        cs_main.f_skill_effect("sports", -3);
        cs_sfx.f_resume_bgm();
    }

    public void f_victory()
    {
        Transform obj_wg_block = transform.Find("obj_wg_block");
        if (obj_wg_block != null)
        {
            obj_wg_block.gameObject.SetActive(false);
        }

        if (cs_main.date_spot != null)
        {
            cs_main.date_spot.GetComponent<cs_action>().f_activate();
        }

        cs_main.date_spot = null;
        cs_sfx.f_bgm_stop();
        cs_sfx.f_gui_sfx("sfx_bgmend");
        cs_main.vr = 0;
        cs_main.gui_state = "none";
        cs_main.gui_ref.GetComponent<cs_main>().f_close_all();
        cs_message.f_gui_announce("victory", 1);
        cs_main.f_skill_effect("sports", 3);
        cs_sfx.f_resume_bgm();
    }

    IEnumerator f_action()
    {
        while (true)
        {
            // all_cats is counted before this round's spawn.
            yield return new WaitForSeconds(3);
            bool repeat = true;
            NavMeshAgent[] all_cats = GetComponentsInChildren<NavMeshAgent>();
            // With two or more cats nothing spawns, repeat stays true and the loop waits.
            if (all_cats.Length < 2)
            {
                GameObject cat_prefab = pf_cat;
                // One spawn in seven, a 0 from 0..6, uses pf_cat1.
                if (Random.Range(0, 7) == 0)
                {
                    cat_prefab = pf_cat1;
                }
                int t_hp = teleport.GetComponent<cs_teleport>().hp;
                int t1_hp = teleport1.GetComponent<cs_teleport>().hp;
                int t2_hp = teleport2.GetComponent<cs_teleport>().hp;

                // Every spawner below 1 hp means no more spawns.
                if (t_hp < 1 && t1_hp < 1 && t2_hp < 1)
                {
                    repeat = false;
                }
                else if (cs_main.vr == 1)
                {
                    // Random spawner, then three checks redirect away from ones at hp 0. Example:
                    // ti 0 with hp 0, 0, 3 becomes 2 at the first check, and the third check keeps
                    // 2 since t2_hp is 3.
                    int ti = Random.Range(0, 3);
                    if (ti == 0 && t_hp == 0)
                    {
                        if (t1_hp > 0)
                        {
                            ti = 1;
                        }
                        else
                        {
                            ti = 2;
                        }
                    }

                    if (ti == 1 && t1_hp == 0)
                    {
                        if (t2_hp > 0)
                        {
                            ti = 2;
                        }
                        else
                        {
                            ti = 0;
                        }
                    }

                    if (ti == 2 && t2_hp == 0)
                    {
                        if (t_hp > 0)
                        {
                            ti = 0;
                        }
                        else
                        {
                            ti = 1;
                        }
                    }

                    GameObject t_obj = teleport;

                    if (ti == 1)
                    {
                        t_obj = teleport1;
                    }
                    else if (ti == 2)
                    {
                        t_obj = teleport2;
                    }

                    // Parenting here lets GetComponentsInChildren count the cat and f_defeat
                    // destroy it.
                    GameObject cat_go = Instantiate(cat_prefab, t_obj.transform.position, t_obj.transform.rotation);
                    cat_go.transform.parent = transform;
                }
            }

            // Victory needs no spawner left and no cats counted at the start of this round.
            if (cs_main.vr == 1 && repeat == false && all_cats.Length == 0)
            {
                f_victory();
                break;
            }

            // Loops while VR is on and spawners or cats remain; once f_defeat sets vr to 0 the
            // loop exits without f_victory.
            if ( cs_main.vr == 1 && (repeat || all_cats.Length > 0))
            {

                continue;
            }
            break;
        }
    }

    void Start()
    {
        // Spawners stay hidden until f_wg_start.
        teleport.SetActive(false);
        teleport1.SetActive(false);
        teleport2.SetActive(false);
    }
}
