/*
 * Drives the town's buying and selling through the inventory GUI: Hand.use opens a counter by its
 * trigger name, shop_cells gathers the visible shop buttons of the left panel, and Hand.drag moves
 * items between cells given by value and index. Money, inventory slots and message texts are read
 * back after each action.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The town's shop, capsule machine, sell counters and hair salon.
public class ShopTests : GameTest
{
	static cs_gui_inv inv { get { return Hand.main.gui_inv.GetComponent<cs_gui_inv>(); } }

	/// <summary>
	/// Hidden cells are left out so that index 0 onward lines up with the prices shown.
	/// </summary>
	static cs_shop_btn[] shop_cells() { return inv.parent_left.GetComponentsInChildren<cs_shop_btn>().Where(c => c.gameObject.activeInHierarchy).ToArray(); }

	[Fact]
	public void the_shop_sells_for_money_and_the_capsule_bought_at_the_gachapon_holds_a_prize()
	{
		Play.game("scene_akihabara", 0);
		Hand.use("trigger_shop");
		Assert.Equal("shop", cs_main.gui_state);
		Assert.Equal("KONBINI", Hand.text("gui_inv/gui_inv_left/gui_title"));
		Assert.Equal(new[] { "150 ¥", "150 ¥", "250 ¥", "1200 ¥", "4000 ¥", "6000 ¥" }, shop_cells().Select(c => c.transform.Find("cell_price").GetComponent<UnityEngine.UI.Text>().text));
		// The third cell costs 250, leaving 9750 of 10000, and the item lands in inventory slot 2.
		shop_cells()[2].f_buy();
		Assert.Equal("31002", cs_main.storage.inventory[2]);
		Assert.Equal("9750 ¥", Hand.text("gui_inv/gui_money/gui_text"));

		Hand.main.f_inv_close();
		Hand.use("trigger_gachapon");
		Assert.Equal("300 ¥", Hand.text("gui_inv/gui_gachapon/cell_price"));
		Assert.Equal(new[] { "93011", "93012" }, inv.parent_left.GetComponentsInChildren<cs_inv_cell>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.cell_value));
		// A capsule costs 300, taking money to 9450, and arrives in slot 3 as 92001; dragging it
		// onto the 900 cell in slot 8 turns it into one of the two prizes listed, 93011 or 93012.
		inv.gui_gachapon.transform.Find("gacha_cell").GetComponent<cs_shop_btn>().f_buy();
		Assert.Equal("92001", cs_main.storage.inventory[3]);
		Assert.Equal(9450, cs_main.player.money);
		Hand.main.f_inv_close();
		Hand.main.f_inv_btn(1);
		Engine.Run(1);
		Hand.drag(Hand.cell("0", 3), Hand.cell("900", 8));
		Assert.Contains(cs_main.storage.inventory[3], new[] { "93011", "93012" });
	}

	[Fact]
	public void too_little_money_or_a_full_bag_buys_nothing_and_each_counter_buys_only_its_kind()
	{
		Play.game("scene_akihabara", 0);
		cs_main.player.money = 100;
		Hand.use("trigger_shop");
		// With 100 money the first 150 item is refused; with all 20 slots full the same buy
		// reports a full bag and takes no money.
		shop_cells()[0].f_buy();
		Assert.Equal("Not enough money.", Hand.text("gui_message/gui_text"));
		cs_main.player.money = 10000;
		for(int i = 0; i < 20; i++) cs_main.storage.inventory[i] = "30002";
		shop_cells()[0].f_buy();
		Assert.Equal("Your bag is full.", Hand.text("gui_message/gui_text"));
		Assert.Equal(10000, cs_main.player.money);

		Hand.main.f_inv_close();
		// With 93011 and 91001 in the first two slots, the trigger_sell counter leaves
		// sell_array[0] at "0" when offered slot 1 but sells slot 0 for 5000; trigger_sellsq then
		// takes slot 1 for 3000, emptying both slots.
		cs_main.storage.inventory = new[] { "93011", "91001" }.Concat(Enumerable.Repeat("0", 18)).ToArray();
		Hand.use("trigger_sell");
		Hand.drag(Hand.cell("0", 1), Hand.cell("93011", 0));
		Assert.Equal("0", cs_main.sell_array[0]);
		Hand.drag(Hand.cell("0", 0), Hand.cell("93011", 0));
		Assert.Equal("5000 ¥", Hand.text("gui_inv/gui_sell/cell_price"));
		Hand.main.f_sell();
		Assert.Equal(15000, cs_main.player.money);
		Hand.main.f_inv_close();
		Hand.use("trigger_sellsq");
		Hand.drag(Hand.cell("0", 1), Hand.cell("910", 0));
		Hand.main.f_sell();
		Assert.Equal(18000, cs_main.player.money);
		Assert.Equal(new[] { "0", "0" }, cs_main.storage.inventory.Take(2));
	}

	[Fact]
	public void the_salon_previews_a_style_and_colour_and_keeps_them_for_the_player_and_the_partner()
	{
		Play.game("scene_akihabara", 0, 9);
		Hand.use("trigger_hair");
		// The salon starts at style 1 of 14; the next style previews on the player for 1000, pink
		// raises that to 2000, and buying leaves 8000 with both kept on the player after closing.
		Assert.Equal("1/14", Hand.text("gui_inv/gui_hairstyle/gui_counter"));
		inv.f_hair_next();
		Assert.Equal("2mtail", Hand.main.obj_player.GetComponent<cs_customize>().hair);
		Assert.Equal("1000 ¥", Hand.text("gui_inv/gui_hairstyle/shop_cell/cell_price"));
		inv.f_hair_color("pink");
		Assert.Equal("2000 ¥", Hand.text("gui_inv/gui_hairstyle/shop_cell/cell_price"));
		inv.f_hair_buy();
		Hand.main.f_inv_close();
		Assert.Equal(8000, cs_main.player.money);
		Assert.Equal(("2mtail", "pink"), (cs_main.player.hair, cs_main.player.hcolor));
		Assert.Equal("2mtail", Hand.main.obj_player.GetComponent<cs_customize>().hair);

		// trigger_hair1 styles the partner instead, in gui_state hair_chara, and a new style alone
		// costs her 1000 into girls[9].
		Hand.use("trigger_hair1");
		Assert.Equal("hair_chara", cs_main.gui_state);
		inv.f_hair_next();
		Assert.Equal("2mtail", Hand.main.obj_chara.GetComponent<cs_customize>().hair);
		inv.f_hair_buy();
		Assert.Equal(("2mtail", 7000), (cs_main.girls[9].hair, cs_main.player.money));
	}

	[Fact]
	public void an_unchanged_look_is_free_an_unbought_one_goes_back_and_too_little_money_keeps_it()
	{
		Play.game("scene_akihabara", 0);
		cs_main.player.money = 500;
		Hand.use("trigger_hair");
		// Buying the unchanged look charges nothing; a new style at 1000 with only 500 is refused,
		// and closing restores "short" with the money untouched.
		inv.f_hair_buy();
		Assert.Equal(500, cs_main.player.money);
		inv.f_hair_next();
		inv.f_hair_buy();
		Assert.Equal("Not enough money.", Hand.text("gui_message/gui_text"));
		Hand.main.f_inv_close();
		Assert.Equal(("short", 500), (Hand.main.obj_player.GetComponent<cs_customize>().hair, cs_main.player.money));
	}
}
