/*
 * Spins a particle effect unless its object is named pf_petals1; f_disable stops looping and, for
 * pf_petals1 only, detaches it and destroys it 30 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cs_petals : MonoBehaviour
{
    bool petals_rotate = true;
    
    public IEnumerator f_destroy()
    {
        yield return new WaitForSeconds(30f);
        Destroy(this.gameObject);
    }

    public void f_disable()
    {
        ParticleSystem ps_particle = GetComponent<ParticleSystem>();
        ParticleSystem.MainModule main = ps_particle.main;
        main.loop = false;
        if (this.gameObject.name == "pf_petals1")
        {
            transform.parent = null;
            StartCoroutine(f_destroy());
        }
    }

    void Start()
    {
        if (this.gameObject.name == "pf_petals1")
        {
            petals_rotate = false;
        }
    }

    void Update()
    {
        if (petals_rotate)
        {
            // 0.5 × 50 gives 25 degrees per second about the local Z axis.
            transform.Rotate(0f,0f, 0.5f * Time.deltaTime * 50f);
        }
    }
}
