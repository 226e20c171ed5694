/*
 * Exercises the door, bush, lamp and bell-rope props of two scenes by sending trigger messages and
 * advancing the engine a fixed number of frames, then reading each prop's state and transform.
 * Every test loads its scene again through Play.game, so no prop state carries from one test to
 * the next.
 */
using UnityEngine;
using Xunit;

// The props of the home and the shrine that react to the player and the partner.
public class PropTests : GameTest
{
	[Fact]
	public void door_opens_as_the_player_comes_closes_as_she_goes_and_reopens_for_someone_in_its_doorway()
	{
		Play.game("scene_apart");
		cs_door door = GameObject.Find("obj_door").GetComponent<cs_door>();
		GameObject player = GameObject.Find("obj_player"), spot = GameObject.Find("obj_door/trigger_door");
		// Entering the trigger child starts the door opening; after 40 frames it is expected in
		// state 2 with the door slid to x = -1.4.
		Program.contact(spot, player, "OnTriggerEnter");
		Engine.Run(40);
		Assert.Equal(2, door.door_state);
		Assert.Equal(-1.4f, door.transform.position.x, 3);

		Program.contact(spot, player, "OnTriggerExit");
		Engine.Run(5);
		// Five frames after the exit the door is in state 3, still closing, and a contact on the
		// door body itself sends it back to state 2.
		Assert.Equal(3, door.door_state);
		Program.contact(door.gameObject, player, "OnTriggerEnter");
		Engine.Run(40);
		Assert.Equal(2, door.door_state);

		Program.contact(spot, player, "OnTriggerExit");
		Engine.Run(40);
		// A second exit with 40 frames to spare lets the door finish closing: state 0, back at x =
		// 0.
		Assert.Equal(0, door.door_state);
		Assert.Equal(0f, door.transform.position.x, 3);
	}

	[Fact]
	public void door_toggles_only_unlocked_and_after_its_cooldown()
	{
		Play.game("scene_apart");
		cs_door door = GameObject.Find("obj_door").GetComponent<cs_door>();
		// With door_lock "1" f_door leaves the state at 0; once unlocked, the second of two
		// back-to-back calls changes nothing, so the state stays 1 instead of toggling back.
		door.door_lock = "1";
		door.f_door();
		Assert.Equal(0, door.door_state);
		door.door_lock = "0";
		door.f_door();
		door.f_door();
		Assert.Equal(1, door.door_state);
	}

	[Fact]
	public void bush_bends_with_the_player_and_returns_upright()
	{
		Play.game("scene_jinja");
		GameObject bush = GameObject.Find("obj_bush"), player = GameObject.Find("obj_player");
		// With the player moving at 0.2 along z, 60 frames of contact bend the bush to 40 degrees,
		// and 200 frames after the exit bring it back to 0.
		player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0.2f);
		Program.contact(bush, player, "OnTriggerEnter");
		Engine.Run(60);
		Assert.Equal(40f, bush.transform.localEulerAngles.x, 1);
		Program.contact(bush, player, "OnTriggerExit");
		Engine.Run(200);
		Assert.Equal(0f, bush.transform.localEulerAngles.x, 1);
	}

	[Fact]
	public void lamp_lights_only_within_its_distance()
	{
		Play.game("scene_jinja");
		Light lamp = GameObject.Find("obj_lamp").GetComponent<Light>();
		Engine.Run(seconds(2));
		Assert.True(lamp.enabled);
		// Moving the player to (3, 0, 11) is expected to switch the lamp off; two seconds are run
		// after each move before enabled is read.
		GameObject.Find("obj_player").transform.position = new Vector3(3, 0, 11);
		Engine.Run(seconds(2));
		Assert.False(lamp.enabled);
	}

	[Fact]
	public void bell_rope_swings_with_its_sound_and_settles()
	{
		Play.game("scene_jinja");
		cs_rope rope = GameObject.Find("obj_suzu").GetComponent<cs_rope>();
		rope.f_rope_start();
		Assert.Equal("sfx_bell", rope.GetComponent<AudioSource>().last_played.name);
		Engine.Run(20);
		Assert.NotEqual(0f, rope.link3.transform.localEulerAngles.z);
		// After 30 seconds the rope has settled back to 0, and a second f_rope_start swings it
		// again, so the rope can be rung more than once.
		Engine.Run(seconds(30));
		Assert.Equal(0f, rope.link3.transform.localEulerAngles.z);
		rope.f_rope_start();
		Engine.Run(20);
		Assert.NotEqual(0f, rope.link3.transform.localEulerAngles.z);
	}
}
