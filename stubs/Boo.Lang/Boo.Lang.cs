// Stand-in for the Boo and UnityScript runtime helpers that the game's converted scripts call
// (Boo.Lang.dll and UnityScript.Lang.dll ship with the engine; no package serves them). Only the
// members the game calls, doing the same work.
using System;
using System.Globalization;

namespace Boo.Lang
{
	// Something that can be called with an argument list: the form the game passes its callbacks in.
	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// Boo's + with text on either side.
		public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }
		public static string op_Addition(string lhs, object rhs) { return lhs + ToText(rhs); }
		public static string op_Addition(object lhs, string rhs) { return ToText(lhs) + rhs; }

		static string ToText(object o) { return o == null ? "" : Convert.ToString(o, CultureInfo.InvariantCulture); }

		// Boo's ==: numbers compare by value whatever their type; other values by Equals.
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == rhs) return true;
			if (lhs == null || rhs == null) return false;
			if (lhs.GetType().IsPrimitive && rhs.GetType().IsPrimitive && lhs is IConvertible && rhs is IConvertible)
				return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
			return lhs.Equals(rhs);
		}

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (toType == typeof(string)) return value.ToString();
			return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
		}
	}
}

namespace Boo.Lang.Runtime.DynamicDispatching
{
	// How Boo calls a member it finds at run time.
	public delegate object Dispatcher(object target, object[] args);
}

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string value) { return int.Parse(value, CultureInfo.InvariantCulture); }
	}
}
