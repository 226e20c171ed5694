// The start: does what the engine's player would do. It builds the first scene's rig, runs frames
// and prints what the game shows whenever that changes. The player's input, one command a line (README
// lists them), comes from the arguments or from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public static class Program
{
	static string shown = string.Empty;

	public static int Main(string[] args)
	{
		Rig.boot();
		AudioSource.started += (source, clip) => { if(clip != null) Console.WriteLine("[frame " + Engine.frame_count + "] sound " + clip.name + " on " + path(source.transform)); };
		settle();
		foreach(string line in args.Length > 0 ? args : Console.IsInputRedirected ? lines() : new string[0])
		{
			string[] word = line.Trim().Split(' ', 2);
			string rest = word.Length > 1 ? word[1] : string.Empty;
			string[] part = rest.Split(' ', 3);
			if(word[0] == "click") click(part[0], part[1], part.Length > 2 ? part[2] : null);
			else if(word[0] == "type") type(part[0], rest.Split(' ', 2)[1]);
			else if(word[0] == "key") key(rest);
			else if(word[0] == "enter" || word[0] == "leave" || word[0] == "touch")
			{
				string[] p = rest.Split(' ');
				contact(find(p[0]), p.Length > 1 ? find(p[1]) : GameObject.Find("obj_player"), word[0] == "enter" ? "OnTriggerEnter" : word[0] == "leave" ? "OnTriggerExit" : "OnCollisionEnter");
			}
			else if(word[0] == "axis") Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), float.Parse(rest.Substring(rest.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture));
			else if(word[0] == "hold") Input.SetKey(rest.Substring(0, rest.LastIndexOf(' ')), rest.EndsWith(" 1"));
			else if(word[0] == "use") use(find(rest));
			else if(word[0] == "load") Rig.load(rest);
			else if(word[0] == "drag") { string[] w = rest.Split(' '); drag(cell(w[0], int.Parse(w[1])), cell(w[2], int.Parse(w[3]))); }
			else if(word[0] == "frames") { for(int i = int.Parse(rest); i > 0; i--) { Engine.Frame(); show(false); } }
			else if(word[0] == "print") { show(true); if(rest != string.Empty) print(rest); }
			if(new[] { "click", "type", "key", "enter", "leave", "touch", "use", "load", "drag" }.Contains(word[0])) settle();
			if(Application.quit_requested) { Console.WriteLine("quit"); break; }
		}
		return 0;
	}

	static IEnumerable<string> lines()
	{
		for(string line = Console.ReadLine(); line != null; line = Console.ReadLine()) if(line.Trim() != string.Empty) yield return line;
	}

	// One frame, then more while a scene change or a night runs and ten after it, when the morning is checked.
	static void settle()
	{
		int n = 0, after = 0;
		do
		{
			Engine.Frame();
			show(false);
			if(cs_loader.load_kind != string.Empty) after = 10;
		} while((cs_loader.load_kind != string.Empty || after-- > 0) && ++n < 2000);
	}

	// An object by its path from a root, active or not; a step "name#n" is the n-th of that name.
	static GameObject find(string path)
	{
		Transform t = null;
		foreach(string step in path.Split('/'))
		{
			string[] part = step.Split('#');
			IEnumerable<Transform> here = t == null ? GameObject.live.Where(g => g.transform.parent == null).Select(g => g.transform) : t.Cast<Transform>();
			t = here.Where(c => c.name == part[0]).Skip(part.Length > 1 ? int.Parse(part[1]) - 1 : 0).FirstOrDefault();
			if(t == null) throw new ArgumentException("no object " + path);
		}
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

	// A contact as the engine reports it, to both objects: a trigger or a body, and the other (the player by default).
	public static void contact(GameObject a, GameObject b, string message)
	{
		Vector3 relative = velocity(b) - velocity(a);
		bool collision = message == "OnCollisionEnter";
		Engine.Send(b, message, collision ? new Collision(a.transform, relative) : a.GetComponent<Collider>());
		Engine.Send(a, message, collision ? new Collision(b.transform, relative) : b.GetComponent<Collider>());
	}

	static Vector3 velocity(GameObject go) { return go.GetComponent<Rigidbody>()?.velocity ?? Vector3.zero; }

	// A click in the world: the pointer on the object's screen point through the main camera, mouse 0 down for a frame.
	public static void use(GameObject target)
	{
		Collider col = target.GetComponent<Collider>();
		Input.mousePosition = Camera.main.f_screen_point(col != null ? col.bounds.center : target.transform.position);
		key("mouse 0");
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
			foreach(Component c in g.components)
			{
				string text = c is Text t && t.enabled ? t.text : c is TMP_Text m && m.enabled ? m.text : (c as TextMesh)?.text;
				if(!string.IsNullOrEmpty(text)) now += "\n  " + path(g.transform) + ": " + text.Replace("\n", " / ");
			}
		}
		if(now == shown && !always) return;
		shown = now;
		Console.WriteLine("[frame " + Engine.frame_count + "] " + now);
	}

	static string path(Transform t) { return t.parent == null ? t.name : path(t.parent) + "/" + t.name; }

	// An object's place and motion, whether it is active (its picture, its light on, its sound playing, a camera's view rect), and the state its animator plays.
	static void print(string at)
	{
		GameObject go;
		try { go = find(at); } catch(ArgumentException) { Console.WriteLine("  " + at + ": none"); return; }
		Transform t = go.transform;
		string line = "  " + path(t) + (go.activeInHierarchy ? ": active" : ": inactive") + ", position " + t.position + ", rotation " + t.eulerAngles;
		Rigidbody body = go.GetComponent<Rigidbody>();
		if(body != null) line += ", velocity " + body.velocity + ", angular velocity " + body.angularVelocity;
		if(go.GetComponent<Image>()?.sprite != null) line += ", picture " + go.GetComponent<Image>().sprite.name;
		if(go.GetComponent<Light>() != null) line += go.GetComponent<Light>().enabled ? ", light on" : ", light off";
		if(go.GetComponent<AudioSource>() != null) line += go.GetComponent<AudioSource>().isPlaying ? ", playing" : ", stopped";
		if(go.GetComponent<Camera>() != null) { Rect r = go.GetComponent<Camera>().rect; line += string.Format(CultureInfo.InvariantCulture, ", view rect ({0:f3}, {1:f3}, {2:f3}, {3:f3})", r.x, r.y, r.width, r.height); }
		Animator animator = go.GetComponent<Animator>() ?? go.GetComponentInChildren<Animator>();
		if(animator != null) line += ", animator " + animator.GetCurrentAnimatorStateInfo(0).name;
		Console.WriteLine(line);
	}
}
