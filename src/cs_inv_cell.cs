/*
 * Runs one inventory cell in a Unity UI: it shows an item value, lets the player drag that value
 * onto another cell, and applies the drop. Pointer hooks drive the drag. f_drag_begin puts this
 * cell into the shared static cs_gui_inv.drag_cell, Update makes the cell follow the pointer, and
 * f_drag_end calls f_drop_receive on the hovered cell, which pointer enter and exit keep in
 * cs_gui_inv.target_cell. f_drop_receive uses cs_main.gui_state to choose which backing array the
 * slot cells stand for. It then recycles, equips, swaps or merges the values, writes both cells'
 * arrays, and redraws both cells through the f_set_sprite coroutine. drag_counter, ticked in
 * FixedUpdate, tells a short click, which opens the infobox, from a held drag.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class cs_inv_cell : MonoBehaviour {

	/// <summary>
	/// Index of this cell in its backing array: storage.inventory for bag cells, or the screen's
	/// equip, rack, house, ema, cafe or sell array for slot cells. On the house screen it is also
	/// used as a rack index.
	/// </summary>
	public int cell_ref;
	/// <summary>
	/// "0" as the first entry marks a bag cell. For any other cell, the first entry identifies the
	/// slot ("900", "903", "995", "996" and "999" get special handling), and the whole array lists
	/// the categories or full ids the slot accepts.
	/// </summary>
	public string[] cell_slot = new string[]{"0"};
	/// <summary>
	/// 0 and 2 let the item be dragged, and 2 adds the distance limit in Update. 1 and anything
	/// above 2 stop dragging on the inventory screens and make the cell refuse drops.
	/// </summary>
	public int cell_lock;

	/// <summary>
	/// "0" means empty. Otherwise the first 5 characters are the item id and the first 3 are its
	/// category, with an optional "/x/amount" suffix.
	/// </summary>
	public string cell_value = "0";

	public GameObject gui_main;

	public Camera camera_gui;

	/// <summary>
	/// World position of the pointer when the drag began. Update measures how far a lock-2 drag has
	/// moved from it.
	/// </summary>
	public Vector3 remember_pos;
	public Vector2 info_pos = new Vector2(0,0);

	/// <summary>
	/// Anchored position taken in Start. Every drag snaps the cell back here, because the dragged
	/// value moves between cells, not the cell itself.
	/// </summary>
	private Vector2 start_pos;
	private bool drag_active;
	/// <summary>
	/// 0 when idle, set to 1 on press and raised by FixedUpdate. A value between 2 and 10 at
	/// release counts as a click.
	/// </summary>
	private int drag_counter;

	private Sprite item_sprite;

	//niemoze byc void f_pointer_down(BaseEventData data) { przez EVENT TRIGGERS

	public void f_pointer_down(){
		f_drag_begin();
	}

	//niemoze byc void f_pointer_up(BaseEventData data) { przez EVENT TRIGGERS
	public void f_pointer_up(){
		f_drag_end();
	}

    //
    public void f_pointer_enter()
    {
        // Static and shared by all cells, so the dragged cell can find its drop target when the
        // button is released.
        cs_gui_inv.target_cell = this.gameObject;
    }

    public void f_pointer_exit()
    {
        cs_gui_inv.target_cell = null;
    }


    //
    public void f_set_sprite(string id){
		// Runs as a coroutine because the sprite is loaded asynchronously from Resources.
		StartCoroutine(f_set_spr(id));
	}
	//

	IEnumerator f_set_spr(string id){
		Transform cell_img = transform.Find("cell_img");
		Transform lock_img = transform.Find("cell_lock");

        int item_amount = 1;
        // Splits off a stack amount. For example "12345/0/3" gives the parts ["12345","0","3"], so
        // the amount is 3 and the id becomes "12345". The "0" prefix makes an empty third part
        // parse as 0. Ids of 5 characters or fewer count as 1.
        if (id.Length > 5)
        {
            string[] spl_id = id.Split("/"[0]);
            if (spl_id.Length > 2)
            {
                item_amount = int.Parse("0" + spl_id[2]);
            }
            id = id.Substring(0, 5);
        }

        string item_cat = string.Empty;
        // An empty cell leaves the category empty, so none of the category tests below match it.
        if (id != "0")
        {
            item_cat = id.Substring(0, 3);
        }

        // A "900" slot works out its lock again on every redraw: categories 300 and 310 lock it,
        // the sit state of whoever's inventory screen is open locks it, and anything else unlocks
        // it. Other slots keep their lock, except that a "903" slot holding category 904 becomes
        // locked here and is never unlocked by this method.
        if (cell_slot[0] == "900")
        {
            if(item_cat == "300" || item_cat == "310")
            {
                cell_lock = 1;
            }
            else if (cs_main.gui_state == "inv_player" && cs_body.sit_state > 0 || cs_main.gui_state == "inv_chara" && cs_chara.sit_state > 0)
            {
                cell_lock = 1;
            }
            else
            {
                cell_lock = 0;
            }
        }

        if (cell_slot[0] == "903" && item_cat == "904"){
			cell_lock = 1;
		}

		if (lock_img != null){
			if(cell_lock == 1){
				lock_img.gameObject.SetActive(true);
			}
			else{
				lock_img.gameObject.SetActive(false);
			}
		}

        // The corner text shows the count for stackable categories above 1, a large centred number
        // for category 909, a corner mark for zoomable categories or ids, and is blank otherwise.
        if (GetComponentInChildren<Text>() != null)
        {
            GetComponentInChildren<Text>().alignment = TextAnchor.UpperRight;
            GetComponentInChildren<Text>().fontSize = 30;

            if(item_amount > 1 && System.Array.IndexOf(cs_main.stack_allow, item_cat) > -1)
            {
                GetComponentInChildren<Text>().text = item_amount.ToString();
            }
            else if (item_cat == "909")
            {
                GetComponentInChildren<Text>().text = item_amount.ToString();
                GetComponentInChildren<Text>().alignment = TextAnchor.MiddleCenter;
                GetComponentInChildren<Text>().fontSize = 60;
            }
            else if (System.Array.IndexOf(cs_main.zoom_allow, item_cat) > -1 || System.Array.IndexOf(cs_main.zoom_allow, id) > -1)
            {
                GetComponentInChildren<Text>().text = "◥";
            }
            else
            {
                GetComponentInChildren<Text>().text = string.Empty;
            }
        }

        if (id != "0"){
			// Loads the sprite at "item/i" plus the 5-character id, yielding once per frame until
			// the request finishes.
			ResourceRequest requestImage = Resources.LoadAsync<Sprite> ("item/i"+id);

			while (!requestImage.isDone) { yield return null; }

			Sprite spr = requestImage.asset as Sprite;

			if (spr != null){
				cell_img.GetComponent<Image>().sprite = spr;
				cell_img.GetComponent<Image>().color = Color.white;

			}
			else{
				// When no sprite exists for the id, a placeholder is shown and the raw id is
				// written into the text.
				cell_img.GetComponent<Image>().sprite = cs_main.gui_ref.GetComponent<cs_main>().spr_no_item;
				cell_img.GetComponent<Image>().color = Color.white;

				if(GetComponentInChildren<Text>() != null){
					GetComponentInChildren<Text>().text = id;
				}
			}
		}
		else{
			// Empty cell: the sprite is removed and the alpha is set to 0, which keeps the tint's
			// RGB. f_set_sprite("0") therefore also resets cell_value to "0".
			cell_img.GetComponent<Image>().sprite = null;
			Color empty_col = cell_img.GetComponent<Image>().color;
			empty_col.a = 0;
			cell_img.GetComponent<Image>().color = empty_col;
			if(cell_value != "0"){
				cell_value = "0";
			}
		}
	}

	//
	public void f_drag_begin(){
		// A locked, filled cell on an inventory screen does not drag. It only arms drag_counter,
		// so that Update opens the infobox when the button comes up.
		if (drag_active == false && cs_gui_inv.drag_cell == null){
			//cell "locked"

			if (cell_value != "0" &&
			    (cell_lock == 1 || cell_lock > 2) &&
			    (cs_main.gui_state == "inv_player" || cs_main.gui_state == "inv_chara")){

				drag_counter = 1;
				return;
			}
		}

		//domyslne przeciąganie
		if(drag_active == false && cs_gui_inv.drag_cell == null){ //brak przeciągania
			
			if(cell_value != "0"){

				if(cell_lock == 0 || cell_lock == 2){
				
					Vector2 clientMousePosition;
					// Converts the pointer from screen space into the local space of the gui_ref
					// rect through camera_gui, then back to world space. Update repeats this
					// conversion, so the positions can be compared.
					RectTransformUtility.ScreenPointToLocalPointInRectangle(cs_main.gui_ref.GetComponent<RectTransform>(), Input.mousePosition, camera_gui, out clientMousePosition);
					remember_pos = cs_main.gui_ref.transform.TransformPoint(clientMousePosition);
					
					// Lets pointer events pass through the dragged cell, so the cells underneath
					// still get enter and exit and can become target_cell.
					GetComponent<CanvasGroup> ().blocksRaycasts = false;
					
					drag_counter = 1;
					
					cs_gui_inv.drag_cell = this.gameObject;
					drag_active = true;
					
					// Moving both the parent and the cell to the end of their sibling lists draws
					// the dragged cell above the others.
					gameObject.transform.parent.GetComponent<RectTransform>().SetAsLastSibling();
					GetComponent<RectTransform>().SetAsLastSibling();
				}
			}
		}

	}
	//
	public void f_drag_end(){
		if(drag_active == true){
			//tutaj odrzucenie
			
			GetComponent<CanvasGroup> ().blocksRaycasts = true;

            // A release while the counter is still between 2 and 10 (FixedUpdate resets it after
            // 10) is handled as a click and opens the infobox, even though a drag had started.
            if(drag_counter > 1)
            {
                cs_main.gui_ref.GetComponent<cs_main>().f_infobox(this.gameObject);
            }
            drag_counter = 0;

            // Lock-2 cells never deliver a drop; they only snap back. If the target is this same
            // cell, the drag_active guard in f_drop_receive makes the call do nothing.
            if (cell_lock != 2 && cs_gui_inv.target_cell != null)
            {
                // The drop runs before drag_cell is cleared, because f_drop_receive reads the
                // source cell through cs_gui_inv.drag_cell.
                cs_gui_inv.target_cell.GetComponent<cs_inv_cell>().f_drop_receive();
            }

			drag_active = false;
			GetComponent<RectTransform>().anchoredPosition = start_pos;
			
			cs_gui_inv.drag_cell = null;
		}
	}

	//
	public void f_drop_receive(){
		// rec_item is the array behind slot cells on the current screen. It starts as the player's
		// equip and is replaced by the girl's equip on "inv_chara" or by a storage, cafe or sell
		// array on other screens. The recycle branch uses it to clear a slot source.
		string[] rec_item = cs_main.player.equip;

		if(cs_main.gui_state == "inv_chara"){
			rec_item = cs_main.girls[cs_main.player.gfref].equip;
		}

		if (cs_main.gui_state == "wardrobe"){
			rec_item = cs_main.storage.racks[0].items;
		}
		else if (cs_main.gui_state == "bed"){
			rec_item = cs_main.storage.racks[1].items;
		}
		else if (cs_main.gui_state == "table"){
			rec_item = cs_main.storage.racks[2].items;
		}
        else if (cs_main.gui_state == "cafecook"){
            rec_item = cs_cafe.cafecook_array;
        }

        else if (cs_main.gui_state == "emastand"){
			rec_item = cs_main.storage.ema;
		}
		else if (cs_main.gui_state == "house"){
			rec_item = cs_main.storage.house;
		}
        else if (cs_main.gui_state == "sell")
        {
            rec_item = cs_main.sell_array;
        }

        else if (cs_main.gui_state == "rack" || cs_main.gui_state == "cooking"){
			rec_item = cs_main.storage.racks[cs_main.rack_id].items;
		}

		if (drag_active == false && cs_gui_inv.drag_cell != null){
			string drop_id = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell> ().cell_value;
			
			// An empty value "0" has no 3-character prefix, so its category stays "0".
			string drop_cat = "0";
			if(drop_id.Length > 3){
				drop_cat = drop_id.Substring(0,3);
			}

			bool block = false;

			// Dragging from a slot cell onto a filled cell is blocked by default. The 912/902
			// exchange below can lift the block.
			if(cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0" && cell_value != "0"){
				block = true;
			}

			string this_cat = "0";
			if (cell_value.Length > 3){
				this_cat = cell_value.Substring(0,3);
			}

			// Exchanges the category prefixes and keeps the two id digits. For example, target
			// "90205" with dropped "91207" becomes target "91205" and dropped "90207". drop_cat
			// stays "912" afterwards.
			if (drop_cat == "912" && this_cat == "902"){
				cell_value = "912" + cell_value.Substring(3, 2);
				drop_id = "902" + drop_id.Substring(3, 2);
				block = false;
				cs_main.player.pillow = drop_id;
			}

			//pillow special
			if (drop_cat == "902" && cs_main.gui_state == "inv_player" && cell_slot[0] == "900" && cs_main.player.mode == 2){
                if(cs_main.player.gfref == 0)
                {
                    cs_main.player.gfref = 8;
                }
				cs_main.player.pillow = drop_id;
				cs_main.f_pillow_multiple();
			}
			if(drop_cat == "902" && cs_main.gui_state == "inv_player" && cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] == "900" && cs_main.player.mode == 2 && cs_main.player.gfref == 8){
				cs_main.player.gfref = 0;
			}

			//disallow examples
			if (System.Array.IndexOf(cs_main.inv_disallow, cell_value) > -1 || System.Array.IndexOf(cs_main.inv_disallow, drop_id) > -1) {
					cs_message.f_gui_message("cantdo");
					block = true;
			}

			if(cs_main.gui_state == "house"){

                //block on the next lvl
                if (drop_cat == "944" && cell_slot[0] != "0"){
                    int next_cell = cell_ref +1;
                    if(next_cell < cs_main.storage.house.Length && cs_main.storage.house[next_cell] != "0"){
                        block = true;
                    }
                }

                //block on cupboard with any item
                bool block_with_item = true;

                if (cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0"){
					int drag_ref = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;
					for(int i = 0; i<cs_main.storage.racks[drag_ref].items.Length; i++){
						if (cs_main.storage.racks[drag_ref].items[i] != "0" && drag_ref > 1){
							block_with_item = false;
						}
					}
				}

				if(block_with_item == true && cell_value != "0" && cell_slot[0] != "0"){
					for(int i = 0; i<cs_main.storage.racks[cell_ref].items.Length; i++){
						if (cs_main.storage.racks[cell_ref].items[i] != "0" && cell_ref > 1){
							block_with_item = false;
						}
					}
				}

				if(block_with_item == false){
					block = true;
					cs_message.f_gui_message("notempty");
				}
			}

			// On the recycle slot, categories in recycle_disallow only show a message. Nothing is
			// removed and no sound plays.
			if(cell_slot[0] == "999" && System.Array.IndexOf(cs_main.recycle_disallow, drop_cat) > -1){
				cs_message.f_gui_message("cantdo");
			}
			else if (cell_slot[0] == "999"){

                //delete photo file
                if (drop_cat == "909")
                {
                    // For category 909 the photo name is the third "/" part. For example
                    // "12345/0/12" removes "12" from player.photo and deletes "sc3d_scr012.png"
                    // under persistentDataPath if that file exists.
                    string photo_name = "0";

                    if (drop_id.Length > 5)
                    {
                        string[] spl_id = drop_id.Split("/"[0]);
                        if (spl_id.Length > 2)
                        {
                            photo_name = spl_id[2].ToString();
                        }
                    }

                    cs_main.player.photo.Remove(photo_name);
                    string filePath = System.IO.Path.Combine(Application.persistentDataPath, "sc3d_scr0" + photo_name + ".png");
                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                    }
                }

				cs_sfx.f_gui_sfx("sfx_impact");
				cs_alerter.obj_ref.GetComponent<cs_alerter>().f_scale(drop_id, this.gameObject);
				cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_value = "0";
				
				int del_ref = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;
				
				// Recycling clears storage.inventory for a bag cell, and the screen's array for a slot.
				if (cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0"){
					rec_item[del_ref] = "0";
				}
				else{
					cs_main.storage.inventory[del_ref] = "0";
				}
				// The recycled value is not written anywhere; the source cell is simply emptied.
				cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().f_set_sprite("0");
			}
			else if (cell_slot[0] != "0" && block == false){

				bool refuse = false;

				// On inventory screens, category 100 is refused while the first equip entry is
				// category 120. A filled target is refused when the source is also a slot, so
				// slots never swap with each other here.
				if(cs_main.gui_state == "inv_player" || cs_main.gui_state == "inv_chara"){
					//choker dress special
					if(drop_cat == "100" && rec_item[0].ToString().Substring(0,3) == "120"){
						refuse = true;
					}
					//ring change
					if(	cell_value != "0" && 
						cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0"){
						refuse = true;
					}
				}

				//drop to equip the same item
				if(cell_value != "0" && drop_id.Substring(0,5) == cell_value.Substring(0,5)){
					refuse = true;
				}

				// The slot accepts the item only when cell_slot lists its category or its full id.
				// The empty body stands for "allowed".
				if(System.Array.IndexOf(cell_slot, drop_cat) > -1 || 
				   System.Array.IndexOf(cell_slot, drop_id) > -1){
				}
				else{
					refuse = true;
				}

				//panties special
				if(refuse && drop_cat == "912" && this_cat == "902"){
					refuse = false;
				}

				//gacha open only on player category
				if(drop_cat == "920" && cs_main.gui_state == "inv_player" && cell_slot[0] == "900"){

                    if(drop_id == "92000" && cs_main.gui_ref.GetComponent<cs_main>().f_check_luck("category") == 904)
                    {
                        cs_message.f_gui_message("lucklimit");
                    }
                    else
                    {

                        string gacha = cs_main.gui_ref.GetComponent<cs_main>().f_gacha_open(drop_id);

                        if (gacha != null)
                        {

                            // "92000" moves the current equip[11] into the source bag cell, stores
                            // the result in equip[11], and redraws every tagged cell whose slot is
                            // "903". Other gacha ids replace the source bag entry with the result.
                            if (drop_id == "92000")
                            {
                                int drag_ref = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;
                                cs_main.storage.inventory[drag_ref] = cs_main.player.equip[11];
                                cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.player.equip[11];
                                cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.player.equip[11]);

                                cs_main.gui_ref.GetComponent<cs_main>().f_slot_change("903", "0");
                                cs_main.player.equip[11] = gacha;

                                GameObject[] inv_cells = GameObject.FindGameObjectsWithTag("tag_inv_cell");
                                foreach (GameObject inv_cell in inv_cells)
                                {
                                    if (inv_cell.GetComponent<cs_inv_cell>().cell_slot[0] == "903")
                                    {
                                        inv_cell.GetComponent<cs_inv_cell>().cell_value = cs_main.player.equip[11].ToString();
                                        inv_cell.GetComponent<cs_inv_cell>().f_set_sprite(gacha);
                                    }
                                }

                                cs_alerter.obj_ref.GetComponent<cs_alerter>().f_disappear(gacha, this.gameObject);
                            }
                            else
                            {
                                //lotterry use standard procedure
                                cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_value = gacha;
                                cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().f_set_sprite(gacha);

                                int cell_clear_ref = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;

                                cs_main.storage.inventory[cell_clear_ref] = gacha;

                                cs_alerter.obj_ref.GetComponent<cs_alerter>().f_disappear(gacha, this.gameObject);
                            }
                        }
                    }
                }

				//drop to back on air
				if(cell_slot[0] == "996"){
					refuse = false;
				}

				//drop to shelves only clothes
				if(cell_slot[0] == "995" && System.Array.IndexOf(cs_main.house_allow, drop_cat) == -1 && 
									System.Array.IndexOf(cs_main.shelf_disallow, drop_cat) == -1){
					refuse = false;
				}

				if(cell_lock == 1 || cell_lock > 2){
					refuse = true;
				}
				
				//ochrona przed drag&drop
				if(cs_main.gui_state == "inv_player" || cs_main.gui_state == "inv_chara"){
					if (System.Array.IndexOf(cs_main.stack_allow, drop_cat) > -1) {
						
						int del_am = 1;
						if(drop_id.Length > 5){
							
							string[] spl_id = drop_id.Split("/"[0]);
							
							if(spl_id.Length > 2){
								del_am = int.Parse("0" + spl_id[2]);
							}
							if(del_am < 1){
								del_am = 1;
							}
						}
						
						if(cell_value != "0" && del_am > 1){
							refuse = true;
						}
					}
				}

				if (refuse == false) {
					//store additional information about item on the next slot
					string drag_cell_clear = cell_value;
					
					//zdejmij 1
					string dr_id = drop_id.Substring(0,5);

					// Splitting a stack on inventory screens: one unit goes into the slot and the
					// rest stays in the source. For example "12345/0/3" puts "12345" in the slot
					// and leaves "12345/0/2". A single unit moves whole and the swap stays as it
					// is.
					if(cs_main.gui_state == "inv_player" || cs_main.gui_state == "inv_chara"){
						//stack_allow
						if (System.Array.IndexOf(cs_main.stack_allow, drop_cat) > -1) {
							
							string dr_id_rtf = drop_id;
							
							int del_am = 1;
							if(dr_id_rtf.Length > 5){
								
								string[] spl_id = dr_id_rtf.Split("/"[0]);
								
								if(spl_id.Length > 2){
									del_am = int.Parse("0" + spl_id[2]);
								}
								if(del_am < 1){
									del_am = 1;
								}
								
								dr_id_rtf = dr_id_rtf.Substring(0,5);
							}
							
							if(del_am > 1){
								del_am--;
								drag_cell_clear = dr_id + "/0/" + del_am.ToString();
								
								drop_id = dr_id;
								
								if(drop_id.Length > 3){
									drop_cat = drop_id.Substring(0,3);
								}
								else{
									drop_cat = "0";
								}
							}
						}
					}
					
					cell_value = drop_id;

					// Writes the new value to whichever array backs this screen. The block for the
					// source below follows the same state chain.
					if (cs_main.gui_state == "wardrobe"){
						cs_main.storage.racks[0].items[cell_ref] = cell_value;
					}
					else if (cs_main.gui_state == "bed"){
						cs_main.storage.racks[1].items[cell_ref] = cell_value;
					}
					else if (cs_main.gui_state == "table"){
						cs_main.storage.racks[2].items[cell_ref] = cell_value;
					}
					else if (cs_main.gui_state == "emastand"){
						cs_main.storage.ema[cell_ref] = cell_value;
					}
                    else if (cs_main.gui_state == "cafecook")
                    {
                        cs_cafe.cafecook_array[cell_ref] = cell_value;
                    }
					else if (cs_main.gui_state == "fridge" || cs_main.gui_state == "cooking" || cs_main.gui_state.Contains("rack")){
						cs_main.storage.racks[cs_main.rack_id].items[cell_ref] = cell_value;
					}
					else if (cs_main.gui_state == "house"){
						cs_main.storage.house[cell_ref] = cell_value;
					}
                    else if (cs_main.gui_state == "sell")
                    {
                        cs_main.sell_array[cell_ref] = cell_value;
                    }
                    else if (cs_main.gui_state == "inv_chara")
                    {
                        cs_main.girls[cs_main.player.gfref].equip[cell_ref] = cell_value;
                    }
                    else{
						cs_main.player.equip[cell_ref] = cell_value;
					}
					
					f_set_sprite(cell_value);
					
					string ext_cell_slot = cell_slot[0].ToString();
					if(cs_main.gui_state == "inv_player" || cs_main.gui_state == "inv_chara"){
						cs_main.gui_ref.GetComponent<cs_main>().f_slot_change(ext_cell_slot, cell_value);
					}
					
					cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_value = drag_cell_clear;
					int cell_clear_ref = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;

					// A slot source is written to the screen's array and reported to f_slot_change
					// with "0" on inventory screens. A bag source is written to storage.inventory.
					if (cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0"){
						if (cs_main.gui_state == "wardrobe"){
							cs_main.storage.racks[0].items[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "bed"){
							cs_main.storage.racks[1].items[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "table"){
							cs_main.storage.racks[2].items[cell_clear_ref] = drag_cell_clear;
						}

                        else if (cs_main.gui_state == "cafecook")
                        {
                            cs_cafe.cafecook_array[cell_clear_ref] = drag_cell_clear;
                        }
						else if (cs_main.gui_state == "fridge" || cs_main.gui_state == "cooking" || cs_main.gui_state.Contains("rack")){
							cs_main.storage.racks[cs_main.rack_id].items[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "emastand"){
							cs_main.storage.ema[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "house"){
							cs_main.storage.house[cell_clear_ref] = drag_cell_clear;
						}
                        else if (cs_main.gui_state == "sell")
                        {
                            cs_main.sell_array[cell_clear_ref] = drag_cell_clear;
                        }
                        else if (cs_main.gui_state == "inv_chara")
                        {
                            cs_main.girls[cs_main.player.gfref].equip[cell_clear_ref] = drag_cell_clear;
                        }
                        else{
							cs_main.player.equip[cell_clear_ref] = drag_cell_clear;
						}
						
						string ext_cell_slot_clear = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0].ToString();
						if(cs_main.gui_state == "inv_player" || cs_main.gui_state == "inv_chara"){
							cs_main.gui_ref.GetComponent<cs_main>().f_slot_change(ext_cell_slot_clear, "0");
						}
					}
					else{
						cs_main.storage.inventory[cell_clear_ref] = drag_cell_clear;
					}
					
					cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().f_set_sprite(drag_cell_clear);


					//open book
					if(cs_main.gui_state == "inv_player" && cell_slot[0] == "900"){
						if(drop_id.Substring(0,5) == "90008"){
							cs_main.gui_ref.GetComponent<cs_main>().f_book_open("book_recipes");
						}
						else if(drop_cat == "905" || drop_cat == "909"){
							cs_main.gui_ref.GetComponent<cs_main>().f_book_open("book_ema");
						}
					}
				}
			} //drop receive
			else if (!block){
				string drag_cell_clear = "0";
				if (cell_value != "0"){
					drag_cell_clear = cell_value.Substring(0,5);
				}

				string drop_id_substr = drop_id.Substring(0,5);
				
				if(drop_id_substr == drag_cell_clear && System.Array.IndexOf(cs_main.stack_allow, drop_cat) > -1){
					
					int drag_am = 1;
					if(cell_value.Length > 5){
						
						string[] spl_id = cell_value.Split("/"[0]);
						
						if(spl_id.Length > 2){
							drag_am = int.Parse("0" + spl_id[2]);
						}
						if(drag_am < 1){
							drag_am = 1;
						}
					}
					
					int drop_am = 1;
					if(drop_id.Length > 5){
						
						string[] spl_id = drop_id.Split("/"[0]);
						
						if(spl_id.Length > 2){
							drop_am = int.Parse("0" + spl_id[2]);
						}
						if(drop_am < 1){
							drop_am = 1;
						}
					}
					
					// Each amount is at least 1 and the sum is clamped to 99. For example 60 + 50
					// gives "id/0/99" in the target, and the source is cleared.
					int drag_fin = Mathf.Clamp(drag_am + drop_am, 0, 99);
					
					cell_value = drag_cell_clear + "/0/" + drag_fin.ToString();
					cs_main.storage.inventory[cell_ref] = cell_value;
					f_set_sprite(cell_value);
					
					int cell_clear_ref = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;
					cs_main.storage.inventory[cell_clear_ref] = "0";
					
					cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_value = "0";
					cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().f_set_sprite("0");
				}
				else{
					// Swap: the target's bag entry takes the dropped value, and the source, slot
					// or bag, takes the target's old value.
					drag_cell_clear = cell_value;
					
					cell_value = drop_id;
					
					cs_main.storage.inventory[cell_ref] = cell_value;
					f_set_sprite(cell_value);
					
					int cell_clear_ref = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;
					
					if (cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0"){
						if (cs_main.gui_state == "wardrobe"){
							cs_main.storage.racks[0].items[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "bed"){
							cs_main.storage.racks[1].items[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "table"){
							cs_main.storage.racks[2].items[cell_clear_ref] = drag_cell_clear;
						}
                        else if (cs_main.gui_state == "cafecook")
                        {
                            cs_cafe.cafecook_array[cell_clear_ref] = drag_cell_clear;
                        }
						else if (cs_main.gui_state == "fridge" || cs_main.gui_state == "cooking" || cs_main.gui_state.Contains("rack")){
							cs_main.storage.racks[cs_main.rack_id].items[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "emastand"){
							cs_main.storage.ema[cell_clear_ref] = drag_cell_clear;
						}
						else if (cs_main.gui_state == "house"){
							cs_main.storage.house[cell_clear_ref] = drag_cell_clear;
						}
                        else if (cs_main.gui_state == "sell")
                        {
                            cs_main.sell_array[cell_clear_ref] = drag_cell_clear;
                        }
                        else if (cs_main.gui_state == "inv_chara")
                        {
                            cs_main.girls[cs_main.player.gfref].equip[cell_clear_ref] = drag_cell_clear;
                        }
                        else{
							cs_main.player.equip[cell_clear_ref] = drag_cell_clear;
						}
						
						string ext_cell_slot_clear = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0].ToString();
						if(cs_main.gui_state == "inv_player" || cs_main.gui_state == "inv_chara"){
							cs_main.gui_ref.GetComponent<cs_main>().f_slot_change(ext_cell_slot_clear, "0");
						}
					}
					else{
						cs_main.storage.inventory[cell_clear_ref] = drag_cell_clear;
					}
					
					cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_value = drag_cell_clear;
					cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().f_set_sprite(drag_cell_clear);
				}

			}

			//auto set on shelf

			if (cs_main.gui_state == "cooking" || cs_main.gui_state == "cafecook" || cs_main.gui_state == "table"){
				if(cell_slot[0] != "0" || cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0"){
					cs_main.gui_ref.GetComponent<cs_main>().f_spawn_rack(0);
				}
			}

			if (cs_main.gui_state == "house"){
				cs_main.gui_ref.GetComponent<cs_main>().f_house_lock();
			}

			// Rebuilds the rack each involved slot cell refers to, using its cell_ref as the rack
			// index.
			if (cs_main.gui_state.Contains("rack") || cs_main.gui_state == "emastand" || cs_main.gui_state == "fridge" || cs_main.gui_state == "bed" || cs_main.gui_state == "house"){
				int rack_id = 0;
				
				if (cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_slot[0] != "0"){
					rack_id = cs_gui_inv.drag_cell.GetComponent<cs_inv_cell>().cell_ref;
					cs_main.gui_ref.GetComponent<cs_main>().f_spawn_rack(rack_id);
				}
				
				if (cell_slot[0] != "0"){
					rack_id = cell_ref;
					cs_main.gui_ref.GetComponent<cs_main>().f_spawn_rack(rack_id);
				}

			}


            // Recomputes the sell price from the first sell entry after every drop.
            if (cs_main.gui_state == "sell")
            {
                cs_main.gui_ref.GetComponent<cs_main>().f_sell_price(cs_main.sell_array[0].ToString());
            }

            // Cleared here as well as in f_drag_end, so nothing later in this call sees the drag.
            cs_gui_inv.drag_cell = null;
			
			//recycle silence
			if (cell_slot[0] != "999"){
				cs_sfx.f_gui_sfx("sfx_click");
			}
		}
	}
	//

	// Use this for initialization
	void Start () {
		// Caches the start position used for snapping back and the GUI camera found by name, then
		// draws the initial value.
		gui_main = cs_main.gui_ref;
		start_pos = GetComponent<RectTransform>().anchoredPosition;
		camera_gui = GameObject.Find("camera_gui").GetComponent<Camera>();

		//set sprite on begin
		f_set_sprite(cell_value);
	}

	// Update is called once per frame
	void Update () {
		// A press that armed drag_counter without dragging counts as a click once both buttons are
		// up, and the infobox opens. Both branches make the same call.
		if(drag_active == false && Input.GetKey("mouse 0") == false && Input.GetKey("mouse 1") == false && drag_counter > 0){
			drag_counter = 0;
			// domyslne klikniecie

            if (cell_lock > 2)
            {
                cs_main.gui_ref.GetComponent<cs_main>().f_infobox(this.gameObject);
            }
            else
            {
                cs_main.gui_ref.GetComponent<cs_main>().f_infobox(this.gameObject);
            }
		}

		if(drag_active == true){
			// The cell follows the pointer while either button is held. Releasing both buttons
			// ends the drag.
			if(Input.GetKey("mouse 0") || Input.GetKey("mouse 1")){
				Vector2 clientMousePosition;
				RectTransformUtility.ScreenPointToLocalPointInRectangle(cs_main.gui_ref.GetComponent<RectTransform>(), Input.mousePosition, camera_gui, out clientMousePosition);
				transform.position = cs_main.gui_ref.transform.TransformPoint(clientMousePosition);
				
				//"locked" item drag
				if(cell_lock == 2){
					float move_dist = Vector3.Distance(transform.position, remember_pos);

					if(move_dist > 10){
						Vector2 move_shake = UnityEngine.Random.insideUnitCircle * Time.deltaTime * 2 * (move_dist - 10);
						transform.position += new Vector3(move_shake.x, move_shake.y, 0);
					}
					if(move_dist > 100){
						//cannot drag so far
						f_drag_end();
					}
				}
			}
			else{
				f_drag_end();
			}
		}
	}

	//pause option security
	void FixedUpdate(){
		// The counter moves once per physics step, so a press held for more than about ten fixed
		// steps no longer counts as a click.
		if(drag_counter > 0){
			drag_counter++;
		}
		if(drag_counter > 10){
			drag_counter = 0;
		}
	}
}
