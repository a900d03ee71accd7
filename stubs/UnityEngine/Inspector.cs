// Engine stand-in: what the editor's inspector does, setting a component's serialized field from
// text: a number, text, true/false, an enum value's name, x,y[,z] for a vector, or "@name" for an
// object (found by the caller: a scene path, an asset path…); an array takes its elements
// separated by '|'.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Inspector
	{
		public static void Set(object target, string member, string value, Func<string, Type, Object> find)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo f = target.GetType().GetField(member, flags);
			PropertyInfo p = f == null ? target.GetType().GetProperty(member, flags) : null;
			if (f == null && p == null) throw new ArgumentException("no field " + member + " on " + target.GetType().Name);
			object v = Parse(value, f != null ? f.FieldType : p.PropertyType, find);
			if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
		}

		static object Parse(string value, Type type, Func<string, Type, Object> find)
		{
			if (type.IsArray)
			{
				string[] parts = value.Split('|');
				Array a = Array.CreateInstance(type.GetElementType(), parts.Length);
				for (int i = 0; i < parts.Length; i++) a.SetValue(Parse(parts[i], type.GetElementType(), find), i);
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
	}
}
