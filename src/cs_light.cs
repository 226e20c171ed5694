/*
 * Turns on this object's Light only while obj_player is within light_dist, checking every two
 * seconds instead of every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cs_light : MonoBehaviour
{
    private GameObject obj_player;
    /// <summary>
    /// Mirrors the light's enabled state so the component is touched only when the state changes.
    /// </summary>
    private bool light_on = false;
    public float light_dist = 7f;

    void f_check_light()
    {
        // If the player was not found, the lookup is retried and the distance check waits for the
        // next tick.
        if (this.obj_player == null)
        {
            this.obj_player = GameObject.Find("obj_player");
        }
        else
        {
            float tmpdist = Vector3.Distance(this.transform.position, this.obj_player.transform.position);
            // At exactly light_dist neither branch runs and the light keeps its state.
            if (this.light_on == false && tmpdist < this.light_dist)
            {
                this.GetComponent<Light>().enabled = true;
                this.light_on = true;
            }
            else if (this.light_on == true && tmpdist > this.light_dist)
            {
                this.GetComponent<Light>().enabled = false;
                this.light_on = false;
            }
        }
    }

    IEnumerator f_light_update()
    {
        while (true)
        {
            yield return new WaitForSeconds(2f);
            f_check_light();
        }
    }

    void Start()
    {
        this.GetComponent<Light>().enabled = false;
        this.obj_player = GameObject.Find("obj_player");
        StartCoroutine(f_light_update());
    }
}
