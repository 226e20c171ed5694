/*
 * Shows a short notice panel that fades in, holds, fades out and then destroys itself, counting
 * physics ticks. Start hides the panel and its two children and picks the lifetime from kind.
 * FixedUpdate then steps alpha and position on every tick until the counter reaches that lifetime.
 */
using UnityEngine;

public class cs_item_alert : MonoBehaviour {
    /// <summary>
    /// Any value other than "item" doubles the lifetime to 200 ticks in Start.
    /// </summary>
    public string kind = "item";
    /// <summary>
    /// Only its sign is read: negative slides the panel down, zero or positive slides it up.
    /// </summary>
    public int value;

    private int counter;
    private int counter_target = 100;
    private Transform add_img;
    private Transform add_text;

	// Use this for initialization
	void Start () {
        // Both children must exist with these names, since every later access uses them directly.
        add_img = transform.Find("gui_img");
        add_text = transform.Find("gui_text");
        Color tmp_col = gameObject.GetComponent<UnityEngine.UI.Image>().color;
        tmp_col.a = 0.0f;
        gameObject.GetComponent<UnityEngine.UI.Image>().color = tmp_col;
        tmp_col = add_img.GetComponent<UnityEngine.UI.Image>().color;
        tmp_col.a = 0.0f;
        add_img.GetComponent<UnityEngine.UI.Image>().color = tmp_col;
        tmp_col = add_text.GetComponent<UnityEngine.UI.Text>().color;
        tmp_col.a = 0.0f;
        add_text.GetComponent<UnityEngine.UI.Text>().color = tmp_col;

        if (kind!="item") {
            counter_target = 200;
        }
	}
	
	void FixedUpdate () {
        if (counter<counter_target) {

            Color panel_col = gameObject.GetComponent<UnityEngine.UI.Image>().color;
            Color img_col = add_img.GetComponent<UnityEngine.UI.Image>().color;
            Color text_col = add_text.GetComponent<UnityEngine.UI.Text>().color;

            // Ticks 0-9 raise alpha by 0.1 each, reaching 1.0; for a target of 100, ticks 90-99
            // lower it by 0.1 each.
            if (counter<10) {
                panel_col.a+=0.1f;
                img_col.a+=0.1f;
                text_col.a+=0.1f;
            } else if (counter>=counter_target-10) {
                panel_col.a-=0.1f;
                img_col.a-=0.1f;
                text_col.a-=0.1f;
            }
            gameObject.GetComponent<UnityEngine.UI.Image>().color = panel_col;
            add_img.GetComponent<UnityEngine.UI.Image>().color = img_col;
            add_text.GetComponent<UnityEngine.UI.Text>().color = text_col;



            // Moves 30 units on ticks 0-9 and on ticks above counter_target-10. With a target of
            // 100 that is 300 units while fading in and 270 more over ticks 91-99.
            if (counter<10 || counter>counter_target-10) {
                //position
                if (value<0) {
                    GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 30);
                } else {
                    GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 30);
                }
            }
            counter++;
        } else {
            // Runs on the tick after the last fade step, so the object lives counter_target ticks.
            Destroy(gameObject);
        }
	}
}
