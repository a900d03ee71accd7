using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's settings, read once from the text asset "GameConfig": one "key=value" a line; a key
/// may come more than once, and GetConfigValues gives all of its values in order.
/// </summary>
public static class GameConfig
{
	private static Dictionary<string, List<string>> values;

	private static Dictionary<string, List<string>> Values()
	{
		if (values == null)
		{
			values = new Dictionary<string, List<string>>();
			TextAsset asset = Resources.Load("GameConfig", typeof(TextAsset)) as TextAsset;
			if (asset == null)
				Debug.LogError("GameConfig not found");
			else
				foreach (string line in asset.text.Split('\n'))
				{
					int eq = line.IndexOf('=');
					if (line.TrimStart().StartsWith("#") || eq < 1)
						continue;
					string key = line.Substring(0, eq).Trim();
					if (!values.ContainsKey(key))
						values[key] = new List<string>();
					values[key].Add(line.Substring(eq + 1).Trim());
				}
		}
		return values;
	}

	public static bool HaveConfigValue(string key)
	{
		return Values().ContainsKey(key);
	}

	/// <summary>
	/// The first value of the key, or an empty string when it is missing.
	/// </summary>
	public static string GetConfigValue(string key)
	{
		return HaveConfigValue(key) ? values[key][0] : string.Empty;
	}

	public static string[] GetConfigValues(string key)
	{
		return HaveConfigValue(key) ? values[key].ToArray() : new string[0];
	}

	public static int GetConfigValueAsInt(string key)
	{
		int i;
		int.TryParse(GetConfigValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out i);
		return i;
	}

	public static float GetConfigValueAsFloat(string key)
	{
		float f;
		float.TryParse(GetConfigValue(key), NumberStyles.Float, CultureInfo.InvariantCulture, out f);
		return f;
	}

	/// <summary>
	/// "1" and "true" are true; anything else, or a missing key, is false.
	/// </summary>
	public static bool GetConfigValueAsBool(string key)
	{
		string v = GetConfigValue(key).ToLowerInvariant();
		return v == "1" || v == "true";
	}

	/// <summary>
	/// The game's version, "major.minor" (config "ApplicationVersion").
	/// </summary>
	public static string GetApplicationVersion()
	{
		return GetConfigValue("ApplicationVersion");
	}

	/// <summary>
	/// A version as a short: the major number in the high byte, the minor in the low ("1.2" gives
	/// 0x0102).
	/// </summary>
	public static short GetVersionNumberShort(string version)
	{
		string[] v = version.Split('.');
		int major, minor;
		int.TryParse(v[0], out major);
		int.TryParse(v.Length > 1 ? v[1] : "0", out minor);
		return (short)(major << 8 | minor & 0xFF);
	}
}
