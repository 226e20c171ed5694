using UnityEngine;

// Character creator of the title screen, beside cs_gui_title. Keeps the look chosen for the
// player ([0], obj_player on obj_base) and the partner ([1], npc_girl on obj_base1).
public class cs_gui_create : MonoBehaviour
{
	public GameObject obj_base;
	public GameObject obj_player;
	public GameObject obj_base1;
	public GameObject npc_girl;

	string[] hair_array = new string[2];
	string[] hcolor_array = new string[2];
	string[] ecolor_array = new string[2];
	int[] eyes_array = new int[2];
	float[] bscale_array = new float[2];

	// Takes the looks from the new-game data of cs_main (player and custom partner girls[9]).
	public void f_array_reset()
	{
		hair_array = new string[] {cs_main.player.hair, cs_main.girls[9].hair};
		hcolor_array = new string[] {cs_main.player.hcolor, cs_main.girls[9].hcolor};
		ecolor_array = new string[] {cs_main.player.ecolor, cs_main.girls[9].ecolor};
		eyes_array = new int[] {cs_main.player.eyes, cs_main.girls[9].eyes};
		bscale_array = new float[] {cs_main.player.bscale, cs_main.girls[9].bscale};
	}

	// Dresses the preview body of index i (0 player, 1 partner) in its kept look.
	public void f_array_restore(int i)
	{
		cs_customize body = (i == 0 ? obj_player : npc_girl).GetComponent<cs_customize>();
		body.f_initialize();
		body.f_hair_type(hair_array[i]);
		body.f_hair_color(hcolor_array[i]);
		body.f_eyes_type(eyes_array[i]);
		body.f_eye_color(ecolor_array[i]);
		body.f_body_scale(bscale_array[i]);
	}

	// Shows the partner to create: the pillow in mode 1, otherwise the girl.
	public void f_active_chara(int mode)
	{
		GameObject gui_create_menu = GetComponent<cs_gui_title>().gui_create_menu;
		gui_create_menu.transform.Find("create_girl").gameObject.SetActive(mode != 1);
		gui_create_menu.transform.Find("create_pillow").gameObject.SetActive(mode == 1);
		obj_base1.transform.Find("npc_pillow").gameObject.SetActive(mode == 1);
		npc_girl.SetActive(mode != 1);
		if(mode != 1)
		{
			f_array_restore(1);
		}
	}
}
