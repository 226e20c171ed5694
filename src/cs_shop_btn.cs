using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A buy button: a shop cell, the gachapon capsule or the hair shop cell. cs_gui_inv fills
/// cell_value and cell_price; the shop and gachapon buttons call f_buy, which puts the item (for a
/// gachapon, its capsule) in the bag.
/// </summary>
public class cs_shop_btn : MonoBehaviour
{
	public string cell_value = "0";
	public int cell_price;

	/// <summary>
	/// Shows the item sprite "item/i"+id on the "cell_img" child, or on this object when it has no
	/// such child. A missing sprite shows cs_main.spr_no_item.
	/// </summary>
	public void f_set_sprite(string id)
	{
		if (id.Length > 5)
		{
			id = id.Substring(0, 5);
		}
		Sprite spr = Resources.Load<Sprite>("item/i" + id);
		if (spr == null)
		{
			spr = cs_main.gui_ref.GetComponent<cs_main>().spr_no_item;
		}
		Transform cell_img = transform.Find("cell_img");
		if (cell_img == null)
		{
			cell_img = transform;
		}
		cell_img.GetComponent<Image>().sprite = spr;
	}

	/// <summary>
	/// Press feedback only: the button shrinks for a tenth of a second.
	/// </summary>
	public void f_simple_btn()
	{
		StartCoroutine(f_simple());
	}

	private IEnumerator f_simple()
	{
		transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		yield return new WaitForSeconds(0.1f);
		transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Money is checked before the bag, so a full bag with too little money shows "nomoney".
	/// f_find_empty writes the item into the bag, so the price is taken only once it is there.
	/// </summary>
	public void f_buy()
	{
		f_simple_btn();
		if (cs_main.player.money < cell_price)
		{
			cs_message.f_gui_message("nomoney");
		}
		else if (cs_gui_inv.f_find_empty(cell_value) == -1)
		{
			cs_message.f_gui_message("invfull");
		}
		else
		{
			cs_sfx.f_gui_sfx("sfx_cash");
			cs_main.f_money_update(-1 * cell_price);
		}
	}
}
