/*
 * Sends the linked crane to raising state 3 whenever either claw enters this trigger, cutting any
 * descent short.
 */
using UnityEngine;

public class cs_ufo_stop : MonoBehaviour
{
    public GameObject ufo_ref;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "obj_ufo_clawr" || other.gameObject.name == "obj_ufo_clawl")
        {
            if (ufo_ref != null)
            {
                ufo_ref.GetComponent<cs_ufo>().crane_state = 3;
            }
        }
    }
}
