using System.Linq;
using UnityEngine;
using Xunit;

// The train intro of scene_intro.
public class IntroTests : GameTest
{
	[Fact]
	public void rails_recycle_ahead_announcements_play_in_turn_and_the_train_sways()
	{
		Rig.start("scene_intro");
		Transform block0 = GameObject.Find("obj_rail_block0").transform, block1 = GameObject.Find("obj_rail_block1").transform;
		Transform grip = GameObject.Find("obj_grip0").transform, train = GameObject.Find("obj_train").transform;
		AudioSource audio = GameObject.Find("obj_intro").GetComponent<AudioSource>();

		Engine.Run(seconds(4));
		Assert.NotEqual(0f, grip.localEulerAngles.z);
		Assert.NotEqual(0f, train.position.x);

		Engine.Run(seconds(31));
		// block0 passed -500 and went ahead of block1, the block in front; the scenery passed z 100 and is gone.
		Assert.InRange(block0.position.z - block1.position.z, 138f, 139f);
		Assert.Null(GameObject.Find("obj_scenery"));
		Assert.Equal(new[] { "sfx_tune", "sfx_announce0" }, audio.one_shots.Select(s => s.clip.name));

		Engine.Run(seconds(34));
		Assert.Equal(new[] { "sfx_tune", "sfx_announce0", "sfx_tune", "sfx_announce1" }, audio.one_shots.Select(s => s.clip.name));
	}
}
