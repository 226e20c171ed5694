// The host's part: on each scene load, the objects that the scene's scripts look up by name.
// Scene files are not written; these are the plainest objects that let the scripts run.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	// The title: the player's preview on obj_base, the partner's on obj_base1 (an NPC body dressed as
	// the custom partner, girls[9]) and the pillow.
	public static void scene_start()
	{
		Chara.player(Build.obj("obj_base", null), Vector3.zero);
		GameObject obj_base1 = Build.obj("obj_base1", null, new Vector3(3, 0, 0));
		GameObject npc_girl = Chara.npc(obj_base1, obj_base1.transform.position, false, true);
		npc_girl.name = "npc_girl";
		npc_girl.GetComponent<cs_ref>().ref_id = 9;
		Build.obj("npc_pillow", obj_base1);
	}

	// The home: the player and the partner, the music, the house places, the bed, the night camera, the
	// desk with its PC, and the props.
	public static void scene_apart()
	{
		Chara.player(null, Vector3.zero);
		Chara.partner(null, new Vector3(1, 0, 0), cs_main.player.gfref);
		bgm("bgm_home");
		GameObject house_array = Build.obj("house_array", null);
		for(int i = 0; i < cs_main.storage.house.Length; i++) Build.obj("obj_spawn_top" + i, house_array, typeof(cs_spawn_top)).GetComponent<cs_spawn_top>().array_id = i;
		home(house_array);
		// The bed stands as the desk does, a seat two steps under its piece of furniture, where
		// cs_chara.f_start_pc looks for a PC.
		GameObject trigger_bed = Build.obj("trigger_bed", Build.obj("obj_mattress", Build.obj("obj_bed", null)), new Vector3(-3, 0, 2));
		Build.obj("trigger_nspot", trigger_bed);
		bed(trigger_bed);
		GameObject obj_cam_night = Build.obj("obj_cam_night", null, new Vector3(0, 2, -3), typeof(BoxCollider), typeof(cs_cam_ctrl));
		Build.obj("cam_pos", obj_cam_night, new Vector3(0, 2.5f, -4));
		desk(new Vector3(3, 0, 3));
		flappy(Build.obj("trigger_pc", GameObject.Find("obj_desk")));
		home_props();
		roof(new Vector3(0, 4, 0), new Vector3(30, 0.2f, 30));
	}

	// A room's roof: a collider overhead, which keeps the rain off what stands under it
	// (cs_weather.f_pos_wet).
	static void roof(Vector3 center, Vector3 size)
	{
		Build.obj("obj_roof", null, center, typeof(BoxCollider)).GetComponent<BoxCollider>().size = size;
	}

	// The map's music, obj_audio, which plays on while the map is shown.
	static void bgm(string clip)
	{
		AudioSource source = Build.obj("obj_audio", null, typeof(AudioSource)).GetComponent<AudioSource>();
		source.clip = Build.clip(clip);
		source.loop = true;
	}

	// Seven rail blocks 138.799 apart in the order the recycling expects (block0 nearest, then 6 ... 1),
	// the announcer, the hand grips, the carriage and the player in it.
	public static void scene_intro()
	{
		GameObject rails = Build.obj("rails", null);
		Transform[] blocks = new Transform[7];
		for(int i = 0; i < 7; i++)
		{
			GameObject block = Build.obj("obj_rail_block" + i, rails, new Vector3(0, 0, -400 + ((7 - i) % 7) * 138.799f));
			Build.obj("Sakura", block);
			blocks[i] = block.transform;
		}
		for(int i = 0; i < 7; i++)
		{
			cs_scroll scroll = blocks[i].gameObject.AddComponent<cs_scroll>();
			scroll.rail_block0 = blocks[0]; scroll.rail_block1 = blocks[1]; scroll.rail_block2 = blocks[2]; scroll.rail_block3 = blocks[3];
			scroll.rail_block4 = blocks[4]; scroll.rail_block5 = blocks[5]; scroll.rail_block6 = blocks[6];
		}
		Build.obj("obj_scenery", null, new Vector3(8, 0, -50), typeof(cs_scroll_object));
		GameObject train = Build.obj("obj_train", null, typeof(cs_train_shake));
		for(int i = 0; i < 4; i++) Build.obj("obj_grip" + i, train, new Vector3(0, 2, i * 2), typeof(cs_grip));
		cs_intro intro = Build.obj("obj_intro", train, typeof(AudioSource), typeof(cs_intro)).GetComponent<cs_intro>();
		intro.sfx_src = intro.GetComponent<AudioSource>();
		intro.sfx_tune = Build.clip("sfx_tune");
		intro.sfx0 = Build.clip("sfx_announce0");
		intro.sfx1 = Build.clip("sfx_announce1");
		intro.sfx2 = Build.clip("sfx_announce2");
		Chara.player(train, new Vector3(0, 0, 3));
	}
}
