/*
 * Rocks the object about local z between +3 and -3 degrees in FixedUpdate. The lerp factor grows
 * by deltaTime / 12 each step, and the target flips once the angle is within 0.2 degrees of it.
 */
using UnityEngine;

public class cs_grip : MonoBehaviour {
	float lerp_time;
	float target_z;
    float current_z;

    void Start() {
        target_z = 3.0f;
    }
    
	void FixedUpdate() {
		if (Mathf.Abs(target_z - current_z) > 0.2f) {
			lerp_time += Time.deltaTime / 12.0f;
			current_z = Mathf.Lerp(current_z, target_z, lerp_time);
	         transform.localRotation = Quaternion.Euler(new Vector3(0, 0, current_z));
		} else {
			lerp_time = 0;
			if (target_z == 3.0f) {
				target_z = -3.0f;
			} else {
				target_z = 3.0f;
			}
		}
	}
}
