/*
 * Sways the object along its right axis between +0.02 and -0.02 around the position saved in
 * Start. The lerp factor grows by deltaTime / 12 each FixedUpdate, and the target flips once the
 * offset is within 0.001 of it.
 */
using UnityEngine;

public class cs_train_shake : MonoBehaviour {
	float lerp_time;
	float target_x;
    float current_x;
    Vector3 start_pos = Vector3.zero;

    void Start() {
        start_pos = transform.position;
        target_x = 0.02f;
    }
    
	void FixedUpdate() {
		if (Mathf.Abs(target_x - current_x) > 0.001f) {
			lerp_time += Time.deltaTime / 12.0f;
			current_x = Mathf.Lerp(current_x, target_x, lerp_time);
	         transform.position = start_pos + (transform.right * current_x);
		} else {
			lerp_time = 0;
			if (target_x == 0.02f) {
				target_x = -0.02f;
			} else {
				target_x = 0.02f;
			}
		}
	}
}
