using System.IO;
using UnityEngine;

/// <summary>
/// The crayon canvas on gui_btns/gui_crayon (gui_state "crayon"). Holding mouse 0 over the
/// "gui_canvas" child lays crayon dots; after draw_time seconds, or on return, camera_crayon
/// renders the canvas and the picture is saved as sc3d_draw.png, which cs_img_load shows.
/// </summary>
public class cs_crayon : MonoBehaviour
{
	public GameObject pf_crayon_dot;
	public Camera camera_crayon;
	public Vector2 canvas_size = new Vector2(512f, 512f);
	public float draw_time = 60f;
	private Transform canvas;
	private float draw_counter;
	private int strokes;
	private Vector2 last_pos = new Vector2(9999f, 9999f);

	/// <summary>
	/// Clears the canvas; the drawing spot's stamina was paid when the request was accepted.
	/// </summary>
	public void f_activate()
	{
		canvas = transform.Find("gui_canvas");
		foreach (Transform child in canvas)
		{
			Destroy(child.gameObject);
		}
		strokes = 0;
		draw_counter = draw_time;
	}

	void Update()
	{
		if (cs_main.gui_state != "crayon")
		{
			return;
		}
		if (Input.GetKey("mouse 0"))
		{
			Vector2 local_pos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), Input.mousePosition, null, out local_pos);
			// A new dot only every 4 units, and only inside the paper.
			if (Mathf.Abs(local_pos.x) < canvas_size.x / 2f && Mathf.Abs(local_pos.y) < canvas_size.y / 2f && Vector3.Distance(local_pos, last_pos) > 4f)
			{
				GameObject dot = Instantiate(pf_crayon_dot);
				dot.transform.SetParent(canvas, false);
				dot.GetComponent<RectTransform>().anchoredPosition = local_pos;
				last_pos = local_pos;
				strokes++;
			}
		}
		draw_counter -= Time.deltaTime;
		if (draw_counter <= 0f || Input.GetKeyDown("return"))
		{
			f_crayon_end();
		}
	}

	/// <summary>
	/// Saves the picture, then gives arts +3 when anything was drawn.
	/// </summary>
	private void f_crayon_end()
	{
		int tw = (int)canvas_size.x;
		int th = (int)canvas_size.y;
		RenderTexture capture_tex = new RenderTexture(tw, th, 24, RenderTextureFormat.Default);
		camera_crayon.targetTexture = capture_tex;
		Texture2D draw_tex = new Texture2D(tw, th, TextureFormat.RGB24, false);
		camera_crayon.Render();
		RenderTexture.active = capture_tex;
		draw_tex.ReadPixels(new Rect(0, 0, tw, th), 0, 0);
		camera_crayon.targetTexture = null;
		RenderTexture.active = null;
		capture_tex.Release();
		Destroy(capture_tex);
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "sc3d_draw.png"), draw_tex.EncodeToPNG());
		Destroy(draw_tex);

		cs_main.f_spot_release();
		cs_main.gui_state = "none";
		gameObject.SetActive(false);
		cs_message.f_gui_announce("victory", 1);
		if (strokes > 0)
		{
			cs_main.f_skill_effect("arts", 3);
		}
	}
}
