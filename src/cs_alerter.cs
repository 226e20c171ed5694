/*
 * Shows popups built from the pf_item_alert prefab: queued stat or item notices under this object,
 * plus scale-up and fade effects placed on a given item's parent. Each entry point starts a
 * coroutine that trims the id to five characters, instantiates the prefab, hides or fills its text
 * and loads the sprite "item/i" plus the id from Resources asynchronously. f_alert and f_scale
 * share obj_item_alert, so f_scale replaces the current popup immediately while f_alert waits for
 * it to go.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class cs_alerter : MonoBehaviour
{
	public GameObject pf_item_alert;
	private GameObject obj_item_alert;
	public Sprite spr_score;
	public Sprite spr_arts;
	public Sprite spr_science;
	public Sprite spr_cooking;
	public Sprite spr_social;
	public Sprite spr_sports;
	public Sprite spr_fashion;
	public Sprite spr_grade;
	/// <summary>
	/// Set in Start so other scripts can reach this instance; it stays null until this object has
	/// started.
	/// </summary>
	public static GameObject obj_ref;

	public void f_alert(string item_id, string kind)
	{
		StartCoroutine (f_alrt(item_id, kind));
	}

	private IEnumerator f_alrt(string item_id, string kind)
	{
		if (item_id.Length > 5) {
			item_id = item_id.Substring(0, 5);
		}
		int effect_value = 1;
		if (kind != "item") {
			// For kinds other than "item", the id holds the signed amount, for example "-3" gives
			// -3. int.Parse throws on text that is not numeric, and longer numbers have already
			// been cut to five characters.
			effect_value = Mathf.FloorToInt(int.Parse(item_id));
		}
		// Waits in one-second steps until the previous popup has been destroyed, so these alerts
		// show one at a time.
		while (obj_item_alert != null) {
			yield return new WaitForSeconds(1f);
		}
		if (obj_item_alert != null) {
			Destroy (obj_item_alert);
		}
		// Stat alerts sit 144 units left of item alerts. Negative amounts appear at y 300 instead
		// of -300.
		int tmp_x = 0;
		if (kind != "item") {
			tmp_x = -144;
		}
		int tmp_y = -300;
		if (effect_value < 0) {
			tmp_y = 300;
		}
		obj_item_alert = Instantiate(pf_item_alert);
		obj_item_alert.transform.SetParent(transform, false);
		obj_item_alert.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmp_x, tmp_y);
		obj_item_alert.AddComponent<cs_item_alert>();
		obj_item_alert.GetComponent<cs_item_alert>().kind = kind;
		obj_item_alert.GetComponent<cs_item_alert>().value = effect_value;
		Transform add_img = obj_item_alert.transform.Find("gui_img");
		Transform add_text = obj_item_alert.transform.Find("gui_text");
		if (kind == "item") {
			add_text.gameObject.SetActive(false);
		} else {
			// Gains show in yellow, while losses and zero show in white. Only the magnitude is
			// printed, so the sign is carried by the colour and the placement above.
			if (effect_value > 0) {
				add_text.GetComponent<Text>().color = Color.yellow;
			} else {
				add_text.GetComponent<Text>().color = Color.white;
			}
			add_text.GetComponent<Text>().text = Mathf.Abs(effect_value).ToString();
			add_text.gameObject.SetActive(true);
		}
		// Default image layout for stat alerts; item alerts override it further down.
		add_img.GetComponent<RectTransform>().anchoredPosition = new Vector2(80f, 0f);
		add_img.GetComponent<RectTransform>().sizeDelta = new Vector2(224f, 224f);
		// An unknown kind keeps the prefab's own sprite.
		if (kind == "score") {
			add_img.GetComponent<Image>().sprite = spr_score;
		} else if (kind == "arts") {
			add_img.GetComponent<Image>().sprite = spr_arts;
		} else if (kind == "science") {
			add_img.GetComponent<Image>().sprite = spr_science;
		} else if (kind == "sports") {
			add_img.GetComponent<Image>().sprite = spr_sports;
		} else if (kind == "cooking") {
			add_img.GetComponent<Image>().sprite = spr_cooking;
		} else if (kind == "social") {
			add_img.GetComponent<Image>().sprite = spr_social;
		} else if (kind == "fashion") {
			add_img.GetComponent<Image>().sprite = spr_fashion;
		} else if (kind == "grade") {
			add_img.GetComponent<Image>().sprite = spr_grade;
		}
		if ((kind != "item") && (effect_value > 0)) {
			cs_sfx.f_gui_sfx("sfx_prize");
		}
		if (kind == "item") {
			add_img.GetComponent<RectTransform>().anchoredPosition = new Vector2(-90f, 0f);
			add_img.GetComponent<RectTransform>().sizeDelta = new Vector2(160f, 160f);
			if (item_id.Length > 5) {
				item_id = item_id.Substring(0, 5);
			}
			// item_cat is the first three characters; ids of two characters or fewer keep "0",
			// which matches no case below.
			string item_cat = "0";
			if (item_id.Length > 2) {
				item_cat = item_id.Substring(0, 3);
			}
			// The sound is chosen in order: a "910" prefix first, then specific ids, then event
			// mode 2, and otherwise the prize sound.
			if (item_cat == "910") {
				cs_sfx.f_gui_sfx("sfx_sq");
			} else if (item_id == "90900") {
				cs_sfx.f_gui_sfx("sfx_camera");
			} else if ((item_id == "90101") || (item_id == "90003")) {
				cs_sfx.f_gui_sfx("sfx_cash");
			} else if (cs_main.vr == 2) {
				cs_sfx.f_gui_sfx("sfx_beep3");
			} else {
				cs_sfx.f_gui_sfx("sfx_prize");
			}
			// For example, "90003" loads item/i90003. If nothing loads, the image keeps the sprite
			// it already had.
			ResourceRequest res_req = Resources.LoadAsync<Sprite>("item/i" + item_id);
			while (!res_req.isDone) {
				yield return null;
			}
			Sprite item_sprite = res_req.asset as Sprite;
			if (item_sprite != null) {
				add_img.GetComponent<Image>().sprite = item_sprite;
			}
		}
	}

	public void f_scale(string item_id, GameObject item_parent)
	{
		StartCoroutine (f_scl(item_id, item_parent));
	}

	/// <summary>
	/// Replaces any current popup at once rather than queuing. The new one is parented to
	/// item_parent at (128, -128), with a fully transparent background and its bubble and text
	/// hidden, and cs_anim_delete animates it and then destroys it.
	/// </summary>
	private IEnumerator f_scl(string item_id, GameObject item_parent)
	{
		if (item_id.Length > 5) {
			item_id = item_id.Substring(0, 5);
		}
		if (obj_item_alert != null) {
			Destroy (obj_item_alert);
		}
		obj_item_alert = Instantiate(pf_item_alert);
		obj_item_alert.transform.SetParent(item_parent.transform, false);
		obj_item_alert.GetComponent<RectTransform>().anchoredPosition = new Vector2(128f, -128f);
		obj_item_alert.GetComponent<Image>().sprite = null;
		Color tmp_col = obj_item_alert.GetComponent<Image>().color;
		tmp_col.a = 0f;
		obj_item_alert.GetComponent<Image>().color = tmp_col;
		obj_item_alert.AddComponent<cs_anim_delete>();
		Transform add_img = obj_item_alert.transform.Find("gui_img");
		Transform add_bubble = obj_item_alert.transform.Find("gui_bubble");
		Transform add_text = obj_item_alert.transform.Find("gui_text");
		add_bubble.gameObject.SetActive(false);
		add_text.gameObject.SetActive(false);
		ResourceRequest res_req = Resources.LoadAsync<Sprite>("item/i" + item_id);
		while (!res_req.isDone) {
			yield return null;
		}
		Sprite item_sprite = res_req.asset as Sprite;
		if (item_sprite != null) {
			add_img.GetComponent<Image>().sprite = item_sprite;
		}
	}

	public void f_disappear(string item_id, GameObject item_parent)
	{
		StartCoroutine (f_disap(item_id, item_parent));
	}

	/// <summary>
	/// Uses a local object rather than the shared field, so this effect neither waits for nor
	/// replaces other popups. cs_anim_scale grows it, fades it and then destroys it.
	/// </summary>
	private IEnumerator f_disap(string item_id, GameObject item_parent)
	{
		if (item_id.Length > 5) {
			item_id = item_id.Substring(0, 5);
		}
		cs_sfx.f_gui_sfx("sfx_prize");
		GameObject obj_item_alert = Instantiate(pf_item_alert);
		obj_item_alert.transform.SetParent(item_parent.transform, false);
		obj_item_alert.GetComponent<RectTransform>().anchoredPosition = new Vector2(64f, -64f);
		obj_item_alert.AddComponent<cs_anim_scale>();
		obj_item_alert.GetComponent<Image>().sprite = null;
		Color tmp_col = obj_item_alert.GetComponent<Image>().color;
		tmp_col.a = 0f;
		obj_item_alert.GetComponent<Image>().color = tmp_col;
		Transform add_img = obj_item_alert.transform.Find("gui_img");
		Transform add_bubble = obj_item_alert.transform.Find("gui_bubble");
		Transform add_text = obj_item_alert.transform.Find("gui_text");
		add_bubble.gameObject.SetActive(false);
		add_text.gameObject.SetActive(false);
		ResourceRequest res_req = Resources.LoadAsync<Sprite>("item/i" + item_id);
		while (!res_req.isDone) {
			yield return null;
		}
		Sprite item_sprite = res_req.asset as Sprite;
		if (item_sprite != null) {
			add_img.GetComponent<Image>().sprite = item_sprite;
		}
	}

	void Start()
	{
		obj_ref = this.gameObject;
	}
}
