/*
 * Handles one scattered petal. If destructible, it fades its material alpha and destroys itself
 * two minutes after Start. When the player object or any NavMeshAgent moves through its trigger,
 * it is kicked into the air. While kicked, step is 1 and the petal sits on layer 2; f_stop
 * restores layer 13 three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class cs_petal : MonoBehaviour
{
    /// <summary>
    /// 0 means resting and kickable, 1 means kicked; OnTriggerEnter ignores contacts until f_stop
    /// sets it back to 0.
    /// </summary>
    int step = 0;
    Color col;
    float alpha = 1f;
    public bool destructible = true;

    void Start()
    {
        col = this.gameObject.GetComponent<Renderer>().material.GetColor("_Color");
        if (destructible)
        {
            StartCoroutine(f_destroy_delay());
        }
    }

    IEnumerator f_destroy_delay()
    {
        yield return new WaitForSeconds(120f);
        // Alpha drops by 0.01 per frame, so the fade takes about 100 frames before the object is
        // destroyed.
        while (alpha > 0f)
        {
            yield return new WaitForEndOfFrame();
            alpha -= 0.01f;
            col.a = alpha;
            this.gameObject.GetComponent<Renderer>().material.SetColor("_Color",col);
        }
        Destroy(this.gameObject);
    }

    IEnumerator f_stop()
    {
        yield return new WaitForSeconds(3f);
        if (step == 1)
        {
            step = 0;
            this.gameObject.layer = 13;
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (step > 0)
        {
            return;
        }
        NavMeshAgent coll_navmesh = coll.gameObject.GetComponent<NavMeshAgent>();
        if (coll.gameObject.name == "obj_player" || coll_navmesh)
        {
            // The Rigidbody velocity is read first and replaced by the agent's velocity when a
            // NavMeshAgent exists.
            Vector3 coll_velocity = coll.gameObject.GetComponent<Rigidbody>().velocity;
            if (coll_navmesh)
            {
                coll_velocity = coll_navmesh.velocity;
            }
            // Speeds of 0.1 or less are ignored. Example: at speed 2, the upward force is 2 to 4
            // and the forward push is the velocity scaled by 0.5 to 2, plus a random spin.
            if (coll_velocity.magnitude > 0.1f)
            {
                step = 1;
                this.gameObject.layer = 2;
                this.GetComponent<Rigidbody>().AddForce(Vector3.up * Random.Range(1f,2f) * coll_velocity.magnitude);
                this.GetComponent<Rigidbody>().AddForce(coll_velocity * Random.Range(0.5f,2f));
                this.GetComponent<Rigidbody>().AddTorque(this.transform.up * Random.Range(-3f,3f));
                this.GetComponent<Rigidbody>().AddTorque(this.transform.right * Random.Range(-3f,3f));
                StartCoroutine(f_stop());
            }
        }
    }
}
