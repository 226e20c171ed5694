/*
 * Holds Hand, the helpers every test uses to act on the GUI, and tests of the bag, equipment,
 * recycle bin and items used from the hand. Hand wraps Program's cell lookups and drags and runs a
 * frame after each, so the panel has refreshed before the next check. Tests fill the bag, open it
 * with f_inv_btn and drag between bag cells ("0") and groups such as 700 for equipment, 999 for
 * the bin and 900 for the hand. They then check inventory and equip.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player's hand on the GUI: the example's cells and drags (Program), a click that stays down
// for two frames, the texts shown and the bag filled.
public static class Hand
{
	/// <summary>
	/// Looked up anew on each read, so it follows whichever scene is loaded.
	/// </summary>
	public static cs_main main { get { return cs_main.gui_ref.GetComponent<cs_main>(); } }

	// A spot used (Play.use) and its panel built, a frame later.
	public static void use(string spot)
	{
		Play.use(GameObject.Find(spot));
		Engine.Run(1);
	}

	public static GameObject cell(string slot, int place) { return Program.cell(slot, place); }

	public static void drag(GameObject from, GameObject to)
	{
		Program.drag(from, to);
		Engine.Run(1);
	}

	/// <summary>
	/// Enters, presses and holds mouse 0 for two frames before releasing, then runs one more frame,
	/// so code reading the held button sees it down.
	/// </summary>
	public static void click(GameObject cell)
	{
		class_pointer a = cell.GetComponent<class_pointer>();
		Input.SetKey("mouse 0", true);
		a.OnPointerEnter(null);
		a.OnPointerDown(null);
		Engine.Run(2);
		a.OnPointerUp(null);
		Input.SetKey("mouse 0", false);
		Engine.Run(1);
	}

	public static string text(string path) { return cs_main.gui_ref.transform.Find(path).GetComponent<Text>().text; }

	// The bag's first cells hold these items.
	public static void bag(params string[] items) { items.CopyTo(cs_main.storage.inventory, 0); }
}

// The bag and the equipment of the player and the partner.
public class InventoryTests : GameTest
{
	[Fact]
	public void the_bag_opens_for_the_player_and_the_partner_and_a_drag_dresses_them()
	{
		Play.game("scene_apart", 0, 9);
		Hand.bag("70002");
		Hand.main.f_inv_btn(1);
		Engine.Run(1);
		Assert.Equal("inv_player", cs_main.gui_state);
		Assert.Equal("INVENTORY", Hand.text("gui_inv/gui_inv_left/gui_title"));
		// 70002 dropped on equipment slot 2 is worn, and the 71011 worn there before comes back
		// into the bag cell.
		Hand.drag(Hand.cell("0", 0), Hand.cell("700", 2));
		Assert.Equal("70002", cs_main.player.equip[2]);
		Assert.Equal("71011", cs_main.storage.inventory[0]);
		Assert.True(Hand.main.obj_player.transform.Find("body/mesh_70002").gameObject.activeSelf);
		// A click on the worn item shows its id and price in gui_info.
		Hand.click(Hand.cell("700", 2));
		Assert.Equal("70002\n2500 ¥", Hand.text("gui_info/gui_text"));

		Hand.main.f_inv_close();
		Assert.Equal("none", cs_main.gui_state);
		Hand.main.f_inv_btn(2);
		Engine.Run(1);
		Assert.Equal("inv_chara", cs_main.gui_state);
		// The partner's view uses the same bag, so the 71011 returned above now dresses her
		// equip[2].
		Hand.drag(Hand.cell("0", 0), Hand.cell("700", 2));
		Assert.Equal("71011", cs_main.girls[9].equip[2]);
		Assert.True(Hand.main.obj_chara.transform.Find("body/mesh_71011").gameObject.activeSelf);
	}

	/// <summary>
	/// open starts the home scene first, while open_bag only fills and opens the bag in a running
	/// game.
	/// </summary>
	static void open(params string[] items)
	{
		Play.game("scene_apart", 0);
		open_bag(items);
	}

	static void open_bag(params string[] items)
	{
		Hand.bag(items);
		Hand.main.f_inv_btn(1);
		Engine.Run(1);
	}

	[Fact]
	public void a_wrong_slot_refuses_an_item_and_bag_cells_merge_stacks_up_to_99_or_swap()
	{
		open("70002", "93011/0/3", "93011/0/2", "30001", "93011/0/60", "93011/0/50");
		// 70002 is refused by slot 800/4, which keeps 80004.
		Hand.drag(Hand.cell("0", 0), Hand.cell("800", 4));
		Assert.Equal("80004", cs_main.player.equip[4]);
		Hand.drag(Hand.cell("0", 1), Hand.cell("0", 2));
		Hand.drag(Hand.cell("0", 0), Hand.cell("0", 3));
		Hand.drag(Hand.cell("0", 4), Hand.cell("0", 5));
		// Cell 1 merges into cell 2 (3 + 2 = 5), cells 0 and 3 swap, and cell 4 merging into cell
		// 5 (60 + 50) caps at 99, leaving cell 4 empty.
		Assert.Equal(new[] { "30001", "0", "93011/0/5", "70002", "0", "93011/0/99" }, cs_main.storage.inventory.Take(6));
		// Dragging the worn item from 700/2 to an empty bag cell takes it off.
		Hand.drag(Hand.cell("700", 2), Hand.cell("0", 1));
		Assert.Equal("0", cs_main.player.equip[2]);
		Assert.Equal("71011", cs_main.storage.inventory[1]);
	}

	[Fact]
	public void the_bin_deletes_an_item_and_a_photos_file_but_refuses_the_body()
	{
		Play.game("scene_apart", 0);
		Hand.bag("90900/0/1", "11008");
		Directory.CreateDirectory(data_path);
		string photo = Path.Combine(data_path, "sc3d_scr01.png");
		File.WriteAllText(photo, "png");
		// A photo file is written and listed as photo 1, so deleting item 90900/0/1 can be seen to
		// remove both.
		cs_main.player.photo.Add("1");
		Hand.use("spot_recycle");
		Assert.Equal("RECYCLE", Hand.text("gui_inv/gui_recycle/gui_title"));
		Hand.drag(Hand.cell("0", 0), Hand.cell("999", 20));
		Assert.Equal("0", cs_main.storage.inventory[0]);
		Assert.False(File.Exists(photo));
		Assert.Empty(cs_main.player.photo);
		// 11008 is refused by the bin and stays in its cell.
		Hand.drag(Hand.cell("0", 1), Hand.cell("999", 20));
		Assert.Equal("11008", cs_main.storage.inventory[1]);
		Assert.Equal("You can't do that.", Hand.text("gui_message/gui_text"));
	}

	[Fact]
	public void in_the_hand_a_capsule_opens_a_book_opens_and_a_cursed_hat_stops_the_hat_lottery()
	{
		Play.game("scene_apart", 0);
		// With equip[11] set to 90401, using 92000 later is refused.
		cs_main.player.equip[11] = "90401";
		open_bag("92001", "92000", "90008");
		// 92001 dropped on the hand slot 900/8 opens: its bag cell becomes one of two results, and
		// the hand stays empty.
		Hand.drag(Hand.cell("0", 0), Hand.cell("900", 8));
		Assert.Contains(cs_main.storage.inventory[0], new[] { "93011", "93012" });
		Assert.Equal("0", cs_main.player.equip[8]);
		Hand.drag(Hand.cell("0", 1), Hand.cell("900", 8));
		Assert.Equal("92000", cs_main.storage.inventory[1]);
		Assert.Equal("Bad luck stops you.", Hand.text("gui_message/gui_text"));
		// 90008 stays in the hand and shows book_recipes.
		Hand.drag(Hand.cell("0", 2), Hand.cell("900", 8));
		Assert.Equal("90008", cs_main.player.equip[8]);
		Assert.True(Hand.main.gui_book.transform.Find("book_recipes").gameObject.activeInHierarchy);
	}

	[Fact]
	public void two_capsules_bought_take_two_cells_and_the_first_opens_in_the_hand()
	{
		Play.game("scene_akihabara", 0);
		Hand.use("trigger_gachapon");
		cs_shop_btn buy = Hand.main.gui_inv.GetComponent<cs_gui_inv>().gui_gachapon.transform.Find("gacha_cell").GetComponent<cs_shop_btn>();
		// The test expects the two capsules bought in bag cells 2 and 3. Cell 2 opens in the hand,
		// while cell 3 stays 92001.
		buy.f_buy();
		buy.f_buy();
		Hand.main.f_inv_close();
		open_bag();
		Hand.drag(Hand.cell("0", 2), Hand.cell("900", 8));
		Assert.Contains(cs_main.storage.inventory[2], new[] { "93011", "93012" });
		Assert.Equal("92001", cs_main.storage.inventory[3]);
	}
}
