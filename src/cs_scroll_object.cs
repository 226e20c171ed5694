/*
 * Moves the object toward positive z at train_speed * 50 units per second, opposite to the rail
 * blocks, and destroys it once z passes 100.
 */
using UnityEngine;

public class cs_scroll_object : MonoBehaviour {
	void Start() {
	}
	
	void Update() {
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + cs_intro.train_speed * Time.deltaTime * 50);
		
		if (transform.position.z > 100) {
			Destroy(gameObject);
		}
    }
}
