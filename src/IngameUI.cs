using UnityEngine;

/// <summary>
/// The in-game HUD, on its window. Full-screen windows hide it while they are open and show it
/// again when they close; a hidden HUD means some window is up.
/// </summary>
[System.Serializable]
public class IngameUI : MonoBehaviour
{
	[System.NonSerialized] private static IngameUI inst;

	public virtual void Awake()
	{
		inst = this;
	}

	public static GameObject GetWindow()
	{
		return inst ? inst.gameObject : null;
	}

	public static bool IsVisible()
	{
		return inst && inst.gameObject.activeSelf;
	}

	public static void Show()
	{
		if (inst) inst.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		if (inst) inst.gameObject.SetActive(false);
	}
}
