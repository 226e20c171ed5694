/*
 * Hides or reveals loot at start. A shell holder shows at most one random child; any other kind
 * waits, then may unhide itself and let physics drop it. Both need cs_main.player.limits[0] below
 * 5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cs_drop : MonoBehaviour 
{
    public string kind = "drop";
    public int chance = 3;

    void f_shell()
    {
        List<GameObject> spawns = new List<GameObject>();

        foreach (Transform child in transform)
        {
            spawns.Add(child.gameObject);
            child.gameObject.SetActive(false);
        }

        int id = Random.Range(0, spawns.Count);
        GameObject spawnedShell = spawns[id];
        if (cs_main.player.limits[0] < 5 && Random.Range(0, 2) == 0) { spawnedShell.SetActive(true); }
    }

    // DROP //
    IEnumerator f_drop ()
	{
        // Integer Random.Range excludes its max, so the wait is 5 to 29 seconds; chance 3 then
        // gives a one-in-three drop.
        yield return new WaitForSeconds(Random.Range(5,30));
        if (cs_main.player.limits[0] < 5 && Random.Range(0, chance) == 0 && GetComponent<Rigidbody>() != null)
        {
            GetComponent<Renderer>().enabled = true; 
            GetComponent<Rigidbody>().isKinematic = false;
        }
        
    }

	void Start () 
	{
        if (kind == "shell")
        {
            f_shell();
        }
        else 
        {
            StartCoroutine(f_drop());
        }    
	}
}
