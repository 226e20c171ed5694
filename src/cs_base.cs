/*
 * Spins this object about its local Y axis at rot_speed × 50 degrees per second.
 */
using UnityEngine;

public class cs_base : MonoBehaviour {

    public float rot_speed;
    private float rot_y;

    void Update(){
        rot_y += this.rot_speed * Time.deltaTime * 50.0f;
        transform.localRotation = Quaternion.Euler(0.0f, rot_y, 0.0f);
    }


}
