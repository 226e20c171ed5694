/*
 * Snaps a rigidbody to a full stop once its speed falls below 0.05 on a physics step.
 */
using UnityEngine;

public class cs_ball : MonoBehaviour
{
    void FixedUpdate()
    {
        //stop the ball when it is nearly at rest
        if (this.GetComponent<Rigidbody>().velocity.magnitude < 0.05f)
        {
            this.GetComponent<Rigidbody>().velocity = new Vector3(0.0f, 0.0f, 0.0f);
            this.GetComponent<Rigidbody>().angularVelocity = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }
}
