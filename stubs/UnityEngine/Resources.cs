// Engine stand-in: Resources.Load over the asset list Resources/Resources.txt, the plainest form of
// the missing asset database. Each line: a path (a trailing * matches a family of paths), a tab,
// the asset's type, and for a GameObject (a prefab) tab-separated groups of the components it
// carries: "Comp Comp" for the root, "Child/Sub:Comp Comp" for a named child. A TextAsset is read
// from the file of that path under Resources/; other art is a blank placeholder of its type. A
// path that is not listed answers null, as in Unity. A prefab's group may also set its components'
// fields, as the inspector does: "Comp.field=value" (see Inspector; "@path" is another asset,
// "@~" this prefab's root and "@~/Child/Path" one of its parts). Other assets take their values
// as "member=value" items; a material's colour "_Color1=r,g,b".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
		public byte[] bytes { get; internal set; } = new byte[0];
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static Dictionary<string, string[]> list;
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		public static string folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string[] Entry(string path)
		{
			if (list == null)
			{
				list = new Dictionary<string, string[]>();
				string file = Path.Combine(folder, "Resources.txt");
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
						string[] f = line.Split('\t');
						list[f[0].Trim()] = f;
					}
			}
			if (list.TryGetValue(path, out string[] e)) return e;
			return list.Where(p => p.Key.EndsWith("*") && path.StartsWith(p.Key.TrimEnd('*')))
				.OrderByDescending(p => p.Key.Length).Select(p => p.Value).FirstOrDefault();
		}

		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out Object o) && o) return o;
			string[] e = Entry(path);
			if (e == null || e.Length < 2) return null;
			o = Make(path, e);
			if (o) loaded[path] = o;
			return o;
		}
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
		public static Object[] LoadAll(string path, Type type)
		{
			Entry(path);
			return list.Keys.Where(k => !k.EndsWith("*") && k.StartsWith(path)).Select(k => Load(k, type)).Where(o => o != null).ToArray();
		}

		static Object Make(string path, string[] e)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			string typeName = e[1].Trim();
			if (typeName == "GameObject")
			{
				GameObject go = new GameObject(name, true);
				// Components first, then the field values, which may point at any part of the prefab.
				for (int pass = 0; pass < 2; pass++)
					for (int i = 2; i < e.Length; i++)
					{
						string group = e[i].Trim();
						GameObject target = go;
						int colon = group.IndexOf(':');
						if (colon >= 0 && group.Substring(0, colon).IndexOfAny(new[] { ' ', '=' }) < 0)
						{
							target = Child(go, group.Substring(0, colon));
							group = group.Substring(colon + 1);
						}
						foreach (string item in group.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
						{
							int eq = item.IndexOf('=');
							if (pass == 1 && eq > 0)
							{
								string[] member = item.Substring(0, eq).Split('.');
								Inspector.Set(target.GetComponent(member[0]), member[1], item.Substring(eq + 1), (n, t) => n.StartsWith("~") ? Find(go, n.Substring(1), t) : Load(n));
							}
							if (pass == 1 || eq > 0) continue;
							Type t = Engine.FindType(item);
							if (t == null) { Debug.LogError("Resources.txt: no component " + item + " for " + path); continue; }
							if (target.GetComponent(t) == null || t == typeof(Transform)) target.AddComponent(t);
						}
					}
				return go;
			}
			if (typeName == "TextAsset")
			{
				string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
				if (file == null) return null;
				byte[] bytes = File.ReadAllBytes(file);
				return new TextAsset { name = name, bytes = bytes, text = Encoding.UTF8.GetString(bytes) };
			}
			Type type = Engine.FindType(typeName) ?? typeof(Object).Assembly.GetType("UnityEngine." + typeName);
			if (type == null) return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			// "member=value" items set the asset's values; a material's "_Name=r,g,b" is a colour.
			foreach (string item in e.Skip(2).SelectMany(g => g.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
			{
				string key = item.Substring(0, item.IndexOf('=')), value = item.Substring(key.Length + 1);
				if (asset is Material m && key.StartsWith("_")) m.SetColor(key, (Color)Inspector.Parse(value, typeof(Color), null));
				else Inspector.Set(asset, key, value, (n, t) => Load(n));
			}
			return asset;
		}

		// "~" is the prefab's root, "~/Child/Path" one of its parts.
		static Object Find(GameObject root, string path, Type type)
		{
			Transform t = path.Length > 1 ? root.transform.Find(path.Substring(1)) : root.transform;
			return t == null ? null : typeof(Component).IsAssignableFrom(type) ? (Object)t.GetComponent(type) : t.gameObject;
		}

		static GameObject Child(GameObject root, string path)
		{
			Transform t = root.transform;
			foreach (string part in path.Split('/'))
			{
				Transform c = t.Find(part);
				if (c == null)
				{
					GameObject go = new GameObject(part, true);
					go.transform.SetParentRaw(t);
					c = go.transform;
				}
				t = c;
			}
			return t.gameObject;
		}
	}
}
