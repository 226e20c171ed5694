// The host's part for the home: the places the player keeps things in (each a spot whose cs_action
// names its panel), the furniture that the house panel places (a rack, a fruit tree), the props and
// the cells of the house and recycle panels.
using UnityEngine;

public static partial class Scenes
{
	// Called by scene_apart once house_array's places exist. The places stand in a row; the fridge
	// and the kitchen are places 3 and 4 (their racks), the house panel furnishes places 5 to 9.
	public static void home(GameObject house_array)
	{
		int n = 0;
		foreach(Transform place in house_array.transform) place.position = new Vector3(-9 + 2 * n++, 0, 8);
		spot("spot_fridge", house_array.transform.Find("obj_spawn_top3").gameObject, "fridge");
		spot("spot_kitchen", house_array.transform.Find("obj_spawn_top4").gameObject, "cooking");
		spot("spot_wardrobe", Build.obj("obj_wardrobe", null, new Vector3(-8, 0, -4)), "wardrobe");
		spot("spot_ema", Build.obj("obj_ema_stand", null, new Vector3(-5, 0, -4)), "emastand");
		spot("spot_recycle", Build.obj("obj_trash", null, new Vector3(-2, 0, -6)), "recycle");
		spot("spot_house", Build.obj("obj_planner", null, new Vector3(2, 0, -6)), "house");
		// The low table: the partner sits at trigger_cspot, the player at the table itself.
		GameObject table = Build.obj("trigger_table", null, new Vector3(6, 0, -4));
		Build.trigger(table, new Vector3(2, 1, 2));
		Build.obj("trigger_cspot", table, new Vector3(6, 0, -3.5f));
		spot("spot_table", table, "table");

		GameObject rack = Build.obj("pf_94001", null);
		spot("spot_rack", rack, "racka");
		Engine.AddResource("item/pf_94001", Engine.MakePrefab(rack));
		GameObject fruit = Build.obj("pf_fruit", null, typeof(SkinnedMeshRenderer));
		spot("pf_item_obtain", fruit, "obtain", "32001");
		cs_fruit_spawn tree = Build.obj("pf_94301", null, typeof(cs_fruit_spawn)).GetComponent<cs_fruit_spawn>();
		tree.pf_fruit = Engine.MakePrefab(fruit);
		tree.spawn0 = Build.obj("spawn0", tree.gameObject, new Vector3(-0.5f, 2, 0));
		tree.spawn1 = Build.obj("spawn1", tree.gameObject, new Vector3(0, 2.3f, 0));
		tree.spawn2 = Build.obj("spawn2", tree.gameObject, new Vector3(0.5f, 2, 0));
		tree.color1 = "#7A9A3A";
		tree.color2 = "#E0402A";
		Engine.AddResource("item/pf_94301", Engine.MakePrefab(tree.gameObject));
	}

	// The home's props: the front door (cs_door), opened and closed by its spot (action "door") as
	// the player comes and goes, and opened again by anyone in its doorway while it closes; the wall
	// clock's hands; the sun (dir_light) and the stars on the ceiling that glow as it dims (cs_gitd);
	// a ball that sounds when hit hard.
	static void home_props()
	{
		GameObject door = Build.obj("obj_door", null, new Vector3(0, 0, -10), typeof(cs_door));
		Build.trigger(door, new Vector3(1.4f, 2, 1));
		spot("trigger_door", door, "door");
		GameObject clock = Build.obj("obj_clock", null, new Vector3(0, 2, 9), typeof(cs_clock));
		Build.obj("obj_arrow_hour", clock, clock.transform.position);
		Build.obj("obj_arrow_minute", clock, clock.transform.position);
		Build.obj("dir_light", null, typeof(Light));
		Build.obj("obj_stars", null, new Vector3(0, 3, 0), typeof(SkinnedMeshRenderer), typeof(cs_gitd));
		GameObject ball = Build.obj("obj_ball", null, new Vector3(-2, 0.2f, 5), typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource), typeof(cs_ball), typeof(cs_bounce_sfx));
		ball.GetComponent<AudioSource>().clip = Build.clip("sfx_ball");
	}

	// The panels' own cells: gui_house has a cell for each house place 5 to 9, which takes
	// furniture, and the bag's 20; gui_recycle has the bin (slot 999).
	public static void inv_cells(cs_gui_inv inv)
	{
		for(int i = 0; i < 26; i++)
		{
			cs_inv_cell cell = Object.Instantiate(inv.pf_inv_cell).GetComponent<cs_inv_cell>();
			cell.name = i < 5 ? "pf_house_cell" : "pf_inv_cell";
			cell.transform.SetParent((i < 25 ? inv.gui_house : inv.gui_recycle).transform, false);
			cell.cell_ref = i < 5 ? i + 5 : i - 5;
			if(i < 5) cell.cell_slot = new[] { "940", "943", "944", "945", "947" };
			if(i == 25) cell.cell_slot = new[] { "999" };
		}
	}
}
