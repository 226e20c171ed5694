/*
 * Builds a bare claw machine from empty objects and checks cs_ufo's move right. After f_activate
 * the move is refused in state 7. Set to 0, the crane steps every frame until it stops at x =
 * 0.092, from 0.1.
 */
using UnityEngine;
using Xunit;

// The claw machine's nudge rule, on the stand-in alone.
public class MachineTests : GameTest
{
	[Fact]
	public void claw_nudges_only_when_ready_and_stops_at_its_limit()
	{
		GameObject machine = Build.obj("obj_ufo", null);
		GameObject crane = Build.obj("obj_ufo_crane", machine);
		crane.transform.localPosition = new Vector3(0.1f, 1, 0.1f);
		// The tree obj_ufo / obj_ufo_crane / crane_b, with a Rigidbody and two claws, uses the
		// names found under obj_ufo in the scene.
		Build.obj("obj_ufo_clawr", Build.obj("crane_b", crane, typeof(Rigidbody)));
		Build.obj("obj_ufo_clawl", crane.transform.Find("crane_b").gameObject);
		cs_ufo ufo = machine.AddComponent<cs_ufo>();
		// One frame lets cs_ufo start before it is activated.
		Engine.Run(1);
		ufo.f_activate();
		ufo.f_crane_right();
		Assert.Equal(7, ufo.crane_state);
		ufo.crane_state = 0;
		// 300 frames of pressing are more than the move needs, so the position checked is its
		// limit.
		for(int i = 0; i < 300; i++) { ufo.f_crane_right(); Engine.Frame(); }
		Assert.Equal(0.092f, crane.transform.localPosition.x, 3);
		// Ten frames later the state is still 0, so reaching the limit does not end the play.
		Engine.Run(10);
		Assert.Equal(0, ufo.crane_state);
	}
}
