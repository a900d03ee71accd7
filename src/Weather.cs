using UnityEngine;

/// <summary>
/// The sea scene's weather, set when the scene starts: the wind blows from a random side, night
/// falls from 23:00 to 4:59 (Player.hour), a storm comes one trip in stormChance, the sun follows
/// the hour and the colour style follows the weather.
/// </summary>
[System.Serializable]
public class Weather : MonoBehaviour
{
	public Light sun;
	public int stormChance = 10;

	[System.NonSerialized] public static Vector3 windDir = Vector3.forward;
	// The wind's heading in degrees, as a transform's eulerAngles.y.
	[System.NonSerialized] public static float windAngle;
	// The way the sunlight goes.
	[System.NonSerialized] public static Vector3 sunDir = Vector3.down;
	[System.NonSerialized] public static bool dark;
	[System.NonSerialized] public static bool storm;
	[System.NonSerialized] public static eColorSetupMaterial colorSetupMaterial = eColorSetupMaterial._none_;

	public virtual void Start()
	{
		int hour = Player.hour;
		dark = hour < 5 || hour > 22;
		storm = Random.Range(0, stormChance) == 0;
		SetWindDirection(Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward);
		// The sun rises in the east at 6:00 and is highest at noon.
		sunDir = Quaternion.Euler((hour - 6) * 15f, -90, 0) * Vector3.forward;
		if (sun)
		{
			sun.transform.rotation = Quaternion.LookRotation(sunDir);
			sun.intensity = dark ? 0.2f : storm ? 0.6f : 1f;
		}
		colorSetupMaterial = storm ? eColorSetupMaterial.storm : dark ? eColorSetupMaterial.night : eColorSetupMaterial.day;
	}

	public static void SetWindDirection(Vector3 dir)
	{
		dir.y = 0;
		windDir = dir.normalized;
		windAngle = Mathf.Atan2(windDir.x, windDir.z) * Mathf.Rad2Deg;
	}
}
