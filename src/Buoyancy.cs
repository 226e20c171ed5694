using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps a body afloat in the water body it touched (water_ref, a trigger named "obj_pool" or
/// "obj_river" whose y is the surface). While water_float is set the body is lifted until it sinks
/// density/1000 below the surface: 450 keeps an empty swim ring 0.45 deep, 550 a ridden one 0.55.
/// The water is left when sea_delay runs out, that is 90 fixed steps after the surface was last
/// above the body. Characters (cs_chara, cs_body) report the water and set water_float themselves;
/// a float does both here.
/// </summary>
public class Buoyancy : MonoBehaviour
{
	public GameObject water_ref;
	public bool water_float = false;
	public GameObject pf_ripple;
	public int sea_delay = 0;

	private float density = 450f;
	private Rigidbody rb_comp;

	public void f_activate (GameObject water)
	{
		water_ref = water;
		sea_delay = 90;
		// The ripple emitter is a copy of the weather's ripple prefab that rides along.
		if (pf_ripple == null && cs_weather.pf_water_ripple != null)
		{
			pf_ripple = Instantiate(cs_weather.pf_water_ripple, new Vector3(transform.position.x, water.transform.position.y + 0.003f, transform.position.z), transform.rotation);
			pf_ripple.transform.parent = transform;
		}
	}

	public void f_new_density (float d)
	{
		density = d;
	}

	public void f_splash ()
	{
		if (pf_ripple != null)
		{
			pf_ripple.GetComponent<ParticleSystem>().Emit(10);
		}
		// Floats carry a "ps_splash" child with its sound; characters have none.
		Transform ps_splash = transform.Find("ps_splash");
		if (ps_splash != null)
		{
			ps_splash.GetComponent<ParticleSystem>().Play();
			ps_splash.GetComponent<AudioSource>().Play();
		}
	}

	public void f_splash_delay (float s)
	{
		StartCoroutine(f_splash_wait(s));
	}

	IEnumerator f_splash_wait (float s)
	{
		yield return new WaitForSeconds(s);
		f_splash();
	}

	private bool f_self ()
	{
		return GetComponent<cs_chara>() == null && GetComponent<cs_body>() == null;
	}

	void Start ()
	{
		rb_comp = GetComponent<Rigidbody>();
	}

	void FixedUpdate ()
	{
		if (water_ref == null)
		{
			return;
		}
		if (sea_delay > 0)
		{
			sea_delay -= 1;
		}
		if (sea_delay == 0)
		{
			water_ref = null;
			water_float = false;
			if (pf_ripple != null)
			{
				Destroy(pf_ripple);
				pf_ripple = null;
			}
			return;
		}
		float depth = water_ref.transform.position.y - transform.position.y;
		if (f_self())
		{
			water_float = depth > 0f;
		}
		if (water_float && depth > 0f && !rb_comp.isKinematic)
		{
			// Lift of one g at depth = density/1000, more when deeper; the vertical speed is damped
			// so the body settles instead of bobbing.
			Vector3 velo = rb_comp.velocity;
			float lift = Mathf.Clamp(depth * 1000f / density, 0f, 2f);
			rb_comp.velocity = new Vector3(velo.x, velo.y * 0.9f + 9.81f * lift * Time.deltaTime, velo.z);
		}
	}

	void OnTriggerEnter (Collider other)
	{
		OnTriggerStay(other);
	}

	void OnTriggerStay (Collider other)
	{
		if (f_self() && (other.gameObject.name == "obj_pool" || other.gameObject.name == "obj_river"))
		{
			if (water_ref == null)
			{
				f_activate(other.gameObject);
			}
			if (other.transform.position.y > transform.position.y)
			{
				sea_delay = 90;
			}
		}
	}
}
