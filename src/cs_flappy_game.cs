/*
 * Runs a self-playing flappy minigame laid out in UI space. f_autoplay taps whenever the character
 * sinks below y -5 and restarts two seconds after a game over. It also switches the game object
 * off when cs_chara.sit_state is not 6 and phone is false. Update scrolls pairs of ground tiles,
 * cloud tiles and column rows to the left, wrapping each back to the right. cs_flappy_char reports
 * hits through f_game_over and f_game_score, and gameactive stops Start and OnEnable from starting
 * a second autoplay coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cs_flappy_game : MonoBehaviour {
	public bool gameover = true;
	bool gameactive;
	public float up_force;
	public float scroll_speed;
	int score;
	public GameObject game_over;
	public GameObject text_score;
	public GameObject character;
	public GameObject ground1;
	public GameObject ground2;
	public GameObject clouds1;
	public GameObject clouds2;
	public GameObject col_row1;
	public GameObject col_row2;
	public bool phone;

	/// <summary>
	/// Resets the score and the character, puts row 1 at x 240 and row 2 at x 580 with a random
	/// height from -15 to 14, and re-arms both score triggers, which the character disables as it
	/// passes them.
	/// </summary>
	public void f_game_start() {
		score = 0;
		text_score.GetComponent<TextMeshProUGUI>().text = "SCORE : " + score.ToString();
		gameover = false;
		game_over.SetActive(false);
		character.GetComponent<RectTransform>().anchoredPosition = new Vector2(-64, 0);
		character.GetComponent<cs_flappy_char>().velocity = 0;
		col_row1.GetComponent<RectTransform>().anchoredPosition = new Vector2(240.0f, 0.0f);
		col_row1.transform.Find("col_score").gameObject.SetActive(true);
		col_row2.GetComponent<RectTransform>().anchoredPosition = new Vector2(580.0f, UnityEngine.Random.Range(-15, 15));
		col_row2.transform.Find("col_score").gameObject.SetActive(true);
	}

	/// <summary>
	/// On the first enable OnEnable runs before Start and sets gameactive, so this call is skipped.
	/// It only initializes if OnEnable did not.
	/// </summary>
	private void Start() {
		if (!gameactive) {
			f_initialize();
		}
	}

	private void OnEnable() {
		if (!gameactive) {
			f_initialize();
		}
	}

	private void f_initialize() {
		gameactive = true;
		f_game_start();
		StartCoroutine(f_autoplay());
	}

	public void f_game_over() {
		gameover = true;
		game_over.SetActive(true);
	}
	
	public void f_game_score() {
		score += 1;
		text_score.GetComponent<TextMeshProUGUI>().text = "SCORE : " + score.ToString();
	}

	/// <summary>
	/// Taps are ignored once the game is over, and the tap sound plays only when phone is false.
	/// </summary>
	public void f_game_action() {
		if (!gameover) {
			character.GetComponent<cs_flappy_char>().f_action();

			if (!phone) {
				GetComponent<AudioSource> ().Play ();
			}
		}
	}

	/// <summary>
	/// The exit condition is checked once per pass. During play each pass waits 0.2 to 0.3 s and
	/// then taps if y is below -5, which keeps the character near the middle. After a game over it
	/// waits 2 s and restarts. gameactive is cleared before SetActive(false) so the next OnEnable
	/// initializes again; deactivation also stops this coroutine.
	/// </summary>
	IEnumerator f_autoplay() {
		while (true) {
			if (cs_chara.sit_state != 6 && !phone) {
				gameactive = false;
				gameObject.SetActive(false);
				yield break;
			}

			if (!gameover) {
				var random_wait = UnityEngine.Random.Range(0.2f, 0.3f);
				yield return new WaitForSeconds(random_wait);
				if (character.GetComponent<RectTransform>().anchoredPosition.y < -5.0f) {
					f_game_action();
				}
			} else {
				yield return new WaitForSeconds(2.0f);
				f_game_start();
			}
		}
	}

	void Update() {
		if (!gameover) {
			// Ground moves at scroll_speed * 50 units per second, and a tile that reaches x -320
			// jumps to +320, so the two tiles cycle through a 640-unit span.
			ground1.GetComponent<RectTransform>().anchoredPosition -= new Vector2(scroll_speed * Time.deltaTime * 50.0f, 0);
			ground2.GetComponent<RectTransform>().anchoredPosition -= new Vector2(scroll_speed * Time.deltaTime * 50.0f, 0);

			if (ground1.GetComponent<RectTransform>().anchoredPosition.x <= -320) {
				ground1.GetComponent<RectTransform>().anchoredPosition = new Vector2(320, ground1.GetComponent<RectTransform>().anchoredPosition.y);
			}
			if (ground2.GetComponent<RectTransform>().anchoredPosition.x <= -320) {
				ground2.GetComponent<RectTransform>().anchoredPosition = new Vector2(320, ground2.GetComponent<RectTransform>().anchoredPosition.y);
			}

			col_row1.GetComponent<RectTransform>().anchoredPosition -= new Vector2(scroll_speed * Time.deltaTime * 50.0f, 0);
			col_row2.GetComponent<RectTransform>().anchoredPosition -= new Vector2(scroll_speed * Time.deltaTime * 50.0f, 0);

			// A row past x -32 returns to x 580 with a new height from -18 to 17, because integer
			// Random.Range excludes its maximum. Its score trigger is re-armed there.
			if (col_row1.GetComponent<RectTransform>().anchoredPosition.x <= -32) {

				col_row1.GetComponent<RectTransform>().anchoredPosition = new Vector2(580.0f, UnityEngine.Random.Range(-18, 18));
				col_row1.transform.Find("col_score").gameObject.SetActive(true);
			}
			if (col_row2.GetComponent<RectTransform>().anchoredPosition.x <= -32) {
				col_row2.GetComponent<RectTransform>().anchoredPosition = new Vector2(580.0f, UnityEngine.Random.Range(-18, 18));
				col_row2.transform.Find("col_score").gameObject.SetActive(true);
			}
		}

		// Clouds scroll at 20 per unit of scroll_speed, 40% of the ground rate, and keep moving
		// after a game over.
		clouds1.GetComponent<RectTransform>().anchoredPosition -= new Vector2(scroll_speed * Time.deltaTime * 20.0f, 0);
		clouds2.GetComponent<RectTransform>().anchoredPosition -= new Vector2(scroll_speed * Time.deltaTime * 20.0f, 0);

		if (clouds1.GetComponent<RectTransform>().anchoredPosition.x <= -320) {
			clouds1.GetComponent<RectTransform>().anchoredPosition = new Vector2(320, clouds1.GetComponent<RectTransform>().anchoredPosition.y);
		}
		if (clouds2.GetComponent<RectTransform>().anchoredPosition.x <= -320) {
			clouds2.GetComponent<RectTransform>().anchoredPosition = new Vector2(320, clouds2.GetComponent<RectTransform>().anchoredPosition.y);
		}
	}
}
