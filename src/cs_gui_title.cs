/*
 * Drives the title screen's panels and the new-game flow. Each button handler hides or shows a
 * fixed set of panel GameObjects, fills their texts through cs_message.f_gui_string and points the
 * main camera's cs_camera at one of two scene bases. A new game goes through f_title_pre (mode
 * pick, changed by f_mode), then f_title_create (player look), f_title_chara (player name, then
 * the companion's look) and f_title_final, which writes the collected values into cs_main and sets
 * cs_loader's scene fields; mode 2 skips the companion step. f_initialize lazily finds the scene
 * objects, and several handlers call it first, while others such as f_title_pre and f_title_final
 * use the fields as already set. Update handles held camera-rotate buttons, Return focusing the
 * name field and the sliding mode highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class cs_gui_title : MonoBehaviour {

	public GameObject gui_main;
	public GameObject gui_credits;
	public GameObject gui_lang_menu;
	public GameObject gui_sett_menu;
	public GameObject gui_sett_btn;
	public GameObject gui_main_menu;
	public GameObject gui_achievements;
	public GameObject gui_close;
	public GameObject gui_create;
	public GameObject gui_create_chara;
	public GameObject gui_create_menu;
	public GameObject gui_pre;
	public GameObject obj_player;
	public GameObject npc_girl;
	public GameObject obj_base;
	public GameObject obj_base1;
	public GameObject gui_select;

	/// <summary>
	/// Horizontal anchored position that the gui_select highlight slides toward while gui_pre is
	/// shown: -450 for mode 2, 450 for the other modes.
	/// </summary>
	private float select_x_target = -450f;
	/// <summary>
	/// Holds "right", "left" or "none". f_camera_rotate sets it when a rotate button is pressed,
	/// and Update clears it once mouse button 0 is released, so holding the button keeps rotating.
	/// </summary>
	private string btn_hold = "none";

	/// <summary>
	/// When either base reference is missing, finds obj_base and obj_base1 by name and their
	/// obj_player and npc_girl children, then hides npc_girl and npc_pillow. With both bases
	/// already assigned it does nothing, so the hiding happens only on that lookup. If a base is
	/// not in the scene, GameObject.Find returns null and the child lookup throws.
	/// </summary>
	private void f_initialize(){
		if(obj_base == null || obj_base1 == null){
			obj_base = GameObject.Find("obj_base");
			obj_base1 = GameObject.Find("obj_base1");
			obj_player = obj_base.transform.Find("obj_player").gameObject;
			npc_girl = obj_base1.transform.Find("npc_girl").gameObject;

			npc_girl.SetActive(false);
			GameObject pillow = obj_base1.transform.Find("npc_pillow").gameObject;
			pillow.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the achievements panel in place of the main menu and sets gui_state to "achievements".
	/// Seven cells are filled, for achievement indices 1 to 6 and 8. Each cell's cs_inv_cell gets
	/// the stored string both as cell_value and through f_set_sprite.
	/// </summary>
	public void f_achievements(){

		gui_sett_btn.SetActive(false);
		gui_main_menu.SetActive(false);
		gui_achievements.SetActive(true);
		gui_close.SetActive(true);
		cs_main.gui_state = "achievements";

		Transform gui_value = gui_achievements.transform.Find("gui_header/gui_text");
		gui_value.GetComponent<Text>().text = cs_message.f_gui_string("achievements");

		Transform ach1 = gui_achievements.transform.Find("gui_cell_big1/pf_inv_cell");
		Transform ach2 = gui_achievements.transform.Find("gui_cell_big2/pf_inv_cell");
		Transform ach3 = gui_achievements.transform.Find("gui_cell_big3/pf_inv_cell");
		Transform ach4 = gui_achievements.transform.Find("gui_cell_big4/pf_inv_cell");
		Transform ach5 = gui_achievements.transform.Find("gui_cell_big5/pf_inv_cell");
		Transform ach6 = gui_achievements.transform.Find("gui_cell_big6/pf_inv_cell");
		Transform ach8 = gui_achievements.transform.Find("gui_cell_big8/pf_inv_cell");

		ach1.GetComponent<cs_inv_cell>().cell_value = cs_main.sett.achievements[1];
		ach2.GetComponent<cs_inv_cell>().cell_value = cs_main.sett.achievements[2];
		ach3.GetComponent<cs_inv_cell>().cell_value = cs_main.sett.achievements[3];
		ach4.GetComponent<cs_inv_cell>().cell_value = cs_main.sett.achievements[4];
		ach5.GetComponent<cs_inv_cell>().cell_value = cs_main.sett.achievements[5];
		ach6.GetComponent<cs_inv_cell>().cell_value = cs_main.sett.achievements[6];
		ach8.GetComponent<cs_inv_cell>().cell_value = cs_main.sett.achievements[8];

		ach1.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.sett.achievements[1]);
		ach2.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.sett.achievements[2]);
		ach3.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.sett.achievements[3]);
		ach4.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.sett.achievements[4]);
		ach5.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.sett.achievements[5]);
		ach6.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.sett.achievements[6]);
		ach8.GetComponent<cs_inv_cell>().f_set_sprite(cs_main.sett.achievements[8]);

		Transform ach1t = gui_achievements.transform.Find("gui_cell_big1/gui_legend/gui_text");
		Transform ach2t = gui_achievements.transform.Find("gui_cell_big2/gui_legend/gui_text");
		Transform ach3t = gui_achievements.transform.Find("gui_cell_big3/gui_legend/gui_text");
		Transform ach4t = gui_achievements.transform.Find("gui_cell_big4/gui_legend/gui_text");
		Transform ach5t = gui_achievements.transform.Find("gui_cell_big5/gui_legend/gui_text");
		Transform ach6t = gui_achievements.transform.Find("gui_cell_big6/gui_legend/gui_text");
		Transform ach8t = gui_achievements.transform.Find("gui_cell_big8/gui_legend/gui_text");

		// Each legend uses the "getending" string with the matching cs_main.girls name. Cell 8
		// instead uses the localized "dakimakura" string in lower case.
		ach1t.GetComponent<Text>().text = cs_message.f_gui_string("getending", cs_main.girls[1].name);
		ach2t.GetComponent<Text>().text = cs_message.f_gui_string("getending", cs_main.girls[2].name);
		ach3t.GetComponent<Text>().text = cs_message.f_gui_string("getending", cs_main.girls[3].name);
		ach4t.GetComponent<Text>().text = cs_message.f_gui_string("getending", cs_main.girls[4].name);
		ach5t.GetComponent<Text>().text = cs_message.f_gui_string("getending", cs_main.girls[5].name);
		ach6t.GetComponent<Text>().text = cs_message.f_gui_string("getending", cs_main.girls[6].name);
		ach8t.GetComponent<Text>().text = cs_message.f_gui_string("getending", cs_message.f_gui_string("dakimakura").ToLower());
	}

	public void f_achievements_hide(){
		gui_achievements.SetActive(false);
	}

	/// <summary>
	/// Close button of the achievements panel. While cs_main.action_details holds a details object,
	/// only that layer closes: the object is destroyed, gui_details is hidden, the camera blur is
	/// turned off and the achievements panel stays up. Otherwise it goes back to the main menu.
	/// </summary>
	public void f_achievements_close(){
		if(cs_main.action_details != null){
			gui_achievements.SetActive(true);
			cs_main.gui_ref.GetComponent<cs_main>().gui_details.SetActive(false);
			Destroy(cs_main.action_details);
			cs_main.action_details = null;
			Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
		}else{
			
			cs_main.gui_state = "disable";
			f_title_menu();
		}

	}

	/// <summary>
	/// Copies the text of the Text component on cname_input into that object's InputField for the
	/// player name field. f_inputchara_update does the same for the companion name field.
	/// </summary>
	public void f_input_update(){
		Transform namef = transform.Find("gui_create/gui_cname/cname_input");
		namef.GetComponent<InputField>().text = namef.GetComponent<Text>().text;
	}

	public void f_inputchara_update(){
		Transform namef = transform.Find("gui_create_chara/gui_cname_chara/cname_input");
		namef.GetComponent<InputField>().text = namef.GetComponent<Text>().text;
	}

	/// <summary>
	/// Shows the mode-select panel and hides the creation, settings and main menu panels and the
	/// player. gfref and the highlight target come from the current player.mode by the same mapping
	/// f_mode uses, so the panel opens with the stored mode already selected.
	/// </summary>
	public void f_title_pre(){
		gui_create.SetActive(false);
		gui_create_chara.SetActive(false);
		gui_create_menu.SetActive(false);
		gui_sett_menu.SetActive(false);
		gui_lang_menu.SetActive(false);
		gui_sett_btn.SetActive(false);
		gui_main_menu.SetActive(false);
		gui_pre.SetActive(true);

		Transform mode0 = gui_pre.transform.Find("gui_mode0/gui_text");
		Transform mode2 = gui_pre.transform.Find("gui_mode2/gui_text");
		mode0.GetComponent<Text>().text = cs_message.f_gui_string("mode0").ToUpper();
		mode2.GetComponent<Text>().text = cs_message.f_gui_string("mode2").ToUpper();

		Transform gui_desc = gui_pre.transform.Find("gui_desc");
		Transform gui_title = gui_pre.transform.Find("gui_header/gui_text");
		gui_title.GetComponent<Text>().text = cs_message.f_gui_string("newgame").ToUpper();

		obj_player.GetComponent<Rigidbody>().ResetInertiaTensor();
		obj_player.SetActive(false);
		// Mode 2 sets gfref 0, mode 1 sets 8 and any other mode sets 9. For example, mode 0 gives
		// gfref 9, the "gamedesc0" text and the highlight at x 450.
		if(cs_main.player.mode == 2){
			cs_main.player.gfref = 0;
			gui_desc.GetComponent<Text>().text = cs_message.f_gui_string("gamedesc2");
			select_x_target = -450f;
		}else{
			if(cs_main.player.mode == 1){
				cs_main.player.gfref = 8;
			}else{
				cs_main.player.gfref = 9;
			}
			gui_desc.GetComponent<Text>().text = cs_message.f_gui_string("gamedesc0");
			select_x_target = 450f;
		}

	}

	/// <summary>
	/// Hides every title panel, including credits and achievements, and the player. Only the
	/// camera, locked on obj_base with tilt-shift on, is left.
	/// </summary>
	public void f_title_disclai1mer(){
		f_initialize();

		gui_pre.SetActive(false);
		gui_create.SetActive(false);
		gui_credits.SetActive(false);
		gui_create_chara.SetActive(false);
		gui_create_menu.SetActive(false);
		gui_sett_menu.SetActive(false);
		gui_lang_menu.SetActive(false);
		gui_sett_btn.SetActive(false);
		gui_main_menu.SetActive(false);
		gui_achievements.SetActive(false);
		gui_close.SetActive(false);

		obj_player.GetComponent<Rigidbody>().ResetInertiaTensor();
		obj_player.SetActive(false);

		Camera.main.GetComponent<cs_camera>().camera_x_current = obj_base.transform.eulerAngles.y;
		Camera.main.GetComponent<cs_camera>().f_camera_lock(6, obj_base);
		Camera.main.GetComponent<UnityStandardAssets.ImageEffects.TiltShift>().enabled = true;
	}

	public void f_title_hide(){
		gui_main_menu.SetActive(false);
		gui_sett_btn.SetActive(false);
	}
	/// <summary>
	/// Rebuilds the main menu. It first resets the new-game data through cs_main.f_newgame_reset
	/// and cs_gui_create.f_array_reset, so any unfinished character creation is discarded on return
	/// here. It then shows only the settings button and the main menu, relabels every button in the
	/// current language and parks the camera on obj_base as f_title_disclai1mer does.
	/// </summary>
	public void f_title_menu(){
		cs_main.gui_state = "disable";
		gui_main.GetComponent<cs_main>().f_newgame_reset();
		GetComponent<cs_gui_create>().f_array_reset();
		f_initialize();

		GameObject prem_btn = transform.Find("gui_main_menu/title_premium").gameObject;

		// The premium button is shown only on mobile. Its label depends on whether
		// cs_main.prem.data contains the "99701" entry, and both labels are fixed English rather
		// than localized.
		if(cs_main.mobile){
			prem_btn.SetActive(true);
			Transform prem_text = prem_btn.transform.Find("gui_text");
			if(System.Array.IndexOf(cs_main.prem.data, "99701") == -1){
				prem_text.GetComponent<Text>().text = "UNLOCK FULL GAME";
			}else{
				prem_text.GetComponent<Text>().text = "PREMIUM ITEMS";
			}
		}else{
			prem_btn.SetActive(false);
		}

		gui_pre.SetActive(false);
		gui_credits.SetActive(false);
		gui_sett_btn.SetActive(true);
		gui_sett_menu.SetActive(false);
		gui_lang_menu.SetActive(false);
		gui_main_menu.SetActive(true);
		gui_create.SetActive(false);
		gui_create_chara.SetActive(false);
		gui_create_menu.SetActive(false);
		gui_achievements.SetActive(false);
		gui_close.SetActive(false);

		Transform sett_text = gui_sett_btn.transform.Find("gui_text");
		sett_text.GetComponent<Text>().text = cs_message.f_gui_string("settings");

		Transform gui_version = gui_main_menu.transform.Find("gui_title_version/gui_text");
		gui_version.GetComponent<Text>().text = cs_main.version;

		Transform btn_new = gui_main_menu.transform.Find("btn_new_game/gui_text");
		btn_new.GetComponent<Text>().text = cs_message.f_gui_string("newgame");
		Transform btn_load = gui_main_menu.transform.Find("btn_load_game/gui_text");
		btn_load.GetComponent<Text>().text = cs_message.f_gui_string("loadgame");
		Transform btn_ach = gui_main_menu.transform.Find("btn_achievements/gui_text");
		btn_ach.GetComponent<Text>().text = cs_message.f_gui_string("achievements");
		Transform btn_credits = gui_main_menu.transform.Find("btn_credits/gui_text");
		btn_credits.GetComponent<Text>().text = cs_message.f_gui_string("credits");
		Transform btn_quit = gui_main_menu.transform.Find("btn_quit/gui_text");
		btn_quit.GetComponent<Text>().text = cs_message.f_gui_string("quit");

		obj_player.GetComponent<Rigidbody>().ResetInertiaTensor();
		obj_player.SetActive(false);

		Camera.main.GetComponent<cs_camera>().camera_x_current = obj_base.transform.eulerAngles.y;
		Camera.main.GetComponent<cs_camera>().f_camera_lock(6, obj_base);
		Camera.main.GetComponent<UnityStandardAssets.ImageEffects.TiltShift>().enabled = true;
	}

	/// <summary>
	/// Starts the player-appearance step. The camera is relocked on obj_base only if it targets
	/// something else, then told to move to height 0.8 and to the base's yaw. The player is
	/// activated, its seated state cleared and its body and clothes rebuilt. Its Rigidbody is made
	/// kinematic with no interpolation, so physics does not move it from where it is placed.
	/// </summary>
	public void f_title_create(){
		cs_main.gui_state = "disable";
		gameObject.SetActive(true);
		Camera.main.GetComponent<UnityStandardAssets.ImageEffects.TiltShift>().enabled = false;
		f_initialize();

		if(Camera.main.GetComponent<cs_camera>().camera_target != obj_base){
			Camera.main.GetComponent<cs_camera>().f_camera_lock(6, obj_base);
		}
		Camera.main.GetComponent<cs_camera>().target_height = 0.8f;
		
		Camera.main.GetComponent<cs_camera>().camera_x_target = obj_base.transform.eulerAngles.y;

		cs_sfx.f_gui_sfx("sfx_click");
		gui_sett_menu.SetActive(false);
		gui_lang_menu.SetActive(false);
		gui_sett_btn.SetActive(false);
		gui_main_menu.SetActive(false);
		gui_pre.SetActive(false);
		obj_player.SetActive(true);
		cs_body.sit_state = 0;
		obj_player.GetComponent<cs_customize>().f_body_rebuild();
		obj_player.GetComponent<cs_clothes>().f_clothes_update();
		obj_player.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
		obj_player.GetComponent<Rigidbody>().isKinematic = true;
		obj_player.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
		
		// After f_fix_height, the player's y becomes the base's y plus shoes_offset from cs_body,
		// while x and z are kept. For example, a base at y 0 with shoes_offset 0.05 puts the
		// player at 0.05.
		obj_player.GetComponent<cs_body>().f_fix_height(true);
		
		var height = obj_base.transform.position.y + obj_player.GetComponent<cs_body>().shoes_offset;
		obj_player.transform.position = new Vector3(obj_player.transform.position.x, height, obj_player.transform.position.z);
		
		// cs_gui_create works on these same objects, so they are handed over on every entry, after
		// f_initialize may have just found them.
		GetComponent<cs_gui_create>().obj_base = obj_base;
		GetComponent<cs_gui_create>().obj_player = obj_player;
		GetComponent<cs_gui_create>().obj_base1 = obj_base1;
		GetComponent<cs_gui_create>().npc_girl = npc_girl;

		gui_create.SetActive(true);
		gui_create_menu.SetActive(true);
		// Only the create_girl submenu is shown in this step; create_pillow stays hidden.
		GameObject menugirl = gui_create_menu.transform.Find("create_girl").gameObject;
		GameObject menupillow = gui_create_menu.transform.Find("create_pillow").gameObject;
		menugirl.SetActive(true);
		menupillow.SetActive(false);
		GameObject namelegend = gui_create.transform.Find("gui_cname/cname_legend_img/cname_legend").gameObject;
		namelegend.GetComponent<Text>().text = cs_message.f_gui_string("myname");

		GetComponent<cs_gui_create>().f_array_restore(0);

		gui_create_chara.SetActive(false);
	}

	/// <summary>
	/// Confirms the player step. The name, read from the Text component on cname_input, must be at
	/// least 3 characters long; otherwise the "cnameerror" message is shown and nothing changes. On
	/// success the name and obj_player's cs_customize look are stored in cs_main.player. Mode 2
	/// then ends creation through f_title_final. The other modes move the camera to obj_base1, open
	/// the companion panel and pass the mode to cs_gui_create.f_active_chara.
	/// </summary>
	public void f_title_chara(){
		cs_main.gui_state = "disable";
		gameObject.SetActive(true);
		cs_sfx.f_gui_sfx("sfx_click");

		Transform namef = transform.Find("gui_create/gui_cname/cname_input");
		string name = namef.GetComponent<Text>().text;

		if(name.Length < 3){
			cs_message.f_gui_req("cnameerror", 1);
		}else{
			cs_main.player.pname = name;
			cs_main.player.hair = obj_player.GetComponent<cs_customize>().hair;
			cs_main.player.hcolor = obj_player.GetComponent<cs_customize>().hcolor;
			cs_main.player.eyes = obj_player.GetComponent<cs_customize>().eyes_default;
			cs_main.player.ecolor = obj_player.GetComponent<cs_customize>().eye_color;
			cs_main.player.bscale = obj_player.GetComponent<cs_customize>().bscale;

			if(cs_main.player.mode == 2){
				f_title_final();
				return;
			}

			f_initialize();

			if(Camera.main.GetComponent<cs_camera>().camera_target != obj_base1){
				Camera.main.GetComponent<cs_camera>().f_camera_lock(6, obj_base1);
			}
			Camera.main.GetComponent<cs_camera>().target_height = 0.8f;
			
			Camera.main.GetComponent<cs_camera>().camera_x_target = obj_base1.transform.eulerAngles.y;

			gui_sett_menu.SetActive(false);
			gui_lang_menu.SetActive(false);
			gui_sett_btn.SetActive(false);
			gui_main_menu.SetActive(false);
			gui_pre.SetActive(false);
			
			GetComponent<cs_gui_create>().obj_base = obj_base;
			GetComponent<cs_gui_create>().obj_player = obj_player;
			GetComponent<cs_gui_create>().obj_base1 = obj_base1;
			GetComponent<cs_gui_create>().npc_girl = npc_girl;

			gui_create.SetActive(false);
			gui_create_chara.SetActive(true);
			gui_create_menu.SetActive(true);

			GetComponent<cs_gui_create>().f_active_chara(cs_main.player.mode);

			GameObject namelegend = gui_create_chara.transform.Find("gui_cname_chara/cname_legend_img/cname_legend").gameObject;
			namelegend.GetComponent<Text>().text = cs_message.f_gui_string("charaname");

		}
	}

	/// <summary>
	/// Finishes creation. In mode 2, cs_main.f_chara_build runs first and the name length check is
	/// skipped, so any name, even an empty one, is accepted. The companion's name and look are read
	/// from the gui_create_chara field and npc_girl into cs_main.girls[9]. In mode 1 the name is
	/// also copied to girls[8]. player.timecount starts at 8.
	/// </summary>
	public void f_title_final(){

		if(cs_main.player.mode == 2){
			cs_main.gui_ref.GetComponent<cs_main>().f_chara_build();
		}

		Transform namef = transform.Find("gui_create_chara/gui_cname_chara/cname_input");
		string name = namef.GetComponent<Text>().text;

		if(name.Length < 3 && cs_main.player.mode != 2){
			cs_message.f_gui_req("cnameerror", 1);
		}else{
			cs_main.girls[9].name = name;
			cs_main.girls[9].hair = npc_girl.GetComponent<cs_customize>().hair;
			cs_main.girls[9].hcolor = npc_girl.GetComponent<cs_customize>().hcolor;
			cs_main.girls[9].eyes = npc_girl.GetComponent<cs_customize>().eyes_default;
			cs_main.girls[9].ecolor = npc_girl.GetComponent<cs_customize>().eye_color;
			cs_main.girls[9].bscale = npc_girl.GetComponent<cs_customize>().bscale;
			if(cs_main.player.mode == 1){
				cs_main.girls[8].name = cs_main.girls[9].name;
			}
			cs_main.player.timecount = 8f;

			if(cs_main.player.mode == 2){
				// In mode 2, each achievement other than "0" is placed into storage inventory from
				// slot 4 onward. The while loop skips slots that are not "0" and stops advancing
				// at slot 20. A "0" achievement leaves slot unchanged, so the next one can use
				// that slot. Example: with slots 4 and 5 filled and achievements ["0","x"], i 0
				// moves slot to 6 and stores nothing, then i 1 stores "x" in slot 6.
				int slot = 4;
				for(int i = 0; i < cs_main.sett.achievements.Length; i++){
					while(cs_main.storage.inventory[slot] != "0" && slot < 20){
						slot++;
					}
					if(cs_main.sett.achievements[i] != "0"){
						cs_main.storage.inventory[slot] = cs_main.sett.achievements[i];
					}
				}
			}
			// Turns off tilt-shift and saves the portrait through cs_loader. It then sets
			// level_to_load to scene_intro for mode 2 or scene_apart otherwise, with load_kind
			// "level".
			Camera.main.GetComponent<UnityStandardAssets.ImageEffects.TiltShift>().enabled = false;
			cs_loader.f_save_portrait();
			cs_main.gui_state = "disable";
			if(cs_main.player.mode == 2){
				cs_loader.level_to_load = "scene_intro";
			}else{
				cs_loader.level_to_load = "scene_apart";
			}
			cs_loader.load_kind = "level";
		}
	}
	/// <summary>
	/// Continue button for a save slot. A missing save shows "nosave", and a failed
	/// cs_save.f_load_game shows "badsave". On success the next scene is chosen from the loaded
	/// player data.
	/// </summary>
	public void f_continue_btn(int slot){
		cs_sfx.f_gui_sfx("sfx_click");
		if(!cs_save.f_check_save(slot)){
			cs_message.f_gui_req("nosave", 1);
		}else{
			if(!gui_main.GetComponent<cs_save>().f_load_game(slot)){
				cs_message.f_gui_req("badsave", 1);
			}else{
				Camera.main.GetComponent<UnityStandardAssets.ImageEffects.TiltShift>().enabled = false;
				cs_main.gui_state = "disable";
				// scene_school is picked only when all three conditions hold: daycount 8, mode 2
				// and gfref not 0. Any other loaded state goes to scene_apart.
				if(cs_main.player.daycount == 8 && cs_main.player.mode == 2 && cs_main.player.gfref != 0){
					cs_loader.level_to_load = "scene_school";
				}else{
					cs_loader.level_to_load = "scene_apart";
				}
				cs_loader.load_kind = "level";
			}
		}
	}

	/// <summary>
	/// Shows the credits panel over a hidden main menu and settings, with its header localized.
	/// </summary>
	public void f_credits_btn(){
		Transform cred = gui_credits.transform.Find("gui_header/gui_text");
		cred.GetComponent<Text>().text = cs_message.f_gui_string("credits");

		cs_sfx.f_gui_sfx("sfx_click");
		gui_sett_menu.SetActive(false);
		gui_lang_menu.SetActive(false);
		gui_sett_btn.SetActive(false);
		gui_main_menu.SetActive(false);
		gui_credits.SetActive(true);
	}

	public void f_quit_btn(){
		Application.Quit();
	}

	/// <summary>
	/// dir 1 or -1 adds 50 degrees per second to the camera's target yaw, about 0.83 degrees per
	/// frame at 60 fps. Any other dir value still rotates by dir times that rate but leaves
	/// btn_hold unchanged.
	/// </summary>
	public void f_camera_rotate(int dir){
		if(dir == 1){
			btn_hold = "right";
		}else if(dir == -1){
			btn_hold = "left";
		}
		Camera.main.GetComponent<cs_camera>().camera_x_target += dir * Time.deltaTime * 50;
	}

	/// <summary>
	/// Mode buttons on the pre panel call this. It stores the mode, then sets gfref, the
	/// description text and the highlight target by the same mapping as f_title_pre.
	/// </summary>
	public void f_mode(int mode){
		Transform gui_desc = gui_pre.transform.Find("gui_desc");

		cs_main.player.mode = mode;
		if(cs_main.player.mode == 2){
			cs_main.player.gfref = 0;
			gui_desc.GetComponent<Text>().text = cs_message.f_gui_string("gamedesc2");
			select_x_target = -450f;
		}else{
			if(cs_main.player.mode == 1){
				cs_main.player.gfref = 8;
			}else{
				cs_main.player.gfref = 9;
			}
			gui_desc.GetComponent<Text>().text = cs_message.f_gui_string("gamedesc0");
			select_x_target = 450f;
		}

	}

	void Update(){
		// While a rotate direction is held and mouse button 0 stays down, rotation continues every
		// frame; releasing the button resets btn_hold.
		if(btn_hold == "right" && Input.GetKey("mouse 0")){
			f_camera_rotate(1);
		}else if(btn_hold == "right"){
			btn_hold = "none";
		}
		if(btn_hold == "left" && Input.GetKey("mouse 0")){
			f_camera_rotate(-1);
		}else if(btn_hold == "left"){
			btn_hold = "none";
		}

		// Return focuses the name field of whichever creation panel is visible, checking the
		// player's panel first.
		if(Input.GetKeyDown("return")){
			if(gui_create.activeInHierarchy){
				Transform namef = transform.Find("gui_create/gui_cname/cname_input");
				namef.GetComponent<InputField>().ActivateInputField();
			}else if(gui_create_chara.activeInHierarchy){
				Transform namef = transform.Find("gui_create_chara/gui_cname_chara/cname_input");
				namef.GetComponent<InputField>().ActivateInputField();
			}
		}

		if(gui_pre.activeInHierarchy){
			float x = gui_select.GetComponent<RectTransform>().anchoredPosition.x;
			// A Lerp with t equal to deltaTime times 8 moves the highlight a fraction of the
			// remaining distance each frame. At 60 fps that is about 13 percent: going from 450 to
			// -450, the first frame covers about 120 units, and the motion slows as it nears the
			// target.
			float pos = Mathf.Lerp(x, select_x_target, Time.deltaTime * 8f);
			gui_select.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos, gui_select.GetComponent<RectTransform>().anchoredPosition.y);
		}
	}

}
