using UnityEngine;
using Xunit;

// J13: the props that react to the player and the partner.
public class PropTests : GameTest
{
	static GameObject player(Vector3 position, Vector3 velocity)
	{
		GameObject p = Build.obj("obj_player", null, position, typeof(Rigidbody));
		p.tag = "Player";
		p.GetComponent<Rigidbody>().velocity = velocity;
		return p;
	}

	[Fact]
	public void door_opens_closes_and_reopens_when_someone_walks_in()
	{
		cs_door door = Build.obj("obj_door", null, new Vector3(5, 0, 0), typeof(cs_door)).GetComponent<cs_door>();
		Engine.Run(1);
		door.f_door();
		Engine.Run(40);
		Assert.Equal(2, door.door_state);
		Assert.Equal(3.6f, door.transform.position.x, 3);

		door.f_door();
		Engine.Run(5);
		Assert.Equal(3, door.door_state);
		Engine.Send(door.gameObject, "OnTriggerEnter", player(Vector3.zero, Vector3.zero).AddComponent<BoxCollider>());
		Engine.Run(40);
		Assert.Equal(2, door.door_state);

		door.f_door();
		Engine.Run(40);
		Assert.Equal(0, door.door_state);
		Assert.Equal(5f, door.transform.position.x, 3);
	}

	[Fact]
	public void door_toggles_only_unlocked_and_after_its_cooldown()
	{
		cs_door door = Build.obj("obj_door", null, typeof(cs_door)).GetComponent<cs_door>();
		door.door_lock = "1";
		Engine.Run(1);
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
		GameObject bush = Build.obj("obj_bush", null, typeof(cs_tree));
		Collider walker = player(Vector3.zero, new Vector3(0, 0, 0.2f)).AddComponent<BoxCollider>();
		Engine.Run(1);
		Engine.Send(bush, "OnTriggerEnter", walker);
		Engine.Run(60);
		Assert.Equal(40f, bush.transform.localEulerAngles.x, 1);
		Engine.Send(bush, "OnTriggerExit", walker);
		Engine.Run(200);
		Assert.Equal(0f, bush.transform.localEulerAngles.x, 1);
	}

	[Fact]
	public void lamp_lights_only_within_its_distance()
	{
		GameObject lamp = Build.obj("obj_lamp", null, typeof(Light), typeof(cs_light));
		GameObject p = player(new Vector3(20, 0, 0), Vector3.zero);
		Engine.Run(seconds(2.1f));
		Assert.False(lamp.GetComponent<Light>().enabled);
		p.transform.position = new Vector3(5, 0, 0);
		Engine.Run(seconds(2));
		Assert.True(lamp.GetComponent<Light>().enabled);
		p.transform.position = new Vector3(9, 0, 0);
		Engine.Run(seconds(2));
		Assert.False(lamp.GetComponent<Light>().enabled);
	}

	[Fact]
	public void bell_rope_swings_with_its_sound_and_settles()
	{
		GameObject bell = Build.obj("obj_suzu", null, typeof(AudioSource), typeof(cs_rope));
		cs_rope rope = bell.GetComponent<cs_rope>();
		rope.link0 = Build.obj("link0", bell); rope.link1 = Build.obj("link1", bell);
		rope.link2 = Build.obj("link2", bell); rope.link3 = Build.obj("link3", bell);
		bell.GetComponent<AudioSource>().clip = Build.clip("sfx_bell");
		rope.curve = AnimationCurve.Linear(0f, 0.5f, 1f, 1f);
		Engine.Run(1);
		rope.f_rope_start();
		Assert.Equal("sfx_bell", bell.GetComponent<AudioSource>().last_played.name);
		Engine.Run(20);
		Assert.NotEqual(0f, rope.link3.transform.localEulerAngles.z);
		Engine.Run(seconds(30));
		Assert.Equal(0f, rope.link3.transform.localEulerAngles.z);
	}
}
