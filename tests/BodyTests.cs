/*
 * Checks the player's outfit and held item, and a floating body, by setting fields on the
 * components and calling their methods directly. Each test then reads the scene objects those
 * calls switch on, create or move.
 */
using UnityEngine;
using Xunit;

// The player's outfit, held items and floats.
public class BodyTests : GameTest
{
	[Fact]
	public void the_outfit_is_rebuilt_from_the_equip_array_and_a_held_item_comes_back()
	{
		Rig.start("scene_apart");
		GameObject player = GameObject.Find("obj_player");
		cs_clothes clothes = player.GetComponent<cs_clothes>();
		// equip[2] names the top; its mesh is the body child mesh_<value>.
		string top = cs_main.player.equip[2];
		Assert.True(player.transform.Find("body/mesh_" + top).gameObject.activeSelf);

		// "0" empties the slot, and f_clothes_update rebuilds the outfit from the array, hiding
		// the old mesh.
		cs_main.player.equip[2] = "0";
		clothes.f_clothes_update();
		Assert.False(player.transform.Find("body/mesh_" + top).gameObject.activeSelf);

		cs_main.player.equip[8] = "90002";
		// The held object is gone a frame later, but equip[8] keeps "90002". f_restore_hold
		// rebuilds from it an object named "o" + "90002", parented to hand.R.
		clothes.f_change_hold("0");
		Engine.Run(1);
		Assert.Null(clothes.obj_hold);
		clothes.f_restore_hold();
		Assert.Equal("o90002", clothes.obj_hold.name);
		Assert.Equal("hand.R", clothes.obj_hold.transform.parent.name);
	}

	[Fact]
	public void a_float_in_the_water_is_lifted_by_its_density_and_splashes()
	{
		GameObject water = Build.obj("obj_pool", null, typeof(BoxCollider));
		GameObject ring = Build.obj("obj_ring", null, new Vector3(0, -0.3f, 0), typeof(Rigidbody), typeof(Buoyancy));
		GameObject splash = Build.obj("ps_splash", ring, typeof(ParticleSystem), typeof(AudioSource));
		splash.GetComponent<AudioSource>().clip = Build.clip("sfx_splash");
		Buoyancy buoyancy = ring.GetComponent<Buoyancy>();
		Engine.Run(1);
		Engine.Send(ring, "OnTriggerEnter", water.GetComponent<BoxCollider>());
		// The expected rise after one frame is 9.81 × (300 / density) × 0.02. At 150 that is 2 ×
		// 0.1962 ≈ 0.392; at 550 it is 0.545 × 0.1962 ≈ 0.107. Velocity and position are reset
		// between the two cases, so both start from rest at −0.3.
		buoyancy.f_new_density(150);
		Engine.Run(1);
		Assert.True(buoyancy.water_float);
		Assert.Equal(9.81f * 2 * 0.02f, ring.GetComponent<Rigidbody>().velocity.y, 3);
		ring.GetComponent<Rigidbody>().velocity = Vector3.zero;
		ring.transform.position = new Vector3(0, -0.3f, 0);
		buoyancy.f_new_density(550);
		Engine.Run(1);
		Assert.Equal(9.81f * (300f / 550f) * 0.02f, ring.GetComponent<Rigidbody>().velocity.y, 3);
		buoyancy.f_splash();
		Assert.Equal("sfx_splash", splash.GetComponent<AudioSource>().last_played.name);
		Engine.Run(100);
		Assert.False(buoyancy.water_float);
	}
}
