/*
 * Bends the object away from a Player-tagged collider in its trigger and straightens it after the
 * player leaves. bend_step runs a small cycle: 0 is idle, 2 bends toward targets set from the
 * player's Rigidbody velocity, and 1 returns to upright. Update eases rot_x and rot_z toward the
 * targets and writes them into the local rotation.
 */
using UnityEngine;

public class cs_tree : MonoBehaviour
{
    private int bend_step = 0;
    private float rot_x_target = 0.0f;
    private float rot_z_target = 0.0f;
    private float rot_x = 0.0f;
    private float rot_z = 0.0f;

    void Update()
    {
        if(bend_step > 0 )
        {
            // Each call moves gap/speed times deltaTime*50, so bending at speed 8 is faster than
            // returning at 25. Example: a gap of 40 at speed 8 gives 5, about 4.2 degrees in one
            // frame at 60 fps.
            if (rot_x != rot_x_target || rot_z != rot_z_target)
            {
                float tree_move_speed;
                if (bend_step == 2)
                {
                    tree_move_speed = 8.0f;
                }
                else
                {
                    tree_move_speed = 25.0f;
                }

                float move_x = Mathf.Abs(rot_x - rot_x_target) / tree_move_speed;
                // Snapping below 0.01 makes the exact equality below reachable, so step 1
                // can end.
                if(move_x < 0.01f)
                {
                    rot_x = rot_x_target;
                }
                else if (rot_x > rot_x_target)
                {
                    rot_x -= move_x * Time.deltaTime*50.0f;
                }
                else
                {
                    rot_x += move_x * Time.deltaTime * 50.0f;
                }
                float move_z = Mathf.Abs(rot_z - rot_z_target) / tree_move_speed;
                if (move_z < 0.01f )
                {
                    rot_z = rot_z_target;
                }
                else if (rot_z > rot_z_target)
                {
                    rot_z -= move_z * Time.deltaTime * 50.0f;
                }
                else
                {
                    rot_z += move_z * Time.deltaTime * 50.0f;
                }

                // Only x and z are driven here; y is read back from eulerAngles each frame.
                transform.localRotation = Quaternion.Euler(rot_x, transform.eulerAngles.y, rot_z);
            }
            else if(rot_x == rot_x_target && rot_z == rot_z_target && bend_step == 1)
            {
                // Step 1 ends on arrival, while step 2 holds the bend until the player exits.
                bend_step = 0;
            }
            
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && bend_step == 0)
        {
            bend_step = 2;

            // Forward z speed tilts about x, and sideways x speed tilts about z with the opposite
            // sign; velocity.z 0.2 gives 40 degrees.
            rot_x_target = other.gameObject.GetComponent<Rigidbody>().velocity.z * 200.00f;
            rot_z_target = other.gameObject.GetComponent<Rigidbody>().velocity.x * -200.00f;

            // A nearly still player still gets a fixed 65-degree tilt.
            if (rot_x_target < 1.0f && rot_x_target > -1.0f && rot_z_target < 1.0f && rot_z_target > -1.0f)
            {
                rot_x_target = 65.0f;
            }

            // Fast players are capped at 70 degrees either way.
            rot_x_target = Mathf.Clamp(rot_x_target, -70.0f, 70.0f);
            rot_z_target = Mathf.Clamp(rot_z_target, -70.0f, 70.0f);
        }

    }
    void OnTriggerStay(Collider other)
    {
        // Same as OnTriggerEnter, so a player still inside starts a new bend once bend_step is
        // back at 0.
        if (other.tag == "Player" && bend_step == 0)
        {
            bend_step = 2;

            rot_x_target = other.gameObject.GetComponent<Rigidbody>().velocity.z * 200.00f;
            rot_z_target = other.gameObject.GetComponent<Rigidbody>().velocity.x * -200.00f;

            if (rot_x_target < 1.0f && rot_x_target > -1.0f && rot_z_target < 1.0f && rot_z_target > -1.0f)
            {
                rot_x_target = 65.0f;
            }

            rot_x_target = Mathf.Clamp(rot_x_target, -70.0f, 70.0f);
            rot_z_target = Mathf.Clamp(rot_z_target, -70.0f, 70.0f);
        }

    }
    void OnTriggerExit(Collider other)
    {
        // Exit counts only while bending and sends both targets back to zero.
        if (other.tag == "Player" && bend_step == 2)
        {
            bend_step = 1;
            rot_x_target = 0.0f;
            rot_z_target = 0.0f;
        }

    }




}
