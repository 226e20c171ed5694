/*
 * Drives a phone-shaped UI panel and a second camera used to take in-game photos. f_appear resets
 * the panel and fades it in. f_camera_btn centres and tilts the panel, then aims camera_phone at
 * an 854x480 render texture for a live view. f_take_photo renders a 1280x720 shot into save_photo
 * and freezes the live view into save_scr; f_save_photo then writes that shot as a PNG and records
 * a numbered slot in the player's photo list. Update eases the rotation, steps the fade and flash
 * alphas and rewrites the zoom label each frame, while phone_cooldown and cam_update gate when a
 * shot may be taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class cs_phone : MonoBehaviour 
{

//REFS
public GameObject gui_main;
public GameObject camera_phone;
public GameObject phone_blur;
public GameObject phone_rendertex;
public GameObject phone_screen;
public GameObject phone_frame;
public GameObject phone_overlay;
public GameObject pbtns;
public GameObject pbtn_snap;
public GameObject pbtn_selfie;
public GameObject pbtn_delete;
public GameObject pbtn_zoom;
public GameObject pbtn_save;

public Sprite spr_white;
public Sprite spr_screen;

//VARS
public int phone_cooldown;

//HIDDEN
private RenderTexture render_tex;
/// <summary>
/// Frozen 854x480 copy of the live view shown on phone_rendertex after a shot; recreated on every
/// f_camera_btn and destroyed by f_pcamera_disable.
/// </summary>
private Texture2D save_scr;
/// <summary>
/// Full-size shot that f_save_photo encodes; it stays null until a photo is taken and is destroyed
/// again by f_cam_resume.
/// </summary>
private Texture2D save_photo;
/// <summary>
/// Update eases rot_current toward rot_target: 0 keeps the panel upright, 90 turns it sideways for
/// camera mode.
/// </summary>
private float rot_target;
private float rot_current;
/// <summary>
/// Frames left in the fade-in; 20 steps of 0.05 take the alpha from 0 to 1.
/// </summary>
private int phone_counter;
/// <summary>
/// True while the live view runs; f_take_photo only fires while it is true, so a second shot needs
/// f_cam_resume first.
/// </summary>
private bool cam_update;

/// <summary>
/// Holds phone_cooldown at 1 for half a second, during which f_take_photo returns at once.
/// </summary>
IEnumerator f_phone_cooldown ()
	{
	phone_cooldown = 1;
	yield return new WaitForSeconds (0.5f);
	phone_cooldown = 0;
	}

/// <summary>
/// Pins the panel to the top-left anchor, hides every camera button, shuts the phone camera down
/// and sets the main field of view back to 30.
/// </summary>
public void f_phone_reset ()
	{
	//set menu location
	RectTransform rtransform = GetComponent<RectTransform>();
	rtransform.anchorMin = new Vector2 (0,1);
	rtransform.anchorMax = new Vector2 (0,1);
	rtransform.anchoredPosition = new Vector2 (474,-822);
	
	cs_main.gui_state = "phone";
	
	pbtns.SetActive (true);
	pbtn_delete.SetActive (false);
	pbtn_zoom.SetActive (false);
	pbtn_snap.SetActive (false);
	pbtn_selfie.SetActive (false);
	pbtn_save.SetActive (false);
	
	cs_main.gui_ref.GetComponent<cs_main>().f_weekday_update();
	if (cs_main.mobile == true) 
		{
		Transform tmp_cont = (pbtns.transform.Find("gui_pbtn_controls"));
		if (tmp_cont != null)
			{tmp_cont.gameObject.SetActive (false);}
		}
	
	rot_target = 0;
	cs_main.gui_ref.GetComponent<cs_main>().gui_btns.SetActive (false);
	
	// This releases render_tex, so the next f_camera_btn builds a fresh one.
	f_pcamera_disable ();
	phone_screen.SetActive (true);
	phone_blur.SetActive (false);
	phone_screen.GetComponent<Image>().sprite = spr_screen;
	phone_screen.GetComponent<Image>().color = Color.white;
	
	phone_overlay.GetComponent<Image>().sprite = spr_white;
	Color tempc = phone_overlay.GetComponent<Image>().color;
	// A zero alpha keeps the flash overlay invisible until the next shot.
	tempc.a = 0f;
	phone_overlay.GetComponent<Image>().color = tempc;
	
	Camera.main.GetComponent<Camera>().fieldOfView = 30f;
	}

public void f_pcamera_disable ()
	{
	cam_update = false;

	phone_rendertex.SetActive (false);
	camera_phone.SetActive (false);
	// The target is cleared before render_tex is released, so the camera never renders into a
	// freed texture.
	camera_phone.GetComponent<Camera>().targetTexture = null;

	if (render_tex != null)
		{
		render_tex.Release();
		Destroy (render_tex);
		}
	
	Destroy (save_scr);
	}
	
/// <summary>
/// These three buttons share one pattern: set gui_state to "phone_settings", hide the phone buttons
/// and open a named panel through cs_gui_btns.f_activate.
/// </summary>
public void f_controls_btn ()
	{
	cs_main.gui_state = "phone_settings";
	pbtns.SetActive (false);
	cs_main.gui_ref.GetComponent<cs_main>().gui_btns.GetComponent<cs_gui_btns>().f_activate ("gui_controls");
	}

public void f_updates_btn ()
	{
	cs_main.gui_state = "phone_settings";
	pbtns.SetActive (false);
	cs_main.gui_ref.GetComponent<cs_main>().gui_btns.GetComponent<cs_gui_btns>().f_activate ("pc_screen");
	}
	
public void f_settings_btn ()
	{
	cs_main.gui_state = "phone_settings";
	pbtns.SetActive (false);
	cs_main.gui_ref.GetComponent<cs_main>().gui_btns.GetComponent<cs_gui_btns>().f_activate ("phone_settings");
	}
	
public void f_quit_btn ()
	{
	cs_main.req_action = "quitreq";
	cs_message.f_gui_req ("quitreq",2);
	}

/// <summary>
/// Toggles the main camera between two fields of view: 30 becomes 10, and 10 (anything below 20)
/// becomes 30.
/// </summary>
public void f_change_zoom ()
	{
	float fov = Camera.main.GetComponent<Camera>().fieldOfView;
	if (fov < 20f) 
		{Camera.main.GetComponent<Camera>().fieldOfView = 30f;}
	else
		{Camera.main.GetComponent<Camera>().fieldOfView = 10f;}
	}
	
public void f_camera_btn ()
	{
	RectTransform rtransform = GetComponent<RectTransform>();
	rtransform.anchorMin = new Vector2 (0.5f,0.5f);
	rtransform.anchorMax = new Vector2 (0.5f,0.5f);
	rtransform.anchoredPosition = new Vector2 (0,0);
	
	// Snap is shown fully opaque and selfie dimmed to 0.3 alpha, marking photo mode as the one
	// selected.
	pbtn_snap.GetComponent<Image>().color = Color.white;
	Color tempc = pbtn_selfie.GetComponent<Image>().color;
	tempc.a = 0.3f;
	pbtn_selfie.GetComponent<Image>().color = tempc;
	
	pbtn_delete.SetActive (false);
	pbtn_zoom.SetActive (true);
	pbtn_snap.SetActive (true);
	pbtn_selfie.SetActive (true);
	pbtn_save.SetActive (false);
	cs_main.gui_state = "phone_zoom";
	
	// The cooldown keeps the input that opened the camera from also taking a shot.
	StartCoroutine (f_phone_cooldown());
	rot_target = 90;
	pbtns.SetActive (false);
	Camera.main.GetComponent<cs_camera>().f_phone_zoom ("photo");
	
	//RENDER QUALITY
	if (render_tex == null)
		{
		// render_tex survives between calls and is only built when missing; ARGBHalf is the
		// fallback when the default format is unsupported.
		if (SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.Default))
			{render_tex = new RenderTexture (854,480,24, RenderTextureFormat.Default);}	
		else
			{render_tex = new RenderTexture (854,480,24, RenderTextureFormat.ARGBHalf);}	
		render_tex.antiAliasing = 4;
		}	
	
	if (save_scr != null)
		{Destroy (save_scr);}
	
	save_scr = new Texture2D (854,480, TextureFormat.RGB24, false);
	
	camera_phone.transform.rotation = Camera.main.transform.rotation;
	
	if (cs_chara.behavior == "ufo")
		{cs_chara.behavior = "follow";}
		
	// Live view: the frozen preview and the screen are hidden and the blur shown, and cam_update
	// lets f_take_photo proceed.
	camera_phone.GetComponent<Camera>().targetTexture = render_tex;
	phone_rendertex.SetActive (false);
	phone_screen.SetActive (false);
	phone_blur.SetActive (true);
	cam_update = true; 
	}
	
public void f_selfie ()
	{
	// From phone_zoom this switches to selfie unless f_player_space_forward reports true, which
	// shows "poslock" instead; any other state, including phone_selfie, falls back to f_camera_btn
	// and so returns to photo mode.
	if (cs_main.gui_state == "phone_zoom")
		{
		if (cs_main.gui_ref.GetComponent<cs_main>().f_player_space_forward() == true)
			{
			cs_message.f_gui_message ("poslock");
			return;
			}
		pbtn_selfie.GetComponent<Image>().color = Color.white;
		pbtn_snap.GetComponent<Image>().color = Color.white;
		cs_main.gui_state = "phone_selfie";
		Camera.main.GetComponent<cs_camera>().f_phone_zoom ("selfie");
		}
	else
		{f_camera_btn();}
	}
	
/// <summary>
/// Brings back the live view after a shot: save_photo is dropped, the frozen preview hidden and the
/// photo buttons restored.
/// </summary>
public void f_cam_resume ()
	{
	cam_update = true;
	Destroy (save_photo);
	pbtn_delete.SetActive (false);
	pbtn_zoom.SetActive (true);
	pbtn_snap.SetActive (true);
	pbtn_selfie.SetActive (true);
	pbtn_save.SetActive (false);
	phone_rendertex.SetActive (false);
	phone_screen.SetActive (false);
	}
	
public void f_save_photo ()
	{
	// Nothing to save unless f_take_photo has filled save_photo since the last resume.
	if (save_photo == null)
		{return;}
		
	//FIND EMPTY PHOTO
	string save_id = "90900/0/1"; //invid/main slot/sub slot
	// Takes the lowest number not yet in the photo list; with "1" and "2" stored, the loop stops
	// at 3 and save_id becomes "90900/0/3".
	int cap_photo = 1;
	while (cs_main.player.photo.IndexOf (cap_photo.ToString()) > -1)
		{
		cap_photo ++;
		save_id = "90900/0/" + cap_photo.ToString();
		}
		
	//CHECK IF FULL (MAX 5)
	if (cap_photo > 5)
		{
		cs_message.f_gui_message ("photofull");
		return;
		}
	
	//CHECK EMPTY INVENTORY SLOT
	if (cs_gui_inv.f_find_empty(save_id) == -1)
		{
		cs_message.f_gui_message ("invfull");
		return;
		}
		
	//DISABLE CAM+SAVE PICTURE	
	cs_main.player.photo.Add (cap_photo.ToString());
	byte[] bytes = save_photo.EncodeToPNG();
	string filePath = Path.Combine(Application.persistentDataPath, "sc3d_scr0"+cap_photo.ToString()+".png");
	File.WriteAllBytes(filePath, bytes);
	
	// Points the camera back at the live texture before resuming, then starts a cooldown and
	// raises an alert for item "90900".
	camera_phone.GetComponent<Camera>().targetTexture = render_tex;
	f_cam_resume ();
	StartCoroutine (f_phone_cooldown());
	cs_alerter.obj_ref.GetComponent<cs_alerter>().f_alert("90900","item");
	}
	
/// <summary>
/// Renders a 640x320 off-screen frame from the phone camera's current pose and writes it under the
/// given file name. It destroys save_photo and leaves the camera's target null, so any unsaved shot
/// is lost and the live view has no target afterwards.
/// </summary>
public void f_save_preview (string preview_filename)
	{
	int tw = 640;
	int th = 320;
	RenderTexture capture_tex;
	if (SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.Default))
		{capture_tex = new RenderTexture (tw,th,24, RenderTextureFormat.Default);}	
	else
		{capture_tex = new RenderTexture (tw,th,24, RenderTextureFormat.ARGBHalf);}	
	capture_tex.antiAliasing = 4;
	camera_phone.GetComponent<Camera>().targetTexture = capture_tex;
	
	Destroy (save_photo);
	save_photo = new Texture2D (tw,th, TextureFormat.RGB24, false);
	camera_phone.GetComponent<Camera>().Render();
	RenderTexture.active = capture_tex;
	save_photo.ReadPixels(new Rect(0, 0, tw, th), 0, 0);
	camera_phone.GetComponent<Camera>().targetTexture = null;
	RenderTexture.active = null;
	capture_tex.Release();
	Destroy (capture_tex);
	
	//SAVE TO FILE
	byte[] bytes = save_photo.EncodeToPNG();
	string filePath = Path.Combine(Application.persistentDataPath, preview_filename);
	File.WriteAllBytes(filePath, bytes);
	Destroy (save_photo);

	}

public void f_take_photo ()
	{
	// Shots are refused while the cooldown from the last shot or from entering camera mode is
	// still running.
	if (phone_cooldown != 0) {return;}

	if (cs_main.gui_state == "phone_zoom" || cs_main.gui_state == "phone_selfie")
		{
		if (cam_update == true)
			{
			StartCoroutine (f_phone_cooldown());
			
			//FLASH BEHAVIOUR
			phone_overlay.SetActive (true);
			phone_overlay.GetComponent<Image>().sprite = spr_white;
			// The phone camera is set to the main field of view divided by 1.25, so 30 gives 24
			// and 10 gives 8.
			camera_phone.GetComponent<Camera>().fieldOfView = Camera.main.GetComponent<Camera>().fieldOfView/1.25f;
				
			Color tempc = phone_overlay.GetComponent<Image>().color;
			// The flash starts at 0.8 alpha; Update removes 0.05 per frame, which fades it out in
			// about 16 frames.
			tempc.a = 0.8f;
			phone_overlay.GetComponent<Image>().color = tempc;
			
			//CAMERA RENDER
			int tw = 1280;
			int th = 720;
			RenderTexture capture_tex;
			if (SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.Default))
				{capture_tex = new RenderTexture (tw,th,24, RenderTextureFormat.Default);}	
			else
				{capture_tex = new RenderTexture (tw,th,24, RenderTextureFormat.ARGBHalf);}	
			capture_tex.antiAliasing = 4;
			camera_phone.GetComponent<Camera>().targetTexture = capture_tex;
			
			// Each photo is read into a new texture, and the one save_photo held before is destroyed
			// first.
			Destroy (save_photo);
			save_photo = new Texture2D (tw,th, TextureFormat.RGB24, false);
			// Render must run while capture_tex is the camera target and before ReadPixels, which reads
			// from whichever RenderTexture is active at that moment.
			camera_phone.GetComponent<Camera>().Render();
			RenderTexture.active = capture_tex;
			save_photo.ReadPixels(new Rect(0, 0, tw, th), 0, 0);
			// The target and active texture are cleared before capture_tex is released and destroyed, so
			// neither still points at a freed texture.
			camera_phone.GetComponent<Camera>().targetTexture = null;
			RenderTexture.active = null;
			capture_tex.Release();
			Destroy (capture_tex);
			
			//FINAL RENDER
			camera_phone.GetComponent<Camera>().targetTexture = render_tex;
			// A second render into render_tex is read into save_scr; Apply uploads those pixels so
			// the RawImage shows the frozen frame.
			camera_phone.GetComponent<Camera>().Render();
			RenderTexture.active = render_tex;		
			save_scr.ReadPixels(new Rect(0, 0, 854, 480), 0, 0);
			save_scr.Apply();
			
			RenderTexture.active = null;
			phone_rendertex.GetComponent<RawImage>().texture = save_scr;
			
			phone_rendertex.SetActive (true);
			cs_sfx.f_gui_sfx ("sfx_camera");
			
			// With cam_update false the view stays frozen, and the buttons switch to save and
			// delete.
			cam_update = false;
			pbtn_snap.SetActive (false);
			pbtn_selfie.SetActive (false);
			pbtn_save.SetActive (true);
			pbtn_delete.SetActive (true);
			pbtn_zoom.SetActive (false);
			}
		}
	}
	
public void f_appear ()
	{
	// Resets the panel first, then sets the screen, frame and preview alpha to 0 so that Update
	// can fade them in.
	f_phone_reset();
	phone_counter = 20;
	
	//screen fade
	Color c = new Color (1,1,1,0.0f);
	phone_screen.GetComponent<Image>().color = c;
	phone_frame.GetComponent<Image>().color = c;
	phone_rendertex.GetComponent<RawImage>().color = c;
	}
	
void Update () 
	{
	// Each frame adds 0.05 alpha, so the fade takes 20 frames whatever the frame rate.
	if (phone_counter > 0)
		{
		phone_counter --;
		Color c = phone_screen.GetComponent<Image>().color;
		c.a += 0.05f;
		phone_screen.GetComponent<Image>().color = c;
		phone_frame.GetComponent<Image>().color = c;
		phone_rendertex.GetComponent<RawImage>().color = c;
		}
	
	// Each frame closes deltaTime*5 of the remaining gap, about 8% at 60 fps, so the turn slows as
	// it nears the target.
	rot_current = Mathf.Lerp(rot_current, rot_target, Time.deltaTime * 5f);
	GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, rot_current);
	
	if (cs_main.gui_state == "phone_zoom" || cs_main.gui_state == "phone_selfie")
		{
		//Overlay flash
		if (phone_overlay.activeInHierarchy == true)
			{
			if (phone_overlay.GetComponent<Image>().color.a > 0)
				{
				Color tempc = phone_overlay.GetComponent<Image>().color;
				tempc.a -= 0.05f;
				phone_overlay.GetComponent<Image>().color = tempc;
				}
			else
				{phone_overlay.SetActive (false);}
			}
		//zoom ui
		float zoom = Camera.main.GetComponent<Camera>().fieldOfView;
		zoom = zoom/2f - 5f;
		zoom = (20 - zoom)/10;
		zoom = Mathf.Round(zoom * 10f) / 10f;
		pbtn_zoom.GetComponent<Text>().text = "zoom\nX "+zoom.ToString(); 
		}
	}
	
}
