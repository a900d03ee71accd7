using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in the player's language, read from the text asset "Texts/loc" + language code:
/// one "key<TAB>text" a line, "\n" standing for a line break. A missing key reads as the key itself.
/// GetFormat fills {0}, {1}… with its arguments. The guide's keys ("tGuide…") keep their order.
/// </summary>
public static class Trl
{
	[NonSerialized]
	private static Dictionary<string, string> texts;
	[NonSerialized]
	private static List<string> guideOrder = new List<string>();
	[NonSerialized]
	private static string language = "EN";

	private static Dictionary<string, string> Texts()
	{
		if (texts == null)
		{
			TextAsset asset = Resources.Load("Texts/loc" + language, typeof(TextAsset)) as TextAsset;
			if (asset == null)
				Debug.LogError("Texts not found for language " + language);
			SetLanguageFromText(asset != null ? asset.text : string.Empty, false, false);
		}
		return texts;
	}

	/// <summary>
	/// Takes the texts of a language file. With merge the keys are added to the current texts
	/// instead of replacing them; with keepGuide the guide keeps its order.
	/// </summary>
	public static void SetLanguageFromText(string text, bool merge, bool keepGuide)
	{
		if (!merge || texts == null)
			texts = new Dictionary<string, string>();
		if (!keepGuide)
			guideOrder = new List<string>();
		foreach (string line in text.Split('\n'))
		{
			int tab = line.IndexOf('\t');
			if (tab < 1)
				continue;
			string key = line.Substring(0, tab).Trim();
			if (!keepGuide && key.StartsWith("tGuide") && !texts.ContainsKey(key))
				guideOrder.Add(key);
			texts[key] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
	}

	public static bool Has(string key)
	{
		return Texts().ContainsKey(key);
	}

	public static string Get(string key)
	{
		string text;
		return Texts().TryGetValue(key, out text) ? text : key;
	}

	public static string GetFormat(string key, params object[] args)
	{
		return string.Format(Get(key), args);
	}

	public static string GetLanguage()
	{
		return language;
	}

	public static string GetCurrentLanguageCode()
	{
		return language;
	}

	public static List<string> GetGuide_order()
	{
		Texts();
		return guideOrder;
	}
}
