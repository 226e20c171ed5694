using System.IO;
using System.Xml.Serialization;
using UnityEngine;

// Saves and loads the game (slots 1 and 2), the settings and the purchases as XML files in
// Application.persistentDataPath.
public class cs_save : MonoBehaviour
{
	// What a save slot holds. The day data is part of the player.
	public class class_save
	{
		public cs_main.class_player player;
		public cs_main.class_girl[] girls;
		public cs_main.class_storage storage;
	}

	void Start()
	{
		cs_main.class_sett sett = f_read<cs_main.class_sett>("sc3d_sett.xml");
		if(sett != null)
		{
			cs_main.sett = sett;
			Camera.main.GetComponent<cs_camera>().f_set_ratio();
		}
		cs_main.class_prem prem = f_read<cs_main.class_prem>("sc3d_iap.xml");
		if(prem != null)
		{
			cs_main.prem = prem;
		}
	}

	static string f_path(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	static void f_write(string file, object data)
	{
		using(StreamWriter sw = new StreamWriter(f_path(file)))
		{
			new XmlSerializer(data.GetType()).Serialize(sw, data);
		}
	}

	// Null for a missing or unreadable file.
	static T f_read<T>(string file) where T : class
	{
		if(!File.Exists(f_path(file)))
		{
			return null;
		}
		try
		{
			using(StreamReader sr = new StreamReader(f_path(file)))
			{
				return new XmlSerializer(typeof(T)).Deserialize(sr) as T;
			}
		}
		catch
		{
			return null;
		}
	}

	public static bool f_check_save(int slot)
	{
		return File.Exists(f_path("sc3d_save" + slot + ".xml"));
	}

	// The save buttons of the phone's save panel call this with their slot.
	public void f_save_game(int slot)
	{
		class_save data = new class_save();
		data.player = cs_main.player;
		data.girls = cs_main.girls;
		data.storage = cs_main.storage;
		f_write("sc3d_save" + slot + ".xml", data);

		cs_gui_btns gui_btns = GetComponent<cs_main>().gui_btns.GetComponent<cs_gui_btns>();
		gui_btns.gui_phone.GetComponent<cs_phone>().f_save_preview("sc3d_preview" + slot + ".png");
		gui_btns.f_activate("phone_save");
		cs_sfx.f_gui_sfx("save");
	}

	public bool f_load_game(int slot)
	{
		class_save data = f_read<class_save>("sc3d_save" + slot + ".xml");
		if(data == null || data.player == null || data.girls == null || data.storage == null)
		{
			return false;
		}
		cs_main.player = data.player;
		cs_main.girls = data.girls;
		cs_main.storage = data.storage;
		return true;
	}

	public void f_save_sett()
	{
		f_write("sc3d_sett.xml", cs_main.sett);
	}

	public void f_save_iap()
	{
		f_write("sc3d_iap.xml", cs_main.prem);
	}
}
