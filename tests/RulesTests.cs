/*
 * Checks the static bookkeeping of cs_main directly: limits on money, stamina and intimacy, the
 * weekday from daycount, hunger, equipment lookups, sell prices and the new-game reset. main boots
 * the rig and runs one frame so the GUI object and its cs_main exist, and tests that touch only
 * statics skip it.
 */
using UnityEngine;
using Xunit;

// The rules that cs_main keeps for every job.
public class RulesTests : GameTest
{
	static cs_main main()
	{
		Rig.boot();
		Engine.Run(1);
		return cs_main.gui_ref.GetComponent<cs_main>();
	}

	[Fact]
	public void money_stamina_and_intimacy_stay_within_their_bounds()
	{
		cs_main m = main();
		// Starting from 10000, -1000 leaves 9000 and updates the HUD text; -20000 would go
		// negative and is held at 0.
		cs_main.f_money_update(-1000);
		Assert.Equal(9000, cs_main.player.money);
		Assert.Equal("9000 ¥", Hand.text("gui_hud/gui_money/gui_text"));
		cs_main.f_money_update(-20000);
		Assert.Equal(0, cs_main.player.money);

		// Stamina is held between 0 and 100, so +20 stops at 100 and -130 at 0.
		cs_main.f_stamina_effect(20);
		Assert.Equal(100, cs_main.player.stamina);
		cs_main.f_stamina_effect(-130);
		Assert.Equal(0, cs_main.player.stamina);

		// With gfref 0, girl 0's score does not move; with gfref 2, -1 keeps the score at 0 but
		// takes dayscore to -1, and +30 then gives a score of 30 while dayscore reaches only 20
		// rather than 29.
		cs_main.f_intimacy_effect(5);
		Assert.Equal(0f, cs_main.girls[0].score);
		cs_main.player.gfref = 2;
		cs_main.f_intimacy_effect(-1f);
		Assert.Equal(0f, cs_main.girls[2].score);
		Assert.Equal(-1f, cs_main.girls[2].dayscore);
		cs_main.f_intimacy_effect(30);
		Assert.Equal(30f, cs_main.girls[2].score);
		Assert.Equal(20f, cs_main.girls[2].dayscore);
	}

	[Fact]
	public void weekday_follows_the_day_count_from_monday()
	{
		// Day 8 gives 1 and day 14 gives 7, so weeks of seven start on day 1.
		cs_main.player.daycount = 8;
		Assert.Equal(1, cs_main.f_check_weekday());
		cs_main.player.daycount = 14;
		Assert.Equal(7, cs_main.f_check_weekday());
	}

	[Fact]
	public void the_partner_is_hungry_when_food_or_drink_is_under_the_threshold()
	{
		cs_main.player.gfref = 1;
		cs_main.girls[1].food = 60; cs_main.girls[1].drink = 40;
		// With food 60 and drink 40, a threshold of 50 counts as hungry because drink is under it,
		// 25 does not, and raising drink to 60 clears it.
		Assert.True(cs_main.f_check_hungry(50));
		Assert.False(cs_main.f_check_hungry(25));
		cs_main.girls[1].drink = 60;
		Assert.False(cs_main.f_check_hungry(50));
	}

	[Fact]
	public void luck_is_the_hat_and_hold_is_the_held_item_id()
	{
		cs_main m = main();
		Assert.Equal(0, m.f_check_luck("category"));
		cs_main.player.equip[11] = "90401";
		Assert.Equal(904, m.f_check_luck("category"));
		cs_main.player.equip[8] = "31002/100/2";
		Assert.Equal("31002", m.f_check_hold(1));
		cs_main.player.gfref = 9;
		cs_main.girls[9].equip[8] = "90002";
		Assert.Equal("90002", m.f_check_hold(2));
	}

	[Fact]
	public void the_sell_price_comes_from_the_item_data()
	{
		cs_main m = main();
		Assert.Equal(5000, m.f_sell_price("93011"));
	}

	[Fact]
	public void a_new_game_reset_clears_a_played_game()
	{
		cs_main m = main();
		cs_main.player.money = 5; cs_main.player.daycount = 6; cs_main.player.pname = "Alice";
		cs_main.girls[3].score = 120;
		cs_main.storage.inventory[7] = "90900/0/1";
		cs_main.vr = 4;
		m.f_newgame_reset();
		Assert.Equal(10000, cs_main.player.money);
		Assert.Equal(1, cs_main.player.daycount);
		Assert.Equal("", cs_main.player.pname);
		Assert.Equal(0f, cs_main.girls[3].score);
		Assert.Equal("saki", cs_main.girls[2].name);
		Assert.Equal("0", cs_main.storage.inventory[7]);
		Assert.Equal(0, cs_main.vr);
	}
}
