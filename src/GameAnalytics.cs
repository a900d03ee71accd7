/*
 * Keeps one persistent analytics tracker alive across scenes when the player has not turned
 * analytics off, and offers static logging helpers that do nothing unless that tracker exists and
 * is enabled.
 */
using UnityEngine;

[System.Serializable]
public class GameAnalytics : MonoBehaviour 
{
	static public GameAnalytics instance = null; // global instance of the tracker

	protected bool analyticsEnabled = false;

	protected float startTime = 0.0f;

	public virtual void Awake() 
	{
		analyticsEnabled = AreEnabledAnalytics();
		// When analytics are off at startup the object destroys itself, so instance stays null and
		// every helper returns early even if analytics are enabled later.
		if (instance == null && analyticsEnabled) 
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else 
		{
			Destroy( gameObject );
		}
	}
	
	public virtual void Start() 
	{
		startTime = Time.time;
	}
	
	public virtual void Update() {
		
	}

	static public bool AreEnabledAnalytics()
	{
		// A missing key counts as enabled; a stored 0 means enabled, and any other value means
		// disabled.
		return (PlayerPrefs.HasKey("GoogleAnalyticsDisabled") ? PlayerPrefs.GetInt("GoogleAnalyticsDisabled") == 0 : true);
	}
	
	static public void EnableAnalytics(bool enable)
	{
		if (enable)
			PlayerPrefs.SetInt("GoogleAnalyticsDisabled", 0);
		else
			PlayerPrefs.SetInt("GoogleAnalyticsDisabled", 1);
	
		if (instance)
			instance.analyticsEnabled = enable;
	}

	static public void LogApplicationExit()
	{
		if (!instance || !instance.analyticsEnabled)
			return;
		
		float duration = Time.time - instance.startTime;
	}
	
	static public void LogMissionStarted(string type)
	{
		// The mission helpers forward to LogAnalyticsEvent under the Gameplay category, with value
		// 1 and the mission type as the label.
		LogAnalyticsEvent("Gameplay", "MissionStarted", type, 1);
	}

	static public void LogMissionVictory(string type)
	{
		LogAnalyticsEvent("Gameplay", "MissionVictory", type, 1);
	}

	static public void LogMissionDefeat(string type)
	{
		LogAnalyticsEvent("Gameplay", "MissionDefeat", type, 1);
	}

	static public void LogMissionDraw(string type)
	{
		LogAnalyticsEvent("Gameplay", "MissionDraw", type, 1);
	}
	
	static public void LogAnalyticsEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		if (!instance || !instance.analyticsEnabled)
			return;
	}
}
