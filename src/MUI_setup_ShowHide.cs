using System.Linq;
using UnityEngine;

/// <summary>
/// The screens under the MUI camera. "MUISetupHideAll" true hides them all; false shows again
/// those that were showing.
/// </summary>
[System.Serializable]
public class MUI_setup_ShowHide : MonoBehaviour
{
	public GameObject[] screens = new GameObject[0];

	protected GameObject[] shown = new GameObject[0];

	public virtual void MUISetupHideAll(bool hide)
	{
		if (hide) shown = screens.Where(o => o && o.activeSelf).ToArray();
		foreach (GameObject o in hide ? screens : shown) if (o) o.SetActive(!hide);
	}
}
