/*
 * Freezes and restores game time through Time.timeScale only outside multiplayer, and unpauses
 * when the object is destroyed.
 */
using System;
using UnityEngine;
[Serializable]
public class Pause : MonoBehaviour
{
	public virtual void PauseOn()
	{
		if (!MultiplayerGame.instance)
		{
			Time.timeScale = 0f;
		}
	}

	public virtual void PauseOff()
	{
		if (!MultiplayerGame.instance)
		{
			Time.timeScale = 1f;
		}
	}

	public virtual void OnDestroy()
	{
		PauseOff();
	}
}
