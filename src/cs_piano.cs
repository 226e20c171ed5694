using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The piano on cs_main.gui_piano. Once gui_state is "piano" while the panel is shown, a tune of
/// dots falls to the line at y 0 of this panel: the player's columns 1..8 (keys a s d f g h j k)
/// on the left, and with a partner (not the pillow) her columns 9..16 on the right, which she
/// plays herself. A player dot pressed within 64 of the line is a hit. "pianotest" is free play
/// without dots that closes after five quiet seconds.
/// </summary>
public class cs_piano : MonoBehaviour
{
	public GameObject pf_kiss_dot;
	// One note per key, columns 1..8 (a partner column plays the same note as column - 8).
	public AudioClip[] piano_notes = new AudioClip[0];
	public int dots_total = 24;
	private string[] piano_keys = { "a", "s", "d", "f", "g", "h", "j", "k" };
	private List<GameObject> dots = new List<GameObject>();
	private int dots_miss;
	private bool piano_active;
	private float test_counter;

	/// <summary>
	/// Plays the column's note, and chara taps it: columns 1..4 with the left hand, 5..8 with the
	/// right (9..16 likewise).
	/// </summary>
	public void f_piano_key(GameObject chara, int column)
	{
		int key = (column - 1) % 8;
		if (key < piano_notes.Length)
		{
			GetComponent<AudioSource>().PlayOneShot(piano_notes[key], 1f);
		}
		if (chara != null)
		{
			cs_customize chara_cust = chara.GetComponent<cs_customize>();
			if (key < 4) { chara_cust.StartCoroutine(chara_cust.f_piano_left()); }
			else { chara_cust.StartCoroutine(chara_cust.f_piano_right()); }
		}
	}

	public void f_miss_dot()
	{
		dots_miss++;
	}

	public void f_piano_test()
	{
		gameObject.SetActive(true);
		cs_main.gui_state = "pianotest";
		test_counter = 5f;
	}

	void Update()
	{
		if (cs_main.gui_state == "piano" && !piano_active)
		{
			StartCoroutine(f_piano());
		}
		if (cs_main.gui_state != "piano" && cs_main.gui_state != "pianotest")
		{
			return;
		}
		for (int i = 0; i < piano_keys.Length; i++)
		{
			if (Input.GetKeyDown(piano_keys[i]))
			{
				f_key_press(i + 1);
			}
		}
		if (cs_main.gui_state == "pianotest")
		{
			test_counter -= Time.deltaTime;
			if (test_counter <= 0f)
			{
				cs_main.gui_state = "none";
				gameObject.SetActive(false);
			}
		}
	}

	private void f_key_press(int column)
	{
		test_counter = 5f;
		f_piano_key(cs_main.gui_ref.GetComponent<cs_main>().obj_player, column);
		cs_kiss_dot hit_dot = cs_gui_kiss.f_dot_find(dots, column);
		if (hit_dot != null)
		{
			hit_dot.f_catch();
		}
	}

	private void f_dot_spawn(int column)
	{
		cs_gui_kiss.f_dot_new(pf_kiss_dot, transform, dots, column, -560f + 64f * column + (column > 8 ? 64f : 0f));
	}

	/// <summary>
	/// Plays the tune, then gives arts (and intimacy with a partner or the pillow) of 0..3 by the
	/// share of player dots not missed.
	/// </summary>
	private IEnumerator f_piano()
	{
		piano_active = true;
		dots_miss = 0;
		bool duet = cs_main.player.gfref != 0 && cs_main.player.gfref != 8 && cs_main.gui_ref.GetComponent<cs_main>().obj_chara != null;
		for (int i = 0; i < dots_total && cs_main.gui_state == "piano"; i++)
		{
			f_dot_spawn(Random.Range(1, 9));
			if (duet)
			{
				f_dot_spawn(Random.Range(9, 17));
			}
			yield return new WaitForSeconds(0.5f);
		}
		while (cs_main.gui_state == "piano" && dots.Exists(d => d != null))
		{
			yield return null;
		}
		if (cs_main.gui_state == "piano")
		{
			int gain = Mathf.FloorToInt(3f * (dots_total - dots_miss) / dots_total);
			cs_main.f_spot_release();
			cs_main.gui_state = gain > 0 ? "none" : "announce";
			if (gain > 0) { cs_message.f_gui_announce("victory", 1); } else { cs_message.f_gui_announce("defeat", 0); }
			cs_main.f_skill_effect("arts", gain);
			cs_main.f_intimacy_effect(gain);
		}
		cs_gui_kiss.f_dots_clear(dots);
		piano_active = false;
		gameObject.SetActive(false);
	}
}
