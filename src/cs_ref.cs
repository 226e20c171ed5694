/*
 * Holds one integer id, which spawners set to the spawned character's index.
 */
using UnityEngine;

public class cs_ref : MonoBehaviour
{
    public int ref_id;
}
