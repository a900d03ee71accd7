/*
 * Checks once on start whether an Android app with the given package id can be launched, reports
 * the result through a callback, then removes its own object.
 */
using UnityEngine;

[System.Serializable]
public class CheckAppInstalled : MonoBehaviour 
{
	public virtual void Start() 
	{
		isInstalled = false;
		
		AndroidJavaObject puActivity = null;
		try
		{
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
			
			// A null launch intent, or any exception on the way here, leaves isInstalled false.
			puActivity = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
		}
		catch (System.Exception) 
		{
		}

		if (puActivity != null)
		{
			isInstalled = true;
		}
		
		
		// Read isInstalled inside the callback, because the object is destroyed right after it.
		if (resultCallback != null)
		{
			resultCallback.Call(new object[] { this });
		}
		
		Destroy(gameObject);
	}
	
	public string bundleID = "";
	public string customParam = "";
	
	[System.NonSerialized]
	[HideInInspector]
	public Boo.Lang.ICallable resultCallback;
	
	[System.NonSerialized]
	[HideInInspector]
	public bool isInstalled = false;
}
