/*
 * Loads a scene behind a fade, optionally showing a hint as loading text. After the fade it shows
 * a full-screen trip ad when Player allows one, then loads through LoadingLevel when async is set
 * or directly otherwise. The busy flag drops clicks during the wait.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class MUI_click_LoadScene_Progress_Fade : MonoBehaviour
{
	public string sceneName = "";
	public float fadeTime = 1f;
	public bool async;
	public bool showLoadingText = true;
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
		// Resets a paused time scale so the scaled WaitForSeconds below can finish.
		if (Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}
		MUI_Fade.Out(this.fadeTime);
		if (this.showLoadingText)
		{
			MUI_Fade.SetText(ShowHint.GetHintText(MUI_Fade.hint));
		}
		// Resumes slightly before fadeTime; with fadeTime 1 the wait is 0.99 seconds.
		yield return new WaitForSeconds(this.fadeTime - 0.01f);
		// busy is cleared before the ad and load calls, so a click arriving after this point
		// starts another LateLoad.
		this.busy = false;
		if (Player.canShowAdsInCurrentTrip)
		{
			DevConsole.Log("canShowAdsInCurrentTrip -> ShowTripFullScreen");
			GameAdsController.ShowTripFullScreen();
		}
		if (this.async)
		{
			LoadingLevel.LoadLevel(this.sceneName, this.async);
		}
		else
		{
			Application.LoadLevel(this.sceneName);
		}
	}

	public virtual void Main()
	{
	}

}
