using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Roller-coaster cart. It waits at the station (0) until the accepted ride request sets cart_step
/// to 1, then runs through the waypoints under its parent's "rc_rail" child in order: 1 climbs the
/// lift to the highest waypoint, 2 takes the drop down to the lowest one before the end, 3 runs the rest,
/// and 4 stops at the last waypoint, which is the station, and turns back into 0 after 3 s. Riders
/// may leave only at 0 and 4; the arms go up at 2 and 3.
/// </summary>
public class cs_cart : MonoBehaviour
{
	public int cart_step = 0;

	private List<Transform> rail = new List<Transform>();
	private int rail_id = 0;
	private int top_id = 0;
	private int low_id = 0;
	private float speed = 0f;

	void Start ()
	{
		foreach (Transform wp in transform.parent.Find("rc_rail"))
		{
			rail.Add(wp);
		}
		for (int i = 0; i < rail.Count; i++)
		{
			if (rail[i].position.y > rail[top_id].position.y)
			{
				top_id = i;
			}
		}
		// The last waypoint is the station, so the drop ends before it.
		low_id = top_id;
		for (int i = top_id; i < rail.Count - 1; i++)
		{
			if (rail[i].position.y < rail[low_id].position.y)
			{
				low_id = i;
			}
		}
	}

	void FixedUpdate ()
	{
		if (cart_step == 0 || cart_step == 4)
		{
			return;
		}
		// The lift pulls at a steady 3; past the top the cart speeds up towards 12.
		float speed_target = 3f;
		if (cart_step > 1)
		{
			speed_target = 12f;
		}
		speed = Mathf.Lerp(speed, speed_target, Time.deltaTime);
		Vector3 dir = rail[rail_id].position - transform.position;
		float step = speed * Time.deltaTime;
		if (dir.magnitude > step)
		{
			transform.position += dir.normalized * step;
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), 0.2f);
			return;
		}
		transform.position = rail[rail_id].position;
		if (rail_id >= low_id)
		{
			cart_step = 3;
		}
		else if (rail_id >= top_id)
		{
			cart_step = 2;
		}
		rail_id++;
		if (rail_id >= rail.Count)
		{
			cart_step = 4;
			rail_id = 0;
			speed = 0f;
			StartCoroutine(f_station());
		}
	}

	IEnumerator f_station ()
	{
		yield return new WaitForSeconds(3f);
		cart_step = 0;
	}
}
