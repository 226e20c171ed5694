/*
 * Makes loose rigidbodies ride along with this trigger's parent. On entry, non-kinematic bodies
 * other than obj_player and obj_chara are parented to it with interpolation off. On exit, they get
 * interpolation back and are moved to the scene root.
 */
using UnityEngine;

public class cs_mgr_trigger : MonoBehaviour
{
    public cs_mgr_trigger()
    {

    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.name == "obj_player" || coll.gameObject.name == "obj_chara")
        {
            return;
        }
        if (coll.gameObject.GetComponent<Rigidbody>() != null)
        {
            if (!coll.gameObject.GetComponent<Rigidbody>().isKinematic)
            {
                // As a child of the parent, the body follows that object's movement.
                coll.gameObject.transform.parent = this.transform.parent;
                coll.gameObject.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
            }
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.name == "obj_player" || coll.gameObject.name == "obj_chara")
        {
            return;
        }
        if (coll.gameObject.GetComponent<Rigidbody>() != null)
        {
            if (!coll.gameObject.GetComponent<Rigidbody>().isKinematic)
            {
                coll.gameObject.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
                // Setting the parent to null puts the body at the scene root, whatever its parent
                // was before entering.
                coll.gameObject.transform.parent = null;
            }
        }
    }
}
