/*
 * Moves the minigame character up and down in UI space and reports its hits. f_action sets a jump
 * impulse that decays by 60 per second, Update adds gravity and jump into velocity, which is used
 * directly as the clamped y position, and trigger contacts call back into cs_flappy_game.
 */
using UnityEngine;

public class cs_flappy_char : MonoBehaviour {
	public GameObject pf_game;
	public float velocity;
	float jump;
	float gravity = -7.0f;
	RectTransform rect;

	void Start() {
		rect = GetComponent<RectTransform>();
	}
	
	public void f_action() {
		jump = 25.0f;
	}

	void Update() {
		if (jump > 0) {
			jump -= 1.0f * Time.deltaTime * 60;
		}

		velocity += gravity * 8.0f * Time.deltaTime;
		velocity += jump * 10.0f * Time.deltaTime;
		velocity = Mathf.Clamp(velocity, -61.5f, 78.0f);
		rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, velocity);
	}
	
	private void OnTriggerEnter(Collider other) {
		if (other.gameObject.name == "col_top" || other.gameObject.name == "col_bottom") {
			pf_game.GetComponent<cs_flappy_game>().f_game_over();
		} else if (other.gameObject.name == "col_score") {
			other.gameObject.SetActive(false);
			pf_game.GetComponent<cs_flappy_game>().f_game_score();
		}
	}
}
