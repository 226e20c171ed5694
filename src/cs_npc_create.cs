/*
 * Populates a scene with characters based on the map index and on a weekday derived from
 * cs_main.player.daycount. Start sets school_class from the weekday and chooses the waypoint root
 * wp_current. Depending on the map, it then starts the school coroutines (map 0), spawns random
 * visitors (maps 1 and 2) or edits equipment (map 5). On weekday 7 it also places one fixed
 * character at sunday_spot. f_girls_create and f_loop_create spawn indexed characters through
 * f_girl_spawn and visitors through f_npc_create, sharing npc_count, cs_main.girls_count and
 * wp_current. f_school_start and f_school_end move school_state from 0 to 1 to 2 and ring the
 * bell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class cs_npc_create : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned for random visitors; each copy starts at this object's own position and
    /// rotation and is parented under the visitors child.
    /// </summary>
    public GameObject pf_npc;
    /// <summary>
    /// Prefab for indexed characters; when it is null f_girl_spawn returns at once, but the
    /// weekday-7 branches of Start instantiate it without that check.
    /// </summary>
    public GameObject pf_npc_girl;
    /// <summary>
    /// Public static pools; f_npc_create draws from them uniformly with Random.Range(0, Length),
    /// whose int upper bound is exclusive, so every entry can be picked.
    /// </summary>
    public static string[] name_array =  {"Airi","Alicia","Aneka","Annabelle","Anne-Marie","Anne-Sofie","Aska","Aurora","Ayumi","Eine","Elisabetta","Elka","Elke","Elly","Elsa","Emmi","Erika","Fiona","Freya","Helka","Helli","Henni","Inari","Irene","Iris",
                                          "Isabella","Isabelle","Janika","Jasmine","Jennifer","Jessica","Katarina","Laimi","Lea","Lilly","Liska","Lumikki","Malvina","Mari","Marielle","Marika","Marikki","Melissa","Mia","Milka","Mimmi","Nelli",
                                          "Olivia","Rebecca","Silka","Sofie","Sofia","Stella","Viola"};   
    public static string[] hair_array = {"short","2mtail","shizuku","yuu","long","long2","braid","2braid","2tail","ponytail","2rtail","2stail","medium"};
    public static string[] hair_col_array = {"pink","blue","aqua","green","red","black","brown","yellow","purple","violet","magenta","lgreen","orange"};
    /// <summary>
    /// f_npc_create picks from one of these two lists after a coin roll, so hair length follows the
    /// backpack choice.
    /// </summary>
    string[] hair_short_array = {"short","2mtail","shizuku","yuu","2bun"};
    string[] hair_long_array = {"long","long2","braid","2braid","2tail","ponytail","2rtail","2stail","medium"};
    /// <summary>
    /// Codes that f_npc_create writes into clothes_array slot 7 (hats) and slot 6 (backpacks).
    /// </summary>
    string[] hat_array = {"51010","51012"};
    string[] backpack_array = {"81101","81102"};

    /// <summary>
    /// Codes for visitor clothes_array slots 2 and 3.
    /// </summary>
    public static string[] tights_array = {"70001","70002","70003","70004","70005","70006","70007","70008","70009","70010","70011","70012","70013","70014","70015","70016","70017","71001","71002","71003","71004",
                                                    "71011","71012","71013","71014"};
    public static string[] shoes_array = {"72000","72001","72003","72004","72005","72006","72007","72008","72009","72010","72011"};

    /// <summary>
    /// Holds the instance from the latest spawn call; each spawn overwrites it, so it is only
    /// meaningful inside the call that set it.
    /// </summary>
    GameObject tmp_npc;

    Transform parent_girls;
    Transform parent_visitors;

    /// <summary>
    /// Lesson state: 0 before the lesson, 1 after f_school_start, 2 after f_school_end; the guards
    /// in both methods let each step happen at most once per scene.
    /// </summary>
    int school_state = 0;
    /// <summary>
    /// Set in Start from the weekday: 0 on weekday 7, 3 on weekdays 3 and 6, 2 on weekdays 1 and 4,
    /// and 1 on weekdays 2 and 5; 0 disables all school logic.
    /// </summary>
    public int school_class;
    /// <summary>
    /// Scene selector; Start has separate branches for 0, 1, 2 and 5, and 3 is used only by the
    /// weekday-7 bench block.
    /// </summary>
    public int map;
    /// <summary>
    /// Counts visitors created in this scene; it caps loop-spawned visitors at three and turns the
    /// second map-1 visitor into dialogue variant 3.
    /// </summary>
    int npc_count;

    public GameObject wp_visitor;
    public GameObject wp_class;
    public GameObject wp_sports;
    public GameObject wp_sports_exit;
    /// <summary>
    /// Assigned only in the map-0 branch of Start (wp_sports for class 3, otherwise wp_class);
    /// f_girl_spawn and f_school_start read it, so they depend on that branch having run.
    /// </summary>
    GameObject wp_current;
    public GameObject sunday_spot;

    /// <summary>
    /// Spawns one visitor, gives it a random name, dialogue key, outfit and hair, and activates it
    /// last. Example: on map 0 a roll of 2 gives npcschool-gen2, and a roll of 0 gives npcstudy.
    /// </summary>
    public void f_npc_create()
    {
        npc_count ++;
        tmp_npc = Instantiate(pf_npc, this.transform.position, this.transform.rotation);
        tmp_npc.transform.parent = parent_visitors;

        tmp_npc.GetComponent<cs_npc>().npc_name = name_array[Random.Range(0,name_array.Length)];
            
        int rcode = 1;
        string rmessage = "npcschool-gen1";
        // Maps 0 and 2 roll 0 to 3: 0 becomes npcstudy and 1 to 3 become npcschool-gen1 to 3. Map
        // 1 rolls 1 or 2, but when npc_count is 2 the code is forced to 3. Any other map keeps
        // npcschool-gen1.
        if (map == 0 || map == 2)
        {
            rcode = Random.Range(0,4);
            if (rcode == 0)
            {
                rmessage = "npcstudy";
            }
            else
            {
                rmessage = "npcschool-gen" + rcode.ToString();
            }
        }
        else if (map == 1)
        {
            rcode = Random.Range(1,3);
            if (npc_count == 2)
            {
                rcode = 3;
            }
            rmessage = "npcjinja-gen" + rcode.ToString();
        }
        GameObject obj_hdummy = tmp_npc.GetComponent<cs_npc>().obj_h_dummy;
        // If the instance has no obj_h_dummy, the dialogue key is dropped, but the outfit steps
        // below still run.
        if (obj_hdummy != null)
        {
            obj_hdummy.GetComponent<cs_action>().message = rmessage;
        }
        // Only the forced third shrine variant gets a different eyes_default.
        if (rmessage == "npcjinja-gen3")
        {
            tmp_npc.GetComponent<cs_customize>().eyes_default = 12;
        }
        tmp_npc.GetComponent<cs_customize>().bscale = 0.1f;
        // Slots 2, 3, 6 and 7 are overwritten here; the other slots keep the values the prefab's
        // cs_npc already holds.
        tmp_npc.GetComponent<cs_npc>().clothes_array[2] = tights_array[Random.Range(0,tights_array.Length)];
        tmp_npc.GetComponent<cs_npc>().clothes_array[3] = shoes_array[Random.Range(0,shoes_array.Length)];
        tmp_npc.GetComponent<cs_npc>().clothes_array[6] = backpack_array[Random.Range(0,backpack_array.Length)];
        tmp_npc.GetComponent<cs_npc>().clothes_array[7] = hat_array[Random.Range(0,hat_array.Length)];
        // A roll of 0, half the visitors on average, clears the backpack slot to "0" and gives
        // long hair; a roll of 1 keeps the backpack and gives short hair. The hat is always set.
        int look_roll = Random.Range(0,2);
        if (look_roll == 0)
        {
            tmp_npc.GetComponent<cs_npc>().clothes_array[6] = "0";
            tmp_npc.GetComponent<cs_customize>().hair = hair_long_array[Random.Range(0,hair_long_array.Length)];
        }
        else
        {
            tmp_npc.GetComponent<cs_customize>().hair = hair_short_array[Random.Range(0,hair_short_array.Length)];
        }
        tmp_npc.GetComponent<cs_customize>().hcolor = hair_col_array[Random.Range(0,hair_col_array.Length)];
        // Activation comes after every field is set, so anything the instance reads when it is
        // enabled sees the final values.
        tmp_npc.SetActive(true);
    }

    /// <summary>
    /// Spawns character npc_id at wp_current and copies its bequip into equip. With teleport, it
    /// also moves the character to child npc_id of wp_current's all_wp and applies the class outfit
    /// overrides. Returns without spawning when there is no prefab or when npc_id equals
    /// cs_main.player.gfref.
    /// </summary>
    public void f_girl_spawn(int npc_id, bool teleport)
    {
        if (pf_npc_girl == null)
        {
            return;
        }
        if (npc_id == cs_main.player.gfref)
        {
            return;
        }
        tmp_npc = Instantiate(pf_npc_girl, wp_current.transform.position, wp_current.transform.rotation);
        tmp_npc.transform.parent = parent_girls;
        tmp_npc.name = "npc_girl";
        tmp_npc.GetComponent<cs_npc>().npc_wp_id = npc_id;
        tmp_npc.GetComponent<cs_ref>().ref_id = npc_id;
        tmp_npc.GetComponent<cs_npc>().obj_wp = wp_current;
        //reset default clothes
        for(int i = 0; i < cs_main.girls[npc_id].equip.Length; i++)
        {
            cs_main.girls[npc_id].equip[i] = cs_main.girls[npc_id].bequip[i];
        }
        //start at designated spot
        if (teleport)
        {
            List<Transform> wp_list = new List<Transform>();
            Transform all_wp = wp_current.transform.Find("all_wp");
            // Children are collected in hierarchy order, so wp_list[npc_id] is the child at that
            // index; all_wp needs more than npc_id children for the lookup to succeed.
            foreach (Transform child in all_wp.transform)
            {
                wp_list.Add(child);
            }
            tmp_npc.transform.position = wp_list[npc_id].position;
            tmp_npc.GetComponent<cs_npc>().start_wp = npc_id;
        }
        //default class clothes
        if (teleport)
        {
            // Classes 1 and 2 override only slot 3, and class 3 overrides slots 2 to 5; these
            // apply on top of the bequip copy made just above.
            if (school_class == 1 || school_class == 2)
            {
                cs_main.girls[npc_id].equip[3] = "72013";
            }
            else if(school_class == 3)
            {
                cs_main.girls[npc_id].equip[2] = "71011";
                cs_main.girls[npc_id].equip[3] = "72001";
                cs_main.girls[npc_id].equip[4] = "80004";
                cs_main.girls[npc_id].equip[5] = "60003";
            }
        }
        tmp_npc.SetActive(true);
    }  

    /// <summary>
    /// Checks both spawn rules every 25 seconds, forever. First, on map 0 on a school day with
    /// timecount strictly between 8.3 and 11, it raises girls_count up to 3 and spawns that id
    /// without teleport; for example, count 1 becomes 2 and spawns id 2. Second, after timecount 11
    /// or on map 2, it creates a visitor when none remain and fewer than three were made.
    /// </summary>
    IEnumerator f_loop_create()
    {
        while(true)
        {
            yield return new WaitForSeconds(25f);
            if (map == 0 && school_class != 0 && cs_main.player.timecount < 11f && cs_main.player.timecount > 8.3f && cs_main.girls_count < 3)
            {
                cs_main.girls_count ++;
                f_girl_spawn(cs_main.girls_count,false);
            }
            if ((cs_main.player.timecount > 11f) || (map == 2))
            {
                // Remaining visitors are counted by their NavMeshAgent components;
                // GetComponentsInChildren skips inactive objects by default, so hidden children do
                // not block a new spawn.
                NavMeshAgent[] npc_group = parent_visitors.GetComponentsInChildren<NavMeshAgent>();
                if (npc_group.Length == 0 && npc_count < 3)
                {
                    f_npc_create();
                }
            }
        }
    }

    /// <summary>
    /// On a school day before timecount 11, places the teacher at wp_teacher with a class-specific
    /// behavior, then spawns up to three characters at their seats, one second apart. From
    /// timecount 8.8 it forces girls_count to 3, and from 9 it starts the lesson at once without
    /// the bell. Example: at 8.5 with girls_count 1, only id 1 appears.
    /// </summary>
    IEnumerator f_girls_create() //scene load with delay
    {
        Transform npc_teacher = wp_class.transform.Find("npc_teacher");
        // Read before the time check, so wp_class needs an npc_teacher child holding a cs_npc in
        // every case.
        GameObject obj_hdummy = npc_teacher.GetComponent<cs_npc>().obj_h_dummy;
        if ((cs_main.player.timecount < 11f) && school_class != 0)
        {
            Transform wp_teacher = this.wp_current.transform.Find("wp_teacher");
            npc_teacher.transform.position = wp_teacher.transform.position;
            npc_teacher.transform.rotation = wp_teacher.transform.rotation;
            if (school_class == 3)
            {
                npc_teacher.GetComponent<cs_npc>().behavior = "teacher2";
            }
            else
            {
                npc_teacher.GetComponent<cs_npc>().behavior = "teacher1";
            }
            npc_teacher.gameObject.SetActive(true);
            obj_hdummy.GetComponent<cs_action>().message = "npcteacher";
            // f_school_start runs before the characters spawn, and it replaces the npcteacher
            // message set just above with npcteacher1 or npcteacher2.
            if (cs_main.player.timecount >= 9f)
            {
                f_school_start(false);
            }
            if (cs_main.player.timecount >= 8.8f)
            {
                cs_main.girls_count = 3;
            }
            if (cs_main.girls_count > 0)
            {
                f_girl_spawn(1,true);
                if (cs_main.girls_count > 1)
                {
                    yield return new WaitForSeconds(1f);
                    f_girl_spawn(2,true);
                }
                if (cs_main.girls_count > 2)
                {
                    yield return new WaitForSeconds(1f);
                    f_girl_spawn(3,true);
                }
            }
        }
        yield break;
    }
    
    /// <summary>
    /// Starts the lesson once. It is ignored off map 0, after the lesson has started, or when there
    /// is no class. It enables wp_current's optional trigger_100m child, picks the teacher message
    /// by whether wp_current is wp_sports, and plays obj_bell only when bell is true.
    /// </summary>
    public void f_school_start(bool bell)
    {
        if (map != 0 || school_state > 0 || school_class == 0)
        {
            return;
        }
        Transform npcteacher = wp_class.transform.Find("npc_teacher");
        GameObject ndummy = npcteacher.GetComponent<cs_npc>().obj_h_dummy;
        // Unity's implicit bool on the found Transform makes trigger_100m optional.
        if (wp_current.transform.Find("trigger_100m"))
        {
            wp_current.transform.Find("trigger_100m").gameObject.SetActive(true);
        }
        if (wp_current == wp_sports)
        {
            ndummy.GetComponent<cs_action>().message = "npcteacher2";
        }
        else
        {
            ndummy.GetComponent<cs_action>().message = "npcteacher1";
        }
        school_state = 1;
        if (bell)
        {
            Transform obj_bell = this.transform.Find("obj_bell");
            obj_bell.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Ends the lesson only while it is running (state 1) on map 0 with a class, and always plays
    /// obj_bell; after this, neither method acts again in this scene.
    /// </summary>
    public void f_school_end()
    {
        if (map != 0 || school_state != 1 || school_class == 0)
        {
            return;
        }
        school_state = 2;
        Transform obj_bell = this.transform.Find("obj_bell");
        obj_bell.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Written as a coroutine so the map 1 and 2 branches can wait before spawning. The map
    /// branches exclude each other, and the weekday-7 block after them handles maps 0, 2 and 3 when
    /// sunday_spot is set.
    /// </summary>
    IEnumerator Start()
    {
        // The modulo gives 0 to 6, and 0 is turned into 7, so weekdays run from 1 to 7. Example:
        // daycount 14 gives 0, then 7, so school_class is 0; daycount 10 gives 3, so school_class
        // is 3.
        int weekday = cs_main.player.daycount % 7;
        if (weekday == 0) weekday = 7;

        if (weekday == 7)
        {
            school_class = 0;
        }
        else if (weekday == 3 || weekday == 6)
        {
            school_class = 3;
        }
        else if (weekday == 1 || weekday == 4)
        {
            school_class = 2;
        }
        else
        {
            school_class = 1;
        }
        parent_girls = this.transform.Find("girls");
        parent_visitors = this.transform.Find("visitors");

        if (map == 0)
        {
            // && binds tighter than ||, so the teacher is shown at once for class 0 or 3, or for
            // any class from timecount 11; for classes 1 and 2 before 11, f_girls_create does it
            // instead.
            if (school_class != 1 && school_class != 2 || cs_main.player.timecount >= 11f)
            {
                Transform npcteacher = wp_class.transform.Find("npc_teacher");
                npcteacher.gameObject.SetActive(true);
            }
            if (school_class == 3)
            {
                wp_current = wp_sports;
            }
            else
            {
                wp_current = wp_class;
            }
            if (school_class == 1)
            {
                wp_class.transform.Find("obj_chalk1").gameObject.SetActive(true);
            }
            else if (school_class == 2)
            {
                wp_class.transform.Find("obj_chalk2").gameObject.SetActive(true);
            }
            StartCoroutine(f_girls_create());
            StartCoroutine(f_loop_create());
        }
        else if (map == 1)
        {
            // Before timecount 9, the bus object is removed and no visitors come. From 9 on, one
            // visitor arrives, and on a 50% roll a second one follows, which npc_count 2 turns
            // into the gen3 variant.
            if (cs_main.player.timecount < 9f)
            {
                GameObject obj_bus = GameObject.Find("obj_bus");
                if (obj_bus != null)
                {
                    Destroy(obj_bus);
                }
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so this waits exactly 1 second;
                // the later wait is 15 to 29 seconds.
                yield return new WaitForSeconds(Random.Range(1,2));
                f_npc_create();
                if (Random.Range(0,2) == 0)
                {
                    yield return new WaitForSeconds(Random.Range(15,30));
                    f_npc_create();
                }
            }
        }
        else if (map == 2)
        {
            // Map 2 creates one visitor after 1 second, then f_loop_create keeps adding more,
            // because its map == 2 test ignores timecount.
            yield return new WaitForSeconds(Random.Range(1,2));
            f_npc_create();
            StartCoroutine(f_loop_create());
        }
        else if (map == 5) //deepwoods
        {
            // Map 5 changes slot 8 for entries 1 and 3 and shows the whole girls group as it is
            // placed in the scene.
            cs_main.girls[1].equip[8] = "90010";
            cs_main.girls[3].equip[8] = "90000";
            parent_girls.gameObject.SetActive(true);
        }
        
        if (sunday_spot != null && map == 0 && weekday == 7) //npc on bench sunday, hair1 = jinja
        {
            int npc_sp = 1; //1 = hair1
            // yield break ends Start, and nothing follows this block, so only the bench character
            // is skipped.
            if (npc_sp == cs_main.player.gfref)
            {
                yield break;
            }
            GameObject npc_s = Instantiate(pf_npc_girl, sunday_spot.transform.position, sunday_spot.transform.rotation);
            npc_s.transform.parent = parent_girls;
            npc_s.name = "npc_girl";
            npc_s.GetComponent<cs_npc>().npc_wp_id = npc_sp;
            npc_s.GetComponent<cs_ref>().ref_id = npc_sp;
            for(int i = 0; i < cs_main.girls[npc_sp].equip.Length; i++)
            {
                cs_main.girls[npc_sp].equip[i] = cs_main.girls[npc_sp].bequip[i];
            }
            cs_main.girls[npc_sp].equip[8] = "90004";
            // Map 0 uses the spot's parent as bench_spot and parents the character to the girls
            // group; maps 2 and 3 use sunday_spot itself for both.
            npc_s.GetComponent<cs_npc>().bench_spot = sunday_spot.transform.parent.gameObject;
            npc_s.GetComponent<cs_npc>().behavior = "desk";
            // The agent is disabled before SetActive, so on enabling it does not snap the
            // character from the spot onto the navmesh.
            npc_s.GetComponent<NavMeshAgent>().enabled = false;
            npc_s.GetComponent<cs_npc>().navmesh_activate = false;
            npc_s.SetActive(true);
            // The spot needs an items child, which is shown together with the character.
            Transform items = sunday_spot.transform.Find("items");
            items.gameObject.SetActive(true);
        }
        else if (sunday_spot != null && map == 2 && weekday == 7) //npc on bench sunday, cafe = 3
        {
            int npc_sp = 3;
            if (npc_sp == cs_main.player.gfref)
            {
                yield break;
            }
            GameObject npc_s = Instantiate(pf_npc_girl, sunday_spot.transform.position, sunday_spot.transform.rotation);
            npc_s.transform.parent = sunday_spot.transform;
            npc_s.name = "npc_girl";
            npc_s.GetComponent<cs_npc>().npc_wp_id = npc_sp;
            npc_s.GetComponent<cs_ref>().ref_id = npc_sp;
            for(int i = 0; i < cs_main.girls[npc_sp].equip.Length; i++)
            {
                cs_main.girls[npc_sp].equip[i] = cs_main.girls[npc_sp].bequip[i];
            }
            cs_main.girls[npc_sp].equip[8] = "90000";
            npc_s.GetComponent<cs_npc>().bench_spot = sunday_spot;
            npc_s.GetComponent<cs_npc>().behavior = "desk";
            npc_s.GetComponent<NavMeshAgent>().enabled = false;
            npc_s.GetComponent<cs_npc>().navmesh_activate = false;
            npc_s.SetActive(true);
            Transform items = sunday_spot.transform.Find("items");
            items.gameObject.SetActive(true);
        }
        else if (sunday_spot != null && map == 3 && weekday == 7) //npc on deck sunday, yui = 2
        {
            int npc_sp = 2;
            if (npc_sp == cs_main.player.gfref)
            {
                yield break;
            }
            GameObject npc_s = Instantiate(pf_npc_girl, sunday_spot.transform.position, sunday_spot.transform.rotation);
            npc_s.transform.parent = sunday_spot.transform;
            npc_s.name = "npc_girl";
            npc_s.GetComponent<cs_npc>().npc_wp_id = npc_sp;
            npc_s.GetComponent<cs_ref>().ref_id = npc_sp;
            for(int i = 0; i < cs_main.girls[npc_sp].equip.Length; i++)
            {
                cs_main.girls[npc_sp].equip[i] = cs_main.girls[npc_sp].bequip[i];
            }
            // Map 3 overrides slots 4 and 5 instead of slot 8 and uses the deck behavior.
            cs_main.girls[npc_sp].equip[4] = "80004";
            cs_main.girls[npc_sp].equip[5] = "60003";
            npc_s.GetComponent<cs_npc>().bench_spot = sunday_spot;
            npc_s.GetComponent<cs_npc>().behavior = "deck";
            npc_s.GetComponent<NavMeshAgent>().enabled = false;
            npc_s.GetComponent<cs_npc>().navmesh_activate = false;
            npc_s.SetActive(true);
            Transform items = sunday_spot.transform.Find("items");
            items.gameObject.SetActive(true);
        }
    }
}
