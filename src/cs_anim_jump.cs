/*
 * Plays a ten-step jiggle on a UI element during fixed updates, then removes only this component.
 * Kind 1 rotates by -36 degrees per step, 360 degrees in total, while any other kind rises 75
 * units and falls back.
 */
using UnityEngine;
using UnityEngine.UI;

public class cs_anim_jump : MonoBehaviour
{
	private int counter = 0;
	public int anim_kind; // 1:rotation, 2:vertical
	private int step_angle = -36;

	void FixedUpdate() {
		if (counter < 5) {
			if (anim_kind == 1) {
				GetComponent<RectTransform>().Rotate(new Vector3(0f, 0f, step_angle));
			} else {
				GetComponent<RectTransform>().anchoredPosition += new Vector2(0f, 15f);
			}
			counter += 1;
		} else if (counter < 10) {
			if (anim_kind == 1) {
				GetComponent<RectTransform>().Rotate(new Vector3(0f, 0f, step_angle));
			} else {
				GetComponent<RectTransform>().anchoredPosition -= new Vector2(0f, 15f);
			}
			counter += 1;
		} else {
			Destroy (this.GetComponent<cs_anim_jump>());
		}
	}
}
