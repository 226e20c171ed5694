/*
 * Checks the NPCs of the school and shrine: classmates and their talk, the shrine's visitors, the
 * weekday timetable, the guard's arrest, and the lesson and grades. Each test starts a scene at a
 * chosen hour and day and lets the creator spawn its people for a few seconds. It then talks to an
 * NPC by using its obj_h_dummy and answers with f_req_yes or f_req_no. npcs lists only the cs_npc
 * components under one creator group.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The people of the school and the shrine, the guard, and the school day.
public class NpcTests : GameTest
{
	static cs_npc[] npcs(string group) { return GameObject.Find("npc_creator/" + group).GetComponentsInChildren<cs_npc>(); }

	[Fact]
	public void a_classmate_met_at_school_and_invited_becomes_the_partner()
	{
		cs_main main = Play.game("scene_school", hour: 9.5f);
		Engine.Run(seconds(3));
		// At 9.5 the three classmates with ref_id 1, 2 and 3 are all out.
		Assert.Equal(new[] { 1, 2, 3 }, npcs("girls").Select(n => n.GetComponent<cs_ref>().ref_id).OrderBy(i => i));
		cs_npc saki = npcs("girls").First(n => n.npc_name == "saki");

		// Using her obj_h_dummy opens the npcgirl talk with her line and a request.
		Play.use(saki.obj_h_dummy);
		Assert.Equal("npcgirl", cs_main.gui_state);
		Assert.Equal("saki : Let's have lunch together.", Hand.text("gui_message/gui_text"));
		Assert.Equal("Shall we go together?", Hand.text("gui_req/gui_text"));
		// Accepting makes her the partner: gfref becomes her ref_id 2, the NPC is hidden, and
		// obj_chara takes her id and hair.
		Program.click("gui_main", "f_req_yes", null);
		Engine.Run(5);
		Assert.Equal(2, cs_main.player.gfref);
		Assert.False(saki.gameObject.activeSelf);
		Assert.True(main.obj_chara.activeInHierarchy);
		Assert.Equal(2, main.obj_chara.GetComponent<cs_ref>().ref_id);
		Assert.Equal("ponytail", main.obj_chara.GetComponent<cs_customize>().hair);
		Assert.Equal("none", cs_main.gui_state);
	}

	[Fact]
	public void in_free_mode_a_classmate_talks_and_she_and_the_partner_come_dressed()
	{
		// Free mode from the title creates the player and the partner with names typed into the
		// inputs, then finishes into the apartment.
		cs_gui_title menu = Play.title().gui_title.GetComponent<cs_gui_title>();
		menu.f_title_pre();
		menu.f_mode(0);
		menu.f_title_create();
		Program.type("gui_main/gui_title/gui_create/gui_cname/cname_input", "Alice");
		menu.f_title_chara();
		Program.type("gui_main/gui_title/gui_create_chara/gui_cname_chara/cname_input", "Robin");
		menu.f_title_final();
		Assert.True(Rig.faded_in("scene_apart"));
		Rig.load("scene_school");
		// The school's single classmate npc_girl may take long to spawn, so the wait is up to 60
		// seconds.
		Assert.True(Engine.RunUntil(() => GameObject.Find("npc_creator/girls/npc_girl") != null, seconds(60)));
		cs_npc ayano = npcs("girls").Single();
		Play.use(ayano.obj_h_dummy);
		Assert.Equal("Did you do the homework?", Hand.text("gui_req/gui_text"));
		// She and the partner wear meshes 70001 and 71011.
		Assert.True(ayano.transform.Find("body/mesh_70001").gameObject.activeSelf);
		Assert.True(Hand.main.obj_chara.transform.Find("body/mesh_71011").gameObject.activeSelf);
	}

	[Fact]
	public void a_visitor_talks_and_walks_on_and_a_partner_asks_no_classmate_along()
	{
		// At 10 the shrine has one visitor, whose message starts with npcjinja-gen.
		Play.game("scene_jinja", hour: 10f);
		Engine.Run(seconds(2));
		cs_npc visitor = npcs("visitors").Single();
		Assert.StartsWith("npcjinja-gen", visitor.obj_h_dummy.GetComponent<cs_action>().message);
		Play.use(visitor.obj_h_dummy);
		Assert.Equal("npctalk", visitor.sub_behavior);
		Assert.True(cs_main.gui_ref.transform.Find("gui_req/btn_ok").gameObject.activeSelf);
		// Declining ends the talk, and half a second later she walks on.
		Program.click("gui_main", "f_req_no", null);
		Engine.Run(seconds(0.5f));
		Assert.NotEqual("npctalk", visitor.sub_behavior);
		Assert.Equal("none", cs_main.gui_state);

		// At 8 there is no bus, and three seconds later there are no visitors.
		Play.game("scene_jinja", hour: 8f);
		Assert.True(GameObject.Find("obj_bus") == null);
		Engine.Run(seconds(3));
		Assert.Empty(npcs("visitors"));
	}

	[Fact]
	public void the_class_follows_the_weekday_and_on_sunday_a_classmate_sits_on_the_bench()
	{
		// Day 3 runs class 3 with teacher2, and every classmate goes to wp_sports.
		Play.game("scene_school", hour: 9.5f, day: 3);
		Engine.Run(seconds(3));
		Assert.Equal(3, GameObject.Find("npc_creator").GetComponent<cs_npc_create>().school_class);
		Assert.Equal("teacher2", GameObject.Find("wp_class/npc_teacher").GetComponent<cs_npc>().behavior);
		Assert.All(npcs("girls"), n => Assert.Same(GameObject.Find("wp_sports"), n.obj_wp));

		// Day 7 has no class: only ref_id 1 comes, seated on the bench, with items at sunday_spot.
		Play.game("scene_school", hour: 9.5f, day: 7);
		Engine.Run(seconds(1));
		Assert.Equal(0, GameObject.Find("npc_creator").GetComponent<cs_npc_create>().school_class);
		cs_npc girl = npcs("girls").Single();
		Assert.Equal(1, girl.GetComponent<cs_ref>().ref_id);
		Assert.Equal(6, girl.sit_state);
		Assert.True(GameObject.Find("trigger_bench/sunday_spot/items") != null);
	}

	[Fact]
	public void a_guard_who_sees_the_player_undressed_chases_arrests_and_fines_her_and_the_banner_goes()
	{
		cs_main main = Play.game("scene_school", hour: 11.5f);
		// Emptying slot 5 undresses the player, who is put 4 units along z from the guard.
		cs_main.player.equip[5] = "0";
		GameObject guard = GameObject.Find("wp_class/npc_teacher");
		GameObject player = main.obj_player;
		player.transform.position = guard.transform.position + new Vector3(0, 0, 4);
		// The guard starts chasing within 30 seconds and calls out, and the arrest follows within
		// 2.
		Assert.True(Engine.RunUntil(() => guard.GetComponent<cs_npc>().sub_behavior == "chase", seconds(30)));
		Assert.EndsWith(" : Stop right there!", Hand.text("gui_message/gui_text"));
		Assert.True(Engine.RunUntil(() => cs_main.gui_state == "arrest", seconds(2)));
		Assert.Equal("ARRESTED", Hand.text("gui_announce/gui_text"));
		// By camera_lock 2 the announcement is gone and the player stands 1.5 beyond arrest_spot
		// along z.
		Assert.True(Engine.RunUntil(() => cs_camera.camera_lock == 2, seconds(5)));
		Assert.EndsWith(" : You are under arrest!", Hand.text("gui_message/gui_text"));
		Assert.False(cs_main.gui_ref.transform.Find("gui_announce").gameObject.activeSelf);
		Assert.Equal(GameObject.Find("wp_class/arrest_spot").transform.position + new Vector3(0, 0, 1.5f), player.transform.position);
		Engine.Run(seconds(2));
		// The fine takes 1000 from 10000 and item 90101 goes into the bag. Twenty more seconds
		// leave 9000, so the fine is charged once.
		Assert.Equal(9000, cs_main.player.money);
		Assert.Contains("90101", cs_main.storage.inventory);
		Engine.Run(seconds(20));
		Assert.Equal(9000, cs_main.player.money);
	}

	[Fact]
	public void the_school_day_rings_in_class_gives_kanji_study_and_shows_the_grades()
	{
		// Starting at 8.95, four seconds run past the bell.
		cs_main main = Play.game("scene_school", hour: 8.95f);
		Engine.Run(seconds(4));
		Assert.Equal("sfx_bell", GameObject.Find("npc_creator/obj_bell").GetComponent<AudioSource>().last_played.name);
		Assert.True(GameObject.Find("wp_class/obj_chalk2") != null);
		Assert.Equal("npcteacher1", GameObject.Find("wp_class/npc_teacher").GetComponent<cs_npc>().obj_h_dummy.GetComponent<cs_action>().message);

		Engine.Send(main.obj_player, "OnTriggerEnter", GameObject.Find("trigger_desk").GetComponent<Collider>());
		main.obj_player.transform.position = new Vector3(-3, 0, 8);
		Engine.Run(30);
		Play.click(GameObject.Find("trigger_desk/trigger_menu/obj_kanji"));
		Assert.StartsWith("Study", Hand.text("gui_req/gui_text"));
		// Studying raises skills[1] to 2 and puts 4 in grades[0].
		Program.click("gui_main", "f_req_yes", null);
		Assert.Equal(2, cs_main.player.skills[1]);
		Assert.Equal(4, cs_main.player.grades[0]);

		// girls[1]'s first grade set to 20 shows at the head of the sheet's second column,
		// gui_scores1.
		cs_main.girls[1].grades[0] = 20;
		Play.use(GameObject.Find("obj_board/trigger_grades"));
		GameObject sheet = main.gui_btns.transform.Find("gui_grades").gameObject;
		Assert.True(sheet.activeInHierarchy);
		Assert.Equal(new[] { cs_main.player.pname, "ayano", "saki", "yui" }, Enumerable.Range(0, 4).Select(i => Play.text(sheet, "gui_name" + i)));
		// The player's column gives each grade on its own line, with blanks for untaken ones, then
		// the total over 50.
		Assert.Equal("4\n \n \n \n \n \n4/50点", Play.text(sheet, "gui_scores0"));
		Assert.StartsWith("20\n", Play.text(sheet, "gui_scores1"));
	}
}
