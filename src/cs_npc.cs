/*
 * Runs one non-player character in a Unity scene. f_initialize copies appearance and clothes from
 * the shared cs_main.girls table, caches components and bones, and then starts a setup routine
 * chosen by the behavior string. Update then drives string-keyed sub_behavior state machines:
 * walking waypoint lists, patrolling and chasing the player, and serving cafe food. Coroutines
 * handle the timed steps, such as sitting down and standing up, ordering, arresting and opening
 * doors. FixedUpdate counts idle_counter down to trigger eating and idle poses, and LateUpdate
 * adds head, chest and eye motion on top of the animation. Movement switches between a
 * NavMeshAgent and a kinematic Rigidbody plus a carving obstacle, and most state changes must
 * switch all three together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class cs_npc : MonoBehaviour {

	//CHARACTER
	public string[] clothes_array = new string[] { "11008", "10007", "0", "72006", "80001", "60002", "0", "0", "90009", "0", "0", "0" }; //head, body, hand, shoes, socks0, socks1, tail, sex, hold, HKSTYLE, swimsuit, vrsuit
	public string npc_name = "noname";

	//BEHAVIORS
	public string behavior = "disable";
	/// <summary>
	/// Update, the coroutines and the guards all branch on this string. The values written are
	/// "wait", "walk", "rotate", "move", "patrol", "cooldown", "chase", "serve", "return", "order",
	/// "study", "disable" and "npctalk". f_visitor_nextwp, f_bench_up and f_bench_down return at
	/// once while it is "npctalk".
	/// </summary>
	public string sub_behavior = "wait";
	/// <summary>
	/// f_npc_disable saves sub_behavior here, and f_npc_restore writes it back after the
	/// conversation.
	/// </summary>
	private string sub_behavior_rem = "wait";
	/// <summary>
	/// Read only for the "school" behavior, where a value above 0 replaces the starting waypoint
	/// index.
	/// </summary>
	public int start_wp;
	/// <summary>
	/// Starting waypoint index for "customer". For "school" it is also where the walk jumps after a
	/// clothes stop at index 0.
	/// </summary>
	public int npc_wp_id;
	/// <summary>
	/// f_check_player skips player detection entirely when this is 0 or below.
	/// </summary>
	public float sight_dist = 5f;
	public GameObject obj_wp;
	/// <summary>
	/// Filled with the children of obj_wp's "all_wp" child, in hierarchy order. The "visitor"
	/// behavior shuffles the middle entries. Every code path indexes it by next_wp.
	/// </summary>
	private List<Transform> wp_array = new List<Transform>();
	private int next_wp = 0;
	/// <summary>
	/// Counts from 1 to 30 and then resets to 0, so it equals 30 once every 31 frames. It only
	/// advances when behavior is not "sit" and audio_fsteps is set, and the stuck check for walkers
	/// depends on it.
	/// </summary>
	private int nav_counter = 0;
	/// <summary>
	/// Distance to navmesh_dest, rounded to centimetres, kept from the previous stuck check.
	/// </summary>
	private float nav_remember;
	/// <summary>
	/// Vector3.zero means there is no target. Update's "move" branch does nothing while this is
	/// zero, so code that ends a seat movement writes zero back.
	/// </summary>
	public Vector3 target_pos = Vector3.zero;
	public Quaternion target_rot;
	/// <summary>
	/// Reset to 0 whenever a new target_pos is set. Update adds deltaTime/4 to it on every "move"
	/// frame.
	/// </summary>
	private float lerp_time = 0f;

	//INT
	public int sit_state = 0;
	/// <summary>
	/// f_fix_height recomputes this value: 0.015 while standing in shoes, and never above 0 while
	/// seated or barefoot.
	/// </summary>
	public float shoes_offset = 0; //Positive = value is floating, negative = value is clipping to the floor
	public float scale_offset = 0;

	//REFERENCES
	public GameObject bench_spot;
	public AudioSource audio_fsteps;
	public AudioSource audio_src;
	private NavMeshAgent navmesh_comp;
	private Rigidbody rb_comp;
	private Animator animator_comp;
	/// <summary>
	/// Copied from cs_customize.bscale during f_initialize. Seat heights and turning torque are
	/// scaled by it.
	/// </summary>
	private float bscale;
	/// <summary>
	/// When true, LateUpdate keeps the head pitched down 15 degrees and the chest straight.
	/// </summary>
	private bool has_hold = false;
	private GameObject obj_player;
	private GameObject obj_player_dummy;

	//EYES AND HEAD
	private Vector3 head_rot_current = new Vector3(0, 0, 0);
	private Vector3 head_rot_target = new Vector3(0, 0, 0);
	private Vector3 chest_rot_current = new Vector3(0, 0, 0);
	private Vector3 chest_rot_target = new Vector3(0, 0, 0);
	private Transform head_bone;
	private Transform chest_bone;
	private GameObject mesh_body;
	public GameObject obj_h_dummy;
	public GameObject obj_look_target;
	/// <summary>
	/// Set to 1 once the head has locked onto obj_look_target. It keeps the lock between 50 and 60
	/// degrees of yaw, so the head does not flicker at the edge. f_check_chase also requires it to
	/// be 1.
	/// </summary>
	private int look_target_lock = 0;
	private GameObject obj_obstacle;
	/// <summary>
	/// 0 means no idle pose. 1 is a random idle pose from f_idle_begin. 2 is an eating or ordering
	/// pose, which LateUpdate leaves untouched.
	/// </summary>
	private int idle_state = 0;
	/// <summary>
	/// Counted down by FixedUpdate. When it reaches 0, eating and idle-pose changes run, and then
	/// set a new count.
	/// </summary>
	private int idle_counter = 90;
	private Vector2 eye_current = new Vector2(0, 0);
	private float eye_x_target;
	private float look_yaw;
	private Material[] body_materials;
	private Vector2 eye_target = new Vector2(0, 0);
	private Vector2 eye_saccade_target = new Vector2(0, 0);
	private Vector2 eye_saccade_current = new Vector2(0, 0);
	private Vector3 navmesh_dest;
	private Transform serve_bench;
	private string serve_food = "0";
	public string request_food = "0";
	/// <summary>
	/// When false, f_initialize neither enables nor warps the NavMeshAgent.
	/// </summary>
	public bool navmesh_activate = true;

	//PREFABS
	public GameObject pf_ico_alert;

	//===================================================================

	public void f_enable_kinematic()
	{
		// Used while the NPC stands still or sits: the body is moved by script, and obj_obstacle
		// blocks other agents instead.
		if (rb_comp == null) return;
		rb_comp.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
		rb_comp.isKinematic = true;
		rb_comp.interpolation = RigidbodyInterpolation.None;
	}

	/// <summary>
	/// Hands the body back to physics with interpolation, for walking under the NavMeshAgent.
	/// </summary>
	private void f_disable_kinematic()
	{
		if (rb_comp == null) return;
		rb_comp.isKinematic = false;
		rb_comp.collisionDetectionMode = CollisionDetectionMode.Discrete;
		rb_comp.interpolation = RigidbodyInterpolation.Interpolate;
	}

	private int ico_spawn_counter;
	/// <summary>
	/// The counter cycles from 0 to 25, so it equals 5 once every 26 calls, and each of those calls
	/// then has a 50% chance to spawn. FixedUpdate calls this with "zzz" at the physics rate. The
	/// icon appears 0.2 above obj_h_dummy, with up to 0.1 of random horizontal offset.
	/// </summary>
	private void f_ico_spawn(string kind)
	{
		if (pf_ico_alert == null) return;

		if (ico_spawn_counter < 25) ico_spawn_counter += 1;
		else ico_spawn_counter = 0;

		if (kind == "heart" || kind == "bubble" || kind == "zzz")
		{
			if (ico_spawn_counter == 5)
			{
				if (UnityEngine.Random.Range(0, 2) == 1)
				{
					GameObject tmp_ico = Instantiate(pf_ico_alert, new Vector3(obj_h_dummy.transform.position.x + UnityEngine.Random.Range(-0.1f, 0.1f), obj_h_dummy.transform.position.y + 0.2f, obj_h_dummy.transform.position.z + UnityEngine.Random.Range(-0.1f, 0.1f)), transform.rotation);
					tmp_ico.GetComponent<cs_ico_alert>().kind = kind;
				}
			}
		}
	}

	/// <summary>
	/// Freezes the NPC for a conversation. The agent is turned off, and the obstacles of both the
	/// NPC and the player carve the navmesh, so other agents path around them. A seated NPC stays
	/// kinematic.
	/// </summary>
	public void f_npc_disable()
	{
		sub_behavior_rem = sub_behavior;
		sub_behavior = "npctalk";
		if (navmesh_comp != null) navmesh_comp.enabled = false;
		if (sit_state == 0) f_disable_kinematic();
		if (obj_obstacle != null)
		{
			obj_obstacle.SetActive(true);
			obj_obstacle.GetComponent<NavMeshObstacle>().carving = true;
		}
		if (obj_player != null)
		{
			obj_player.GetComponent<NavMeshObstacle>().carving = true;
		}
	}

	public IEnumerator f_npc_restore()
	{
		if (obj_obstacle != null)
		{
			obj_obstacle.SetActive(false);
			obj_obstacle.GetComponent<NavMeshObstacle>().carving = false;
		}
		if (obj_player != null)
		{
			obj_player.GetComponent<NavMeshObstacle>().carving = false;
		}
		// The 0.1 s wait comes after carving is turned off and before the walk resumes below.
		yield return new WaitForSeconds(0.1f);

		sub_behavior = sub_behavior_rem;
		// Only these behaviors resume moving. "teacher1" and "teacher2" return to standing with
		// crossed arms, and any other behavior only gets its sub_behavior back.
		if (behavior == "school" || behavior == "visitor" || behavior == "route")
		{
			f_visitor_nextwp(false);
		}
		else if (behavior == "patrol")
		{
			f_patrol_nextwp();
		}
		else if (behavior == "teacher1" || behavior == "teacher2")
		{
			if (navmesh_comp != null) navmesh_comp.enabled = false;
			if (obj_obstacle != null) obj_obstacle.SetActive(true);
			GetComponent<cs_customize>().f_emotion("crossarms");
			GetComponent<cs_customize>().emotion_default = "crossarms";
			f_enable_kinematic();
		}
	}

	public void f_npc_chara()
	{
		int tmp_ref = 0;
		if (GetComponent<cs_ref>()) tmp_ref = GetComponent<cs_ref>().ref_id;
		else return;
		// The handover runs only for the NPC whose cs_ref id equals cs_main.player.gfref. Every
		// other NPC returns here unchanged.
		if (cs_main.player.gfref != tmp_ref) return;

		if (obj_player != null)
		{
			obj_player.GetComponent<NavMeshObstacle>().carving = false;
		}
		gameObject.SetActive(false);

		GameObject obj_chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;
		// The character is placed away from the seat pose: 0.5 forward from a bench (1), 2 forward
		// from a deck (53), or 1 back from a desk (6). In every other state it takes this NPC's
		// exact position.
		if (sit_state == 1) obj_chara.transform.position = transform.position + transform.forward * 0.5f;
		else if (sit_state == 53) obj_chara.transform.position = transform.position + transform.forward * 2f;
		else if (sit_state == 6) obj_chara.transform.position = transform.position + transform.forward * -1f;
		else obj_chara.transform.position = transform.position;
		cs_main.girls[cs_main.player.gfref].equip[8] = "0";
		obj_chara.transform.rotation = transform.rotation;
		// The agent stays off while the character is moved and initialised. f_navmesh_enable_delay
		// below re-enables it.
		obj_chara.GetComponent<NavMeshAgent>().enabled = false;

		obj_chara.SetActive(true);
		obj_chara.GetComponent<cs_ref>().ref_id = tmp_ref;
		obj_chara.GetComponent<cs_chara>().shoes_offset = shoes_offset;
		obj_chara.GetComponent<cs_chara>().scale_offset = scale_offset;
		obj_chara.GetComponent<cs_chara>().f_initialize_reset();

		// Hunger and thirst restart at random values, 30–49 and 40–54, because integer
		// Random.Range excludes its upper bound.
		cs_main.girls[cs_main.player.gfref].food = UnityEngine.Random.Range(30, 50);
		cs_main.girls[cs_main.player.gfref].drink = UnityEngine.Random.Range(40, 55);

		obj_chara.GetComponent<cs_behavior>().f_navmesh_enable_delay();
	}

	/// <summary>
	/// Loops once per second for the NPC's lifetime. f_initialize starts it only for "patrol" and
	/// "school".
	/// </summary>
	private IEnumerator f_open_door()
	{
		while (true)
		{
			if (sub_behavior == "chase" || sub_behavior == "walk")
			{
				// The sphere has a radius of 0.95 and is centred 0.5 above the feet, so it finds
				// doors within reach at body height.
				Collider[] col_close_door = Physics.OverlapSphere(new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z), 0.95f);
				foreach (Collider colls in col_close_door)
				{
					if (colls.GetComponent<cs_door>())
					{
						cs_door door = colls.GetComponent<cs_door>();
						// A door opens only when door_state is 0 or 3, move_target is nonzero and
						// door_lock is "0".
						if (door.door_state == 0 || door.door_state == 3)
						{
							if (door.move_target != 0 && door.door_lock == "0")
							{
								AudioClip sfx_door = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_door;
								audio_src.PlayOneShot(sfx_door, 1f);
								door.f_door();
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	public void f_navmesh_enable()
	{
		// Does nothing when the agent is already enabled and on the mesh, so callers can call it
		// before every path change.
		if (!navmesh_comp.enabled || !navmesh_comp.isOnNavMesh)
		{
			if (obj_obstacle != null)
			{
				obj_obstacle.GetComponent<NavMeshObstacle>().carving = false;
				obj_obstacle.SetActive(false);
			}
			float tmp_y = transform.position.y;

			NavMeshHit hit;
			// The search widens in steps: within 1.5 of the NPC, then within 3, then within 2 of
			// the player. A failed sample leaves hit.position at infinity, which the checks below
			// test for.
			NavMesh.SamplePosition(transform.position, out hit, 1.5f, NavMesh.AllAreas);
			if (hit.position.x == Mathf.Infinity) NavMesh.SamplePosition(transform.position, out hit, 3f, NavMesh.AllAreas);
			if (hit.position.x == Mathf.Infinity) NavMesh.SamplePosition(obj_player.transform.position, out hit, 2f, NavMesh.AllAreas);
			// If every sample fails, the agent is warped straight to the player's position.
			if (hit.position.x != Mathf.Infinity) navmesh_comp.Warp(hit.position);
			else navmesh_comp.Warp(obj_player.transform.position);

			// The height from before the warp is written back, and only after that is the agent
			// enabled.
			transform.position = new Vector3(transform.position.x, tmp_y, transform.position.z);
			navmesh_comp.enabled = true;
		}
	}

	//===================================================================

	/**************************
	 * VISITOR
	 *************************/

	private List<Transform> f_array_shuffle(List<Transform> waypoints)
	{
		// Starts at Count - 2 and stops before index 0, so the first and last waypoints keep their
		// places and only the middle ones are shuffled. Random.Range(1, i) excludes i, so an
		// element above index 1 never stays in place on its own swap step. With fewer than three
		// waypoints the loop does not run.
		for (int i = waypoints.Count - 2; i > 0; i--)
		{
			// With 5 waypoints, i runs 3 then 2. At i = 3, index 3 swaps with index 1 or 2. At i =
			// 2, Range(1, 2) can only return 1, so indices 1 and 2 always trade places.
			int rnd = UnityEngine.Random.Range(1, i);

			var swap = waypoints[i];
			waypoints[i] = waypoints[rnd];
			waypoints[rnd] = swap;
		}

		return waypoints;
	}

	/// <summary>
	/// Plays only when standing and empty-handed. It uses animator layer 3 with a 0.3 s crossfade.
	/// </summary>
	public void f_hand()
	{
		if (sit_state == 0 && GetComponent<cs_clothes>().obj_hold == null) animator_comp.CrossFade("metarig|Hand", 0.3f, 3); //Idle > Hand
	}

	/// <summary>
	/// idle_state 2 makes LateUpdate and FixedUpdate's idle logic keep the 10-degree downward head
	/// tilt while eating.
	/// </summary>
	public void f_hand_eat()
	{
		animator_comp.CrossFade("metarig|HandEat", 0.3f, 3); //Idle > Hand
		idle_state = 2;
		head_rot_target = new Vector3(10f, 0f, 0f);
	}

	/// <summary>
	/// The delay lines the sound up with the bite animation. Category "300" plays a sip, "310" and
	/// "330" play a bite, and any other category plays nothing.
	/// </summary>
	private IEnumerator f_food_sfx(string tmp_food_category)
	{
		if (tmp_food_category == "330") yield return new WaitForSeconds(0.7f);
		else yield return new WaitForSeconds(1f);

		AudioClip sfx_sip = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_sip;
		AudioClip sfx_bite = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_bite;

		if (tmp_food_category == "300") audio_src.PlayOneShot(sfx_sip, 1f);
		else if (tmp_food_category == "310" || tmp_food_category == "330") audio_src.PlayOneShot(sfx_bite, 1f);
	}

	/// <summary>
	/// Runs only when standing with empty hands. Item "90002" is held for about 2 s: the flash
	/// child "ps_light" fires and the camera sound plays after the first second, and the hand is
	/// emptied after the second.
	/// </summary>
	private IEnumerator f_take_photo()
	{
		if (sit_state == 0 && GetComponent<cs_clothes>().obj_hold == null)
		{
			GetComponent<cs_clothes>().f_change_hold("90002");
			yield return new WaitForSeconds(1f);

			Transform obj_flash = GetComponent<cs_clothes>().obj_hold.transform.Find("ps_light");
			if (obj_flash != null) obj_flash.GetComponent<ParticleSystem>().Play();

			AudioClip sfx_camera = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_camera;
			audio_src.PlayOneShot(sfx_camera, 1f);
			yield return new WaitForSeconds(1f);

			GetComponent<cs_clothes>().f_change_hold("0");
		}
	}

	/// <summary>
	/// The purchase lands in clothes_array[8]. FixedUpdate takes the first three characters as the
	/// category, so "30001" gives "300", eaten as a drink, and "31002" gives "310", eaten as food.
	/// </summary>
	private IEnumerator f_npc_shop(string wp_name)
	{
		f_hand();
		yield return new WaitForSeconds(1f);

		AudioClip sfx_cash = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_cash;
		audio_src.PlayOneShot(sfx_cash, 1f);

		if (wp_name == "wp_shop_drinks")
		{
			string[] tmp_array = { "30001", "30002", "30003", "30004", "30005", "30006", "30007", "30008", "30009", "30010" };
			clothes_array[8] = tmp_array[UnityEngine.Random.Range(0, tmp_array.Length)];
			GetComponent<cs_clothes>().f_restore_hold();
		}
		else if (wp_name == "wp_shop_taiyaki")
		{
			clothes_array[8] = "31002";
			GetComponent<cs_clothes>().f_restore_hold();
		}
	}

	private IEnumerator f_npc_clothes(string wp_name)
	{
		int npc_id_ref = 0;
		if (GetComponent<cs_ref>()) npc_id_ref = GetComponent<cs_ref>().ref_id;
		// NPCs without a cs_ref id skip clothes changes, because the edits go into the shared
		// cs_main.girls entry.
		if (npc_id_ref == 0) yield break;

		f_hand();
		yield return new WaitForSeconds(1f);

		AudioClip sfx_impact = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_impact;
		audio_src.PlayOneShot(sfx_impact, 1f);

		// The checks run in this order, so a name containing both "uwabaki" and "shoes" takes the
		// first branch.
		if (wp_name.Contains("uwabaki"))
		{
			cs_main.girls[npc_id_ref].equip[3] = "72013";
			GetComponent<cs_clothes>().f_change_shoes(cs_main.girls[npc_id_ref].equip[3]);
		}
		else if (wp_name.Contains("shoes"))
		{
			cs_main.girls[npc_id_ref].equip[3] = cs_main.girls[npc_id_ref].bequip[3];
			GetComponent<cs_clothes>().f_change_shoes(cs_main.girls[npc_id_ref].equip[3]);
		}
		else if (wp_name.Contains("sports"))
		{
			//Backup
			for (int i = 0; i < cs_main.girls[npc_id_ref].equip.Length; i++)
			{
				// The current shared equip is copied into clothes_array before four slots are
				// overwritten with sports items.
				clothes_array[i] = cs_main.girls[npc_id_ref].equip[i];
			}

			cs_main.girls[npc_id_ref].equip[2] = "71011"; //Tanktop
			cs_main.girls[npc_id_ref].equip[3] = "72001"; //Sneakers
			cs_main.girls[npc_id_ref].equip[4] = "80004"; //Socks
			cs_main.girls[npc_id_ref].equip[5] = "60003"; //Shorts
			GetComponent<cs_clothes>().f_clothes_update();
		}
	}

	/// <summary>
	/// Sits when f_check_bench finds a free desk. Otherwise the NPC moves on to the next waypoint,
	/// but only if it is within 1.5 of the current one, and keeps walking.
	/// </summary>
	private void f_npc_study(string wp_name)
	{
		if (f_check_bench())
		{
			sub_behavior = "disable";
			StartCoroutine(f_bench_down());
		}
		else
		{
			if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp++;
			f_visitor_nextwp(false);
		}
	}

	private IEnumerator f_cafe_order()
	{
		//Delay
		idle_state = 2;
		head_rot_target = new Vector3(20f, 0f, 0f);
		GetComponent<cs_clothes>().f_change_hold("90007");
		// The integer range gives a wait of 5 to 9 seconds while the NPC holds item "90007".
		int delay = UnityEngine.Random.Range(5, 10);
		yield return new WaitForSeconds(delay);
		GetComponent<cs_clothes>().f_change_hold("0");
		idle_state = 0;
		sub_behavior = "order";

		//Random new order
		int rand_food = UnityEngine.Random.Range(0, cs_main.recipescafe.Count);
		// The order is a random entry from cs_main.recipescafe. It only takes effect when the
		// desk's parent has an "obj_screen" child.
		string new_order = cs_main.recipescafe[rand_food].ToString();

		//Set order to screen
		if (bench_spot.transform.parent.Find("obj_screen") != null)
		{
			AudioClip sfx_cash = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_cash;
			audio_src.PlayOneShot(sfx_cash, 1f);

			GameObject tmp_screen = bench_spot.transform.parent.Find("obj_screen").gameObject;
			tmp_screen.GetComponent<cs_screen>().f_order_pre(new_order);
			tmp_screen.GetComponent<cs_screen>().customer_ref = gameObject;
			// request_food is set only when a screen received the order. FixedUpdate compares
			// served dishes against it.
			request_food = new_order;
		}
	}

	public IEnumerator f_bench_up()
	{
		// A call made during a conversation ends here. In that case bench_spot, the seat and the
		// pose all stay as they are.
		if(sub_behavior == "npctalk") yield break;

		//Object close bag (studying)
		if(bench_spot.name == "trigger_sdesk" || bench_spot.name == "trigger_sdeskr") if (bench_spot.transform.parent.Find("obj_book_open")) bench_spot.transform.parent.Find("obj_book_open").gameObject.SetActive(false);

		GetComponent<cs_clothes>().f_change_hold("0");
		animator_comp.Play("metarig|SitCafeUp", 0);
		// The stand-up point is at the current height, 0.9 to the seat's left for "trigger_2desk"
		// and "trigger_sdesk", and 0.9 to its right for "trigger_sdeskr".
		Vector3 base_pos = new Vector3(bench_spot.transform.position.x, transform.position.y, bench_spot.transform.position.z);

		if (bench_spot.name == "trigger_2desk") target_pos = base_pos + bench_spot.transform.right * -0.9f;
		else if (bench_spot.name == "trigger_sdesk") target_pos = base_pos + bench_spot.transform.right * -0.9f;
		else if (bench_spot.name == "trigger_sdeskr") target_pos = base_pos + bench_spot.transform.right * 0.9f;

		target_rot = bench_spot.transform.rotation;
		// sit_state 7 marks the stand-up movement. Update's "move" branch lerps toward target_pos
		// during the 2.5 s below.
		sit_state = 7;
		lerp_time = 0f;
		sub_behavior = "move";
		has_hold = false;

		// After the wait, the pose snaps to target_pos and target_rot, so the end position is
		// exact however far the lerp got.
		yield return new WaitForSeconds(2.5f);

		GetComponent<cs_clothes>().f_restore_tail();
		GetComponent<cs_clothes>().f_restore_hold();
		sub_behavior = "walk";
		sit_state = 0;
		transform.position = target_pos;
		transform.rotation = target_rot;
		target_pos = Vector3.zero;

		// In cafe mode (cs_main.vr == 5), each customer who stands up counts as one finished
		// order. The fifth one, when cafe_orders first exceeds 4, ends the event.
		if (behavior == "customer" && cs_main.vr == 5)
		{
			cs_cafe.cafe_orders++;
			cs_cafe.npc_active--;
			if (cs_cafe.cafe_orders > 4)
			{
				GameObject.Find("trigger_arubaito").GetComponentInParent<cs_cafe>().f_event_end();
			}
		}

		bench_spot = null;
		// f_returnwp runs with sit_state already 0, so it walks away instead of standing up again.
		StartCoroutine(f_returnwp(0));
	}

	/// <summary>
	/// Replaces the waypoint list with the children of new_wp's "all_wp" child and restarts at
	/// index 0.
	/// </summary>
	private void f_assignwp(GameObject new_wp)
	{
		obj_wp = new_wp;
		wp_array.Clear();
		Transform all_wps = obj_wp.transform.Find("all_wp");
		foreach (Transform child in all_wps.transform)
		{
			wp_array.Add(child);
		}
		next_wp = 0;
	}

	private IEnumerator f_returnwp(int delay)
	{
		if (delay > 0) yield return new WaitForSeconds(delay);
		// Example with 6 waypoints: a customer heads to index 5 and a school pupil or visitor to
		// index 4. Other behaviors keep their current index.
		if(behavior == "customer") next_wp = wp_array.Count - 1;
		else if(behavior == "school" || behavior == "visitor") next_wp = wp_array.Count - 2;

		// A seated NPC stands up first. f_bench_up ends by calling this coroutine again, and the
		// walk starts on that second pass.
		if (sit_state != 0) StartCoroutine(f_bench_up());
		else
		{
			sub_behavior = "walk";
			f_navmesh_enable();
			f_disable_kinematic();
			f_visitor_nextwp(false);
		}
	}

	/// <summary>
	/// Changes the lerp target after a delay. f_bench_down uses it to bend the sit-down path into
	/// two legs.
	/// </summary>
	private IEnumerator f_target_pos(Vector3 new_pos, float delay, int new_sit_state)
	{
		yield return new WaitForSeconds(delay);
		lerp_time = 0f;
		sit_state = new_sit_state;
		target_pos = new_pos;
	}

	/// <summary>
	/// Places the NPC instantly in a sleeping deck pose, raised by bscale/3, with no movement, for
	/// NPCs that start seated.
	/// </summary>
	private void f_deck_simple()
	{
		f_enable_kinematic();
		transform.position = new Vector3(transform.position.x, transform.position.y + bscale / 3f, transform.position.z);
		sit_state = 53;
		GetComponent<cs_clothes>().f_hide_tail();
		animator_comp.Play("metarig|SitDeckIdle", 0);
		GetComponent<cs_customize>().f_emotion("sleep");
	}

	/// <summary>
	/// Instant bench pose raised by bscale/2. For example, bscale 0.9 lifts the body by 0.45.
	/// </summary>
	private void f_bench_simple()
	{
		f_enable_kinematic();
		transform.position = new Vector3(transform.position.x, transform.position.y + bscale / 2f, transform.position.z);
		sit_state = 1;
		GetComponent<cs_clothes>().f_hide_tail();
		animator_comp.Play("metarig|SitBenchIdle", 0);
	}

	/// <summary>
	/// Instant desk pose. It is raised by bscale/2 and shifted forward by 0.2 - bscale/3, so bscale
	/// 0.9 gives a shift of -0.1, which is backward.
	/// </summary>
	private void f_desk_simple()
	{
		f_enable_kinematic();
		transform.position = new Vector3(transform.position.x, transform.position.y + bscale / 2f, transform.position.z) + transform.forward * 0.2f - transform.forward * bscale / 3f;
		sit_state = 6;
		GetComponent<cs_clothes>().f_hide_tail();
		animator_comp.Play("metarig|SitCafeIdle", 0);
	}

	/// <summary>
	/// Needs a parent object. The NPC copies the parent's rotation and sits bscale/2.8 along its up
	/// axis.
	/// </summary>
	private void f_swimring_simple()
	{
		GameObject tmp_ring = transform.parent.gameObject;
		f_enable_kinematic();
		animator_comp.Play("metarig|SwimringIdle", 0);
		transform.rotation = tmp_ring.transform.rotation;
		transform.position = tmp_ring.transform.position + tmp_ring.transform.up * bscale / 2.8f;
		sit_state = 55;
		GetComponent<cs_clothes>().f_hide_tail();
	}

	private IEnumerator f_bench_down()
	{
		if(sub_behavior == "npctalk") yield break;

		GameObject target_bench = f_check_bench();
		// The seat height sits 0.015 below half of bscale. For example, bscale 0.9 gives 0.435.
		float bench_height = bscale / 2f - 0.015f;
		if (target_bench != null)
		{
			GetComponent<cs_clothes>().f_change_hold("0");
			bench_spot = target_bench;

			// At a cafe desk, the NPC lerps for 3 s to a point raised by the seat height and
			// shifted forward by 0.2 - bscale/3. It then sits as state 6 and starts ordering.
			if (bench_spot.name == "trigger_2desk")
			{
				animator_comp.Play("metarig|SitCafe", 0);
				GetComponent<cs_clothes>().f_hide_tail();

				Vector3 base_pos = new Vector3(bench_spot.transform.position.x, transform.position.y + bench_height, bench_spot.transform.position.z);
				target_pos = base_pos + bench_spot.transform.forward * 0.2f - bench_spot.transform.forward * bscale / 3f;
				target_rot = bench_spot.transform.rotation;
				sit_state = 8;
				lerp_time = 0f;
				sub_behavior = "move";

				yield return new WaitForSeconds(3f);

				sub_behavior = "wait";
				sit_state = 6;
				transform.position = target_pos;
				transform.rotation = target_rot;
				target_pos = Vector3.zero;
				StartCoroutine(f_cafe_order());
			}
			else if (bench_spot.name == "trigger_sdesk" || bench_spot.name == "trigger_sdeskr")
			{
				//Object open bag (studying)
				if (bench_spot.transform.parent.Find("obj_book_open")) bench_spot.transform.parent.Find("obj_book_open").gameObject.SetActive(true);

				animator_comp.Play("metarig|SitCafe", 0);
				GetComponent<cs_clothes>().f_hide_tail();

				// At a study desk, the first leg goes 0.7 to the side of the seat: left for
				// "trigger_sdesk", right for "trigger_sdeskr".
				if (bench_spot.name == "trigger_sdesk") target_pos = new Vector3(bench_spot.transform.position.x, transform.position.y, bench_spot.transform.position.z) + bench_spot.transform.right * -0.7f;
				else target_pos = new Vector3(bench_spot.transform.position.x, transform.position.y, bench_spot.transform.position.z) + bench_spot.transform.right * 0.7f;

				target_rot = bench_spot.transform.rotation;
				Vector3 next_pos = new Vector3(bench_spot.transform.position.x, transform.position.y + bench_height, bench_spot.transform.position.z) + bench_spot.transform.forward * 0.53f - bench_spot.transform.forward * bscale / 3f;
				// After 0.5 s, the second leg takes over: seat height, 0.53 - bscale/3 forward.
				// sit_state 8 applies during both legs.
				StartCoroutine(f_target_pos(next_pos, 0.5f, 8));
				sit_state = 8;
				lerp_time = 0f;
				sub_behavior = "move";

				// Once seated, the NPC holds item "90004" and has_hold becomes true, so LateUpdate
				// keeps the head bowed while studying.
				yield return new WaitForSeconds(3f);
				GetComponent<cs_clothes>().f_change_hold("90004");
				has_hold = true;
				sub_behavior = "study";
				sit_state = 6;
				transform.position = target_pos;
				transform.rotation = target_rot;
				target_pos = Vector3.zero;
			}
		}
	}

	public GameObject f_check_bench()
	{
		// The search sphere has a radius of 0.55 and is centred 0.5 above the feet. If several
		// seat triggers overlap it, the last one found is used.
		Collider[] col_benches = Physics.OverlapSphere(new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z), 0.55f);
		GameObject tmp_bench = null;
		foreach (Collider colls in col_benches)
		{
			if (colls.gameObject.name == "trigger_2desk" || colls.gameObject.name == "trigger_sdesk" || colls.gameObject.name == "trigger_sdeskr")
			{
				tmp_bench = colls.gameObject;
			}
		}
		if (tmp_bench != null)
		{
			// The mask leaves out layers 0, 1 and 9: ~(1 + 2 + 512) = ~515.
			int obj_mask = ~((1 << 0) | (1 << 1) | (1 << 9));
			// A solid collider within 0.35 of the seat, above it, counts as occupied, and then
			// null is returned. Trigger colliders are ignored.
			bool hasCollided = Physics.CheckSphere(new Vector3(tmp_bench.transform.position.x, tmp_bench.transform.position.y + 0.5f, tmp_bench.transform.position.z), 0.35f, obj_mask, QueryTriggerInteraction.Ignore);
			if (hasCollided) tmp_bench = null;
		}

		return tmp_bench;
	}

	private IEnumerator f_customer_stopwp()
	{
		navmesh_comp.enabled = false;
		if (obj_obstacle != null) obj_obstacle.SetActive(true);
		f_enable_kinematic();
		sub_behavior = "wait";
		// The name of the reached waypoint picks the outcome: "wp_return" removes the customer,
		// and any other name leads to sitting or heading back.
		string wp_name = wp_array[next_wp].gameObject.name;

		if (wp_name.Contains("wp_return")) Destroy(gameObject);
		else
		{
			yield return new WaitForSeconds(1f);

			if (f_check_bench()) StartCoroutine(f_bench_down());
			else StartCoroutine(f_returnwp(0));
		}
	}

	public void f_visitor_nextwp(bool run)
	{
		// Does nothing during a conversation or while seated. Seated NPCs move again only through
		// f_bench_up.
		if (gameObject == null || sub_behavior == "npctalk" || sit_state != 0) return;

		// An index past the end wraps to 0 for "route". Every other behavior stays on the last
		// waypoint.
		if (next_wp > wp_array.Count - 1)
		{
			if (behavior == "route") next_wp = 0;
			else next_wp = wp_array.Count - 1;
		}

		// Farther than 0.3 from the waypoint means walking. Otherwise the NPC has arrived, and the
		// stop handler runs directly.
		if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) > 0.3f)
		{
			sub_behavior = "walk";
			f_navmesh_enable();
			navmesh_dest = wp_array[next_wp].transform.position;
			NavMeshHit hit;
			// Area mask 1 limits the search to the first navmesh area, within 5 of the waypoint.
			// Update checks arrival against this sampled point, not the raw waypoint.
			NavMesh.SamplePosition(navmesh_dest, out hit, 5f, 1);
			navmesh_dest = hit.position;
			navmesh_comp.destination = navmesh_dest;
			navmesh_comp.stoppingDistance = 0.3f;
			if (run) navmesh_comp.speed = 5f;
			else navmesh_comp.speed = 1.5f;
			f_disable_kinematic();
		}
		else
		{
			// Customers have their own stop handler. All other walkers use the name-based one.
			if (behavior == "customer") StartCoroutine(f_customer_stopwp());
			else StartCoroutine(f_visitor_stopwp());
		}
	}

	public IEnumerator f_visitor_stopwp()
	{
		navmesh_comp.enabled = false;
		if (obj_obstacle != null) obj_obstacle.SetActive(true);
		f_enable_kinematic();
		sub_behavior = "wait";
		yield return new WaitForSeconds(1f);

		// The name is read after the 1 s wait. The branches test with Contains, except
		// "wp_temizuya" and "wp_pray", which must match exactly. The order matters: the final
		// branch catches any remaining name containing "wp", and a name matching none of them
		// leaves the NPC in "wait".
		string wp_name = wp_array[next_wp].gameObject.name;

		if (wp_name.Contains("wp_photo"))
		{
			StartCoroutine(f_take_photo());
			yield return new WaitForSeconds(5f);
			// The index moves forward only if the NPC is still within 1.5 of the waypoint. An NPC
			// that was pushed away retries the same waypoint.
			if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp += 1;
			f_visitor_nextwp(false);
		}
		else if (wp_name == "wp_temizuya")
		{
			f_hand();
			AudioClip sfx_swim1 = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_swim1;
			audio_src.PlayOneShot(sfx_swim1, 1f);
			yield return new WaitForSeconds(5f);
			if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp += 1;
			f_visitor_nextwp(false);
		}
		else if (wp_name == "wp_pray")
		{
			GameObject obj_suzu = GameObject.Find("obj_suzu");
			if (obj_suzu != null) {
				f_hand();
				obj_suzu.GetComponent<cs_rope>().f_rope_start();

				yield return new WaitForSeconds(1f);

				if (sit_state == 0 && GetComponent<cs_clothes>().obj_hold == null) animator_comp.Play("metarig|Pray", 0);
			}
			yield return new WaitForSeconds(5f);
			if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp += 1;
			f_visitor_nextwp(false);
		}
		else if (wp_name.Contains("wp_shop"))
		{
			StartCoroutine(f_npc_shop(wp_name));
			yield return new WaitForSeconds(5f);
			if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp += 1;
			f_visitor_nextwp(false);
		}
		else if (wp_name.Contains("wp_clothes"))
		{
			StartCoroutine(f_npc_clothes(wp_name));
			yield return new WaitForSeconds(5f);
			// A school pupil at its first clothes waypoint jumps to npc_wp_id, if that is set,
			// instead of the next index.
			if (next_wp == 0 && behavior == "school" && npc_wp_id != 0) next_wp = npc_wp_id;
			else if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp += 1;
			f_visitor_nextwp(false);
		}
		else if (wp_name.Contains("wp_roam"))
		{
			if (UnityEngine.Random.Range(0, 2) == 0) yield return new WaitForSeconds(UnityEngine.Random.Range(1, 5));
			// Picks a random index from 1 to Count-1, so index 0 is never chosen, sometimes after
			// a pause of 1–4 s.
			next_wp = UnityEngine.Random.Range(1, wp_array.Count);
			f_visitor_nextwp(false);
		}
		else if (wp_name.Contains("wp_start"))
		{
			yield return new WaitForSeconds(5f);
			if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp += 1;
			// Leaving a start waypoint uses run speed (5) instead of walking speed (1.5).
			f_visitor_nextwp(true);
		}
		else if (wp_name.Contains("wp_study"))
		{
			f_npc_study(wp_name);
		}
		else if (wp_name.Contains("wp_rewind"))
		{
			// The route restarts at index 1, which skips entry 0.
			next_wp = 1;
			f_visitor_nextwp(false);
		}
		else if (wp_name.Contains("wp_return"))
		{
			Destroy(gameObject);
		}
		else if (wp_name.Contains("wp"))
		{
			yield return new WaitForSeconds(5f);
			if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) < 1.5f) next_wp += 1;
			f_visitor_nextwp(false);
		}
	}

	/**************************
	 * PATROL
	 *************************/

	private void f_chase_cancel()
	{
		// Only acts during a chase. It clears the global chase agent, closes the GUI, ends the
		// chase music and sends the patrol back toward waypoint 0 in "cooldown".
		if (sub_behavior == "chase")
		{
			next_wp = 0;
			sub_behavior = "cooldown";
			cs_main.chase_agent = null;
			cs_main.gui_state = "none";
			cs_main.gui_ref.GetComponent<cs_main>().f_close_all();
			cs_sfx.f_bgm_stop();
			cs_sfx.f_gui_sfx("sfx_bgmend");
		}
	}

	/// <summary>
	/// Patrolling resumes only if the NPC is still in "wait" after the delay. This way a chase or
	/// arrest that started meanwhile is not overridden.
	/// </summary>
	private IEnumerator f_patrol_start(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (sub_behavior == "wait")
		{
			if (obj_obstacle != null) obj_obstacle.SetActive(false);
			sub_behavior = "patrol";
		}
	}

	/// <summary>
	/// Acts only from "patrol": the NPC stands with crossed arms for 15–59 s, then f_patrol_start
	/// resumes.
	/// </summary>
	private void f_patrol_stopwp()
	{
		if (sub_behavior == "patrol")
		{
			navmesh_comp.enabled = false;
			if (obj_obstacle != null) obj_obstacle.SetActive(true);
			GetComponent<cs_customize>().emotion_default = "crossarms";
			GetComponent<cs_customize>().f_emotion("crossarms");
			f_enable_kinematic();
			sub_behavior = "wait";
			StartCoroutine(f_patrol_start(UnityEngine.Random.Range(15, 60)));
		}
	}

	private void f_patrol_nextwp()
	{
		// Called every frame from Update. While the NPC is farther than 1 m from the waypoint, it
		// resets the destination, speed 1.5 and a neutral expression.
		if (Vector3.Distance(transform.position, wp_array[next_wp].transform.position) > 1f)
		{
			if (sub_behavior != "cooldown") sub_behavior = "patrol";
			f_navmesh_enable();
			GetComponent<cs_customize>().emotion_default = "std";
			GetComponent<cs_customize>().f_emotion("neutral");
			navmesh_comp.destination = wp_array[next_wp].transform.position;
			navmesh_comp.stoppingDistance = 0.5f;
			navmesh_comp.speed = 1.5f;
			f_disable_kinematic();
		}
		else
		{
			// "cooldown" only lasts until the first waypoint is reached. After that the NPC is an
			// ordinary patroller again, and f_patrol_stopwp can act.
			if (sub_behavior == "cooldown") sub_behavior = "patrol";

			// The NPC always pauses at waypoint 0 and pauses at other waypoints with a 50% chance.
			// f_patrol_stopwp sets "wait", which stops Update from calling this method during the
			// pause.
			if (next_wp == 0) f_patrol_stopwp();
			else if (UnityEngine.Random.Range(0, 2) == 0) f_patrol_stopwp();

			// Wraps back to 0 after the last waypoint, so patrols loop.
			if (next_wp + 1 < wp_array.Count) next_wp += 1;
			else next_wp = 0;
		}
	}

	private void f_check_chase()
	{
		// Requires the head to be turned and locked onto the player's dummy. Being within
		// sight_dist alone is not enough.
		if(obj_look_target == obj_player_dummy && look_target_lock == 1)
		{
			if (sub_behavior == "patrol" || sub_behavior == "wait")
			{
				RaycastHit hit;
				// The linecast ignores layers 8 and 11–15 and all triggers. Any other collider
				// between the two head dummies blocks the line of sight.
				int obj_mask = ~((1 << 8) | (1 << 11) | (1 << 12) | (1 << 13) | (1 << 14) | (1 << 15));
				bool hasCollided = Physics.Linecast(obj_player_dummy.transform.position, obj_h_dummy.transform.position, out hit, obj_mask, QueryTriggerInteraction.Ignore);

				// A chase starts only with a clear line and a positive cs_main.f_check_nude().
				if (cs_main.f_check_nude() > 0 && !hasCollided)
				{
					f_chase_begin();
				}
			}
		}
	}

	private void f_chase_begin()
	{
		// Within 3 m the player is arrested at once. From farther away, a chase starts with a
		// message and chase music, and Update runs the chase.
		if (Vector3.Distance(transform.position, obj_player.transform.position) < 3f)
		{
			GetComponent<cs_customize>().f_emotion("neutral");
			sub_behavior = "chase";
			cs_main.chase_agent = gameObject;
			cs_main.gui_ref.GetComponent<cs_main>().f_close_all();
			cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();
			cs_main.gui_state = "nogui";
			StartCoroutine(f_arrest());
		}
		else
		{
			if (obj_obstacle != null) obj_obstacle.SetActive(false);
			GetComponent<cs_customize>().f_emotion("neutral");
			sub_behavior = "chase";
			cs_main.chase_agent = gameObject;
			cs_main.gui_ref.GetComponent<cs_main>().f_close_all();
			cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();
			cs_main.gui_state = "nogui";
			// npc_spot is set only for the duration of the f_gui_message call and cleared right
			// after. The same pattern appears at every message call in this class.
			cs_main.npc_spot = obj_h_dummy;
			cs_message.f_gui_message("npcstop");
			cs_main.npc_spot = null;
			cs_sfx.f_gui_bgm("bgm_chase");
		}
	}

	public IEnumerator f_arrest()
	{
		if (obj_obstacle != null) obj_obstacle.SetActive(false);
		sub_behavior = "disable";
		// The agent is switched on only long enough to clear its path and warp to its current
		// spot, then switched off again, so the NPC stops where it stands.
		navmesh_comp.enabled = true;
		navmesh_comp.destination = transform.position;
		navmesh_comp.Warp(transform.position);
		navmesh_comp.enabled = false;
		f_enable_kinematic();
		f_hand();
		obj_player.GetComponent<cs_body>().target_pos = Vector3.zero;
		// Clears the player body's target and sets its counter to 180.
		obj_player.GetComponent<cs_body>().target_pos_counter = 180;
		cs_main.gui_state = "arrest";
		cs_message.f_gui_announce("arrested", 0);
		cs_sfx.f_bgm_stop();
		cs_sfx.f_gui_sfx("sfx_bgmend");

		// f_arrest sets sub_behavior to "disable", so Update's chase branch will not start it a
		// second time. The penalty runs after 3 s.
		yield return new WaitForSeconds(3f);
		StartCoroutine(f_penalty());
	}

	public IEnumerator f_penalty()
	{
		// Runs only while cs_main.chase_agent is set. Both chase start paths set it, and it is
		// cleared immediately, so a second call does nothing.
		if (cs_main.chase_agent != null)
		{
			sub_behavior = "disable";
			cs_main.chase_agent = null;
			// obj_wp must have an "arrest_spot" child. The NPC is moved to the navmesh point
			// nearest it, within 5.
			GameObject arrest_spot = obj_wp.transform.Find("arrest_spot").gameObject;
			NavMeshHit hit;
			NavMesh.SamplePosition(arrest_spot.transform.position, out hit, 5f, NavMesh.AllAreas);
			transform.position = hit.position;
			f_disable_kinematic();
			navmesh_comp.enabled = true;
			navmesh_comp.Warp(hit.position);
			transform.rotation = arrest_spot.transform.rotation;
			next_wp = 0;
			navmesh_comp.destination = transform.position;
			navmesh_comp.enabled = false;
			GetComponent<cs_customize>().f_emotion("crossarms");
			f_enable_kinematic();
			f_fix_height();

			//Repair player
			if (obj_player != null)
			{
				cs_body.sit_state = 0;
				obj_player.GetComponent<cs_body>().f_rb_reset();
				Camera.main.GetComponent<cs_camera>().f_default_height();
				obj_player.GetComponent<Rigidbody>().velocity = new Vector3(0f, obj_player.GetComponent<Rigidbody>().velocity.y, 0f);
				// The player is placed 1.5 in front of the spot, facing back toward it.
				obj_player.transform.position = arrest_spot.transform.position + arrest_spot.transform.forward * 1.5f;
				obj_player.transform.rotation = Quaternion.Euler(new Vector3(0f, arrest_spot.transform.rotation.eulerAngles.y + 180f, 0f));
				obj_player.GetComponentInChildren<Animator>().Play("metarig|AAAIdle", 0);
			}

			//Repair chara
			GameObject obj_chara = GameObject.Find("obj_chara");
			if (obj_chara != null)
			{
				cs_chara.behavior = "follow";
				cs_chara.sit_state = 0;
				obj_chara.GetComponent<cs_chara>().f_rb_reset();
				obj_chara.GetComponentInChildren<Animator>().Play("metarig|AAAIdle", 0);
				// The companion stands 1.5 forward and 0.9 to the left of the spot, turned 100
				// degrees from the spot's yaw.
				obj_chara.transform.position = arrest_spot.transform.position + arrest_spot.transform.forward * 1.5f + arrest_spot.transform.right * -0.9f;
				obj_chara.transform.rotation = Quaternion.Euler(new Vector3(0f, arrest_spot.transform.rotation.eulerAngles.y + 100f, 0f));
				obj_chara.GetComponent<NavMeshAgent>().enabled = true;
				obj_chara.GetComponent<NavMeshAgent>().destination = obj_chara.transform.position;
				obj_chara.GetComponent<NavMeshAgent>().Warp(obj_chara.transform.position);
				obj_chara.GetComponent<NavMeshAgent>().enabled = false;
			}

			// One frame passes after the repositioning, and only then are the triggers and GUI
			// reset.
			yield return new WaitForEndOfFrame();

			cs_main.gui_ref.GetComponent<cs_main>().f_triggers_reset();
			cs_main.gui_ref.GetComponent<cs_main>().f_close_all();
			cs_main.gui_ref.GetComponent<cs_main>().f_gui_simple();
			cs_main.gui_state = "arrest";
			Camera.main.GetComponent<cs_camera>().f_camera_lock(2, arrest_spot);
			cs_main.npc_spot = obj_h_dummy;
			cs_message.f_gui_message("npcarrest");
			cs_main.npc_spot = null;
			yield return new WaitForSeconds(1.5f);
			// The fine is 1000 money plus item "90101". "cooldown" then makes Update walk the
			// patroller back to waypoint 0.
			cs_main.f_money_update(-1000);
			cs_main.gui_ref.GetComponent<cs_main>().f_obtain_simple("90101");
			sub_behavior = "cooldown";
		}
	}

	/**************************
	 * PLAYER
	 *************************/

	private bool f_check_hold()
	{
		// Returns true only when the held object is the phone, the second phone, the book or the
		// pencil. f_initialize stores the result in has_hold.
		GameObject obj_hold = GetComponent<cs_clothes>().obj_hold;
		bool tmp_check = false;
		if (obj_hold != null)
		{
			if (obj_hold.name == "obj_phone" || obj_hold.name == "pf_phone2" || obj_hold.name == "obj_book_hold" || obj_hold.name == "obj_pencil") tmp_check = true;
		}
		return tmp_check;
	}

	private IEnumerator f_check_player()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);

			// Runs once per second. A player dummy within sight_dist becomes the look target. Once
			// the player leaves that range, the target is dropped and the idle pose is stopped.
			if (obj_player_dummy != null && sight_dist > 0f)
			{
				if (Vector3.Distance(transform.position, obj_player_dummy.transform.position) < sight_dist)
				{
					obj_look_target = obj_player_dummy;
				}
				else if (obj_look_target != null && obj_look_target == obj_player_dummy)
				{
					obj_look_target = null;
					look_target_lock = 0;
					f_idle_stop();
				}
			}

			// Sleeping NPCs, in states 58 and 53, never keep a look target.
			if (sit_state == 58 || sit_state == 53)
			{
				obj_look_target = null;
				look_target_lock = 0;
			}

			//Check chase
			if (behavior == "patrol")
			{
				f_check_chase();
			}

			if (sub_behavior == "npctalk") { }
			else if (behavior == "teacher1" || behavior == "teacher2")
			{
				// The teacher's message changes only for timecount strictly between 9 and 11. From
				// 11 on, the teacher becomes a patroller, starting with a pause.
				if (cs_main.player.timecount > 9f && cs_main.player.timecount < 11f)
				{
					obj_h_dummy.GetComponent<cs_action>().message = "npcteacher1";
					if (behavior == "teacher2") obj_h_dummy.GetComponent<cs_action>().message = "npcteacher2";
				}
				else if (cs_main.player.timecount >= 11f)
				{
					behavior = "patrol";
					sub_behavior = "patrol";
					f_patrol_stopwp();
					obj_h_dummy.GetComponent<cs_action>().message = "npcpatrol";
				}
			}
			else if (behavior == "school" && cs_main.player.timecount >= 11f && transform.parent != null)
			{
				// From timecount 11, a school pupil with a parent object turns into a visitor. The
				// school_class of the grandparent's cs_npc_create picks the exit.
				behavior = "visitor";
				sub_behavior = "wait";
				int school_class = transform.parent.parent.GetComponent<cs_npc_create>().school_class;

				// Class 3 walks the route of the "wp_sports_exit" object. Every other class walks
				// back to the second-to-last waypoint after 0–4 s.
				if (school_class == 3) //schoolOUT
				{
					GameObject new_wp = GameObject.Find("wp_sports_exit");
					f_assignwp(new_wp);
					f_visitor_nextwp(false);
				}
				else
				{
					int delay = UnityEngine.Random.Range(0, 5);
					StartCoroutine(f_returnwp(delay));
				}
			}
		}
	}

	private IEnumerator f_saccade()
	{
		while (true)
		{
			// The integer range gives a new random eye offset, up to ±0.025 on each axis, every 2
			// or 3 seconds.
			int delay = UnityEngine.Random.Range(2, 4);
			yield return new WaitForSeconds(delay);
			float eye_h = UnityEngine.Random.Range(-0.025f, 0.025f);
			float eye_v = UnityEngine.Random.Range(-0.025f, 0.025f);
			eye_saccade_target = new Vector2(eye_h, eye_v);
		}
	}

	/// <summary>
	/// Sets the targets only. LateUpdate and its lerps produce the motion.
	/// </summary>
	public void f_idle_begin(string kind)
	{
		idle_state = 1;
		if (kind == "sleep")
		{
			head_rot_target = new Vector3(0f, UnityEngine.Random.Range(-2, 2), 0f);
		}
		else
		{
			// The integer ranges give a pitch of -12..11 and a yaw of -15..14. The chest follows
			// yaw/1.5 and the eyes yaw/200, so a yaw of 12 gives a chest yaw of 8 and an eye
			// offset of 0.06.
			head_rot_target = new Vector3(UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-15, 15), 0f);
			chest_rot_target = new Vector3(0, head_rot_target.y/1.5f, 0f);
			eye_target = new Vector2(head_rot_target.y/200f, head_rot_target.x/200f);
		}
	}

	private void f_idle_stop()
	{
		idle_state = 0;
		head_rot_target = Vector3.zero;
		chest_rot_target = new Vector3(0f, 0f, 0f);
		eye_target = new Vector2(0, 0);
	}

	/// <summary>
	/// f_idle_stop runs after the delay. The eating code uses it to lift the head 2 s after a bite.
	/// </summary>
	private IEnumerator f_idle_stop_delay(float delay)
	{
		yield return new WaitForSeconds(delay);
		f_idle_stop();
	}

	public void f_fix_height() //Positive offset = Float, Negative offset = Sink
	{
		// sit_state values 1, 5, 6 and 8 get a body offset of half of bscale. Values 0 and 3 clamp
		// a positive offset to 0. Any other value leaves scale_offset unchanged.
		if(sit_state == 1 || sit_state == 5 || sit_state == 6 || sit_state == 8)
		{
			if (scale_offset != bscale/2.0f) scale_offset = bscale/2.0f;
		}
		else if(sit_state == 0 || sit_state == 3)
		{
			if (scale_offset > 0f) scale_offset = 0f;
		}

		string tmp_shoes_str = clothes_array[3].ToString(); ;
		// Example: standing in shoes gives shoes_offset 0.015. In states 1, 5, 6, 8, 11 or 15, or
		// barefoot ("0"), a positive offset drops to 0.
		if (sit_state == 1 || sit_state == 5 || sit_state == 6 || sit_state == 8 || sit_state == 11 || sit_state == 15 || tmp_shoes_str == "0") { if (shoes_offset > 0) shoes_offset = 0f; }
		else if (tmp_shoes_str != "0") shoes_offset = 0.015f;

		// Example: seated at a desk with bscale 0.9 gives baseOffset 0.45 and a collider centre of
		// 0.8 - 0 - 0.45 = 0.35.
		if(navmesh_comp != null) navmesh_comp.baseOffset = shoes_offset + scale_offset;
		GetComponent<CapsuleCollider>().center = new Vector3(0f, 0.8f - shoes_offset - scale_offset, 0f);
	}

	//===================================================================

	public void f_serve_start(string id, Transform bench)
	{
		// The serve sequence runs in order: f_serve_start walks to the table, Update calls
		// f_serve_food within 0.1 of it, f_serve_return heads back to waypoint 0, and f_serve_stop
		// ends standing there.
		serve_food = id;
		serve_bench = bench;
		f_navmesh_enable();
		sub_behavior = "serve";
		GetComponent<cs_customize>().f_emotion("std");
		GetComponent<cs_clothes>().f_change_hold(serve_food);
		// The serving point is 0.5 in front of the bench and 1 to its left, snapped to the navmesh
		// within 1.
		navmesh_dest = serve_bench.position + serve_bench.forward * 0.5f + serve_bench.right * -1f;
		NavMeshHit hit;
		NavMesh.SamplePosition(navmesh_dest, out hit, 1f, NavMesh.AllAreas);
		navmesh_dest = hit.position;
		navmesh_comp.destination = navmesh_dest;
		navmesh_comp.stoppingDistance = 0.1f;
		f_disable_kinematic();
	}

	private IEnumerator f_serve_food()
	{
		navmesh_comp.enabled = false;
		sub_behavior = "disable";
		// The dish is placed only if the bench's parent has an "obj_spawn_top" child. In every
		// case the hand is emptied and the NPC walks back.
		if (serve_food != "0")
		{
			Transform spawn_top = serve_bench.parent.Find("obj_spawn_top");

			if (spawn_top != null)
			{
				//Add food
				int array_id = spawn_top.GetComponent<cs_spawn_top>().array_id;
				// The served id goes into the shared cafe_array slot of that table, where a seated
				// customer's FixedUpdate finds and eats it.
				cs_cafe.cafe_array[array_id] = serve_food;
				spawn_top.GetComponent<cs_spawn_top>().f_spawn_top();

				//sfx
				AudioClip sfx_knock = cs_sfx.gui_sfx_ref.GetComponent<cs_sfx>().sfx_knock;
				audio_src.PlayOneShot(sfx_knock, 1f);

				//Cleanout
				serve_food = "0";

				//Screen update
				Transform obj_screen = serve_bench.transform.parent.Find("obj_screen");
				// The bench's parent must also have an "obj_screen" child. Its order is marked
				// complete here.
				obj_screen.GetComponent<cs_screen>().f_order_complete();
			}
		}
		GetComponent<cs_clothes>().f_change_hold("0");

		//Return after delay
		yield return new WaitForSeconds(1f);
		f_serve_return();
	}

	/// <summary>
	/// Returns to waypoint 0. Update's "return" branch then turns the NPC to that waypoint's
	/// rotation and calls f_serve_stop.
	/// </summary>
	public void f_serve_return()
	{
		GetComponent<cs_customize>().f_emotion("std");
		sub_behavior = "return";
		f_navmesh_enable();
		navmesh_dest = wp_array[0].transform.position;
		navmesh_comp.destination = navmesh_dest;
		navmesh_comp.stoppingDistance = 0.1f;
		f_disable_kinematic();
	}

	/// <summary>
	/// The arms fold only when the hand is empty.
	/// </summary>
	private void f_serve_stop()
	{
		sub_behavior = "disable";
		if (obj_obstacle != null) obj_obstacle.SetActive(true);
		navmesh_comp.enabled = false;
		if(clothes_array[8] == "0") GetComponent<cs_customize>().f_emotion("foldarms");
		f_enable_kinematic();
		f_fix_height();
		sub_behavior = "wait";
	}

	//===================================================================

	public void f_initialize() //ON ENABLE
	{
		// A cs_ref id equal to cs_main.player.gfref deactivates this NPC and returns before any
		// caching, except when the id is 9. Because animator_comp is still null afterwards, the
		// next enable runs f_initialize again.
		if (GetComponent<cs_ref>())
		{
			int tmp_ref = GetComponent<cs_ref>().ref_id;
			if (tmp_ref != 9 && tmp_ref == cs_main.player.gfref)
			{
				gameObject.SetActive(false);
				return;
			}

			npc_name = cs_main.girls[tmp_ref].name;
			GetComponent<cs_customize>().bscale = cs_main.girls[tmp_ref].bscale;
			GetComponent<cs_customize>().hair = cs_main.girls[tmp_ref].hair;
			GetComponent<cs_customize>().hcolor = cs_main.girls[tmp_ref].hcolor;
			GetComponent<cs_customize>().eyes_default = cs_main.girls[tmp_ref].eyes;
			GetComponent<cs_customize>().mouth_default = cs_main.girls[tmp_ref].mouth;
			GetComponent<cs_customize>().emotion_default = cs_main.girls[tmp_ref].emotion;
			obj_h_dummy.GetComponent<cs_action>().message = cs_main.girls[tmp_ref].message;

			for (int i = 0; i < cs_main.girls[tmp_ref].equip.Length; i++)
			{
				clothes_array[i] = cs_main.girls[tmp_ref].equip[i];
			}
		}

		// The appearance data above must be in place before these calls build the body and
		// clothes.
		GetComponent<cs_customize>().f_initialize();
		GetComponent<cs_clothes>().f_initialize();
		GetComponent<cs_customize>().f_body_rebuild();
		GetComponent<cs_clothes>().f_clothes_update();

		// Waypoints load even when behavior will not use them. An obj_wp without an "all_wp" child
		// would break the foreach.
		wp_array.Clear();
		if (obj_wp != null)
		{
			Transform all_wps = obj_wp.transform.Find("all_wp");
			foreach (Transform child in all_wps.transform)
			{
				wp_array.Add(child);
			}
		}

		// The player and its head dummy are looked up by name. Detection, chasing and arrest all
		// go through these two references.
		obj_player = GameObject.Find("obj_player");
		if (obj_player != null) obj_player_dummy = obj_player.GetComponent<cs_body>().obj_h_dummy;

		animator_comp = GetComponentInChildren<Animator>();
		rb_comp = GetComponent<Rigidbody>();

		navmesh_comp = GetComponent<NavMeshAgent>();
		// The agent is first switched off, so f_navmesh_enable always takes its placement branch,
		// even for an agent that starts enabled.
		if (navmesh_comp != null && navmesh_activate)
		{
			navmesh_comp.enabled = false;
			f_navmesh_enable();
		}

		//Eyes&Head bone
		StartCoroutine(f_check_player());
		// Bone paths are fixed. LateUpdate rotates these two bones on every frame.
		head_bone = transform.Find("body/metarig/hips/spine/chest/neck/head");
		chest_bone = transform.Find("body/metarig/hips/spine/chest");
		mesh_body = transform.Find("body/mesh_body").gameObject;
		if (transform.Find("obj_obstacle") != null)
		{
			obj_obstacle = transform.Find("obj_obstacle").gameObject;
			obj_obstacle.SetActive(false);
		}

		//H-dummy positions
		if (obj_h_dummy.GetComponent<cs_action>() != null)
		{
			obj_h_dummy.GetComponent<cs_action>().parent_obj = gameObject;
			
		}
		// obj_h_dummy is parented to the head bone, so icons, messages and line-of-sight checks
		// follow the head.
		obj_h_dummy.transform.parent = head_bone.transform;
		obj_h_dummy.transform.localPosition = new Vector3(0f, 0.00090f, 0.00045f);
		obj_h_dummy.transform.localRotation = Quaternion.identity;

		Vector3 tmp_pos = transform.position;
		has_hold = f_check_hold();
		// bscale is read after cs_customize.f_initialize has run. Every seat offset below depends
		// on it.
		bscale = GetComponent<cs_customize>().bscale;

		if (navmesh_comp != null && navmesh_activate)
		{
			navmesh_comp.Warp(tmp_pos);
		}
		
		f_fix_height();
		// Update compares against this height to detect large vertical jumps while the agent is
		// active.
		rem_y = transform.position.y;

		if (behavior == "sit")
		{
			f_bench_simple();
		}
		else if (behavior == "deck")
		{
			f_deck_simple();
			GetComponent<cs_customize>().emotion_default = "sleep";
		}
		else if (behavior == "desk")
		{
			f_desk_simple();
		}
		else if (behavior == "swimring")
		{
			f_swimring_simple();
		}
		else if (behavior == "waitress")
		{
			GetComponent<cs_customize>().emotion_default = "foldarms";
			f_serve_stop();
		}
		else if (behavior == "patrol")
		{
			StartCoroutine(f_open_door());
			sub_behavior = "patrol";
			GetComponent<cs_customize>().emotion_default = "crossarms";
			// The patroller starts in "patrol" at index 1 and enters an immediate 15–59 s pause.
			next_wp = 1;
			f_patrol_stopwp();
		}
		else if (behavior == "visitor")
		{
			// Visitors shuffle their middle waypoints and start at index 0.
			wp_array = f_array_shuffle(wp_array);
			next_wp = 0;
			f_visitor_nextwp(false);
		}
		else if (behavior == "school")
		{
			StartCoroutine(f_open_door());
			next_wp = 0;
			if (start_wp > 0) next_wp = start_wp;
			f_visitor_nextwp(false);
		}
		else if (behavior == "customer")
		{
			// Customers start at npc_wp_id.
			next_wp = npc_wp_id;
			f_visitor_nextwp(false);
		}
		else if (behavior == "route")
		{
			next_wp = 1;
			f_visitor_nextwp(false);
		}
		else if (behavior == "teacher1" || behavior == "teacher2")
		{
			if (navmesh_comp != null) navmesh_comp.enabled = false;
			if (obj_obstacle != null) obj_obstacle.SetActive(true);
			GetComponent<cs_customize>().f_emotion("crossarms");
			GetComponent<cs_customize>().emotion_default = "crossarms";
			f_enable_kinematic();
		}
		else if (behavior == "teacher0")
		{
			// teacher0 stands where it was placed, lifted by shoes_offset. Its agent stays off.
			transform.position = tmp_pos + new Vector3(0f, shoes_offset, 0f);
			if (navmesh_comp != null) navmesh_comp.enabled = false;
			if (obj_obstacle != null) obj_obstacle.SetActive(true);
			GetComponent<cs_customize>().f_emotion("crossarms");
			GetComponent<cs_customize>().emotion_default = "crossarms";
			f_enable_kinematic();
		}

		StartCoroutine(f_saccade());
	}

	//===================================================================

	// Called before start
	private void OnEnable()
	{
		// Both OnEnable and Start call f_initialize only while animator_comp is null, so a normal
		// first enable initialises once and later re-enables skip it.
		if (animator_comp == null) f_initialize();
	}

	// Use this for initialization
	private void Start()
	{
		if (animator_comp == null) f_initialize();
	}

	/// <summary>
	/// Never read in this class.
	/// </summary>
	private bool footfall_trigger = false;
	/// <summary>
	/// Height from the previous frame, kept while the agent is enabled.
	/// </summary>
	private float rem_y;

	// Update is called once per frame
	private void Update()
	{
		//FIXING IT HERE
		if (behavior != "sit" && audio_fsteps != null)
		{
			// nav_counter only advances inside this footstep block, so the stuck check for walkers
			// needs audio_fsteps to be set.
			nav_counter += 1;
			if (nav_counter > 30) nav_counter = 0;

			string walk_state = "idle";
			if (sub_behavior != "wait") walk_state = GetComponent<cs_walk>().walk_state;
			if (walk_state != "idle")
			{
				if (!audio_fsteps.isPlaying) audio_fsteps.Play();
			}
			else
			{
				if (audio_fsteps.isPlaying) audio_fsteps.Stop();
			}

			if (walk_state == "walk") audio_fsteps.pitch = 1.5f;
			else if (walk_state == "run") audio_fsteps.pitch = 2.0f;
			else audio_fsteps.pitch = 1.5f;
		}

		//FIXING IT HERE
		if (navmesh_comp != null && navmesh_comp.enabled)
		{
			// A vertical change above 1.5 between frames with the agent on counts as a jump. The
			// height is restored and the agent is placed again.
			if (Mathf.Abs(rem_y - transform.position.y) > 1.5f)
			{
				transform.position = new Vector3(transform.position.x, rem_y, transform.position.z);
				navmesh_comp.enabled = false;
				f_navmesh_enable();
			}
			rem_y = transform.position.y;
		}

		if (behavior == "patrol")
		{
			if (sub_behavior == "patrol" || sub_behavior == "cooldown")
			{
				f_patrol_nextwp();
			}
			else if (sub_behavior == "chase")
			{
				if (obj_player == null) obj_player = GameObject.Find("obj_player");

				// During a chase, the agent closes in on the player at speed 8 until within 2 m,
				// and then the arrest starts.
				if (Vector3.Distance(transform.position, obj_player.transform.position) < 2f)
				{
					StartCoroutine(f_arrest());
				}
				else
				{
					f_navmesh_enable();
					navmesh_comp.destination = obj_player.transform.position;
					navmesh_comp.stoppingDistance = 0.5f;
					navmesh_comp.speed = 8f;
					f_disable_kinematic();
				}
			}
		}
		else if (behavior == "waitress")
		{
			if(sub_behavior == "serve")
			{
				// An empty serve id cancels the delivery and sends the waitress straight back.
				if (serve_food == "0")
				{
					GetComponent<cs_clothes>().f_change_hold("0");
					f_serve_return();
				}
				else
				{
					if (Vector3.Distance(transform.position, navmesh_dest) < 0.1f) StartCoroutine(f_serve_food());
				}
			}
			else if(sub_behavior == "return")
			{
				if (Vector3.Distance(transform.position, navmesh_dest) < 0.1f)
				{
					f_enable_kinematic();
					// At the return point, the rotation slerps 10% per frame toward waypoint 0's
					// rotation. Only the yaw is kept, and the waitress stops once within 1 degree.
					float angle = Quaternion.Angle(transform.rotation, wp_array[0].transform.rotation);
					if (angle > 1)
					{
						transform.rotation = Quaternion.Slerp(transform.rotation, wp_array[0].transform.rotation, 0.1f);
						transform.rotation = Quaternion.Euler(new Vector3(0f, transform.rotation.eulerAngles.y, 0f));
					}
					else f_serve_stop();
				}
			}
		}
		else if (behavior == "visitor" || behavior == "route" || behavior == "customer" || behavior == "school")
		{
			if (sub_behavior == "walk")
			{

				// Rounding to centimetres lets the stuck check compare distances for equality. For
				// example, 1.234 becomes 1.23.
				float temp_dist = Mathf.Round(Vector3.Distance(transform.position, navmesh_dest) * 100f)/100f;
				// Within 0.2 of the sampled destination, the walk ends and the turn toward the
				// waypoint's rotation begins.
				if (temp_dist < 0.2f)
				{
					f_enable_kinematic();
					navmesh_comp.enabled = false;
					sub_behavior = "rotate";
				}
				else if(nav_counter == 30)
				{
					// Every 31 frames: no progress and less than 1.5 left counts as arrival. No
					// progress farther away triggers a new path from f_visitor_nextwp. Otherwise
					// the new distance is stored.
					if (nav_remember == temp_dist && temp_dist < 1.5f)
					{
						navmesh_comp.enabled = false;
						sub_behavior = "rotate";
					}
					else if (nav_remember == temp_dist)
					{
						navmesh_comp.ResetPath();
						f_visitor_nextwp(false);
					}
					else
					{
						nav_remember = temp_dist;
					}
				}

			}
			else if (sub_behavior == "rotate")
			{
				// Slerps 10% per frame toward the waypoint's rotation, keeping only the yaw.
				// Within 1 degree, the stop handler for the behavior runs.
				float angle = Quaternion.Angle(transform.rotation, wp_array[next_wp].transform.rotation);
				if (angle > 1)
				{
					transform.rotation = Quaternion.Slerp(transform.rotation, wp_array[next_wp].transform.rotation, 0.1f);
					transform.rotation = Quaternion.Euler(new Vector3(0f, transform.rotation.eulerAngles.y, 0f));
				}
				else
				{
					if (behavior == "customer") StartCoroutine(f_customer_stopwp());
					else StartCoroutine(f_visitor_stopwp());
				}
			}
			else if (sub_behavior == "move" && target_pos != Vector3.zero)
			{
				// Because the lerp starts from the current position every frame and lerp_time
				// grows, the approach slows near the target. The coroutines that set target_pos
				// snap to it after their wait.
				lerp_time += Time.deltaTime / 4f;
				transform.position = Vector3.Lerp(transform.position, target_pos, lerp_time);
				transform.rotation = Quaternion.Slerp(transform.rotation, target_rot, 0.1f);
			}
		}
	}

	//===================================================================

	private void FixedUpdate()
	{
		//ICO SPAWN
		if (sit_state == 58 || sit_state == 53) { f_ico_spawn("zzz"); }

		//ANTI-IDIOT
		if (idle_counter > 0) idle_counter -= 1;
		// Everything below runs only on the tick where the countdown reaches 0. Eating sets a new
		// count, and the idle block after it handles the rest.
		if (idle_counter == 0)
		{
			GameObject obj_hold = GetComponent<cs_clothes>().obj_hold;
			string tmp_food_id = "0";
			string tmp_food_category = "0";
			int tmp_food_counter = 3;
			int tmp_food_fillage = 100;

			if (obj_hold != null)
			{
				// Parsing example: "30001/80/2" gives category "300", fillage 80 and counter 2. A
				// bare five-character id keeps the defaults of 100 and 3. The "0" prefix makes an
				// empty field parse as 0.
				tmp_food_id = clothes_array[8].ToString();
				if (tmp_food_id != "0")
				{
					tmp_food_category = tmp_food_id.Substring(0, 3);
					if (tmp_food_id.Length > 5)
					{
						string[] tmp_array = tmp_food_id.Split("/"[0]);
						if (tmp_array.Length > 1) tmp_food_fillage = int.Parse("0" + tmp_array[1]);
						if (tmp_array.Length > 2) tmp_food_counter = int.Parse("0" + tmp_array[2]);
					}
				}

				// Only categories "300" and "310" are eaten from the hand. Other held items just
				// fall through to the idle logic.
				if (tmp_food_category == "300" || tmp_food_category == "310")
				{
					// Each bite lowers the counter and writes it back into slot 8: "30001/80/2"
					// becomes "30001/80/1". At 0, the item is removed.
					if (tmp_food_counter > 0)
					{
						tmp_food_counter -= 1;
						clothes_array[8] = tmp_food_id.Substring(0, 5) + "/" + tmp_food_fillage.ToString() + "/" + tmp_food_counter.ToString();

						if (obj_hold.name == "obj_cola" || obj_hold.name == "obj_ikayaki" || obj_hold.name == "obj_pet_open" || obj_hold.name == "obj_icecream" || obj_hold.name == "obj_icecream1" || obj_hold.name == "obj_crepe" || obj_hold.name == "obj_crepe1" || obj_hold.name == "obj_kakigoori" || obj_hold.name == "obj_mikan") animator_comp.Play("metarig|DrinkCup", 1);
						else if (obj_hold.name == "obj_taiyaki" || obj_hold.name == "obj_onigiri" || obj_hold.name == "obj_pocky" || obj_hold.name == "obj_yakibox" || obj_hold.name == "obj_jar") animator_comp.Play("metarig|EatTaiyaki", 1);
						else animator_comp.Play("metarig|EatOrange", 1);

						if (obj_look_target != null) look_target_lock = 1;
						idle_state = 2;
						chest_rot_target = new Vector3(0f, 0f, 0f);
						if (obj_hold.name == "obj_pet_open" || obj_hold.name == "obj_icecream1" || obj_hold.name == "obj_banana" || obj_hold.name == "obj_ikayaki") head_rot_target = new Vector3(-10f, 0f, 0f);
						else head_rot_target = new Vector3(10f, 0f, 0f);

						// The next bite comes 200–219 physics ticks later.
						idle_counter = UnityEngine.Random.Range(200, 220);
						StartCoroutine(f_food_sfx(tmp_food_category));
						StartCoroutine(f_idle_stop_delay(2f));
					}
					else
					{
						clothes_array[8] = "0";
						GetComponent<cs_clothes>().f_change_hold("0");
					}
				}
			}
			else
			{
				// A seated customer with empty hands eats from the cafe_array slot of its table.
				if (behavior == "customer" && sit_state == 6 && bench_spot != null)
				{
					Transform screen = bench_spot.transform.parent.Find("obj_screen");
					Transform spawn_top = bench_spot.transform.parent.Find("obj_spawn_top");
					if (spawn_top != null) { 
						int array_id = spawn_top.GetComponent<cs_spawn_top>().array_id;
						tmp_food_id = cs_cafe.cafe_array[array_id].ToString();
						if (tmp_food_id != "0")
						{
							tmp_food_category = tmp_food_id.Substring(0, 3);
							if (tmp_food_id.Length > 5)
							{
								string[] tmp_array = tmp_food_id.Split("/"[0]);
								if (tmp_array.Length > 1) tmp_food_fillage = int.Parse("0" + tmp_array[1]);
								if (tmp_array.Length > 2) tmp_food_counter = int.Parse("0" + tmp_array[2]);
							}
							if (tmp_food_counter > 0)
							{
								bool tmp_food_eat = true;
								// In cafe mode, a dish whose five-character id differs from
								// request_food costs 200 points, and the customer leaves without
								// eating.
								if (request_food != "0" && cs_main.vr == 5 && request_food != tmp_food_id.Substring(0, 5))
								{
									request_food = "0";
									StartCoroutine(f_bench_up());
									cs_main.npc_spot = obj_h_dummy;
									cs_message.f_gui_message("npcorderfail");
									cs_main.npc_spot = null;
									cs_cafe.cafe_score -= 200;
									cs_main.gui_ref.GetComponent<cs_main>().f_arubaito1_update(cs_cafe.cafe_score);
									tmp_food_eat = false;
								}
								else if(request_food != "0" && cs_main.vr == 5)
								{
									// A matching dish adds 600 scaled by fillage, with integer
									// division: fillage 80 gives 480. This runs on each bite while
									// request_food stays set.
									cs_cafe.cafe_score += (600 * tmp_food_fillage) / 100;
									cs_main.gui_ref.GetComponent<cs_main>().f_arubaito1_update(cs_cafe.cafe_score);
								}

								if(tmp_food_eat)
								{
									//Desactivar item
									Transform spawned_item = spawn_top.transform.Find("obj_spawned/pf_item_obtain");
									if (spawned_item != null) spawned_item.gameObject.SetActive(false);

									tmp_food_counter -= 1;
									cs_cafe.cafe_array[array_id] = tmp_food_id.Substring(0, 5) + "/" + tmp_food_fillage.ToString() + "/" + tmp_food_counter.ToString();

									idle_counter = UnityEngine.Random.Range(200, 220);
									if (idle_state != 0) f_idle_stop();
									f_hand_eat();
									StartCoroutine(f_food_sfx(tmp_food_category));
								}
							}
							else
							{
								// An empty dish clears the slot, refreshes the table display and
								// sends the customer away.
								cs_cafe.cafe_array[array_id] = "0";
								spawn_top.GetComponent<cs_spawn_top>().f_spawn_top();
								StartCoroutine(f_bench_up());
							}
						}
						else
						{
							// With nothing served, a customer waiting on an order leaves once the
							// screen's order_id reads "0".
							if (screen.GetComponent<cs_screen>().order_id == "0" && sub_behavior == "order") StartCoroutine(f_bench_up());
						}
					}
				}
			}
		}

		//RANDOMIZE IDLE STATE
		if (idle_counter == 0)
		{
			// A free counter alternates the poses: a new idle pose for 150–249 ticks (a sleep
			// variant in states 58 and 53), then a neutral pose for 300–699 ticks.
			if (idle_state == 0)
			{
				idle_counter = UnityEngine.Random.Range(150, 250);
				if (sit_state == 58 || sit_state == 53) f_idle_begin("sleep");
				else f_idle_begin("free");
			}
			else
			{
				idle_counter = UnityEngine.Random.Range(300, 700);
				f_idle_stop();
			}
		}
	}

	//Called after Update
	private void LateUpdate()
	{
		//OBJECTIVE + AIMING
		if (idle_state == 0 && obj_look_target != null)
		{
			// The head target is the look direction from obj_h_dummy, with yaw made relative to
			// the body and wrapped to -180..180.
			Vector3 vecToTarget = (obj_look_target.transform.position - obj_h_dummy.transform.position);
			Quaternion myRot = Quaternion.LookRotation(vecToTarget, Vector3.up);

			head_rot_target.y = myRot.eulerAngles.y - transform.eulerAngles.y;
			head_rot_target.x = myRot.eulerAngles.x;

			if (head_rot_target.y > 180.0f)
			{
				head_rot_target.y = head_rot_target.y - 360.0f;
			}
			else if (head_rot_target.y < -180.0f)
			{
				head_rot_target.y = head_rot_target.y + 360.0f;
			}

			look_yaw = head_rot_target.y;

			if (head_rot_target.x > 180.0f)
			{
				head_rot_target.x = head_rot_target.x - 360.0f;
			}
			else if (head_rot_target.x < -180.0f)
			{
				head_rot_target.x = head_rot_target.x + 360.0f;
			}
			// Pitch is limited to ±20 degrees.
			head_rot_target.x = Mathf.Clamp(head_rot_target.x, -20f, 20f);

			// Yaw inside ±50 sets the lock. A locked target is kept up to ±60, both clamped to ±20
			// degrees of head turn. Beyond that, the head recentres. For example, a yaw of 55 with
			// the lock set gives 20, and without the lock it gives 0.
			if (head_rot_target.y > -50f && head_rot_target.y < 50f)
			{
				head_rot_target.y = Mathf.Clamp(head_rot_target.y, -20f, 20f);
				look_target_lock = 1;
			}
			else if ( (head_rot_target.y > -60f && head_rot_target.y < 60f) && look_target_lock == 1)
			{
				head_rot_target.y = Mathf.Clamp(head_rot_target.y, -20f, 20f);
			}
			else
			{
				head_rot_target = Vector3.zero;
				look_yaw = 0;
				look_target_lock = 0;
			}

			// Holding an item overrides a lost target with the downward gaze.
			if (look_target_lock == 0 && has_hold)
			{
				look_target_lock = 1;
				head_rot_target = new Vector3(15f, 0f, 0f);
				chest_rot_target = new Vector3(0f, 0f, 0f);
			}
		}
		else if (has_hold)
		{
			// has_hold wins over idle poses whenever there is no look target.
			look_target_lock = 1;
			head_rot_target = new Vector3(15f, 0f, 0f);
			chest_rot_target = new Vector3(0f, 0f, 0f);
		}
		else if (idle_state != 2)
		{
			// idle_state 2 keeps its eating tilt. Otherwise the head only recentres when no idle
			// pose is active.
			look_target_lock = 0;
			if (head_rot_target != Vector3.zero && idle_state == 0)
			{
				head_rot_target = Vector3.zero;
				look_yaw = 0;
			}
		}

		//ROTATION AROUND H-PLAYER
		int turn_angle = 50;
		// While this NPC is the one the player is interacting with, a standing NPC turns toward a
		// player who is more than 50 degrees to either side.
		if (sit_state == 0 && cs_main.gui_state == "npcgirl" && cs_main.interact_spot == obj_h_dummy && obj_player != null)
		{
			Vector3 vecToTarget = (obj_player.transform.position - transform.position);
			Quaternion myRot = Quaternion.LookRotation(vecToTarget, Vector3.up);
			float player_yaw = myRot.eulerAngles.y - transform.eulerAngles.y;

			if (player_yaw > 180.0f)
			{
				player_yaw -= 360.0f;
			}
			else if (player_yaw < -180.0f)
			{
				player_yaw += 360.0f;
			}
			if (player_yaw >= turn_angle)
			{
				// The torque shrinks with bscale. For example, bscale 0.9 gives 38/2.8, about
				// 13.6. It only turns a non-kinematic body.
				rb_comp.AddTorque(transform.up * 38f / (1 + bscale * 2));
			}
			else if (player_yaw <= -1 * turn_angle)
			{
				rb_comp.AddTorque(transform.up * -38f / (1 + bscale * 2));
			}
		}

		//FIXING IT HERE
		if (sit_state != 0) chest_rot_target = new Vector3(0f, 0f, 0f);
		// Both rotations ease toward their targets and are added to the bones after the animator
		// has posed them, so they offset the animation rather than replace it.
		head_rot_current = Vector3.Lerp(head_rot_current, head_rot_target, Time.deltaTime * 3f);
		chest_rot_current = Vector3.Lerp(chest_rot_current, chest_rot_target, Time.deltaTime * 3f);
		head_bone.Rotate(head_rot_current);
		chest_bone.Rotate(chest_rot_current);

		//EXTRAS HERE
		if (obj_look_target == null)
		{
		}
		else
		{
			//CHANGE EYES
			if (look_yaw < -20f || look_yaw > 20f)
			{
				// The eyes take over the yaw beyond the head's 20 degrees: a look_yaw of 32
				// becomes 12, and 12/120 = 0.1. Larger values are clamped to ±0.1.
				if (look_yaw < -20f) look_yaw += 20f;
				if (look_yaw > 20f) look_yaw -= 20f;
				eye_x_target = look_yaw / 120f;
				eye_x_target = Mathf.Clamp(eye_x_target, -0.1f, 0.1f);
			}
			else eye_x_target = 0f;

			eye_target = new Vector2(eye_x_target, 0f);
		}

		//UPDATE EYES HERE
		if (eye_target != eye_current || eye_saccade_current != eye_saccade_target)
		{
			// The eyes move only while a target or saccade offset is still changing. The pupil
			// position is a texture offset.
			eye_saccade_current = Vector2.Lerp(eye_saccade_current, eye_saccade_target, Time.deltaTime * 15f);
			eye_current = Vector2.Lerp(eye_current, eye_target, Time.deltaTime * 6f);
			// Renderer.materials returns copies, so the array is edited and assigned back.
			// Material slot 4 carries the eye texture "_MainTex2".
			body_materials = mesh_body.GetComponent<Renderer>().materials;
			body_materials[4].SetTextureOffset("_MainTex2", eye_current + eye_saccade_current);
			mesh_body.GetComponent<Renderer>().materials = body_materials;
		}
	}

	public void f_hit()
	{
		// Ignored whenever cs_main.vr is nonzero.
		if (cs_main.vr != 0) return;

		if (behavior == "patrol")
		{
			// A hit patroller starts a chase, or an arrest if within 3 m. Any other NPC shows a
			// message instead.
			if (sub_behavior == "patrol" || sub_behavior == "wait") f_chase_begin();
		}
		else
		{
			cs_main.npc_spot = obj_h_dummy;
			cs_message.f_gui_message("npcwgun");
			cs_main.npc_spot = null;
		}
	}

	private void OnCollisionEnter(Collision coll)
	{			
		// The ball object is destroyed before f_hit, so it cannot hit the NPC again.
		if (coll.transform.gameObject.name == "obj_wball")
		{
			Destroy(coll.transform.gameObject);
			f_hit();
		}
	}
}
