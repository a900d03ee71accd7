using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's settings: switches (eCheck) and sliders (eSlider, 0 to 1), the UI scale and the
/// custom colour setups (13 values a colour style), kept in PlayerPrefs under "MUI_" and the name.
/// </summary>
public static class MUI_data
{
	// Switches that start off; all others start on.
	private static readonly eCheck[] offByDefault = { eCheck._ColorCustomSetup, eCheck._ColorCustomSetupShared, eCheck.netAllShips, eCheck.ent_automatic_turn, eCheck.calm_sea_leadership_controls };

	[System.NonSerialized]
	public static float scale = 1f;
	[System.NonSerialized]
	public static List<float[]> customColorSetup = LoadColorSetup();

	public static bool Get(eCheck c)
	{
		return PlayerPrefs.GetInt("MUI_" + c, offByDefault.Contains(c) ? 0 : 1) != 0;
	}

	public static void Set(eCheck c, bool on)
	{
		PlayerPrefs.SetInt("MUI_" + c, on ? 1 : 0);
	}

	/// <summary>
	/// Sliders start in the middle, volumes and the resolution at full.
	/// </summary>
	public static float GetFloat(eSlider s)
	{
		bool full = s == eSlider.SoundVolume || s == eSlider.Fx || s == eSlider.SeagullVolume || s == eSlider._ColorResolution;
		return PlayerPrefs.GetFloat("MUI_" + s, full ? 1f : 0.5f);
	}

	public static void SetFloat(eSlider s, float value)
	{
		PlayerPrefs.SetFloat("MUI_" + s, value);
	}

	private static List<float[]> LoadColorSetup()
	{
		List<float[]> setups = new List<float[]>();
		foreach (string setup in PlayerPrefs.GetString("MUI_customColorSetup").Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
			setups.Add(setup.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray());
		return setups;
	}

	public static void Save()
	{
		PlayerPrefs.SetString("MUI_customColorSetup", string.Join(";", customColorSetup.Select(v => string.Join(",", v.Select(f => f.ToString(CultureInfo.InvariantCulture))))));
		PlayerPrefs.Save();
	}
}
