/*
 * Walks through the start of the game: the loader's fade between scenes, the title menu and the
 * two new-game paths, using the Rig, Play, Program and Hand helpers. title opens the title screen
 * and returns its cs_gui_title, so each test starts from the title. Fade progress is read from the
 * alpha of the loader overlay.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The boot, the title menu and a new game, through the example's rig and input.
public class StartTests : GameTest
{
	static cs_gui_title title() { return Play.title().gui_title.GetComponent<cs_gui_title>(); }

	[Fact]
	public void a_scene_change_fades_out_loads_and_fades_in_on_the_new_player()
	{
		title();
		Image overlay = GameObject.Find("Main").GetComponent<cs_loader>().gui_loading.GetComponent<Image>();
		Rig.load("scene_apart");
		Engine.Run(15);
		// Fifteen frames in, the overlay is part way faded; by the time the scene is loaded its
		// alpha is above 0.99, and after the fade-in it is inactive, with the new obj_player wired
		// into cs_main and the camera target and gui_state at "none".
		Assert.InRange(overlay.color.a, 0.1f, 0.9f);
		Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("scene_apart").isLoaded, 10));
		Assert.True(overlay.color.a > 0.99f);
		Assert.True(Rig.faded_in("scene_apart"));
		Assert.False(overlay.gameObject.activeSelf);
		GameObject player = GameObject.Find("obj_player");
		Assert.Same(player, cs_main.gui_ref.GetComponent<cs_main>().obj_player);
		Assert.Same(player, Camera.main.GetComponent<cs_camera>().camera_target);
		Assert.Equal("none", cs_main.gui_state);
	}

	[Fact]
	public void the_title_menu_shows_its_texts_and_achievements_and_quit_asks_to_quit()
	{
		cs_gui_title menu = title();
		Assert.Equal("New game", Play.text(menu.gui_main_menu, "btn_new_game/gui_text"));
		Assert.Equal("Load game", Play.text(menu.gui_main_menu, "btn_load_game/gui_text"));
		Assert.Equal("Quit", Play.text(menu.gui_main_menu, "btn_quit/gui_text"));
		// Without mobile set, the premium entry stays hidden.
		Assert.False(menu.transform.Find("gui_main_menu/title_premium").gameObject.activeSelf);

		// Storing 90201 in achievements[2] fills the second big cell and its legend, while the
		// unearned first cell holds "0"; the title's f_quit_btn sets quit_requested at once, with
		// no question asked.
		cs_main.sett.achievements[2] = "90201";
		menu.f_achievements();
		Assert.False(menu.gui_main_menu.activeSelf);
		Assert.Equal("Ending with saki", Play.text(menu.gui_achievements, "gui_cell_big2/gui_legend/gui_text"));
		Assert.Equal("90201", menu.gui_achievements.transform.Find("gui_cell_big2/pf_inv_cell").GetComponent<cs_inv_cell>().cell_value);
		Assert.Equal("0", menu.gui_achievements.transform.Find("gui_cell_big1/pf_inv_cell").GetComponent<cs_inv_cell>().cell_value);

		menu.f_quit_btn();
		Assert.True(Application.quit_requested);
	}

	[Fact]
	public void a_story_mode_game_refuses_a_short_name_then_starts_on_the_train()
	{
		cs_gui_title menu = title();
		menu.f_title_pre();
		menu.f_mode(2);
		menu.f_title_create();
		GameObject.Find("obj_player").GetComponent<cs_customize>().f_hair_type("long");
		// A two-letter name is refused and the create panel stays open; with five letters, mode 2
		// starts scene_intro with gfref 0, the day text of the first day on the HUD and a portrait
		// image written.
		Program.type("gui_main/gui_title/gui_create/gui_cname/cname_input", "Al");
		menu.f_title_chara();
		Assert.Equal("The name needs 3 letters or more.", Hand.text("gui_req/gui_text"));
		Assert.True(menu.gui_create.activeSelf);

		Program.type("gui_main/gui_title/gui_create/gui_cname/cname_input", "Alice");
		menu.f_title_chara();
		Assert.True(Rig.faded_in("scene_intro"));
		Assert.Equal("Alice", cs_main.player.pname);
		Assert.Equal("long", cs_main.player.hair);
		Assert.Equal("long", GameObject.Find("obj_player").GetComponent<cs_customize>().hair);
		Assert.Equal(0, cs_main.player.gfref);
		Assert.Equal("日 1/8", Hand.text("gui_hud/gui_day/gui_text"));
		Assert.True(File.Exists(Path.Combine(data_path, "sc3d_portrait.png")));
	}

	[Fact]
	public void a_free_mode_game_stores_the_partner_and_starts_at_home_with_her()
	{
		cs_gui_title menu = title();
		menu.f_title_pre();
		menu.f_mode(0);
		// In mode 0 the character step opens a second panel for the partner; f_title_final stores
		// her name and hair as girls[9], sets gfref 9 and starts scene_apart with her active and
		// 10000 money.
		menu.f_title_create();
		Program.type("gui_main/gui_title/gui_create/gui_cname/cname_input", "Alice");
		menu.f_title_chara();
		Assert.True(menu.gui_create_chara.activeSelf);
		GameObject.Find("npc_girl").GetComponent<cs_customize>().f_hair_type("ponytail");
		Program.type("gui_main/gui_title/gui_create_chara/gui_cname_chara/cname_input", "Robin");
		menu.f_title_final();

		Assert.True(Rig.faded_in("scene_apart"));
		Assert.Equal("Alice", cs_main.player.pname);
		Assert.Equal(9, cs_main.player.gfref);
		Assert.Equal("Robin", cs_main.girls[9].name);
		Assert.Equal("ponytail", cs_main.girls[9].hair);
		GameObject partner = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;
		Assert.True(partner.activeInHierarchy);
		Assert.Equal("ponytail", partner.GetComponent<cs_customize>().hair);
		Assert.Equal("10000 ¥", Hand.text("gui_hud/gui_money/gui_text"));
	}
}
