using UnityEngine;

/// <summary>
/// Dresses a body from its equip array: cs_main.player.equip for obj_player, the girl's equip for a
/// body with cs_ref, else the NPC's clothes_array. Worn pieces are skinned meshes under "body",
/// named "mesh_" plus the item id, that are shown or hidden. The tail (slot 6), the hat or
/// accessory (slot 11) and the held item (slot 8) are prefabs loaded from Resources "item/o" plus
/// the id and put on the hips, the head and the right hand.
/// </summary>
public class cs_clothes : MonoBehaviour
{
	public GameObject obj_hold;
	public GameObject obj_hat;
	public GameObject obj_shirt;
	public int clothes_layer = 0;

	// Skirt bones of the body rig; 003 to 005 exist only on rigs with long skirts.
	public GameObject body_skirt_l;
	public GameObject body_skirt_r;
	public GameObject body_skirt_l_001;
	public GameObject body_skirt_r_001;
	public GameObject body_skirt_l_002;
	public GameObject body_skirt_r_002;
	public GameObject body_skirt_l_003;
	public GameObject body_skirt_r_003;
	public GameObject body_skirt_l_004;
	public GameObject body_skirt_r_004;
	public GameObject body_skirt_l_005;
	public GameObject body_skirt_r_005;

	private Transform hand_bone;
	private Transform head_bone;
	private Transform hips_bone;
	private GameObject obj_tail;
	private GameObject obj_pet;
	private string shoes_id = "0";

	public void f_initialize ()
	{
		hand_bone = transform.Find("body/metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R");
		head_bone = transform.Find("body/metarig/hips/spine/chest/neck/head");
		hips_bone = transform.Find("body/metarig/hips");
		body_skirt_l = f_bone("bone_skirt_l");
		body_skirt_r = f_bone("bone_skirt_r");
		body_skirt_l_001 = f_bone("bone_skirt_l.001");
		body_skirt_r_001 = f_bone("bone_skirt_r.001");
		body_skirt_l_002 = f_bone("bone_skirt_l.002");
		body_skirt_r_002 = f_bone("bone_skirt_r.002");
		body_skirt_l_003 = f_bone("bone_skirt_l.003");
		body_skirt_r_003 = f_bone("bone_skirt_r.003");
		body_skirt_l_004 = f_bone("bone_skirt_l.004");
		body_skirt_r_004 = f_bone("bone_skirt_r.004");
		body_skirt_l_005 = f_bone("bone_skirt_l.005");
		body_skirt_r_005 = f_bone("bone_skirt_r.005");
	}

	private GameObject f_bone (string bone_name)
	{
		Transform bone = class_deepchild.FindDeepChild(hips_bone, bone_name);
		if (bone == null)
		{
			return null;
		}
		return bone.gameObject;
	}

	private string[] f_equip ()
	{
		if (gameObject.name == "obj_player")
		{
			return cs_main.player.equip;
		}
		if (GetComponent<cs_ref>())
		{
			return cs_main.girls[GetComponent<cs_ref>().ref_id].equip;
		}
		return GetComponent<cs_npc>().clothes_array;
	}

	// "id/uses/count" values are worn by their 5-character id.
	private string f_id (string item_value)
	{
		if (item_value.Length > 5)
		{
			return item_value.Substring(0, 5);
		}
		return item_value;
	}

	// The piece worn there before goes, and the new one is put on the bone.
	private GameObject f_attach (GameObject old_item, string item_value, Transform bone)
	{
		if (old_item != null)
		{
			Destroy(old_item);
		}
		string item_id = f_id(item_value);
		if (item_id == "0")
		{
			return null;
		}
		GameObject pf_item = Resources.Load("item/o" + item_id, typeof(GameObject)) as GameObject;
		GameObject new_item = Instantiate(pf_item, bone.position, bone.rotation);
		new_item.transform.parent = bone;
		// Held objects are known by their prefab name (holds_onehand, "pf_pillow").
		new_item.name = pf_item.name;
		return new_item;
	}

	public void f_clothes_update ()
	{
		if (hips_bone == null)
		{
			f_initialize();
		}
		string[] equip = f_equip();
		Transform body = transform.Find("body");
		foreach (Transform mesh in body)
		{
			if (mesh.name.StartsWith("mesh_") && mesh.name != "mesh_body")
			{
				mesh.gameObject.SetActive(false);
			}
		}
		// Slots 0 and 1 are the body itself; 3, 6, 8 and 11 are dressed by their own methods.
		obj_shirt = null;
		for (int i = 2; i < 11; i++)
		{
			Transform mesh = body.Find("mesh_" + f_id(equip[i]));
			if (mesh != null && i != 3 && i != 6 && i != 8)
			{
				mesh.gameObject.SetActive(true);
				if (i == 2)
				{
					obj_shirt = mesh.gameObject;
				}
			}
		}
		f_change_shoes(equip[3]);
		obj_tail = f_attach(obj_tail, equip[6], hips_bone);
		// A pet (910) worn in slot 7 rides on the head.
		obj_pet = f_attach(obj_pet, f_id(equip[7]).StartsWith("910") ? equip[7] : "0", head_bone);
		f_change_acc(equip[11]);
		f_restore_hold();
	}

	public void f_change_shoes (string item_id)
	{
		Transform body = transform.Find("body");
		Transform mesh = body.Find("mesh_" + shoes_id);
		if (mesh != null)
		{
			mesh.gameObject.SetActive(false);
		}
		shoes_id = f_id(item_id);
		mesh = body.Find("mesh_" + shoes_id);
		if (mesh != null)
		{
			mesh.gameObject.SetActive(true);
		}
	}

	public void f_change_acc (string item_id)
	{
		if (hips_bone == null)
		{
			f_initialize();
		}
		obj_hat = f_attach(obj_hat, item_id, head_bone);
	}

	public void f_change_hold (string item_id)
	{
		if (hips_bone == null)
		{
			f_initialize();
		}
		obj_hold = f_attach(obj_hold, item_id, hand_bone);
	}

	/// <summary>
	/// Takes the held item back from slot 8; an NPC keeps its hold in its own clothes_array.
	/// </summary>
	public void f_restore_hold ()
	{
		if (GetComponent<cs_npc>() != null)
		{
			f_change_hold(GetComponent<cs_npc>().clothes_array[8]);
		}
		else
		{
			f_change_hold(f_equip()[8]);
		}
	}

	public void f_hide_hat ()
	{
		if (obj_hat != null)
		{
			obj_hat.SetActive(false);
		}
	}

	public void f_restore_hat ()
	{
		if (obj_hat != null)
		{
			obj_hat.SetActive(true);
		}
	}

	public void f_hide_tail ()
	{
		if (obj_tail != null)
		{
			obj_tail.SetActive(false);
		}
	}

	public void f_restore_tail ()
	{
		if (obj_tail != null)
		{
			obj_tail.SetActive(true);
		}
	}
}
