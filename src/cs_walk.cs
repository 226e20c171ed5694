/*
 * Each physics step labels movement in walk_state as idle, walk, run or rotate. The label comes
 * from horizontal Rigidbody and NavMeshAgent speed and from Rigidbody spin, then drives Animator
 * triggers that move the child Animator between tagged states. The posture code sit_state comes
 * from cs_chara's static field for obj_chara and from a cs_npc component otherwise. Codes 30 and
 * 50 select crawl and swim transitions, and several sitting codes force idle. Triggers are set
 * only when layer 0 is not in a transition and the current state's tag matches the source of the
 * move.
 */
using UnityEngine;

public class cs_walk : MonoBehaviour
{
    public string walk_state = "idle";

    private Animator animator_comp;
    private UnityEngine.AI.NavMeshAgent navmesh_comp;
    private Rigidbody rb_comp;

    private int sit_state;

    void Start()
    {
        // The Animator may sit on a child object.
        animator_comp = GetComponentInChildren<Animator>();
        navmesh_comp = GetComponent<UnityEngine.AI.NavMeshAgent>();
        rb_comp = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        // Any other object needs a cs_npc component here.
        if (gameObject.name == "obj_chara")
        {
            sit_state = cs_chara.sit_state;
        }
        else
        {
            sit_state = GetComponent<cs_npc>().sit_state;
        }

        float rb_velo = 0.0f;
        if (rb_comp != null)
        {
            // Vertical velocity is left out, so falling or jumping doesn't count as walking.
            rb_velo = new Vector3(rb_comp.velocity.x, 0, rb_comp.velocity.z).magnitude;
            // Speeds under 0.01 count as stopped.
            if (rb_velo > -0.01f && rb_velo < 0.01f)
            {
                rb_velo = 0.0f;
            }
        }

        float navmesh_velo = 0.0f;
        if (navmesh_comp != null)
        {
            navmesh_velo = new Vector3(navmesh_comp.velocity.x, 0, navmesh_comp.velocity.z).magnitude;
            if (navmesh_velo > -0.01f && navmesh_velo < 0.01f)
            {
                navmesh_velo = 0.0f;
            }
        }

        // The larger of the two speeds is used from here on.
        if (Mathf.Abs(navmesh_velo) > rb_velo)
        {
            rb_velo = navmesh_velo;
        }

        float ang_velo = 0.0f;
        if (rb_comp != null)
        {
            ang_velo = rb_comp.angularVelocity.magnitude;
            if (ang_velo > -0.01f && ang_velo < 0.01f)
            {
                ang_velo = 0.0f;
            }
        }

        if (navmesh_comp != null && navmesh_velo == 0)
        {
            // && binds tighter than ||, and the speed is never negative, so this means speed above
            // 0.1 with sit_state 0. With the agent stopped, that motion counts as turning.
            // Otherwise, at sit_state 0, leftover Rigidbody drift is cleared.
            if (rb_velo < -0.1f || rb_velo > 0.1f && sit_state == 0)
            {
                ang_velo = rb_velo;
                rb_velo = 0.0f;
            }
            else if (sit_state == 0 && rb_comp != null)
            {
                rb_comp.velocity = new Vector3(0, 0, 0);
            }
        }
        if (rb_velo > 0.1f)
        {
            // Run needs speed above 3 at code 0 or above 1.5 at code 50. For example, speed 2 is
            // run when swimming but walk at code 0, and other codes never run.
            if (rb_velo > 3.0f && sit_state == 0 || rb_velo > 1.5f && sit_state == 50)
            {
                walk_state = "run";
            }
            else
            {
                walk_state = "walk";
            }
        }
        else if (ang_velo != 0)
        {
            walk_state = "rotate";
        }
        else
        {
            walk_state = "idle";
        }

        //sitting state
        if (sit_state == 1 || sit_state == 6 || sit_state == 9 || sit_state == 11 || sit_state == 21 || sit_state == 22)
        {
            walk_state = "idle";
        }

        // play animation based on walk_state

        if (!animator_comp.IsInTransition(0))
        {
            //crawling
            if (sit_state == 30)
            {
                // At code 30 the label can't be run, so walk and rotate both mean crawling.
                if (walk_state == "walk" || walk_state == "rotate")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle"))
                    {
                        animator_comp.SetTrigger("idle_crawl");
                    }
                }
                else if (walk_state == "idle")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_walk"))
                    {
                        animator_comp.SetTrigger("crawl_idle");
                    }
                }
            }
            //swimming
            else if (sit_state == 50)
            {
                // On entering swimming, this jumps straight to the swim idle clip when neither
                // swim tag is current.
                if (!animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("swim_idle") && !animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("swim_run"))
                {
                    animator_comp.Play("metarig|SwimIdle", 0);
                }
                // Only run goes to the swim_run state; walk and idle both return to swim_idle.
                if (walk_state == "run")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("swim_idle"))
                    {
                        animator_comp.SetTrigger("idle_swim");
                    }
                }
                else if (walk_state == "idle" || walk_state == "walk")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("swim_run"))
                    {
                        animator_comp.SetTrigger("swim_idle");
                    }
                }
            }
            //normal
            else
            {
                //idle walk run rotate
                // from idle to others
                if (walk_state == "idle")
                {
                    // Each pair below checks the wanted label and the current state's tag, so a
                    // trigger is set only from the matching source state.
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_walk"))
                    {
                        animator_comp.SetTrigger("walk_idle");
                    }
                }
                if (walk_state == "idle")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_run"))
                    {
                        animator_comp.SetTrigger("run_idle");
                    }
                }

                // from walk to others
                if (walk_state == "walk")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle"))
                    {
                        animator_comp.SetTrigger("idle_walk");
                    }
                }
                if (walk_state == "walk")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_run"))
                    {
                        animator_comp.SetTrigger("run_walk");
                    }
                }

                // from run to others
                if (walk_state == "run")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle"))
                    {
                        animator_comp.SetTrigger("idle_run");
                    }
                }
                if (walk_state == "run")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_walk"))
                    {
                        animator_comp.SetTrigger("walk_run");
                    }
                }

                // from rotate to others
                if (walk_state == "rotate")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_idle"))
                    {
                        animator_comp.SetTrigger("idle_rotate");
                    }
                }
                // Any label other than rotate, even walk or run, leaves a rotate state through
                // rotate_idle.
                if (walk_state != "rotate")
                {
                    if (animator_comp.GetCurrentAnimatorStateInfo(0).IsTag("tag_rotate"))
                    {
                        animator_comp.SetTrigger("rotate_idle");
                    }
                }
            }
        }
    }
}
