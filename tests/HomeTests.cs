/*
 * Checks the home's storage in the apartment: the wardrobe, fridge, house, rack, ema stand and
 * kitchen panels, a dish served to the partner at the table, spoiling overnight and a planted
 * tree. Items go into the bag with Hand.bag, panels open with Hand.use and items move with
 * Hand.drag. Cells are named by slot group and index: "0" is the bag, while groups such as 995,
 * 940 and 905 map to racks, house and ema. Each test checks the storage arrays afterward, and
 * nights are passed with f_sleep and Play.night.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The home's places, the kitchen, dinner at the table, food overnight and the fruit tree.
public class HomeTests : GameTest
{
	/// <summary>
	/// The house's numbered place i under house_array, where furniture put in house[i] is spawned.
	/// </summary>
	static Transform place(int i) { return GameObject.Find("house_array").transform.Find("obj_spawn_top" + i); }

	[Fact]
	public void the_home_places_take_and_give_items_and_furniture_stands_on_its_place_with_its_rack()
	{
		Play.game("scene_apart", 0);
		Hand.bag("70002", "30001/100/3", "94001", "90501");
		Hand.use("spot_wardrobe");
		Assert.Equal("WARDROBE", Hand.text("gui_inv/gui_inv_right/gui_title"));
		// The wardrobe's 996 cells are stored in racks[0].
		Hand.drag(Hand.cell("0", 0), Hand.cell("996", 0));
		Assert.Equal("70002", cs_main.storage.racks[0].items[0]);
		Hand.main.f_inv_close();
		Hand.use("spot_fridge");
		// In the fridge panel, 995 cells land in racks[3]. The bag cell left behind becomes "0",
		// and dragging back into bag cell 0 empties the rack cell again.
		Hand.drag(Hand.cell("0", 1), Hand.cell("995", 1));
		Assert.Equal(("0", "30001/100/3"), (cs_main.storage.inventory[1], cs_main.storage.racks[3].items[1]));
		Hand.drag(Hand.cell("995", 1), Hand.cell("0", 0));
		Assert.Equal(("30001/100/3", "0"), (cs_main.storage.inventory[0], cs_main.storage.racks[3].items[1]));
		Hand.main.f_inv_close();

		Hand.use("spot_house");
		// Placing furniture in house[5] spawns it at place 5 with its own spot_rack. Using that
		// rack opens state racka with rack_id 5, so its 995 cells are stored in racks[5].
		Hand.drag(Hand.cell("0", 2), Hand.cell("940", 5));
		Assert.Equal("94001", cs_main.storage.house[5]);
		Assert.NotNull(place(5).Find("obj_spawned/spot_rack"));
		Hand.main.f_inv_close();
		Hand.use("spot_rack");
		Assert.Equal(("racka", 5), (cs_main.gui_state, cs_main.rack_id));
		Hand.drag(Hand.cell("0", 3), Hand.cell("995", 0));
		Assert.Equal("90501", cs_main.storage.racks[5].items[0]);
	}

	[Fact]
	public void the_ema_stand_takes_only_ema_and_the_house_only_furniture_and_no_rack_that_holds_things()
	{
		Play.game("scene_apart", 0);
		Hand.bag("30002", "90501", "94001");
		Hand.use("spot_ema");
		// The ema stand refuses the first item and takes the second, so ema reads "0" then
		// "90501".
		Hand.drag(Hand.cell("0", 0), Hand.cell("905", 0));
		Hand.drag(Hand.cell("0", 1), Hand.cell("905", 1));
		Assert.Equal(new[] { "0", "90501" }, cs_main.storage.ema.Take(2));
		Hand.main.f_inv_close();
		Hand.use("spot_house");
		// Likewise the house refuses the first item and takes the furniture at place 6.
		Hand.drag(Hand.cell("0", 0), Hand.cell("940", 5));
		Hand.drag(Hand.cell("0", 2), Hand.cell("940", 6));
		Assert.Equal(new[] { "0", "94001" }, cs_main.storage.house.Skip(5).Take(2));
		// An item put in place 6's rack makes the furniture refuse to go back to the bag.
		cs_main.storage.racks[6].items[0] = "70002";
		Hand.drag(Hand.cell("940", 6), Hand.cell("0", 1));
		Assert.Equal("94001", cs_main.storage.house[6]);
		Assert.Equal("It is not empty.", Hand.text("gui_message/gui_text"));
	}

	[Fact]
	public void cooking_turns_the_ingredients_into_a_dish_for_stamina_and_refuses_what_it_cannot()
	{
		Play.game("scene_apart", 0);
		Hand.bag("31002", "30002", "30001/80/3", "31002/60/3");
		Hand.use("spot_kitchen");
		cs_cook_btn cook = Hand.main.gui_inv.transform.Find("gui_cooking/gui_cook_btn").GetComponent<cs_cook_btn>();
		// Before anything is added, the legend shows the stamina cost of 1.
		Assert.Equal("<color='yellow'>stamina : -1</color>", Hand.text("gui_inv/gui_cooking/gui_legend/gui_text"));
		Hand.drag(Hand.cell("0", 0), Hand.cell("300", 1));
		Hand.drag(Hand.cell("0", 1), Hand.cell("300", 2));
		// The two ingredients in cooking cells 1 and 2 become one dish in racks[4][0], both cells
		// are emptied, and stamina goes from 100 to 99.
		cook.f_cook();
		Assert.Equal(new[] { "33002/100/3", "0", "0" }, cs_main.storage.racks[4].items.Take(3));
		Assert.Equal(99, cs_main.player.stamina);
		Hand.drag(Hand.cell("0", 2), Hand.cell("300", 1));
		Engine.Run(60);
		// 30001/80/3 alone in cell 1 cannot be cooked.
		cook.f_cook();
		Assert.Equal("You can't do that.", Hand.text("gui_message/gui_text"));
		Hand.drag(Hand.cell("0", 3), Hand.cell("300", 2));
		Engine.Run(60);
		// With a second ingredient the recipe is valid, but the earlier dish still fills the
		// output, so cooking is refused.
		cook.f_cook();
		Assert.Equal("It is not empty.", Hand.text("gui_message/gui_text"));
		// Moving the dish from output 998 to the bag frees the output, and zero stamina then
		// blocks cooking.
		Hand.drag(Hand.cell("998", 0), Hand.cell("0", 0));
		cs_main.player.stamina = 0;
		Engine.Run(60);
		cook.f_cook();
		Assert.Equal("You are too tired.", Hand.text("gui_message/gui_text"));
		cs_main.player.stamina = 50;
		Engine.Run(60);
		cook.f_cook();
		// At 50 stamina it cooks: the first dish sits in bag cell 0 and the new one in
		// racks[4][0], its middle field 70 lying between the inputs' 80 and 60.
		Assert.Equal(("33002/100/3", "33001/70/3"), (cs_main.storage.inventory[0], cs_main.storage.racks[4].items[0]));
	}

	[Fact]
	public void a_dish_left_on_the_table_is_the_hungry_partners_dinner()
	{
		Play.game("scene_apart", 0, 9);
		// Her food is set low before the scene reloads so that she arrives hungry. The load is
		// finished when load_kind is empty.
		cs_main.girls[9].food = 20f;
		Rig.load("scene_apart");
		Assert.True(Engine.RunUntil(() => cs_loader.load_kind == string.Empty, 200));
		// The bag holds a serving of the dish she asks for, reqfood.
		Hand.bag(cs_main.girls[9].reqfood + "/100/3");
		GameObject table = GameObject.Find("trigger_table");
		// Waits until the partner's chosen bench is the table and she is seated.
		Assert.True(Engine.RunUntil(() => Hand.main.obj_chara.GetComponent<cs_chara>().f_check_bench(false) == table && cs_chara.sit_state != 0, 1000));
		// The player sits down at the table too: were he standing, she would stand up.
		Engine.Send(Hand.main.obj_player, "OnTriggerEnter", table.GetComponent<Collider>());
		Program.key("e");
		Hand.use("spot_table");
		// The dish goes onto the table's cell, racks[2], which starts the eat state.
		Hand.drag(Hand.cell("0", 0), Hand.cell("995", 0));
		Hand.main.f_inv_close();
		Assert.Equal("eat", cs_main.gui_state);
		Assert.True(Engine.RunUntil(() => cs_main.gui_state == "none", 3000));
		Assert.Equal("Thanks for the meal.", Hand.text("gui_message/gui_text"));
		// Eating empties the table cell and clears her request, and her food rises from 20 to
		// above 50.
		Assert.Equal(("0", ""), (cs_main.storage.racks[2].items[0], cs_main.girls[9].reqfood));
		Assert.True(cs_main.girls[9].food > 50f);
	}

	[Fact]
	public void food_in_the_bag_and_on_the_shelves_spoils_overnight()
	{
		Play.game("scene_apart", 0);
		Hand.bag("30001/100/3", "70002");
		cs_main.storage.racks[3].items[0] = "32001/50/3";
		Hand.main.f_sleep();
		Assert.True(Play.night());
		// Overnight the middle field of each food item drops by 30, in the bag (100 to 70) and on
		// the shelf (50 to 20). The non-food 70002 stays as it was.
		Assert.Equal(new[] { "30001/70/3", "70002" }, cs_main.storage.inventory.Take(2));
		Assert.Equal("32001/20/3", cs_main.storage.racks[3].items[0]);
	}

	[Fact]
	public void a_planted_tree_grows_its_fruit_night_by_night_and_ripe_fruit_is_picked_into_the_bag()
	{
		Play.game("scene_apart", 0);
		Hand.bag("94301");
		Hand.use("spot_house");
		Hand.drag(Hand.cell("0", 0), Hand.cell("940", 7));
		Hand.main.f_inv_close();
		Hand.main.f_sleep();
		Assert.True(Play.night());
		// After one night the planted tree's entry reads 94301/111/100, and after two it reads
		// 94301/222/100.
		Assert.Equal("94301/111/100", cs_main.storage.house[7]);
		Transform fruit = place(7).Find("obj_spawned/spawn0/fruit_spawned");
		// After the first night the fruit cannot yet be picked.
		Assert.False(fruit.Find("pf_item_obtain").gameObject.activeSelf);
		Hand.main.f_sleep();
		Assert.True(Play.night());
		Assert.Equal("94301/222/100", cs_main.storage.house[7]);
		// Ripe fruit is tinted #E0402A.
		ColorUtility.TryParseHtmlString("#E0402A", out Color ripe);
		Assert.Equal(ripe, fruit.GetComponent<Renderer>().material.GetColor("_Color"));
		// Picking gives 32001 to the bag and turns the middle field to 022.
		Play.use(fruit.Find("pf_item_obtain").gameObject);
		Assert.Equal("32001", cs_main.storage.inventory[0]);
		Assert.Equal("94301/022/100", cs_main.storage.house[7]);
	}
}
