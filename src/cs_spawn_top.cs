using System.Xml;
using UnityEngine;

/// <summary>
/// A spot that shows an item on top of it: a café table top (array_id into cs_cafe.cafe_array) or
/// a house place, a child of "house_array" (array_id into cs_main.storage.house). The item is the
/// Resources prefab named by its "file" node in xml_items, spawned as the child "obj_spawned"; an
/// item that can be picked up carries its own "pf_item_obtain" child.
/// </summary>
public class cs_spawn_top : MonoBehaviour
{
	public int array_id;

	void Start()
	{
		f_spawn_top();
	}

	public void f_spawn_top()
	{
		Transform old_item = transform.Find("obj_spawned");
		if (old_item != null)
		{
			// Renamed first: Destroy waits for the end of the frame, and a second call in the same
			// frame must not find the old item.
			old_item.name = "obj_despawned";
			Destroy(old_item.gameObject);
		}
		string item_id = cs_cafe.cafe_array[array_id];
		if (transform.parent != null && transform.parent.name == "house_array")
		{
			item_id = cs_main.storage.house[array_id];
		}
		if (item_id == "0")
		{
			return;
		}
		XmlNode node_file = cs_main.xml_items.SelectSingleNode("/index/item[uid=" + item_id.Substring(0, 5) + "]/file");
		if (node_file == null)
		{
			return;
		}
		GameObject pf_item = Resources.Load(node_file.InnerText, typeof(GameObject)) as GameObject;
		GameObject new_item = Instantiate(pf_item, transform.position, transform.rotation);
		new_item.name = "obj_spawned";
		new_item.transform.SetParent(transform);
		// A fruit tree shows the fruit its house entry holds.
		if (new_item.GetComponent<cs_fruit_spawn>() != null)
		{
			new_item.GetComponent<cs_fruit_spawn>().f_spawn();
		}
	}

	/// <summary>
	/// The morning refresh of a house place: a fruit tree on it grows one stage.
	/// </summary>
	public void f_daily_update()
	{
		foreach (Transform child in transform)
		{
			if (child.GetComponent<cs_fruit_spawn>() != null)
			{
				child.GetComponent<cs_fruit_spawn>().f_grow();
			}
		}
	}
}
