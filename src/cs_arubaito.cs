/*
 * Runs a one-time job event tracked by player.limits[1], and the object hides itself at Start once
 * that flag is set. Starting requires the child count of "leaves" minus three to reach ten, which
 * means at least 13 children. It then charges stamina and switches to event mode 4. Ending sets
 * the flag, pays 5000 and shows an item alert.
 */
using UnityEngine;

public class cs_arubaito : MonoBehaviour
{
	void Start() {
		if (cs_main.player.limits[1] > 0) {
			this.gameObject.SetActive(false);
		}
	}

	public int leaves_done;
	public int leaves_total;

	public void f_event_start()
	{
		leaves_done = 0;
		leaves_total = 0;
		Transform leaves_par = this.transform.Find("leaves");
		foreach (Transform leaf in leaves_par) {
			leaves_total ++;
		}
		leaves_total -= 3;
		if ((leaves_total < 10) || (cs_main.player.limits[1] > 0)) {
			cs_message.f_gui_req("eventlock", 1);
		} else {
			int energy_cost = 0;
			if (cs_main.date_spot.GetComponent<cs_action>() != null) {
				// cs_main.date_spot must be set here. Its stamina is negated, so a stamina of 20
				// gives an effect of -20.
				energy_cost = (-1) * cs_main.date_spot.GetComponent<cs_action>().stamina;
			}
			cs_main.f_stamina_effect(energy_cost);
			cs_main.vr = 4;
			cs_main.gui_state = "nogui";
			cs_main.gui_ref.GetComponent<cs_main>().f_vr_activate();
			cs_main.gui_ref.GetComponent<cs_main>().f_arubaito_update(0);
			cs_message.f_gui_announce("getready", 1);
		}
	}

	public void f_event_end()
	{
		cs_main.player.limits[1] = 1;
		cs_main.vr = 0;
		cs_main.gui_state = "none";
		cs_message.f_gui_announce("victory", 1);
		cs_main.f_money_update(5000);
		cs_alerter.obj_ref.GetComponent<cs_alerter>().f_alert("90003", "item");
	}
}
