/*
 * Runs a hide-and-seek date event. f_event_start hides either the pillow object (when gfref is 8)
 * or obj_chara (any gfref other than 0 and 8) at a randomly picked trigger spot under
 * cs_main.date_spot. It then starts f_action as a once-per-second timer: a short lead-in
 * countdown, then a seeking countdown that calls f_hideseek_fail when it runs out. Both
 * f_hideseek_fail and f_hideseek_win set cs_main.vr to 0, which stops that timer; both also
 * restore the GUI, set the character back to following, reactivate the date spot and clear
 * cs_main.date_spot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class cs_hideseek : MonoBehaviour {
	/// <summary>
	/// Count shown in the HUD through f_hs_update; f_action lowers it by one per one-second tick.
	/// </summary>
	private int hs_counter;
	private Transform hs_text;
	private GameObject obj_player;
	private GameObject obj_chara;
	/// <summary>
	/// 0 during the lead-in countdown and 1 during the seeking countdown; f_action branches on it.
	/// </summary>
	private int hs_step;

	/// <summary>
	/// Uses obj_player and obj_chara as f_event_start left them, since unlike f_hideseek_win it
	/// does not look them up again.
	/// </summary>
	public void f_hideseek_fail () {
		cs_main.gui_state = "none";
		// Moving vr away from 3 is what ends the f_action loop at its next check.
		cs_main.vr = 0;

		if (cs_main.chase_agent == null) {  // not chase event
			obj_player.transform.position = cs_main.date_spot.transform.position;
			// Only the spot's yaw is kept, so the player stands upright even on a tilted spot.
			obj_player.transform.rotation = Quaternion.Euler (new Vector3 (0, cs_main.date_spot.transform.rotation.eulerAngles.y, 0));
			obj_player.GetComponent<cs_customize> ().f_reset_emotion (0);
		}

		Transform target_ts = cs_main.date_spot.transform.Find ("trigger_cspot");
		GameObject hideseek_obj = GameObject.Find ("pf_pillow");
		if (cs_main.player.gfref == 8 && hideseek_obj != null) {
			// The pillow goes back 1.1 units above trigger_cspot, turns non-kinematic so it falls,
			// and returns to the obtain action.
			hideseek_obj.transform.position = target_ts.position + target_ts.transform.up * 1.1f;
			// isKinematic is cleared before ContinuousDynamic is set, since Unity supports only
			// speculative continuous detection on kinematic bodies.
			hideseek_obj.GetComponent<Rigidbody>().isKinematic = false;
			hideseek_obj.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			hideseek_obj.GetComponentInChildren<cs_action> ().action = "obtain";
		}


		if (cs_main.player.gfref != 8 && cs_main.player.gfref != 0 && obj_chara != null) {
			obj_chara.transform.position = target_ts.position;
			obj_chara.transform.rotation = Quaternion.Euler (new Vector3 (0, target_ts.rotation.eulerAngles.y, 0));
			obj_chara.GetComponent<Rigidbody> ().isKinematic = false;
			obj_chara.GetComponent<Rigidbody> ().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			obj_chara.GetComponentInChildren<Animator> ().Play ("metarig|AAAIdle", 0);
		}

		cs_chara.sit_state = 0;
		cs_chara.behavior = "follow";

		cs_main.f_gui_restore();
		cs_message.f_gui_message("hsfail");
		cs_main.f_intimacy_effect (-1);

		// date_spot is read throughout this method, so it is reactivated and cleared only at the
		// end.
		if (cs_main.date_spot != null) {
			cs_main.date_spot.GetComponent<cs_action> ().f_activate ();
		}
		cs_main.date_spot = null;

	}

	public void f_hideseek_win () {
		cs_main.gui_state = "none";
		cs_main.vr = 0;

		GameObject pillow_obj = GameObject.Find ("pf_pillow");
		if (cs_main.player.gfref == 8 && pillow_obj != null) {
			pillow_obj.GetComponentInChildren<cs_action> ().action = "obtain";
		}
		obj_chara = GameObject.Find ("obj_chara");
		obj_player = GameObject.Find ("obj_player");

		if (cs_main.player.gfref != 8 && cs_main.player.gfref != 0 && obj_chara != null) {
			obj_chara.GetComponent<Rigidbody> ().isKinematic = false;
			obj_chara.GetComponent<Rigidbody> ().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			// The character stands up where it hid; only the fail path moves it to trigger_cspot.
			obj_chara.GetComponentInChildren<Animator> ().Play ("metarig|CrouchUp", 0);
		}

		cs_chara.sit_state = 0;
		cs_chara.behavior = "follow";

		cs_main.f_intimacy_effect (5);
		cs_main.f_gui_restore();
		cs_message.f_gui_message("hswin");
		obj_player.GetComponent<cs_customize> ().f_reset_emotion (0);

		if (cs_main.date_spot != null) {
			cs_main.date_spot.GetComponent<cs_action> ().f_activate ();
		}
		cs_main.date_spot = null;


	}

	public void f_event_start () {
		cs_main.f_date_prepare ();  // preparation for depart
		cs_main.vr = 3;
		cs_main.gui_state = "nogui";
		cs_main.gui_ref.GetComponent<cs_main> ().f_vr_activate ();

		obj_player = GameObject.Find ("obj_player");
		obj_player.GetComponent<cs_customize> ().pose_shape = "think";
		obj_player.GetComponent<cs_customize> ().f_emotion ("hide");
		obj_player.GetComponent<cs_body> ().target_pos_counter = 300;

		obj_chara = GameObject.Find ("obj_chara");


		float spot_roll = 0;
		int spot_limit = 2;
		Transform target_ts;

		Transform trigger_cspot1 = cs_main.date_spot.transform.Find ("trigger_cspot1");
		Transform trigger_cspot2 = cs_main.date_spot.transform.Find ("trigger_cspot2");
		Transform trigger_cspot3 = cs_main.date_spot.transform.Find ("trigger_cspot3");
		Transform trigger_cspot4 = cs_main.date_spot.transform.Find ("trigger_cspot4");
		Transform trigger_cspot5 = cs_main.date_spot.transform.Find ("trigger_cspot5");

		// spot_limit starts at 2 so that with only spot1 the range is 1..1 and spot1 is always chosen.
		if (trigger_cspot2 != null) {
			spot_limit++;
		}
		if (trigger_cspot3 != null) {
			spot_limit++;
		}
		if (trigger_cspot4 != null) {
			spot_limit++;
		}
		if (trigger_cspot5 != null) {
			spot_limit++;
		}

		// Unity's integer Random.Range excludes the upper bound, so this yields 1..spot_limit-1; with
		// spots 2 to 5 all present spot_limit is 6 and picks range over 1..5.
		spot_roll = Random.Range (1, spot_limit);
		if (spot_roll == 5) {
			target_ts = trigger_cspot5;
		} else if (spot_roll == 4) {
			target_ts = trigger_cspot4;
		} else if (spot_roll == 3) {
			target_ts = trigger_cspot3;
		} else if (spot_roll == 2) {
			target_ts = trigger_cspot2;
		} else {
			target_ts = trigger_cspot1;
		}
		// Covers gaps in the numbering: with spots 1, 2 and 4 only, spot_limit is 4, the roll is
		// 1..3, and a roll of 3 finds no trigger_cspot3 and lands on spot1.
		if (target_ts == null) {
			target_ts = trigger_cspot1;
		}

		GameObject hideseek_obj = GameObject.Find ("pf_pillow");
		if (cs_main.player.gfref == 8 && hideseek_obj != null) {
			hideseek_obj.transform.position = target_ts.position + target_ts.up * 0.4f;
			hideseek_obj.transform.rotation = target_ts.rotation;
			// Speculative mode is set before isKinematic turns on, and the pillow then stays fixed
			// 0.4 units above the chosen spot.
			hideseek_obj.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
			hideseek_obj.GetComponent<Rigidbody>().isKinematic = true;
			hideseek_obj.GetComponentInChildren<cs_action> ().action = "hspillow";
		}

		if (cs_main.player.gfref != 8 && cs_main.player.gfref != 0 && obj_chara != null) {
			obj_chara.transform.position = target_ts.position;
			obj_chara.transform.rotation = target_ts.rotation;
			obj_chara.GetComponentInChildren<Animator> ().Play ("metarig|CrouchIdle", 0);
			// The agent is turned off so it no longer drives the crouching character's position
			// away from the spot.
			obj_chara.GetComponent<UnityEngine.AI.NavMeshAgent> ().enabled = false;
		}

		cs_chara.sit_state = 22;
		cs_chara.behavior = "hide";
		cs_message.f_gui_message("hsstart");
		hs_step = 0;
		// Lead-in runs from 10 down to 1, nine one-second ticks, before seeking begins.
		hs_counter = 10;
		cs_main.gui_ref.GetComponent<cs_main> ().f_hs_update (hs_counter.ToString(),"...");
		StartCoroutine(f_action ());
	}

	private IEnumerator f_action () {
		// The loop ends whenever vr leaves 3, checked again after each wait, so a win that resets vr
		// also stops the countdown before its next tick without touching hs_counter.
		while (cs_main.vr == 3) {
			yield return new WaitForSeconds(1);
			if (cs_main.vr != 3) {
				yield break;
			}
			if (hs_counter > 0 && hs_step == 0) {
				hs_counter--;
				cs_main.gui_ref.GetComponent<cs_main> ().f_hs_update (hs_counter.ToString(),"...");
				obj_player.GetComponent<cs_customize> ().f_talk (5);
				// The phase switches when the count shows 1, not 0, so the HUD goes 9 to 1 and
				// then continues from 89.
				if (hs_counter == 1) {
					obj_player.GetComponent<cs_customize> ().f_reset_emotion (0);
					hs_step = 1;
					hs_counter = 90;
				}
			} else if (hs_counter > 0 && hs_step == 1) {
				hs_counter--;
				// During the seeking phase the count is labelled with the current girl's name from
				// cs_main.girls.
				cs_main.gui_ref.GetComponent<cs_main> ().f_hs_update (hs_counter.ToString(),cs_main.girls [cs_main.player.gfref].name);
				// Fails after 89 seeking ticks; f_hideseek_fail sets vr to 0, so the loop exits on
				// its next check.
				if (hs_counter == 1) {
					f_hideseek_fail ();
				}
			}
		}
	}

}
