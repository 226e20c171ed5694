/*
 * Slides an announcement's image and text across the screen. Kind 0 places both at the centre and
 * stays idle, while any other kind starts them 1800 units off opposite sides. Update then eases
 * them to the centre and on out past the far sides, and deactivates the object once they pass
 * 1790.
 */
using UnityEngine;

public class cs_announce : MonoBehaviour
{
	public GameObject gui_img;
	public GameObject gui_text;
	private int action_step;
	private float prev_x;
	private float new_x;

	public void f_activate(int kind)
	{
		if (kind == 0) {
			prev_x = 0f;
			new_x = 0f;
			gui_img.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			gui_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			action_step = 0;
		} else {
			prev_x = -1800f;
			new_x = 0f;
			gui_img.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1800f, 0f);
			gui_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(1800f, 0f);
			action_step = 1;
		}
	}

	void Start()
	{
	}

	void Update()
	{
		if (action_step == 1) {
			// Lerping from the previous position moves a fraction (3*deltaTime) of the remaining
			// gap each frame, so the motion slows near the target. The exit step begins once they
			// are within 1 unit of the centre.
			new_x = Mathf.Lerp(prev_x, 0f, Time.deltaTime * 3.0f);
			gui_img.GetComponent<RectTransform>().anchoredPosition = new Vector2(new_x, 0f);
			// The text mirrors the image's x position, so the two move in opposite directions.
			gui_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1f * new_x, 0f);
			prev_x = new_x;
			if (Mathf.Abs(prev_x) < 1f) {
				action_step = 2;
			}
		} else if (action_step == 2) {
			new_x = Mathf.Lerp(prev_x, 1800f, Time.deltaTime * 3.0f);
			gui_img.GetComponent<RectTransform>().anchoredPosition = new Vector2(new_x, 0f);
			gui_text.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1f * new_x, 0f);
			prev_x = new_x;
			if (Mathf.Abs(prev_x) > 1790f) {
				this.gameObject.SetActive(false);
				action_step = 0;
			}
		}
	}
}
