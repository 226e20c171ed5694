/*
 * Controls a roaming NavMesh creature tied to the spawn point it is parented under. FixedUpdate
 * picks a new destination every 180 to 599 ticks: a random waypoint from the spawn's all_wp
 * children, or else a random point near the spawn. Creatures without waypoints also run a
 * once-a-second player check that sends them running toward the spawn or the escape point when the
 * player comes within 5 units, and later returns them to idle. FixedUpdate also swaps the eye
 * texture for blinks and sets the walk or idle animation from the agent's speed, which also drives
 * the tail sway applied in LateUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class cs_sq : MonoBehaviour
{
    public string behavior = "idle";
    private Transform tail_bone1;
    private Transform tail_bone2;
    private Transform tail_bone3;
    private float tail_x_target;
    private float tail_x_current;
    private float tail_z_target;
    private float tail_z_current;
    public Texture sq_blink;
    public Texture sq_eyes;
    private int blink_state = 0;
    private int blink_count = 0;
    private GameObject obj_player;
    private Transform sq_spawn;
    private Transform sq_escape;
    private NavMeshAgent navmesh_comp;
    private Animator animator_comp;
    private List<Transform> wp_array = new List<Transform>();
    private int walk_counter = 10;

    private IEnumerator f_check_player()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            // With no player the distance stays 100, so an idle creature never starts running, and
            // a running one turns back to idle at the next check.
            float player_dist = 100.0f;
            if (obj_player != null)
            {
                player_dist = Vector3.Distance(obj_player.transform.position, transform.position);
            }
            if (behavior == "idle")
            {
                if (player_dist < 5.0f && sq_escape != null)
                {
                    f_run_pos();
                }
            }
            else if (behavior == "run")
            {
                // Running ends when the player is over 10 units away or the agent is within 2
                // units of its goal; the gap between 5 and 10 keeps the state from flipping every
                // second.
                if (player_dist > 10.0f || Vector3.Distance(navmesh_comp.destination, transform.position) < 2.0f)
                {
                    behavior = "idle";
                    navmesh_comp.speed = 0.7f;
                }
            }
        }
    }

    void f_run_pos()
    {
        if (sq_spawn == null)
        {
            return;
        }

        behavior = "run";

        Vector3 outside_pos = sq_spawn.position;
        // Heads for whichever of the spawn and the escape point is farther from the creature. For
        // example, with the spawn 3 units away and the escape point 8 away, it picks the escape
        // point.
        if (Vector3.Distance(sq_spawn.position, this.transform.position) < Vector3.Distance(sq_escape.transform.position, this.transform.position))
        {
            outside_pos = sq_escape.position;
        }

        // The goal is jittered within a 5-unit sphere, then snapped to the nearest NavMesh point
        // within 5 units on area mask 1.
        Vector3 dest = outside_pos + Random.insideUnitSphere * 5f;

        NavMeshHit hit_point;
        NavMesh.SamplePosition(dest, out hit_point, 5.0f, 1);
        navmesh_comp.destination = hit_point.position;
        // Speed is 2 while running; f_check_player restores 0.7 when the run ends.
        navmesh_comp.speed = 2.0f;
    }

    void f_random_pos()
    {
        if (sq_spawn == null)
        {
            return;
        }

        // Only an idle creature wanders, and only on half the calls, so a running creature keeps
        // its escape goal.
        if (behavior == "idle" && Random.Range(0, 2) == 1)
        {
            Vector3 dest = sq_spawn.position + Random.insideUnitSphere * 5f;
            NavMeshHit hit_point;
            NavMesh.SamplePosition(dest, out hit_point, 5.0f, 1);
            navmesh_comp.destination = hit_point.position;
        }
    }

    void f_wp_pos()
    {
        if (sq_spawn == null)
        {
            return;
        }

        if (behavior == "idle" && Random.Range(0, 2) == 1)
        {
            // Starts at 1, so the first waypoint child is chosen only when it is the only one.
            int wp_index = Random.Range(1, wp_array.Count) % wp_array.Count;
            Vector3 dest = wp_array[wp_index].position;
            NavMeshHit hit_point;
            NavMesh.SamplePosition(dest, out hit_point, 5.0f, 1);
            navmesh_comp.destination = hit_point.position;
        }
    }

    void Start()
    {
        navmesh_comp = GetComponent<NavMeshAgent>();
        animator_comp = GetComponent<Animator>();
        tail_bone1 = transform.Find("rig_sq/bone_sq/bone_tail");
        tail_bone2 = transform.Find("rig_sq/bone_sq/bone_tail/bone_tail.001");
        tail_bone3 = transform.Find("rig_sq/bone_sq/bone_tail/bone_tail.001/bone_tail.002");
        obj_player = GameObject.Find("obj_player");
        if (transform.parent != null)
        {
            sq_spawn = transform.parent;
            sq_escape = sq_spawn.gameObject.GetComponent<cs_sq_spawn>().obj_escape;
            if (sq_spawn.transform.Find("all_wp"))
            {
                wp_array.Clear();
                Transform all_wp = sq_spawn.transform.Find("all_wp");
                foreach (Transform wp in all_wp.transform)
                {
                    wp_array.Add(wp);
                }
            }
        }
        animator_comp.Play("Rig|Tail", 1);
        animator_comp.SetFloat("sqtail_speed", 0.5f);
        // Only creatures without waypoints watch the player, so waypoint walkers never run from
        // it.
        if (wp_array.Count == 0)
        {
            StartCoroutine(f_check_player());
        }
    }

    void FixedUpdate()
    {
        if (walk_counter > 0)
        {
            walk_counter -= 1;
        }
        else
        {
            // Random.Range with ints excludes the upper bound, so the wait is 180 to 599 ticks.
            walk_counter = Random.Range(180, 600);
            if (wp_array.Count > 0)
            {
                f_wp_pos();
            }
            else
            {
                f_random_pos();
            }
        }

        // blink_count cycles from 0 to 250, and counts 246 to 250 show the blink texture, five
        // ticks out of 251. blink_state makes the texture change only on a switch, not every tick.
        if (blink_count < 250)
        {
            blink_count += 1;
        }
        else
        {
            blink_count = 0;
        }
        if (blink_count < 245 && blink_state == 1)
        {
            blink_state = 0;
            GetComponentInChildren<Renderer>().material.SetTexture("_MainTex2", sq_eyes);
        }
        if (blink_count > 245 && blink_state == 0)
        {
            blink_state = 1;
            GetComponentInChildren<Renderer>().material.SetTexture("_MainTex2", sq_blink);
        }

        //しっぽ振り
        Vector3 tmp_sq_vel = new Vector3(navmesh_comp.velocity.x, 0, navmesh_comp.velocity.z);
        float sq_speed = tmp_sq_vel.magnitude;
        // The tail target grows with horizontal speed: 0.7 gives 3.5, and the run speed of 2 gives
        // 10, which is clamped to 6.
        tail_x_target = sq_speed * 5.0f;
        tail_x_target = Mathf.Clamp(tail_x_target, 0, 6);

        if (sq_speed > 0.1)
        {
            animator_comp.Play("Rig|Walk");
            animator_comp.SetFloat("sqtail_speed", 1.5f);
        }
        else
        {
            animator_comp.Play("Rig|Idle");
            animator_comp.SetFloat("sqtail_speed", 0.5f);
        }
    }

    void LateUpdate()
    {
        // Each bone gets the same local turn, and because the bones are chained each child adds to
        // its parent's turn, which curls the tail.
        tail_x_current = Mathf.Lerp(tail_x_current, tail_x_target, Time.deltaTime * 6.0f);
        tail_z_current = Mathf.Lerp(tail_z_current, tail_z_target, Time.deltaTime * 8.0f);
        tail_bone1.Rotate(tail_x_current * -4.0f, 0, tail_z_current * -5.0f);
        tail_bone2.Rotate(tail_x_current * -4.0f, 0, tail_z_current * -5.0f);
        tail_bone3.Rotate(tail_x_current * -4.0f, 0, tail_z_current * -5.0f);
    }

    public void f_hit()
    {
        GetComponent<AudioSource>().Play();
    }

    void OnCollisionEnter(Collision coll)
    {
        // The ball is destroyed and the hit sound played unless behavior is "disable".
        if (coll.transform.gameObject.name == "obj_wball" && behavior != "disable")
        {
            Destroy(coll.transform.gameObject);
            f_hit();
        }
    }
}
