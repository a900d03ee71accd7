// Engine stand-in: what the editor's inspector does, setting a component's serialized field from
// text: a number, text, true/false, an enum value's name, x,y[,z] for a vector, or "@name" for an
// object (found by the caller: a scene path, an asset path…); an array takes its elements
// separated by '|', "@folder/" all the assets listed under that folder, and an empty text is an
// empty array. "field.member" and "field[i].member" reach into a serializable class or an array's
// element, the array growing as needed. It also gives a new component what the engine's
// serialization does: an instance of each serializable class field and an empty array for each
// array field.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Inspector
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static void Set(object target, string member, string value, Func<string, Type, Object> find)
		{
			int end = member.IndexOfAny(new[] { '.', '[' });
			string name = end < 0 ? member : member.Substring(0, end), rest = end < 0 ? "" : member.Substring(end);
			FieldInfo f = target.GetType().GetField(name, flags);
			PropertyInfo p = f == null ? target.GetType().GetProperty(name, flags) : null;
			if (f == null && p == null) throw new ArgumentException("no field " + name + " on " + target.GetType().Name);
			Type type = f != null ? f.FieldType : p.PropertyType;
			object v = rest == "" ? Parse(value, type, find) : f != null ? f.GetValue(target) : p.GetValue(target);
			if (rest.StartsWith("."))
			{
				v = v ?? New(type, 0);
				Set(v, rest.Substring(1), value, find);
			}
			else if (rest != "")
			{
				int close = rest.IndexOf(']'), i = int.Parse(rest.Substring(1, close - 1));
				Type et = type.GetElementType();
				Array a = (Array)v ?? Array.CreateInstance(et, 0);
				if (i >= a.Length)
				{
					Array grown = Array.CreateInstance(et, i + 1);
					Array.Copy(a, grown, a.Length);
					for (int k = a.Length; k <= i; k++) grown.SetValue(New(et, 0), k);
					a = grown;
				}
				rest = rest.Substring(close + 1);
				object e = rest == "" ? Parse(value, et, find) : a.GetValue(i) ?? New(et, 0);
				if (rest != "") Set(e, rest.Substring(1), value, find);
				a.SetValue(e, i);
				v = a;
			}
			if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
		}

		internal static object Parse(string value, Type type, Func<string, Type, Object> find)
		{
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				if (value.StartsWith("@") && value.EndsWith("/")) return ToArray(Resources.LoadAll(value.Substring(1), et), et);
				string[] parts = value.Length == 0 ? new string[0] : value.Split('|');
				Array a = Array.CreateInstance(et, parts.Length);
				for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(parts[i], et, find), i);
				return a;
			}
			if (value.StartsWith("@"))
			{
				Object o = find(value.Substring(1), type);
				GameObject go = o as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				return o;
			}
			if (type == typeof(string)) return value;
			if (type.IsEnum) return Enum.Parse(type, value);
			if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
			{
				float[] n = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
				Vector3 v = new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
				return type == typeof(Vector3) ? v : (object)(Vector2)v;
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static Array ToArray(Object[] list, Type et)
		{
			Array a = Array.CreateInstance(et, list.Length);
			Array.Copy(list, a, list.Length);
			return a;
		}

		// A serializable class's new instance, or null for what the engine leaves null.
		static object New(Type type, int depth)
		{
			if (!type.IsClass || typeof(Object).IsAssignableFrom(type) || type == typeof(string) || type.IsArray
				|| !type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(Type.EmptyTypes) == null || depth > 7)
				return null;
			object o = Activator.CreateInstance(type);
			Defaults(o, depth + 1);
			return o;
		}

		internal static void Defaults(object target, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(flags | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(target) != null) continue;
					if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else f.SetValue(target, New(f.FieldType, depth));
				}
		}
	}
}
