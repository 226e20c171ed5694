/*
 * Animates a short-lived floating icon. Start chooses the sprite by kind (for food, an item image
 * on the alert_img child), narrows the width to a tenth and rolls random sway phases. Update turns
 * the icon toward the main camera, grows the width back, drifts and fades it, while FixedUpdate
 * counts down a lifetime and destroys the object at zero.
 */
using UnityEngine;
using System;

public class cs_ico_alert : MonoBehaviour {
	/// <summary>
	/// Lifetime in fixed steps, about 2.2 seconds at Unity's default 0.02 s step; Update starts
	/// fading once it drops below 50.
	/// </summary>
	private int counter = 109;
	public string item_id = "0";
	public string kind = "none";
	private float scale_x_step;
	private GameObject alert_img;

	public Sprite spr_heart;
	public Sprite spr_bubble;
	public Sprite spr_chuu;
	public Sprite spr_zzz;

	private float sin_offset;
	private float sin_offset2;

	void Start () {

		if (kind == "food" && item_id != "0") {
			Sprite _sprite = Resources.Load<Sprite> ("item/i" + item_id);
			if (_sprite != null) {
				alert_img = transform.Find ("alert_img").gameObject;
				alert_img.GetComponent<SpriteRenderer> ().sprite = _sprite;
			}
		}
		if (kind != "food") {
			// The mirror's sign carries into scale_x_step, so the grow-back in Update keeps the
			// icon mirrored.
			transform.localScale = new Vector3 (-1 * transform.localScale.x,transform.localScale.y,transform.localScale.z);
		}

		Color tmpColor = GetComponent<SpriteRenderer> ().color;
		tmpColor.a = 1;
		GetComponent<SpriteRenderer> ().color = tmpColor;

		// The width restarts at a tenth: an x of -1 gives a step of -0.1, and Update adds -0.1 ×
		// 50 × deltaTime until the width is back to 1, about 0.18 s.
		scale_x_step = transform.localScale.x / 10.0f;
		transform.localScale = new Vector3 (scale_x_step, transform.localScale.y, transform.localScale.z);

		if (kind == "heart") {
			GetComponent<SpriteRenderer> ().sprite = spr_heart;
			sin_offset = UnityEngine.Random.Range (0f, 5f);
			sin_offset2 = UnityEngine.Random.Range (0f, 5f);

		} else if (kind == "zzz") {
			GetComponent<SpriteRenderer> ().sprite = spr_zzz;
			sin_offset = UnityEngine.Random.Range (0f, 5f);
			sin_offset2 = UnityEngine.Random.Range (0f, 5f);

		} else if (kind == "bubble") {
			GetComponent<SpriteRenderer> ().sprite = spr_bubble;
			sin_offset = UnityEngine.Random.Range (0f, 5f);
			sin_offset2 = UnityEngine.Random.Range (0f, 5f);
		} else if (kind == "chuu") {
			GetComponent<SpriteRenderer> ().sprite = spr_chuu;
			sin_offset = UnityEngine.Random.Range (0f, 5f);
			sin_offset2 = UnityEngine.Random.Range (0f, 5f);
		}
	}

	private void FixedUpdate () {
		if (counter > 0) {
			counter--;
		} else {
			Destroy (gameObject);
		}
	}

	void Update () {
		transform.LookAt (Camera.main.transform.position, Vector3.up);

		Color tmpColor = GetComponent<SpriteRenderer> ().color;

		if (kind == "food") {
			if (Mathf.Abs(transform.localScale.x) < Mathf.Abs(scale_x_step) * 10.0f) {
				transform.localScale += new Vector3 (scale_x_step * Time.deltaTime * 50.0f, 0, 0);
			} else if (counter > 0) {
				transform.position += new Vector3 (0, 0.01f * Time.deltaTime * 50.0f, 0);
				tmpColor.a -= 0.02f * Time.deltaTime * 50.0f;
				GetComponent<SpriteRenderer> ().color = tmpColor;
				if (alert_img != null) {
					Color albColor = alert_img.GetComponent<SpriteRenderer> ().color;
					albColor.a -= 0.02f * Time.deltaTime * 50.0f;
					alert_img.GetComponent<SpriteRenderer> ().color = albColor;
				}
			}
		} else {
			
			if (Mathf.Abs(transform.localScale.x) < Mathf.Abs(scale_x_step) * 10.0f) {
				transform.localScale += new Vector3 (scale_x_step * Time.deltaTime * 50.0f, 0, 0);
			} 
			// The deltaTime × 50 factor keeps per-frame amounts at their 50-frames-per-second
			// speed.
			float multiplier = 0.01f;
			if (kind == "bubble" || kind == "chuu" || kind == "zzz") {
				multiplier = 0.005f;
			}
			Vector3 tmpVec = transform.position;
			// The separate random phases make x and z sway out of step, and make each icon sway
			// differently.
			tmpVec.x += Mathf.Sin (Time.time * 1.0f + sin_offset) * multiplier * Time.deltaTime * 50.0f;
			tmpVec.z += Mathf.Sin (Time.time * 1.0f + sin_offset2) * multiplier * Time.deltaTime * 50.0f;

			if (kind == "chuu") {
				tmpVec.y += 0.0005f * Time.deltaTime * 50.0f;	
			} else if (kind == "heart" || kind == "zzz") {
				tmpVec.y += 0.0025f * Time.deltaTime * 50.0f;
			} else {
				tmpVec.y += 0.005f * Time.deltaTime * 50.0f;
			}
			transform.position = tmpVec;
			// Fading covers the last 49 ticks of the lifetime, at the same rate as for food.
			if (counter < 50) {
				tmpColor.a -= 0.02f * Time.deltaTime * 50.0f;
				GetComponent<SpriteRenderer> ().color = tmpColor;
			}
		}
	}
}
