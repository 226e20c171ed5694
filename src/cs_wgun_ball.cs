/*
 * Destroys its object 1.5 seconds after Start, giving each instance a fixed lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cs_wgun_ball : MonoBehaviour
{
    IEnumerator f_destroy()
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }

    void Start()
    {
        StartCoroutine(f_destroy());
    }
}
