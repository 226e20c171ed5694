/*
 * Spawns physics petals around this object while the player is near, keeping them as children so
 * their number can be capped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cs_petal_create : MonoBehaviour
{
    public GameObject pf_petal;
    public int kind;
    GameObject obj_player;

    /// <summary>
    /// Every 3 to 6 seconds (the int Range excludes 7), it adds one petal when obj_player is within
    /// 75 units and fewer than 35 children exist. If the player reference is missing, it looks it
    /// up again first.
    /// </summary>
    IEnumerator f_create()
    {
        while(true)
        {
            yield return new WaitForSeconds(Random.Range(3,7));
            if (obj_player == null)
            {
                obj_player = GameObject.Find("obj_player");
            }
            if (obj_player != null && Vector3.Distance(this.transform.position,obj_player.transform.position) < 75f && this.transform.childCount < 35)
            {
                Vector3 petal_pos = this.transform.position + this.transform.right * Random.Range(-3f,3f) + this.transform.forward * Random.Range(-3f,3f);
                // kind 1 widens the spawn square to ±5 and the scale to 100 to 174; otherwise they
                // are ±3 and 50 to 74.
                if (kind == 1)
                {
                    petal_pos = this.transform.position + this.transform.right * Random.Range(-5f,5f) + this.transform.forward * Random.Range(-5f,5f);
                }
                GameObject petal = Instantiate(pf_petal, petal_pos, this.transform.rotation);
                petal.GetComponent<Rigidbody>().AddForce(this.transform.forward * Random.Range(-2f,2f));
                petal.GetComponent<Rigidbody>().AddForce(this.transform.right * Random.Range(-2f,2f));
                petal.GetComponent<Rigidbody>().AddTorque(this.transform.up * Random.Range(-5f,5f));
                petal.GetComponent<Rigidbody>().AddTorque(this.transform.right * Random.Range(-5f,5f));
                int pscale = Random.Range(50,75); 
                if (kind == 1)
                {
                    pscale = Random.Range(100,175);
                }
                petal.transform.localScale = new Vector3(pscale,pscale,pscale);
                petal.layer = 13;
                // Parenting makes childCount the measure of live petals for the cap of 35.
                petal.transform.parent = this.transform;
            }
        }
    }

    /// <summary>
    /// If no player exists at Start, the spawning coroutine is never started.
    /// </summary>
    void Start()
    {   
        obj_player = GameObject.Find("obj_player");
        if (obj_player != null)
        {
            StartCoroutine(f_create());
        }
    }
}
