// The host's part: the character bodies that the scenes and prefabs hold. A body is a root with the
// scripts, then a "body" model (Animator, with its controller's transitions) whose first child
// mesh_body carries the face materials, a hidden skinned mesh "mesh_<id>" for every wearable item,
// and the metarig bones found by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.AI;

public static class Chara
{
	// The bones under body/metarig that the scripts find, by path.
	static readonly string[] bones =
	{
		"hips/spine/chest/neck/head",
		"hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L",
		"hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R",
		"hips/hips.001/thigh.L/shin.L/foot.L",
		"hips/hips.001/thigh.R/shin.R/foot.R",
		"hips/bone_skirt_l/bone_skirt_l.001/bone_skirt_l.002/bone_skirt_l.003/bone_skirt_l.004/bone_skirt_l.005",
		"hips/bone_skirt_r/bone_skirt_r.001/bone_skirt_r.002/bone_skirt_r.003/bone_skirt_r.004/bone_skirt_r.005"
	};

	// The bones of a hair prefab under metarig, every chain cs_hair sways.
	static readonly string[] hair_bones =
	{
		"bone_hroot/bone_htop.001", "bone_hroot/bone_htop.002", "bone_hroot/bone_htop.003",
		"bone_hroot/bone_hleft", "bone_hroot/bone_hright",
		"bone_hroot/bone_hback.001/bone_htail_right.001/bone_htail_right.002/bone_htail_right.003",
		"bone_hroot/bone_hback.002/bone_htail.001/bone_htail.002/bone_htail.003/bone_htail.004",
		"bone_hroot/bone_hback.003/bone_htail_left.001/bone_htail_left.002/bone_htail_left.003"
	};

	// The transitions of the characters' controller that cs_chara waits for, each at its clip's end:
	// a sitting or lying down goes on to its idle, from which f_sit stands up (tag_idle), and a
	// standing up to AAAIdle, from which f_sit sits again.
	static readonly Dictionary<string, string> transitions = new Dictionary<string, string>
	{
		{ "metarig|SitGround", "metarig|SitGroundIdle" },
		{ "metarig|SitBench", "metarig|SitBenchIdle" },
		{ "metarig|SitMove", "metarig|SitBenchIdle" },
		{ "metarig|Swing", "metarig|SwingIdle" },
		{ "metarig|SitCafe", "metarig|SitCafeIdle" },
		{ "metarig|SitDeck", "metarig|SitDeckIdle" },
		{ "metarig|Swimring", "metarig|SwimringIdle" },
		{ "metarig|SitDolphin", "metarig|SitDolphinIdle" },
		{ "metarig|Sleep", "metarig|SleepIdle" },
		{ "metarig|SitGroundUp", "metarig|AAAIdle" },
		{ "metarig|SitBenchUp", "metarig|AAAIdle" },
		{ "metarig|SitSawUp", "metarig|AAAIdle" },
		{ "metarig|SitCafeUp", "metarig|AAAIdle" },
		{ "metarig|SitDeckUp", "metarig|AAAIdle" },
		{ "metarig|SwimringUp", "metarig|AAAIdle" },
		{ "metarig|SitDolphinUp", "metarig|AAAIdle" },
		{ "metarig|SleepUp", "metarig|AAAIdle" }
	};

	// Built once and again after an Engine.Reset, which destroys them.
	static GameObject hair_mark, pf_ico_alert;

	// The player: layer 8, the one the camera and the partner's probes leave out.
	public static GameObject player(GameObject parent, Vector3 position)
	{
		GameObject go = Build.obj("obj_player", parent, position, typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(Buoyancy),
			typeof(NavMeshObstacle), typeof(cs_customize), typeof(cs_clothes), typeof(cs_body), typeof(cs_skirt));
		cs_body body = go.GetComponent<cs_body>();
		body.head_bone = setup(go, "Player", 8);
		body.obj_h_dummy = Build.obj("obj_h_dummy", go);
		return go;
	}

	// The partner, layer 11. cs_chara starts when its OnEnable runs at the next frame: it then moves
	// obj_h_dummy and obj_chara_block onto the head and dresses the body of cs_main.player.gfref.
	public static GameObject partner(GameObject parent, Vector3 position, int ref_id)
	{
		GameObject go = Build.obj("obj_chara", parent, position, typeof(Rigidbody), typeof(CapsuleCollider), typeof(NavMeshAgent), typeof(Buoyancy),
			typeof(cs_ref), typeof(cs_customize), typeof(cs_clothes), typeof(cs_walk), typeof(cs_behavior), typeof(cs_chara), typeof(cs_skirt));
		go.GetComponent<cs_ref>().ref_id = ref_id;
		cs_chara chara = go.GetComponent<cs_chara>();
		chara.head_bone = setup(go, "Chara", 11);
		chara.obj_h_dummy = Build.obj("obj_h_dummy", go);
		Build.obj("obj_chara_block", go);
		Build.obj("player_projector", go, typeof(Projector));
		chara.audio_src = go.AddComponent<AudioSource>();
		chara.audio_fsteps = go.AddComponent<AudioSource>();
		chara.pf_ico_alert = ico_alert();
		return go;
	}

	// An NPC, layer 14; pf_npc_girl (girl) carries cs_ref for a story girl. As a prefab it is inactive,
	// since cs_npc_create activates each copy once it is dressed.
	public static GameObject npc(GameObject parent, Vector3 position, bool prefab, bool girl = false)
	{
		GameObject go = Build.obj(girl ? "pf_npc_girl" : "pf_npc", parent, position, typeof(Rigidbody), typeof(CapsuleCollider), typeof(NavMeshAgent),
			typeof(cs_customize), typeof(cs_clothes), typeof(cs_walk), typeof(cs_npc), typeof(cs_skirt));
		if(girl) go.AddComponent<cs_ref>();
		setup(go, "Untagged", 14);
		cs_npc npc = go.GetComponent<cs_npc>();
		npc.obj_h_dummy = Build.obj("obj_h_dummy", go, typeof(cs_action));
		// The player meets her there: a talk starts with a click (cs_main.f_action).
		Build.trigger(npc.obj_h_dummy, Vector3.one).gameObject.tag = "tag_action";
		Build.obj("obj_obstacle", go, typeof(NavMeshObstacle));
		npc.audio_src = go.AddComponent<AudioSource>();
		npc.audio_fsteps = go.AddComponent<AudioSource>();
		npc.pf_ico_alert = ico_alert();
		if(!prefab) return go;
		go.SetActive(false);
		return Engine.MakePrefab(go);
	}

	// The icon that floats over a head (cs_ico_alert): a sprite, with alert_img for a food's picture.
	public static GameObject ico_alert()
	{
		if(pf_ico_alert != null) return pf_ico_alert;
		pf_ico_alert = Engine.MakePrefab(Build.obj("pf_ico_alert", null, typeof(SpriteRenderer), typeof(cs_ico_alert)));
		Build.obj("alert_img", pf_ico_alert, typeof(SpriteRenderer));
		return pf_ico_alert;
	}

	// A hair prefab for every file of xml_hair: the mesh with its two slots (hair and top) and the bones.
	public static void hair_prefabs()
	{
		if(hair_mark != null) return;
		XmlDocument xml = new XmlDocument();
		xml.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "xml_hair.xml"));
		foreach(XmlNode file in xml.SelectNodes("/index/item/file"))
		{
			hair_mark = Engine.MakePrefab(Build.obj(Path.GetFileName(file.InnerText), null));
			Build.obj("mesh_hair", hair_mark, typeof(SkinnedMeshRenderer)).GetComponent<Renderer>().materials = materials(2);
			Transform rig = Build.obj("metarig", hair_mark).transform;
			foreach(string b in hair_bones) path(rig, b);
			Engine.AddResource(file.InnerText, hair_mark);
		}
	}

	// Tag, layer, capsule, hair materials and the model; returns the head bone.
	static Transform setup(GameObject go, string tag, int layer)
	{
		hair_prefabs();
		go.tag = tag;
		go.layer = layer;
		CapsuleCollider capsule = go.GetComponent<CapsuleCollider>();
		capsule.center = new Vector3(0f, 0.8f, 0f);
		capsule.radius = 0.2f;
		capsule.height = 1.6f;
		cs_customize custom = go.GetComponent<cs_customize>();
		custom.mat_hair = new Material(Shader.Find("Standard"));
		custom.mat_hair_top = new Material(Shader.Find("Standard"));

		// mesh_body comes first: the scripts take the body's first Renderer for the face.
		GameObject body = Build.obj("body", go, typeof(Animator));
		body.GetComponent<Animator>().transitions = transitions;
		Build.obj("mesh_body", body, typeof(SkinnedMeshRenderer)).GetComponent<Renderer>().materials = materials(6);
		foreach(XmlNode uid in cs_main.xml_items.SelectNodes("/index/item/uid"))
		{
			// clothes, shoes, socks, hats and bags are the items 5xxxx to 8xxxx
			if("5678".IndexOf(uid.InnerText[0]) > -1) Build.obj("mesh_" + uid.InnerText, body, typeof(SkinnedMeshRenderer)).SetActive(false);
		}
		Transform rig = Build.obj("metarig", body).transform;
		foreach(string b in bones) path(rig, b);
		rig.Find("hips").localPosition = new Vector3(0f, 0.9f, 0f);
		rig.Find("hips/spine/chest").localPosition = new Vector3(0f, 0.3f, 0f);
		Transform head = rig.Find("hips/spine/chest/neck/head");
		head.localPosition = new Vector3(0f, 0.25f, 0f);
		return head;
	}

	// The objects of a path "a/b/c" under a parent, made where missing; returns the last.
	static Transform path(Transform parent, string names)
	{
		foreach(string name in names.Split('/'))
		{
			parent = parent.Find(name) ?? Build.obj(name, parent.gameObject).transform;
		}
		return parent;
	}

	static Material[] materials(int count)
	{
		Material[] list = new Material[count];
		for(int i = 0; i < count; i++) list[i] = new Material(Shader.Find("Standard"));
		return list;
	}
}
