// The host's part: on each scene load, the objects that the scene's scripts look up by name.
// Scene files are not written; these are the plainest objects that let the scripts run.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	// Seven rail blocks 138.799 apart in the order the recycling expects (block0 nearest, then 6 ... 1),
	// the announcer, the hand grips and the carriage.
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
	}
}
