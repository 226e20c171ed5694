/*
 * Drives the park's activity spots through the same input a player gives, then asserts on the
 * game's static state. Park wraps the scene setup and the seat, key and GUI steps that every test
 * repeats. ActivityTests chains those steps: sit on the bench, click a spot, answer the request
 * panel, then play the activity frame by frame. Each test starts with Park.game or Play.game,
 * which reset the engine, so no state carries from one test to the next. Within a test the steps
 * must run in order, because each waits on a gui_state or sit_state that the step before it set.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A game in the park; the player's seat, keys and answers; what the GUI shows.
public static class Park
{
	/// <summary>
	/// Passes its arguments to Play.game in a different order, (scene, mode, gfref), and defaults
	/// mode to 0 where Play defaults it to 2; so Park.game(8, 1) means partner 8 in mode 1.
	/// </summary>
	public static cs_main game(int gfref, int mode = 0) { return Play.game("scene_park", mode, gfref); }

	// The player walks into the seat and sits down ("e").
	public static void sit(string path)
	{
		GameObject player = GameObject.Find("obj_player");
		// The trigger is sent by hand, so the seat counts as entered without walking the player
		// there; "e" then acts on that seat.
		Engine.Send(player, "OnTriggerEnter", GameObject.Find(path).GetComponent<Collider>());
		Program.key("e");
		// A target_pos_counter of 0 is taken to mean the body has reached the seat; the test fails
		// if that takes more than 200 frames.
		Assert.True(Engine.RunUntil(() => player.GetComponent<cs_body>().target_pos_counter == 0, 200));
	}

	// The player stands up ("e").
	public static void stand()
	{
		Program.key("e");
		// Standing is complete once the static cs_body.sit_state is back to 0.
		Assert.True(Engine.RunUntil(() => cs_body.sit_state == 0, 200));
	}

	/// <summary>
	/// Each seat's actions are children named obj_&lt;action&gt; under its trigger_menu, so
	/// menu("park/trigger_bench", "date") finds the same object as date_spot.
	/// </summary>
	public static GameObject menu(string seat, string action) { return GameObject.Find(seat + "/trigger_menu/obj_" + action); }

	/// <summary>
	/// Answers yes on the open request panel through the main GUI's f_req_yes handler.
	/// </summary>
	public static void yes() { Program.click("gui_main", "f_req_yes", null); }

	/// <summary>
	/// Reads the gui_text child of a panel, so text("gui_req") is the request wording and
	/// text("gui_message") is the last message.
	/// </summary>
	public static string text(string path) { return Hand.text(path + "/gui_text"); }

	public static string say(string key) { return cs_message.f_gui_string(key); }

	/// <summary>
	/// Looked up on every read, so it finds the object in whichever park scene is loaded at the
	/// time.
	/// </summary>
	public static GameObject date_spot { get { return GameObject.Find("park/trigger_bench/trigger_menu/obj_date"); } }

	// The player and the partner on the date bench.
	public static void on_bench()
	{
		sit("park/trigger_bench");
		// Unlike sit, this also waits up to 1000 frames for cs_chara.sit_state to reach 1, the
		// partner seated beside the player.
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 1, 1000));
	}
}

// The activity spots and the date, and the events that a spot asks for: the VR battle, hide and
// seek, the 100 m dash and the leaf job.
public class ActivityTests : GameTest
{
	/// <summary>
	/// A note's column indexes this array, so column 0 presses "left" and column 3 presses "right".
	/// </summary>
	static readonly string[] arrows = { "left", "down", "up", "right" };

	// The kiss notes near the line are pressed (the grey ones let through), until the kiss is over.
	static void kiss(bool hit)
	{
		// The click opens the kiss from the date; the assert fails at once if it did not.
		Program.key("mouse 0");
		Assert.Equal("kiss", cs_main.gui_state);
		// Capped at 2000 frames, so a kiss that never ends fails the asserts that follow instead
		// of hanging the test.
		for(int i = 0; i < 2000 && cs_main.gui_state == "kiss"; i++)
		{
			// With hit true, only waiting notes (dot_state 0) that are not grey (color 0) and lie
			// within 40 of the line get pressed, each on its own column's key. With hit false
			// nothing is pressed and every note goes by.
			foreach(cs_kiss_dot d in Hand.main.gui_kiss.GetComponentsInChildren<cs_kiss_dot>()) if(hit && d.dot_state == 0 && d.color == 0 && Mathf.Abs(d.pos) < 40f) Input.SetKey(arrows[d.column], true);
			Engine.Frame();
			// Every arrow is released after the frame, so a key is down for one frame only and the
			// next frame starts with all arrows up.
			foreach(string a in arrows) Input.SetKey(a, false);
		}
	}

	[Fact]
	public void a_spot_asks_for_its_activity_no_leaves_all_as_it_was_yes_starts_it_and_sat_again_it_asks_again()
	{
		// Partner 9 in the park; stamina starts at 100, as the first assert on it shows.
		Park.game(9);
		Park.on_bench();
		Play.click(Park.date_spot);
		Assert.Equal("Go on a date?\nStamina : -10\nIntimacy, Social", Park.text("gui_req"));
		// "No" closes the panel at no cost: stamina stays at 100 and gui_state returns to none.
		Program.click("gui_main", "f_req_no", null);
		Assert.False(cs_main.gui_ref.transform.Find("gui_req").gameObject.activeSelf);
		Assert.Equal(100, cs_main.player.stamina);
		Assert.Equal("none", cs_main.gui_state);

		Play.click(Park.date_spot);
		// "Yes" starts the date and takes the 10 stamina the panel names: 100 − 10 = 90.
		Park.yes();
		Assert.Equal("date", cs_main.gui_state);
		Assert.Equal(90, cs_main.player.stamina);

		// Standing, and then waiting for the partner to stand too, resets the spot. Sitting again
		// therefore brings the same request instead of the running date.
		Park.stand();
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 0, 500));
		Park.on_bench();
		Play.click(Park.date_spot);
		Assert.True(cs_main.gui_ref.transform.Find("gui_req").gameObject.activeSelf);
		Assert.Equal("Go on a date?\nStamina : -10\nIntimacy, Social", Park.text("gui_req"));
	}

	[Fact]
	public void a_spot_refuses_the_tired_the_hungry_partner_and_the_rain()
	{
		Park.game(9);
		Park.on_bench();
		// Each cause is set on its own and put back before the next, so each message comes from
		// one condition: stamina 5, then partner food 10, then weather 3.
		cs_main.player.stamina = 5;
		Play.click(Park.date_spot);
		Assert.Equal(Park.say("tootired"), Park.text("gui_message"));
		cs_main.player.stamina = 100;
		cs_main.girls[9].food = 10;
		Engine.Run(seconds(3.1f));
		Play.click(Park.date_spot);
		Assert.Equal(Park.say("toohungry"), Park.text("gui_message"));
		cs_main.girls[9].food = 80;
		cs_weather.weather = 3;
		Engine.Run(seconds(3.1f));
		Play.click(Park.date_spot);
		Assert.Equal(Park.say("raintalk"), Park.text("gui_message"));
		// None of the three refusals opens the request panel.
		Assert.False(cs_main.gui_ref.transform.Find("gui_req").gameObject.activeSelf);
	}

	[Fact]
	public void an_event_spot_refuses_the_tired()
	{
		// Partner 0. At stamina 0 the VR spot gives the same tootired message as the date spot,
		// and no panel opens.
		Park.game(0);
		cs_main.player.stamina = 0;
		Play.use(GameObject.Find("obj_wg/trigger_vr"));
		Assert.Equal(Park.say("tootired"), Park.text("gui_message"));
		Assert.False(cs_main.gui_ref.transform.Find("gui_req").gameObject.activeSelf);
	}

	[Fact]
	public void a_date_opens_to_a_kiss_whose_notes_hit_and_standing_up_ends_it()
	{
		Park.game(9);
		// With score 120 and dayscore 16, the wait below requires kiss_counter to climb past 1
		// within 100 frames before the date begins.
		cs_main.girls[9].score = 120f;
		cs_main.girls[9].dayscore = 16f;
		Assert.True(Engine.RunUntil(() => cs_main.kiss_counter > 1, 100));
		Park.on_bench();
		Play.click(Park.date_spot);
		Park.yes();
		// The accepted date adds 2: 120 + 2 = 122.
		Assert.Equal(122f, cs_main.girls[9].score);
		kiss(true);
		Assert.Equal("date", cs_main.gui_state);
		// Hitting the notes adds 5 more, 122 + 5 = 127, and resets kiss_counter to 0 while the
		// date goes on.
		Assert.Equal(127f, cs_main.girls[9].score);
		Assert.Equal(0, cs_main.kiss_counter);
		// "e" leaves the date at once, with gui_state none; the player then stands within 200
		// frames.
		Program.key("e");
		Assert.Equal("none", cs_main.gui_state);
		Assert.True(Engine.RunUntil(() => cs_body.sit_state == 0, 200));
	}

	[Fact]
	public void missed_notes_and_a_missed_window_cost_intimacy_and_the_pillow_kisses_in_its_lap()
	{
		Park.game(9);
		cs_main.girls[9].score = 120f;
		cs_main.girls[9].dayscore = 16f;
		Engine.Run(10);
		Park.on_bench();
		Play.click(Park.date_spot);
		Park.yes();
		// Missing every note takes back 1 of the date's 2: 120 + 2 − 1 = 121, shown with the baka
		// message.
		kiss(false);
		Assert.Equal(Park.say("baka"), Park.text("gui_message"));
		Assert.Equal(121f, cs_main.girls[9].score);
		Program.key("e");
		// After leaving, kiss_counter is forced back to 2 and five frames run; the unused kiss
		// window costs 1 more, 121 − 1 = 120.
		cs_main.kiss_counter = 2;
		Engine.Run(5);
		Assert.Equal(120f, cs_main.girls[9].score);

		// Partner 8 in mode 1. The player sits without on_bench's wait for a partner, and right
		// after "yes" the date is in kiss_mode 3 with kiss_counter past 1.
		Park.game(8, 1);
		cs_main.girls[8].dayscore = 16f;
		Park.sit("park/trigger_bench");
		Play.click(Park.date_spot);
		Park.yes();
		Assert.Equal(3, cs_gui_kiss.kiss_mode);
		Assert.True(cs_main.kiss_counter > 1);
		Program.key("mouse 0");
		// The pillow's head bone tilting past 1 degree on x shows that the kiss is playing. With
		// no notes pressed, the game returns to date within 30 seconds and shows the baka message.
		Transform head = GameObject.Find("pf_pillow").transform.Find("prig/pbone.001/pbone.003");
		Assert.True(Engine.RunUntil(() => head.localEulerAngles.x > 1f, 200));
		Assert.True(Engine.RunUntil(() => cs_main.gui_state == "date", seconds(30)));
		Assert.Equal(Park.say("baka"), Park.text("gui_message"));
		Assert.Equal(1f, cs_main.girls[8].score);
	}

	[Fact]
	public void the_water_gun_battle_starts_at_hp_5_and_is_won_when_the_portals_and_cats_are_down()
	{
		Park.game(0);
		// skills[4] starts at 10, so the result reads as a change: +3 on victory, −3 on defeat.
		cs_main.player.skills[4] = 10;
		Play.use(GameObject.Find("obj_wg/trigger_vr"));
		Park.yes();
		Engine.Run(1);
		Assert.Equal(1, cs_main.vr);
		Assert.Equal(("HP", "5"), (Hand.text("gui_vr/gui_name"), Park.text("gui_vr")));
		// The battle costs 20 stamina, 100 − 20 = 80, and the VR panel shows HP 5.
		Assert.Equal(80, cs_main.player.stamina);
		Assert.Equal("GET READY", Park.text("gui_announce"));
		cs_camera cam = Camera.main.GetComponent<cs_camera>();
		GameObject arena = GameObject.Find("obj_wg");
		// At most 200 shots. Each pass fires with a right-click press and release, then hits the
		// first cat with hp left by a collision; once no cat has hp left, it hits the first live
		// portal by a trigger. It then runs 11 frames before the next pass.
		for(int i = 0; i < 200 && cs_main.vr == 1; i++)
		{
			cam.f_mouse_rb();
			cam.f_mouse_up();
			Collider ball = GameObject.Find("obj_wball").GetComponent<Collider>();
			cs_box_cat cat = arena.GetComponentsInChildren<cs_box_cat>().FirstOrDefault(c => c.hp > 0);
			cs_teleport portal = arena.GetComponentsInChildren<cs_teleport>().FirstOrDefault(t => t.hp > 0);
			if(cat != null) Engine.Send(cat.gameObject, "OnCollisionEnter", new Collision(ball.transform, Vector3.zero));
			else if(portal != null) Engine.Send(portal.gameObject, "OnTriggerEnter", ball);
			Engine.Run(11);
		}
		// vr back at 0 marks the battle over. The win raises skills[4] from 10 to 13 and leaves
		// three prizes.
		Assert.Equal(0, cs_main.vr);
		Assert.Equal("VICTORY", Park.text("gui_announce"));
		Assert.Equal(13, cs_main.player.skills[4]);
		Assert.Equal(3, arena.transform.Find("prizes").childCount);
	}

	[Fact]
	public void the_fifth_fireball_loses_the_battle_until_a_click()
	{
		Park.game(0);
		cs_main.player.skills[4] = 10;
		Play.use(GameObject.Find("obj_wg/trigger_vr"));
		Park.yes();
		Engine.Run(seconds(3.1f));
		// Five hits take HP from 5 to 0. Each round waits up to 10 seconds for a fireball, touches
		// it to the player, then runs one frame before looking for the next.
		for(int i = 0; i < 5; i++)
		{
			Assert.True(Engine.RunUntil(() => GameObject.Find("pf_fireball") != null, seconds(10)));
			Program.contact(GameObject.Find("pf_fireball"), GameObject.Find("obj_player"), "OnCollisionEnter");
			Engine.Run(1);
		}
		Assert.Equal("DEFEAT", Park.text("gui_announce"));
		// Defeat takes 3 from skills[4], 10 − 3 = 7, and removes every cat.
		Assert.Equal(7, cs_main.player.skills[4]);
		Assert.Empty(GameObject.Find("obj_wg").GetComponentsInChildren<cs_box_cat>());
		// The announce state holds until a click; after it the HUD is back and gui_state is none.
		Assert.Equal("announce", cs_main.gui_state);
		Program.key("mouse 0");
		Engine.Run(1);
		Assert.Equal("none", cs_main.gui_state);
		Assert.True(Hand.main.gui_hud.activeSelf);
	}

	[Fact]
	public void the_partner_hides_and_found_in_time_gives_intimacy()
	{
		Park.game(9);
		// This spot is used straight from the player's position, with no bench, and "yes" sets vr
		// to 3.
		Play.use(GameObject.Find("obj_hs/trigger_hs"));
		Park.yes();
		Assert.Equal(3, cs_main.vr);
		Assert.Equal(Park.say("hsstart"), Park.text("gui_message"));
		GameObject partner = GameObject.Find("obj_chara");
		Transform spot = GameObject.Find("obj_hs/trigger_hs").transform;
		// The partner stands within 0.1 of one of trigger_cspot1 to trigger_cspot3 under the spot.
		Assert.Contains(Enumerable.Range(1, 3), i => Vector3.Distance(spot.Find("trigger_cspot" + i).position, partner.transform.position) < 0.1f);
		// Found in the last seconds, the win stays and no fail follows.
		Assert.True(Engine.RunUntil(() => Hand.text("gui_vr/gui_name") != "..." && Park.text("gui_vr") == "2", seconds(100)));
		// A collision between the partner and the player counts as finding the partner.
		Program.contact(partner, GameObject.Find("obj_player"), "OnCollisionEnter");
		Engine.Run(seconds(2));
		Assert.Equal(Park.say("hswin"), Park.text("gui_message"));
		// The win sets the score to 5, vr to 0 and the partner's behaviour back to follow.
		Assert.Equal(5f, cs_main.girls[9].score);
		Assert.Equal(0, cs_main.vr);
		Assert.Equal("follow", cs_chara.behavior);
	}

	[Fact]
	public void hide_and_seek_found_too_late_costs_intimacy_and_brings_them_back()
	{
		Park.game(9);
		cs_main.girls[9].score = 10f;
		GameObject spot = GameObject.Find("obj_hs/trigger_hs");
		Play.use(spot);
		Park.yes();
		// Running 100 seconds without touching the partner lets the timer run out. The score drops
		// by 1, 10 − 1 = 9, the player is put back at the spot's position, and the fail message
		// holds gui_state at message.
		Engine.Run(seconds(100));
		Assert.Equal(Park.say("hsfail"), Park.text("gui_message"));
		Assert.Equal(9f, cs_main.girls[9].score);
		Assert.Equal(spot.transform.position, GameObject.Find("obj_player").transform.position);
		Assert.Equal("message", cs_main.gui_state);
	}

	[Fact]
	public void the_100m_dash_runs_on_alternating_keys_and_its_time_gives_sports_and_grade()
	{
		Play.game("scene_apart");
		// Day 3 at 8.95 is set in the apartment and carried into the school load; the 100m trigger
		// is then waited for up to 10 seconds.
		cs_main.player.daycount = 3;
		cs_main.player.timecount = 8.95f;
		Rig.load("scene_school");
		Assert.True(Rig.faded_in("scene_school"));
		Assert.True(Engine.RunUntil(() => GameObject.Find("wp_sports/trigger_100m") != null, seconds(10)));
		Play.use(GameObject.Find("wp_sports/trigger_100m"));
		Park.yes();
		Assert.Equal("100m", cs_main.gui_state);
		GameObject player = GameObject.Find("obj_player");
		// Ninety key presses alternate a and d, with a on even i; the body must then be moving
		// faster than 5 units per second.
		for(int i = 0; i < 90; i++) Program.key(i % 2 == 0 ? "a" : "d");
		Assert.True(player.GetComponent<Rigidbody>().velocity.magnitude > 5f);
		Engine.Run(seconds(7.5f));
		// After 7.5 more seconds the goal trigger is sent by hand. That finish gives VICTORY,
		// skills[4] of 2 and grades[2] of 4.
		Engine.Send(player, "OnTriggerEnter", GameObject.Find("wp_sports/trigger_100m/trigger_goal").GetComponent<Collider>());
		Assert.Equal("VICTORY", Park.text("gui_announce"));
		Assert.Equal(2, cs_main.player.skills[4]);
		Assert.Equal(4, cs_main.player.grades[2]);
		// The game returns to none within 10 seconds and leaves gui_btns hidden.
		Assert.True(Engine.RunUntil(() => cs_main.gui_state == "none", seconds(10)));
		Assert.False(Hand.main.gui_btns.activeSelf);
	}

	[Fact]
	public void the_leaf_job_pays_5000_once_and_is_refused_the_second_time()
	{
		Park.game(0);
		GameObject spot = GameObject.Find("obj_leaves/trigger_leaves");
		Play.use(spot);
		Park.yes();
		Engine.Run(1);
		// vr 4 marks the leaf job, which costs 20 stamina: 100 − 20 = 80.
		Assert.Equal(4, cs_main.vr);
		Assert.Equal(80, cs_main.player.stamina);
		GameObject player = GameObject.Find("obj_player");
		cs_camera cam = Camera.main.GetComponent<cs_camera>();
		// Two throws from 2.3 along z from the spot, at x offsets 0 and 3, facing the identity
		// rotation. Each right-click press and release is followed by 0.6 seconds.
		foreach(float x in new[] { 0f, 3f })
		{
			player.transform.position = spot.transform.position + new Vector3(x, 0, 2.3f);
			player.transform.rotation = Quaternion.identity;
			cam.f_mouse_rb();
			cam.f_mouse_up();
			Engine.Run(seconds(0.6f));
		}
		Assert.Equal(15000, cs_main.player.money);
		Assert.Equal("VICTORY", Park.text("gui_announce"));
		// limits[1] set to 1 is the state the second try below runs into.
		Assert.Equal(1, cs_main.player.limits[1]);

		Play.use(spot);
		Park.yes();
		// The second "yes" brings the eventlock text into the request panel, and vr stays at 0.
		Assert.Equal(Park.say("eventlock"), Park.text("gui_req"));
		Assert.Equal(0, cs_main.vr);
	}
}
