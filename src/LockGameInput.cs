/*
 * Keeps a reference-counted lock on game key input and camera control. Each enabled component with
 * a flag set adds to a static counter and removes from it on disable, so input stays locked while
 * any such component is active. A static unlockedByClick flag overrides both locks.
 */
using System;
using UnityEngine;

[Serializable]
public class LockGameInput : MonoBehaviour
{
	public bool lockInputKeys;

	public bool lockCamera;

	/// <summary>
	/// Counts the enabled components holding this lock. The counters stay balanced only if the
	/// flags are not changed between OnEnable and OnDisable.
	/// </summary>
	[NonSerialized]
	protected static int lockedInputKeysCounter;

	[NonSerialized]
	protected static int lockedCameraCounter;

	[NonSerialized]
	protected static bool unlockedByClick;

	public LockGameInput()
	{
		lockInputKeys = true;
		lockCamera = true;
	}

	static LockGameInput()
	{
		lockedInputKeysCounter = 0;
		lockedCameraCounter = 0;
		unlockedByClick = false;
	}

	public static bool IsLockedInputKeys()
	{
		bool result = lockedInputKeysCounter > 0;
		if (result)
		{
			// Even with a positive count, unlockedByClick makes the check report unlocked.
			result = !unlockedByClick;
		}
		return result;
	}

	public static bool IsLockedCamera()
	{
		bool result = lockedCameraCounter > 0;
		if (result)
		{
			result = !unlockedByClick;
		}
		return result;
	}

	public static void SetUnlockedByClick(bool unlocked)
	{
		unlockedByClick = unlocked;
	}

	public virtual void OnEnable()
	{
		if (lockInputKeys)
		{
			lockedInputKeysCounter++;
		}
		if (lockCamera)
		{
			lockedCameraCounter++;
		}
	}

	public virtual void OnDisable()
	{
		if (lockInputKeys)
		{
			lockedInputKeysCounter--;
			// An extra disable is clamped to zero and logged, so the count cannot go negative. For
			// example, two open panels give 2, and closing one leaves 1, still locked.
			if (lockedInputKeysCounter < 0)
			{
				lockedInputKeysCounter = 0;
				Debug.LogError("lockedInputKeysCounter - Something wrong");
			}
		}
		if (!lockCamera)
		{
			return;
		}
		lockedCameraCounter--;
		if (lockedCameraCounter < 0)
		{
			lockedCameraCounter = 0;
			Debug.LogError("lockedCameraCounter - Something wrong");
		}
	}
}
