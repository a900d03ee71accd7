using UnityEngine;

/// <summary>
/// A multiplayer match. The anti-cheat detectors report to the running match.
/// </summary>
[System.Serializable]
public class MultiplayerGame : MonoBehaviour
{
	[System.NonSerialized]
	public static MultiplayerGame instance;

	[System.NonSerialized]
	public bool detectedObscuredHack;
	[System.NonSerialized]
	public bool detectedSpeedHack;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public virtual void OnObscuredHackDetected()
	{
		detectedObscuredHack = true;
	}

	public virtual void OnSpeedHackDetected()
	{
		detectedSpeedHack = true;
	}
}
