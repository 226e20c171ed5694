using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The claw machine (J27) and the Ferris wheel gates (J38), on the stand-in alone.
public class MachineTests : GameTest
{
	[Fact]
	public void claw_lowers_closes_lifts_a_toy_returns_and_releases_it()
	{
		GameObject machine = Build.obj("obj_ufo", null);
		GameObject crane = Build.obj("obj_ufo_crane", machine);
		crane.transform.localPosition = new Vector3(0.1f, 1, 0.1f);
		GameObject carriage = Build.obj("crane_b", crane, typeof(Rigidbody));
		GameObject claw = Build.obj("obj_ufo_clawr", carriage);
		Build.obj("obj_ufo_clawl", carriage);
		GameObject toy = Build.obj("toy", machine, claw.transform.position + Vector3.down * 0.2f, typeof(Rigidbody));
		cs_ufo ufo = machine.AddComponent<cs_ufo>();
		ufo.toy_array = new[] { toy };
		Engine.Run(1);
		ufo.f_activate();
		ufo.f_crane_action();

		List<int> states = new List<int>();
		for(int i = 0; i < 400 && ufo.crane_state != 7; i++)
		{
			Engine.Frame();
			if(states.Count == 0 || states[states.Count - 1] != ufo.crane_state) states.Add(ufo.crane_state);
		}
		Assert.Equal(new[] { 1, 2, 3, 4, 6, 7 }, states);
		Assert.Null(toy.transform.parent);
		Assert.False(toy.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void claw_nudges_only_when_ready_and_stops_at_its_limit()
	{
		GameObject machine = Build.obj("obj_ufo", null);
		GameObject crane = Build.obj("obj_ufo_crane", machine);
		crane.transform.localPosition = new Vector3(0.1f, 1, 0.1f);
		Build.obj("obj_ufo_clawr", Build.obj("crane_b", crane, typeof(Rigidbody)));
		Build.obj("obj_ufo_clawl", crane.transform.Find("crane_b").gameObject);
		cs_ufo ufo = machine.AddComponent<cs_ufo>();
		Engine.Run(1);
		ufo.f_activate();
		ufo.f_crane_right();
		Assert.Equal(7, ufo.crane_state);
		ufo.crane_state = 0;
		for(int i = 0; i < 300; i++) { ufo.f_crane_right(); Engine.Frame(); }
		Assert.Equal(0.092f, crane.transform.localPosition.x, 3);
		Engine.Run(10);
		Assert.Equal(0, ufo.crane_state);
	}

	[Fact]
	public void wheel_gates_open_and_close_with_their_sound()
	{
		GameObject gates = Build.obj("obj_fw_gates", null, typeof(AudioSource));
		cs_fw_gates fw = gates.AddComponent<cs_fw_gates>();
		fw.gate1 = Build.obj("gate1", gates); fw.gate2 = Build.obj("gate2", gates);
		fw.gate3 = Build.obj("gate3", gates); fw.gate4 = Build.obj("gate4", gates);
		gates.GetComponent<AudioSource>().clip = Build.clip("sfx_gate");
		Engine.Run(1);
		fw.f_activate("close");
		Engine.Run(60);
		Assert.Equal(0f, fw.gate1.transform.localPosition.x);
		fw.f_activate("open");
		Engine.Run(60);
		Assert.Equal(-0.01f, fw.gate4.transform.localPosition.x);
		Assert.Equal("sfx_gate", gates.GetComponent<AudioSource>().last_played.name);
	}
}
