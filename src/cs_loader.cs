using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

using UnityStandardAssets.ImageEffects;

// This class manages level transitions, the day cycle and the global GUI and objects.
public class cs_loader : MonoBehaviour
{

	/// <summary>
	/// Other scripts start transitions by setting these: load_kind "day" runs the night sequence,
	/// and "level" together with a scene name in level_to_load changes the scene.
	/// </summary>
	public static string
	load_kind = string.Empty,
	level_to_load = string.Empty;

	public GameObject
	steam,
	gui_main,
	sky_dome,
	camera_main,
	gui_daycount,
	gui_block,
	gui_loading,
	gui_loading_add,
	gui_white,
	gui_game_end;

	public Sprite
	spr_loading;

	public bool load_delay;

	private Color tmp_col = Color.white;

	private float gui_white_alpha;

	/// <summary>
	/// The overlay starts fully opaque, so the first scene fades in from black.
	/// </summary>
	private float gui_loading_alpha = 1f;

	/// <summary>
	/// day_loaded: 0 idle, 1 night sequence running, 2 night done. player_loaded: 1 once the
	/// current scene's player object has been found.
	/// </summary>
	public int		// GUI work variable.
	day_loaded,
	player_loaded;

	// Work variable.
	public GameObject obj_player,obj_chara;

	private bool rain_today;

	/// <summary>
	/// When this is 1, the next fade-out is frame-rate based rather than per frame. It is reset to
	/// 0 when the scene loads.
	/// </summary>
	public static int scene_flag;

	/// <summary>
	/// A value of 2 asks f_show_title to bring up the title GUI; it then goes back to 1.
	/// </summary>
	public static int flag_title = 1;
	private GameObject house_array;

	// This function returns the individual scores of each class.
	string f_get_grades()
	{
		string lang_path = string.Empty;
		string index_db = "index/item[uid='weekday']";

		// Check if the language is not English.
		if(cs_main.sett.lang != "en")
		{
			// Add a slash in front of the language text.
			lang_path = "/" + cs_main.sett.lang;
		}

		// Find data in the selected language.
		XmlNodeList node_list = cs_main.xml_system.SelectNodes(index_db + lang_path + "/text");

		// If the number of class names is less than seven,
		if(node_list.Count < 7 && cs_main.sett.lang != "en")
		{
			// Load text in the English.
			node_list = cs_main.xml_system.SelectNodes(index_db + "/text");
		}

		int grades_sum = 0;
		string grades_text = string.Empty;

		// Only the first six grade slots are listed and summed, although the grade arrays are
		// created with seven slots.
		for(int i = 0;i < 6;i++)		// for [1] ~ [6]
		{
			// Format the text that shows mathematics, Chinese, English, Science, Tech, and Moral.
			grades_text += node_list[i].InnerText + " : " + cs_main.player.grades[i];
			grades_text += "\n";

			// Counter that is used to check total score of all classes.
			grades_sum += cs_main.player.grades[i];
		}

		grades_text += "--------------------\n";
		// The total is shown against 50, the same threshold f_wait_night uses for expulsion.
		grades_text += cs_message.f_gui_string("score").ToUpper()+ " : " + grades_sum + "/50点";

		// Return the end text.
		return grades_text;
	}

	// This function shows game over and fades a camera.
	public void f_game_over(string kind)
	{
		// Any other kind is ignored, and no screen is shown.
		if(kind == "expulsion" || kind == "eviction" || kind == "rent")
		{
			cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();

			if(kind == "rent")
			{
				cs_main.gui_state = "rent";
			}
			else
			{
				cs_main.gui_state = "exit";
			}

			Transform gui_photo = gui_game_end.transform.Find("game_over/gui_photo");

			if(kind == "rent")
			{
				gui_photo.gameObject.SetActive(false);
				// The rent screen hides the photo and passes 0 to f_reset; expulsion and eviction
				// show the photo and pass 20.
				gui_game_end.GetComponent<cs_game_end>().f_reset(0);
			}
			else
			{
				gui_photo.gameObject.SetActive(true);
				gui_game_end.GetComponent<cs_game_end>().f_reset(20);
			}

			// The portrait is written by f_save_portrait on weekday 6 in mode 2. If it was never
			// saved, the photo keeps its previous texture.
			string png_path = Path.Combine (Application.persistentDataPath, "sc3d_portrait.png");

			if (File.Exists(png_path))
			{
				byte[] data = File.ReadAllBytes (png_path);
				// LoadImage resizes the texture to the PNG's real size, so 512x512 only sets the
				// starting size.
				Texture2D png_texture = new Texture2D (512, 512, TextureFormat.RGB24, true);
				ImageConversion.LoadImage (png_texture, data);
				gui_photo.GetComponent<RawImage>().texture = png_texture;
			}

			Camera.main.GetComponent<Grayscale>().enabled = true;

			Transform gui_over = gui_game_end.transform.Find("game_over");
			Transform gui_end = gui_game_end.transform.Find("game_end");
			Transform gui_header = gui_game_end.transform.Find("game_over/gui_header");
			Transform gui_name = gui_game_end.transform.Find("game_over/gui_name");
			Transform gui_header1 = gui_game_end.transform.Find("game_over/gui_header1");
			Transform gui_text = gui_game_end.transform.Find("game_over/gui_text");
			Transform gui_pay = gui_game_end.transform.Find("game_over/btn_pay");

			if(kind == "rent")
			{
				gui_pay.gameObject.SetActive(true);
			}
			else
			{
				gui_pay.gameObject.SetActive(false);
			}

			// Change game over text in English or Japanese.
			gui_header.GetComponent<Text>().text = cs_message.f_gui_string(kind).ToUpper();	// Sets name of failure casue.
			gui_name.GetComponent<Text>().text = cs_main.player.pname;	// Sets player name.

			if(kind == "expulsion")
			{
				gui_header1.GetComponent<Text>().text = cs_message.f_gui_string("grades").ToUpper();		// Sets label of six classes.
				gui_text.GetComponent<Text>().text = f_get_grades();		// Sets individual scores of each class.
			}
			else if(kind == "rent" || kind == "eviction")
			{
				gui_header1.GetComponent<Text>().text = "￥" + cs_main.player.rent;		// Sets the rent. (Japanese Yen)
				gui_text.GetComponent<Text>().text = cs_message.f_gui_string("payment");			// Sets the additional text about rent charges.
			}

			// Show game over display.
			gui_game_end.SetActive(true);
			gui_over.gameObject.SetActive(true);
			gui_end.gameObject.SetActive(false);
		}
	}

	// This function checks game final completion condition and perform special event if conditions are met.
	void f_check_game_end() // called by "void Update()".
	{

		// The ending happens only when day 8 of mode 2 has been reached and the new scene is
		// either the shrine or the school; f_wait_night picks between them by gfref.
		if(cs_main.player.daycount == 8 && cs_main.player.mode == 2)
		{
			if(SceneManager.GetSceneByName("scene_jinja").isLoaded)
			{
				f_game_end();
			}
			else if(SceneManager.GetSceneByName("scene_school").isLoaded)
			{
				StartCoroutine(f_game_final());
			}
		}
	}

	// This function performs the final event when a player sleeps in the special location (the location is saved in cookie).
	public IEnumerator f_game_final()
	{
		// GameObject.Find only returns active objects, so if the school has no active
		// trigger_final, nothing in the ending is set up.
		GameObject trigger_final = GameObject.Find("trigger_final");

		if(trigger_final == null)
		{
			yield break;
		}

		GameObject npc_creator = GameObject.Find("npc_creator");

		// If there is NPC creator, inactivate it for the final event to avoid crush.
		// The character creator generates non-playable characters to make the school town busy.
		// The crush occur if the character is generated near the location of the final event besides the NPC can interrupt the event.
		// For example, the character will walk through the sleeping location enthusiastically.
		if(npc_creator != null)
		{
			npc_creator.SetActive(false);
		}

		// [CAUTION] GameObject.Find method cannot find inactive GameObject in the hierarchy.
		GameObject trigger_date = GameObject.Find("trigger_date");

		// This is a NPC event, so inactivate it for same reason of crush avoidance.
		if(trigger_date != null)
		{
			trigger_date.SetActive(false);
		}

		// The second lookup finds another active "trigger_date", because the first one is now
		// inactive and Find skips it. This covers up to two such objects.
		trigger_date = GameObject.Find("trigger_date");

		if(trigger_date != null)
		{
			trigger_date.SetActive(false);
		}

		Transform rain = sky_dome.transform.Find("Rain");
		rain.GetComponent<cs_weather>().f_weather_reset();

		// Get the instance of player object in Main.
		obj_player = cs_main.gui_ref.GetComponent<cs_main>().obj_player;

		// Get the instance of character object in Main.
		obj_chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;

		GameObject player_block = trigger_final.transform.Find("player_block").gameObject;
		player_block.SetActive(true);

		trigger_final.GetComponent<BoxCollider>().enabled = true;

		GameObject obj_pillow = trigger_final.transform.Find("pf_pillow").gameObject;
		obj_pillow.SetActive(false);

		// The player is placed 5 units behind the trigger, facing the same direction as the
		// trigger.
		obj_player.transform.position = trigger_final.transform.position + trigger_final.transform.forward * -5f; // Set the translation.
		obj_player.transform.rotation = trigger_final.transform.rotation; // Set the rotation.

		// This bug fixes when player married with a boyfriend and slept at the final event spot, then the kissing action may indefinitely persist.
		cs_main.girls[cs_main.player.gfref].kissready = 0;
		cs_main.kiss_counter = 0;

		// If player married with a boyfriend (girl index 1~7).
		if(cs_main.player.gfref != 0 && cs_main.player.gfref != 8 && obj_chara != null)
		{
			obj_pillow.SetActive(false);

			// Revert all equipments of boyfriend from the default equipments.
			for (int i=0;i<cs_main.girls[cs_main.player.gfref].equip.Length;i++)
			{
				cs_main.girls[cs_main.player.gfref].equip[i] = cs_main.girls[cs_main.player.gfref].bequip[i];
			}

			cs_chara.behavior = "disable";
			cs_chara.sit_state = 99;

			// Disable the pillow.
			cs_main.girls[cs_main.player.gfref].equip[8] = "0";

			obj_chara.SetActive(true);
			obj_chara.GetComponent<cs_chara>().f_initialize_reset();
			obj_chara.GetComponent<cs_chara>().f_disable_kinematic();
			obj_chara.GetComponent<cs_chara>().shoes_offset = 0f;
			obj_chara.transform.position = trigger_final.transform.position; // Set the translation.
			// The partner is placed on the trigger, turned 180 degrees to face the player.
			obj_chara.transform.rotation = trigger_final.transform.rotation * Quaternion.Euler(0,180,0); // Set the rotation.

			// The agent is disabled and enabled again before Warp, so the agent snaps to the
			// trigger position. It is then disabled again so the lying pose and kinematic body are
			// not moved by navigation.
			obj_chara.GetComponent<NavMeshAgent>().enabled = false;
			obj_chara.GetComponent<cs_behavior>().f_navmesh_enable();
			obj_chara.GetComponent<NavMeshAgent>().Warp(trigger_final.transform.position);
			obj_chara.GetComponent<cs_chara>().f_fix_height(true); // True for lie down
			obj_chara.GetComponent<NavMeshAgent>().enabled = false;
			obj_chara.GetComponent<cs_chara>().f_enable_kinematic();

			GameObject obj_h_dummy = obj_chara.GetComponent<cs_chara>().obj_h_dummy;
			obj_h_dummy.SetActive(false);

			// The kiss emotion starts one tenth of a second later, after the reset and the move
			// have taken effect.
			yield return new WaitForSeconds(0.1f);

			obj_chara.GetComponent<cs_customize>().f_emotion("kiss");
		}
		else if(cs_main.player.gfref == 8) // If player married with a pillow.
		{
			// Get pillow information from cookie.
			string pillow = cs_main.player.pillow;

			// Sets XML index and text with the extracted pillow cookie.
			string index_db = "/index/item[uid=" + pillow + "]";

			// Sets image texture.
			XmlNode node_tex = cs_main.xml_items.SelectSingleNode(index_db + "/tex");

			// Apply pillow image to the object if the pillow data is found. (Load the material and texture)
			if(node_tex != null)
			{
				Material pillow_material = cs_main.gui_ref.GetComponent<cs_main>().mat_item;
				obj_pillow.GetComponentInChildren<Renderer>().material = pillow_material;

				Texture image_tex = Resources.Load(node_tex.InnerText) as Texture;
				obj_pillow.GetComponentInChildren<Renderer>().material.SetTexture("_MainTex",image_tex);
				// 106 of 255 is about 42% grey, which darkens the pillow texture.
				Color obj_color = new Color32(106,106,106,255);
				obj_pillow.GetComponentInChildren<Renderer>().material.SetColor("_Color",obj_color);
			}

			obj_pillow.SetActive(true);
			// The pillow is raised 0.4 units along the trigger's up axis.
			obj_pillow.transform.position = trigger_final.transform.position + trigger_final.transform.up * 0.4f;
		}
	}

	// This function shows game over and switch the background image.
	public void f_game_end()
	{
		GameObject bonfire_parent = GameObject.Find("bonfire_parent");

		// Return if player has not reached the parent object of bonfire indicated in the completion condition.
		if(bonfire_parent == null)
		{
			return;
		}

		Transform rain = sky_dome.transform.Find("Rain");
		rain.GetComponent<cs_weather>().f_weather_reset();

		GameObject obj_audio = GameObject.Find("obj_audio");

		if(obj_audio != null)
		{
			obj_audio.SetActive(false);
		}

		GameObject npc_creator = GameObject.Find("npc_creator");

		if(npc_creator != null)
		{
			npc_creator.SetActive(false);
		}

		// Show game over in Japanese or English.
		Transform gui_over = gui_game_end.transform.Find("game_over");
		Transform gui_end = gui_game_end.transform.Find("game_end");

		gui_game_end.SetActive(true);					// Set the game over object active.
		gui_over.gameObject.SetActive(false);			// Encounter chapter failure.
		gui_end.gameObject.SetActive(true);		// Encounter the completion of chapter.

		// Disable all GUI.
		cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();

		// Get the instance of player object in Main.
		obj_player = cs_main.gui_ref.GetComponent<cs_main>().obj_player;

		// Get the instance of character object in Main.
		obj_chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;

		// Switch the background image.
		sky_dome.GetComponent<TOD_Sky>().Cycle.Hour = 2f;		// *Note* Time range is 0.0 ~ 24.0.
		cs_main.gui_state = "exit";

		// The child object of the object set with cs_link that has level change function.
		// All of the bonfire parent should have the child object.
		Transform bonfire = bonfire_parent.transform.Find("bonfire");
		bonfire.gameObject.SetActive(true);

		Transform cspot_box = bonfire.Find("player_cspot");
		GameObject pillow = bonfire_parent.transform.Find("bonfire/pf_pillow").gameObject;

		pillow.SetActive(false);

		obj_player.transform.position = cspot_box.position; // Set the translation.
		obj_player.transform.rotation = cspot_box.rotation;	// Set the rotation.

		// Collisions between layers 8 and 11 are turned off, so the seated pair can overlap. This
		// is never turned back on in this file.
		Physics.IgnoreLayerCollision(8,11);

		// sit_state 13 marks the final cutscene. f_level_update leaves 13 as it is for both the
		// player and the partner.
		cs_body.sit_state = 13;
		obj_player.GetComponent<cs_body>().f_fix_height(true);
		obj_player.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
		obj_player.GetComponent<Rigidbody>().isKinematic = true;
		obj_player.GetComponentInChildren<Animator>().Play("metarig|SitEndIdle",0);

		obj_player.GetComponent<cs_clothes>().f_hide_tail();
		obj_player.GetComponent<cs_clothes>().f_hide_hat();
		obj_player.GetComponent<cs_clothes>().f_change_hold("0");

		// If player married with a boyfriend (girl index 1 ~ 7).
		if(cs_main.player.gfref != 0 && cs_main.player.gfref != 8 && obj_chara != null)
		{
			pillow.SetActive(false);

			// Revert all equipments of boyfriend from the default equipments.
			for (int i=0;i<cs_main.girls[cs_main.player.gfref].equip.Length;i++)
			{
				cs_main.girls[cs_main.player.gfref].equip[i] = cs_main.girls[cs_main.player.gfref].bequip[i];
			}

			// Disable the pillow.
			cs_main.girls[cs_main.player.gfref].equip[8] = "0";

			obj_chara.SetActive(true);

			obj_chara.GetComponent<cs_chara>().f_initialize_reset();
			cs_chara.behavior = "disable";
			cs_chara.sit_state = 13;

			obj_chara.GetComponent<NavMeshAgent>().enabled = false;
			obj_chara.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
			obj_chara.GetComponent<Rigidbody>().isKinematic = true;
			obj_chara.GetComponentInChildren<Animator>().Play("metarig|SitEndIdle",0);

			obj_chara.GetComponent<cs_clothes>().f_hide_tail();
			obj_chara.GetComponent<cs_clothes>().f_hide_hat();

			// The partner sits 0.3 units to the player's right and 0.05 units ahead, facing the
			// same way.
			obj_chara.transform.position = obj_player.transform.position + obj_player.transform.right * 0.3f + obj_player.transform.forward * 0.05f; // Set the translation.
			obj_chara.transform.rotation = obj_player.transform.rotation; // Set the rotation.
		}
		else if(cs_main.player.gfref == 8) // If player married with a pillow.
		{
			// Get pillow information from cookie.
			string pillow_uid = cs_main.player.pillow;

			// Sets XML index and text with the extracted pillow cookie.
			string index_db = "/index/item[uid=" + pillow_uid + "]";

			// Sets image texture.
			XmlNode node_tex = cs_main.xml_items.SelectSingleNode(index_db + "/tex");

			// If pillow data not found, exit method.
			if(node_tex == null)
			{
				// A missing pillow entry returns before the camera lock below, so the camera stays
				// unlocked in that case.
				return;
			}

			// Apply pillow image to the object. (Load the material and texture)
			Material pillow_material = cs_main.gui_ref.GetComponent<cs_main>().mat_item;
			pillow.GetComponentInChildren<Renderer>().material = pillow_material;

			Texture image_tex = Resources.Load(node_tex.InnerText) as Texture;
			pillow.GetComponentInChildren<Renderer>().material.SetTexture("_MainTex",image_tex);
			Color obj_color = new Color32(106,106,106,255);
			pillow.GetComponentInChildren<Renderer>().material.SetColor("_Color",obj_color);
			pillow.SetActive(true);
		}

		// Lock the camera.
		Camera.main.GetComponent<cs_camera>().f_camera_lock(14, null);
	}

	// This function starts rain at random time.
	IEnumerator f_rain_delay() // called by "IEnumerator f_wait_night()".
	{
		// The integer Range overload excludes its maximum, so rain starts after 60 to 299 whole
		// seconds.
		int delay = UnityEngine.Random.Range(60,300);

		yield return new WaitForSeconds(delay);


		// rain_today is checked again after the wait, so a newer night that chose no rain cancels
		// a rain start that was still pending. Rain never starts when vr is not 0.
		if(rain_today && cs_main.vr == 0)
		{
			Transform rain = sky_dome.transform.Find("Rain");
			rain.GetComponent<cs_weather>().f_rain_start();
		}
	}

	// This function corrupts edible items in the array.
	string[] f_food_corrupt(string[] items, int array_id) // called by "void f_day_update()".
	{
		int array_max = items.Length;

		// array_id is a rack index, or -1 for the inventory and equip slots, which have no rack
		// entry in storage.house.
		if(array_id > -1)
		{
			string refrigerator = "0";
			string rack_value = cs_main.storage.house[array_id];	// array_id is rack palce index.

			// The first four characters are read only when the value is longer than four
			// characters, so a value of exactly "9430" is not treated as a refrigerator.
			if(rack_value.Length > 4)
			{
				refrigerator = rack_value.Substring(0,4);
			}

			// Check if this rack is a refrigerator.
			if(refrigerator == "9430")
			{
				// In a refrigerator rack only slot 0 spoils; the other slots are skipped.
				array_max = 1;
			}
		}

		// Check array of item cookie.
		for(int i = 0;i < array_max;i++)
		{
			string item = items[i].ToString();
			string food_id = "0";

			// Empty slots hold "0". Any other value needs at least three characters here and at
			// least five for the rewrite below.
			if(items[i] != "0")
			{
				// Extract the first three letters (item id).
				food_id = item.Substring(0,3);
			}

			// Check for seal packs.
			if(food_id == "330" || food_id == "300" || food_id == "310" || food_id == "320" || food_id == "321" || food_id == "322")
			{
				int pack_life = 100;
				int corrupt_value = 3;

				// Bread and steroid, which are more corrupting, consume greater corrupt value when a day passed.
				if(food_id == "322")
				{
					corrupt_value = 5;
				}

				// Items are stored as a five-character id, then "/life/rate", for example
				// "32200/70/5". The "0" prefix makes an empty field parse as 0.
				if(item.Length > 5)
				{
					// Extract life value and corrupt amount from cookie.
					string[] food_value = item.Split("/"[0]);

					if(food_value.Length > 1)
					{
						pack_life = int.Parse("0" + (food_value[1]));
					}

					if(food_value.Length > 2)
					{
						corrupt_value = int.Parse("0" + (food_value[2]));
					}
				}

				// Increase corruption when a day pass. Base default value is 30.
				if(pack_life > 10)
				{
					pack_life -= 30;
				}

				// Make sure that the corruption doesn't pass 100 or bellow 10.
				pack_life = Mathf.Clamp(pack_life,10,100);

				// Apply the corruption amount to the array.
				items[i] = item.Substring(0 , 5) + "/" + pack_life + "/" + corrupt_value;
			}
		}

		// Return the result.
		return items;
	}

	// This function updates environment information every morning. (ex. Item corruption)
	void f_day_update()
	{
		// Resetting day_loaded to 0 lets the next "day" request start f_wait_night again.
		day_loaded = 0;

		cs_chara.behavior = "follow";

		// Verifies the scene is a house.
		if(house_array == null)
		{
			house_array = GameObject.Find("house_array");
		}

		// house_array has to be active when this runs, or Find returns null and the loop throws.
		foreach (Transform child in house_array.transform)
		{
			if (child.name.Contains("obj_spawn_top"))
			{
				child.GetComponent<cs_spawn_top>().f_daily_update();
			}
		}

		cs_main.girls_count = 0;
		cs_main.player.timecount = 8f;

		// Corrupt the inventory array.
		cs_main.storage.inventory = f_food_corrupt(cs_main.storage.inventory,-1);

		// Corrupt the equip slot array.
		cs_main.player.equip = f_food_corrupt(cs_main.player.equip,-1);

		// Corrupt the rack arrays.
		for(int i = 0;i < cs_main.storage.racks.Length;i++)
		{
			cs_main.storage.racks[i].items = f_food_corrupt(cs_main.storage.racks[i].items,i);
		}
	}

	// This function defines fog effect, day/night cycle, wind effect, GUI enable/disable, and "Date" event according to level.
	void f_level_update()
	{
		day_loaded = 0;

		// Apply fog effect
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fog = true;

		Transform rain = sky_dome.transform.Find("Rain");

		if(SceneManager.GetSceneByName("scene_start").isLoaded) // If it is title screen.
		{
			// Title screen is too dark to see player, so changes lighting.
			cs_main.gui_state = "disable";			// Disable main GUI while title screen.
			sky_dome.GetComponent<TOD_Sky>().Atmosphere.Brightness = 1f;
			sky_dome.GetComponent<TOD_Sky>().Atmosphere.Contrast = 3f;
			sky_dome.GetComponent<TOD_Sky>().Clouds.Coverage = 0f;
		}
		else if(sky_dome.GetComponent<TOD_Sky>().Clouds.Coverage == 0f) // Change lighting to the default value from the title screen setting.
		{
			sky_dome.GetComponent<TOD_Sky>().Atmosphere.Brightness = 1.5f;
			sky_dome.GetComponent<TOD_Sky>().Atmosphere.Contrast = 1.5f;
			sky_dome.GetComponent<TOD_Sky>().Clouds.Coverage = 0.3f;
		}

		if(SceneManager.GetSceneByName("scene_intro").isLoaded) // If it is introduction.
		{
			rain.GetComponent<cs_weather>().f_set_wind(0f);
			RenderSettings.fogStartDistance = 200f;
			RenderSettings.fogEndDistance = 400f;
		}
		else if(RenderSettings.fogStartDistance < 500f)
		{
			rain.GetComponent<cs_weather>().f_set_wind(1f);
			RenderSettings.fogStartDistance = 500f;
			RenderSettings.fogEndDistance = 900f;
		}

		// Initialize hold function and update held item when cutscene ends.
		gui_main.GetComponent<cs_main>().f_hold_update();

		// Disable kinematic of camera focus inside building.
		if(cs_body.sit_state != 13)		// Exclude final cutscene.
		{
			cs_body.sit_state = 0;
		}

		// Refresh player state (It is may remain as an error to be in the scene).
		cs_main.chase_agent = null;

		// This function set the target position of the camera to player head.
		Camera.main.GetComponent<cs_camera>().f_default_height();

		// Reset boyfriend state.
		cs_chara.behavior = "follow";

		// sit_state 99 is set by the final sleep event and 13 by the bonfire ending. Both are kept
		// so the cutscene poses stay in place.
		if(cs_chara.sit_state != 99 && cs_chara.sit_state != 13)		// Exclude sleeping cutscene.
		{
			cs_chara.sit_state = 0;
		}

		// Scene change on a boyfriend's apartment should be controlled by player. This function prevents unwanted level change caused by girlfriend's move.
		obj_chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;

		if(cs_main.player.gfref != 8 && cs_main.player.gfref != 0 && obj_chara != null)
		{
			obj_chara.GetComponent<cs_behavior>().f_check_apartment();
		}

		// Play chiptune.
		GameObject obj_audio = GameObject.Find("obj_audio");

		if(obj_audio != null && cs_main.sett.music == 1 && cs_main.bgm == 1)		// Option and cutscene intervension.
		{
			obj_audio.GetComponent<AudioSource>().Play();
		}

		// Refresh variable of menu price tag. "0" means no item in the basket.
		for (int i=0;i<cs_main.sell_array.Length;i++)
		{
			cs_main.sell_array[i] = "0";
		}

	}

	// This function saves the character portrait.
	public static void f_save_portrait()
	{

		GameObject obj_player = cs_main.gui_ref.GetComponent<cs_main>().obj_player;
		Transform head_bone = obj_player.GetComponent<cs_body>().head_bone;
		GameObject camera_phone = Camera.main.GetComponent<cs_camera>().camera_phone;
		camera_phone.transform.position = head_bone.position + head_bone.forward * 0.7f + head_bone.up * 0.08f;
		camera_phone.transform.rotation = head_bone.rotation * Quaternion.Euler(0,180,0);

		// Save the culling mask.
		int original_mask = camera_phone.GetComponent<Camera>().cullingMask;
		// Layer mask 256 is bit 8, the same layer number that f_game_end excludes from collisions
		// with layer 11.
		camera_phone.GetComponent<Camera>().cullingMask = 256; // 256 is the mask for character layer.

		int resolution_x = 512;
		int resolution_y = 512;

		RenderTexture active_render;

		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32))
		{
			active_render = new RenderTexture(resolution_x,resolution_y,24,RenderTextureFormat.ARGB32);
		}
		else
		{
			active_render = new RenderTexture(resolution_x,resolution_y,24,RenderTextureFormat.ARGBHalf);
		}

		active_render.antiAliasing = 4;
		camera_phone.GetComponent<Camera>().targetTexture = active_render;

		Texture2D portraitImage = new Texture2D(resolution_x, resolution_y, TextureFormat.RGB24, false); // Set texture format to RGB.
		camera_phone.GetComponent<Camera>().Render();  //Render.

		// ReadPixels copies from the active render texture, so it has to be set before the read
		// and cleared afterwards.
		RenderTexture.active = active_render;

		// Read screen contents into the texture.
		portraitImage.ReadPixels(new Rect(0, 0, resolution_x, resolution_y), 0, 0);
		portraitImage.Apply();

		// Release render texture.
		camera_phone.GetComponent<Camera>().targetTexture = null;
		RenderTexture.active = null;
		active_render.Release();
		Destroy(active_render);

		byte[] bytes = portraitImage.EncodeToPNG();
		Destroy(portraitImage);
		string save_png = Path.Combine (Application.persistentDataPath, "sc3d_portrait.png");
		File.WriteAllBytes(save_png, bytes);

		// Restore culling mask.
		camera_phone.GetComponent<Camera>().cullingMask = original_mask;
		camera_phone.transform.position = Camera.main.transform.position;
		camera_phone.transform.rotation = Camera.main.transform.rotation;
	}

	// When the time comes to 8pm, this function set the flag to start the level transition and show day number.
	IEnumerator f_wait_night()
	{
		// The portrait is saved before daycount is increased, so it uses the weekday of the day
		// that is ending.
		int weekday = cs_main.f_check_weekday();

		if(weekday == 6 && cs_main.player.mode == 2)
		{
			f_save_portrait();
		}

		if(!gui_loading.activeInHierarchy)
		{
			gui_loading.SetActive(true);
		}

		// The loading overlay is switched on but kept transparent during the night scene; it is
		// not faded here.
		tmp_col.a = 0;
		gui_loading.GetComponent<Image>().color = tmp_col;
		gui_loading_add.GetComponent<Image>().color = tmp_col;

		// Close the guis. Special case for more smooth sleeping.
		gui_main.GetComponent<cs_main>().f_close_all();
		gui_main.GetComponent<cs_main>().f_gui_simple();
		cs_main.gui_state = "disable";

		// Locks the camera.
		GameObject obj_cam_night = GameObject.Find("obj_cam_night");

		Camera.main.GetComponent<cs_camera>().f_camera_lock(9,obj_cam_night);

		// Change the sky color for daytime.
		sky_dome.GetComponent<TOD_Sky>().Cycle.Hour = 2f;		// *Note* Time range is 0.0 ~ 24.0.

		// Show day text.
		gui_daycount.SetActive(true);

		// Increment the date.
		cs_main.player.daycount += 1;
		weekday = cs_main.f_check_weekday();

		// Computes the active effects that affect to stamina.
		cs_main.f_stamina_effect(20);		// 20%

		// Initialize the food related value and girlfriend's score.
		for(int i = 0;i < cs_main.girls.Length;i++)
		{
			cs_main.girls[i].dayscore = 0;

			cs_main.girls[i].kissready = 0;
			// Integer halving rounds down, so 1 becomes 0.
			cs_main.girls[i].food /= 2;
			cs_main.girls[i].drink /= 2;

			// This switch statement resets daily grades.
			if(weekday == 1)		// If it is Monday.
			{
				// On Monday the arrays are created again. On other days the slot is weekday - 2,
				// so Tuesday, with weekday 2, writes slot 0. This assumes weekday is 1 to 7.
				cs_main.girls[i].grades = new int[7];
			}
			else if(i == 1)		// If it is ayano, girl index 1.
			{
				cs_main.girls[i].grades[weekday - 2] = UnityEngine.Random.Range(15,35);
			}
			else if(i == 2 && (weekday == 4 || weekday == 7))		// If it is saki and today is Thursday or Sunday.
			{
				cs_main.girls[i].grades[weekday - 2] = UnityEngine.Random.Range(30,50);
			}
			else	// For default.
			{
				cs_main.girls[i].grades[weekday - 2] = UnityEngine.Random.Range(5,25);
			}

			// Equipment is reset from bequip only for indexes 0 to 7, and skill thresholds are
			// raised for every index except 8 and 9.
			if(i < 8)
			{
				for (int j=0;j<cs_main.girls[i].equip.Length;j++)
				{
					cs_main.girls[i].equip[j] = cs_main.girls[i].bequip[j];
				}
			}

			// Update each girls skillfulness thresholds. Use switch statement for skipping pillow and miscellaneous character.
			switch(i)
			{
				case 8:
					continue;
				case 9:
					continue;
			}

			for(int k = 0;k < cs_main.girls[i].skillreq.Length;k++)
			{
				// Raise each active threshold.
				if(cs_main.girls[i].skillreq[k] > 0)
				{
					cs_main.girls[i].skillreq[k] += 2;
				}
			}
		}

		// If reaches the weekend. (Only while main mode)
		if(cs_main.player.mode == 2 && cs_main.player.gfref != 8)
		{
			// In mode 2 the partner is cleared every night unless the partner is the pillow (8).
			cs_main.player.gfref = 0;		// Separate player and boyfriend.
		}

		// Initialize a count of managing fights.
		cs_main.player.limits = new int[5];

		// This switch statement checks the probability of rain.
		if(UnityEngine.Random.Range(0,4) == 1)		// 25%
		{
			rain_today = true;
			StartCoroutine(f_rain_delay());
		}
		else
		{
			rain_today = false;
		}

		// This code checks putripuri. If player was binded to stay away from the hat, this function unequip the hat.
		if(gui_main.GetComponent<cs_main>().f_check_luck("category") == 904)
		{
			cs_main.player.equip[11] = "0";			// Remove the hat from head equip slot.
		}

		// This function resets weekly grades.
		if(weekday == 1)
		{
			cs_main.player.grades = new int[7];
		}

		// Gets current weekday and update the it as string.
		string weekday_name = gui_main.GetComponent<cs_main>().f_weekday_update();;

		// Change "Day" GUI text.
		Transform daycount_text = gui_daycount.transform.Find("gui_text");

		// Special case for daycount checking.
		if(cs_main.player.mode == 2)
		{
			daycount_text.GetComponent<Text>().text = "日 " + cs_main.player.daycount + "/8";
		}
		else
		{
			daycount_text.GetComponent<Text>().text = "日 " + cs_main.player.daycount;
		}

		// Change "Weekday" GUI text.
		Transform weekday_text = gui_daycount.transform.Find("gui_weekday/gui_text");
		weekday_text.GetComponent<Text>().text = weekday_name;

		// The day text is shown for 2 seconds before the sleep animation starts, and the animation
		// runs 3 more seconds.
		yield return new WaitForSeconds(2f);

		// Refresh timecount.
		cs_main.player.timecount = 8f;

		// This part is for special environment of cs_chara function (f_instant_sleep).

		// If married with boyfriend.
		GameObject obj_chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;
		GameObject trigger_bed = GameObject.Find("trigger_bed");

		if(cs_main.player.gfref != 8 && cs_main.player.gfref != 0 && obj_chara != null && trigger_bed != null)
		{
			obj_chara.GetComponent<cs_chara>().f_instant_sleep(trigger_bed);
		}
		else if(cs_main.player.gfref == 8 || cs_main.player.gfref == 0)		// If married with pillow.
		{
			obj_player.GetComponent<cs_body>().f_begin_sleep();
		}

		yield return new WaitForSeconds(3f);

		// Close the day text display.
		gui_daycount.SetActive(false);

		// Setting day_loaded to 2 lets Update hide the overlay and run f_day_update. On day 8
		// load_kind is then changed to "level", so that step is skipped.
		day_loaded = 2;

		// Show final scene.
		if(cs_main.player.daycount == 8 && cs_main.player.mode == 2)
		{
			int top_girl = 0;
			float top_score = 0;

			// If at SUNDAY 8PM, initialize girl index.
			for(int i = 0;i < cs_main.girls.Length;i++)
			{
				// The comparison is strictly greater, so on a tie the lower index wins. If every
				// score is 0 or less, top_girl stays 0.
				if(cs_main.girls[i].score > top_score)
				{
					top_score = cs_main.girls[i].score;
					top_girl = i;
				}
			}

			// Check the highest value of girls[i].score and store that in player.gfref cookie. 150 is that minumun value.
			switch(top_girl)
			{
				case 0:							// If the highest is index 0...
					cs_main.player.gfref = 0;	// ...store 0 in the gfref.
					break;
				case 9:							// If top_girl is the miscellaneous character...
					cs_main.player.gfref = 0;	// ...store 0 in the gfref.
					break;
				default:
					// A partner is chosen only with a score of 150 or more, and only for indexes
					// other than 0 and 9. Otherwise the shrine ending is used.
					if(top_score >= 150)						// If score is more than 150...
					{
						cs_main.player.gfref = top_girl;			// ...store the relevant index.
					}
					else										// If score is less than 150...
					{
						cs_main.player.gfref = 0;				// ...store 0 in the gfref.
					}
					break;
			}

			// Empty the held item slot.
			cs_main.player.equip[8] = "0";

			// Cleans the inventory.
			for (int i=0;i<cs_main.storage.inventory.Length;i++)
			{
				cs_main.storage.inventory[i] = "0";
			}

			// Load different levels depending on girlfriend is missing or not.
			if(cs_main.player.gfref == 0)
			{
				level_to_load = "scene_jinja";		// Shrine.
			}
			else
			{
				level_to_load = "scene_school";		// Final event.
			}

			// Set flag to level transition.
			load_kind = "level";
			yield break;
		}

		// End sleeping cutscene.
		Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);

		gui_main.GetComponent<cs_main>().f_close_all();
		cs_main.gui_state = "none";

		yield return new WaitForSeconds(0.1f);

		Camera.main.GetComponent<cs_camera>().f_default_height();

		// Change the sky color for daytime.
		sky_dome.GetComponent<TOD_Sky>().Cycle.Hour = 11f;		// *Note* Time range is 0.0 ~ 24.0.

		// Game over.
		if(weekday == 7 && cs_main.player.mode == 2)
		{
			int grades_sum = 0;

			for(int i=0;i<6;i++)
			{
				grades_sum += cs_main.player.grades[i];
			}

			if(grades_sum < 50)		// Check the total value of grades.
			{	// Show failure message.
				f_game_over("expulsion");
			}
			else if(cs_main.player.rent > 0)		// Check if player does not have enough money.
			{	// Show failure message.
				f_game_over("eviction");
			}
		}
	}

	// This function shows title screen and fade in GUI.
	public void f_show_title()
	{
		if(flag_title == 2)
		{
			// "Main" object with this script is present while title screen.
			if(GameObject.Find("obj_base") != null)
			{
				gui_main.GetComponent<cs_main>().f_title_enable();
			}

			flag_title = 1;
		}
	}

	// This function fades infinite white to the scene.
	public void f_fade_white() // called by all scripts of climax event.
	{
		gui_white_alpha = 0.00f;
		tmp_col.a = gui_white_alpha;
		gui_white.GetComponent<Image>().color = tmp_col;
		gui_white.SetActive(true);
	}

	// Use this for initialization
	void Start ()
	{
		// Set flag to level transition.
		load_kind = "level";
		// flag_title 2 makes the first fade-in show the title GUI when the start scene is loaded.
		flag_title = 2;

		gui_daycount.SetActive(false);
		gui_loading.SetActive(true);
		gui_loading_add.SetActive(true);
		tmp_col.a = 1;
		gui_loading.GetComponent<Image>().color = tmp_col;
		gui_loading_add.GetComponent<Image>().color = tmp_col;

		// The loader, GUI, sky and camera persist across scene loads. Other objects are found
		// again in each scene.
		DontDestroyOnLoad(transform.gameObject);
		DontDestroyOnLoad(gui_main);
		DontDestroyOnLoad(sky_dome);
		DontDestroyOnLoad(camera_main);

		if(steam != null)
		{
			DontDestroyOnLoad(steam);
		}

		// Relocate the object because it will be the same when starting.
		obj_player = GameObject.Find("obj_player");

		// If the player is not loaded from start scene, return to start scene.
		if(obj_player == null)
		{
			// If there is no player, the start scene is loaded. player_loaded stays 0, so the
			// fade-in waits for the player object.
			SceneManager.LoadScene("scene_start");
		}
		else
		{
			// If the player is already in the scene.
			player_loaded = 1;
			Camera.main.GetComponent<cs_camera>().f_cam_start();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Fade white gui.
		if(gui_white_alpha < 1.00f)
		{
			// The step is fixed per frame and does not use deltaTime, so the white fade takes 100
			// frames at any frame rate. After f_fade_white it rises from 0 to 1 and stops.
			gui_white_alpha += 0.01f;
			tmp_col.a = gui_white_alpha;
			gui_white.GetComponent<Image>().color = tmp_col;
		}

		// Switch background to progress the day cycle. (Sleeping cutscene and intermediate state)
		if(load_kind == "day" && day_loaded == 0)
		{
			// Setting day_loaded to 1 before starting the coroutine keeps Update from launching
			// f_wait_night again on the next frame; f_wait_night sets it to 2 when the night
			// sequence is done.
			day_loaded = 1;
			StartCoroutine(f_wait_night());
		}
		else if(load_kind == "day" && day_loaded == 2)
		{
			// An alpha of -1 marks the loading overlay as finished, so neither the fade-in nor the
			// fade-out branch in the "level" path runs until a new transition raises it again.
			gui_loading_alpha = -1f;
			gui_loading.SetActive(false);

			load_kind = string.Empty;
			day_loaded = 0;

			// The morning update runs only after the overlay is hidden and load_kind is cleared,
			// so food spoilage and spawner refreshes happen once per night.
			f_day_update();
		}

		// Switch back ground to the different level.
		if(level_to_load != string.Empty && load_kind == "level")
		{
			// Set flag to level transition.
			flag_title = 2;

			// Replace to ending location if player has already met the completion condition.
			if(cs_main.player.daycount == 8 && cs_main.player.mode == 2 && level_to_load != "scene_school" && level_to_load != "scene_jinja" && level_to_load != "scene_start")
			{
				level_to_load = "scene_jinja";
			}

			if(!gui_loading.activeInHierarchy)
			{
				gui_loading.SetActive(true);
			}

			if(gui_loading_alpha < 1f)
			{
				// When scene_flag is 1, the step is 0.1 * deltaTime * 10, which equals deltaTime.
				// At 60 fps that is about 0.017 per frame, so the fade takes about one second
				// instead of ten frames.
				if(scene_flag == 1) // Activate specifically one time only.
				{
					gui_loading_alpha += 0.1f * Time.deltaTime * 10;
				}
				else // Default value.
				{
					gui_loading_alpha += 0.1f;
				}

				tmp_col.a = gui_loading_alpha;
				gui_loading.GetComponent<Image>().color = tmp_col;
				gui_loading_add.GetComponent<Image>().color = tmp_col;
			}
			else
			{
				// Reset the background light system for title screen.
				if(sky_dome.GetComponent<TOD_Sky>().Cycle.Hour != 11)
				{
					sky_dome.GetComponent<TOD_Sky>().Cycle.Hour = 11;
				}

				// Destroy the player object for fade processing.
				obj_player = GameObject.Find("obj_player");

				if(obj_player != null)
				{
					Destroy(obj_player);
				}
				// cs_main's reference is cleared as well, so nothing reads the destroyed player
				// until f_find_player runs after the load.
				gui_main.GetComponent<cs_main>().obj_player = null;

				scene_flag = 0;

				Camera.main.GetComponent<TiltShift>().enabled = false;
				Camera.main.GetComponent<BlurOptimized>().enabled = false;

				// Close the gui.
				gui_main.GetComponent<cs_main>().f_close_all();
				cs_main.gui_state = "disable";

				// Change the scene.
				SceneManager.LoadScene(level_to_load);
				// Clearing level_to_load moves the next frame into the fade-in branch below.
				// player_loaded is reset so that branch waits for the new player object.
				level_to_load = string.Empty;

				// Initialize system value.
				player_loaded = 0;

				// Unhold GUI specific types of items to prevent unintended interaction with cameras or doors.
				string item_uid = gui_main.GetComponent<cs_main>().f_check_hold(1);

				// Only the held-item slot (equip[8]) is emptied, and only for uids listed in
				// inv_disallow.
				if(Array.IndexOf(cs_main.inv_disallow,item_uid) > -1)
				{
					cs_main.player.equip[8] = "0";
				}

				// Relocate all GUI outside the camera view range.
				Camera.main.transform.position = Vector3.zero + Vector3.up * 50;
			}
		}
		else if(level_to_load == string.Empty && load_kind == "level")
		{
			// The fade-in waits until the new scene's obj_player exists. Until then the overlay
			// stays fully opaque.
			if(player_loaded == 0)
			{
				// Relocate the object because it had been deleted for fade processing.
				obj_player = GameObject.Find("obj_player");

				if(obj_player != null)
				{
					// If the player was already loaded.
					player_loaded = 1;

					cs_main.gui_state = "none";

					// Initialize the zoom value.
					Camera.main.GetComponent<cs_camera>().f_cam_start();

					// Initialize the last value of kinematic setting.
					gui_main.GetComponent<cs_main>().f_find_player();

					// Check if player completed the game or not.
					f_check_game_end();
				}
			}
			else if(gui_loading_alpha > 0 && player_loaded == 1)
			{
				// On the title screen with flag_title 2, f_show_title sets flag_title to 1. The
				// overlay does not fade that frame; the fade starts on the next frame.
				if(SceneManager.GetSceneByName("scene_start").isLoaded && flag_title == 2)
				{
					f_show_title();
				}
				else
				{
					// Fade in the scene.
					gui_loading_alpha -= 0.1f;
					tmp_col.a = gui_loading_alpha;
					gui_loading.GetComponent<Image>().color = tmp_col;
					gui_loading_add.GetComponent<Image>().color = tmp_col;
				}
			}
			else if(gui_loading_alpha > -1 && player_loaded == 1)
			{
				load_kind = string.Empty;

				// Deactivate loading GUI.
				gui_loading_alpha = -1f;
				gui_loading.SetActive(false);

				f_level_update();
			}
		}
	}
}
