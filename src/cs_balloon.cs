/*
 * Every two seconds, moves this object to one unit above obj_handle when it has drifted more than
 * two units away.
 */
using UnityEngine;
using System.Collections;

public class cs_balloon : MonoBehaviour {
    public GameObject obj_handle;

    //Coroutine
    IEnumerator f_update()
    {
        while(true)
        {
            yield return new WaitForSeconds(2.0f);
            float check_dist = Vector3.Distance(transform.position,obj_handle.transform.position);
            if(check_dist > 2.0f)
            {
                transform.position = new Vector3(obj_handle.transform.position.x,obj_handle.transform.position.y + 1.0f,obj_handle.transform.position.z);
            }
        }
    }
    void Start(){
        StartCoroutine(f_update());
    }
}
