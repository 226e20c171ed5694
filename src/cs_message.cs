using System.Collections;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

// Texts of the game from xml_system, and the message, banner and request windows of gui_main.
public static class cs_message
{
	// Only the newest message hides its window.
	static int message_id;

	// Text of a key in the current language. English is used when the language lacks the key,
	// and "error" when the key does not exist.
	public static string f_gui_string(string key)
	{
		string path = "index/item[uid='" + key + "']";
		XmlNode node = null;

		if(cs_main.sett.lang != "en")
		{
			node = cs_main.xml_system.SelectSingleNode(path + "/" + cs_main.sett.lang + "/text");
		}
		if(node == null)
		{
			node = cs_main.xml_system.SelectSingleNode(path + "/text");
		}
		if(node == null)
		{
			return "error";
		}
		return node.InnerText;
	}

	// The argument fills the {0} of the text.
	public static string f_gui_string(string key, string arg)
	{
		return string.Format(f_gui_string(key), arg);
	}

	public static void f_gui_message(string key)
	{
		f_message_show(f_gui_string(key));
	}

	public static void f_gui_message(string key, string arg)
	{
		f_message_show(f_gui_string(key, arg));
	}

	// Shows the message window for 3 seconds. An NPC set in npc_spot is named as the speaker.
	static void f_message_show(string text)
	{
		if(cs_main.npc_spot != null && cs_main.npc_spot.GetComponentInParent<cs_npc>() != null)
		{
			text = cs_main.npc_spot.GetComponentInParent<cs_npc>().npc_name + " : " + text;
		}

		Transform gui_message = cs_main.gui_ref.transform.Find("gui_message");
		gui_message.Find("gui_text").GetComponent<Text>().text = text;
		gui_message.gameObject.SetActive(true);

		// The free walk state becomes "message" while the window is up.
		if(cs_main.gui_state == "none")
		{
			cs_main.gui_state = "message";
		}
		message_id++;
		cs_main.gui_ref.GetComponent<cs_main>().StartCoroutine(f_message_hide(message_id));
	}

	static IEnumerator f_message_hide(int id)
	{
		yield return new WaitForSeconds(3f);
		if(id == message_id)
		{
			cs_main.gui_ref.transform.Find("gui_message").gameObject.SetActive(false);
			if(cs_main.gui_state == "message")
			{
				cs_main.gui_state = "none";
			}
		}
	}

	// Large banner: kind 1 slides in and out, kind 0 stays in the centre.
	public static void f_gui_announce(string key, int kind)
	{
		Transform gui_announce = cs_main.gui_ref.transform.Find("gui_announce");
		gui_announce.gameObject.SetActive(true);
		gui_announce.GetComponent<cs_announce>().gui_text.GetComponent<Text>().text = f_gui_string(key).ToUpper();
		gui_announce.GetComponent<cs_announce>().f_activate(kind);
	}

	// Request window: kind 1 has only an OK button, kind 2 asks yes or no. The buttons call
	// cs_main.f_req_yes and f_req_no, which act on cs_main.req_action.
	public static void f_gui_req(string key, int kind)
	{
		f_req_show(f_gui_string(key), kind);
	}

	// Asks to start an activity, with its stamina cost and the skills it trains. skill2, or both
	// skills of a job that trains none, may be null.
	public static void f_event_req(string key, int stamina, string skill1, string skill2)
	{
		string text = f_gui_string(key) + "\n" + f_gui_string("stamina") + " : -" + stamina + (skill1 == null ? string.Empty : "\n" + f_gui_string(skill1));
		if(skill2 != null)
		{
			text += ", " + f_gui_string(skill2);
		}
		f_req_show(text, 2);
	}

	static void f_req_show(string text, int kind)
	{
		Transform gui_req = cs_main.gui_ref.transform.Find("gui_req");
		gui_req.Find("gui_text").GetComponent<Text>().text = text;
		gui_req.Find("btn_ok").gameObject.SetActive(kind == 1);
		gui_req.Find("btn_yes").gameObject.SetActive(kind == 2);
		gui_req.Find("btn_no").gameObject.SetActive(kind == 2);
		gui_req.gameObject.SetActive(true);
	}
}
