// The host's part for the school and the shrine, and the spots the player uses: the NPC creator with
// its waypoints and NPC prefabs, the teacher, the pets and drops, the grades board, the shrine's
// props, the day-8 ending objects, and the bed's shelf at home.
using System;
using UnityEngine;
using UnityEngine.AI;

public static partial class Scenes
{
	// The school (map 0): classmates and visitors, the teacher (a patrol from 11), the grades board,
	// a bench, the pool with its shells and pets, a drop, and trigger_final for the day-8 ending.
	public static void scene_school()
	{
		people("bgm_school");
		cs_npc_create creator = npc_creator(0);
		creator.wp_class = waypoints("wp_class", new Vector3(0, 0, 10));
		creator.wp_sports = waypoints("wp_sports", new Vector3(20, 0, 10));
		track_100m(creator.wp_sports);
		creator.wp_sports_exit = waypoints("wp_sports_exit", new Vector3(20, 0, -10));
		foreach(GameObject wp in new[] { creator.wp_class, creator.wp_sports }) Build.obj("wp_teacher", wp, wp.transform.position + new Vector3(0, 0, 6));
		Build.obj("obj_chalk1", creator.wp_class).SetActive(false);
		Build.obj("obj_chalk2", creator.wp_class).SetActive(false);
		GameObject teacher = Chara.npc(creator.wp_class, new Vector3(0, 0, 16), false);
		teacher.name = "npc_teacher";
		teacher.GetComponent<cs_npc>().obj_wp = creator.wp_class;
		teacher.GetComponent<cs_npc>().behavior = "teacher1";
		teacher.GetComponent<cs_npc>().npc_name = "sensei";
		teacher.SetActive(false);
		GameObject bench = Build.obj("trigger_bench", null, new Vector3(-4, 0, 4));
		seat(bench);
		creator.sunday_spot = Build.obj("sunday_spot", bench, bench.transform.position);
		Build.obj("items", creator.sunday_spot).SetActive(false);
		spot("trigger_grades", Build.obj("obj_board", null, new Vector3(3, 0, 3)), "grades");
		// A desk in the classroom and its study spot (cs_trigger_menu "kanji").
		GameObject desk = Build.obj("trigger_desk", null, new Vector3(-3, 0, 10));
		seat(desk);
		menu(desk, "kanji", 2);
		// The classroom's roof, over the class waypoints, the desk and the teacher's place.
		roof(new Vector3(0, 4, 12), new Vector3(12, 0.2f, 10));

		// The pool: swimming in obj_pool within swim_bounds, climbing out at the trigger_spot of a
		// trigger_swimup on each side.
		GameObject pool = Build.obj("obj_pool", null, new Vector3(0, 0.5f, -20));
		Build.trigger(pool, new Vector3(10, 2, 10));
		Build.trigger(Build.obj("swim_bounds", pool, pool.transform.position), new Vector3(10, 2, 10));
		for(int i = 0; i < 4; i++)
		{
			Vector3 side = Quaternion.Euler(0, i * 90, 0) * Vector3.forward;
			GameObject swimup = Build.obj("trigger_swimup" + (i + 1), pool, pool.transform.position + side * 4.5f);
			Build.trigger(swimup, Vector3.one);
			Build.obj("trigger_spot", swimup, pool.transform.position + side * 5.5f + Vector3.up * 0.1f);
		}
		pets(new Vector3(10, 0, -20));
		drops(new Vector3(6, 0, -16));

		GameObject final = Build.obj("trigger_final", null, new Vector3(0, 0, 30), typeof(BoxCollider));
		final.GetComponent<BoxCollider>().enabled = false;
		Build.obj("player_block", final).SetActive(false);
		Build.obj("mesh", Build.obj("pf_pillow", final), typeof(SkinnedMeshRenderer));
	}

	// The shrine (map 1): visitors after 9 (the bus before), the grounds' props, and the bonfire of
	// the day-8 ending.
	public static void scene_jinja()
	{
		people("bgm_jinja");
		cs_npc_create creator = npc_creator(1);
		// The visitors' third point stands before the bell, where a visitor rings its rope and prays.
		Transform pray = creator.wp_visitor.transform.Find("all_wp/wp2");
		pray.name = "wp_pray";
		pray.position = new Vector3(0, 0, 11);
		shrine_props();
		Build.obj("obj_bus", null, new Vector3(15, 0, 0));
		GameObject bonfire = Build.obj("bonfire", Build.obj("bonfire_parent", null, new Vector3(0, 0, 8)), new Vector3(0, 0, 8));
		Build.obj("fire_light", bonfire, typeof(Light), typeof(cs_bonfire));
		Build.obj("player_cspot", bonfire, new Vector3(0, 0, 7));
		Build.obj("mesh", Build.obj("pf_pillow", bonfire), typeof(SkinnedMeshRenderer));
		bonfire.SetActive(false);
	}

	// The grounds: a bush that bends as the player walks through (cs_tree), a lamp lit while she is
	// near (cs_light), the cherry tree that drops petals she kicks up (cs_petal_create, cs_petal), the
	// bell with its rope of four links (obj_suzu, cs_rope) and a balloon tied to its handle.
	static void shrine_props()
	{
		Build.trigger(Build.obj("obj_bush", null, new Vector3(-3, 0, 3), typeof(cs_tree)), Vector3.one);
		Build.obj("obj_lamp", null, new Vector3(3, 2, 3), typeof(Light), typeof(cs_light));
		GameObject petal = Build.obj("pf_petal", null, typeof(SkinnedMeshRenderer), typeof(Rigidbody), typeof(cs_petal));
		Build.trigger(petal, Vector3.one * 0.01f);
		Build.obj("obj_sakura", null, new Vector3(-6, 3, 8), typeof(cs_petal_create)).GetComponent<cs_petal_create>().pf_petal = Engine.MakePrefab(petal);
		cs_rope rope = Build.obj("obj_suzu", null, new Vector3(0, 4, 12), typeof(AudioSource), typeof(cs_rope)).GetComponent<cs_rope>();
		rope.GetComponent<AudioSource>().clip = Build.clip("sfx_bell");
		rope.link0 = Build.obj("link0", rope.gameObject, rope.transform.position);
		rope.link1 = Build.obj("link1", rope.link0, rope.transform.position + Vector3.down * 0.5f);
		rope.link2 = Build.obj("link2", rope.link1, rope.transform.position + Vector3.down * 1f);
		rope.link3 = Build.obj("link3", rope.link2, rope.transform.position + Vector3.down * 1.5f);
		GameObject handle = Build.obj("obj_handle", null, new Vector3(6, 1, 6));
		Build.obj("obj_balloon", null, handle.transform.position + Vector3.up, typeof(cs_balloon)).GetComponent<cs_balloon>().obj_handle = handle;
	}

	// The bed at home: a seat the player lies on, and its shelf (cs_action "bed").
	public static void bed(GameObject trigger_bed)
	{
		seat(trigger_bed);
		spot("trigger_sleep", trigger_bed, "bed");
	}

	// The player, the partner, the music and what the night looks up.
	static void people(string music)
	{
		Chara.player(null, Vector3.zero);
		Chara.partner(null, new Vector3(1, 0, 0), cs_main.player.gfref);
		bgm(music);
		night_parts();
	}

	// What the night looks up on every map: the house places (none here; the morning walks them)
	// and the night camera.
	static void night_parts()
	{
		Build.obj("house_array", null);
		GameObject cam_night = Build.obj("obj_cam_night", null, new Vector3(0, 2, -40), typeof(cs_cam_ctrl));
		Build.trigger(cam_night, Vector3.one);
		Build.obj("cam_pos", cam_night, new Vector3(0, 2.5f, -41));
	}

	// The creator with its girls, visitors and bell, the visitors' waypoints and the NPC prefabs:
	// visitors walk wp_visitor, classmates get their waypoints from the creator.
	static cs_npc_create npc_creator(int map)
	{
		cs_npc_create creator = Build.obj("npc_creator", null, new Vector3(0, 0, -5), typeof(cs_npc_create)).GetComponent<cs_npc_create>();
		creator.map = map;
		Build.obj("girls", creator.gameObject);
		Build.obj("visitors", creator.gameObject);
		Build.obj("obj_bell", creator.gameObject, typeof(AudioSource)).GetComponent<AudioSource>().clip = Build.clip("sfx_bell");
		creator.wp_visitor = waypoints("wp_visitor", new Vector3(-10, 0, 0));
		creator.pf_npc = Chara.npc(null, Vector3.zero, true);
		creator.pf_npc.GetComponent<cs_npc>().behavior = "visitor";
		creator.pf_npc.GetComponent<cs_npc>().obj_wp = creator.wp_visitor;
		creator.pf_npc_girl = Chara.npc(null, Vector3.zero, true, true);
		creator.pf_npc_girl.GetComponent<cs_npc>().behavior = "school";
		return creator;
	}

	// A waypoint set: all_wp with four points (a classmate n starts at point n) and the arrest spot.
	static GameObject waypoints(string name, Vector3 at)
	{
		GameObject wp = Build.obj(name, null, at);
		GameObject all = Build.obj("all_wp", wp);
		for(int i = 0; i < 4; i++) Build.obj("wp" + i, all, at + new Vector3(i * 2, 0, 0));
		Build.obj("arrest_spot", wp, at + new Vector3(0, 0, -3));
		return wp;
	}

	// A spot the player touches and clicks: a tag_action trigger with its cs_action.
	static cs_action spot(string name, GameObject parent, string action, string obtain = null)
	{
		GameObject go = Build.obj(name, parent, parent.transform.position, typeof(cs_action));
		Build.trigger(go, Vector3.one);
		go.tag = "tag_action";
		cs_action act = go.GetComponent<cs_action>();
		act.action = action;
		act.obtain = obtain;
		return act;
	}

	// A seat: a tag_bench trigger.
	static void seat(GameObject go)
	{
		Build.trigger(go, Vector3.one);
		go.tag = "tag_bench";
	}

	// A drop that shows after a while and falls (cs_drop), and shells of which one may show; each
	// is picked up at its trigger_obtain.
	static void drops(Vector3 at)
	{
		GameObject drop = Build.obj("obj_drop", null, at, typeof(SkinnedMeshRenderer), typeof(Rigidbody), typeof(cs_drop));
		drop.GetComponent<Renderer>().enabled = false;
		drop.GetComponent<Rigidbody>().isKinematic = true;
		spot("trigger_obtain", drop, "obtain", "92001");
		GameObject shells = Build.obj("obj_shells", null, at + new Vector3(4, 0, 0));
		for(int i = 0; i < 3; i++) spot("trigger_obtain", Build.obj("obj_shell" + i, shells, at + new Vector3(4 + i, 0, 0)), "obtain", "9301" + (1 + i % 2));
		shells.AddComponent<cs_drop>().kind = "shell";
	}

	// The pets' spawn point with its escape point, the walking pets and the pet worn on the head.
	static void pets(Vector3 at)
	{
		cs_sq_spawn spawn = Build.obj("sq_spawn", null, at, typeof(cs_sq_spawn)).GetComponent<cs_sq_spawn>();
		spawn.obj_escape = Build.obj("obj_escape", null, at + new Vector3(20, 0, 0)).transform;
		spawn.pf_sq_walk = pet("pf_sq_walk", "91001", typeof(NavMeshAgent), typeof(cs_sq));
		spawn.pf_sq_walkb = pet("pf_sq_walkb", "91003", typeof(NavMeshAgent), typeof(cs_sq));
		// Worn, a pet is on layer 2, which the camera's probes leave out.
		foreach(string id in new[] { "91001", "91003" })
		{
			GameObject worn = pet("o" + id, null, typeof(BoxCollider), typeof(cs_sq_simple));
			worn.layer = 2;
			Engine.AddResource("item/o" + id, worn);
		}
	}

	// A pet prefab: the body with its tail bones; a walking pet has its trigger_obtain.
	static GameObject pet(string name, string obtain, params Type[] parts)
	{
		GameObject go = Build.obj(name, null, typeof(Animator), typeof(AudioSource));
		foreach(Type t in parts) go.AddComponent(t);
		Build.obj("mesh_sq", go, typeof(SkinnedMeshRenderer));
		Build.obj("bone_tail.002", Build.obj("bone_tail.001", Build.obj("bone_tail", Build.obj("bone_sq", Build.obj("rig_sq", go)))));
		if(obtain != null) spot("trigger_obtain", go, "obtain", obtain);
		if(go.GetComponent<cs_sq_simple>() != null) go.GetComponent<cs_sq_simple>().pf_ico_alert = Chara.ico_alert();
		return Engine.MakePrefab(go);
	}
}
