/*
 * Loads a scene behind a fade: Click starts LateLoad, which fades out over fadeTime seconds, waits
 * that long, then loads sceneName, while the busy flag drops clicks made during the wait.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class MUI_click_LoadScene_Fade : MonoBehaviour
{
	public string sceneName = "";
	public float fadeTime = 1f;
	private bool busy;

	public virtual void Click()
	{
		this.StartCoroutine_Auto(this.LateLoad());
	}

	public virtual IEnumerator LateLoad()
	{
		if (this.busy)
		{
			yield break;
		}
		this.busy = true;
		// WaitForSeconds runs on scaled time, so with a time scale of zero the wait below would
		// never end.
		if (Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}
		MUI_Fade.Out(this.fadeTime);
		yield return new WaitForSeconds(this.fadeTime);
		this.busy = false;
		Application.LoadLevel(this.sceneName);
	}

	public virtual void Main()
	{
	}

}
