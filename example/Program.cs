// The start: does what the engine's player would do. It builds the first scene's rig, runs frames
// and prints what the game shows whenever that changes. The player's input, one command a line,
// comes from the arguments or from standard input:
//   click <object path> <method> [arg]   a button's OnClick: the public handler on that object (or SetActive)
//   type <object path> <text>            the text typed into an input field
//   key <name>                           a key pressed for a frame
//   enter <object path>                  the player walks into that trigger
//   touch <object path>                  the player bumps into that body
//   load <scene>                         the player takes a way to another map (scene_park)
//   drag <slot> <place> <slot> <place>   an item dragged between two cells of the open panel (slot 0 is the bag)
//   frames <n>                           n more frames
//   print                                what the game shows, now
// After a click, a key, a trigger or a text the frames run on until a scene change or a night has ended.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	static string shown = string.Empty;

	public static int Main(string[] args)
	{
		Rig.boot();
		settle();
		foreach(string line in args.Length > 0 ? args : Console.IsInputRedirected ? lines() : new string[0])
		{
			string[] word = line.Trim().Split(' ', 2);
			string rest = word.Length > 1 ? word[1] : string.Empty;
			string[] part = rest.Split(' ', 3);
			if(word[0] == "click") click(part[0], part[1], part.Length > 2 ? part[2] : null);
			else if(word[0] == "type") type(part[0], rest.Split(' ', 2)[1]);
			else if(word[0] == "key") key(rest);
			else if(word[0] == "enter") Engine.Send(GameObject.Find("obj_player"), "OnTriggerEnter", find(rest).GetComponent<Collider>());
			else if(word[0] == "touch") touch(find(rest));
			else if(word[0] == "load") Rig.load(rest);
			else if(word[0] == "drag") { string[] w = rest.Split(' '); drag(cell(w[0], int.Parse(w[1])), cell(w[2], int.Parse(w[3]))); }
			else if(word[0] == "frames") { for(int i = int.Parse(rest); i > 0; i--) { Engine.Frame(); show(false); } }
			else if(word[0] == "print") show(true);
			if(word[0] == "click" || word[0] == "type" || word[0] == "key" || word[0] == "enter" || word[0] == "touch" || word[0] == "load" || word[0] == "drag") settle();
			if(Application.quit_requested) { Console.WriteLine("quit"); break; }
		}
		return 0;
	}

	static IEnumerable<string> lines()
	{
		for(string line = Console.ReadLine(); line != null; line = Console.ReadLine()) if(line.Trim() != string.Empty) yield return line;
	}

	// One frame, then more while a scene change or a night runs.
	static void settle()
	{
		int n = 0;
		do { Engine.Frame(); show(false); } while(cs_loader.load_kind != string.Empty && ++n < 2000);
	}

	// An object by its path from a root, active or not.
	static GameObject find(string path)
	{
		string[] part = path.Split('/', 2);
		GameObject root = GameObject.live.FirstOrDefault(g => g.transform.parent == null && g.name == part[0]);
		Transform t = root == null || part.Length == 1 ? root?.transform : root.transform.Find(part[1]);
		if(t == null) throw new ArgumentException("no object " + path);
		return t.gameObject;
	}

	public static void click(string path, string name, string arg)
	{
		foreach(object c in find(path).components.Append<object>(find(path)))
		{
			MethodInfo method = c.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance);
			if(method == null) continue;
			method.Invoke(c, method.GetParameters().Select(p => p.ParameterType == typeof(GameObject) ? find(arg) : Convert.ChangeType(arg, p.ParameterType)).ToArray());
			return;
		}
		throw new ArgumentException("no handler " + name + " on " + path);
	}

	// A key pressed for a frame.
	public static void key(string name)
	{
		Input.SetKey(name, true);
		Engine.Frame();
		Input.SetKey(name, false);
	}

	// The player bumps into a body, as the engine reports a contact.
	public static void touch(GameObject body)
	{
		Engine.Send(GameObject.Find("obj_player"), "OnCollisionEnter", new Collision(body.transform, Vector3.zero));
	}

	// A cell of the open panel, by its slot and place (cell_ref).
	public static GameObject cell(string slot, int place)
	{
		return cs_main.gui_ref.GetComponentsInChildren<cs_inv_cell>().First(c => c.gameObject.activeInHierarchy && c.cell_slot[0] == slot && c.cell_ref == place).gameObject;
	}

	// The pointer goes down on one cell and up over another, as class_pointer hears it.
	public static void drag(GameObject from, GameObject to)
	{
		class_pointer a = from.GetComponent<class_pointer>(), b = to.GetComponent<class_pointer>();
		Input.SetKey("mouse 0", true);
		a.OnPointerEnter(null);
		a.OnPointerDown(null);
		a.OnPointerExit(null);
		b.OnPointerEnter(null);
		a.OnPointerUp(null);
		Input.SetKey("mouse 0", false);
	}

	// The field keeps the text and shows it in its Text.
	public static void type(string path, string text)
	{
		GameObject field = find(path);
		field.GetComponent<InputField>().text = text;
		field.GetComponent<Text>().text = text;
	}

	// The scene, the GUI state, the day, the money and the texts on screen, when any has changed.
	static void show(bool always)
	{
		string now = "scene " + SceneManager.current + ", gui_state " + cs_main.gui_state + ", day " + cs_main.player.daycount + ", money " + cs_main.player.money
			+ (GameObject.Find("Main/gui_loading") != null ? ", loading" : string.Empty);
		foreach(GameObject g in GameObject.live.Where(g => g.activeInHierarchy))
		{
			foreach(Text text in g.components.OfType<Text>().Where(t => t.enabled && t.text != string.Empty)) now += "\n  " + path(g.transform) + ": " + text.text.Replace("\n", " / ");
		}
		if(now == shown && !always) return;
		shown = now;
		Console.WriteLine("[frame " + Engine.frame_count + "] " + now);
	}

	static string path(Transform t) { return t.parent == null ? t.name : path(t.parent) + "/" + t.name; }
}
