/*
 * Rides each park attraction through the Park helpers: sit the player on a trigger, wait with
 * Engine.RunUntil for the partner's sit_state or a ride step, start the ride from its menu and
 * confirm with Park.yes, then read transforms, audio and scores. The tests started with
 * Park.game(9) wait on the partner through cs_chara, while those started with 0 read the player's
 * cs_body.sit_state, and the see-saw shows that 0 leaves nobody on the other seat. RunUntil
 * returns false on a timeout, so every wait is wrapped in Assert.True. Music and splash clip
 * lengths are set by hand so that playback is still running when it is checked.
 */
using UnityEngine;
using Xunit;

// The park's rides and the playground.
public class RideTests : GameTest
{
	[Fact]
	public void the_merry_go_round_turns_once_with_both_on_horses_and_ends_its_ride()
	{
		Park.game(9);
		// Placing the partner at horse1 while the player takes horse0 puts both on horses before
		// the wait; sit_state 9 is the value these tests use for her being seated.
		GameObject.Find("obj_chara").transform.position = GameObject.Find("obj_mgr/horses/obj_horse1").transform.position;
		Park.sit("obj_mgr/horses/obj_horse0/trigger_horse");
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 9, 600));
		Assert.Equal("trigger_horse", GameObject.Find("obj_chara").transform.parent.name);
		Play.click(Park.menu("obj_mgr/horses/obj_horse0/trigger_horse", "mgr"));
		Park.yes();
		cs_mgr mgr = GameObject.Find("obj_mgr").GetComponent<cs_mgr>();
		AudioSource bgm = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().audio_bgm;
		// Lengthening the fair music to 100 seconds keeps it playing through the ten-second check,
		// when the rotation is expected between 90 and 110 degrees; once step returns to 0 the
		// music has stopped and girl 9's score is 2.
		cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().bgm_fair.length = 100f;
		Engine.Run(seconds(10));
		Assert.InRange(mgr.transform.eulerAngles.y, 90f, 110f);
		Assert.Equal("bgm_fair", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		Assert.True(Engine.RunUntil(() => mgr.step == 0, seconds(30)));
		Assert.Equal(2f, cs_main.girls[9].score);
		Assert.False(bgm.isPlaying);
	}

	[Fact]
	public void the_wheel_opens_gates_and_doors_and_seats_the_partner_once_the_cabin_closes()
	{
		Park.game(9);
		Transform cabin = GameObject.Find("obj_fw/cabins/obj_cabin0").transform;
		GameObject trigger = cabin.Find("trigger_cabin").gameObject;
		Transform gate = GameObject.Find("obj_fw/cabins/obj_entrance/gate1").transform;
		// The wheel's trigger reaches step 2 with gate1 slid below -0.009 in x and the cabin door
		// open at z = 1.45, and at that point entering the trigger parents the player to the
		// cabin.
		Assert.True(Engine.RunUntil(() => trigger.GetComponent<cs_fw_trigger>().step == 2 && gate.localPosition.x < -0.009f, 100));
		Assert.Equal(1.45f, cabin.Find("obj_fw_door").localPosition.z, 3);
		GameObject player = GameObject.Find("obj_player");
		Engine.Send(trigger, "OnTriggerEnter", player.GetComponent<Collider>());
		Assert.Same(cabin, player.transform.parent);
		// The partner boards after the player, taking behavior "fw" and sit_state 1 within twenty
		// seconds, by which time the door has closed to z = 0.
		Assert.True(Engine.RunUntil(() => cs_chara.behavior == "fw" && cs_chara.sit_state == 1, seconds(20)));
		Assert.Same(cabin, GameObject.Find("obj_chara").transform.parent);
		Assert.Equal(0f, cabin.Find("obj_fw_door").localPosition.z);

		// Leaving the cabin trigger returns her to "follow" and unparents her within 50 frames.
		Engine.Send(trigger, "OnTriggerExit", player.GetComponent<Collider>());
		Assert.True(Engine.RunUntil(() => cs_chara.behavior == "follow", 50));
		Assert.Null(GameObject.Find("obj_chara").transform.parent);
	}

	[Fact]
	public void the_coaster_runs_its_rail_with_both_aboard_and_the_station_ends_the_ride()
	{
		Park.game(9);
		Park.sit("obj_rc/obj_cart/obj_seat/trigger_rc");
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 9, 1000));
		Play.click(Park.menu("obj_rc/obj_cart/obj_seat/trigger_rc", "rc"));
		Park.yes();
		cs_cart cart = GameObject.Find("obj_rc/obj_cart").GetComponent<cs_cart>();
		// At cart_step 2 the player is above y = 4 on the rail; the station trigger is sent only
		// after step 4, and it ends the ride with girl 9's score at 3 and camera_lock back at 0.
		Assert.True(Engine.RunUntil(() => cart.cart_step == 2, seconds(20)));
		Assert.True(GameObject.Find("obj_player").transform.position.y > 4f);
		Assert.True(Engine.RunUntil(() => cart.cart_step == 4, seconds(20)));
		Engine.Send(GameObject.Find("obj_rc/trigger_station"), "OnTriggerEnter", GameObject.Find("obj_player").GetComponent<Collider>());
		Assert.Equal(3f, cs_main.girls[9].score);
		Assert.Equal(0, cs_camera.camera_lock);
	}

	[Fact]
	public void the_water_slide_lets_the_ring_go_and_its_end_settles_the_ring()
	{
		Park.game(0);
		Park.sit("obj_swimring/trigger_swimring2");
		// Sitting on the ring alone gives sit_state 55; confirming "wslide" disables the ring's
		// seat collider, drops its drag to 0 and starts the splash, whose clip is lengthened to 10
		// seconds first so that it is still playing when checked.
		Assert.Equal(55, cs_body.sit_state);
		GameObject ring = GameObject.Find("obj_swimring");
		AudioSource splash = ring.transform.Find("ps_splash").GetComponent<AudioSource>();
		splash.clip.length = 10f;
		Play.click(Park.menu("obj_swimring/trigger_swimring2", "wslide"));
		Park.yes();
		Assert.False(ring.transform.Find("trigger_swimring2").GetComponent<SphereCollider>().enabled);
		Assert.Equal(0f, ring.GetComponent<Rigidbody>().drag);
		Assert.True(splash.isPlaying);
		Engine.Send(GameObject.Find("trigger_slide_end"), "OnTriggerEnter", GameObject.Find("obj_player").GetComponent<Collider>());
		Assert.False(splash.isPlaying);
		// The slide end stops the splash at once, and the test waits 1.1 seconds before expecting
		// the collider back and the drag at 3.
		Engine.Run(seconds(1.1f));
		Assert.True(ring.transform.Find("trigger_swimring2").GetComponent<SphereCollider>().enabled);
		Assert.Equal(3f, ring.GetComponent<Rigidbody>().drag);
	}

	[Fact]
	public void the_swing_and_rodeo_horse_move_when_pushed_and_the_bicycle_when_ridden()
	{
		Park.game(0);
		Park.sit("obj_swing/anchor/obj_buranko1/trigger_swing");
		Assert.Equal("gui_btns", cs_main.gui_state);
		// Key "a" pushes the seat the player is on, and Park.stand frees the player before the
		// next sit.
		Program.key("a");
		Assert.True(GameObject.Find("obj_swing/anchor/obj_buranko1").GetComponent<Rigidbody>().velocity.magnitude > 1f);
		Park.stand();
		Park.sit("obj_rhorse/trigger_rhorse");
		Program.key("a");
		Assert.True(GameObject.Find("obj_rhorse").GetComponent<Rigidbody>().angularVelocity.magnitude > 1f);
		Park.stand();

		Park.sit("obj_bicycle/trigger_bicycle");
		cs_bicycle bike = GameObject.Find("obj_bicycle").GetComponent<cs_bicycle>();
		// sit_state 57 marks the player on the bicycle, which becomes active.
		Assert.Equal(57, cs_body.sit_state);
		Assert.True(bike.active);
		Input.SetAxis("Horizontal", 1f);
		Input.SetAxis("Vertical", 1f);
		// The wheel rpm, velocity and clip length are set directly so that within 20 frames full
		// steering gives a 35-degree angle, a torque of 10 on both wheels, the ride sound at
		// volume 1 and pedals turned away from 180 degrees.
		bike.wheelColliders[0].rpm = 60f;
		bike.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
		bike.audio_src.clip.length = 10f;
		Engine.Run(20);
		Assert.Equal(35f, bike.steer_angle, 0);
		Assert.Equal(10f, bike.wheelColliders[0].motorTorque);
		Assert.Equal(10f, bike.wheelColliders[1].motorTorque);
		Assert.True(bike.audio_src.isPlaying);
		Assert.Equal(1f, bike.audio_src.volume);
		Assert.NotEqual(180f, bike.pedal_axis.localEulerAngles.x, 0);
		Input.SetAxis("Vertical", 0f);
		Park.stand();
		Assert.False(bike.active);
	}

	[Fact]
	public void the_partner_pushes_her_swing_only_once_it_hangs_upright()
	{
		Park.game(9);
		// anchor1 holds the partner's swing, beside the anchor where the player sits.
		Rigidbody swing = GameObject.Find("obj_swing/anchor1/obj_buranko1").GetComponent<Rigidbody>();
		Park.sit("obj_swing/anchor/obj_buranko1/trigger_swing");
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 9, 1000));
		// The swing stops at the top of its arc with her leaning back.
		swing.velocity = Vector3.zero;
		// Tilted 30 degrees with no velocity, the swing gets no push for 60 frames; set upright
		// again, it must pass a speed of 1 within 200 frames.
		swing.transform.rotation = Quaternion.Euler(30, 0, 0);
		Engine.Run(60);
		Assert.Equal(0f, swing.velocity.magnitude);
		swing.transform.rotation = Quaternion.identity;
		Assert.True(Engine.RunUntil(() => swing.velocity.magnitude > 1f, 200));
	}

	[Fact]
	public void the_see_saw_needs_somebody_and_tilts_with_the_partner_on_the_other_end()
	{
		Park.game(0);
		Park.sit("obj_saw/anchor/trigger_saw");
		// Alone, key "a" only shows the needsomebody message; with the partner seated, ten frames
		// tilt the see-saw to between 1 and 13 degrees.
		Program.key("a");
		Assert.Equal(Park.say("needsomebody"), Park.text("gui_message"));

		Park.game(9);
		Park.sit("obj_saw/anchor/trigger_saw");
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 9, 1500));
		Program.key("a");
		Engine.Run(10);
		Assert.InRange(GameObject.Find("obj_saw").transform.eulerAngles.x, 1f, 13f);
	}
}
