using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The kiss note game on cs_main.gui_kiss. It starts by itself once gui_state is "kiss" while the
/// panel is shown. Dots fall in four columns (keys left, down, up, right) to the line at y 0 of
/// this panel: a dot pressed there is a plus, a dot let through is a miss, and the grey ojama dot
/// (colour 1) the other way round. kiss_state 0 is the moment before the kiss, each plus moves it
/// on through the camera angles 1..9, a fourth miss breaks the kiss off at -1, and 10 is the end.
/// </summary>
public class cs_gui_kiss : MonoBehaviour
{
	public static int kiss_mode = 0;
	public static int kiss_state = 0;
	public static string pocky_kind = string.Empty;

	public GameObject pf_kiss_dot;
	public int dots_total = 16;
	private string[] dot_keys = { "left", "down", "up", "right" };
	private List<GameObject> dots = new List<GameObject>();
	private int dots_plus;
	private int dots_miss;
	private bool kiss_active;

	/// <summary>
	/// A dot let through is a miss unless it has the ojama colour.
	/// </summary>
	public bool f_check_dot(int column, int color)
	{
		return color != 1;
	}

	public void f_miss_dot()
	{
		dots_miss++;
		if (dots_miss > 3)
		{
			kiss_state = -1;
		}
	}

	public void f_plus_dot()
	{
		dots_plus++;
		if (kiss_state > 0)
		{
			kiss_state = Mathf.Clamp(1 + dots_plus * 8 / dots_total, 1, 9);
		}
	}

	void Update()
	{
		if (cs_main.gui_state != "kiss")
		{
			return;
		}
		if (!kiss_active)
		{
			StartCoroutine(f_kiss());
		}
		for (int i = 0; i < dot_keys.Length; i++)
		{
			if (Input.GetKeyDown(dot_keys[i]))
			{
				f_dot_press(i);
			}
		}
		// The bodies bend in while the kiss lasts and straighten when it breaks off.
		cs_body.kiss_angle_target = 0f;
		if (kiss_state > 0)
		{
			cs_body.kiss_angle_target = 10f;
		}
		cs_body.kiss_angle = Mathf.Lerp(cs_body.kiss_angle, cs_body.kiss_angle_target, Time.deltaTime * 3f);
		cs_body.kissp_angle = Mathf.Lerp(cs_body.kissp_angle, cs_body.kiss_angle_target / 2f, Time.deltaTime * 3f);
	}

	// The lowest falling dot of the column within 64 of the line is caught (the piano's too).
	public static cs_kiss_dot f_dot_find(List<GameObject> dots, int column)
	{
		cs_kiss_dot hit_dot = null;
		foreach (GameObject dot in dots)
		{
			if (dot != null)
			{
				cs_kiss_dot d = dot.GetComponent<cs_kiss_dot>();
				if (d.column == column && d.dot_state == 0 && Mathf.Abs(d.pos) < 64f && (hit_dot == null || d.pos < hit_dot.pos))
				{
					hit_dot = d;
				}
			}
		}
		return hit_dot;
	}

	// A new dot falls from the top of the panel in the column, at x (the piano's too).
	public static GameObject f_dot_new(GameObject pf_dot, Transform panel, List<GameObject> dots, int column, float x)
	{
		GameObject dot = Instantiate(pf_dot);
		dot.transform.SetParent(panel, false);
		dot.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 512f);
		dot.GetComponent<cs_kiss_dot>().column = column;
		dot.GetComponent<cs_kiss_dot>().speed = 4f;
		dot.GetComponent<cs_kiss_dot>().pos = 512f;
		dots.Add(dot);
		return dot;
	}

	// The dots left on the panel go (the piano's too).
	public static void f_dots_clear(List<GameObject> dots)
	{
		foreach (GameObject dot in dots)
		{
			if (dot != null) { Destroy(dot); }
		}
		dots.Clear();
	}

	private void f_dot_press(int column)
	{
		cs_kiss_dot hit_dot = f_dot_find(dots, column);
		if (hit_dot != null)
		{
			hit_dot.f_catch();
			if (hit_dot.color == 1) { f_miss_dot(); } else { f_plus_dot(); }
		}
	}

	private void f_dot_spawn(int column, int color)
	{
		GameObject dot = f_dot_new(pf_kiss_dot, transform, dots, column, -192f + 128f * column);
		if (color == 1)
		{
			dot.GetComponent<Image>().color = Color.gray;
		}
		dot.GetComponent<cs_kiss_dot>().color = color;
	}

	private IEnumerator f_kiss()
	{
		kiss_active = true;
		dots_plus = 0;
		dots_miss = 0;
		GameObject obj_player = cs_main.gui_ref.GetComponent<cs_main>().obj_player;
		GameObject obj_chara = cs_main.gui_ref.GetComponent<cs_main>().obj_chara;
		GameObject obj_hold = obj_player.GetComponent<cs_clothes>().obj_hold;
		// The pillow is hugged (3); on a bench the kiss is seated (1), on the ground 4, standing 0.
		// A pocky in the player's hand turns the standing kiss into 2.
		pocky_kind = string.Empty;
		if (cs_main.player.gfref == 8) { kiss_mode = 3; }
		else if (cs_body.sit_state == 1) { kiss_mode = 1; }
		else if (cs_body.sit_state == 11) { kiss_mode = 4; }
		else { kiss_mode = 0; }
		if ((kiss_mode == 0 || kiss_mode == 4) && obj_hold != null && obj_hold.name == "obj_pocky")
		{
			pocky_kind = cs_main.player.equip[8];
			if (kiss_mode == 0) { kiss_mode = 2; }
		}
		// A date already holds the kiss camera (lock 5); otherwise the kiss takes it and gives it
		// back at the end.
		bool on_date = cs_camera.camera_lock == 5;
		if (!on_date)
		{
			Camera.main.GetComponent<cs_camera>().f_camera_lock(5, null);
		}
		if (cs_main.player.gfref != 8 && obj_chara != null)
		{
			obj_chara.GetComponent<cs_customize>().f_emotion("kiss");
		}
		kiss_state = 0;
		yield return new WaitForSeconds(1f);
		kiss_state = 1;
		// One dot in five is an ojama dot.
		for (int i = 0; i < dots_total && kiss_state != -1 && cs_main.gui_state == "kiss"; i++)
		{
			int color = 0;
			if (Random.Range(0, 5) == 0) { color = 1; }
			f_dot_spawn(Random.Range(0, dot_keys.Length), color);
			yield return new WaitForSeconds(0.8f);
		}
		while (kiss_state != -1 && cs_main.gui_state == "kiss" && dots.Exists(d => d != null))
		{
			yield return null;
		}
		// A kiss stopped from outside (gui_state changed) gives nothing.
		if (cs_main.gui_state == "kiss")
		{
			bool kiss_win = kiss_state != -1;
			if (kiss_win) { kiss_state = 10; }
			else if (cs_main.player.gfref != 8 && obj_chara != null) { obj_chara.GetComponent<cs_customize>().f_emotion("kissangry"); }
			yield return new WaitForSeconds(2f);
			cs_main.kiss_counter = 0;
			cs_main.gui_state = on_date ? "date" : "none";
			if (kiss_win)
			{
				cs_main.f_intimacy_effect(5f);
			}
			else
			{
				cs_message.f_gui_message("baka");
				cs_main.f_intimacy_effect(-1f);
			}
			if (cs_main.player.gfref != 8 && obj_chara != null) { obj_chara.GetComponent<cs_customize>().f_emotion("std"); }
		}
		if (!on_date)
		{
			Camera.main.GetComponent<cs_camera>().f_camera_lock(0, null);
		}
		f_dots_clear(dots);
		kiss_state = 0;
		pocky_kind = string.Empty;
		cs_body.kiss_angle = 0f;
		cs_body.kissp_angle = 0f;
		cs_body.kiss_angle_target = 0f;
		kiss_active = false;
		gameObject.SetActive(false);
	}
}
