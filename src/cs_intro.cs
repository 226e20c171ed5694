/*
 * Holds train_speed, which the scrolling scripts read, and starts an announcement loop. Every 30
 * seconds it plays a tune, then 4 seconds later plays sfx0, sfx1 or sfx2 in turn before starting
 * the cycle again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cs_intro : MonoBehaviour {
    public static float train_speed = 0.25f;
    /// <summary>
    /// Index of the next announcement clip, cycling 0, 1, 2.
    /// </summary>
    int sfx_count;

    public AudioSource sfx_src;
    public AudioClip sfx_tune;
    public AudioClip sfx0;
    public AudioClip sfx1;
    public AudioClip sfx2;

    IEnumerator f_announce() {
        while (true) {
            yield return new WaitForSeconds(30);
            sfx_src.PlayOneShot(sfx_tune, 1);
            yield return new WaitForSeconds(4);
            if (sfx_count == 0) {
                sfx_src.PlayOneShot(sfx0, 1);
                sfx_count = 1;
            } else if (sfx_count == 1) {
                sfx_src.PlayOneShot(sfx1, 1);
                sfx_count = 2;
            } else if (sfx_count == 2) {
                sfx_src.PlayOneShot(sfx2, 1);
                sfx_count = 0;
            }
        }
    }

    void Start() {
        StartCoroutine(f_announce());
    }

    void Update() {
		
    }
}
