/*
 * Plays the café job end to end through the GUI. start opens the job; order waits for a customer's
 * order on one of the two table screens; serve buys the dish's ingredients, cooks them and carries
 * the dish to that table's desk. The tests loop order and serve, then read the screen text, the
 * job score and the player's money.
 */
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// The café job: customers order, the player cooks and serves, and five customers end it.
public class CafeTests : GameTest
{
	/// <summary>
	/// Built anew on every read from obj_table0 and obj_table1, so it always returns the current
	/// screens.
	/// </summary>
	static cs_screen[] screens { get { return new[] { 0, 1 }.Select(i => GameObject.Find("obj_cafe").transform.Find("obj_table" + i + "/obj_screen").GetComponent<cs_screen>()).ToArray(); } }

	static string shown(cs_screen screen) { return screen.transform.Find("screen/text").GetComponent<UnityEngine.UI.Text>().text; }

	static void start()
	{
		Play.game("scene_akihabara", 0);
		// Twenty "0" cells start the bag, so the first cells are the ones the drags in serve take
		// from.
		cs_main.storage.inventory = Enumerable.Repeat("0", 20).ToArray();
		Hand.use("trigger_arubaito");
		Hand.main.f_req_yes();
	}

	// The next order on a screen, once a customer has sat and ordered.
	static cs_screen order()
	{
		// order_id "0" means no order yet; the wait lasts up to 3000 frames.
		Assert.True(Engine.RunUntil(() => screens.Any(s => s.order_id != "0"), 3000));
		return screens.First(s => s.order_id != "0");
	}

	// The ingredients are got at the café's counter and cooked in its kitchen; the dish goes to the
	// bag, then to the hand, and is served at the desk.
	static void serve(cs_screen screen, string dish)
	{
		Hand.use("trigger_cafe_shop");
		cs_shop_btn[] goods = Hand.main.gui_inv.GetComponent<cs_gui_inv>().parent_left.GetComponentsInChildren<cs_shop_btn>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		// Each recipe node of the item whose uid is the dish names one ingredient. It is bought
		// from the active shop button with the matching cell_value; First throws if no button
		// matches.
		foreach(XmlNode r in cs_main.xml_items.SelectNodes("/index/item[uid=" + dish + "]/recipe")) goods.First(g => g.cell_value == r.InnerText).f_buy();
		Hand.main.f_inv_close();
		Hand.use("spot_cafecook");
		// Only the first two bag cells go into the cooker's slots 1 and 2, so the dish's recipe
		// has to fill exactly those two cells.
		Hand.drag(Hand.cell("0", 0), Hand.cell("300", 1));
		Hand.drag(Hand.cell("0", 1), Hand.cell("300", 2));
		Hand.main.gui_inv.transform.Find("gui_cooking/gui_cook_btn").GetComponent<cs_cook_btn>().f_cook();
		// The dish comes from slot 0 of container 998 into the bag's first cell, then, through
		// inventory tab 1, into slot 8 of container 900.
		Hand.drag(Hand.cell("998", 0), Hand.cell("0", 0));
		Hand.main.f_inv_close();
		Hand.main.f_inv_btn(1);
		Engine.Run(1);
		Hand.drag(Hand.cell("0", 0), Hand.cell("900", 8));
		Hand.main.f_inv_close();
		// Entering the table's trigger_2desk serves the held dish to that table's customer.
		Engine.Send(Hand.main.obj_player, "OnTriggerEnter", screen.transform.parent.Find("trigger_2desk").GetComponent<Collider>());
	}

	[Fact]
	public void the_job_seats_five_customers_who_eat_what_the_player_cooks_and_serves_and_pays_the_score()
	{
		start();
		// The job sets vr to 5, hides the GUI and costs 10 stamina.
		Assert.Equal((5, "nogui", 90), (cs_main.vr, cs_main.gui_state, cs_main.player.stamina));
		Assert.Equal("GET READY", Hand.text("gui_announce/gui_text"));
		for(int i = 0; i < 5; i++)
		{
			cs_screen screen = order();
			Assert.StartsWith("TIME : ", shown(screen));
			serve(screen, screen.order_id);
			Assert.Equal("COMPLETE", shown(screen));
		}
		Assert.True(Engine.RunUntil(() => cs_main.vr == 0, 3000));
		Assert.Equal("VICTORY", Hand.text("gui_announce/gui_text"));
		Assert.Equal(10000 + cs_cafe.cafe_score, cs_main.player.money);
		// Each customer scores 200 + 3 × 600 = 2000, so five make 10000. That pay is added to the
		// starting 10000, for 20000 in all.
		Assert.Equal(5 * (200 + 3 * 600), cs_cafe.cafe_score);
		Assert.Equal("none", cs_main.gui_state);
	}

	[Fact]
	public void a_wrong_dish_sends_the_customer_away_and_a_late_order_fails_each_costing_200()
	{
		start();
		cs_screen screen = order();
		// Whichever of 33001 and 33002 was not ordered is cooked, so the served dish is always
		// wrong.
		serve(screen, screen.order_id == "33001" ? "33002" : "33001");
		Assert.NotEqual("COMPLETE", shown(screen));
		Assert.True(Engine.RunUntil(() => Hand.text("gui_message/gui_text").EndsWith(" : That is not what I ordered."), seconds(20)));
		// The wrong dish costs 200. The next order, left to time out, costs 200 more for −400,
		// which the VR panel shows.
		Assert.Equal(-200, cs_cafe.cafe_score);
		Assert.True(Engine.RunUntil(() => screens.Any(s => shown(s) == "FAILURE"), seconds(330)));
		Assert.Equal(-400, cs_cafe.cafe_score);
		Assert.EndsWith(" : I'm leaving!", Hand.text("gui_message/gui_text"));
		Assert.Equal("-400", Hand.text("gui_vr/gui_text"));
	}
}
