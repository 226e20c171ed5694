/*
 * Pops a UI element over 20 fixed steps: its scale grows by 0.1 for ten steps, then shrinks back
 * while its gui_img child loses 0.1 alpha per step, and then the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class cs_anim_delete : MonoBehaviour
{
	private int counter = 0;
	private Transform add_img;

	void Start() {
		add_img = this.transform.Find("gui_img");
	}

	void FixedUpdate() {
		if (counter < 10) {
			GetComponent<RectTransform>().localScale += new Vector3(0.1f, 0.1f, 0f);
			counter += 1;
		} else if (counter < 20) {
			GetComponent<RectTransform>().localScale -= new Vector3(0.1f, 0.1f, 0f);
			if (add_img != null) {
				Color tmp_col = add_img.GetComponent<Image>().color;
				tmp_col.a -= 0.1f;
				add_img.GetComponent<Image>().color = tmp_col;
			}
			counter += 1;
		} else {
			Destroy (this.gameObject);
		}
	}
}
