/*
 * Builds and tears down the inventory-style panels (personal inventory, shops, gachapon, hairstyle
 * salon, house, sell and table slots, cooking, wardrobe and the various racks) and holds the
 * inventory helpers that find, add and remove item strings. f_inv_appear hides every sub-panel,
 * shows the one named by its kind string and instantiates cell prefabs whose cell_value, cell_ref
 * and cell_slot are copied from the shared cs_main storage and equipment arrays. Every cell
 * instantiated here is tagged "tag_inv_cell", which is how f_inv_disappear later finds and
 * destroys them. The hairstyle part keeps a current index into the hair list plus separate hair
 * and colour prices between calls, so f_hair_list must run before the next, previous, colour and
 * buy handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;
using System.Xml.Xsl;
using System.Xml;
using Stores;
using UnityEngine.SceneManagement;
using TMPro;

public class cs_gui_inv : MonoBehaviour
{
    public TextAsset gacha_index;
    /// <summary>
    /// Panel roots toggled by f_inv_appear; all of them are switched off first and only the ones
    /// for the requested kind are switched back on.
    /// </summary>
    public GameObject gui_money, gui_inv_left, gui_inv_right, gui_inventory, gui_shop, gui_gachapon, gui_hairstyle, gui_equipment, gui_recycle, gui_sell, gui_table, gui_house;
    public GameObject pf_inv_cell, pf_shop_cell;
    public GameObject gui_cooking, gui_storage, gui_racka, gui_rackb, gui_fridge;
    public GameObject parent_left, parent_right;

    /// <summary>
    /// Static, so a single drag and drop target pair is shared by every instance; f_inv_disappear
    /// clears drag_cell after destroying the cells it could point at.
    /// </summary>
    public static GameObject drag_cell;
    public static GameObject target_cell;
    private GameObject title_left, title_right;

    /// <summary>
    /// Marker moved onto the selected colour swatch; f_hair_list looks it up under
    /// "colors/gui_col_active", so f_hair_color needs f_hair_list to have run first.
    /// </summary>
    private GameObject gui_col_active;

    /// <summary>
    /// Scratch references to the most recently instantiated cell; each new Instantiate overwrites
    /// them, so they never hold more than the last cell built.
    /// </summary>
    private GameObject shop_cell;
    private GameObject inv_cell;

    /// <summary>
    /// hair_current indexes hair_array. hair_price and hcolor_price start at 1000 and drop to 0
    /// when the selection equals what is already saved, and their sum is what is displayed and what
    /// f_hair_buy charges.
    /// </summary>
    private int hair_current = 0, hair_price = 1000, hcolor_price = 1000;
    private List<string> hair_array = new List<string>();
    private string hcolor_current = "brown";

    /// <summary>
    /// Rebuilds hair_array from the uid of every item in the hair XML, then selects the saved hair
    /// of either the girl (state "hair_chara") or the player, and refreshes colour and preview in
    /// that order.
    /// </summary>
    public void f_hair_list()
    {
        TextAsset hair_index = cs_main.gui_ref.GetComponent<cs_main>().xml_hair;
        // The list lives on the component between panel openings, so without clearing it every
        // opening would append the uids again and the counter total would grow.
        hair_array.Clear();
        XmlDocument xmlHairDoc = new XmlDocument();
        xmlHairDoc.LoadXml(hair_index.text);
        XmlNodeList xml_h_list = xmlHairDoc.SelectNodes("index/item/uid");
        for (int i = 0; i < xml_h_list.Count; i++)
        {
            string sUid = xml_h_list[i].InnerText.ToString();
            hair_array.Add(sUid);
        }
        // In "hair_chara" the girl at player.gfref is edited; any other state, including
        // "hair_player", reads the player's own hair and colour.
        if (cs_main.gui_state == "hair_chara")
        {
            hair_current = hair_array.IndexOf(cs_main.girls[cs_main.player.gfref].hair);
            hcolor_current = cs_main.girls[cs_main.player.gfref].hcolor;
        }
        else
        {
            hair_current = hair_array.IndexOf(cs_main.player.hair);
            hcolor_current = cs_main.player.hcolor;
        }
        // IndexOf gives -1 when the saved hair uid is not in the XML; falling back to 0 keeps
        // later hair_array[hair_current] lookups in range.
        if (hair_current < 0) { hair_current = 0; }
        gui_col_active = gui_hairstyle.transform.Find("colors/gui_col_active").gameObject;
        // f_hair_color runs before f_hair_load, so the price label briefly sums the new colour
        // price with the hair price left from the previous call; f_hair_load then rewrites it with
        // the current hair price.
        f_hair_color(hcolor_current);
        f_hair_load();
    }

    /// <summary>
    /// Applies a colour to the preview model, recomputes the colour price and moves the swatch
    /// marker; the colour string is passed through to cs_customize unchanged and is also compared
    /// against swatch label texts.
    /// </summary>
    public void f_hair_color(string hex_color)
    {
        hcolor_current = hex_color;
        if (cs_main.gui_state == "hair_chara")
        {
            GameObject Chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;
            Chara.GetComponent<cs_customize>().f_hair_color(hex_color);
        }
        else
        {
            GameObject PlayerChara = cs_main.gui_ref.GetComponent<cs_main>().obj_player;
            PlayerChara.GetComponent<cs_customize>().f_hair_color(hex_color);
        }
        // Example: saved colour "brown", player picks a different swatch, so hcolor_price stays
        // 1000; picking "brown" again sets it to 0. With an unchanged hair the label then shows
        // "1000 ¥" or "0 ¥".
        hcolor_price = 1000;
        if (cs_main.gui_state == "hair_player" && hcolor_current == cs_main.player.hcolor) { hcolor_price = 0; }
        if (cs_main.gui_state == "hair_chara" && hcolor_current == cs_main.girls[cs_main.player.gfref].hcolor) { hcolor_price = 0; }
        GameObject hprice = gui_hairstyle.transform.Find("shop_cell/cell_price").gameObject;
        hprice.GetComponentInChildren<Text>().text = (hair_price + hcolor_price) + " ¥";
        // Update Color
        GameObject hColors = gui_hairstyle.transform.Find("colors").gameObject;
        // Swatches without a Text child are skipped; if no label text equals the colour string the
        // marker keeps its previous position.
        foreach (Transform t in hColors.transform)
        {
            if (t.GetComponentInChildren<Text>() != null)
            {
                if (t.GetComponentInChildren<Text>().text == hcolor_current)
                {
                    gui_col_active.GetComponent<RectTransform>().anchoredPosition = t.GetComponent<RectTransform>().anchoredPosition;
                }
            }
        }
    }

    /// <summary>
    /// Stops at the last entry rather than wrapping; f_hair_prev likewise stops at index 0.
    /// </summary>
    public void f_hair_next()
    {
        if (hair_current < (hair_array.Count - 1))
        {
            hair_current += 1;
            f_hair_load();
        }
    }

    public void f_hair_prev()
    {
        if (hair_current > 0)
        {
            hair_current -= 1;
            f_hair_load();
        }
    }

    /// <summary>
    /// Shows the hair at hair_current: updates the "n/total" counter, the shop sprite, the hair
    /// price and, only when it differs, the hairstyle on the preview model.
    /// </summary>
    public void f_hair_load()
    {
        TextAsset hair_index = cs_main.gui_ref.GetComponent<cs_main>().xml_hair;
        Transform t_hair_count = gui_hairstyle.transform.Find("gui_counter");
        // Counter is 1-based, e.g. index 2 of 12 hairs shows "3/12".
        t_hair_count.GetComponent<Text>().text = (hair_current + 1).ToString() + "/" + hair_array.Count.ToString();
        XmlDocument xmlHairDoc = new XmlDocument();
        xmlHairDoc.LoadXml(hair_index.text);
        // The XML is parsed again here and the item is picked by position, matching hair_array as
        // long as every item node has a uid, since both lists are taken in document order.
        XmlNodeList xml_h_list = xmlHairDoc.SelectNodes("index/item");
        XmlNode nodeHairItem = xml_h_list.Item(hair_current);
        if (nodeHairItem != null)
        {
            GameObject hshop = gui_hairstyle.transform.Find("shop_cell").gameObject;
            // Sprites are looked up under Resources as "hair/hair_" plus the uid; when none exists
            // the image is disabled instead of showing the previous sprite.
            Sprite hsprite = Resources.Load<Sprite>("hair/hair_" + hair_array[hair_current].ToString());
            if (hsprite != null)
            {
                hshop.GetComponent<Image>().enabled = true;
                hshop.GetComponent<Image>().sprite = hsprite;
            }
            else
            {
                hshop.GetComponent<Image>().enabled = false;
            }
            GameObject hprice = hshop.transform.Find("cell_price").gameObject;
            XmlNode node_price = nodeHairItem.SelectSingleNode("price");
            // Without a price node neither the price label nor the preview model is updated for
            // this hair.
            if (node_price != null)
            {
                hair_price = int.Parse(node_price.InnerText);
                // show hair
                if (cs_main.gui_state == "hair_player" && hair_array[hair_current].ToString() == cs_main.player.hair) { hair_price = 0; }
                if (cs_main.gui_state == "hair_chara" && hair_array[hair_current].ToString() == cs_main.girls[cs_main.player.gfref].hair) { hair_price = 0; }
                if (cs_main.gui_state == "hair_chara")
                {
                    GameObject Chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;
                    // The model is only changed when its current hair differs, which avoids
                    // reapplying on every refresh; after a type change the current colour is
                    // applied again, and the slot 11 equipment is passed to f_change_acc unless it
                    // is "0".
                    if (hair_array[hair_current].ToString() != Chara.GetComponent<cs_customize>().hair)
                    {
                        Chara.GetComponent<cs_customize>().f_hair_type(hair_array[hair_current].ToString());
                        Chara.GetComponent<cs_customize>().f_hair_color(hcolor_current);
                        if (cs_main.girls[cs_main.player.gfref].equip[11] != "0") { Chara.GetComponent<cs_clothes>().f_change_acc(cs_main.girls[cs_main.player.gfref].equip[11]); }
                    }
                }
                else if (cs_main.gui_state == "hair_player")
                {
                    GameObject PlayerChara = cs_main.gui_ref.GetComponent<cs_main>().obj_player;
                    if (hair_array[hair_current].ToString() != PlayerChara.GetComponent<cs_customize>().hair)
                    {
                        PlayerChara.GetComponent<cs_customize>().f_hair_type(hair_array[hair_current].ToString());
                        PlayerChara.GetComponent<cs_customize>().f_hair_color(hcolor_current);
                        if (cs_main.player.equip[11] != "0") { PlayerChara.GetComponent<cs_clothes>().f_change_acc(cs_main.player.equip[11]); }
                    }
                }
                hprice.GetComponentInChildren<Text>().text = (hair_price + hcolor_price) + " ¥";
            }
        }
    }

    /// <summary>
    /// Charges hair_price + hcolor_price and saves the selected hair and colour to the girl or the
    /// player, matching the branch used by f_hair_list.
    /// </summary>
    public void f_hair_buy()
    {
        GameObject hshop = gui_hairstyle.transform.Find("shop_cell").gameObject;
        int total_price = hair_price + hcolor_price;
        // A total of 0 means both selections already match the saved values, so the call does
        // nothing, not even the button feedback.
        if (total_price > 0)
        {
            hshop.GetComponent<cs_shop_btn>().f_simple_btn();
            // Without enough money only the "nomoney" message is shown and nothing is saved.
            if (cs_main.player.money < total_price)
            {
                cs_message.f_gui_message("nomoney");
            }
            else
            {
                cs_sfx.f_gui_sfx("sfx_cash");
                // f_money_update receives a negative delta, e.g. a 1000 hair plus a 1000 colour
                // passes -2000.
                cs_main.f_money_update(-1 * total_price);
                if (cs_main.gui_state == "hair_chara")
                {
                    cs_main.girls[cs_main.player.gfref].hair = hair_array[hair_current].ToString();
                    cs_main.girls[cs_main.player.gfref].hcolor = hcolor_current;
                }
                else
                {
                    cs_main.player.hair = hair_array[hair_current].ToString();
                    cs_main.player.hcolor = hcolor_current;
                }
                // Zeroing both prices makes a second press free and therefore ignored until
                // another hair or colour is chosen.
                hair_price = 0;
                hcolor_price = 0;
                GameObject hprice = gui_hairstyle.transform.Find("shop_cell/cell_price").gameObject;
                hprice.GetComponentInChildren<Text>().text = "0 ¥";
            }
        }
    }

    /// <summary>
    /// Returns one prize string chosen at random from the &lt;prize&gt; children of the gacha item
    /// whose uid equals id, or null when the item is missing or lists no prizes.
    /// </summary>
    public string f_gacha_open(string id)
    {
        List<string> gacha_array = new List<string>();
        XmlDocument xmlIndexDoc = new XmlDocument();
        xmlIndexDoc.LoadXml(gacha_index.text);
        // The id is inserted straight into the XPath predicate, so it matches item nodes whose uid
        // child text equals id.
        XmlNode nodeItem = xmlIndexDoc.SelectSingleNode("/index/item[uid=" + id + "]");
        if (nodeItem != null)
        {
            XmlNodeList xmlNodeList = nodeItem.SelectNodes("prize");
            for (int i = 0; i < xmlNodeList.Count; i++)
            {
                gacha_array.Add(xmlNodeList[i].InnerText.ToString());
            }
        }
        // Random.Range with integers excludes the upper bound, so for 3 prizes rand is 0, 1 or 2;
        // with no prizes it is 0 and the null branch below is taken.
        int rand = Random.Range(0, gacha_array.Count);
        if (gacha_array.Count > 0)
        {
            return gacha_array[rand].ToString();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Clears the first inventory cell whose entire string equals item_id by setting it to "0", and
    /// reports whether one was found.
    /// </summary>
    public static bool f_inv_delete(string item_id)
    {
        bool item_found = false;
        // The inventory is handled as exactly 20 cells throughout this class, indices 0 to 19.
        for (int i = 0; i < 20; i++)
        {
            // The whole cell string is compared, so a stacked entry such as "30011/0/3" is not
            // matched by "30011"; the flag limits the clearing to the first exact match.
            if (cs_main.storage.inventory[i].ToString() == item_id && !item_found)
            {
                cs_main.storage.inventory[i] = "0";
                item_found = true;
            }
        }
        return item_found;
    }

    /// <summary>
    /// Reports whether any inventory cell holds item_id, either alone or as the first five
    /// characters of a stacked entry.
    /// </summary>
    public static bool f_inv_find(string item_id)
    {
        bool item_found = false;
        for (int i = 0; i < 20; i++)
        {
            string cell_value = cs_main.storage.inventory[i].ToString();
            // stackable
            if (cell_value.Length > 5) { cell_value = cell_value.Substring(0, 5); }
            if (cell_value == item_id && !item_found)
            {
                item_found = true;
            }
        }
        return item_found;
    }

    /// <summary>
    /// Puts item_id into the inventory and returns the cell index used, or -1 when there is no
    /// room, in which case the inventory is left unchanged.
    /// </summary>
    public static int f_find_empty(string item_id)
    {
        int return_cell = -1;
        string generated_item = null;
        // The stack check uses the first three characters of the id as a prefix looked up in
        // cs_main.stack_allow; an id of length 0 or 1 uses "000" instead.
        string item_id_prefix = "000"; if (item_id.Length > 1) { item_id_prefix = item_id.Substring(0, 3); }
        for (int i = 0; i < 20; i++)
        {
            string cell_value = cs_main.storage.inventory[i].ToString();
            int stack_count = 1;
            // stackable
            if (cell_value.Length > 5)
            {
                string[] count_split = cell_value.Split('/');
                // The leading "0" lets an empty count part parse as 0, which the next line raises
                // to 1, e.g. "30011/0/" gives a count of 1.
                if (count_split.Length > 2) { stack_count = int.Parse("0" + count_split[2]); }
                if (stack_count < 1) { stack_count = 1; }

                cell_value = cell_value.Substring(0, 5);
            }
            // A cell can take another copy when its id matches, the prefix is stackable and it
            // holds fewer than 99; a later matching cell replaces any earlier choice, so the last
            // eligible stack in the loop wins.
            if (cell_value == item_id && System.Array.IndexOf(cs_main.stack_allow, item_id_prefix) > -1 && stack_count < 99)
            {
                return_cell = i;
                // Example: cell "30011/0/3" becomes "30011/0/4"; a single "30011" becomes
                // "30011/0/2".
                stack_count++;
                if(stack_count>1)
                {
                    generated_item = item_id + "/0/" + stack_count.ToString();
                }
                else
                {
                    generated_item = item_id;
                }
            }
            // An empty "0" cell is only taken when nothing has been chosen yet, so the first empty
            // cell is used, but a matching stack found later in the loop still overrides it.
            if (cs_main.storage.inventory[i] == "0" && return_cell==-1)
            {
                return_cell = i;
                generated_item = item_id;
            }
        }
        if(return_cell!=-1)
        {
            cs_main.storage.inventory[return_cell] = generated_item;
        }
        return return_cell;
    }

    /// <summary>
    /// Opens the panel for inv_kind and fills it with freshly instantiated cells; nothing here
    /// removes cells from an earlier call, so they remain until f_inv_disappear destroys them by
    /// tag.
    /// </summary>
    public void f_inv_appear(string inv_kind)
    {
        gui_money.SetActive(true);
        gui_inv_left.SetActive(true); gui_inv_right.SetActive(false);
        // Both title objects are looked up before any branch writes to them, including title_right
        // while its panel is still hidden.
        title_left = gui_inv_left.transform.Find("gui_title").gameObject;
        title_right = gui_inv_right.transform.Find("gui_title").gameObject;
        gui_shop.SetActive(false); gui_gachapon.SetActive(false); gui_hairstyle.SetActive(false);
        gui_inventory.SetActive(false);
        gui_equipment.SetActive(false); gui_recycle.SetActive(false); gui_sell.SetActive(false); gui_table.SetActive(false); gui_house.SetActive(false);
        int posx = 192, posy = -208;
        // Shop and gachapon panels use the shop's localized name as title; f_gui_string returning
        // "error" means no entry for "s-" plus the name, so the raw shop name is shown instead.
        if (inv_kind == "shop" || inv_kind == "gachapon" || inv_kind == "gachapon1")
        {
            string sName = cs_main.interact_spot.GetComponent<cs_shop>().shop_name;
            string gName = cs_message.f_gui_string("s-" + sName);
            if (gName == "error") { gName = sName; }
            title_left.GetComponent<Text>().text = (gName).ToUpper();
        }
        else
        {
            title_left.GetComponent<Text>().text = (cs_message.f_gui_string("inventory")).ToUpper();
        }
        if (inv_kind == "shop")
        {
            gui_shop.SetActive(true);
            posx = 288;
            posy = -208;
            // Ten shop slots in two columns at x 288 and 672, with a new row 176 lower after every
            // odd index: slot 0 at (288,-208), slot 1 at (672,-208), slot 2 at (288,-384).
            for (int i = 0; i < 10; i++)
            {
                string cell_value = cs_main.interact_spot.GetComponent<cs_shop>().shop_array[i];
                // Empty slots ("0" or "") get no cell, but the position still advances, so the
                // remaining items keep their grid places.
                if (cell_value != "0" && cell_value != string.Empty)
                {
                    shop_cell = Instantiate(pf_shop_cell);
                    shop_cell.tag = "tag_inv_cell";
                    shop_cell.transform.SetParent(parent_left.transform, false);
                    shop_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    shop_cell.GetComponent<cs_shop_btn>().cell_value = cell_value;
                    GameObject cellprice = shop_cell.transform.Find("cell_price").gameObject;
                    shop_cell.GetComponent<cs_shop_btn>().f_set_sprite(cell_value);
                    int cPrice = cs_main.gui_ref.GetComponent<cs_main>().f_sell_price(cell_value);
                    // When cs_main.vr equals 5 every shop price is shown and stored on the button
                    // as 0.
                    if (cs_main.vr == 5) { cPrice = 0; }
                    cellprice.GetComponentInChildren<Text>().text = cPrice + " ¥";
                    shop_cell.GetComponent<cs_shop_btn>().cell_price = cPrice;
                }
                posx = posx + 384;
                if (i == 1 || i == 3 || i == 5 || i == 7 || i == 9)
                {
                    posy = posy - 176;
                    posx = 288;
                }
            }
        }
        else if (inv_kind == "gachapon" || inv_kind == "gachapon1")
        {
            gui_gachapon.SetActive(true);
            // Only the first shop entry is used; it is both the item sold by the gacha button and
            // the uid looked up in the gacha index for the prize display.
            string cell_value = cs_main.interact_spot.GetComponent<cs_shop>().shop_array[0].ToString();
            GameObject gButton = gui_gachapon.transform.Find("gacha_cell").gameObject;
            gButton.GetComponent<cs_shop_btn>().cell_value = cell_value;
            GameObject cellprice = gui_gachapon.transform.Find("cell_price").gameObject;
            gButton.GetComponent<cs_shop_btn>().f_set_sprite(cell_value);
            int cPrice = cs_main.gui_ref.GetComponent<cs_main>().f_sell_price(cell_value);
            cellprice.GetComponentInChildren<Text>().text = cPrice + " ¥";
            gButton.GetComponent<cs_shop_btn>().cell_price = cPrice;
            // Setup Gacha
            posx = 192; posy = -208;
            // Eight display slots preset to "0" so slots without a listed prize are skipped by the
            // display loop below.
            string[] gacha_prize = new string[] { "0", "0", "0", "0", "0", "0", "0", "0" };
            XmlDocument xmlIndexDoc = new XmlDocument();
            xmlIndexDoc.LoadXml(gacha_index.text);
            XmlNode nodeItem = xmlIndexDoc.SelectSingleNode("/index/item[uid=" + cell_value + "]");
            if (nodeItem != null)
            {
                XmlNodeList xmlNodeList = nodeItem.SelectNodes("prize");
                for (int i = 0; i < xmlNodeList.Count; i++)
                {
                    gacha_prize[i] = xmlNodeList[i].InnerText.ToString();
                }
            }
            // Build list
            for (int i = 0; i < 8; i++)
            {
                cell_value = gacha_prize[i];
                if (cell_value != "0" && cell_value != string.Empty)
                {
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_left.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    // Prize cells get cell_lock -1 and no cell_ref, unlike inventory cells.
                    inv_cell.GetComponent<cs_inv_cell>().cell_lock = -1;
                    inv_cell.GetComponent<cs_inv_cell>().cell_value = cell_value;
                }
                posx = posx + 192;
                if (i == 3)
                {
                    posy = posy - 176;
                    posx = 192;
                }
            }
        }
        else if(inv_kind=="hair_player"||inv_kind=="hair_chara")
        {
            // Sets the salon title over the generic inventory title written above, then loads the
            // hair list for the state.
            gui_hairstyle.SetActive(true);
            title_left.GetComponent<Text>().text = (cs_message.f_gui_string("hairstyle")).ToUpper();
            f_hair_list();
        }
        else if(inv_kind=="house")
        {
            // The house panel reuses cells that already exist under gui_house instead of
            // instantiating them; each child's own cell_ref selects which storage entry it shows.
            gui_inv_left.SetActive(false);
            gui_house.SetActive(true);
            // set house furniture cells
            int ref_num = 0; string ref_item = "0";
            foreach (Transform child in gui_house.transform)
            {
                // Children are told apart by name: names containing "pf_house_cell" read
                // storage.house, names containing "pf_inv_cell" read storage.inventory.
                if (child.name.Contains("pf_house_cell"))
                {
                    ref_num = child.GetComponent<cs_inv_cell>().cell_ref;
                    ref_item = cs_main.storage.house[ref_num].ToString();
                    child.GetComponent<cs_inv_cell>().cell_value = ref_item;
                    child.GetComponent<cs_inv_cell>().f_set_sprite(ref_item);
                }
            }
            // set house inventory cells
            foreach (Transform child in gui_house.transform)
            {
                if (child.name.Contains("pf_inv_cell"))
                {
                    ref_num = child.GetComponent<cs_inv_cell>().cell_ref;
                    ref_item = cs_main.storage.inventory[ref_num].ToString();
                    child.GetComponent<cs_inv_cell>().cell_value = ref_item;
                    child.GetComponent<cs_inv_cell>().f_set_sprite(ref_item);
                }
            }
            // lock house cells
            cs_main.gui_ref.GetComponent<cs_main>().f_house_lock();
        }
        else
        {
            // Every remaining kind shows the 20-cell personal inventory on the left, then adds
            // kind-specific cells on the right.
            gui_inventory.SetActive(true);
            gui_recycle.SetActive(false); gui_sell.SetActive(false); gui_table.SetActive(false); gui_house.SetActive(false);
            gui_cooking.SetActive(false); gui_storage.SetActive(false); gui_racka.SetActive(false); gui_rackb.SetActive(false); gui_fridge.SetActive(false);
            // equip defaults to the player's array and switches to the girl at gfref for
            // "inv_chara"; only the equipment branch below reads it.
            string[] equip = cs_main.player.equip;
            if (inv_kind == "inv_chara") { equip = cs_main.girls[cs_main.player.gfref].equip; }
            posx = 192; posy = -208;
            // Inventory grid of 4 columns at x 192 to 768 and 5 rows from y -208 down to -912,
            // wrapping after indices 3, 7, 11 and 15; cell_ref keeps the inventory index.
            for (int i = 0; i < 20; i++)
            {
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_left.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.inventory[i].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = i;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = posx + 192;
                if (i == 3 || i == 7 || i == 11 || i == 15)
                {
                    posy = posy - 176;
                    posx = 192;
                }
            }
            posx = 0; posy = 0;
            // The recycle view only adds a panel and title; no extra cells are created for it.
            if (inv_kind == "recycle")
            {
                gui_recycle.SetActive(true);
                Transform t = gui_recycle.transform.Find("gui_title");
                t.GetComponent<Text>().text = (cs_message.f_gui_string("recycle").ToUpper());
            }
            else if (inv_kind == "sell" || inv_kind == "sellsq")
            {
                // One enlarged 256 by 256 cell on the right showing cs_main.sell_array[0];
                // "sellsq" and "sell" differ only in the codes assigned to cell_slot.
                gui_sell.SetActive(true);
                Transform t = gui_sell.transform.Find("gui_title");
                t.GetComponent<Text>().text = (cs_message.f_gui_string("sell").ToUpper());
                posx = 546; posy = -460;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                GameObject cellIMG = inv_cell.transform.Find("cell_img").gameObject;
                cellIMG.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                if (inv_kind == "sellsq") { inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "910" }; } else { inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "93011", "93012" }; }
                inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.sell_array[0].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 0;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                // The clone is given the name "pf_sell_cell" in place of the name Instantiate
                // assigns.
                inv_cell.name = "pf_sell_cell";
            }
            else if (inv_kind == "table")
            {
                // Same enlarged single-cell layout as selling, bound to the first item of rack 2.
                gui_table.SetActive(true);
                Transform t = gui_table.transform.Find("gui_title");
                t.GetComponent<Text>().text = (cs_message.f_gui_string("uitable").ToUpper());
                posx = 546; posy = -460;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                GameObject cellIMG = inv_cell.transform.Find("cell_img").gameObject;
                cellIMG.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "995" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[2].items[0].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 0;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
            }
            else if (inv_kind == "cooking" || inv_kind == "cafecook")
            {
                gui_inv_right.SetActive(true);
                gui_cooking.SetActive(true);
                GameObject gCookButton = gui_cooking.transform.Find("gui_cook_btn").gameObject;
                // The cook button's timer is reset each time the cooking panel opens.
                gCookButton.GetComponent<cs_cook_btn>().f_timer_reset();
                if (inv_kind == "cooking")
                {
                    // The stamina legend is only written for "cooking"; for "cafecook" the text
                    // already present in the legend is left as it is.
                    GameObject gCookLegend = gui_cooking.transform.Find("gui_legend/gui_text").gameObject;
                    gCookLegend.GetComponent<Text>().text = "<color='yellow'>" + cs_message.f_gui_string("stamina").ToLower() + " : -1</color>";
                }
                title_right.GetComponent<Text>().text = (cs_message.f_gui_string("t-cooking")).ToUpper();
                posx = 546; posy = -288;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                GameObject cellIMG = inv_cell.transform.Find("cell_img").gameObject;
                cellIMG.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "998" };
                // "cafecook" reads from cs_cafe.cafecook_array, every other cooking kind from the
                // rack at cs_main.rack_id; index 0 is the enlarged cell.
                if (inv_kind == "cafecook") { inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_cafe.cafecook_array[0].ToString(); } else { inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[0].ToString(); }
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 0;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                // Items 1 to 8 fill two rows of four at x 258 to 834: indices 1 to 4 at y -560,
                // then 5 to 8 at y -736 after the wrap at index 4.
                posx = 258; posy = -560;
                for (int i = 1; i < 9; i++)
                {
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "300", "310", "320", "321", "322", "330" };
                    if (inv_kind == "cafecook") { inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_cafe.cafecook_array[i].ToString(); } else { inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[i].ToString(); }
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = i;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    posx = posx + 192;
                    if (i == 4)
                    {
                        posy = posy - 176;
                        posx = 258;
                    }
                }
            }
            else if (inv_kind == "wardrobe")
            {
                gui_inv_right.SetActive(true);
                gui_storage.SetActive(true);
                title_right.GetComponent<Text>().text = (cs_message.f_gui_string("wardrobe")).ToUpper();
                // Wardrobe shows the 20 items of rack 0 in the same 4-per-row grid as the
                // inventory, shifted right to start at x 258.
                posx = 258; posy = -208;
                for (int i = 0; i < 20; i++)
                {
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "996" };
                    inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[0].items[i].ToString();
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = i;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    posx = posx + 192;
                    if (i == 3 || i == 7 || i == 11 || i == 15)
                    {
                        posy = posy - 176;
                        posx = 258;
                    }
                }
            }
            else if (inv_kind == "fridge" || inv_kind == "rackc")
            {
                gui_inv_right.SetActive(true);
                gui_fridge.SetActive(true);
                if (inv_kind == "fridge")
                {
                    title_right.GetComponent<Text>().text = (cs_message.f_gui_string("fridge")).ToUpper();
                }
                else
                {
                    title_right.GetComponent<Text>().text = (cs_message.f_gui_string("rack")).ToUpper();
                }
                // Index 0 is the enlarged cell; items 1 to 9 follow in three rows of three at x
                // 354, 546 and 738, wrapping after indices 3 and 6.
                posx = 546; posy = -288;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                GameObject cellIMG = inv_cell.transform.Find("cell_img").gameObject;
                cellIMG.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "995" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[0].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 0;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = 354; posy = -560;
                for (int i = 1; i < 10; i++)
                {
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "995" };
                    inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[i].ToString();
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = i;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    posx = posx + 192;
                    if (i == 3 || i == 6)
                    {
                        posy = posy - 176;
                        posx = 354;
                    }
                }
            }
            else if (inv_kind == "racka" || inv_kind == "emastand")
            {
                gui_inv_right.SetActive(true);
                gui_racka.SetActive(true);
                if (inv_kind == "emastand")
                {
                    title_right.GetComponent<Text>().text = (cs_message.f_gui_string(inv_kind)).ToUpper();
                }
                else
                {
                    title_right.GetComponent<Text>().text = (cs_message.f_gui_string("rack")).ToUpper();
                }
                // Twelve cells in three rows of four from y -384; "emastand" reads storage.ema
                // instead of the rack at rack_id and assigns a different cell_slot code.
                posx = 258; posy = -384;
                for (int i = 0; i < 12; i++)
                {
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    if (inv_kind == "emastand")
                    {
                        inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "905" };
                        inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.ema[i].ToString();
                    }
                    else
                    {
                        inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "995" };
                        inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[i].ToString();
                    }
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = i;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    posx = posx + 192;
                    if (i == 3 || i == 7 || i == 11)
                    {
                        posy = posy - 176;
                        posx = 258;
                    }
                }
            }
            else if (inv_kind == "rackb")
            {
                // The rackb panel is shared with "bed"; the sleep button is hidden here and shown
                // in the bed branch.
                GameObject sleep_btn = gui_rackb.transform.Find("btn_sleep").gameObject;
                sleep_btn.SetActive(false);
                gui_inv_right.SetActive(true);
                gui_rackb.SetActive(true);
                title_right.GetComponent<Text>().text = (cs_message.f_gui_string("rack")).ToUpper();
                posx = 258; posy = -384;
                // Items 0 to 3 form one row of small cells, and item 4 goes into the enlarged cell
                // below.
                for (int i = 0; i < 4; i++)
                {
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "995" };
                    inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[i].ToString();
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = i;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    posx = posx + 192;
                }
                posx = 546; posy = -640;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                GameObject cellIMG = inv_cell.transform.Find("cell_img").gameObject;
                cellIMG.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "300", "310", "320", "321", "322", "330", "906", "920", "930", "940" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[4].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 4;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
            }
            else if (inv_kind == "bed")
            {
                // Bed reverses the rackb layout: items 1 to 4 in the small row and item 0 in the
                // enlarged cell, which has its own cell_slot code.
                GameObject sleep_btn = gui_rackb.transform.Find("btn_sleep").gameObject;
                sleep_btn.SetActive(true);
                gui_inv_right.SetActive(true);
                gui_rackb.SetActive(true);
                title_right.GetComponent<Text>().text = (cs_message.f_gui_string("bed")).ToUpper();
                posx = 258; posy = -384;
                for (int i = 1; i < 5; i++)
                {
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "300", "310", "320", "321", "322", "330", "906", "920", "930", "947" };
                    inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[i].ToString();
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = i;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    posx = posx + 192;
                }
                posx = 546; posy = -640;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                GameObject cellIMG = inv_cell.transform.Find("cell_img").gameObject;
                cellIMG.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 256);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "945" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.storage.racks[cs_main.rack_id].items[0].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 0;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
            }
            else if (inv_kind == "inv_player" || inv_kind == "inv_chara")
            {
                // Twelve equipment cells at fixed positions, two columns at x 144 and 880 spaced
                // 160 apart; the left column from the top holds equip 7, 9, 8, 0, 1, 2 and the
                // right column from the bottom holds 3, 4, 5, 6, 10, 11.
                gui_equipment.SetActive(true);
                posx = 144; posy = -136;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "500", "510", "520", "910" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[7].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 7;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = 144; posy = -296;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "550", "551" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[9].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 9;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = 144; posy = -456;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "900", "902", "905", "906", "907", "909", "910", "300", "310", "321", "330" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[8].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 8;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                // Equip 0 and 1 only get cells when not on mobile, with cell_lock 2; on mobile the
                // cells for equip 4 and 5 get cell_lock 2 instead.
                if(!cs_main.mobile)
                {
                    posx = 144; posy = -616;
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "110", "120" };
                    inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[0].ToString();
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = 0;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_lock = 2;
                    posx = 144; posy = -776;
                    inv_cell = Instantiate(pf_inv_cell);
                    inv_cell.tag = "tag_inv_cell";
                    inv_cell.transform.SetParent(parent_right.transform, false);
                    inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "100" };
                    inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[1].ToString();
                    inv_cell.GetComponent<cs_inv_cell>().cell_ref = 1;
                    inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                    inv_cell.GetComponent<cs_inv_cell>().cell_lock = 2;
                }
                posx = 144; posy = -936;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "700", "701", "710" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[2].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 2;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = 880; posy = -936;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "720", "721" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[3].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 3;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = 880; posy = -776;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "800", "801", "802" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[4].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 4;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                if(cs_main.mobile) { inv_cell.GetComponent<cs_inv_cell>().cell_lock = 2; }
                posx = 880; posy = -616;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "600", "601", "610", "620" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[5].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 5;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                if(cs_main.mobile) { inv_cell.GetComponent<cs_inv_cell>().cell_lock = 2; }
                posx = 880; posy = -456;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "810", "811" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[6].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 6;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = 880; posy = -296;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "551", "550" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[10].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 10;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
                posx = 880; posy = -136;
                inv_cell = Instantiate(pf_inv_cell);
                inv_cell.tag = "tag_inv_cell";
                inv_cell.transform.SetParent(parent_right.transform, false);
                inv_cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
                inv_cell.GetComponent<cs_inv_cell>().cell_slot = new string[] { "903", "904", "908", "520" };
                inv_cell.GetComponent<cs_inv_cell>().cell_value = equip[11].ToString();
                inv_cell.GetComponent<cs_inv_cell>().cell_ref = 11;
                inv_cell.GetComponent<cs_inv_cell>().info_pos = new Vector2(posx, posy);
            }
        }
    }

    /// <summary>
    /// Destroys every object carrying "tag_inv_cell", which includes all cells instantiated by
    /// f_inv_appear, and clears the shared drag reference so it does not point at a destroyed cell.
    /// </summary>
    public void f_inv_disappear()
    {
        GameObject[] cells = GameObject.FindGameObjectsWithTag("tag_inv_cell");
        foreach (GameObject cell in cells)
        {
            Destroy(cell);
        }
        drag_cell = null;
    }
}
