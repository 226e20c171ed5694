/*
 * Checks the phone's camera and the desk drawing in the apartment. Each test calls the phone's
 * button methods directly once open_phone has shown it. A saved photo is checked three ways: its
 * id in player.photo, an item 90900/0/n in the bag, and a file sc3d_scrNN.png under data_path.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The phone's camera and photos, and the drawing asked for at the home desk.
public class PhoneTests : GameTest
{
	// The phone as its toolbar button opens it: shown, then f_appear.
	public static cs_phone open_phone()
	{
		GameObject phone = cs_main.gui_ref.transform.Find("gui_phone").gameObject;
		phone.SetActive(true);
		phone.GetComponent<cs_phone>().f_appear();
		return phone.GetComponent<cs_phone>();
	}

	[Fact]
	public void the_phone_zooms_and_keeps_a_photo_and_a_selfie_as_items_with_their_files()
	{
		Rig.start("scene_apart");
		cs_phone phone = open_phone();
		Assert.Equal("phone", cs_main.gui_state);
		Assert.True(phone.pbtns.activeSelf);
		phone.f_camera_btn();
		phone.f_change_zoom();
		// After 0.6 seconds the zoom change has finished and the button reads X 2.
		Engine.Run(seconds(0.6f));
		Assert.Equal("zoom\nX 2", Hand.text("gui_phone/pbtn_zoom"));
		// Taking a photo shows the render texture and the save button, and saving stores photo 1.
		phone.f_take_photo();
		Assert.True(phone.phone_rendertex.activeSelf && phone.pbtn_save.activeSelf);
		phone.f_save_photo();
		// A selfie switches to phone_selfie, and its save stores photo 2 and its file.
		phone.f_selfie();
		Assert.Equal("phone_selfie", cs_main.gui_state);
		Engine.Run(seconds(0.6f));
		phone.f_take_photo();
		phone.f_save_photo();

		Assert.Equal(new[] { "1", "2" }, cs_main.player.photo);
		Assert.Contains("90900/0/1", cs_main.storage.inventory);
		Assert.Contains("90900/0/2", cs_main.storage.inventory);
		Assert.True(File.Exists(Path.Combine(data_path, "sc3d_scr01.png")) && File.Exists(Path.Combine(data_path, "sc3d_scr02.png")));
	}

	[Fact]
	public void a_selfie_needs_room_and_a_photo_needs_a_place_in_the_album_and_in_the_bag()
	{
		Rig.start("scene_apart");
		cs_phone phone = open_phone();
		phone.f_camera_btn();
		GameObject player = GameObject.Find("obj_player");
		// A box collider half a unit in front of the player's head blocks the selfie, leaving the
		// phone in phone_zoom.
		Build.obj("wall", null, player.GetComponent<cs_body>().head_bone.position + player.transform.forward * 0.5f, typeof(BoxCollider));
		phone.f_selfie();
		Assert.Equal("There is no room here.", Hand.text("gui_message/gui_text"));
		Assert.Equal("phone_zoom", cs_main.gui_state);

		Engine.Run(seconds(0.6f));
		phone.f_take_photo();
		// Five ids fill the album, so saving is refused. With one removed, 20 full bag cells
		// refuse it instead, and no file is written either time.
		cs_main.player.photo.AddRange(new[] { "1", "2", "3", "4", "5" });
		phone.f_save_photo();
		Assert.Equal("The photo album is full.", Hand.text("gui_message/gui_text"));
		cs_main.player.photo.Remove("3");
		for(int i = 0; i < 20; i++) cs_main.storage.inventory[i] = "31002";
		phone.f_save_photo();
		Assert.Equal("Your bag is full.", Hand.text("gui_message/gui_text"));
		Assert.Equal(4, cs_main.player.photo.Count);
		Assert.Empty(Directory.GetFiles(data_path, "sc3d_scr*"));
	}

	[Fact]
	public void a_drawing_asked_for_at_the_desk_is_drawn_saved_shown_and_deleted()
	{
		Rig.start("scene_apart");
		GameObject desk = GameObject.Find("trigger_desk");
		Engine.Send(GameObject.Find("obj_player"), "OnTriggerEnter", desk.GetComponent<Collider>());
		desk.transform.Find("trigger_menu/obj_draw").GetComponent<cs_trigger_menu>().f_trigger_action();
		// The draw request costs 10 stamina and gives arts, and accepting opens crayon with
		// stamina going from 100 to 90.
		Assert.Equal("Draw a picture?\nStamina : -10\nArts", Hand.text("gui_req/gui_text"));
		cs_main.gui_ref.GetComponent<cs_main>().f_req_yes();
		Assert.Equal("crayon", cs_main.gui_state);
		Assert.Equal(90, cs_main.player.stamina);

		// The mouse is held while it moves from x 0 to 40 in steps of 10, giving five frames and
		// five strokes under gui_canvas.
		Input.SetKey("mouse 0", true);
		for(int x = 0; x < 50; x += 10)
		{
			Input.mousePosition = new Vector3(x, 0, 0);
			Engine.Frame();
		}
		Input.SetKey("mouse 0", false);
		Assert.Equal(5, cs_main.gui_ref.transform.Find("gui_btns/gui_crayon/gui_canvas").childCount);
		// Return saves sc3d_draw.png, closes crayon and raises skills[0] to 3.
		Input.SetKey("return", true);
		Engine.Frame();
		string file = Path.Combine(data_path, "sc3d_draw.png");
		Assert.True(File.Exists(file));
		Assert.Equal("none", cs_main.gui_state);
		Assert.Equal(3, cs_main.player.skills[0]);

		GameObject drawing = cs_main.gui_ref.transform.Find("gui_drawing").gameObject;
		drawing.SetActive(true);
		// Loading the saved drawing gives a texture 512 wide, and f_delete then removes the file.
		drawing.GetComponent<cs_img_load>().f_load();
		Assert.Equal(512, drawing.GetComponent<RawImage>().texture.width);
		drawing.GetComponent<cs_img_load>().f_delete();
		Assert.False(File.Exists(file));
	}
}
