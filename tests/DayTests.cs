/*
 * Play turns a booted game into a chosen scene, time and day, and acts on spots by touching them
 * and clicking where the camera projects them. DayTests uses it to run nights, the week's failure
 * and the story endings. Play.game resets the engine and starts a new game from the title before
 * loading, so each test begins a fresh week. night waits for the loader's load_kind to clear, and
 * the tests read the loader's panels from the object named Main.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The title; a new game's data in a scene, as the title leaves it; the player's use of a spot:
// touched, then clicked where the camera shows it.
public static class Play
{
	// The game booted to its title.
	public static cs_main title()
	{
		Rig.boot();
		Assert.True(Rig.faded_in("scene_start"));
		return Hand.main;
	}

	public static cs_main game(string scene, int mode = 2, int gfref = 0, float hour = 8f, int day = 1)
	{
		// Engine.Reset clears the last game. The fields are set after the new-game calls and
		// before the load, so the scene starts with these values.
		Engine.Reset();
		cs_main main = title();
		main.f_newgame_reset();
		main.f_chara_build();
		cs_main.player.mode = mode;
		cs_main.player.gfref = gfref;
		cs_main.player.timecount = hour;
		cs_main.player.daycount = day;
		Rig.load(scene);
		Assert.True(Rig.faded_in(scene));
		return main;
	}

	public static void use(GameObject spot)
	{
		GameObject player = GameObject.Find("obj_player");
		// Puts the player on the ground 1.5 back along z from the spot; a spot at (4, 2, 10) gives
		// (4, 0, 8.5). Thirty frames run before the trigger is sent and the spot clicked.
		player.transform.position = spot.transform.position - new Vector3(0, spot.transform.position.y, 1.5f);
		Engine.Run(30);
		Engine.Send(player, "OnTriggerEnter", spot.GetComponent<Collider>());
		click(spot);
	}

	public static void click(GameObject target)
	{
		Camera cam = Camera.main;
		// v is the collider's centre in camera space. tan is tan(fieldOfView / 2), since fov × π /
		// 360 is half the angle in radians.
		Vector3 v = Quaternion.Inverse(cam.transform.rotation) * (target.GetComponent<Collider>().bounds.center - cam.transform.position);
		float tan = (float)System.Math.Tan(cam.fieldOfView * System.Math.PI / 360);
		// Dividing by v.z and tan maps the view to −1..1, with x scaled by height/width because
		// fieldOfView is vertical; the result is then mapped to pixels. A target dead ahead lands
		// at (width/2, height/2). v.z must be positive, with the target in front of the camera.
		Input.mousePosition = new Vector3((v.x / v.z / tan * Screen.height / Screen.width + 1f) * Screen.width / 2f, (v.y / v.z / tan + 1f) * Screen.height / 2f, 0f);
		// The button is down for one frame only, making a single click.
		Input.SetKey("mouse 0", true);
		Engine.Frame();
		Input.SetKey("mouse 0", false);
	}

	// The night runs, then the morning (0.1 s after the overlay goes).
	public static bool night()
	{
		// Waits up to 1000 frames for load_kind to be empty and returns whether it was; the 10
		// frames run either way.
		bool done = Engine.RunUntil(() => cs_loader.load_kind == string.Empty, 1000);
		Engine.Run(10);
		return done;
	}

	public static string text(GameObject panel, string path) { return panel.transform.Find(path).GetComponent<Text>().text; }
}

// The night and the morning, the week's failure and the day-8 endings.
public class DayTests : GameTest
{
	static GameObject loader { get { return GameObject.Find("Main"); } }

	[Fact]
	public void sleeping_at_the_bed_runs_the_night_into_the_next_morning()
	{
		cs_main main = Play.game("scene_apart");
		cs_main.player.timecount = 16f;
		cs_main.player.stamina = 50;
		// limits[0] at 3 lets the test see the night reset it to 0.
		cs_main.player.limits[0] = 3;
		Play.use(GameObject.Find("trigger_sleep"));
		Assert.Equal("bed", cs_main.gui_state);
		Assert.True(main.gui_inv.transform.Find("gui_rackb/btn_sleep").gameObject.activeInHierarchy);

		Program.click("gui_main", "f_sleep", null);
		// One second into the sleep, the loader already shows day 2 and Tuesday before the night
		// ends.
		Engine.Run(seconds(1));
		Assert.Equal("日 2/8", Play.text(loader, "gui_daycount/gui_text"));
		Assert.Equal("Tuesday", Play.text(loader, "gui_daycount/gui_weekday/gui_text"));
		Assert.True(Play.night());
		Assert.Equal(2, cs_main.player.daycount);
		// The night adds 20 stamina (50 → 70), sets girls[1].food to 40 and puts grades[0] in
		// 15–34. Morning starts at 8 with gui_state none.
		Assert.Equal(70, cs_main.player.stamina);
		Assert.Equal(40f, cs_main.girls[1].food);
		Assert.InRange(cs_main.girls[1].grades[0], 15, 34);
		Assert.Equal(0, cs_main.player.limits[0]);
		Assert.Equal(8f, cs_main.player.timecount, 2);
		Assert.Equal("none", cs_main.gui_state);
		Assert.Equal(11f, GameObject.Find("sky_dome").GetComponent<TOD_Sky>().Cycle.Hour);
		Assert.Equal("日 2/8", Play.text(main.gui_hud, "gui_day/gui_text"));
		Assert.Equal("Tuesday", Play.text(main.gui_hud, "gui_weekday/gui_text"));
	}

	[Fact]
	public void the_clock_brings_the_night_at_eight_wherever_the_player_is()
	{
		Play.game("scene_school");
		// At 0.01 hours short of 20, one second is enough to start the loader with load_kind
		// "day".
		cs_main.player.timecount = 19.99f;
		Engine.Run(seconds(1));
		Assert.Equal("day", cs_loader.load_kind);
		Assert.True(Play.night());
		Assert.Equal(2, cs_main.player.daycount);
	}

	[Fact]
	public void a_failed_week_shows_expulsion_with_the_grades_or_eviction_with_the_rent()
	{
		cs_main main = Play.game("scene_apart");
		cs_main.player.daycount = 6;
		// Day 6 with grades adding to 30 gives EXPULSION and shows 30/50. The second run passes
		// the grades, but a rent of 30000 gives EVICTION with the rent in the header.
		cs_main.player.grades = new int[] { 10, 5, 5, 5, 5, 0, 0 };
		main.f_sleep();
		Assert.True(Play.night());
		Transform over = loader.transform.Find("gui_game_end/game_over");
		Assert.True(over.gameObject.activeInHierarchy);
		Assert.Equal("EXPULSION", Play.text(over.gameObject, "gui_header"));
		Assert.EndsWith("SCORE : 30/50点", Play.text(over.gameObject, "gui_text"));
		Assert.Equal("exit", cs_main.gui_state);
		Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled);

		main = Play.game("scene_apart");
		cs_main.player.daycount = 6;
		cs_main.player.grades = new int[] { 10, 10, 10, 10, 10, 10, 0 };
		cs_main.player.rent = 30000;
		main.f_sleep();
		Assert.True(Play.night());
		Assert.Equal("EVICTION", Play.text(loader, "gui_game_end/game_over/gui_header"));
		Assert.Equal("￥30000", Play.text(loader, "gui_game_end/game_over/gui_header1"));
	}

	// Each day of the story week: four studies at the desk on class days (64 by Friday), Ayano asked
	// along (in class, or on Sunday's bench), and hide and seek with her at the park until too tired.
	[Fact]
	public void a_story_week_of_study_and_hide_and_seek_with_one_girl_ends_at_the_school_with_her()
	{
		cs_main main = Play.game("scene_apart");
		for(int day = 1; day < 8; day++)
		{
			cs_main.player.timecount = 9.5f;
			Rig.load("scene_school");
			Assert.True(Rig.faded_in("scene_school"));
			Engine.Run(seconds(3));
			Engine.Send(main.obj_player, "OnTriggerEnter", GameObject.Find("trigger_desk").GetComponent<Collider>());
			main.obj_player.transform.position = new Vector3(-3, 0, 8);
			Engine.Run(30);
			// Studies run on days 1, 2, 4 and 5, where day % 3 is not 0 and day < 7; days 3, 6 and
			// 7 skip the desk.
			for(int i = 0; i < 4 && day % 3 != 0 && day < 7; i++)
			{
				Play.click(GameObject.Find("trigger_desk/trigger_menu/obj_kanji"));
				Program.click("gui_main", "f_req_yes", null);
			}
			// The girl whose cs_ref has ref_id 1 is asked along at her obj_h_dummy.
			Play.use(GameObject.Find("npc_creator/girls").GetComponentsInChildren<cs_npc>().First(n => n.GetComponent<cs_ref>().ref_id == 1).obj_h_dummy);
			Program.click("gui_main", "f_req_yes", null);
			Rig.load("scene_park");
			Assert.True(Rig.faded_in("scene_park"));
			// The spot is used again after each round while req_action is still "hsreq"; once it
			// answers with anything else, the loop stops and the day ends with sleep.
			for(Play.use(GameObject.Find("obj_hs/trigger_hs")); cs_main.req_action == "hsreq"; Play.use(GameObject.Find("obj_hs/trigger_hs")))
			{
				Park.yes();
				Engine.Run(seconds(10));
				// Ten seconds after "yes" the partner is touched, and three more seconds run
				// before the spot is tried again.
				Program.contact(main.obj_chara, main.obj_player, "OnCollisionEnter");
				Engine.Run(seconds(3));
			}
			main.f_sleep();
			Assert.True(Play.night());
		}
		Assert.True(Rig.faded_in("scene_school"));
		// After day 7's night the school loads, with girl 1 as gfref.
		Assert.Equal(1, cs_main.player.gfref);
	}

	[Fact]
	public void day_eight_ends_at_the_school_with_the_best_loved_girl_whose_achievement_is_kept_or_at_the_shrine_alone()
	{
		cs_main main = Play.game("scene_apart");
		cs_main.player.daycount = 7;
		// A score of 160 for girl 2 leads to the school with her. In the second run, 120 leads to
		// the shrine alone with gfref 0.
		cs_main.girls[2].score = 160;
		main.f_sleep();
		Play.night();
		Assert.True(Rig.faded_in("scene_school"));
		Engine.Run(seconds(1));
		Assert.Equal(2, cs_main.player.gfref);
		Assert.Equal(99, cs_chara.sit_state);
		Assert.Equal("kiss", main.obj_chara.GetComponent<cs_customize>().emotion_state);
		Assert.True(GameObject.Find("trigger_final/player_block") != null);
		Assert.False(GameObject.Find("npc_creator") != null);
		// Reaching her there unlocks her ending's achievement and closes the story, framing her; the day stops.
		Engine.Send(main.obj_player, "OnTriggerEnter", GameObject.Find("trigger_final").GetComponent<Collider>());
		Assert.True(loader.transform.Find("gui_game_end/game_end").gameObject.activeInHierarchy);
		Assert.Equal("final", cs_main.gui_state);
		// The lock is camera_lock 7 in state final; running the clock past 20 leaves daycount at
		// 8.
		Assert.Equal(7, cs_camera.camera_lock);
		cs_main.player.timecount = 19.99f;
		Engine.Run(seconds(2));
		Assert.Equal(8, cs_main.player.daycount);

		main = Play.game("scene_apart");
		cs_main.player.daycount = 7;
		cs_main.girls[2].score = 120;
		main.f_sleep();
		Play.night();
		Assert.True(Rig.faded_in("scene_jinja"));
		Assert.Equal(0, cs_main.player.gfref);
		Assert.True(GameObject.Find("bonfire_parent/bonfire") != null);
		Assert.True(loader.transform.Find("gui_game_end/game_end").gameObject.activeInHierarchy);
		Assert.Equal(13, cs_body.sit_state);
		Assert.Equal(14, cs_camera.camera_lock);
		Assert.Equal("exit", cs_main.gui_state);

		// After the restart, the achievements page shows "70002" in gui_cell_big2. The school
		// ending's achievement thus outlasts the later new game.
		SaveTests.restart();
		cs_gui_title title = Hand.main.gui_title.GetComponent<cs_gui_title>();
		title.f_achievements();
		Assert.Equal("70002", title.gui_achievements.transform.Find("gui_cell_big2/pf_inv_cell").GetComponent<cs_inv_cell>().cell_value);
	}
}
