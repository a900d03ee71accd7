// Engine stand-in: calling a behaviour's methods by name, for the life cycle and for SendMessage.
// An exception in a called method is logged, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (cache.TryGetValue(key, out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return cache[key] = list.ToArray();
		}

		// A life-cycle message: no parameter, only where the behaviour declares it.
		internal static object Life(MonoBehaviour b, string name)
		{
			MethodInfo m = Find(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			return m == null ? null : Invoke(b, m, new object[0]);
		}

		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		static bool Fits(MethodInfo m, object value, bool hasValue, out object[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			args = null;
			if (ps.Length == 0) { args = new object[0]; return true; }
			if (!hasValue) return false;
			Type pt = ps[0].ParameterType;
			if (value == null) { if (pt.IsValueType) return false; args = new object[] { null }; return true; }
			if (pt.IsInstanceOfType(value)) { args = new object[] { value }; return true; }
			if (pt.IsPrimitive && value is IConvertible && value.GetType().IsPrimitive)
			{
				args = new object[] { Convert.ChangeType(value, pt) };
				return true;
			}
			return false;
		}

		// Calls the method on one behaviour; the result is what it returned.
		internal static object Call(MonoBehaviour b, string name, object value, bool hasValue)
		{
			MethodInfo[] ms = Find(b.GetType(), name);
			MethodInfo best = null; object[] args = null;
			// A method that takes the value is preferred over one that takes nothing.
			foreach (MethodInfo m in ms.OrderByDescending(x => x.GetParameters().Length))
				if (Fits(m, value, hasValue, out args)) { best = m; break; }
			if (best == null)
			{
				if (ms.Length > 0) Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": the parameter does not fit.");
				return null;
			}
			return Invoke(b, best, args);
		}

		internal static bool Has(MonoBehaviour b, string name) { return Find(b.GetType(), name).Length > 0; }

		// SendMessage: every behaviour of an active object that has the method gets it; a method
		// that returns IEnumerator starts as a coroutine.
		internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = false;
			if (go != null && go.activeInHierarchy)
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.destroyed || !Has(b, name)) continue;
					any = true;
					object r = Call(b, name, value, hasValue);
					if (r is IEnumerator e) b.StartCoroutine(e);
				}
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
			return any;
		}
	}
}
