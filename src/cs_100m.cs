/*
 * Runs a timed event. Starting it switches the shared state to event mode 6 and moves the player
 * to this object's position and rotation. It also starts a coroutine that adds 0.1 to a counter
 * each tick and shows the value in the high-score display. Ending it turns the elapsed count into
 * sports skill and grade changes, then f_clear restores follow mode and reactivates the stored
 * date spot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cs_100m : MonoBehaviour
{
	private float counter;
	private GameObject obj_player;
	public void f_event_start()
	{
		cs_main.f_date_prepare();
		cs_chara.behavior = "ufo";
		obj_player = GameObject.Find("obj_player");
		obj_player.GetComponent<cs_body>().f_rb_reset();
		obj_player.transform.position = this.transform.position;
		obj_player.transform.rotation = this.transform.rotation;
		counter = 0f;
		cs_main.gui_state = "100m";
		cs_main.vr = 6;
		cs_main.gui_ref.GetComponent<cs_main>().f_vr_activate();
		string counter_string = counter.ToString("f1");
		cs_main.gui_ref.GetComponent<cs_main>().f_hs_update(
			counter_string, cs_main.player.pname);
		cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();
		cs_main.gui_ref.GetComponent<cs_main>().gui_btns.GetComponent<cs_gui_btns>().f_activate("100m");
		cs_message.f_gui_announce("getready", 1);
		StartCoroutine(f_action());
	}

	public void f_event_end()
	{
		cs_main.gui_state = "announce";
		cs_message.f_gui_announce("victory", 1);
		// Faster runs earn more. A counter of 9.4 gives floor(2.6) = 2, so +2 sports and +4 grade.
		// A counter of 25.0 gives -13, which is clamped to -10, and the grade is left unchanged.
		int skill_change = Mathf.FloorToInt(12f - counter);
		skill_change = Mathf.Clamp(skill_change, -10, 10);
		cs_main.f_skill_effect("sports", skill_change);
		int grade_change = skill_change * 2;
		if (grade_change > 0) {
			cs_main.f_grade_effect(grade_change);
		}
		f_clear();
	}

	public void f_clear()
	{
		cs_main.vr = 0;
		cs_chara.behavior = "follow";
		if (cs_main.date_spot != null) {
			cs_main.date_spot.GetComponent<cs_action>().f_activate();
		}
		cs_main.date_spot = null;
	}

	private IEnumerator f_action()
	{
		// The loop stops once anything sets vr away from 6, for example f_clear setting it to 0.
		while (cs_main.vr == 6) {
			yield return new WaitForSeconds(0.1f);
			counter += 0.1f;
			// Rounding to one decimal keeps repeated float additions from drifting, for example
			// turning 0.30000001 back into 0.3.
			counter = Mathf.Round(counter * 10f) / 10f;
			string counter_string = counter.ToString("f1");
			cs_main.gui_ref.GetComponent<cs_main>().f_hs_update(
				counter_string, cs_main.player.pname);
		}
	}
}
