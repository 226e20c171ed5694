/*
 * Runs the countdown screen for one order slot. f_order_pre starts f_order, which frees the slot
 * at the sibling spawn point, loads and shows the item picture, and starts a once-a-second
 * countdown. The countdown either runs out into f_order_failure or is ended by f_order_complete.
 * Both clear order_id back to "0", the value meaning no order, and show a result text, which is
 * hidden ten seconds later only if no new order started meanwhile. When cs_main.vr is 5 the
 * outcome moves cs_cafe.cafe_score by 200 either way; otherwise an idle waitress NPC is sent to
 * serve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class cs_screen : MonoBehaviour
{
    public GameObject customer_ref;
    private Transform screen_text;
    private Transform screen_img;
    private Sprite item_sprite;
    public string order_id = "0";
    private int counter = 180;

    private IEnumerator f_order_failure()
    {
        if (customer_ref != null)
        {
            if (customer_ref.GetComponent<cs_npc>())
            {
                StartCoroutine(customer_ref.GetComponent<cs_npc>().f_bench_up());
            }
            if (cs_main.vr == 5 && customer_ref.GetComponent<cs_npc>())
            {
                // npc_spot is set only for the length of the message call and cleared right after
                // it.
                cs_main.npc_spot = customer_ref.GetComponent<cs_npc>().obj_h_dummy;
                cs_message.f_gui_message("npcleave");
                cs_main.npc_spot = null;
                cs_cafe.cafe_score -= 200;
                cs_main.gui_ref.GetComponent<cs_main>().f_arubaito1_update(cs_cafe.cafe_score);
            }
        }
        customer_ref = null;
        order_id = "0";
        screen_text.GetComponent<Text>().text = "FAILURE";

        yield return new WaitForSeconds(10);
        // A new order placed during the wait changes order_id, so this check keeps the old result
        // from blanking the new order's picture.
        if (order_id == "0")
        {
            Color img_col = screen_img.GetComponent<Image>().color;
            img_col.a = 0.0f;
            screen_img.GetComponent<Image>().color = img_col;
            screen_text.GetComponent<Text>().text = string.Empty;
        }
    }

    public void f_order_complete()
    {
        StartCoroutine(f_order_compl());
    }

    private IEnumerator f_order_compl()
    {
        //ヒロイン姉アルバイト収入加算
        if (cs_main.vr == 5)
        {
            // The guard keeps a completion with no open order, such as a second call, from paying
            // again.
            if (order_id != "0")
            {
                cs_cafe.cafe_score += 200;
                cs_main.gui_ref.GetComponent<cs_main>().f_arubaito1_update(cs_cafe.cafe_score);
            }
        }
        customer_ref = null;
        order_id = "0";
        screen_text.GetComponent<Text>().text = "COMPLETE";

        yield return new WaitForSeconds(10);
        if (order_id == "0")
        {
            Color img_col = screen_img.GetComponent<Image>().color;
            img_col.a = 0.0f;
            screen_img.GetComponent<Image>().color = img_col;
            screen_text.GetComponent<Text>().text = string.Empty;
        }
    }

    private IEnumerator f_counter_update()
    {
        // Completion or failure sets order_id to "0", which ends this loop at its next check, so
        // the result text is not overwritten by a TIME line.
        while (order_id != "0" && counter > 0)
        {
            counter -= 1;
            screen_text.GetComponent<Text>().text = "TIME : " + counter.ToString();
            yield return new WaitForSeconds(1);
            if (cs_main.vr != 5)
            {
                GameObject waitress_tmp = GameObject.Find("obj_npc_waitress");
                if (waitress_tmp != null)
                {
                    Transform pc_panel_tmp = transform.parent.Find("trigger_2desk");
                    // Only a waitress whose sub_behavior is "wait" gets the order, and the check
                    // repeats each second until one is free.
                    if (waitress_tmp.GetComponent<cs_npc>().sub_behavior == "wait")
                    {
                        waitress_tmp.GetComponent<cs_npc>().f_serve_start(order_id, pc_panel_tmp);
                    }
                }
            }
            if (counter == 0)
            {
                StartCoroutine(f_order_failure());
            }
        }
    }

    public void f_order_pre(string id)
    {
        StartCoroutine(f_order(id));
    }

    public IEnumerator f_order(string id)
    {
        order_id = id;
        Transform obj_spawn_top = transform.parent.Find("obj_spawn_top");
        if (obj_spawn_top != null)
        {
            cs_cafe.cafe_array[obj_spawn_top.GetComponent<cs_spawn_top>().array_id] = "0";
            obj_spawn_top.GetComponent<cs_spawn_top>().f_spawn_top();
        }
        
        ResourceRequest res_req = Resources.LoadAsync<Sprite>("item/i" + id);
        // Polls the async load once per frame. A missing "item/i"+id resource gives a null asset,
        // which falls back to the placeholder sprite.
        while (!res_req.isDone) { yield return null; }
        Sprite item_sprite = res_req.asset as Sprite;
        if (item_sprite != null)
        {
            screen_img.GetComponent<Image>().sprite = item_sprite;
        }
        else
        {
            screen_img.GetComponent<Image>().sprite = cs_main.gui_ref.GetComponent<cs_main>().spr_no_item;
        }
        Color tmp_col = screen_img.GetComponent<Image>().color;
        tmp_col.a = 1.0f;
        screen_img.GetComponent<Image>().color = tmp_col;
        // 300 rounds of the one-second loop give about five minutes; the field's initial 180 is
        // replaced here before any countdown starts.
        counter = 300;
        screen_text.GetComponent<Text>().text = "TIME : " + counter.ToString();
        StartCoroutine(f_counter_update());
    }

    void Start()
    {
        // Every coroutine here uses these two transforms, so an order must not start before Start
        // has run.
        screen_text = transform.Find("screen/text");
        screen_img = transform.Find("screen/img");
    }
}
