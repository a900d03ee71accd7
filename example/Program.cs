// The start: this program plays the engine's part. It creates the first scene's start object (the
// one holding ApplicationSetup), then reads commands from standard input, one a line:
//   new PATH Component [Component...]   a scene object carrying the game's components
//   set PATH Component.field VALUE      an inspector value (number, text, true/false, enum name,
//                                       x,y,z for a vector, @PATH or @PATH:Component for an object
//                                       of the scene or else an asset of Resources.txt, a|b for an
//                                       array, @FOLDER/ for all its assets); field.member and
//                                       field[i].member reach inside; GameObject.active false
//                                       keeps the object hidden
//   send PATH Message [arg]             what a button does: SendMessage to that object
//   click PATH                          the mouse goes down and up over that object's collider
//   key NAME                            a key (a KeyCode name) is down for a frame, then up
//   frames N / wait SECONDS             run frames
//   screen                              the loaded level and the text of each active TextMesh
//   quit                                (also at the end of the input)
// Objects made with new wake together at the next command that is not new or set, as a scene's
// objects do once the scene is read. "Double quotes" hold a path or a text with spaces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program
{
	static void Main()
	{
		Application.LoadLevel("start");
		new GameObject("ApplicationSetup").AddComponent<ApplicationSetup>();
		string line;
		while ((line = Console.ReadLine()) != null && !Application.quitRequested)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
			if (words[0] != "new" && words[0] != "set") Engine.Release();
			try
			{
				if (!Run(words)) break;
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
		Engine.Release();
		Application.Quit();
		PlayerPrefs.Save();
	}

	static bool Run(string[] words)
	{
		switch (words[0])
		{
			case "new":
				GameObject go = Make(words[1]);
				foreach (string c in words.Skip(2))
				{
					Type t = Engine.FindType(c);
					if (t == null) Console.WriteLine("error: no component " + c);
					else go.AddComponent(t);
				}
				break;
			case "set":
				Set(Find(words[1]), words[2], string.Join(" ", words.Skip(3)));
				break;
			case "send":
				GameObject target = Find(words[1]);
				if (words.Length > 3) target.SendMessage(words[2], Parse(string.Join(" ", words.Skip(3))));
				else target.SendMessage(words[2]);
				break;
			case "click":
				Click(Find(words[1]));
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Input.SetKey(key, true);
				Engine.RunFrame();
				Input.SetKey(key, false);
				Engine.RunFrame();
				break;
			case "frames":
				Engine.RunFrames(int.Parse(words[1]));
				break;
			case "wait":
				Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "screen":
				Screen();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("error: unknown command " + words[0]);
				break;
		}
		return true;
	}

	// A transform's children; for null, the scene's root objects.
	static IEnumerable<Transform> Children(Transform parent)
	{
		return parent == null ? Engine.RootObjects().Select(go => go.transform) : parent.Cast<Transform>();
	}

	// Of objects of the same name under one parent, the second is NAME#2, the third NAME#3...
	static string PathOf(Transform t)
	{
		int n = Children(t.parent).TakeWhile(s => s != t).Count(s => s.name == t.name);
		return (t.parent == null ? "" : PathOf(t.parent) + "/") + t.name + (n > 0 ? "#" + (n + 1) : "");
	}

	// An object of the scene by its path, inactive ones included.
	static GameObject Find(string path)
	{
		return FindOrNull(path) ?? throw new ArgumentException("no object " + path);
	}

	static GameObject FindOrNull(string path)
	{
		Transform t = null;
		foreach (string part in path.Split('/'))
		{
			string[] p = part.Split('#');
			t = Children(t).Where(c => c.name == p[0]).Skip(p.Length > 1 ? int.Parse(p[1]) - 1 : 0).FirstOrDefault();
			if (t == null) return null;
		}
		return t.gameObject;
	}

	static GameObject Make(string path)
	{
		int slash = path.LastIndexOf('/');
		GameObject go = new GameObject(path.Substring(slash + 1));
		Engine.Hold(go);
		if (slash >= 0) go.transform.parent = (FindOrNull(path.Substring(0, slash)) ?? Make(path.Substring(0, slash))).transform;
		return go;
	}

	static void Set(GameObject go, string member, string value)
	{
		int dot = member.IndexOf('.');
		object target = member.Substring(0, dot) == "GameObject" ? go : (object)go.GetComponent(member.Substring(0, dot));
		if (target == null) throw new ArgumentException("no component " + member.Substring(0, dot) + " on " + go.name);
		// An object of the scene, else an asset.
		Inspector.Set(target, member.Substring(dot + 1), value, (path, type) =>
		{
			string[] p = path.Split(':');
			GameObject found = FindOrNull(p[0]);
			if (found == null) return Resources.Load(path) ?? throw new ArgumentException("no object or asset " + path);
			return p.Length > 1 ? found.GetComponent(p[1]) : (Object)found;
		});
	}

	static object Parse(string value)
	{
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
		if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
		if (bool.TryParse(value, out bool b)) return b;
		return value;
	}

	// The mouse goes down over the object's collider in the frontmost camera that sees it, then up.
	static void Click(GameObject go)
	{
		Collider c = go.GetComponent<Collider>();
		if (c == null) throw new ArgumentException(go.name + " has no collider");
		foreach (Camera cam in Camera.allCameras)
		{
			if ((cam.cullingMask & (1 << go.layer)) == 0) continue;
			Vector3 p = cam.WorldToScreenPoint(c.bounds.center);
			if (p.z <= 0f) continue;
			if (!Physics.Raycast(cam.ScreenPointToRay(p), out RaycastHit hit) || hit.collider != c) continue;
			Input.SetMousePosition(new Vector3(p.x, p.y, 0f));
			Input.SetMouseButton(0, true);
			Engine.RunFrame();
			Input.SetMouseButton(0, false);
			Engine.RunFrame();
			return;
		}
		Console.WriteLine("error: no camera sees " + go.name);
	}

	static void Screen()
	{
		Console.WriteLine("level: " + Application.loadedLevelName);
		foreach (TextMesh t in (TextMesh[])Object.FindObjectsOfType(typeof(TextMesh)))
			if (t.renderer == null || t.renderer.enabled)
				Console.WriteLine(PathOf(t.transform) + ": " + t.text);
	}
}
