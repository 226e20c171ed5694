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

	void f_set_text(string path, string text)
	{
		transform.Find(path).GetComponent<Text>().text = text;
	}
}
