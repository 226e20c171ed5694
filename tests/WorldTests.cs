/*
 * Plays scenes through the test harness and checks the camera, pop-up alerts, the rebuilt body,
 * drops and pets, and the partner's following, sitting, eating and swimming. Every test first
 * loads a scene with Play.game, then sets input, moves objects or sends trigger messages, and
 * advances frames with Engine.Run or Engine.RunUntil. Asserts read both components and static
 * fields such as cs_main.gui_state, cs_chara.behavior and the sit_state fields. Because that
 * static state outlives a scene, each test starts by loading a scene again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

// The camera, the notices, the bodies, the finds and pets, the partner.
public class WorldTests : GameTest
{
	[Fact]
	public void the_camera_orbits_and_zooms_from_mouse_and_touch()
	{
		Play.game("scene_school");
		cs_camera cam = Camera.main.GetComponent<cs_camera>();
		// The targets are saved before any input so that every later assert checks a change from
		// this start.
		float x = cam.camera_x_target, dist = cam.camera_dist_target;
		Program.click("camera_main", "f_mouse_rb", null);
		Input.SetKey("mouse 1", true);
		Input.SetAxis("Mouse X", 1f);
		Engine.Run(10);
		// Ten frames with Mouse X at 1 move the target by 50, or 5 per frame. The current angle is
		// only asserted to lie between x + 10 and x + 50, so it trails the target.
		Assert.Equal(x + 50f, cam.camera_x_target, 1);
		Assert.InRange(cam.camera_x_current, x + 10f, x + 50f);
		Input.SetAxis("Mouse X", 0f);
		Input.SetAxis("Mouse ScrollWheel", 0.3f);
		Engine.Run(1);
		// One frame of scroll at 0.3 is expected to pull the distance target in by exactly 1.
		Assert.Equal(dist - 1f, cam.camera_dist_target, 3);
		Input.SetAxis("Mouse ScrollWheel", 0f);
		Input.SetKey("mouse 1", false);
		// This frame runs with both axes back at zero and mouse 1 released, so the touch step
		// begins from a still camera.
		Engine.Run(1);

		// A finger dragging on the right of the screen turns it as well.
		Input.SetKey("mouse 0", true);
		Program.click("camera_main", "f_mouse_rb", null);
		// A one-finger touch at screen x 1000, moving 40 along x, is expected to add 10 to the
		// earlier 50, giving x + 60.
		Input.touches = new[] { new Touch(new Vector2(1000, 300), new Vector2(40, 0)) };
		Engine.Run(1);
		Assert.Equal(x + 60f, cam.camera_x_target, 1);
	}

	[Fact]
	public void the_camera_locks_frame_the_inventory_the_stats_a_spot_and_come_back()
	{
		cs_main main = Play.game("scene_school");
		cs_camera cam = Camera.main.GetComponent<cs_camera>();
		// Each lock number is checked only through what it sets: 1 gives inv_player with
		// target_height 0.8, 11 gives stats_player at distance 1.5, 2 targets the board at 3, and
		// 6 sets 3.8.
		cam.f_camera_lock(1, main.obj_player);
		Assert.Equal("inv_player", cs_main.gui_state);
		Assert.True(main.gui_inv.activeSelf);
		Assert.Equal(0.8f, cam.target_height);
		cam.f_camera_lock(11, main.obj_player);
		Assert.Equal("stats_player", cs_main.gui_state);
		Assert.Equal(1.5f, cam.camera_dist_target);
		GameObject board = GameObject.Find("obj_board");
		cam.f_camera_lock(2, board);
		Assert.Same(board, cam.camera_target);
		Assert.Equal(3f, cam.camera_dist_target);
		cam.f_camera_lock(6, board);
		Assert.Equal(3.8f, cam.camera_dist_target);
		// Lock 0 with a null object is expected to put the player back as the target and clear the
		// static camera_lock.
		cam.f_camera_lock(0, null);
		Assert.Same(main.obj_player, cam.camera_target);
		Assert.Equal(0, cs_camera.camera_lock);
	}

	[Fact]
	public void the_stats_button_frames_the_partner_and_shows_her_stats_which_the_close_hides()
	{
		Play.game("scene_apart", 0, 9);
		// Slot 9 of cs_main.girls backs obj_chara here, so the renamed entry should appear as the
		// stats header.
		cs_main.girls[9].name = "Robin";
		Program.click("gui_main", "f_stats_btn", "2");
		Assert.Equal("stats_chara", cs_main.gui_state);
		// Comparing both texts as one tuple checks the header and the body in a single assert.
		Assert.Equal(("Robin", "Score : 0\nfood : 80\ndrink : 80"), (Hand.text("gui_stats/gui_header/gui_text"), Hand.text("gui_stats/gui_text")));
		Assert.Same(Hand.main.obj_chara, Camera.main.GetComponent<cs_camera>().camera_target);
		Program.click("gui_main", "f_inv_close", null);
		Assert.Equal("none", cs_main.gui_state);
		Assert.False(Hand.main.gui_stats.activeSelf);
	}

	[Fact]
	public void a_stat_pop_up_a_banner_and_a_head_icon_show_and_go()
	{
		Play.game("scene_school");
		Transform alerter = cs_alerter.obj_ref.transform;
		// The pop-up should show the amount 3 and play sfx_prize. Five seconds later Unity's
		// overloaded == reports the destroyed pop-up as null.
		cs_main.f_skill_effect("arts", 3);
		Engine.Run(2);
		cs_item_alert pop = alerter.GetComponentInChildren<cs_item_alert>();
		Assert.Equal("3", pop.transform.Find("gui_text").GetComponent<Text>().text);
		Assert.Equal("sfx_prize", GameObject.Find("gui_main/gui_sfx").GetComponent<AudioSource>().one_shots.Last().clip.name);
		Engine.Run(seconds(5));
		Assert.True(pop == null);

		cs_message.f_gui_announce("victory", 1);
		Transform banner = cs_main.gui_ref.transform.Find("gui_announce");
		Engine.Run(seconds(1.5f));
		// After 1.5 seconds the banner image is expected to be partway through its move, with x
		// between -200 and 0. Four seconds later the banner is inactive.
		Assert.InRange(banner.Find("gui_img").GetComponent<RectTransform>().anchoredPosition.x, -200f, 0f);
		Engine.Run(seconds(4));
		Assert.False(banner.gameObject.activeSelf);

		// The icon is made at height 1. It must rise above 1 within a second and be destroyed
		// within three seconds in all.
		cs_ico_alert icon = Object.Instantiate(Chara.ico_alert(), Vector3.up, Quaternion.identity).GetComponent<cs_ico_alert>();
		icon.kind = "zzz";
		Engine.Run(seconds(1));
		Assert.True(icon.transform.position.y > 1f);
		Engine.Run(seconds(2));
		Assert.True(icon == null);
	}

	[Fact]
	public void the_body_is_rebuilt_from_the_data_on_a_scene_change()
	{
		Play.game("scene_apart");
		// These values are set while the apartment scene is loaded and are then checked on the
		// body that scene_school builds. For example, bscale 0.1 gives a y scale of 0.9, and eyes
		// 3 drives blend shape 3 to 100.
		cs_main.player.hair = "braid";
		cs_main.player.eyes = 3;
		cs_main.player.bscale = 0.1f;
		cs_main.player.emotion = "happy";
		cs_main.player.equip[2] = "70005";
		Rig.load("scene_school");
		Assert.True(Rig.faded_in("scene_school"));
		GameObject player = GameObject.Find("obj_player");
		cs_customize body = player.GetComponent<cs_customize>();
		Assert.Equal("pf_hair_braid", body.obj_hair.name);
		Assert.Equal(100f, player.transform.Find("body/mesh_body").GetComponent<SkinnedMeshRenderer>().blend_shape_weight(3));
		Assert.Equal(0.9f, player.transform.localScale.y, 3);
		Assert.Equal("happy", body.emotion_state);
		Assert.True(player.transform.Find("body/mesh_70005").gameObject.activeSelf);
		Assert.False(player.transform.Find("body/mesh_71011").gameObject.activeSelf);
	}

	[Fact]
	public void a_drop_falls_in_and_is_picked_up_and_a_caught_pet_rides_on_the_head()
	{
		cs_main main = Play.game("scene_school");
		GameObject drop = GameObject.Find("obj_drop");
		// A chance of 1 is expected to make the drop show within 30 seconds. Once shown, its
		// Rigidbody is no longer kinematic, so it falls.
		drop.GetComponent<cs_drop>().chance = 1;
		Assert.True(Engine.RunUntil(() => drop.GetComponent<Renderer>().enabled, seconds(30)));
		Assert.False(drop.GetComponent<Rigidbody>().isKinematic);
		// Using trigger_obtain should destroy the drop, store 92001, show the i92001 sprite in the
		// alert and raise limits[0] from 0 to 1.
		Play.use(drop.transform.Find("trigger_obtain").gameObject);
		Engine.Run(2);
		Assert.True(drop == null);
		Assert.Contains("92001", cs_main.storage.inventory);
		Assert.Equal("i92001", cs_alerter.obj_ref.GetComponentInChildren<cs_item_alert>().transform.Find("gui_img").GetComponent<Image>().sprite.name);
		Assert.Equal(1, cs_main.player.limits[0]);

		GameObject.Find("sq_spawn").GetComponent<cs_sq_spawn>().f_spawn("1", true);
		cs_sq pet = GameObject.Find("sq_spawn").GetComponentInChildren<cs_sq>();
		Engine.Run(1);
		Play.use(pet.transform.Find("trigger_obtain").gameObject);
		Engine.Run(1);
		Assert.True(pet == null);
		Assert.Contains("91001", cs_main.storage.inventory);

		// The equip entry is written before f_slot_change runs. Half a second later the pet should
		// sit under the player's head transform.
		cs_main.player.equip[7] = "91001";
		main.f_slot_change("500", "91001");
		Engine.Run(seconds(0.5f));
		cs_sq_simple worn = main.obj_player.GetComponentInChildren<cs_sq_simple>();
		Assert.Equal("head", worn.transform.parent.name);
		Play.click(worn.gameObject);
		// Single makes the test fail if more than one cs_ico_alert is alive after the click.
		Assert.Equal("heart", GameObject.live.SelectMany(g => g.components).OfType<cs_ico_alert>().Single().kind);
	}

	[Fact]
	public void a_pet_flees_a_near_player_and_finds_stop_at_five_a_day()
	{
		cs_main main = Play.game("scene_school");
		cs_sq_spawn spawn = GameObject.Find("sq_spawn").GetComponent<cs_sq_spawn>();
		spawn.f_spawn("3", true);
		cs_sq pet = spawn.GetComponentInChildren<cs_sq>();
		Engine.Run(1);
		// With the player placed one unit from the pet, 1.1 seconds is enough for it to switch to
		// run, heading to within 5.1 of obj_escape.
		main.obj_player.transform.position = pet.transform.position + Vector3.right;
		Engine.Run(seconds(1.1f));
		Assert.Equal("run", pet.behavior);
		Assert.True(Vector3.Distance(pet.GetComponent<NavMeshAgent>().destination, spawn.obj_escape.position) < 5.1f);

		Play.game("scene_school");
		// Reloading resets the scene. With limits[0] already at 5, even a chance of 1 keeps the
		// drop hidden for 30 seconds.
		cs_main.player.limits[0] = 5;
		GameObject drop = GameObject.Find("obj_drop");
		drop.GetComponent<cs_drop>().chance = 1;
		Engine.Run(seconds(30));
		Assert.False(drop.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void a_pet_with_one_waypoint_walks_to_it()
	{
		Play.game("scene_school");
		cs_sq_spawn spawn = GameObject.Find("sq_spawn").GetComponent<cs_sq_spawn>();
		// The helper builds one all_wp child under the spawner, holding a single waypoint 4 units
		// along x.
		GameObject wp = Build.obj("wp0", Build.obj("all_wp", spawn.gameObject), spawn.transform.position + new Vector3(4, 0, 0));
		spawn.f_spawn("1", true);
		// Last picks the newest agent under the spawner, the pet just spawned.
		NavMeshAgent pet = spawn.GetComponentsInChildren<NavMeshAgent>().Last();
		Assert.True(Engine.RunUntil(() => pet.destination == wp.transform.position, seconds(60)));
	}

	[Fact]
	public void the_partner_follows_sits_beside_the_player_and_eats_what_she_holds()
	{
		cs_main main = Play.game("scene_school", 0, 9);
		GameObject chara = main.obj_chara, player = main.obj_player;
		Assert.True(chara.activeInHierarchy);
		player.transform.position = new Vector3(0, 0, 8);
		Engine.Run(seconds(5));
		Assert.InRange(Vector3.Distance(chara.transform.position, player.transform.position), 0f, 3f);

		GameObject bench = GameObject.Find("trigger_bench");
		player.transform.position = bench.transform.position - Vector3.forward;
		// The trigger entry is sent by hand, so the e key finds the player already at the bench.
		// Both static sit_state fields must then reach 1.
		Engine.Send(player, "OnTriggerEnter", bench.GetComponent<Collider>());
		Program.key("e");
		Assert.True(Engine.RunUntil(() => cs_body.sit_state == 1 && cs_chara.sit_state == 1, seconds(10)));
		Assert.InRange(Vector3.Distance(chara.transform.position, bench.transform.position), 0f, 1f);

		cs_main.girls[9].food = 20f;
		// The held-item string is given as it stands. f_restore_hold makes her hold it, and food
		// must rise from 20 past 30.
		cs_main.girls[9].equip[8] = "31002/80/3";
		chara.GetComponent<cs_clothes>().f_restore_hold();
		Assert.True(Engine.RunUntil(() => cs_main.girls[9].food > 30f, seconds(30)));
	}

	[Fact]
	public void the_partner_swims_in_the_pool_and_climbs_out_when_the_player_has_left_it()
	{
		cs_main main = Play.game("scene_school", 0, 9);
		GameObject chara = main.obj_chara, pool = GameObject.Find("obj_pool");
		Engine.Run(1);
		chara.transform.position = pool.transform.position + new Vector3(0, -1.5f, 0);
		// A single OnTriggerStay while she is 1.5 below the pool is enough to set swim and
		// sit_state 50 at once.
		Engine.Send(chara, "OnTriggerStay", pool.GetComponent<Collider>());
		Assert.Equal("swim", cs_chara.behavior);
		Assert.Equal(50, cs_chara.sit_state);
		Assert.True(Engine.RunUntil(() => cs_chara.behavior == "swimup", seconds(5)));
		Transform exit = chara.GetComponent<cs_chara>().target_bench.transform;
		// Only x and z are moved to the exit spot, and her height is kept. Leaving the water must
		// then snap her onto the exit's position exactly, set sit_state 0, and return her to
		// follow.
		chara.transform.position = new Vector3(exit.Find("trigger_spot").position.x, chara.transform.position.y, exit.Find("trigger_spot").position.z);
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 0, seconds(10)));
		Assert.Equal(exit.position, chara.transform.position);
		Assert.True(Engine.RunUntil(() => cs_chara.behavior == "follow", seconds(1)));
	}
}
