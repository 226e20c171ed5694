// The host's part: what the first scene holds. The persistent rig that cs_loader.Start keeps (the
// loader with its overlays, gui_main with cs_main, cs_save and every panel the scripts look up, the
// camera, the sky with the weather, steam), and on each scene load that scene's objects.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds what the first scene holds and keeps across loads, and drives scene changes for the
/// runner. boot hooks scene loading so that each loaded scene runs the Scenes method of its name.
/// It then builds gui_main and its panels, the camera, the sky and the Main loader from slash paths
/// with ui and text. wire fills each script's empty public fields by looking up objects, sounds or
/// pictures that share the field's name, so each script is wired only after the objects it should
/// find exist. load only sets cs_loader's static fields; the scene changes over the frames that
/// follow, which faded_in waits for.
/// </summary>
public static class Rig
{
	public static void boot()
	{
		// GetMethod finds a public method of Scenes named like the scene; for a scene with no such
		// method it returns null and the ?. skips the call, so nothing is built.
		SceneManager.sceneLoaded += (scene, mode) => typeof(Scenes).GetMethod(scene.name)?.Invoke(null, null);

		// gui_main is a root object; every panel below is made under it, and cs_main and cs_save
		// sit on it.
		GameObject gui_main = Build.ui("gui_main", null, true, typeof(CanvasScaler), typeof(cs_main), typeof(cs_save));
		ui(gui_main, "gui_toolbar");
		texts(gui_main, "gui_hud/gui_money/gui_text", "gui_hud/gui_stamina/gui_text", "gui_hud/gui_day/gui_text", "gui_hud/gui_weekday/gui_text",
			"gui_vr/gui_text", "gui_vr/gui_name", "gui_stats/gui_header/gui_text", "gui_stats/gui_text", "gui_info/gui_text",
			"gui_message/gui_text", "gui_announce/gui_text", "gui_req/gui_text");
		ui(gui_main, "gui_announce/gui_img", typeof(Image));
		// ui reuses gui_announce, which the line above made as a step of its path, and only adds
		// cs_announce to it; wire comes after gui_img and gui_text exist so it can find them.
		wire(ui(gui_main, "gui_announce", typeof(cs_announce)).GetComponent<cs_announce>());
		foreach(string name in new[] { "gui_req/btn_ok", "gui_req/btn_yes", "gui_req/btn_no", "gui_book/book_menu", "gui_book/book_recipes", "gui_book/book_ema", "gui_details", "gui_tl" }) ui(gui_main, name);
		// One kiss-dot prefab is shared by the kiss panel and the piano.
		GameObject dot = prefab(Build.ui("pf_kiss_dot", null, true, typeof(Image), typeof(cs_kiss_dot)));
		ui(gui_main, "gui_kiss", typeof(cs_gui_kiss)).GetComponent<cs_gui_kiss>().pf_kiss_dot = dot;
		ui(gui_main, "gui_piano", typeof(AudioSource), typeof(cs_piano)).GetComponent<cs_piano>().pf_kiss_dot = dot;

		// The buttons bar and the panels it opens.
		GameObject btns = ui(gui_main, "gui_btns", typeof(cs_gui_btns));
		texts(btns, "screen/gui_scroll_parent/gui_scroll_rect/Text", "gui_grades/gui_weekdays", "gui_grades/gui_header/gui_text");
		// Makes gui_name0 to gui_name3, each with its gui_scores of the same number.
		for(int i = 0; i < 4; i++) texts(btns, "gui_grades/gui_name" + i, "gui_grades/gui_scores" + i);
		ui(btns, "btn_left/gui_img", typeof(Image));
		ui(btns, "btn_right/gui_img", typeof(Image));
		ui(btns, "gui_controls");
		ui(btns, "gui_crayon/gui_canvas");
		ui(btns, "gui_crayon/camera_crayon", typeof(Camera));
		// wire returns the script it was given, so a field can be set on the result; set after
		// wire, pf_crayon_dot keeps this value.
		wire(ui(btns, "gui_crayon", typeof(cs_crayon)).GetComponent<cs_crayon>()).pf_crayon_dot = prefab(Build.ui("pf_crayon_dot", null, true, typeof(Image)));
		Scenes.drawing(gui_main);
		Scenes.panels(gui_main);
		texts(gui_main, "gui_settings/gui_header/gui_text", "gui_settings/btn_lang/gui_text", "gui_settings/gui_music/gui_text",
			"gui_settings/gui_sensitivity/gui_text", "gui_settings/gui_scroll/gui_text", "gui_settings/gui_aratio/gui_text",
			"gui_language/gui_lang_legend/gui_text", "gui_save_load/gui_header/gui_text");
		ui(gui_main, "gui_settings", typeof(cs_settings));
		// Each language button gets its code, its shown name and a label with that name.
		foreach(string[] lang in new[] { new[] { "en", "English" }, new[] { "ja", "日本語" } })
		{
			cs_plang plang = ui(gui_main, "gui_language/lang_" + lang[0] + "/gui_lang", typeof(cs_plang)).GetComponent<cs_plang>();
			plang.lang_code = lang[0];
			plang.language = lang[1];
			text(plang.gameObject, "gui_text").text = lang[1];
		}
		// i takes 1 and 2, giving slot1 and slot2, each with a header, a picture and save and load
		// buttons.
		for(int i = 1; i < 3; i++)
		{
			texts(gui_main, "gui_save_load/slot" + i + "/gui_header/gui_text");
			ui(gui_main, "gui_save_load/slot" + i + "/gui_img", typeof(RawImage));
			ui(gui_main, "gui_save_load/slot" + i + "/btn_save");
			ui(gui_main, "gui_save_load/slot" + i + "/btn_load");
		}
		GameObject phone = ui(gui_main, "gui_phone", typeof(cs_phone));
		foreach(string name in new[] { "phone_screen", "phone_frame", "phone_overlay", "pbtn_snap", "pbtn_selfie" }) ui(phone, name, typeof(Image));
		ui(phone, "phone_rendertex", typeof(RawImage));
		ui(phone, "pbtn_zoom", typeof(Text));
		foreach(string name in new[] { "phone_blur", "pbtns/gui_pbtn_controls", "pbtn_delete", "pbtn_save" }) ui(phone, name);
		Scenes.phone_game(phone);
		// Rooted at gui_main, this wiring can find objects anywhere under it, so it runs after the
		// phone and the panels are built.
		wire(btns.GetComponent<cs_gui_btns>(), gui_main).xml_update = Resources.Load("xml_update") as TextAsset;

		// The title: the menu, the achievements, the mode cards and the character creator.
		GameObject title = ui(gui_main, "gui_title", typeof(cs_gui_title), typeof(cs_gui_create));
		texts(title, "gui_credits/gui_header/gui_text", "gui_sett_btn/gui_text", "gui_achievements/gui_header/gui_text",
			"gui_pre/gui_mode0/gui_text", "gui_pre/gui_mode2/gui_text", "gui_pre/gui_desc", "gui_pre/gui_header/gui_text",
			"gui_create/gui_cname/cname_legend_img/cname_legend", "gui_create_chara/gui_cname_chara/cname_legend_img/cname_legend");
		foreach(string name in new[] { "title_premium", "gui_title_version", "btn_new_game", "btn_load_game", "btn_achievements", "btn_credits", "btn_quit" }) texts(title, "gui_main_menu/" + name + "/gui_text");
		// i runs 1 to 8: gui_cell_big1 to gui_cell_big8.
		for(int i = 1; i < 9; i++)
		{
			texts(title, "gui_achievements/gui_cell_big" + i + "/gui_legend/gui_text");
			ui(title, "gui_achievements/gui_cell_big" + i + "/pf_inv_cell/cell_img", typeof(Image));
			ui(title, "gui_achievements/gui_cell_big" + i + "/pf_inv_cell", typeof(cs_inv_cell));
		}
		ui(title, "gui_create/gui_cname/cname_input", typeof(InputField), typeof(Text));
		ui(title, "gui_create_chara/gui_cname_chara/cname_input", typeof(InputField), typeof(Text));
		foreach(string name in new[] { "gui_lang_menu", "gui_sett_menu", "gui_close", "gui_create_menu/create_girl", "gui_create_menu/create_pillow", "gui_pre/gui_select" }) ui(title, name);
		wire(title.GetComponent<cs_gui_title>()).gui_main = gui_main;

		// The bag and the storage panels, with their cell prefabs.
		GameObject inv = ui(gui_main, "gui_inv", typeof(cs_gui_inv));
		texts(inv, "gui_money/gui_text", "gui_inv_left/gui_title", "gui_inv_right/gui_title", "gui_gachapon/cell_price", "gui_hairstyle/shop_cell/cell_price",
			"gui_hairstyle/gui_counter", "gui_recycle/gui_title", "gui_sell/gui_title", "gui_sell/cell_price", "gui_table/gui_title", "gui_cooking/gui_legend/gui_text");
		ui(inv, "gui_gachapon/gacha_cell/cell_img", typeof(Image));
		ui(inv, "gui_gachapon/gacha_cell", typeof(cs_shop_btn));
		ui(inv, "gui_hairstyle/shop_cell", typeof(Image), typeof(cs_shop_btn));
		ui(inv, "gui_cooking/gui_cook_btn", typeof(cs_cook_btn));
		foreach(string name in new[] { "gui_inventory", "gui_shop", "gui_hairstyle/colors/gui_col_active", "gui_equipment", "gui_house", "gui_storage", "gui_racka", "gui_rackb/btn_sleep", "gui_fridge", "parent_left", "parent_right" }) ui(inv, name);
		cs_gui_inv gui_inv = wire(inv.GetComponent<cs_gui_inv>());
		gui_inv.gacha_index = Resources.Load("xml_gacha") as TextAsset;
		gui_inv.pf_inv_cell = prefab(Build.ui("pf_inv_cell", null, true, typeof(cs_inv_cell), typeof(class_pointer), typeof(CanvasGroup)));
		gui_inv.pf_shop_cell = prefab(Build.ui("pf_shop_cell", null, true, typeof(cs_shop_btn)));
		// Both cell prefabs get the same three children: picture, lock and price.
		foreach(GameObject cell in new[] { gui_inv.pf_inv_cell, gui_inv.pf_shop_cell })
		{
			ui(cell, "cell_img", typeof(Image));
			ui(cell, "cell_lock");
			ui(cell, "cell_price", typeof(Text));
		}
		Scenes.inv_cells(gui_inv);

		// Notices, sounds and the store.
		GameObject alert = prefab(Build.ui("pf_item_alert", null, true, typeof(Image), typeof(cs_item_alert)));
		ui(alert, "gui_img", typeof(Image));
		ui(alert, "gui_bubble", typeof(Image));
		ui(alert, "gui_text", typeof(Text));
		wire(ui(gui_main, "gui_alerter", typeof(cs_alerter)).GetComponent<cs_alerter>()).pf_item_alert = alert;
		ui(gui_main, "gui_sfx/audio_bgm", typeof(AudioSource));
		wire(ui(gui_main, "gui_sfx", typeof(AudioSource), typeof(cs_sfx)).GetComponent<cs_sfx>());
		texts(gui_main, "gui_shop/gui_buy1/gui_text", "gui_shop/gui_buy2/gui_text", "gui_shop/gui_price1/gui_text", "gui_shop/gui_desc");
		wire(ui(gui_main, "gui_shop", typeof(Purchaser)).GetComponent<Purchaser>()).gui_main = gui_main;

		// The camera, with the GUI and overlay cameras and the phone's camera.
		GameObject camera_main = Build.obj("camera_main", null, typeof(Camera), typeof(cs_camera), typeof(Grayscale), typeof(TiltShift), typeof(BlurOptimized));
		camera_main.tag = "MainCamera";
		foreach(string name in new[] { "camera_gui", "camera_overlay", "camera_phone" }) Build.obj(name, camera_main, typeof(Camera));
		// The three image effects start off.
		foreach(Behaviour effect in new Behaviour[] { camera_main.GetComponent<Grayscale>(), camera_main.GetComponent<TiltShift>(), camera_main.GetComponent<BlurOptimized>() }) effect.enabled = false;
		GameObject camera_phone = camera_main.transform.Find("camera_phone").gameObject;
		// The camera script and the phone share the one camera_phone object.
		wire(camera_main.GetComponent<cs_camera>(), gui_main).camera_phone = camera_phone;
		wire(phone.GetComponent<cs_phone>(), gui_main).camera_phone = camera_phone;

		// The sky, with the rain and the wind under it.
		GameObject sky_dome = Build.obj("sky_dome", null, typeof(TOD_Sky));
		GameObject rain = Build.obj("Rain", sky_dome, typeof(ParticleSystem), typeof(cs_weather));
		// The rain starts stopped.
		rain.GetComponent<ParticleSystem>().Stop();
		Build.obj("audio_rain", rain, typeof(AudioSource));
		Build.obj("audio_thunder", rain, typeof(AudioSource));
		Build.obj("wind_zone", sky_dome, typeof(WindZone));
		cs_weather weather = wire(rain.GetComponent<cs_weather>(), sky_dome);
		weather.pf_splash = prefab(Build.obj("pf_splash", null, typeof(ParticleSystem)));
		weather.pf_ripple = prefab(Build.obj("pf_ripple", null, typeof(ParticleSystem)));

		// The loader with the loading, white, day and game-end overlays.
		GameObject main = Build.obj("Main", null, typeof(cs_loader));
		foreach(string name in new[] { "gui_loading", "gui_loading_add", "gui_white" }) ui(main, name, typeof(Image));
		texts(main, "gui_daycount/gui_text", "gui_daycount/gui_weekday/gui_text", "gui_game_end/game_over/gui_header", "gui_game_end/game_over/gui_name",
			"gui_game_end/game_over/gui_header1", "gui_game_end/game_over/gui_text");
		ui(main, "gui_game_end/game_over/gui_photo", typeof(RawImage));
		foreach(string name in new[] { "gui_block", "gui_game_end/game_over/btn_pay", "gui_game_end/game_end" }) ui(main, name);
		ui(main, "gui_game_end", typeof(cs_game_end));
		// gui_main, the sky, the camera and steam are roots outside Main, so they are set here by
		// hand after wire.
		cs_loader loader = wire(main.GetComponent<cs_loader>());
		loader.gui_main = gui_main;
		loader.sky_dome = sky_dome;
		loader.camera_main = camera_main;
		loader.steam = Build.obj("steam", null);

		// cs_main is wired after every panel and the loader exist.
		cs_main cs = wire(gui_main.GetComponent<cs_main>());
		cs.xml_hair = Resources.Load("xml_hair") as TextAsset;
		cs.mat_item = new Material(Shader.Find("Standard"));

		// Shown by the scripts when they are needed.
		foreach(string name in new[] { "gui_hud", "gui_vr", "gui_stats", "gui_info", "gui_message", "gui_announce", "gui_req", "gui_book", "gui_details", "gui_tl", "gui_kiss",
			"gui_piano", "gui_btns", "gui_settings", "gui_language", "gui_save_load", "gui_phone", "gui_title", "gui_inv", "gui_shop" }) gui_main.transform.Find(name).gameObject.SetActive(false);
		// These hides come after all building and wiring.
		foreach(string name in new[] { "gui_white", "gui_game_end" }) main.transform.Find(name).gameObject.SetActive(false);
		camera_phone.SetActive(false);
	}

	// Boots to the title, then changes to a scene the way the scripts ask for it, and runs until it
	// has faded in.
	public static void start(string scene)
	{
		// Waits for the title scene before asking for the wanted one, then waits for that one.
		boot();
		faded_in("scene_start");
		load(scene);
		faded_in(scene);
	}

	// A change of scene the way the scripts ask for it: cs_loader fades out, loads it and fades in.
	public static void load(string scene)
	{
		// Only the two static fields change here; cs_loader does the fade and load on later
		// frames, and Program.settle keeps running frames while load_kind is not empty.
		cs_loader.level_to_load = scene;
		cs_loader.load_kind = "level";
	}

	// Runs until the scene is loaded and faded in; false when it does not come.
	public static bool faded_in(string scene)
	{
		// Both must hold: a scene that is loaded while load_kind is still set, as during the fade
		// in, does not count yet.
		return Engine.RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded && cs_loader.load_kind == string.Empty, 100);
	}

	// The GUI objects of a path "a/b/c" under a parent, made where missing; the components go on the last.
	public static GameObject ui(GameObject parent, string path, params Type[] components)
	{
		// Each step looks for a direct child of that name and makes an active GUI object where
		// none is found; for "gui_announce/gui_img" under gui_main, gui_announce is made first if
		// missing.
		Transform t = parent.transform;
		foreach(string name in path.Split('/')) t = t.Find(name) ?? Build.ui(name, t.gameObject, true).transform;
		// The components go on the last object only, and each call adds them again, so a second
		// call with the same path and component gives that object a second copy.
		foreach(Type c in components) t.gameObject.AddComponent(c);
		return t.gameObject;
	}

	/// <summary>
	/// Makes the path if needed and returns a newly added Text on its last object.
	/// </summary>
	static Text text(GameObject parent, string path) { return ui(parent, path, typeof(Text)).GetComponent<Text>(); }

	static void texts(GameObject parent, params string[] paths) { foreach(string path in paths) text(parent, path); }

	static GameObject prefab(GameObject go) { return Engine.MakePrefab(go); }

	// Wires a script's empty public fields as the scene does: an object or component field to the
	// object of the field's name under root (the script's own object by default), a sound or a
	// picture to the placeholder of that name.
	public static T wire<T>(T script, GameObject root = null) where T : Component
	{
		// Only public instance fields are looked at.
		foreach(FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// A field that already holds an object is left alone, so values set before wire stay
			// and values set after it overwrite.
			if(f.GetValue(script) as UnityEngine.Object != null) continue;
			// The lookup is by the field's name, under root if given, otherwise under the script's
			// own object.
			Transform t = (root ?? script.gameObject).transform.FindDeepChild(f.Name);
			// If nothing of that name is found, an object field stays empty; a component field
			// gets the first component on the found object that fits its type, or null if none
			// does.
			if(f.FieldType == typeof(GameObject) && t != null) f.SetValue(script, t.gameObject);
			else if(typeof(Component).IsAssignableFrom(f.FieldType) && t != null) f.SetValue(script, t.gameObject.components.FirstOrDefault(f.FieldType.IsInstanceOfType));
			else if(f.FieldType == typeof(AudioClip)) f.SetValue(script, Build.clip(f.Name));
			else if(f.FieldType == typeof(Sprite)) f.SetValue(script, Resources.Load<Sprite>("gui/" + f.Name));
		}
		// Returning the script lets callers wire and set fields in one expression.
		return script;
	}
}
