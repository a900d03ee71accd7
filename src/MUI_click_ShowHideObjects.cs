using UnityEngine;

/// <summary>
/// A click hides some objects and shows others (opens or closes a window), unless clicks are
/// switched off by "DisableClick".
/// </summary>
[System.Serializable]
public class MUI_click_ShowHideObjects : MonoBehaviour
{
	public GameObject[] hide = new GameObject[0];
	public GameObject[] show = new GameObject[0];

	protected bool clickDisabled;

	public virtual void Click()
	{
		if (clickDisabled) return;
		foreach (GameObject o in hide) if (o) o.SetActive(false);
		foreach (GameObject o in show) if (o) o.SetActive(true);
	}

	public virtual void DisableClick(bool off)
	{
		clickDisabled = off;
	}
}
