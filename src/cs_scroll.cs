/*
 * Scrolls a rail block toward negative z each frame. Once the block passes z -500, it is placed
 * 138.799 units beyond the block that its own name points to (0 to 1, on through 6 to 0). Its
 * child tree is then given a new random turn and z position. The GameObject must be named
 * obj_rail_block0 to obj_rail_block6, or the block is never moved forward.
 */
using System;
using UnityEngine;

public class cs_scroll : MonoBehaviour {
	public Transform rail_block0;
	public Transform rail_block1;
	public Transform rail_block2;
	public Transform rail_block3;
	public Transform rail_block4;
	public Transform rail_block5;
	public Transform rail_block6;
	Transform pf_tree;

    void Start() {
		// Finds the direct child named "Sakura", which Update uses when a block is moved.
		pf_tree = transform.Find("Sakura");
    }

    void Update() {
        if (transform.position.z < -500) {
            if (gameObject.name == "obj_rail_block0") {
                // The spacing is 139.1 - 0.301 = 138.799, so if rail_block1 is at z 100, this
                // block moves to z 238.799 with x and y set to 0.
                transform.position = new Vector3(0, 0, rail_block1.transform.position.z + 139.1f - 0.301f);
            } else if (gameObject.name == "obj_rail_block1") {
                transform.position = new Vector3(0, 0, rail_block2.transform.position.z + 139.1f - 0.301f);
            } else if (gameObject.name == "obj_rail_block2") {
                transform.position = new Vector3(0, 0, rail_block3.transform.position.z + 139.1f - 0.301f);
            } else if (gameObject.name == "obj_rail_block3") {
                transform.position = new Vector3(0, 0, rail_block4.transform.position.z + 139.1f - 0.301f);
            } else if (gameObject.name == "obj_rail_block4") {
                transform.position = new Vector3(0, 0, rail_block5.transform.position.z + 139.1f - 0.301f);
            } else if (gameObject.name == "obj_rail_block5") {
                transform.position = new Vector3(0, 0, rail_block6.transform.position.z + 139.1f - 0.301f);
            } else if (gameObject.name == "obj_rail_block6") {
                transform.position = new Vector3(0, 0, rail_block0.transform.position.z + 139.1f - 0.301f);
            }

			if (UnityEngine.Random.Range(0, 1) == 0) {
				pf_tree.gameObject.SetActive(true);
				pf_tree.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);
				// The tree keeps its x, goes to y -3, and lands from 90 before to 89 past the
				// block's new z.
				pf_tree.position = new Vector3(pf_tree.position.x, -3.0f, transform.position.z + UnityEngine.Random.Range(-90, 90));
			} else {
				pf_tree.gameObject.SetActive(false);
			}
        }

        // x and y are rewritten as 0 every frame, so the block only moves along z, at 12.5 units
        // per second for a train_speed of 0.25.
        transform.position = new Vector3(0, 0, transform.position.z - cs_intro.train_speed * Time.deltaTime * 50);
    }
}
