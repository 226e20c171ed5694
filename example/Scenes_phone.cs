// The host's part for the phone, the saves and the drawing: the home desk whose menu asks for a
// drawing, the phone's game, and the panel that shows the saved drawing.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The desk, its chair's seat (tag_bench) with the partner's spot, and the menu's drawing spot
	// (10 stamina).
	public static void desk(Vector3 position)
	{
		GameObject desk = Build.obj("trigger_desk", Build.obj("obj_chair", Build.obj("obj_desk", null)), position);
		desk.tag = "tag_bench";
		Build.trigger(desk, Vector3.one);
		Build.obj("trigger_nspot", desk, position - Vector3.forward);
		menu(desk, "draw", 10);
	}

	// The phone's copy of the flappy game: its button shows it (SetActive True), it plays on while
	// shown, and a tap on it is f_game_action.
	public static void phone_game(GameObject phone)
	{
		flappy(phone).GetComponent<cs_flappy_game>().phone = true;
	}

	// gui_main/gui_drawing shows the saved drawing: its buttons call cs_img_load's f_load and f_delete.
	public static void drawing(GameObject gui_main)
	{
		Rig.ui(gui_main, "gui_drawing", typeof(RawImage), typeof(cs_img_load)).SetActive(false);
	}
}
