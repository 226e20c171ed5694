/*
 * Shows the player's time value on a two-hand clock by finding the hand children, setting them
 * once, then updating them every ten seconds.
 */
using UnityEngine;
using System.Collections;

public class cs_clock : MonoBehaviour
{
	Transform obj_arrow_hour;
	Transform obj_arrow_minute;

	int current_hour;
	int current_minute;

	void f_arrow_rotate()
	{
		current_hour = Mathf.FloorToInt(cs_main.player.timecount);
		if (current_hour > 12)
		{
			current_hour = current_hour - 12;
		}
		// The fraction times 100 gives a 0–99 minute value, so 3.6 degrees each completes one
		// turn; timecount 7.25 gives minute 25 at 90 degrees.
		current_minute = Mathf.FloorToInt((cs_main.player.timecount % 1) * 100);

		obj_arrow_hour.localRotation = Quaternion.Euler(0, 0, current_hour * 30);
		obj_arrow_minute.localRotation = Quaternion.Euler(0, 0, current_minute * 3.6f);
	}

	IEnumerator f_arrow_update()
	{
		while(true)
		{
			yield return new WaitForSeconds(10f);
			f_arrow_rotate();
		}
	}

	// Use this for initialization
	void Start ()
	{
		obj_arrow_hour = transform.Find("obj_arrow_hour");
		obj_arrow_minute = transform.Find("obj_arrow_minute");

		// Sets the hands at once, since the coroutine waits ten seconds before its first update.
		f_arrow_rotate();

		StartCoroutine(f_arrow_update());
	}
}
