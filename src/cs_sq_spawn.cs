/*
 * Spawns walking creatures around this point, on Start and through f_spawn, and parents them here;
 * cs_sq takes its parent as its spawn and reads obj_escape from this component.
 */
using UnityEngine;
using UnityEngine.AI;

public class cs_sq_spawn : MonoBehaviour
{
    public int map;
    public GameObject pf_sq_walk;
    public GameObject pf_sq_walkb;
    public Transform obj_escape;

    public void f_spawn(string sq_id, bool obtain)
    {
        NavMeshAgent[] child_agents = GetComponentsInChildren<NavMeshAgent>();
        // Returns when more than two agents are already found under this point, so each call can
        // add at most a third.
        if (child_agents.Length > 2)
        {
            return;
        }

        Vector3 rand_pos = transform.position + Random.insideUnitSphere * 2.0f;
        
        NavMeshHit hit_point;
        // Picks a random point within 2 units, snaps it to the NavMesh within 50 units, and the
        // creature is then placed 0.15 lower along the spawner's up.
        NavMesh.SamplePosition(rand_pos, out hit_point, 50.0f, NavMesh.AllAreas);
        
        GameObject sq_create;
        if (sq_id == "3")
        {
            sq_create = Instantiate(pf_sq_walkb, hit_point.position + transform.up * -0.15f, transform.rotation);
        }
        else
        {
            sq_create = Instantiate(pf_sq_walk, hit_point.position + transform.up * -0.15f, transform.rotation);
        }
        
        sq_create.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        sq_create.transform.parent = transform;

        // Without obtain, the trigger_obtain child is removed from the new creature.
        if (!obtain)
        {
            Transform trigger_tmp = sq_create.transform.Find("trigger_obtain");
            Destroy(trigger_tmp.gameObject);
        }
    }

    void Start()
    {
        if (map == 9)
        {
            // Map 9 spawns one creature per unit of limits[3], up to three; for example, a value
            // of 2 gives two.
            if (cs_main.player.limits[3] > 0)
            {
                f_spawn("1", false);
            }
            if (cs_main.player.limits[3] > 1)
            {
                f_spawn("1", false);
            }
            if (cs_main.player.limits[3] > 2)
            {
                f_spawn("1", false);
            }
        }
        else if (cs_main.player.limits[0] < 5 && Random.Range(0, 3) == 1)
        {
            // On other maps one creature spawns, with a one-in-three chance, while limits[0] is
            // below 5; map 1 uses the "3" prefab.
            if (map == 1)
            {
                f_spawn("3", true);
            }
            else
            {
                f_spawn("1", true);
            }
        }
    }
}
