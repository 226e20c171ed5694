using UnityEngine;
using UnityEngine.UI;

// The game over and game end panel (cs_loader.gui_game_end).
public class cs_game_end : MonoBehaviour
{
	private int photo_counter;

	// The portrait fades in over the given number of frames; 0 shows it at once.
	public void f_reset(int counter)
	{
		photo_counter = counter;
		RawImage photo = transform.Find("game_over/gui_photo").GetComponent<RawImage>();
		Color c = photo.color;
		c.a = counter > 0 ? 0f : 1f;
		photo.color = c;
	}

	void Update()
	{
		if(photo_counter > 0)
		{
			photo_counter--;
			RawImage photo = transform.Find("game_over/gui_photo").GetComponent<RawImage>();
			Color c = photo.color;
			// 0.05 a frame, so 20 frames reach full alpha.
			c.a += 0.05f;
			photo.color = c;
		}
	}
}
