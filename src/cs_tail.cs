/*
 * Bends a four-bone tail from its parent's motion. Update turns forward speed and yaw rate into
 * targets and sets the tail animation's speed. LateUpdate eases toward those targets and adds the
 * bend to each bone after the Animator has posed it. Start must find the Animator, a parent
 * Rigidbody and all four bones by their fixed paths.
 */
using UnityEngine;

public class cs_tail : MonoBehaviour
{
    private Transform tail_bone;
    private Transform tail_bone1;
    private Transform tail_bone2;
    private Transform tail_bone3;
    private float tail_x_current = 0.0f;
    private float tail_x_target = 0.0f;
    private float tail_z_target = 0.0f;
    private float tail_z_current = 0.0f;
    private Rigidbody parent_body;
    private UnityEngine.AI.NavMeshAgent parent_navmesh;
    private Animator tail_animator;

    void Start()
    {
        parent_body = GetComponentInParent<Rigidbody>();
        parent_navmesh = GetComponentInParent<UnityEngine.AI.NavMeshAgent>();
        tail_animator = GetComponent<Animator>();

        tail_bone = transform.Find("rig_tail/bone_tail");
        tail_bone1 = transform.Find("rig_tail/bone_tail/bone_tail.001");
        tail_bone2 = transform.Find("rig_tail/bone_tail/bone_tail.001/bone_tail.002");
        tail_bone3 = transform.Find("rig_tail/bone_tail/bone_tail.001/bone_tail.002/bone_tail.003");

        // Starts the tail clip at speed 0.5, which holds until the first Update.
        GetComponent<Animator>().Play("rig_tail|Tail", 0);
        GetComponent<Animator>().SetFloat("tail_speed", 0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        if(parent_navmesh != null)
        {
            // The local z of the agent velocity is speed along the tail's own forward axis.
            tail_x_target = transform.InverseTransformDirection(parent_navmesh.velocity).z;
        }
        else
        {
            // Without a NavMeshAgent a Rigidbody on a parent is required; the turn below reads it in
            // every case.
            tail_x_target = transform.InverseTransformDirection(parent_body.velocity).z;
        }
        
        tail_z_target = transform.InverseTransformDirection(parent_body.angularVelocity).y;

        if((tail_z_target) > -0.01f && (tail_z_target) < 0.01f)
        {
            tail_z_target = 0.0f;
        }
        // Backward motion also zeroes the target, so only forward speed bends the tail.
        if ((tail_x_target) < 0.01f )
        {
            tail_x_target = 0.0f;
        }

        tail_x_target = Mathf.Clamp(tail_x_target, 0.0f, 6.0f);

        // Speed changes wait while layer 0 is mid-transition.
        if(!tail_animator.IsInTransition(0))
        {
            if(tail_x_target > 0.0f)
            {
                tail_animator.SetFloat("tail_speed", 0.7f);
            }
            else
            {
                tail_animator.SetFloat("tail_speed", 0.35f);
            }
        }
    }

    void LateUpdate()
    {
        // Example: at target 6, once eased, each bone gains a -30 degree x rotation per call.
        // Rotate is relative and the bones are chained, so the bend adds up toward the tip.
        tail_x_current = Mathf.Lerp(tail_x_current, tail_x_target, Time.deltaTime * 6.0f);
        tail_z_current = Mathf.Lerp(tail_z_current, tail_z_target, Time.deltaTime * 8.0f);

        tail_bone.Rotate(tail_x_current * -5.0f, 0 , tail_z_current * -7.0f);
        tail_bone1.Rotate(tail_x_current * -5.0f, 0, tail_z_current * -7.0f);
        tail_bone2.Rotate(tail_x_current * -5.0f, 0, tail_z_current * -7.0f);
        tail_bone3.Rotate(tail_x_current * -5.0f, 0, tail_z_current * -7.0f);

    }
}
