using UnityEngine;

/// <summary>
/// The seagulls over the sea. They keep to land in a storm and at night.
/// </summary>
[System.Serializable]
public class Seagull : MonoBehaviour
{
	public static bool CantFly()
	{
		return Weather.storm || Weather.dark;
	}
}
