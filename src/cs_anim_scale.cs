/*
 * Over ten fixed steps, grows a UI element's scale by 0.1 per step while fading its own Image and
 * its gui_img child by 0.1 alpha each step, then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class cs_anim_scale : MonoBehaviour
{
	private int counter = 0;
	private Transform add_img;

	void FixedUpdate() {
		if (counter < 10) {
			GetComponent<RectTransform>().localScale += new Vector3(0.1f, 0.1f, 0f);
			Color tmp_col = GetComponent<Image>().color;
			tmp_col.a -= 0.1f;
			GetComponent<Image>().color = tmp_col;
			if (add_img != null) {
				Color tmp_col2 = add_img.GetComponent<Image>().color;
				tmp_col2.a -= 0.1f;
				add_img.GetComponent<Image>().color = tmp_col2;
			}
			counter += 1;
		} else {
			Destroy (this.gameObject);
		}
	}

	void Start() {
		add_img = this.transform.Find("gui_img");
	}
}
