using UnityEngine;

/// <summary>
/// A marker on the sea: under a ship it takes her radar colour (the one a mission gave her, else
/// her party's, see Party.GetRadarColor); on a fort it shows while showFort (a mission whose fort
/// is not a target hides it).
/// </summary>
[System.Serializable]
public class Radar_on_sea : MonoBehaviour
{
	[System.NonSerialized]
	public static bool showFort = true;

	// By eRadarColor, then the colours only missions give.
	public Material[] colors;

	private Ship ship;

	public virtual void Awake()
	{
		ship = GetComponentInParent<Ship>();
		if (!ship)
			showFort = true;
	}

	public virtual void Update()
	{
		if (!ship)
		{
			renderer.enabled = showFort;
			return;
		}
		Material m = colors[ship.radarColor >= 0 ? ship.radarColor : (int)Party.GetRadarColor(ship.party)];
		if (renderer.sharedMaterial != m)
			renderer.sharedMaterial = m;
	}
}
