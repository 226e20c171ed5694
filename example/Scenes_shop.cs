// The host's part for the town (map 2): a shop, the capsule machine, the sell counters for things
// and for pets, the hair salon, and the café with its part-time job, its waitress and its piano.
// Each is a spot whose cs_action names the panel it opens; a shop's spot carries its cs_shop too.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public static void scene_akihabara()
	{
		people("bgm_town");
		shop("trigger_shop", new Vector3(-8, 0, 8), "shop", "konbini", "30001", "30002", "31002", "90008", "94001", "94301");
		shop("trigger_gachapon", new Vector3(-4, 0, 8), "gachapon", "gachapon", "92001");
		spot("trigger_sell", Build.obj("obj_sell", null, new Vector3(0, 0, 8)), "sell");
		spot("trigger_sellsq", Build.obj("obj_sellsq", null, new Vector3(4, 0, 8)), "sellsq");
		spot("trigger_hair", Build.obj("obj_salon", null, new Vector3(8, 0, 8)), "hair_player");
		spot("trigger_hair1", Build.obj("obj_salon1", null, new Vector3(10, 0, 8)), "hair_chara");
		cafe(new Vector3(0, 0, 20));
	}

	static cs_shop shop(string name, Vector3 at, string action, string shop_name, params string[] items)
	{
		cs_shop shop = spot(name, Build.obj("counter_" + shop_name, null, at), action).gameObject.AddComponent<cs_shop>();
		shop.shop_name = shop_name;
		items.CopyTo(shop.shop_array, 0);
		return shop;
	}

	// The café: cs_cafe above trigger_arubaito (the job's spot), the kitchen, the ingredients counter
	// (free during the job) and two tables in a row, each with its desk (where a guest asks for the
	// menu), its top and its order screen. The customers' waypoints stand beside the desks, the door
	// (wp_return) last, in the row. Outside the job the waitress serves the orders from her place
	// (her waypoint), and a piano stands there that anyone may try.
	static void cafe(Vector3 at)
	{
		cs_cafe cafe = Build.obj("obj_cafe", null, at, typeof(cs_cafe)).GetComponent<cs_cafe>();
		spot("trigger_arubaito", cafe.gameObject, "cafejob").stamina = 10;
		spot("spot_cafecook", Build.obj("obj_kitchen", cafe.gameObject, at + new Vector3(-6, 0, 0)), "cafecook");
		shop("trigger_cafe_shop", at + new Vector3(-9, 0, 0), "shop", "cafe", "30001", "30002", "31002");
		cafe.pf_customer = Chara.npc(null, Vector3.zero, true);
		cafe.wp_customer = Build.obj("wp_customer", cafe.gameObject, at);
		GameObject all_wp = Build.obj("all_wp", cafe.wp_customer);
		for(int i = 0; i < 2; i++)
		{
			Vector3 seat = at + new Vector3(5 + 4 * i, 0, 6);
			GameObject table = Build.obj("obj_table" + i, cafe.gameObject, seat);
			GameObject desk = Build.obj("trigger_2desk", table, seat);
			// The desk reaches 1.25 before and behind it, so the partner's seat point (1.25 before
			// and 0.9 left of it) finds the table as the player sits.
			Build.trigger(desk, new Vector3(1, 1, 2.5f));
			menu(desk, "cafe", 0);
			Build.obj("obj_spawn_top", table, seat + Vector3.up, typeof(cs_spawn_top)).GetComponent<cs_spawn_top>().array_id = i;
			GameObject screen = Build.obj("obj_screen", table, seat + new Vector3(0, 2, 1), typeof(cs_screen));
			Rig.ui(screen, "screen/text", typeof(Text));
			Rig.ui(screen, "screen/img", typeof(Image));
			Build.obj("wp" + i, all_wp, seat - new Vector3(0.7f, 0, 0));
		}
		Build.obj("wp_return", all_wp, at + new Vector3(-4, 0, 6));
		cs_npc waitress = Chara.npc(cafe.gameObject, at + new Vector3(2, 0, 2), false).GetComponent<cs_npc>();
		waitress.name = "obj_npc_waitress";
		waitress.behavior = "waitress";
		waitress.obj_wp = Build.obj("wp_waitress", cafe.gameObject);
		Build.obj("wp0", Build.obj("all_wp", waitress.obj_wp), waitress.transform.position);
		GameObject stool = Build.obj("trigger_sdesk", Build.obj("obj_piano", cafe.gameObject, at + new Vector3(-4, 0, 2)), at + new Vector3(-4, 0, 2));
		seat(stool);
		menu(stool, "pianotest", 0);
	}
}
