/*
 * Acts as a shootable target whose remaining hits show on a camera-facing icon. Each trigger entry
 * by an object named obj_wball destroys it, lowers hp, and plays a sound and hit particles. The
 * hit that reaches zero calls f_disappear, which launches a prize, stops the teleport particles
 * looping and, through f_disable, deactivates the object 7 s later. f_enable re-arms it with full
 * hp and looping particles.
 */
using System.Collections;
using UnityEngine;

public class cs_teleport : MonoBehaviour
{
    private GameObject obj_ico;
    private GameObject obj_ico_text;
    public GameObject pf_prize;

    private AudioSource audio_src;

    public int hp_max = 25;
    public int hp = 25;
    public GameObject ps_hit;

    /// <summary>
    /// Repeats Start's lookups, so it works whether or not Start has run yet.
    /// </summary>
    public void f_enable()
    {
        audio_src = GetComponent<AudioSource>();

        hp = hp_max;

        obj_ico = transform.Find("obj_ico").gameObject;
        obj_ico_text = obj_ico.transform.Find("obj_ico_text").gameObject;
        obj_ico_text.GetComponent<TextMesh>().text = hp.ToString();

        Transform obj_tele = transform.Find("ps_teleport");

        obj_ico.SetActive(true);

        ParticleSystem[] ps = obj_tele.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in ps)
        {
            var main = p.main;
            // main is a module handle; setting loop on the copy still changes the particle system.
            main.loop = true;
        }
    }

    IEnumerator f_disable()
    {
        // The delay lets the now non-looping particles finish before the object is hidden.
        yield return new WaitForSeconds(7.00f);
        gameObject.SetActive(false);
    }

    private void f_disappear()
    {
        GameObject prize = Instantiate(pf_prize, transform.position + transform.up * 1.25f, transform.rotation);
        prize.GetComponent<Rigidbody>().AddForce(transform.up * 25.0f, ForceMode.Impulse);
        prize.GetComponent<Rigidbody>().AddTorque(transform.up * 25.0f, ForceMode.Impulse);
        // The parent must have a child named prizes.
        prize.transform.parent = transform.parent.Find("prizes");
        obj_ico.SetActive(false);

        Transform obj_tele = transform.Find("ps_teleport");

        ParticleSystem[] ps = obj_tele.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in ps)
        {
            var main = p.main;
            main.loop = false;
        }


        StartCoroutine(f_disable());
    }

    void Start()
    {
        audio_src = GetComponent<AudioSource>();

        hp = hp_max;

        obj_ico = transform.Find("obj_ico").gameObject;
        obj_ico_text = obj_ico.transform.Find("obj_ico_text").gameObject;
        obj_ico_text.GetComponent<TextMesh>().text = hp.ToString();
    }

    void FixedUpdate()
    {
        // obj_ico stays null until Start or f_enable runs.
        if (obj_ico != null)
        {
            obj_ico.transform.LookAt(Camera.main.transform.position, Vector3.up);
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        // Once hp is 0, further balls pass through without being destroyed.
        if (coll.transform.gameObject.name == "obj_wball" && hp > 0)
        {
            Destroy(coll.transform.gameObject);

            if (hp > 0)
            {
                hp -= 1;
                obj_ico_text.GetComponent<TextMesh>().text = hp.ToString();
                audio_src.Play();

                ParticleSystem[] ps = ps_hit.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem p in ps)
                {
                    p.Play();
                }
            }

            // Only the hit that brings hp to 0 gets here, since hp 0 fails the outer check.
            if (hp == 0)
            {
                f_disappear();
            }
        }
    }

}
