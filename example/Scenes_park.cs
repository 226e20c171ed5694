// The host's part for the park (the fair: spr_park, bgm_fair) and the activity spots elsewhere: the
// date bench, the rides, the playground, the claw machine, the VR battle, hide and seek, the leaf
// job, the tennis court and the piano; the 100 m track at school, the desk's PC at home, and the claw
// machine's panel on gui_main.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;

public static partial class Scenes
{
	// Everything stands under "park".
	public static void scene_park()
	{
		GameObject park = Build.obj("park", null);
		Chara.player(null, Vector3.zero);
		Chara.partner(park, new Vector3(1, 0, 0), cs_main.player.gfref);
		bgm("bgm_park");
		night_parts();
		GameObject bench = Build.obj("trigger_bench", park, new Vector3(-6, 0, 0));
		Build.trigger(bench, new Vector3(2.5f, 1, 1)).gameObject.tag = "tag_bench";
		menu(bench, "date", 10);
		if(cs_main.player.gfref == 8) pillow(bench, bench.transform.position - Vector3.right * 0.8f);
		merry_go_round(new Vector3(20, 0, 0));
		roller_coaster(new Vector3(0, 0, 30));
		water_slide(new Vector3(-20, 5, 30));
		ferris_wheel(new Vector3(40, 0, -40));
		playground(new Vector3(-40, 0, -20));
		claw_machine(new Vector3(0, 0, -40));
		vr_arena(new Vector3(30, 0, 30));
		hide_and_seek(new Vector3(-10, 0, -30));
		leaf_job(new Vector3(10, 0, -30));
		tennis_court(new Vector3(0, 0, 60));
		piano(new Vector3(-20, 0, 0));
	}

	// A menu spot under a trigger_menu at a seat: clicked there, it asks for its action (cs_trigger_menu).
	static void menu(GameObject seat, string action, int stamina)
	{
		Vector3 at = seat.transform.position + Vector3.up;
		GameObject go = Build.obj("obj_" + action, Build.obj("trigger_menu", seat, at), at, typeof(cs_action), typeof(cs_trigger_menu));
		Build.trigger(go, Vector3.one);
		go.GetComponent<cs_action>().stamina = stamina;
		go.GetComponent<cs_trigger_menu>().action = action;
	}

	// The pillow partner on a seat (layer 13, which the camera sees through): its lap bones, the
	// kiss trigger, the spot that picks it up.
	static void pillow(GameObject seat_at, Vector3 at)
	{
		GameObject go = Build.obj("pf_pillow", seat_at, at, typeof(Rigidbody), typeof(BoxCollider));
		go.layer = 13;
		go.GetComponent<Rigidbody>().isKinematic = true;
		Build.obj("mesh_pillow", go, typeof(SkinnedMeshRenderer));
		GameObject prig = Build.obj("prig", go);
		Build.obj("pbone.002", prig);
		Build.obj("pbone.003", Build.obj("pbone.001", prig));
		Build.obj("trigger_pillow", go).SetActive(false);
		spot("trigger_obtain", go, "obtain", cs_main.player.pillow);
		cs_pillow p = go.AddComponent<cs_pillow>();
		p.pf_ico_alert = Chara.ico_alert();
		p.spot = seat_at;
	}

	// Six horses round the turning platform, each a seat, the ride's menu at the first, and the
	// platform's trigger that carries loose things.
	static void merry_go_round(Vector3 at)
	{
		GameObject mgr = Build.obj("obj_mgr", null, at, typeof(cs_mgr));
		GameObject horses = Build.obj("horses", mgr, at);
		for(int i = 0; i < 6; i++)
		{
			Vector3 p = at + Quaternion.Euler(0, i * 60, 0) * Vector3.forward * 3;
			seat(Build.obj("trigger_horse", Build.obj("obj_horse" + i, horses, p), p));
		}
		menu(horses.transform.Find("obj_horse0/trigger_horse").gameObject, "mgr", 10);
		Build.trigger(Build.obj("trigger_mgr", mgr, at, typeof(cs_mgr_trigger)), new Vector3(8, 1, 8));
	}

	// The rail's waypoints (the lift, the top, the drop, back to the station), the cart with its
	// seat for two and the ride's menu, and the ride's end at the station (cs_wslide).
	static void roller_coaster(Vector3 at)
	{
		GameObject rc = Build.obj("obj_rc", null, at);
		GameObject rail = Build.obj("rc_rail", rc, at);
		Vector3[] wp = { new Vector3(0, 4, 8), new Vector3(0, 6, 12), new Vector3(0, 1, 20), new Vector3(8, 1, 10), Vector3.zero };
		for(int i = 0; i < wp.Length; i++) Build.obj("wp" + i, rail, at + wp[i]);
		GameObject seat_rc = Build.obj("trigger_rc", Build.obj("obj_seat", Build.obj("obj_cart", rc, at, typeof(cs_cart)), at), at);
		Build.trigger(seat_rc, new Vector3(2, 1, 2)).gameObject.tag = "tag_bench";
		menu(seat_rc, "rc", 10);
		Build.trigger(Build.obj("trigger_station", rc, at, typeof(cs_wslide)), new Vector3(3, 2, 3));
	}

	// A swim ring held at the top of the slide with its seat, splash and the slide's menu, and the
	// slide's end below (cs_wslide).
	static void water_slide(Vector3 at)
	{
		GameObject ring = Build.obj("obj_swimring", null, at, typeof(Rigidbody), typeof(Buoyancy));
		ring.GetComponent<Rigidbody>().isKinematic = true;
		ring.GetComponent<Rigidbody>().drag = 3;
		GameObject seat_ring = Build.obj("trigger_swimring2", ring, at, typeof(SphereCollider));
		seat_ring.GetComponent<SphereCollider>().isTrigger = true;
		seat_ring.tag = "tag_bench";
		Build.obj("ps_splash", ring, at, typeof(ParticleSystem), typeof(AudioSource)).GetComponent<AudioSource>().clip = Build.clip("sfx_splash");
		menu(seat_ring, "wslide", 10);
		Build.trigger(Build.obj("trigger_slide_end", null, at + new Vector3(0, -5, 20), typeof(cs_wslide)), new Vector3(4, 2, 4));
	}

	// The wheel turns its 16 anchors 30 round; each cabin follows one with its doors, its trigger
	// and its seat; the entrance with its gates and return spots stands at the lowest cabin.
	static void ferris_wheel(Vector3 at)
	{
		GameObject fw = Build.obj("obj_fw", null, at);
		GameObject wheel = Build.obj("fw_wheel", fw, at + Vector3.up * 30, typeof(cs_fw));
		GameObject cabins = Build.obj("cabins", fw, at);
		for(int i = 0; i < 16; i++)
		{
			Vector3 p = wheel.transform.position + Quaternion.Euler(i * 22.5f, 0, 0) * Vector3.down * 30;
			Build.obj("anchor" + i, wheel, p);
			GameObject cabin = Build.obj("obj_cabin" + i, cabins, p);
			Build.obj("obj_fw_door", cabin, p);
			Build.obj("obj_fw_door1", cabin, p);
			Build.trigger(Build.obj("trigger_cabin", cabin, p, typeof(cs_fw_trigger)), new Vector3(2, 2, 2));
			GameObject seat_fw = Build.obj("trigger_fw", cabin, p);
			seat(seat_fw);
			Build.obj("trigger_cspot", seat_fw, p + Vector3.right * 0.5f);
		}
		GameObject entrance = Build.obj("obj_entrance", cabins, at, typeof(AudioSource), typeof(cs_fw_gates));
		entrance.GetComponent<AudioSource>().clip = Build.clip("sfx_gate");
		for(int i = 1; i < 5; i++) Build.obj("gate" + i, entrance, at);
		Build.obj("return_spot1", entrance, at + new Vector3(2, 0, -2));
		Build.obj("return_spot2", entrance, at + new Vector3(-2, 0, -2));
		Rig.wire(entrance.GetComponent<cs_fw_gates>());
	}

	// Two swings side by side, the see-saw's two seats facing each other, the rodeo horse on its
	// spring and the bicycle.
	static void playground(Vector3 at)
	{
		GameObject swing = Build.obj("obj_swing", null, at);
		GameObject saw = Build.obj("obj_saw", null, at + Vector3.right * 6);
		for(int i = 0; i < 2; i++)
		{
			string anchor = i == 0 ? "anchor" : "anchor1";
			Vector3 p = at + Vector3.right * 1.5f * i;
			seat(Build.obj("trigger_swing", Build.obj("obj_buranko1", Build.obj(anchor, swing, p), p, typeof(Rigidbody)), p));
			p = saw.transform.position + Vector3.forward * (3 * i - 1.5f);
			GameObject end = Build.obj(anchor, saw, p);
			end.transform.rotation = Quaternion.Euler(0, 180 * i, 0);
			seat(Build.obj("trigger_saw", end, p));
		}
		seat(Build.obj("trigger_rhorse", Build.obj("obj_rhorse", null, at + Vector3.right * 12, typeof(Rigidbody)), at + Vector3.right * 12));
		bicycle(at + Vector3.right * 18);
	}

	// The bicycle: its seat, its pedals on their axis and bones, two wheels and the handlebar, and
	// the rolling sound, which loops; both wheels' meshes turn with the front one.
	static void bicycle(Vector3 at)
	{
		GameObject bike = Build.obj("obj_bicycle", null, at, typeof(Rigidbody), typeof(cs_bicycle));
		seat(Build.obj("trigger_bicycle", bike, at));
		GameObject axis = Build.obj("pedal_axis", bike, at);
		GameObject rig = Build.obj("rig_bicycle", bike, at);
		foreach(string side in new[] { "left", "right" })
		{
			Build.obj("pedal_" + side, axis, at);
			Build.obj("pedal_bone_" + side, rig, at);
		}
		foreach(string name in new[] { "seat", "centerOfMass", "steeringWheelMesh" }) Build.obj(name, bike, at);
		AudioSource rolling = Build.obj("audio_src", bike, typeof(AudioSource)).GetComponent<AudioSource>();
		rolling.clip = Build.clip("sfx_bicycle");
		rolling.loop = true;
		cs_bicycle b = Rig.wire(bike.GetComponent<cs_bicycle>());
		b.wheelMeshes = new[] { Build.obj("wheel_front", bike, at), Build.obj("wheel_rear", bike, at) };
		b.wheelColliders = new[] { Build.obj("collider_front", bike, at, typeof(WheelCollider)).GetComponent<WheelCollider>(), Build.obj("collider_rear", bike, at, typeof(WheelCollider)).GetComponent<WheelCollider>() };
	}

	// The crane with its claws, a toy under them with its prize, the chute, the stop at the floor
	// (0.3 under the crane, which the claws reach within their 0.38 drop), and the machine's spot.
	static void claw_machine(Vector3 at)
	{
		cs_ufo ufo = Build.obj("obj_ufo", null, at, typeof(cs_ufo)).GetComponent<cs_ufo>();
		GameObject crane = Build.obj("obj_ufo_crane", ufo.gameObject, at + new Vector3(0.1f, 1, 0.1f));
		GameObject carriage = Build.obj("crane_b", crane, crane.transform.position, typeof(Rigidbody));
		foreach(string claw in new[] { "obj_ufo_clawr", "obj_ufo_clawl" }) Build.obj(claw, carriage, crane.transform.position, typeof(BoxCollider)).GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
		GameObject toy = Build.obj("obj_toy", ufo.gameObject, crane.transform.position + Vector3.down * 0.2f, typeof(Rigidbody), typeof(BoxCollider));
		spot("pf_item_obtain", toy, "obtain", "90301").gameObject.SetActive(false);
		ufo.toy_array = new[] { toy };
		Build.trigger(Build.obj("obj_chute", ufo.gameObject, at + new Vector3(0.4f, 0.3f, 0.4f), typeof(cs_ufo_assign)), Vector3.one * 0.2f);
		Build.trigger(Build.obj("obj_ufo_stop", ufo.gameObject, at + Vector3.up * 0.7f, typeof(cs_ufo_stop)), new Vector3(1, 0.05f, 1)).GetComponent<cs_ufo_stop>().ufo_ref = ufo.gameObject;
		spot("trigger_ufo", ufo.gameObject, "ufo");
	}

	// The claw machine's panel (the credit button with its credits and price, the crane's buttons,
	// the close button: cs_main.f_spot_close), and the piano's notes.
	public static void panels(GameObject gui_main)
	{
		cs_piano piano = gui_main.transform.Find("gui_piano").GetComponent<cs_piano>();
		piano.piano_notes = new AudioClip[8];
		for(int i = 0; i < 8; i++) piano.piano_notes[i] = Build.clip("sfx_piano" + i);
		foreach(string name in new[] { "btn_buy/cell_credits", "btn_buy/cell_price" }) Rig.ui(gui_main, "gui_ufo/" + name, typeof(Text));
		foreach(string name in new[] { "btn_up", "btn_right", "btn_a" }) Rig.ui(gui_main, "gui_ufo/" + name, typeof(Image));
		Rig.ui(gui_main, "gui_ufo/btn_buy", typeof(cs_shop_btn));
		Rig.ui(gui_main, "gui_ufo/btn_close");
		Rig.wire(Rig.ui(gui_main, "gui_ufo", typeof(cs_gui_ufo)).GetComponent<cs_gui_ufo>()).gameObject.SetActive(false);
	}

	// The arena (cs_wg) with its block, its prizes and three portals, the cats with their fireball,
	// and the spot (20 stamina). The water balls that cs_body fires are a resource, on layer 17
	// that the camera sees through.
	static void vr_arena(Vector3 at)
	{
		cs_wg wg = Build.obj("obj_wg", null, at, typeof(cs_wg)).GetComponent<cs_wg>();
		Build.obj("obj_wg_block", wg.gameObject).SetActive(false);
		Build.obj("prizes", wg.gameObject);
		GameObject prize = Engine.MakePrefab(Build.obj("pf_prize", null, typeof(Rigidbody)));
		for(int i = 0; i < 3; i++)
		{
			GameObject t = Build.obj(i == 0 ? "teleport" : "teleport" + i, wg.gameObject, at + new Vector3(i * 6 - 6, 0, 10), typeof(AudioSource), typeof(cs_teleport));
			Build.trigger(t, Vector3.one * 2);
			Build.obj("obj_ico_text", Build.obj("obj_ico", t), typeof(TextMesh));
			Build.obj("ps", Build.obj("ps_teleport", t), typeof(ParticleSystem));
			t.GetComponent<cs_teleport>().ps_hit = Build.obj("ps_hit", t, typeof(ParticleSystem));
			t.GetComponent<cs_teleport>().pf_prize = prize;
		}
		Rig.wire(wg);
		wg.pf_cat = cat("pf_cat");
		wg.pf_cat1 = cat("pf_cat1");
		spot("trigger_vr", wg.gameObject, "wg").stamina = 20;
		GameObject wball = Build.obj("pf_wball", null, typeof(Rigidbody), typeof(SphereCollider), typeof(cs_wgun_ball));
		wball.layer = 17;
		Engine.AddResource("pf_wball", Engine.MakePrefab(wball));
	}

	// A cat, on layer 15 that its own sight line leaves out.
	static GameObject cat(string name)
	{
		GameObject go = Build.obj(name, null, typeof(NavMeshAgent), typeof(Animator), typeof(AudioSource), typeof(Rigidbody), typeof(BoxCollider), typeof(cs_box_cat));
		go.layer = 15;
		Build.obj("mesh_cat", go, typeof(SkinnedMeshRenderer));
		Build.obj("ps_hit", go, typeof(ParticleSystem));
		cs_box_cat c = go.GetComponent<cs_box_cat>();
		c.obj_hat = Build.obj("obj_hat", go);
		c.pf_fireball = Engine.MakePrefab(Build.obj("pf_fireball", null, typeof(BoxCollider)));
		return Engine.MakePrefab(go);
	}

	// The spot (5 stamina) with the place the game ends at and three hiding places round it.
	static void hide_and_seek(Vector3 at)
	{
		cs_action hs = spot("trigger_hs", Build.obj("obj_hs", null, at), "hs");
		hs.stamina = 5;
		hs.gameObject.AddComponent<cs_hideseek>();
		Build.obj("trigger_cspot", hs.gameObject, at + Vector3.forward);
		for(int i = 1; i < 4; i++) Build.obj("trigger_cspot" + i, hs.gameObject, at + Quaternion.Euler(0, i * 120, 0) * Vector3.forward * 12);
	}

	// The job's spot (20 stamina) holds the leaves: ten to sweep in two heaps, and three more
	// children that cs_arubaito does not count.
	static void leaf_job(Vector3 at)
	{
		cs_action job = spot("trigger_leaves", Build.obj("obj_leaves", null, at), "arubaito");
		job.stamina = 20;
		job.gameObject.AddComponent<cs_arubaito>();
		GameObject leaves = Build.obj("leaves", job.gameObject, at);
		for(int i = 0; i < 10; i++) Build.trigger(Build.obj("leaf" + i, leaves, at + new Vector3(i % 2 * 3, 0, 3)), Vector3.one * 0.2f);
		for(int i = 0; i < 3; i++) Build.obj("heap" + i, leaves, at);
	}

	// The net with its ball on the partner's side, and the court's spot where play starts and stops.
	static void tennis_court(Vector3 at)
	{
		GameObject net = Build.obj("obj_tennis_net", null, at);
		Build.obj("pf_tennis_ball", net, at + new Vector3(0, 1, 5), typeof(Rigidbody), typeof(SphereCollider), typeof(AudioSource)).layer = 13;
		spot("trigger_tennis", net, "tennis");
	}

	// The player's piano chair with the piano's menu and the partner's chair beside it (the pillow's
	// places too); the partner walks to her chair at the player's trigger_cspot.
	static void piano(Vector3 at)
	{
		GameObject chair = Build.obj("trigger_sdesk", Build.obj("obj_chair_piano", null, at), at);
		seat(chair);
		menu(chair, "piano", 10);
		Build.obj("trigger_cspot", chair, at + Vector3.right * 1.5f);
		seat(Build.obj("trigger_sdeskr", Build.obj("obj_chair_piano1", null, at + Vector3.right * 1.5f), at + Vector3.right * 1.5f));
	}

	// The start of the 100 m dash on the sports ground (shown on sports days) with its goal ahead.
	public static void track_100m(GameObject wp_sports)
	{
		cs_action start = spot("trigger_100m", wp_sports, "100m");
		start.stamina = 10;
		start.gameObject.AddComponent<cs_100m>();
		Build.trigger(Build.obj("trigger_goal", start.gameObject, start.transform.position + Vector3.forward * 100), new Vector3(10, 2, 1));
		start.gameObject.SetActive(false);
	}

	// The flappy game, on the desk's PC (trigger_pc: the partner plays it while she sits there,
	// cs_chara.f_start_pc) or on the phone, with its two rows of columns and their score gaps.
	public static GameObject flappy(GameObject parent)
	{
		GameObject game = Rig.ui(parent, "pf_game_flappy", typeof(AudioSource), typeof(cs_flappy_game));
		foreach(string name in new[] { "game_over", "ground1", "ground2", "clouds1", "clouds2" }) Rig.ui(game, name);
		Rig.ui(game, "text_score", typeof(TextMeshProUGUI));
		foreach(string row in new[] { "col_row1", "col_row2" }) foreach(string col in new[] { "col_score", "col_top", "col_bottom" }) Build.trigger(Rig.ui(game, row + "/" + col), Vector3.one);
		Rig.ui(game, "character", typeof(cs_flappy_char)).GetComponent<cs_flappy_char>().pf_game = game;
		Build.trigger(game.transform.Find("character").gameObject, Vector3.one);
		Rig.wire(game.GetComponent<cs_flappy_game>()).scroll_speed = 2f;
		game.GetComponent<AudioSource>().clip = Build.clip("sfx_flap");
		game.SetActive(false);
		return game;
	}
}
