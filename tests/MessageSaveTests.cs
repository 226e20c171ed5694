using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Texts, requests and saves.
public class MessageSaveTests : GameTest
{
	[Fact]
	public void texts_follow_the_language_fall_back_to_english_and_flag_a_missing_key()
	{
		cs_main.sett.lang = "ja";
		Assert.Equal("終了", cs_message.f_gui_string("quit"));
		Assert.Equal("Credits", cs_message.f_gui_string("credits"));
		Assert.Equal("error", cs_message.f_gui_string("no-such-key"));
		cs_main.sett.lang = "en";
		Assert.Contains("saki", cs_message.f_gui_string("getending", "saki"));
	}

	[Fact]
	public void yes_on_a_quit_request_quits_and_yes_on_a_study_request_studies()
	{
		Rig.boot();
		Engine.Run(1);
		cs_main main = cs_main.gui_ref.GetComponent<cs_main>();
		cs_main.req_action = "quitreq";
		cs_message.f_gui_req("quitreq", 2);
		Assert.True(main.transform.Find("gui_req/btn_yes").gameObject.activeSelf);
		main.f_req_yes();
		Assert.True(Application.quit_requested);
		Assert.False(main.transform.Find("gui_req").gameObject.activeSelf);

		cs_main.req_action = "kanjireq";
		cs_message.f_event_req("study", 10, "science", null);
		main.f_req_no();
		Assert.Equal(0, cs_main.player.grades[0]);
		cs_message.f_event_req("study", 10, "science", null);
		main.f_req_yes();
		Assert.Equal(4, cs_main.player.grades[0]);
	}

	[Fact]
	public void a_saved_slot_loads_back_and_a_missing_or_damaged_slot_is_refused()
	{
		Rig.boot();
		Engine.Run(1);
		cs_save save = cs_main.gui_ref.GetComponent<cs_save>();
		cs_main.player.pname = "Alice"; cs_main.player.daycount = 3; cs_main.player.money = 1234;
		cs_main.girls[9].name = "Robin";
		cs_main.storage.racks[2].items[0] = "31002/100/2";
		save.f_save_game(1);
		Assert.True(cs_save.f_check_save(1));
		Assert.True(File.Exists(Path.Combine(data_path, "sc3d_preview1.png")));

		cs_main.gui_ref.GetComponent<cs_main>().f_newgame_reset();
		Assert.True(save.f_load_game(1));
		Assert.Equal("Alice", cs_main.player.pname);
		Assert.Equal(3, cs_main.player.daycount);
		Assert.Equal(1234, cs_main.player.money);
		Assert.Equal("Robin", cs_main.girls[9].name);
		Assert.Equal("31002/100/2", cs_main.storage.racks[2].items[0]);

		Assert.False(cs_save.f_check_save(2));
		Assert.False(save.f_load_game(2));
		File.WriteAllText(Path.Combine(data_path, "sc3d_save2.xml"), "<broken");
		Assert.False(save.f_load_game(2));
		Assert.Equal("Alice", cs_main.player.pname);
	}

	[Fact]
	public void settings_and_purchases_are_read_back_at_start()
	{
		Rig.boot();
		Engine.Run(1);
		cs_main.sett.lang = "ja";
		cs_main.gui_ref.GetComponent<cs_save>().f_save_sett();
		Engine.Reset();
		cs_main.sett = new cs_main.class_sett();
		Rig.boot();
		Engine.Run(1);
		Assert.Equal("ja", cs_main.sett.lang);
		Assert.Equal("0", cs_main.prem.data[0]);
	}
}
