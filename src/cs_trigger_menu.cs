/*
 * Handles clicks on an activity object, such as a bench, ride, cafe, desk or piano, and turns a
 * click into a requested event. Update raycasts the left click against this object's own collider
 * and calls f_trigger_action. That method checks stamina, hunger, rain and where the companion is,
 * using static state on cs_main, cs_body and cs_chara. On success it stores this object in
 * cs_main.date_spot, sets cs_main.req_action and calls cs_message.f_event_req. A failed check
 * shows a message and returns with no request made.
 */
using UnityEngine;
using UnityEngine.UI;

public class cs_trigger_menu : MonoBehaviour {
	public string action;
	/// <summary>
	/// Start clears this flag as it hides the object, so setting it false in the inspector keeps
	/// the object visible.
	/// </summary>
	public bool first_run = true;

	/// <summary>
	/// Requires cs_main.bench_spot, even for actions like cafe or draw, and does nothing without
	/// it.
	/// </summary>
	public void f_trigger_action () {
		if (cs_main.bench_spot == null) {
			return;
		}
		GameObject obj_player = cs_main.gui_ref.GetComponent<cs_main>().obj_player;
		GameObject head = obj_player.GetComponent<cs_body>().head_bone.gameObject;
		// chara and pillow are looked up only under bench_spot, while target and pillow2 are the
		// first scene-wide objects with those names.
		Transform chara = cs_main.bench_spot.transform.Find("obj_chara");
		Transform pillow = cs_main.bench_spot.transform.Find("pf_pillow");
		GameObject target = GameObject.Find("obj_chara");
		GameObject pillow2 = GameObject.Find("pf_pillow");
		// Without a cs_action component the cost is 0, and 0 also skips the hunger and rain checks
		// below.
		int cost = 0;
		if (GetComponent<cs_action>() != null) {
			cost = GetComponent<cs_action>().stamina;
		}
		if (cost > cs_main.player.stamina) {
			cs_message.f_gui_message("tootired");
			return;
		}
		// Hunger only blocks when a companion is set and present; an action costing 1 stamina
		// skips both this and the rain check.
		if (cost > 1 && cs_main.player.gfref != 0 && target != null && cs_main.f_check_hungry(50)) {
			cs_message.f_gui_message("toohungry");
			return;
		}
		if (cost > 1 && cs_main.gui_ref.GetComponent<cs_main>().f_check_wet()) {
			cs_message.f_gui_message("raintalk");
			return;
		}
		//action
		if (action == "date") {
			//verify spot
			if (cs_main.player.gfref != 8) {
				// For a date, the obj_chara found by name above must be there and both must sit.
				// When gfref is 8, the pillow must be a child of bench_spot itself.
				if (cs_chara.sit_state != 1 || target == null || cs_body.sit_state != 1) {
					cs_message.f_gui_message("notnow");
					return;
				}
			}
			// gfref 8 goes by a pillow under bench_spot instead of a companion character.
			if (cs_main.player.gfref == 8) {
				pillow = cs_main.bench_spot.transform.Find("pf_pillow");
				if (pillow == null || cs_body.sit_state != 1) {
					cs_message.f_gui_message("notnow");
					return;
				}
			}
			//set date request
			cs_main.date_spot = gameObject;
			cs_main.req_action = "datereqfw";
			cs_message.f_event_req("dating", cost, "intimacy", "social");
		}
		//merrygoround go
		else if (action == "mgr" && cs_body.sit_state == 9) {
			// chara is cleared so it only ends up set when the companion, or the pillow for gfref
			// 8, is parented to trigger_horse.
			chara = null;
			if (cs_main.player.gfref != 8 && cs_main.player.gfref != 0 && target != null) {
				if (target.transform.parent != null && target.transform.parent.name == "trigger_horse") {
					chara = target.transform;
				}
			} else if (cs_main.player.gfref == 8 && pillow2 != null && pillow2.transform.parent != null && pillow2.transform.parent.name == "trigger_horse") {
				chara = pillow2.transform;
			}
			// This runs after the lookup, so with no companion the player is told to bring
			// somebody, not shown needgf.
			if (cs_main.player.gfref == 0) {
				cs_message.f_gui_message("needsomebody");
				return;
			}
			if (cs_main.player.gfref != 8) {
				if (chara == null || cs_chara.sit_state != 9) {
					cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
					return;
				}
			}
			if (cs_main.player.gfref == 8 && chara == null) {
				cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
				return;
			}
			//set date request
			cs_main.date_spot = gameObject;
			cs_main.req_action = "mgrreq";
			cs_message.f_event_req("merrygoround", cost, "intimacy", null);
		}
		//rollcoaster go
		else if (action == "rc" && cs_body.sit_state == 9) {
			if (cs_main.player.gfref == 0) {
				cs_message.f_gui_message("needsomebody");
				return;
			}
			// Unlike mgr, chara here is still the obj_chara child of bench_spot found at the top
			// of the method.
			if (cs_main.player.gfref != 8) {
				if (chara == null || cs_chara.sit_state != 9) {
					cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
					return;
				}
			}
			if (cs_main.player.gfref == 8 && pillow == null) {
				cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
				return;
			}
			//set date request
			cs_main.date_spot = gameObject;
			cs_main.req_action = "rcreq";
			cs_message.f_event_req("rollercoaster", cost, "intimacy", null);
		}
		//waterslide go
		else if (action == "wslide" && cs_body.sit_state == 55) {
			//verify spot
			chara = cs_main.bench_spot.transform.Find("obj_chara");
			pillow = cs_main.bench_spot.transform.Find("pf_pillow");
			// With gfref 0 the waterslide is allowed alone; every other ride branch asks for
			// somebody.
			if (cs_main.player.gfref != 0) {
				if (cs_main.player.gfref != 8) {
					if (chara == null || cs_chara.sit_state != 55) {
						cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
						return;
					}
				}
				if (cs_main.player.gfref == 8 && pillow == null) {
					cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
					return;
				}
			}
			//set date request
			cs_main.date_spot = gameObject;
			cs_main.req_action = "wslidereq";
			cs_message.f_event_req("waterslide", cost, "intimacy", null);
		}
		//cafe
		else if (action == "cafe") {
			cs_main.gui_ref.GetComponent<cs_main>().f_book_open("book_menu");
			obj_player.GetComponent<cs_clothes>().f_change_hold("90007");
		}
		//kanji
		else if (action == "kanji") {
			int weekday = cs_main.f_check_weekday();
			// Open only from 9.0 to 11.0 inclusive and never on weekdays 3, 6 or 7; for example
			// timecount 10.5 on weekday 2 passes, while 11.5 fails.
			if (cs_main.player.timecount < 9.0f || cs_main.player.timecount > 11.0f || weekday == 3 || weekday == 6 || weekday == 7) {
				cs_message.f_gui_message("notnow");
				return;
			}
			//set date request
			cs_main.date_spot = gameObject;
			cs_main.req_action = "kanjireq";
			cs_message.f_event_req("study", cost, "science", null);
		}
		//draw
		else if (action == "draw") {
			//set date request
			cs_main.date_spot = gameObject;
			cs_main.req_action = "drawreq";
			cs_message.f_event_req("t-arts", cost, "arts", null);
		}
		//piano
		else if (action == "pianotest") {
			cs_main.gui_ref.GetComponent<cs_main>().gui_piano.GetComponent<cs_piano>().f_piano_test();
		} else if (action == "piano") {
			bool ready = false;
			if (cs_main.player.gfref == 0) {
				ready = true;
			} else if (cs_main.player.gfref == 8) {
				GameObject sp = GameObject.Find("pf_pillow");
				string spn = "none";
				// spn stays "none" unless the pillow sits on a spot, so a loose pillow never
				// counts as ready.
				if (sp != null && sp.GetComponent<cs_pillow>().spot != null) {
					spn = sp.GetComponent<cs_pillow>().spot.transform.parent.name;
				}
				if (spn == "obj_chair_piano" || spn == "obj_chair_piano1") {
					ready = true;
				}
			} else if (cs_main.player.gfref != 8 && cs_main.player.gfref != 0 && target != null && cs_chara.behavior == "follow" && cs_chara.sit_state == 6 && Vector3.Distance(obj_player.transform.position, target.transform.position) < 2) {
				ready = true;
			}
			if (!ready) {
				cs_message.f_gui_message("needgf", cs_main.girls[cs_main.player.gfref].name);
				return;
			}
			//set date request
			cs_main.date_spot = gameObject;
			cs_main.req_action = "pianoreq";
			cs_message.f_event_req("piano", cost, "intimacy", "arts");
		}

	}

	void Start() {
		// Any copy not placed under trigger_menu hides itself when it first starts.
		if (transform.parent.name != "trigger_menu" && first_run) {
			first_run = false;
			gameObject.SetActive(false);
		}
	}

	void Update() {
		// An action of "none" makes the object unclickable, and no click counts while a GUI state
		// is open.
		if (Input.GetKeyDown("mouse 0") && cs_main.gui_state == "none" && action != "none") {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// Only this object's collider is tested, up to 10 units away, so another collider in
			// front does not block the click.
			if (GetComponent<Collider>().Raycast(ray, out hit, 10.0f)) {
				f_trigger_action();
			}
		}
	}
}
