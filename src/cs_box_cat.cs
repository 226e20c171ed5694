/*
 * Drives an enemy that chases, shoots at and is hit by the player. Start collects components,
 * finds "obj_player" and, if it exists, launches f_action, which every half second checks distance
 * and line of sight, steers the NavMeshAgent and starts f_attack when the player is close and
 * visible. The shared cooldown field gates attacks: Start holds it at 1 for the first second, and
 * f_attack holds it for five seconds. Update moves the latest fireball, switches walk and idle
 * animations and turns toward the player. OnCollisionEnter counts hits from "obj_wball", and once
 * hp reaches zero f_action removes the enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

// This script is written for the cat, but can be used for any dog-shaped enemy.
public class cs_box_cat : MonoBehaviour
{
    public GameObject pf_fireball;
    public GameObject obj_hat;
    public int hp = 3;
    private int cooldown;
    private Animator animator_comp;
    private NavMeshAgent navmesh_comp;
    private GameObject ps_hit;
    private AudioSource audio_src;
    private GameObject obj_player;
    private float player_dist;
    private GameObject tmp_fireball;

    /// <summary>
    /// Loops until death. Once hp is zero it waits 1.5 s, destroys the last spawned fireball if it
    /// still exists, destroys the enemy and ends. While the player is 65 units or more away, it
    /// only waits.
    /// </summary>
    private IEnumerator f_action()
    {
        while (true)
        {
            if (hp > 0)
            {
                player_dist = Vector3.Distance(transform.position, obj_player.transform.position);

                if (player_dist < 65)
                {
                    RaycastHit tmp_hit;
                    // Inverts the bits for layers 8, 15 and 18, so colliders on those layers never
                    // count as blocking sight.
                    int layer_mask = ~((1 << 8) | (1 << 15) | (1 << 18));

                    bool sight_blocked = Physics.Linecast(obj_player.transform.position + (transform.up * .5f), transform.position + (transform.up * .5f), out tmp_hit, layer_mask, QueryTriggerInteraction.Ignore); // cast from player's torso to enemy's torso.

                    // The enemy chases when the player is hidden or more than 10 units away.
                    // Otherwise the agent is disabled so the enemy stands still. For example, a
                    // visible player at 12 units is chased and, being under 15, also attacked.
                    if (sight_blocked || player_dist > 10)
                    {
                        navmesh_comp.enabled = true;

                        // From player's position, try to find a position on the navmesh within a radius of 5
                        NavMeshHit hit;
                        // An area mask of 1 limits the search to the first navmesh area.
                        NavMesh.SamplePosition(obj_player.transform.position, out hit, 5.0f, 1);

                        // Set the new destination
                        navmesh_comp.destination = hit.position;

                        navmesh_comp.stoppingDistance = .5f;
                    }
                    else
                    {
                        navmesh_comp.enabled = false;
                    }

                    if (!sight_blocked && cooldown == 0 && player_dist < 15 && hp > 0)
                    {
                        StartCoroutine(f_attack());
                    }

                }

                yield return new WaitForSeconds(.5f);
            }
            else
            {
                yield return new WaitForSeconds(1.5f);
                if (tmp_fireball != null)
                {
                    Destroy(tmp_fireball);
                }
                Destroy(gameObject);
                yield break;
            }
        }
    }

    /// <summary>
    /// Aims at a point half a unit above the player's position. The fireball spawns above and in
    /// front of the enemy and keeps the prefab's name.
    /// </summary>
    private IEnumerator f_attack()
    {
        animator_comp.Play("cat_rig|Attack", 0);

        // Rotates the object to the player
        Vector3 target_dir = ((obj_player.transform.position + (obj_player.transform.up * .5f)) - transform.position).normalized;
        Quaternion target_rot = Quaternion.LookRotation(target_dir);

        tmp_fireball = Instantiate(pf_fireball, transform.position + (transform.up * .7f) + (transform.forward * .5f), target_rot);
        tmp_fireball.name = pf_fireball.name;

        // While cooldown is 1, f_action starts no new attack, so attacks start at most once per
        // five seconds.
        cooldown = 1;

        yield return new WaitForSeconds(5);

        cooldown = 0;
    }

    private void f_hit()
    {
        audio_src.Play();

        // Play panicking cat particles
        ParticleSystem[] particles = ps_hit.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particles)
        {
            ps.Play();
        }
    }

    IEnumerator Start()
    {
        // Held at 1 for one second so the enemy cannot attack right after spawning.
        cooldown = 1; // cooldown activated on spawn.

        // Gets components, references and implements timer
        navmesh_comp = GetComponent<NavMeshAgent>();
        animator_comp = GetComponent<Animator>();
        audio_src = GetComponent<AudioSource>();
        obj_player = GameObject.Find("obj_player");
        ps_hit = transform.Find("ps_hit").gameObject;

        if (obj_player != null)
        {
            StartCoroutine(f_action());
        }
        yield return new WaitForSeconds(1);

        cooldown = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (tmp_fireball != null)
        {
            // 0.3 × 50 gives 15 units per second along the fireball's own forward axis.
            tmp_fireball.transform.position += tmp_fireball.transform.forward * .3f * Time.deltaTime * 50;
        }
        if (hp > 0)
        {
            // Checks if enemy is walking or standing
            if (!animator_comp.IsInTransition(0))
            {
                // Only the part of the desired velocity along the facing direction counts, so
                // sideways steering does not trigger the walk animation.
                float actual_speed = Vector3.Project(navmesh_comp.desiredVelocity, transform.forward).magnitude;

                // A speed of exactly 0.01 matches neither branch, so the animation is left as is.
                if (actual_speed > 0.01f)
                {
                    // The enemy is moving
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle"))
                    {
                        animator_comp.SetTrigger("idle_walk");
                    }
                }
                else if (actual_speed < 0.01f)
                {
                    // The enemy is standing still
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_walk"))
                    {
                        animator_comp.SetTrigger("walk_idle");
                    }
                }
            }

            // Makes the enemy look at the player
            if (obj_player != null && player_dist < 11)
            {
                Vector3 target_dir = ((obj_player.transform.position - transform.position).normalized);
                Quaternion target_rot = Quaternion.LookRotation(target_dir);

                transform.rotation = Quaternion.Slerp(transform.rotation, target_rot, .1f);
            }
        }
    }

    private void OnCollisionEnter(Collision coll)
    {
        // Only an object named exactly "obj_wball" hurts the enemy, and it is destroyed on
        // contact. With the default hp of 3, three hits are needed.
        if (coll.transform.gameObject.name == "obj_wball" && hp > 0)
        {
            Destroy(coll.transform.gameObject);

            if (hp > 0)
            {
                f_hit();
                hp--;
            }

            // The body is hidden here, but the object stays until f_action destroys it 1.5 s
            // later.
            if (hp == 0)
            {
                // Death (for now disables the skinned mesh renderer and destroys the hat object)

                navmesh_comp.enabled = false;
                GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                if (obj_hat != null)
                {
                    Destroy(obj_hat);
                }
            }
        }
    }
}
