/*
 * Waits delay seconds after it starts, then destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;

public class cs_destroy : MonoBehaviour 
{
	public int delay = 1; 
	
	IEnumerator Start () 
	{
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}

}
