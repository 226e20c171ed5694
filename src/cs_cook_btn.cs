using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The cook button of gui_cooking. A press turns the ingredients of slots 1..8 into the dish whose
/// recipe nodes in xml_items list the same ids, and puts it in the result slot 0. Home cooking
/// uses the open rack and costs 1 stamina; café cooking uses cs_cafe.cafecook_array and is free.
/// After a press the button rests for a second, so a double click cooks once.
/// </summary>
public class cs_cook_btn : MonoBehaviour
{
	private float timer;

	public void f_timer_reset()
	{
		timer = 0f;
	}

	public void f_cook()
	{
		if (timer > 0f)
		{
			return;
		}
		timer = 1f;
		string[] cook_array = cs_main.storage.racks[cs_main.rack_id].items;
		if (cs_main.gui_state == "cafecook")
		{
			cook_array = cs_cafe.cafecook_array;
		}
		// Ingredients are compared by their five-character ids in sorted order, so the slot order
		// does not matter. Their freshness (the second part, 100 when missing) is averaged into
		// the dish's fillage.
		List<string> ingredients = new List<string>();
		int fillage = 0;
		for (int i = 1; i < 9; i++)
		{
			if (cook_array[i] != "0")
			{
				string[] spl = cook_array[i].Split('/');
				ingredients.Add(spl[0]);
				if (spl.Length > 1) { fillage += int.Parse("0" + spl[1]); } else { fillage += 100; }
			}
		}
		if (ingredients.Count == 0)
		{
			return;
		}
		ingredients.Sort();
		string dish = "0";
		foreach (XmlNode node in cs_main.xml_items.SelectNodes("/index/item[recipe]"))
		{
			List<string> recipe = new List<string>();
			foreach (XmlNode r in node.SelectNodes("recipe"))
			{
				recipe.Add(r.InnerText);
			}
			recipe.Sort();
			if (string.Join(",", recipe) == string.Join(",", ingredients))
			{
				dish = node.SelectSingleNode("uid").InnerText;
			}
		}
		if (dish == "0")
		{
			cs_message.f_gui_message("cantdo");
		}
		else if (cook_array[0] != "0")
		{
			cs_message.f_gui_message("notempty");
		}
		else if (cs_main.gui_state == "cooking" && cs_main.player.stamina < 1)
		{
			cs_message.f_gui_message("tootired");
		}
		else
		{
			if (cs_main.gui_state == "cooking")
			{
				cs_main.f_stamina_effect(-1);
			}
			// A fresh dish has the default three bites.
			cook_array[0] = dish + "/" + (fillage / ingredients.Count).ToString() + "/3";
			for (int i = 1; i < 9; i++)
			{
				cook_array[i] = "0";
			}
			cs_sfx.f_gui_sfx("sfx_prize");
			// The open cooking cells are redrawn from the array; bag cells (slot "0") stay.
			foreach (GameObject cell in GameObject.FindGameObjectsWithTag("tag_inv_cell"))
			{
				cs_inv_cell cell_ref = cell.GetComponent<cs_inv_cell>();
				if (cell_ref.cell_slot[0] != "0" && cell_ref.cell_ref < 9)
				{
					cell_ref.cell_value = cook_array[cell_ref.cell_ref];
					cell_ref.f_set_sprite(cell_ref.cell_value);
				}
			}
		}
	}

	void Update()
	{
		if (timer > 0f)
		{
			timer -= Time.deltaTime;
		}
	}
}
