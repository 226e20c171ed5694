/*
 * Drives a companion character's movement from a shared, string-valued behavior state. On land it
 * steers a NavMeshAgent, and while swimming it pushes the character's Rigidbody. FixedUpdate runs
 * the state logic on a countdown, reading and writing static state on cs_chara, cs_body and
 * cs_main (behavior, sit_state, bench_spot, walk_spot, gui_state) and calling cs_chara for
 * sitting, swinging and tennis actions. Most branches call f_navmesh_enable before giving the
 * agent a destination, and several branches disable the agent again when the character should
 * stand still. Swim steering and the tennis facing turn run on every fixed step, outside the
 * countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class cs_behavior : MonoBehaviour
{
	/// <summary>
	/// Target for following, swim distances and navmesh fallback; Start and the tick re-find it by
	/// the name obj_player.
	/// </summary>
	public GameObject obj_player;

	private GameObject tennis_net;

	private GameObject tennis_ball;

	private NavMeshAgent navmesh_comp;

	/// <summary>
	/// Scratch result shared by every NavMesh.SamplePosition call in this class, so each read must
	/// follow its own sample.
	/// </summary>
	private NavMeshHit hit;

	/// <summary>
	/// Last measured distance to the player, refreshed only in the follow branch.
	/// </summary>
	private float player_dist = 5f;

	/// <summary>
	/// The follow branch chases the player beyond this distance and stops the agent under 3, so
	/// between 3 and 5 the agent keeps whatever it was doing.
	/// </summary>
	private float follow_dist = 5f;

	/// <summary>
	/// Vector3.zero means no swim target: steering is skipped and the swim branch picks a new
	/// point.
	/// </summary>
	private Vector3 swim_target = Vector3.zero;

	/// <summary>
	/// Counts fixed steps down to the next behavior tick; the first tick comes after 60 steps.
	/// </summary>
	private int action_counter = 60;

	public void f_navmesh_enable_delay()
	{
		// Lets callers re-enable the agent a short moment later instead of in the current frame.
		StartCoroutine(f_navmesh_en_delay());
	}

	private IEnumerator f_navmesh_en_delay()
	{
		// WaitForSeconds uses scaled game time.
		yield return new WaitForSeconds(0.1f);
		f_navmesh_enable();
	}

	public void f_navmesh_enable()
	{
		// The agent is fetched lazily because this method can be called before Start has run.
		if (navmesh_comp == null)
		{
			this.navmesh_comp = GetComponent<NavMeshAgent>();
		}
		// An agent that is already enabled and on the navmesh is left alone, so repeated calls
		// from the tick are cheap.
		if (navmesh_comp.enabled && navmesh_comp.isOnNavMesh)
		{
			return;
		}
		// Height is saved so the transform can be put back at its own height after Warp.
		float y = base.transform.position.y;
		NavMesh.SamplePosition(base.transform.position, out hit, 1f, NavMesh.AllAreas);
		// The code treats an x of positive infinity as no hit. The search widens from 1 to 2 units
		// around the character, then tries 1 and 2 units around the player.
		if (hit.position.x == float.PositiveInfinity)
		{
			NavMesh.SamplePosition(base.transform.position, out hit, 2f, NavMesh.AllAreas);
		}
		if (hit.position.x == float.PositiveInfinity)
		{
			NavMesh.SamplePosition(obj_player.transform.position, out hit, 1f, NavMesh.AllAreas);
		}
		if (hit.position.x == float.PositiveInfinity)
		{
			NavMesh.SamplePosition(obj_player.transform.position, out hit, 2f, NavMesh.AllAreas);
		}
		// If every sample failed, the agent is warped straight to the player's position.
		if (hit.position.x != float.PositiveInfinity)
		{
			navmesh_comp.Warp(hit.position);
		}
		else
		{
			navmesh_comp.Warp(obj_player.transform.position);
		}
		// Warp moves the transform onto the navmesh; only x and z are kept, and the old height is
		// restored.
		base.transform.position = new Vector3(base.transform.position.x, y, base.transform.position.z);
		navmesh_comp.enabled = true;
	}

	public void f_swim_rand()
	{
		// Clearing the target makes the swim branch pick a new random point on its next tick, if
		// the player is more than 3 units away.
		swim_target = Vector3.zero;
	}

	public void f_tennis_check()
	{
		// Both offsets are measured from the net. The code reacts only while the ball is on the
		// positive-z side and less than 3 units above the net.
		float ball_height = tennis_ball.transform.position.y - tennis_net.transform.position.y;
		float ball_depth = tennis_ball.transform.position.z - tennis_net.transform.position.z;
		if (!(ball_depth > 0f) || !(ball_height < 3f))
		{
			return;
		}
		float ball_speed = tennis_ball.GetComponent<Rigidbody>().velocity.z;
		// Predicts where the ball will be in z. For example, ball at net+5 with z speed 5 gives
		// net+9. Ball at net+10 with speed 20 gives net+26, which is clamped to net+17.5.
		float target_z = tennis_ball.transform.position.z + ball_speed / 1.25f;
		if (target_z > tennis_net.transform.position.z + 17.5f)
		{
			target_z = tennis_net.transform.position.z + 17.5f;
		}
		// A ball moving back toward the net faster than 0.5 in z is not chased.
		if (!(ball_speed > -0.5f))
		{
			return;
		}
		if (ball_depth > 15f)
		{
			ball_speed = 0f;
		}
		// Distance is taken from a point 1 unit above the character's origin, roughly body height.
		float ball_dist = Vector3.Distance(base.transform.position + base.transform.up * 1f, tennis_ball.transform.position);
		f_navmesh_enable();
		navmesh_comp.stoppingDistance = 0.3f;
		navmesh_comp.speed = 6f;
		// The chase keeps the ball's x and the predicted z, at the character's own height.
		navmesh_comp.destination = new Vector3(tennis_ball.transform.position.x, base.transform.position.y, target_z);
		if (!(ball_dist < 2f))
		{
			return;
		}
		// Deeper balls are returned harder. A depth of 5 gives 1 (floor) and a depth of 12 gives
		// 1.2, and 15 or more gives the cap of 1.5.
		float power = Mathf.Clamp(ball_depth / 10f, 1f, 1.5f);
		int angle = 0;
		// Random.Range with ints excludes the maximum. Left of the net the angle is -20 to -1,
		// otherwise 0 to 19, so the shot is aimed back toward the middle.
		angle = ((!(base.transform.position.x < tennis_net.transform.position.x)) ? Random.Range(0, 20) : Random.Range(-20, 0));
		Vector3 direction = base.transform.forward;
		// A negative angle about the right axis pitches the forward vector 25 degrees upward
		// before the sideways yaw is applied.
		direction = Quaternion.AngleAxis(-25f, base.transform.right) * direction;
		direction = Quaternion.AngleAxis(angle, base.transform.up) * direction;
		StartCoroutine(GetComponent<cs_chara>().f_tennis_use(tennis_ball, power, direction));
	}

	public void f_check_apartment()
	{
		// A food request is raised only when hunger passes the check at 50 and no request is
		// pending.
		if (cs_main.f_check_hungry(50) && cs_main.girls[cs_main.player.gfref].reqfood == string.Empty)
		{
			cs_main.gui_ref.GetComponent<cs_main>().f_request_food();
		}
		GameObject bed = GameObject.Find("trigger_bed");
		GameObject chair = GameObject.Find("trigger_chair");
		GameObject table = GameObject.Find("trigger_table");
		// Rooms may use trigger_2table instead of trigger_table.
		if (table == null)
		{
			table = GameObject.Find("trigger_2table");
		}
		GameObject desk = GameObject.Find("trigger_desk");
		// Nothing is chosen unless a bed exists and the companion is standing (sit_state 0).
		if (!(bed == null) && cs_chara.sit_state == 0)
		{
			// A pending request takes priority over the other spots. Only requests whose first
			// three characters are 330 send the companion to the table; any other request chooses
			// no spot at all.
			if (table != null && cs_main.girls[cs_main.player.gfref].reqfood != string.Empty)
			{
				string food_id = cs_main.girls[cs_main.player.gfref].reqfood.Substring(0, 3);
				if (food_id == "330")
				{
					GetComponent<cs_clothes>().f_change_hold("0");
					cs_main.walk_spot = table.transform.Find("trigger_cspot").gameObject;
					cs_chara.behavior = "walktospot";
				}
			}
			else if (bed != null && cs_main.player.timecount > 15f)
			{
				cs_main.walk_spot = bed.transform.Find("trigger_nspot").gameObject;
				cs_chara.behavior = "walktospot";
			}
			else if (desk != null)
			{
				GetComponent<cs_clothes>().f_change_hold("0");
				cs_main.walk_spot = desk.transform.Find("trigger_nspot").gameObject;
				cs_chara.behavior = "walktospot";
			}
			else if (chair != null)
			{
				// The chair is the only spot that sets a non-zero held item, 90009.
				GetComponent<cs_clothes>().f_change_hold("90009");
				cs_main.walk_spot = chair.transform.Find("trigger_nspot").gameObject;
				cs_chara.behavior = "walktospot";
			}
			else if (table != null)
			{
				GetComponent<cs_clothes>().f_change_hold("0");
				cs_main.walk_spot = table.transform.Find("trigger_cspot").gameObject;
				cs_chara.behavior = "walktospot";
			}
		}
	}

	private void Start()
	{
		navmesh_comp = GetComponent<NavMeshAgent>();
		// Stopping 2 units short keeps the companion beside the player rather than on them.
		navmesh_comp.stoppingDistance = 2f;
		obj_player = GameObject.Find("obj_player");
	}

	private void FixedUpdate()
	{
		// Counter runs 60 down to 0, then is reset to 20 on the following step. The tick body
		// therefore runs at step 60 and then every 21 fixed steps.
		if (action_counter > 0)
		{
			action_counter--;
		}
		else
		{
			action_counter = 20;
		}
		if (action_counter == 0)
		{
			if (obj_player == null)
			{
				obj_player = GameObject.Find("obj_player");
			}
			// When the eat screen is open, a waiting companion resumes following.
			if (cs_chara.behavior == "wait" && cs_main.gui_state == "eat")
			{
				cs_chara.behavior = "follow";
			}
			if (cs_chara.behavior == "follow" && obj_player != null)
			{
				// Only the follow branch refreshes player_dist; other branches measure their own
				// distances.
				player_dist = Vector3.Distance(obj_player.transform.position, base.transform.position);
				if (player_dist > follow_dist)
				{
					if (cs_chara.sit_state == 0)
					{
						f_navmesh_enable();
						// The destination is the navmesh point nearest the player within 1 unit.
						NavMesh.SamplePosition(obj_player.transform.position, out hit, 1f, NavMesh.AllAreas);
						navmesh_comp.destination = hit.position;
						navmesh_comp.stoppingDistance = 2f;
					}
				}
				else if (player_dist < 3f && cs_chara.sit_state == 0 && navmesh_comp.enabled)
				{
					// Clearing the destination before disabling stops the agent in place.
					navmesh_comp.destination = base.transform.position;
					navmesh_comp.enabled = false;
				}
				if (cs_chara.sit_state == 0 && navmesh_comp.enabled)
				{
					// Speed scales with distance: over 20 gives 10, over 8 gives 6, otherwise 2.5.
					// For example, 12 units gives 6.
					if (player_dist > 20f)
					{
						navmesh_comp.speed = 10f;
					}
					else if (player_dist > 8f)
					{
						navmesh_comp.speed = 6f;
					}
					else
					{
						navmesh_comp.speed = 2.5f;
					}
				}
				Transform cspot = null;
				if (cs_main.bench_spot != null)
				{
					cspot = cs_main.bench_spot.transform.Find("trigger_cspot");
				}
				// This chain keeps the companion's sit_state in step with cs_body.sit_state. It
				// walks to the bench's cspot, or calls f_sit once within 0.1 of it.
				if (cs_chara.sit_state == 0 && cs_body.sit_state == 11 && cspot != null)
				{
					if (Vector3.Distance(base.transform.position, cspot.position) > 0.1f)
					{
						cs_chara.behavior = "walktobench";
					}
					else
					{
						GetComponent<cs_chara>().f_sit();
					}
				}
				else if (cs_chara.sit_state == 58 && cs_main.player.timecount > 8.05f && cs_main.player.timecount < 15f)
				{
					GetComponent<cs_chara>().f_sit();
				}
				else
				{
					// From the listed seated states, f_sit is called when cs_body.sit_state is 0
					// or the player is over 20 units away.
					if ((cs_chara.sit_state == 11 || cs_chara.sit_state == 1 || cs_chara.sit_state == 6 || cs_chara.sit_state == 9 || cs_chara.sit_state == 53 || cs_chara.sit_state == 55 || cs_chara.sit_state == 57) && (cs_body.sit_state == 0 || player_dist > 20f))
					{
						GetComponent<cs_chara>().f_sit();
					}
					else if (cs_chara.sit_state == 58 && cs_main.gui_state == "eat")
					{
						GetComponent<cs_chara>().f_sit();
					}
					else
					{
						if ((cs_chara.sit_state == 11 || cs_chara.sit_state == 1 || cs_chara.sit_state == 6) && cs_main.gui_state == "eat" && GetComponent<cs_chara>().f_check_bench(false) != cs_main.bench_spot)
						{
							GetComponent<cs_chara>().f_sit();
						}
						else if (cs_chara.sit_state == 0 && cs_main.bench_spot == null && cs_body.sit_state == 11 && player_dist < 15f)
						{
							GetComponent<cs_chara>().f_sit();
						}
						else if (cs_chara.sit_state == 0 && (cs_body.sit_state == 1 || cs_body.sit_state == 6 || cs_body.sit_state == 9 || cs_body.sit_state == 53 || cs_body.sit_state == 55 || cs_body.sit_state == 57) && cs_main.bench_spot != null && player_dist < 15f)
						{
							// The companion walks only to benches listed in sit_array or having a
							// trigger_cspot; otherwise f_sit is called in place.
							if (System.Array.IndexOf(cs_chara.sit_array, cs_main.bench_spot.name) > -1 || cspot != null)
							{
								cs_chara.behavior = "walktobench";
							}
							else
							{
								GetComponent<cs_chara>().f_sit();
							}
						}
					}
				}
				if (cs_chara.sit_state == 0 && cs_main.gui_state == "phone_selfie")
				{
					// The companion moves into the selfie only when f_player_space reports false.
					bool has_space = cs_main.gui_ref.GetComponent<cs_main>().f_player_space("selfie");
					if (!has_space)
					{
						// Approach point is 0.6 to the player's right. Within 0.4 of it,
						// f_walkto_spot gets a point 0.2 back toward the player, 0.4 to the right,
						// with the player's rotation, and behavior becomes ufo.
						Vector3 selfie_spot = obj_player.transform.position + obj_player.transform.right * 0.6f;
						if (Vector3.Distance(base.transform.position, selfie_spot) > 0.4f)
						{
							f_navmesh_enable();
							navmesh_comp.destination = selfie_spot;
							navmesh_comp.speed = 2.5f;
							navmesh_comp.stoppingDistance = 0f;
						}
						else
						{
							GetComponent<cs_chara>().f_walkto_spot(selfie_spot + obj_player.transform.right * -0.2f, obj_player.transform.rotation);
							cs_chara.behavior = "ufo";
						}
					}
				}
			}
			else if (cs_chara.behavior == "fw")
			{
				// Looks for obj_player among the siblings under this character's parent; when it
				// is gone and sit_state is 1, f_fw_end is called.
				Transform player_child = base.transform.parent.Find("obj_player");
				if (player_child == null && cs_chara.sit_state == 1)
				{
					GetComponent<cs_chara>().f_fw_end();
				}
			}
			else if (cs_chara.behavior == "walktobench" && cs_main.bench_spot != null)
			{
				Transform bench_cspot = cs_main.bench_spot.transform.Find("trigger_cspot");
				if (System.Array.IndexOf(cs_chara.sit_array, cs_main.bench_spot.name) > -1 || bench_cspot != null)
				{
					Transform bench = cs_main.bench_spot.transform;
					// Default seat point: 0.7 in front of the bench and 0.9 to its left. A
					// trigger_cspot replaces it, and the name checks below override both.
					Vector3 target = bench.position + bench.forward * 0.7f + bench.right * -0.9f;
					if (bench_cspot != null)
					{
						target = bench_cspot.position;
					}
					// These objects are ridden, so the target is the object's own position.
					if (cs_main.bench_spot.name == "trigger_swimring2" || cs_main.bench_spot.name == "trigger_dolphin" || cs_main.bench_spot.name == "trigger_bicycle")
					{
						target = bench.position;
					}
					else if (cs_main.bench_spot.name == "trigger_2desk" || cs_main.bench_spot.name == "trigger_2table")
					{
						target = bench.position + bench.forward * 1.25f + bench.right * -0.9f;
					}
					else if (cs_main.bench_spot.name == "trigger_swing")
					{
						// Swings and seesaws come in pairs under anchor and anchor1. The companion
						// takes the other seat from the one in bench_spot: 0.55 in front of the
						// other swing, or 0.55 behind the other saw.
						Transform anchor = cs_main.bench_spot.transform.parent.parent;
						Transform anchor_root = anchor.transform.parent;
						Transform other_swing = null;
						if (anchor.name == "anchor")
						{
							other_swing = anchor_root.transform.Find("anchor1/obj_buranko1/trigger_swing");
						}
						else if (anchor.name == "anchor1")
						{
							other_swing = anchor_root.transform.Find("anchor/obj_buranko1/trigger_swing");
						}
						if (other_swing != null)
						{
							// If the partner seat is not found, target stays zero, which blocks
							// navigation below.
							target = other_swing.position + other_swing.forward * 0.55f;
						}
						else
						{
							target = Vector3.zero;
						}
					}
					else if (cs_main.bench_spot.name == "trigger_saw")
					{
						Transform saw_anchor = cs_main.bench_spot.transform.parent;
						Transform saw_root = saw_anchor.transform.parent;
						Transform other_saw = null;
						if (saw_anchor.name == "anchor")
						{
							other_saw = saw_root.transform.Find("anchor1/trigger_saw");
						}
						else if (saw_anchor.name == "anchor1")
						{
							other_saw = saw_root.transform.Find("anchor/trigger_saw");
						}
						if (other_saw != null)
						{
							target = other_saw.position + other_saw.forward * -0.55f;
						}
						else
						{
							target = Vector3.zero;
						}
					}
					else if (cs_main.bench_spot.name == "trigger_rc")
					{
						target = bench.position + bench.forward * 0.6f + bench.right * 0.7f;
					}
					// A non-zero target is snapped to the navmesh within 1 unit. A zero target is
					// left unsnapped and the agent gets no destination.
					if (target != Vector3.zero)
					{
						NavMesh.SamplePosition(target, out hit, 1f, NavMesh.AllAreas);
						target = hit.position;
					}
					// With a zero target this is the distance to the world origin, so f_sit runs
					// only if the character stands within 0.2 of it.
					float target_dist = Vector3.Distance(target, base.transform.position);
					if (target_dist < 0.2f)
					{
						GetComponent<cs_chara>().f_sit();
						cs_chara.behavior = "follow";
					}
					else if (target != Vector3.zero)
					{
						// Long approaches (over 8) use speed 6, short ones 2.5; stopping distance
						// 0 lets the agent reach the 0.2 threshold.
						if (target_dist > 8f)
						{
							navmesh_comp.speed = 6f;
						}
						else
						{
							navmesh_comp.speed = 2.5f;
						}
						f_navmesh_enable();
						navmesh_comp.stoppingDistance = 0f;
						navmesh_comp.destination = target;
					}
					// For ridden objects, f_sit is called from up to 1.3 away once
					// f_check_bench(false) returns this same bench. The destination is reset first
					// so the agent stops.
					if (target_dist < 1.3f && (cs_main.bench_spot.name == "trigger_swimring2" || cs_main.bench_spot.name == "trigger_dolphin" || cs_main.bench_spot.name == "trigger_bicycle"))
					{
						GameObject checked_bench = GetComponent<cs_chara>().f_check_bench(false);
						if (checked_bench == cs_main.bench_spot)
						{
							navmesh_comp.destination = base.transform.position;
							GetComponent<cs_chara>().f_sit();
							cs_chara.behavior = "follow";
						}
					}
				}
				else
				{
					GetComponent<cs_chara>().f_sit();
					cs_chara.behavior = "follow";
				}
			}
			else if (cs_chara.behavior == "walktobench" && cs_main.bench_spot == null)
			{
				cs_chara.behavior = "follow";
			}
			else if (cs_chara.behavior == "beachup")
			{
				// While sea_level is 0.5 or more, the companion walks toward a point 3 units along
				// world -z and 1 unit up, snapped within 2, until the level drops.
				if (GetComponent<cs_chara>().sea_level < 0.5f)
				{
					cs_chara.behavior = "follow";
					f_navmesh_enable();
					navmesh_comp.destination = obj_player.transform.position;
					navmesh_comp.stoppingDistance = 2f;
				}
				else
				{
					// Vector3.forward is world space here, not the character's facing.
					NavMesh.SamplePosition(base.transform.position + -1f * Vector3.forward * 3f + base.transform.up * 1f, out hit, 2f, NavMesh.AllAreas);
					navmesh_comp.enabled = true;
					navmesh_comp.stoppingDistance = 1f;
					navmesh_comp.destination = hit.position;
				}
			}
			else if (cs_chara.behavior == "walktospot" && cs_main.walk_spot != null)
			{
				// The spot is flattened to the character's own height so vertical offset does not
				// affect the 0.05 arrival test.
				Vector3 spot_pos = new Vector3(cs_main.walk_spot.transform.position.x, base.transform.position.y, cs_main.walk_spot.transform.position.z);
				float spot_dist = Vector3.Distance(base.transform.position, spot_pos);
				// From seated states 1, 6 or 9, or from 11 when more than 0.3 from the spot, f_sit
				// is called before walking.
				if (cs_chara.sit_state == 1 || cs_chara.sit_state == 6 || cs_chara.sit_state == 9 || (cs_chara.sit_state == 11 && spot_dist > 0.3f))
				{
					GetComponent<cs_chara>().f_sit();
				}
				else if (cs_chara.sit_state == 0)
				{
					if (spot_dist < 0.05f)
					{
						navmesh_comp.enabled = false;
						// On arrival, the spot parent's name picks the action. Furniture leads to
						// wait and f_bench_down, and the desk also starts f_start_pc. Other spots
						// are chosen by gui_state.
						if (cs_main.walk_spot.transform.parent.name == "trigger_bed" || cs_main.walk_spot.transform.parent.name == "trigger_deck" || cs_main.walk_spot.transform.parent.name == "trigger_chair" || cs_main.walk_spot.transform.parent.name == "trigger_bench")
						{
							cs_chara.behavior = "wait";
							GetComponent<cs_chara>().f_bench_down();
						}
						else if (cs_main.walk_spot.transform.parent.name == "trigger_desk" || cs_main.walk_spot.transform.parent.name == "trigger_deskr")
						{
							cs_chara.behavior = "wait";
							GetComponent<cs_chara>().f_bench_down();
							StartCoroutine(GetComponent<cs_chara>().f_start_pc());
						}
						else if (cs_main.walk_spot.transform.parent.name == "trigger_table" || cs_main.walk_spot.transform.parent.name == "trigger_2table")
						{
							cs_chara.behavior = "wait";
							GetComponent<cs_chara>().f_bench_down();
						}
						else if (cs_main.gui_state == "eat")
						{
							GetComponent<cs_chara>().f_walkto_sit(cs_main.walk_spot.transform.position, cs_main.walk_spot.transform.rotation);
						}
						else if (cs_main.gui_state == "hair_chara")
						{
							GetComponent<cs_chara>().f_bench_down();
							cs_chara.behavior = "wait";
						}
						else if (cs_main.gui_state == "date")
						{
							GetComponent<cs_chara>().f_walkto_spot(cs_main.walk_spot.transform.position, cs_main.walk_spot.transform.rotation);
							cs_chara.behavior = "date";
						}
						else
						{
							cs_chara.behavior = "follow";
							// With no matching furniture or gui state, the spot is cleared and the
							// companion follows again.
							cs_main.walk_spot = null;
						}
					}
					else
					{
						f_navmesh_enable();
						// Same speed tiers as the bench walk; stopping distance 0 is needed to get
						// within 0.05 of the spot.
						if (spot_dist > 8f)
						{
							navmesh_comp.speed = 6f;
						}
						else
						{
							navmesh_comp.speed = 2.5f;
						}
						navmesh_comp.stoppingDistance = 0f;
						navmesh_comp.destination = spot_pos;
					}
				}
			}
			else if (cs_chara.behavior == "walktospot" && cs_main.walk_spot == null)
			{
				cs_chara.behavior = "follow";
			}
			else if (cs_chara.behavior == "eat" && cs_body.sit_state == 0)
			{
				cs_chara.behavior = "follow";
			}
			else if (cs_chara.behavior == "wait" || cs_chara.behavior == "hide")
			{
				// Waiting or hiding keeps the agent off so it does not pull the character.
				if (navmesh_comp.enabled)
				{
					navmesh_comp.enabled = false;
				}
			}
			else if (cs_chara.behavior == "swing")
			{
				if (cs_chara.sit_state == 9 && base.transform.parent != null)
				{
					if (navmesh_comp.enabled)
					{
						navmesh_comp.enabled = false;
					}
					// DeltaAngle gives the signed pitch in -180..180, so tilts just below 360 read
					// as small negatives.
					float tilt = Mathf.DeltaAngle(base.transform.rotation.eulerAngles.x, 0f);
					// The Rigidbody sits two levels up, on the swing's moving body.
					Rigidbody swing_body = base.transform.parent.transform.parent.GetComponent<Rigidbody>();
					float swing_speed = swing_body.velocity.magnitude;
					// f_swing is triggered only once the swing has almost stopped: its speed is
					// under 0.25 and the body tilts less than 1 degree either way.
					if (swing_speed < 0.25f && Mathf.Abs(tilt) < 1f)
					{
						GetComponent<cs_chara>().f_swing();
					}
				}
				// Once cs_body.sit_state is no longer 9, the companion goes back to following.
				if (cs_body.sit_state != 9)
				{
					cs_chara.behavior = "follow";
				}
			}
			else if (cs_chara.behavior == "tennis")
			{
				// The net and ball are found on one tick and used from the next; f_tennis_check
				// does not run on the finding tick.
				if (tennis_net == null || tennis_ball == null)
				{
					tennis_net = GameObject.Find("obj_tennis_net");
					tennis_ball = tennis_net.transform.Find("pf_tennis_ball").gameObject;
				}
				else
				{
					f_tennis_check();
				}
			}
			else if (cs_chara.behavior == "swim")
			{
				float swim_player_dist = Vector3.Distance(base.transform.position, obj_player.transform.position);
				// If cs_body.sit_state is neither 50 nor 55 and the player is over 4 units away,
				// the companion heads for the nearest swim-up trigger.
				if (cs_body.sit_state != 50 && cs_body.sit_state != 55 && swim_player_dist > 4f)
				{
					GameObject water_ref = GetComponent<Buoyancy>().water_ref;
					if (water_ref != null)
					{
						Transform swimup1 = water_ref.transform.Find("trigger_swimup1");
						Transform swimup2 = water_ref.transform.Find("trigger_swimup2");
						Transform swimup3 = water_ref.transform.Find("trigger_swimup3");
						Transform swimup4 = water_ref.transform.Find("trigger_swimup4");
						Transform nearest_swimup = swimup1;
						// Strict comparisons keep the earlier trigger on ties, so trigger_swimup1
						// wins an exact draw.
						if (Vector3.Distance(base.transform.position, nearest_swimup.transform.position) > Vector3.Distance(base.transform.position, swimup2.transform.position))
						{
							nearest_swimup = swimup2;
						}
						if (Vector3.Distance(base.transform.position, nearest_swimup.transform.position) > Vector3.Distance(base.transform.position, swimup3.transform.position))
						{
							nearest_swimup = swimup3;
						}
						if (Vector3.Distance(base.transform.position, nearest_swimup.transform.position) > Vector3.Distance(base.transform.position, swimup4.transform.position))
						{
							nearest_swimup = swimup4;
						}
						GetComponent<cs_chara>().target_bench = nearest_swimup.gameObject;
						swim_target = nearest_swimup.Find("trigger_spot").position;
						cs_chara.behavior = "swimup";
					}
				}
				else if (swim_player_dist < 2f)
				{
					// Within 2 of the player the target is cleared, which stops the per-step
					// steering.
					swim_target = Vector3.zero;
				}
				else if (swim_target == Vector3.zero || Vector3.Distance(base.transform.position, swim_target) < 0.5f)
				{
					if (swim_player_dist > 3f)
					{
						GameObject pool_ref = GetComponent<Buoyancy>().water_ref;
						if (pool_ref != null)
						{
							Transform bounds = pool_ref.transform.Find("swim_bounds");
							Transform bounds2 = pool_ref.transform.Find("swim_bounds2");
							// Uses swim_bounds2 when it exists and its position is closer than
							// swim_bounds.
							if (bounds2 != null && Vector3.Distance(base.transform.position, bounds.position) > Vector3.Distance(base.transform.position, bounds2.position))
							{
								bounds = bounds2;
							}
							Vector3 center = bounds.GetComponent<Collider>().bounds.center;
							Vector3 extents = bounds.GetComponent<Collider>().bounds.extents;
							// Picks a random point inset 2 units from the collider's edges. For
							// example, a center x of 10 with extent 6 gives x from 6 to 14.
							float x = Random.Range(center.x - extents.x + 2f, center.x + extents.x - 2f);
							float z = Random.Range(center.z - extents.z + 2f, center.z + extents.z - 2f);
							swim_target = new Vector3(x, base.transform.position.y, z);
						}
					}
				}
			}
			else if (cs_chara.behavior == "swimup")
			{
				string water_name = string.Empty;
				if (GetComponent<Buoyancy>().water_ref != null)
				{
					water_name = GetComponent<Buoyancy>().water_ref.name;
				}
				float swimup_dist = Vector3.Distance(base.transform.position, swim_target);
				// If both sit states are 50 and the target is over 1 away, swim-up is abandoned
				// and free swimming resumes.
				if (cs_body.sit_state == 50 && cs_chara.sit_state == 50 && swimup_dist > 1f)
				{
					swim_target = Vector3.zero;
					cs_chara.behavior = "swim";
				}
				// swimup_dist was measured before the reset above. Both branches need it under 1,
				// so neither runs after an abandon.
				if ((water_name == "obj_pool" || water_name == "obj_river") && swimup_dist < 0.5f)
				{
					swim_target = Vector3.zero;
					GetComponent<cs_chara>().f_swim_up_pre();
				}
				else if (water_name == "obj_sea" && swimup_dist < 1f && cs_chara.sit_state != 50)
				{
					swim_target = Vector3.zero;
					cs_chara.behavior = "follow";
				}
			}
		}
		// Swim steering runs every fixed step, not only on ticks, as long as a target is set.
		if ((cs_chara.behavior == "swim" || cs_chara.behavior == "swimup") && swim_target != Vector3.zero)
		{
			float force = 100f;
			if (cs_chara.behavior == "swimup")
			{
				force = 350f;
			}
			// Target height is matched to the character so the pushing force stays horizontal.
			swim_target = new Vector3(swim_target.x, base.transform.position.y, swim_target.z);
			GameObject dummy = GetComponent<cs_chara>().obj_h_dummy;
			Rigidbody body = GetComponent<Rigidbody>();
			// Horizontal speed gates turning, so the character only rotates while moving faster
			// than 0.1.
			float speed = new Vector3(body.velocity.x, 0f, body.velocity.z).magnitude;
			Vector3 direction = (swim_target - base.transform.position).normalized;
			body.AddForce(direction * force);
			if (speed > 0.1f)
			{
				// Heading is measured from obj_h_dummy rather than from the character's origin.
				Vector3 offset = swim_target - dummy.transform.position;
				Quaternion look = Quaternion.LookRotation(offset, Vector3.up);
				// The yaw difference is wrapped into -180..180. For example, a look yaw of 350
				// with own yaw 10 gives 340, wrapped to -20, which applies negative torque.
				float angle_diff = look.eulerAngles.y - base.transform.eulerAngles.y;
				if (angle_diff > 180f)
				{
					angle_diff -= 360f;
				}
				else if (angle_diff < -180f)
				{
					angle_diff += 360f;
				}
				// Within 5 degrees either way no torque is applied, so the heading does not
				// oscillate around the target.
				int turn_threshold = 5;
				if (angle_diff >= turn_threshold)
				{
					body.AddTorque(base.transform.up * 38f);
				}
				else if (angle_diff <= -turn_threshold)
				{
					body.AddTorque(base.transform.up * -38f);
				}
			}
		}
		else if (cs_chara.behavior == "tennis" && Mathf.Round(base.transform.rotation.eulerAngles.y) != 180f)
		{
			// While playing tennis, each fixed step turns 10 percent of the remaining way toward
			// yaw 180 until the rounded yaw reads 180.
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(0f, 180f, 0f), 0.1f);
		}
	}
}
