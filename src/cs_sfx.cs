using UnityEngine;

// Sound effects on this object's AudioSource, event music on audio_bgm. The scene music is the
// AudioSource of the scene's "obj_audio".
public class cs_sfx : MonoBehaviour
{
	public static GameObject gui_sfx_ref;

	public AudioSource audio_bgm;

	// GUI sounds played by name.
	public AudioClip sfx_click, sfx_impact, sfx_prize, sfx_sq, sfx_camera, sfx_cash, sfx_beep3, sfx_bgmend, sfx_save;

	// Sounds that the bodies play on their own sources.
	public AudioClip sfx_bite, sfx_sip, sfx_splash, sfx_fsteps, sfx_fsteps1, sfx_fsteps2, sfx_swim, sfx_swim1, sfx_door, sfx_knock, sfx_tennis;

	// Event music.
	public AudioClip bgm_vr, bgm_fair, bgm_chase;

	void Start()
	{
		gui_sfx_ref = gameObject;
	}

	public static void f_gui_sfx(string name)
	{
		cs_sfx sfx = gui_sfx_ref.GetComponent<cs_sfx>();
		AudioClip clip = null;
		switch(name)
		{
			case "sfx_click": clip = sfx.sfx_click; break;
			case "sfx_impact": clip = sfx.sfx_impact; break;
			case "sfx_prize": clip = sfx.sfx_prize; break;
			case "sfx_sq": clip = sfx.sfx_sq; break;
			case "sfx_camera": clip = sfx.sfx_camera; break;
			case "sfx_cash": clip = sfx.sfx_cash; break;
			case "sfx_beep3": clip = sfx.sfx_beep3; break;
			case "sfx_bgmend": clip = sfx.sfx_bgmend; break;
			case "save": clip = sfx.sfx_save; break;
		}
		gui_sfx_ref.GetComponent<AudioSource>().PlayOneShot(clip, 1f);
	}

	// Stops the scene music and plays the event music, when music is on in the settings.
	public static void f_gui_bgm(string name)
	{
		cs_sfx sfx = gui_sfx_ref.GetComponent<cs_sfx>();
		GameObject obj_audio = GameObject.Find("obj_audio");
		if(obj_audio != null)
		{
			obj_audio.GetComponent<AudioSource>().Stop();
		}
		if(cs_main.sett.music != 1)
		{
			return;
		}
		if(name == "bgm_vr") sfx.audio_bgm.clip = sfx.bgm_vr;
		else if(name == "bgm_fair") sfx.audio_bgm.clip = sfx.bgm_fair;
		else if(name == "bgm_chase") sfx.audio_bgm.clip = sfx.bgm_chase;
		sfx.audio_bgm.volume = 1f;
		sfx.audio_bgm.Play();
	}

	public static void f_bgm_stop()
	{
		gui_sfx_ref.GetComponent<cs_sfx>().audio_bgm.Stop();
	}

	// Plays the scene music again, on the same terms as the loader.
	public static void f_resume_bgm()
	{
		GameObject obj_audio = GameObject.Find("obj_audio");
		if(obj_audio != null && cs_main.sett.music == 1 && cs_main.bgm == 1)
		{
			obj_audio.GetComponent<AudioSource>().Play();
		}
	}

	public static void f_bgm_volume(float v)
	{
		gui_sfx_ref.GetComponent<cs_sfx>().audio_bgm.volume = v;
	}
}
