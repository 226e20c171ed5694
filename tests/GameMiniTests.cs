/*
 * Drives four small games through the full scene the way the player would: the claw machine, the
 * piano played alone and with the partner, the partner's PC game at the desk, and tennis on the
 * court. Each test starts a game, reaches the game through its spot or seat, then feeds keys,
 * clicks or trigger messages. It then checks the GUI state, money, skills and sounds that follow.
 * Engine.Run and Engine.RunUntil advance frames, so most checks wait on a condition with a frame
 * limit rather than a fixed time.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using Xunit;

// The claw machine, the piano, the PC game and tennis.
public class GameMiniTests : GameTest
{
	/// <summary>
	/// The keys in column order: a note falling in column c is hit with piano_keys[c - 1], so
	/// column 1 is "a".
	/// </summary>
	static readonly string[] piano_keys = { "a", "s", "d", "f", "g", "h", "j", "k" };

	/// <summary>
	/// Reads a text under the claw machine's panel, as ufo_text("btn_buy/cell_price") reads
	/// gui_ufo/btn_buy/cell_price.
	/// </summary>
	static string ufo_text(string path) { return Hand.text("gui_ufo/" + path); }

	[Fact]
	public void the_claw_machine_sells_credits_grabs_a_toy_and_the_won_toy_comes_out_of_the_chute()
	{
		Park.game(9);
		Play.use(GameObject.Find("obj_ufo/trigger_ufo"));
		Assert.Equal("ufo", cs_main.gui_state);
		Assert.Equal("150 ¥", ufo_text("btn_buy/cell_price"));
		Assert.Equal("ufo", cs_chara.behavior);
		cs_ufo ufo = GameObject.Find("obj_ufo").GetComponent<cs_ufo>();
		GameObject toy = GameObject.Find("obj_ufo/obj_toy");
		bool caught = false;
		int plays = 0;
		// Each round buys one credit, moves the crane right twice and drops it. A miss plays
		// again, up to eight rounds, and plays counts the rounds for the money check below.
		while(!caught && plays++ < 8)
		{
			Program.click("gui_main/gui_ufo", "f_buy_credits", null);
			// The credits read 1 every round, so the round before has used up its credit.
			Assert.Equal("1", ufo_text("btn_buy/cell_credits"));
			Program.key("right");
			Program.key("right");
			Engine.Run(10);
			Program.key("a");
			// The toy counts as caught if it is ever parented to crane_b during the drop. The
			// round ends when crane_state returns to 7, the state the crane also keeps with no
			// credit (see the next test).
			Assert.True(Engine.RunUntil(() => { caught |= toy.transform.parent?.name == "crane_b"; return ufo.crane_state == 7; }, 1500));
		}
		Assert.True(caught);
		Assert.Null(toy.transform.parent);
		// Each round costs 150 from 10000, so a catch on the second round leaves 9700.
		Assert.Equal(10000 - 150 * plays, cs_main.player.money);
		// The toy's arrival in the chute is sent as a trigger message instead of being left to
		// physics.
		Engine.Send(GameObject.Find("obj_chute"), "OnTriggerEnter", toy.GetComponent<Collider>());
		Assert.True(toy.transform.Find("pf_item_obtain").gameObject.activeSelf);
		Assert.Equal(Park.say("ufowin"), Park.text("gui_message"));
		Program.click("gui_main", "f_spot_close", null);
		Assert.False(cs_main.gui_ref.transform.Find("gui_ufo").gameObject.activeSelf);
		Assert.Equal("follow", cs_chara.behavior);
	}

	[Fact]
	public void credits_too_dear_are_refused_and_the_crane_waits_for_a_credit()
	{
		Park.game(0);
		Play.use(GameObject.Find("obj_ufo/trigger_ufo"));
		// 100 is below the 150 price, so the purchase must fail and the money stay unchanged.
		cs_main.player.money = 100;
		Program.click("gui_main/gui_ufo", "f_buy_credits", null);
		Assert.Equal(Park.say("nomoney"), Park.text("gui_message"));
		Assert.Equal("0", ufo_text("btn_buy/cell_credits"));
		// With no credit, neither the drop key nor a move starts the crane, and it stays in state
		// 7.
		Program.key("a");
		Program.key("right");
		Assert.Equal(7, GameObject.Find("obj_ufo").GetComponent<cs_ufo>().crane_state);
		Assert.Equal(100, cs_main.player.money);
	}

	[Fact]
	public void the_piano_alone_plays_the_falling_notes_and_the_hits_give_arts()
	{
		Park.game(0);
		Park.sit("obj_chair_piano/trigger_sdesk");
		Assert.Equal(6, cs_body.sit_state);
		Play.click(Park.menu("obj_chair_piano/trigger_sdesk", "piano"));
		Park.yes();
		Assert.Equal("piano", cs_main.gui_state);
		// Runs up to 2000 frames while the piano is open. Each frame presses the key of every note
		// still in state 0 whose pos lies within 40 of zero. All keys are then released so the
		// next press is a new one.
		for(int i = 0; i < 2000 && cs_main.gui_state == "piano"; i++)
		{
			foreach(cs_kiss_dot d in Hand.main.gui_piano.GetComponentsInChildren<cs_kiss_dot>()) if(d.dot_state == 0 && Mathf.Abs(d.pos) < 40f) Input.SetKey(piano_keys[d.column - 1], true);
			Engine.Frame();
			foreach(string k in piano_keys) Input.SetKey(k, false);
		}
		// Hitting every note wins, raising skills[0] to 3 and taking 10 from the stamina.
		Assert.Equal("VICTORY", Park.text("gui_announce"));
		Assert.Equal(3, cs_main.player.skills[0]);
		Assert.Equal(90, cs_main.player.stamina);
	}

	[Fact]
	public void with_the_partner_seated_beside_her_columns_play_themselves_and_a_click_clears_the_defeat()
	{
		Park.game(9);
		Park.sit("obj_chair_piano/trigger_sdesk");
		// Waits for the partner to be seated too, in the same sit_state 6 the player reaches
		// above.
		Assert.True(Engine.RunUntil(() => cs_chara.sit_state == 6, 1500));
		Play.click(Park.menu("obj_chair_piano/trigger_sdesk", "piano"));
		Park.yes();
		// No keys are pressed here: the partner's columns play themselves and the game ends on its
		// own within 20 seconds.
		Assert.True(Engine.RunUntil(() => cs_main.gui_state != "piano", seconds(20)));
		Assert.Equal(24, Hand.main.gui_piano.GetComponent<AudioSource>().one_shots.Count);
		Assert.Equal("DEFEAT", Park.text("gui_announce"));
		// A mouse press dismisses the announcement, and the HUD comes back.
		Program.key("mouse 0");
		Engine.Run(1);
		Assert.False(cs_main.gui_ref.transform.Find("gui_announce").gameObject.activeSelf);
		Assert.True(Hand.main.gui_hud.activeSelf);
	}

	[Fact]
	public void the_partner_at_the_desk_plays_the_pc_game_and_it_scores()
	{
		Play.game("scene_apart", 0, 9);
		GameObject game = GameObject.Find("obj_desk").transform.Find("trigger_pc/pf_game_flappy").gameObject;
		// The partner walks to the desk and starts the PC game on her own within 30 seconds.
		Assert.True(Engine.RunUntil(() => game.activeSelf, seconds(30)));
		Assert.Equal(6, cs_chara.sit_state);
		cs_flappy_game flappy = game.GetComponent<cs_flappy_game>();
		// Waits until the first column has scrolled past x = 0 before the collisions are sent.
		Assert.True(Engine.RunUntil(() => flappy.col_row1.GetComponent<RectTransform>().anchoredPosition.x < 0f, seconds(5)));
		Engine.Send(flappy.character, "OnTriggerEnter", flappy.col_row1.transform.Find("col_score").GetComponent<Collider>());
		Assert.Equal("SCORE : 1", flappy.text_score.GetComponent<TextMeshProUGUI>().text);
		Assert.Equal("sfx_flap", game.GetComponent<AudioSource>().last_played.name);
		// Hitting col_bottom ends the round. The wait for gameover to clear shows the game
		// restarts by itself, with the character back within 5 of y = 0.
		Engine.Send(flappy.character, "OnTriggerEnter", flappy.col_row1.transform.Find("col_bottom").GetComponent<Collider>());
		Assert.True(Engine.RunUntil(() => !flappy.gameover, seconds(3)));
		Engine.Run(1);
		Assert.InRange(flappy.character.GetComponent<RectTransform>().anchoredPosition.y, -5f, 5f);
	}

	[Fact]
	public void on_the_court_the_partner_runs_to_the_ball_and_returns_it()
	{
		Park.game(9);
		GameObject spot = GameObject.Find("obj_tennis_net/trigger_tennis");
		Play.use(spot);
		Engine.Run(1);
		Assert.Equal("tennis", cs_chara.behavior);
		Assert.Equal(3, cs_body.wgun);
		GameObject partner = GameObject.Find("obj_chara");
		// The partner is put 6.5 units along z from the spot and turned to face back toward it, so
		// the served ball reaches her.
		partner.transform.position = spot.transform.position + new Vector3(0, 0, 6.5f);
		partner.transform.rotation = Quaternion.Euler(0, 180, 0);
		Rigidbody ball = GameObject.Find("obj_tennis_net/pf_tennis_ball").GetComponent<Rigidbody>();
		// A return shows as the ball moving back along z faster than 10 units per second.
		Assert.True(Engine.RunUntil(() => ball.velocity.z < -10f, seconds(5)));
		Assert.Contains(partner.GetComponent<cs_chara>().audio_src.one_shots, s => s.clip.name == "sfx_tennis");
		// Clicking the spot again ends tennis, and the partner follows once more.
		Play.click(spot);
		Assert.Equal("follow", cs_chara.behavior);
	}
}
