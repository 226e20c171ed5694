using UnityEngine;
using UnityEngine.UI;

// The settings panel (cs_gui_btns.gui_settings). Shows the values of cs_main.sett.
public class cs_settings : MonoBehaviour
{
	public void f_update_sett()
	{
		string[] aratio = {"native", "16:9", "2:1"};
		f_set_text("gui_header/gui_text", cs_message.f_gui_string("settings"));
		f_set_text("btn_lang/gui_text", cs_message.f_gui_string("language") + " : " + cs_main.sett.langfull);
		f_set_text("gui_music/gui_text", cs_message.f_gui_string("music") + " : " + (cs_main.sett.music == 1 ? "ON" : "OFF"));
		f_set_text("gui_sensitivity/gui_text", cs_message.f_gui_string("sensitivity") + " : " + cs_main.sett.sensitivity.ToString("f1"));
		f_set_text("gui_scroll/gui_text", cs_message.f_gui_string("scroll") + " : " + cs_main.sett.scroll.ToString("f1"));
		f_set_text("gui_aratio/gui_text", cs_message.f_gui_string("aratio") + " : " + aratio[cs_main.sett.aratio]);
	}

	// The buttons gui_music, gui_sensitivity, gui_scroll and gui_aratio pass their name. A click
	// steps the value to the next the panel shows (music on or off, 0.5 to 2.0, the three
	// ratios), round to the first after the last, and takes effect at once: the scene's music stops
	// or plays again, the view takes the ratio. The check button (f_sett_save) keeps it.
	public void f_sett_step(string button)
	{
		cs_sfx.f_gui_sfx("sfx_click");
		cs_main.class_sett sett = cs_main.sett;
		if(button == "gui_music")
		{
			sett.music = 1 - sett.music;
			GameObject obj_audio = GameObject.Find("obj_audio");
			if(obj_audio != null && sett.music == 0) obj_audio.GetComponent<AudioSource>().Stop();
			cs_sfx.f_resume_bgm();
		}
		else if(button == "gui_sensitivity") sett.sensitivity = sett.sensitivity >= 2f ? 0.5f : sett.sensitivity + 0.5f;
		else if(button == "gui_scroll") sett.scroll = sett.scroll >= 2f ? 0.5f : sett.scroll + 0.5f;
		else if(button == "gui_aratio")
		{
			sett.aratio = (sett.aratio + 1) % 3;
			Camera.main.GetComponent<cs_camera>().f_set_ratio();
		}
		f_update_sett();
	}

	void f_set_text(string path, string text)
	{
		transform.Find(path).GetComponent<Text>().text = text;
	}
}
