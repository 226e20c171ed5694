using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// The GUI root "gui_main": the state of the game, its rules, and the GUI methods other scripts call.
public class cs_main : MonoBehaviour
{
	// The player. The day, the money and the stamina are kept here too.
	public class class_player
	{
		public int gfref = 0, mode = 2, money = 10000, stamina = 100, hp = 0, rent = 0, daycount = 1;
		public float timecount = 8f, bscale = 0f;
		public string pname = string.Empty, pillow = "90201", hair = "short", hcolor = "brown", ecolor = "blue", emotion = "std";
		public int eyes = 4, mouth = 0;
		public string[] equip = new string[] { "11008", "10007", "71011", "72001", "80004", "60003", "0", "0", "0", "0", "0", "0" };
		public int[] grades = new int[7];
		public int[] limits = new int[5];
		// Skill levels, in the order of skill_names.
		public int[] skills = new int[6];
		public List<string> photo = new List<string>();
	}

	// A character: 1..7 the story girls (1 ayano, 2 saki), 8 the pillow, 9 the custom partner.
	public class class_girl
	{
		public string name = string.Empty, hair = "short", hcolor = "brown", ecolor = "blue", emotion = "std", message = string.Empty;
		// An empty reqfood means the partner asks for no food.
		public string reqfood = string.Empty;
		public int eyes = 4, mouth = 0, kissready = 0;
		public float bscale = 0f, food = 80f, drink = 80f, dayscore = 0f, score = 0f;
		public string[] equip = f_zeros(12);
		// The default outfit, put on again each morning.
		public string[] bequip = f_zeros(12);
		public int[] grades = new int[7];
		public int[] skillreq = new int[6];
	}

	// The bag, the house places and their racks (racks[i] belongs to house[i]), and the ema stand.
	public class class_storage
	{
		public string[] inventory = f_zeros(20);
		public string[] house = f_zeros(10);
		public string[] ema = f_zeros(12);
		public class_rack[] racks = f_new_array<class_rack>(10);
	}

	// 0 is the wardrobe, 1 the bed, 2 the table; the others follow their furniture.
	public class class_rack
	{
		public string[] items = f_zeros(20);
	}

	public class class_sett
	{
		public string lang = "en", langfull = "English";
		public int music = 1, aratio = 0;
		public float sensitivity = 1f, scroll = 1f;
		// The item of each ending, "0" until it is reached.
		public string[] achievements = f_zeros(9);
	}

	// data[0] "99701" is the premium card and data[1] "99702" the money card; a new game has neither.
	public class class_prem
	{
		public string[] data = new string[] { "0", "0" };
	}

	public static GameObject gui_ref;
	public static string gui_state = "disable";

	public static class_player player = new class_player();
	public static class_girl[] girls = f_new_array<class_girl>(10);
	public static class_storage storage = new class_storage();
	public static class_sett sett = new class_sett();
	public static class_prem prem = new class_prem();

	public static XmlDocument xml_system = f_load_xml("xml_system");
	public static XmlDocument xml_items = f_load_xml("xml_items");

	public static GameObject bench_spot, date_spot, walk_spot, npc_spot, interact_spot, chase_agent, action_details;

	public static int vr, kiss_counter, girls_count, rack_id;
	public static string req_action = string.Empty;
	public static string[] sell_array = new string[] { "0" };
	public static List<string> recipescafe = new List<string> { "33001", "33002", "33003" };
	public static float height_diff, shoe_diff;
	public static int total_poses = 12;

	// Capsules (920) do not stack: the hand opens a capsule by its whole id.
	public static string[] stack_allow = new string[] { "900", "930" };
	public static string[] zoom_allow = new string[] { "905", "90008" };
	// Items the game puts in the hand for a while (game, camera, study book, menu, chair).
	public static string[] inv_disallow = new string[] { "90000", "90002", "90004", "90007", "90009" };
	public static string[] recycle_disallow = new string[] { "100", "110", "120", "902", "997" };
	// Furniture goes to the house places only; shelf_disallow keeps other kinds off the shelves.
	public static string[] house_allow = new string[] { "940", "943", "944", "945", "947" };
	public static string[] shelf_disallow = new string[] { "100", "110", "120", "910" };
	public static string[] sit_disallow = new string[] { "90009" };
	// The spot actions that open a panel of cs_gui_inv, named as its kinds.
	static string[] inv_spots = new string[] { "shop", "gachapon", "gachapon1", "sell", "sellsq", "hair_player", "hair_chara", "wardrobe", "table", "fridge", "rackc", "racka", "rackb", "emastand", "house", "cooking", "cafecook", "recycle" };
	// The event spots, and the skill each trains: they ask first (their text is the action's), and
	// f_req_yes starts the event of the request named after the action.
	static string[] event_spots = new string[] { "wg", "hs", "100m", "arubaito", "cafejob" };
	static string[] event_skills = new string[] { "sports", "intimacy", "sports", null, "cooking" };
	public static string[] holds_onehand = new string[] { "pf_pillow", "obj_cola", "obj_taiyaki", "obj_crepe", "obj_icecream", "obj_phone" };

	public static bool mobile = false, debug = false;
	public static int bgm = 1;
	public static string version = "1.0";

	static string[] skill_names = new string[] { "arts", "science", "cooking", "social", "sports", "fashion" };
	static string[] girl_names = new string[] { "", "ayano", "saki", "yui", "mio", "rin", "nana", "kana" };

	public GameObject obj_player, obj_chara;
	public GameObject gui_btns, gui_title, gui_kiss, gui_piano, gui_details, gui_tl;
	public GameObject gui_inv, gui_hud, gui_vr, gui_stats, gui_info, gui_book;
	public Material mat_item;
	public Sprite spr_no_item;
	public TextAsset xml_hair;

	static string[] f_zeros(int n)
	{
		string[] a = new string[n];
		for(int i = 0; i < n; i++)
		{
			a[i] = "0";
		}
		return a;
	}

	static T[] f_new_array<T>(int n) where T : new()
	{
		T[] a = new T[n];
		for(int i = 0; i < n; i++)
		{
			a[i] = new T();
		}
		return a;
	}

	static XmlDocument f_load_xml(string file)
	{
		XmlDocument xml = new XmlDocument();
		xml.LoadXml((Resources.Load(file) as TextAsset).text);
		return xml;
	}

	void OnEnable()
	{
		gui_ref = gameObject;
	}

	//==========================================================================
	// Rules

	public static void f_money_update(int delta)
	{
		// Money stays within 0..9999999; callers check the price before they pay.
		player.money = Mathf.Clamp(player.money + delta, 0, 9999999);
		f_hud_update();
	}

	public static void f_stamina_effect(int v)
	{
		// Stamina is a percentage, so the night's 20 is 20%.
		player.stamina = Mathf.Clamp(player.stamina + v, 0, 100);
		f_hud_update();
	}

	public static void f_intimacy_effect(float v)
	{
		// The partner's score (kiss above 100, ending from 150) and today's score move together.
		if(player.gfref == 0)
		{
			return;
		}
		class_girl g = girls[player.gfref];
		g.score = Mathf.Clamp(g.score + v, 0f, 200f);
		g.dayscore = Mathf.Clamp(g.dayscore + v, -20f, 20f);
		f_stat_alert((int)v, "score");
	}

	public static void f_skill_effect(string skill, int v)
	{
		int i = Array.IndexOf(skill_names, skill);
		if(i > -1)
		{
			player.skills[i] = Mathf.Clamp(player.skills[i] + v, 0, 100);
		}
		f_stat_alert(v, skill);
	}

	public static void f_grade_effect(int v)
	{
		// Today's class is slot weekday - 1, the slot the grades sheet shows last.
		player.grades[f_check_weekday() - 1] += v;
		f_stat_alert(v, "grade");
	}

	public static bool f_check_hungry(int threshold)
	{
		return girls[player.gfref].food < threshold || girls[player.gfref].drink < threshold;
	}

	public static int f_check_nude()
	{
		// 1 without an outfit (slot 5) or a swimsuit (9, 10); 2 when the top (slot 2) is bare too.
		string[] e = player.equip;
		int nude = 0;
		if(e[5] == "0" && e[9] == "0" && e[10] == "0")
		{
			nude = 1;
			if(e[2] == "0")
			{
				nude = 2;
			}
		}
		return nude;
	}

	public static int f_check_weekday()
	{
		// Day 1 is a Monday (1); Sunday is 7.
		int weekday = player.daycount % 7;
		if(weekday == 0)
		{
			weekday = 7;
		}
		return weekday;
	}

	public static void f_date_prepare()
	{
		// The spot is switched off while its event runs; the event's end switches it on again.
		if(date_spot != null && date_spot.GetComponent<cs_action>() != null)
		{
			date_spot.GetComponent<cs_action>().f_deactivate();
		}
		gui_ref.GetComponent<cs_main>().f_close_all();
	}

	public static void f_gui_restore()
	{
		gui_state = "none";
		cs_main main = gui_ref.GetComponent<cs_main>();
		main.gui_vr.SetActive(false);
		main.gui_hud.SetActive(true);
		f_hud_update();
		main.f_weekday_update();
	}

	public static void f_pillow_multiple()
	{
		// There are several pillows: the scene's pillow takes the look of the one held (player.pillow).
		GameObject obj_pillow = GameObject.Find("pf_pillow");
		XmlNode node_tex = xml_items.SelectSingleNode("/index/item[uid=" + player.pillow + "]/tex");
		if(obj_pillow != null && node_tex != null)
		{
			Renderer pillow_rend = obj_pillow.GetComponentInChildren<Renderer>();
			pillow_rend.material = gui_ref.GetComponent<cs_main>().mat_item;
			pillow_rend.material.SetTexture("_MainTex", Resources.Load(node_tex.InnerText) as Texture);
		}
	}

	static void f_hud_update()
	{
		if(gui_ref == null)
		{
			return;
		}
		cs_main main = gui_ref.GetComponent<cs_main>();
		main.gui_hud.transform.Find("gui_money/gui_text").GetComponent<Text>().text = player.money + " ¥";
		main.gui_hud.transform.Find("gui_stamina/gui_text").GetComponent<Text>().text = player.stamina + "%";
		main.gui_inv.GetComponent<cs_gui_inv>().gui_money.transform.Find("gui_text").GetComponent<Text>().text = player.money + " ¥";
	}

	static void f_stat_alert(int v, string kind)
	{
		if(v != 0 && cs_alerter.obj_ref != null)
		{
			cs_alerter.obj_ref.GetComponent<cs_alerter>().f_alert(v.ToString(), kind);
		}
	}

	// The event spot is switched on again and let go.
	public static void f_spot_release()
	{
		if(date_spot != null && date_spot.GetComponent<cs_action>() != null)
		{
			date_spot.GetComponent<cs_action>().f_activate();
		}
		date_spot = null;
	}

	public int f_check_luck(string what)
	{
		// Luck is the hat slot (equip[11]); 904 is the cursed hat.
		string luck = player.equip[11];
		if(luck == "0")
		{
			return 0;
		}
		if(what == "category")
		{
			return int.Parse(luck.Substring(0, 3));
		}
		return int.Parse(luck.Substring(0, 5));
	}

	public string f_check_hold(int who)
	{
		// 1 is the player, otherwise the partner; the held item's five-character id.
		string hold = player.equip[8];
		if(who != 1)
		{
			hold = girls[player.gfref].equip[8];
		}
		return hold.Split('/')[0];
	}

	public int f_check_pillow()
	{
		if(player.gfref == 8 && GameObject.Find("pf_pillow") != null)
		{
			return 1;
		}
		return 0;
	}

	public bool f_check_wet()
	{
		return obj_player != null && cs_weather.f_pos_wet(obj_player.transform.position);
	}

	public bool f_player_space(string mode)
	{
		// True when the partner already stands in her place beside the player.
		if(obj_chara == null)
		{
			return true;
		}
		Vector3 spot = obj_player.transform.position + obj_player.transform.right * 0.4f;
		return Vector3.Distance(obj_chara.transform.position, spot) < 0.1f;
	}

	public bool f_player_space_forward()
	{
		// True when something stands where the selfie camera goes, in front of the head.
		Transform head = obj_player.GetComponent<cs_body>().head_bone;
		return Physics.Linecast(head.position, head.position + obj_player.transform.forward * 0.7f, ~(1 << 8 | 1 << 11), QueryTriggerInteraction.Ignore);
	}

	public void f_request_food()
	{
		girls[player.gfref].reqfood = recipescafe[UnityEngine.Random.Range(0, recipescafe.Count)];
	}

	public void f_food_effect(string food, int n)
	{
		// Each bite or sip adds a fifth of the food's quality (its second part) to food, or drink for 300.
		string[] part = food.Split('/');
		float fill = 100f;
		if(part.Length > 1)
		{
			fill = int.Parse("0" + part[1]);
		}
		class_girl g = girls[player.gfref];
		if(food.Substring(0, 3) == "300")
		{
			g.drink = Mathf.Clamp(g.drink + fill / 5f * n, -50f, 150f);
		}
		else
		{
			g.food = Mathf.Clamp(g.food + fill / 5f * n, -50f, 150f);
		}
		if(gui_state == "stats_chara")
		{
			f_chara_stats();
		}
	}

	public void f_dinner_end()
	{
		// The plate is empty: the café table or the home table is cleared and the request is met.
		Transform spawn_top = null;
		if(bench_spot != null && bench_spot.name == "trigger_2desk")
		{
			spawn_top = bench_spot.transform.parent.Find("obj_spawn_top");
		}
		if(spawn_top != null)
		{
			cs_cafe.cafe_array[spawn_top.GetComponent<cs_spawn_top>().array_id] = "0";
			spawn_top.GetComponent<cs_spawn_top>().f_spawn_top();
		}
		else
		{
			storage.racks[2].items[0] = "0";
			f_spawn_rack(2);
		}
		girls[player.gfref].reqfood = string.Empty;
		cs_chara.behavior = "follow";
		gui_state = "none";
	}

	public int f_sell_price(string item)
	{
		int price = f_price(item);
		// The sell counter shows the price of what lies on it.
		if(gui_state == "sell")
		{
			gui_inv.GetComponent<cs_gui_inv>().gui_sell.transform.Find("cell_price").GetComponentInChildren<Text>().text = price + " ¥";
		}
		return price;
	}

	int f_price(string item)
	{
		// The price in xml_items, times the amount of a stack ("id/0/amount").
		string[] part = item.Split('/');
		XmlNode node_price = xml_items.SelectSingleNode("/index/item[uid=" + part[0] + "]/price");
		if(node_price == null)
		{
			return 0;
		}
		int amount = 1;
		if(part.Length > 2 && Array.IndexOf(stack_allow, item.Substring(0, 3)) > -1)
		{
			amount = int.Parse("0" + part[2]);
		}
		return int.Parse(node_price.InnerText) * amount;
	}

	public string f_gacha_open(string id)
	{
		return gui_inv.GetComponent<cs_gui_inv>().f_gacha_open(id);
	}

	public string f_weekday_update()
	{
		string lang = string.Empty;
		if(sett.lang != "en")
		{
			lang = "/" + sett.lang;
		}
		XmlNodeList names = xml_system.SelectNodes("index/item[uid='weekday']" + lang + "/text");
		if(names.Count < 7)
		{
			names = xml_system.SelectNodes("index/item[uid='weekday']/text");
		}
		string weekday = names[f_check_weekday() - 1].InnerText;
		string day = "日 " + player.daycount;
		if(player.mode == 2)
		{
			day += "/8";
		}
		gui_hud.transform.Find("gui_day/gui_text").GetComponent<Text>().text = day;
		gui_hud.transform.Find("gui_weekday/gui_text").GetComponent<Text>().text = weekday;
		return weekday;
	}

	//==========================================================================
	// GUI

	// Every panel closes and the plain HUD is left.
	public void f_close_all()
	{
		gui_hud.SetActive(true);
		cs_gui_btns btns = gui_btns.GetComponent<cs_gui_btns>();
		btns.gui_phone.SetActive(false);
		btns.gui_settings.SetActive(false);
		btns.gui_language.SetActive(false);
		btns.gui_save_load.SetActive(false);
		gui_btns.SetActive(false);
		gui_inv.GetComponent<cs_gui_inv>().f_inv_disappear();
		gui_inv.SetActive(false);
		gui_title.SetActive(false);
		gui_kiss.SetActive(false);
		gui_piano.SetActive(false);
		gui_details.SetActive(false);
		gui_tl.SetActive(false);
		gui_vr.SetActive(false);
		gui_stats.SetActive(false);
		gui_info.SetActive(false);
		gui_book.SetActive(false);
		transform.Find("gui_req").gameObject.SetActive(false);
		transform.Find("gui_announce").gameObject.SetActive(false);
		if(action_details != null)
		{
			Destroy(action_details);
			action_details = null;
		}
	}

	public void f_gui_simple()
	{
		gui_hud.SetActive(false);
		gui_btns.SetActive(false);
	}

	public void f_title_enable()
	{
		f_gui_simple();
		gui_title.SetActive(true);
		gui_title.GetComponent<cs_gui_title>().f_title_menu();
	}

	public void f_find_player()
	{
		obj_player = GameObject.Find("obj_player");
		// The title has its own menu (and camera, lock 6); in the game the HUD and the free camera
		// come back.
		if(!SceneManager.GetSceneByName("scene_start").isLoaded)
		{
			f_gui_restore();
			Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
		}
	}

	// Each event writes its own first value (HP, time, count or score) to the panel.
	public void f_vr_activate()
	{
		gui_hud.SetActive(false);
		gui_vr.SetActive(true);
	}

	void f_vr_text(string value, string label)
	{
		gui_vr.transform.Find("gui_text").GetComponent<Text>().text = value;
		gui_vr.transform.Find("gui_name").GetComponent<Text>().text = label;
	}

	public void f_hs_update(string value, string name)
	{
		f_vr_text(value, name);
	}

	public void f_hp_update(int delta)
	{
		player.hp = Mathf.Clamp(player.hp + delta, 0, 99);
		f_vr_text(player.hp.ToString(), "HP");
	}

	public void f_arubaito_update(int v)
	{
		f_vr_text(v.ToString(), cs_message.f_gui_string("score").ToUpper());
	}

	// The café job's score shows as the leaf job's does.
	public void f_arubaito1_update(int score)
	{
		f_arubaito_update(score);
	}

	public void f_ride_end(int kind)
	{
		// A ride shared with the partner: 2 for the carousel or swim ring, 3 for the roller coaster.
		f_intimacy_effect(kind);
		f_spot_release();
	}

	public void f_inv_success(string kind)
	{
		// Pets are sold at the same counter as other things ("sell").
		gui_state = kind == "sellsq" ? "sell" : kind;
		f_gui_simple();
		gui_inv.SetActive(true);
		gui_inv.GetComponent<cs_gui_inv>().f_inv_disappear();
		gui_inv.GetComponent<cs_gui_inv>().f_inv_appear(kind);
		f_hud_update();
	}

	// The toolbar's bag buttons: 1 the player's, otherwise the partner's. The camera frames the
	// body first (lock 1) and then opens the bag with f_inv_success.
	public void f_inv_btn(int who)
	{
		Camera.main.GetComponent<cs_camera>().f_camera_lock(1, who == 1 ? obj_player : obj_chara);
	}

	// The toolbar's stats buttons, as the bag's: the camera frames the player, the partner or the
	// pillow partner (lock 11) and then shows the stats with f_stats_success.
	public void f_stats_btn(int who)
	{
		Camera.main.GetComponent<cs_camera>().f_camera_lock(11, who == 1 ? obj_player : f_check_pillow() == 1 ? GameObject.Find("pf_pillow") : obj_chara);
	}

	// The panels' close button, the stats' too. An unbought hairstyle goes back to the kept one, a
	// dish left on the table is the partner's dinner, and the café job keeps its own HUD.
	public void f_inv_close()
	{
		if(gui_state.StartsWith("hair"))
		{
			(gui_state == "hair_chara" ? obj_chara : obj_player).GetComponent<cs_customize>().f_hair_rebuild();
		}
		bool dinner = gui_state == "table" && storage.racks[2].items[0] != "0" && obj_chara != null;
		gui_inv.GetComponent<cs_gui_inv>().f_inv_disappear();
		gui_inv.SetActive(false);
		gui_info.SetActive(false);
		gui_stats.SetActive(false);
		Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
		if(vr == 5)
		{
			gui_state = "nogui";
			return;
		}
		f_gui_restore();
		if(dinner)
		{
			gui_state = "eat";
		}
	}

	// The sell counter's button: what lies on it is paid at its price.
	public void f_sell()
	{
		if(sell_array[0] == "0")
		{
			return;
		}
		cs_sfx.f_gui_sfx("sfx_cash");
		f_money_update(f_price(sell_array[0]));
		sell_array[0] = "0";
		gui_inv.GetComponent<cs_gui_inv>().parent_right.transform.Find("pf_sell_cell").GetComponent<cs_inv_cell>().f_set_sprite("0");
		f_sell_price("0");
	}

	public void f_stats_success(string kind)
	{
		gui_state = kind;
		f_gui_simple();
		gui_stats.SetActive(true);
		if(kind == "stats_player")
		{
			string text = cs_message.f_gui_string("stamina") + " : " + player.stamina + "%\n" + player.money + " ¥";
			for(int i = 0; i < skill_names.Length; i++)
			{
				text += "\n" + skill_names[i] + " : " + player.skills[i];
			}
			f_stats_text(player.pname, text);
		}
		else if(kind == "stats_chara")
		{
			f_chara_stats();
		}
	}

	public void f_pillow_stats()
	{
		f_stats_text(girls[8].name, cs_message.f_gui_string("score") + " : " + Mathf.FloorToInt(girls[8].score));
	}

	public void f_chara_stats()
	{
		class_girl g = girls[player.gfref];
		f_stats_text(g.name, cs_message.f_gui_string("score") + " : " + Mathf.FloorToInt(g.score) + "\nfood : " + Mathf.FloorToInt(g.food) + "\ndrink : " + Mathf.FloorToInt(g.drink));
	}

	void f_stats_text(string header, string text)
	{
		gui_stats.transform.Find("gui_header/gui_text").GetComponent<Text>().text = header;
		gui_stats.transform.Find("gui_text").GetComponent<Text>().text = text;
	}

	public void f_infobox(GameObject cell)
	{
		// The item's id and price, at the place the cell keeps for it; an empty cell closes it.
		cs_inv_cell inv_cell = cell.GetComponent<cs_inv_cell>();
		gui_info.SetActive(inv_cell.cell_value != "0");
		gui_info.GetComponent<RectTransform>().anchoredPosition = inv_cell.info_pos;
		gui_info.transform.Find("gui_text").GetComponent<Text>().text = inv_cell.cell_value.Split('/')[0] + "\n" + f_price(inv_cell.cell_value) + " ¥";
	}

	public void f_slot_change(string slot, string value)
	{
		// The body shown in the inventory puts on what its slot now holds.
		GameObject body = obj_player;
		if(gui_state == "inv_chara")
		{
			body = obj_chara;
		}
		if(slot == "900")
		{
			body.GetComponent<cs_clothes>().f_change_hold(value.Split('/')[0]);
		}
		else if(slot == "903")
		{
			body.GetComponent<cs_clothes>().f_change_acc(value);
		}
		else
		{
			body.GetComponent<cs_clothes>().f_clothes_update();
		}
	}

	public void f_spawn_rack(int id)
	{
		// The house place id shows its items again (house_array's obj_spawn_top children).
		GameObject house_array = GameObject.Find("house_array");
		if(house_array == null)
		{
			return;
		}
		foreach(Transform child in house_array.transform)
		{
			if(child.name.Contains("obj_spawn_top") && child.GetComponent<cs_spawn_top>().array_id == id)
			{
				child.GetComponent<cs_spawn_top>().f_spawn_top();
			}
		}
	}

	public void f_house_lock()
	{
		// A two-level piece (944) also takes the next place, so that place's cell is locked.
		foreach(Transform child in gui_inv.GetComponent<cs_gui_inv>().gui_house.transform)
		{
			if(child.name.Contains("pf_house_cell"))
			{
				cs_inv_cell cell = child.GetComponent<cs_inv_cell>();
				cell.cell_lock = 0;
				if(cell.cell_ref > 0 && storage.house[cell.cell_ref - 1].StartsWith("944"))
				{
					cell.cell_lock = 1;
				}
				cell.f_set_sprite(cell.cell_value);
			}
		}
	}

	public void f_book_open(string book)
	{
		// gui_book holds the books: book_menu, book_recipes and book_ema.
		gui_book.SetActive(true);
		foreach(Transform child in gui_book.transform)
		{
			child.gameObject.SetActive(child.name == book);
		}
	}

	public void f_hold_update()
	{
		// Hands are free on the bicycle and in the ending; otherwise the held item is shown.
		if(obj_player == null)
		{
			return;
		}
		if(cs_body.sit_state == 57 || cs_body.sit_state == 13)
		{
			obj_player.GetComponent<cs_clothes>().f_change_hold("0");
		}
		else
		{
			obj_player.GetComponent<cs_clothes>().f_restore_hold();
		}
	}

	public void f_obtain_simple(string id)
	{
		// The item goes to the bag with its alert, and the player is free again.
		cs_gui_inv.f_find_empty(id);
		cs_alerter.obj_ref.GetComponent<cs_alerter>().f_alert(id, "item");
		Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
		f_gui_restore();
	}

	public void f_triggers_reset()
	{
		f_spot_release();
		bench_spot = null;
		walk_spot = null;
		interact_spot = null;
	}

	//==========================================================================
	// The player's use of a spot: cs_body keeps the spot touched in interact_spot, and a click on
	// it comes here. Its cs_action says what it does; an NPC's head dummy starts a talk.

	public void f_action(GameObject spot)
	{
		cs_npc npc = spot.GetComponentInParent<cs_npc>();
		cs_action act = spot.GetComponent<cs_action>();
		if(npc != null)
		{
			f_npc_talk(npc, act.message);
		}
		else if(act.action == "obtain")
		{
			// A drop, a shell or a pet goes to the bag; limits[0] counts the day's finds.
			if(cs_gui_inv.f_find_empty(act.obtain) < 0)
			{
				cs_message.f_gui_message("invfull");
				return;
			}
			player.limits[0]++;
			cs_alerter.obj_ref.GetComponent<cs_alerter>().f_alert(act.obtain, "item");
			interact_spot = null;
			act.f_destroy();
			// A tree's fruit leaves its slot empty to grow again.
			if(spot.GetComponent<cs_fruit>() != null)
			{
				spot.GetComponent<cs_fruit>().f_fruit_update("0");
			}
		}
		else if(Array.IndexOf(inv_spots, act.action) > -1)
		{
			// A shop, the salon or a place at home opens its panel; a home place's rack is the
			// house place it stands on. The salon's camera frames its chair (trigger_hair).
			cs_spawn_top place = spot.GetComponentInParent<cs_spawn_top>();
			rack_id = place == null ? 0 : place.array_id;
			if(act.action.StartsWith("hair"))
			{
				Camera.main.GetComponent<cs_camera>().f_camera_lock(2, spot);
			}
			f_inv_success(act.action);
		}
		else if(act.action == "bed")
		{
			// The bed's shelf, with btn_sleep (f_sleep).
			rack_id = 1;
			f_inv_success("bed");
		}
		else if(act.action == "grades")
		{
			gui_btns.GetComponent<cs_gui_btns>().f_activate("grades");
		}
		else if(Array.IndexOf(event_spots, act.action) > -1 && vr == 0)
		{
			// As at the menu spots (cs_trigger_menu), an event costing more stamina than is left
			// is refused.
			if(act.stamina > player.stamina)
			{
				cs_message.f_gui_message("tootired");
				return;
			}
			date_spot = spot;
			req_action = act.action + "req";
			cs_message.f_event_req(act.action, act.stamina, event_skills[Array.IndexOf(event_spots, act.action)], null);
		}
		else if(act.action == "ufo" && vr == 0)
		{
			// The claw machine: its panel buys credits and works the crane, framed by the camera.
			gui_state = "ufo";
			f_gui_simple();
			GameObject ufo = spot.GetComponentInParent<cs_ufo>().gameObject;
			transform.Find("gui_ufo").gameObject.SetActive(true);
			transform.Find("gui_ufo").GetComponent<cs_gui_ufo>().f_activate(ufo);
			Camera.main.GetComponent<cs_camera>().f_zoom_spot(ufo);
		}
		else if(act.action == "tennis" && vr == 0 && obj_chara != null && obj_chara.activeInHierarchy)
		{
			// The court: the partner plays (cs_behavior) and the player holds the racket, until the
			// next click.
			cs_chara.behavior = cs_chara.behavior == "tennis" ? "follow" : "tennis";
		}
	}

	// The NPC stops and turns to the player (cs_npc, gui_state "npcgirl") and says her message. A
	// classmate is asked along when the player has no partner; the answer ends the talk.
	void f_npc_talk(cs_npc npc, string message)
	{
		npc.f_npc_disable();
		interact_spot = npc.obj_h_dummy;
		npc_spot = npc.obj_h_dummy;
		gui_state = "npcgirl";
		if(npc.GetComponent<cs_ref>() != null && player.gfref == 0)
		{
			cs_message.f_gui_message(message);
			req_action = "invitereq";
			cs_message.f_gui_req("npcinvite", 2);
		}
		else
		{
			cs_message.f_gui_req(message, 1);
		}
	}

	// Invited, she becomes the partner (cs_npc.f_npc_chara); otherwise she goes on her way.
	void f_npc_end(bool invited)
	{
		cs_npc npc = interact_spot.GetComponentInParent<cs_npc>();
		interact_spot = null;
		npc_spot = null;
		f_gui_restore();
		if(invited)
		{
			player.gfref = npc.GetComponent<cs_ref>().ref_id;
			npc.f_npc_chara();
		}
		else
		{
			npc.StartCoroutine(npc.f_npc_restore());
		}
	}

	//==========================================================================
	// The day: a game hour passes in a minute while the player is about. The school bell rings at
	// 9 and 11, and at 8 pm the night comes.

	void Update()
	{
		if(obj_player == null || cs_loader.load_kind != string.Empty || vr != 0 || gui_state == "disable" || gui_state == "exit" || gui_state == "final" || gui_state == "rent")
		{
			return;
		}
		float hour = player.timecount;
		player.timecount += Time.deltaTime / 60f;
		GameObject npc_creator = GameObject.Find("npc_creator");
		if(npc_creator != null && hour < 9f && player.timecount >= 9f)
		{
			npc_creator.GetComponent<cs_npc_create>().f_school_start(true);
		}
		if(npc_creator != null && hour < 11f && player.timecount >= 11f)
		{
			npc_creator.GetComponent<cs_npc_create>().f_school_end();
		}
		if(player.timecount >= 20f)
		{
			f_sleep();
		}
		// An event's result banner stays until it has gone or is clicked away, and an event that
		// has ended gives way to the plain HUD once its banner has gone.
		GameObject announce = transform.Find("gui_announce").gameObject;
		if(gui_state == "announce" && Input.GetKeyDown("mouse 0"))
		{
			announce.SetActive(false);
		}
		if(!announce.activeSelf && (gui_state == "announce" || gui_state == "none" && gui_vr.activeSelf))
		{
			f_close_all();
			f_gui_restore();
		}
		// On a date, a click while the kiss window is open starts the kiss (cs_gui_kiss).
		if(gui_state == "date" && kiss_counter > 1 && Input.GetKeyDown("mouse 0"))
		{
			gui_state = "kiss";
			gui_kiss.SetActive(true);
		}
	}

	// Standing up from a date, and the claw machine's close button: the view, the HUD and the spot
	// come back.
	public void f_spot_close()
	{
		transform.Find("gui_ufo").gameObject.SetActive(false);
		Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
		Camera.main.GetComponent<cs_camera>().f_zoom_disable();
		f_gui_restore();
		f_spot_release();
	}

	// btn_sleep of the bed's shelf, and 8 pm: cs_loader runs the night.
	public void f_sleep()
	{
		cs_loader.load_kind = "day";
	}

	//==========================================================================
	// New game

	public void f_newgame_reset()
	{
		player = new class_player();
		girls = f_new_array<class_girl>(10);
		// The story girls keep their names (the achievements show them), looks, lines and school
		// outfits in every mode, since they are the classmates at school in every mode.
		string[] hairs = new string[] { "long", "ponytail", "2tail", "short", "braid", "medium", "2bun" };
		string[] colors = new string[] { "black", "brown", "pink", "blue", "red", "yellow", "aqua" };
		for(int i = 1; i < girl_names.Length; i++)
		{
			class_girl g = girls[i];
			g.name = girl_names[i];
			g.hair = hairs[i - 1];
			g.hcolor = colors[i - 1];
			g.eyes = i;
			g.message = "npcschool-gen" + (1 + i % 3);
			g.bequip = new string[] { "11008", "10007", "7000" + i, "72006", "80001", "60002", "0", "0", "0", "0", "0", "0" };
			g.equip = (string[])g.bequip.Clone();
		}
		// The new-game partner starts dressed as the player does.
		girls[9].bequip = (string[])player.equip.Clone();
		girls[9].equip = (string[])player.equip.Clone();
		storage = new class_storage();
		storage.inventory[0] = "30001";
		storage.inventory[1] = "31002";
		vr = 0;
		kiss_counter = 0;
		girls_count = 0;
		rack_id = 0;
		bench_spot = null;
		date_spot = null;
		walk_spot = null;
		interact_spot = null;
		chase_agent = null;
		sell_array = new string[] { "0" };
	}

	// The story mode's own data: each story girl's skill requirement and the pillow's name.
	public void f_chara_build()
	{
		for(int i = 1; i < 8; i++)
		{
			girls[i].skillreq[i % 6] = 10;
		}
		girls[8].name = cs_message.f_gui_string("dakimakura");
	}

	//==========================================================================
	// The request window (gui_req): btn_yes calls f_req_yes, btn_no and btn_ok call f_req_no.

	public void f_req_yes()
	{
		transform.Find("gui_req").gameObject.SetActive(false);
		string action = req_action;
		req_action = string.Empty;
		if(action == "quitreq")
		{
			Application.Quit();
			return;
		}
		// The VR battle and the leaf job pay their own stamina; the other activities pay their
		// spot's cost here. The piano and the drawing give their skills when they end.
		if(Array.IndexOf(new string[] { "wgreq", "arubaitoreq" }, action) < 0 && date_spot != null && date_spot.GetComponent<cs_action>() != null)
		{
			f_stamina_effect(-date_spot.GetComponent<cs_action>().stamina);
		}
		if(action == "datereqfw")
		{
			// The date holds the seated kiss camera (lock 5), which cs_gui_kiss keeps for a kiss.
			gui_state = "date";
			f_gui_simple();
			cs_gui_kiss.kiss_mode = 1;
			if(player.gfref == 8)
			{
				cs_gui_kiss.kiss_mode = 3;
			}
			Camera.main.GetComponent<cs_camera>().f_camera_lock(5, null);
			f_intimacy_effect(2);
			f_skill_effect("social", 2);
		}
		else if(action == "mgrreq")
		{
			bench_spot.GetComponentInParent<cs_mgr>().f_activate();
		}
		else if(action == "rcreq")
		{
			bench_spot.GetComponentInParent<cs_cart>().cart_step = 1;
			Camera.main.GetComponent<cs_camera>().f_camera_lock(2, bench_spot);
		}
		else if(action == "wslidereq")
		{
			// The ring lets go (cs_wslide gives its collider and drag back at the end).
			bench_spot.GetComponent<SphereCollider>().enabled = false;
			bench_spot.transform.parent.GetComponent<Rigidbody>().drag = 0;
			bench_spot.transform.parent.GetComponent<Rigidbody>().angularDrag = 0;
			Transform splash = bench_spot.transform.parent.Find("ps_splash");
			if(splash != null)
			{
				splash.GetComponent<AudioSource>().Play();
			}
			Camera.main.GetComponent<cs_camera>().f_camera_lock(2, bench_spot);
		}
		else if(action == "kanjireq")
		{
			f_skill_effect("science", 2);
			f_grade_effect(4);
			f_spot_release();
		}
		else if(action == "drawreq")
		{
			gui_btns.GetComponent<cs_gui_btns>().f_activate("crayon");
		}
		else if(action == "pianoreq")
		{
			gui_state = "piano";
			gui_piano.SetActive(true);
		}
		else if(action == "cafejobreq")
		{
			f_date_prepare();
			date_spot.GetComponentInParent<cs_cafe>().f_event_start();
		}
		else if(action == "invitereq")
		{
			f_npc_end(true);
		}
		else if(action == "wgreq")
		{
			date_spot.GetComponentInParent<cs_wg>().f_wg_start();
		}
		else if(action == "hsreq")
		{
			date_spot.GetComponentInParent<cs_hideseek>().f_event_start();
		}
		else if(action == "100mreq")
		{
			date_spot.GetComponentInParent<cs_100m>().f_event_start();
		}
		else if(action == "arubaitoreq")
		{
			date_spot.GetComponentInParent<cs_arubaito>().f_event_start();
		}
	}

	public void f_req_no()
	{
		transform.Find("gui_req").gameObject.SetActive(false);
		if(gui_state == "npcgirl")
		{
			f_npc_end(false);
		}
	}
}
