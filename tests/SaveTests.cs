/*
 * Runs the save, load, settings, language, phone-menu and purchase flows through the GUI button
 * handlers, writing real files under data_path and checking both the texts shown and the files
 * left behind. restart resets the engine and gives sett and prem fresh objects before returning to
 * the title, so whatever is present afterwards must have been read back from disk. gui_state is
 * checked after the handlers to follow which menu is open.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Saving from the phone and loading from the title, the settings and the language, the
// phone's help, update log and quit, and the premium card on the billing stand-in.
public class SaveTests : GameTest
{
	static cs_main main() { return cs_main.gui_ref.GetComponent<cs_main>(); }

	static cs_gui_btns btns() { return main().gui_btns.GetComponent<cs_gui_btns>(); }

	// The game closes and starts again on the title: the statics are as a new start has them.
	internal static void restart()
	{
		Engine.Reset();
		// Without these two lines the settings and premium data of the earlier run would stay in
		// memory, and the checks after a restart would pass without reading any file.
		cs_main.sett = new cs_main.class_sett();
		cs_main.prem = new cs_main.class_prem();
		Play.title();
	}

	[Fact]
	public void a_game_saved_from_the_phone_shows_its_slot_and_preview_on_the_title_and_continues()
	{
		Rig.start("scene_apart");
		cs_main.player.money = 1234;
		cs_main.player.pname = "Alice";
		cs_main.player.daycount = 3;
		cs_main.girls[9].name = "Robin";
		cs_main.storage.racks[2].items[0] = "31002/100/2";
		PhoneTests.open_phone();
		btns().f_save_load_btn();
		Assert.Equal("phone_save", cs_main.gui_state);
		Assert.Equal("SAVE GAME", Hand.text("gui_save_load/gui_header/gui_text"));
		// f_save_game(1) writes slot 1 along with its preview image sc3d_preview1.png.
		main().GetComponent<cs_save>().f_save_game(1);
		Assert.Equal("SLOT 1", Hand.text("gui_save_load/slot1/gui_header/gui_text"));
		Assert.True(File.Exists(Path.Combine(data_path, "sc3d_preview1.png")));
		btns().f_save_load_cancel();
		Assert.Equal("phone", cs_main.gui_state);

		restart();
		// After the restart the game is reset so the load has something to restore; slot 1 is
		// listed by name with a preview 320 pixels high and fully opaque, while slot 2 reads NO
		// DATA and refuses to continue.
		main().f_newgame_reset();
		btns().f_save_load_btn();
		Assert.Equal("LOAD GAME", Hand.text("gui_save_load/gui_header/gui_text"));
		Assert.Equal("NO DATA", Hand.text("gui_save_load/slot2/gui_header/gui_text"));
		RawImage preview = cs_main.gui_ref.transform.Find("gui_save_load/slot1/gui_img").GetComponent<RawImage>();
		Assert.Equal(320, preview.texture.height);
		Assert.Equal(1f, preview.color.a);
		cs_gui_title title = main().gui_title.GetComponent<cs_gui_title>();
		title.f_continue_btn(2);
		Assert.Equal("There is no save data.", Hand.text("gui_req/gui_text"));
		title.f_continue_btn(1);
		// Continuing slot 1 fades into scene_apart with the money, name, day count, partner name
		// and rack item as they were saved.
		Assert.True(Rig.faded_in("scene_apart"));
		Assert.Equal("1234 ¥", Hand.text("gui_hud/gui_money/gui_text"));
		Assert.Equal(("Alice", 3, "Robin", "31002/100/2"), (cs_main.player.pname, cs_main.player.daycount, cs_main.girls[9].name, cs_main.storage.racks[2].items[0]));
	}

	[Fact]
	public void a_damaged_save_is_refused_and_a_save_of_the_eighth_day_with_a_partner_resumes_at_school()
	{
		Play.title();
		// A file holding "<broken" is still listed as SLOT 1, but continuing reports damage and
		// leaves the name already in memory untouched.
		File.WriteAllText(Path.Combine(data_path, "sc3d_save1.xml"), "<broken");
		btns().f_save_load_btn();
		Assert.Equal("SLOT 1", Hand.text("gui_save_load/slot1/gui_header/gui_text"));
		cs_main.player.pname = "Alice";
		main().gui_title.GetComponent<cs_gui_title>().f_continue_btn(1);
		Assert.Equal("The save data is damaged.", Hand.text("gui_req/gui_text"));
		Assert.Equal("Alice", cs_main.player.pname);
		btns().f_save_load_cancel();
		Assert.False(btns().gui_save_load.activeSelf);
		Assert.True(main().gui_title.transform.Find("gui_main_menu").gameObject.activeSelf);

		// A save with daycount 8 and gfref 1 resumes in scene_school instead of the apartment.
		cs_main.player.daycount = 8;
		cs_main.player.gfref = 1;
		main().GetComponent<cs_save>().f_save_game(2);
		btns().f_save_load_btn();
		main().gui_title.GetComponent<cs_gui_title>().f_continue_btn(2);
		Assert.True(Rig.faded_in("scene_school"));
	}

	[Fact]
	public void the_language_chosen_in_the_settings_changes_the_texts_and_is_kept_after_a_restart()
	{
		Play.title();
		btns().f_sett_btn();
		Assert.Equal("Language : English", Hand.text("gui_settings/btn_lang/gui_text"));
		btns().f_lang_btn();
		// Picking ja colours its label with the highlight before f_lang_save applies it; the
		// settings header switches at once, and the title texts switch after f_sett_save.
		btns().f_set_lang(cs_main.gui_ref.transform.Find("gui_language/lang_ja/gui_lang").gameObject);
		Assert.Equal<Color>(new Color32(48, 255, 109, 255), cs_main.gui_ref.transform.Find("gui_language/lang_ja/gui_lang/gui_text").GetComponent<Text>().color);
		btns().f_lang_save();
		Assert.Equal("設定", Hand.text("gui_settings/gui_header/gui_text"));
		btns().f_sett_save();
		Assert.Equal("ニューゲーム", Hand.text("gui_title/gui_main_menu/btn_new_game/gui_text"));
		// A text that Japanese lacks stays English.
		Assert.Equal("Achievements", Hand.text("gui_title/gui_main_menu/btn_achievements/gui_text"));
		// An unknown key yields "error".
		Assert.Equal("error", cs_message.f_gui_string("no-such-key"));

		restart();
		// After the restart the language reads back as "ja", and prem.data[0] is still "0" because
		// nothing was bought.
		Assert.Equal("ja", cs_main.sett.lang);
		Assert.Equal("0", cs_main.prem.data[0]);
		Assert.Equal("ニューゲーム", Hand.text("gui_title/gui_main_menu/btn_new_game/gui_text"));
	}

	[Fact]
	public void the_settings_buttons_step_their_values_which_are_kept_after_a_restart()
	{
		Play.title();
		btns().f_sett_btn();
		// Each name steps its setting once: music once, sensitivity once, scroll three times and
		// aspect twice, ending at OFF, 1.5, 0.5 and 2:1.
		foreach(string button in new[] { "gui_music", "gui_sensitivity", "gui_scroll", "gui_scroll", "gui_scroll", "gui_aratio", "gui_aratio" }) Program.click("gui_main/gui_settings", "f_sett_step", button);
		// 2:1 on the 16:9 screen letterboxes the view.
		Assert.Equal(8f / 9f, Camera.main.rect.height, 4);
		btns().f_sett_save();

		restart();
		// A 2:1 view on a 16:9 screen fills 8/9 of the height and leaves 1/18 above and below, so
		// the restored aspect shows in the camera's rect.y.
		Assert.Equal(1f / 18f, Camera.main.rect.y, 4);
		btns().f_sett_btn();
		string[] shown = { "gui_music", "gui_sensitivity", "gui_scroll", "gui_aratio" };
		Assert.Equal(new[] { "Music : OFF", "Sensitivity : 1.5", "Scroll : 0.5", "Aspect : 2:1" }, System.Array.ConvertAll(shown, b => Hand.text("gui_settings/" + b + "/gui_text")));
	}

	[Fact]
	public void music_off_in_the_settings_stops_the_scenes_music_at_once_and_on_plays_it_again()
	{
		Play.game("scene_apart");
		AudioSource music = GameObject.Find("obj_audio").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		PhoneTests.open_phone().f_settings_btn();
		// Each step of gui_music starts or stops the scene's music at once, while the settings
		// stay open.
		Program.click("gui_main/gui_settings", "f_sett_step", "gui_music");
		Assert.False(music.isPlaying);
		Program.click("gui_main/gui_settings", "f_sett_step", "gui_music");
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void the_phone_opens_the_controls_the_update_log_and_the_settings_and_asks_before_quitting()
	{
		Rig.start("scene_apart");
		cs_phone phone = PhoneTests.open_phone();
		phone.f_controls_btn();
		Assert.True(btns().transform.Find("gui_controls").gameObject.activeSelf);
		phone.f_updates_btn();
		// Opening the update log hides the controls panel, and saving the settings from the phone
		// returns gui_state to "phone" and writes sc3d_sett.xml.
		Assert.False(btns().transform.Find("gui_controls").gameObject.activeSelf);
		Assert.StartsWith("Version", Hand.text("gui_btns/screen/gui_scroll_parent/gui_scroll_rect/Text"));
		phone.f_settings_btn();
		Assert.Equal("phone_settings", cs_main.gui_state);
		btns().f_sett_save();
		Assert.Equal("phone", cs_main.gui_state);
		Assert.True(File.Exists(Path.Combine(data_path, "sc3d_sett.xml")));

		phone.f_quit_btn();
		Assert.Equal("Quit the game?", Hand.text("gui_req/gui_text"));
		Assert.True(main().transform.Find("gui_req/btn_yes").gameObject.activeSelf);
		// f_req_no leaves quit_requested false; f_req_yes sets it and closes the request panel.
		main().f_req_no();
		Assert.False(Application.quit_requested);
		phone.f_quit_btn();
		main().f_req_yes();
		Assert.True(Application.quit_requested);
		Assert.False(main().transform.Find("gui_req").gameObject.activeSelf);
	}

	[Fact]
	public void the_premium_card_stays_unpaid_until_the_store_itself_accepts_and_then_stays_bought()
	{
		// With mobile set the title shows the premium entry; the premium buy is refused as
		// user-cancelled, the money product is unavailable and restore adds nothing, so prem.data
		// stays at two "0"s and no sc3d_iap.xml is written.
		cs_main.mobile = true;
		Play.title();
		Assert.Equal("UNLOCK FULL GAME", Hand.text("gui_title/gui_main_menu/title_premium/gui_text"));
		GameObject shop = cs_main.gui_ref.transform.Find("gui_shop").gameObject;
		shop.SetActive(true);
		Purchaser purchaser = shop.GetComponent<Purchaser>();
		purchaser.f_activate();
		Assert.Equal("BUY", Hand.text("gui_shop/gui_buy1/gui_text"));
		purchaser.BuyIAPPrem();
		Assert.Equal("Purchase Failed. PurchaseFailureReason: UserCancelled", Hand.text("gui_shop/gui_desc"));
		purchaser.BuyIAPMoney();
		Assert.Equal("Cancelled. Product is not found or not available for purchase", Hand.text("gui_shop/gui_desc"));
		purchaser.RestorePurchases();
		Assert.Equal(new[] { "0", "0" }, cs_main.prem.data);
		Assert.False(File.Exists(Path.Combine(data_path, "sc3d_iap.xml")));

		// Once the store accepts, the premium card reads BOUGHT and prem.data[0] holds 99701;
		// after a restart f_activate shows it bought again while the money card still reads BUY,
		// and the title entry becomes PREMIUM ITEMS.
		StoreStandIn.AcceptNextPurchase();
		purchaser.BuyIAPPrem();
		Assert.Equal("BOUGHT", Hand.text("gui_shop/gui_buy1/gui_text"));
		Assert.Equal("99701", cs_main.prem.data[0]);

		restart();
		cs_main.gui_ref.transform.Find("gui_shop").GetComponent<Purchaser>().f_activate();
		Assert.Equal("BOUGHT", Hand.text("gui_shop/gui_buy1/gui_text"));
		Assert.Equal("BUY", Hand.text("gui_shop/gui_buy2/gui_text"));
		main().gui_title.GetComponent<cs_gui_title>().f_title_menu();
		Assert.Equal("PREMIUM ITEMS", Hand.text("gui_title/gui_main_menu/title_premium/gui_text"));
	}
}
