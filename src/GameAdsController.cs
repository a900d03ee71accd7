using System;
using UnityEngine;

/// <summary>
/// The game's ad controller: it decides when ads may show. No ad network is linked into this build,
/// so no ad is ever shown: the ads that would show are counted, the banner's going off and on is
/// logged, a reward video plays nothing and counts as watched to its end, and the offer wall pays
/// nothing.
/// </summary>
public static class GameAdsController
{
	public enum eVideoAdRewardType
	{
		freeGold,
		freeFullRepair,
		missionFullRepair
	}

	[System.NonSerialized]
	private static bool removedAds;

	/// <summary>
	/// The player bought the removal of ads: none shows from now on.
	/// </summary>
	public static void OnHasRemovedAds()
	{
		removedAds = true;
	}

	/// <summary>
	/// A full-screen ad at a scene change (or on the way back from a multiplayer match), unless the
	/// player removed ads; the count is what an ad network would have shown.
	/// </summary>
	public static void ShowFullScreen(bool backFromMultiplayer)
	{
		if (!removedAds)
			fullScreenAdsShown++;
	}

	[System.NonSerialized]
	public static int fullScreenAdsShown;

	public static bool HasRemovedAds()
	{
		return removedAds;
	}

	/// <summary>
	/// The full-screen ad of a trip to sea.
	/// </summary>
	public static void ShowTripFullScreen()
	{
		ShowFullScreen(false);
	}

	// Screens that hide the banner, open now; the banner shows while none is (and ads are not removed).
	[System.NonSerialized]
	public static int bannerOffCount;

	public static void OnEnterBannerOff()
	{
		if (bannerOffCount++ == 0 && !removedAds)
			DevConsole.Log("Ads: banner off");
	}

	public static void OnLeaveBannerOff()
	{
		if (--bannerOffCount == 0 && !removedAds)
			DevConsole.Log("Ads: banner on");
	}

	/// <summary>
	/// The ad network always has a reward video ready (here it plays nothing).
	/// </summary>
	public static bool IsAvailableRewardVideoAd()
	{
		return true;
	}

	/// <summary>
	/// A reward of this type may be given again once the config's wait,
	/// "WatchRewardVideoAdWaitMinutes_&lt;type&gt;", has passed since the last one.
	/// </summary>
	public static bool IsWatchVideoRewardPossible(eVideoAdRewardType t)
	{
		string key = "VideoRewardLastWatchTime_" + t;
		if (!PlayerPrefs.HasKey(key))
			return true;
		DateTime last = new DateTime(long.Parse(PlayerPrefs.GetString(key)));
		return DateTime.Now >= last.AddMinutes(GameConfig.GetConfigValueAsFloat("WatchRewardVideoAdWaitMinutes_" + t));
	}

	public static void SetVideoRewardLastWatchTime(eVideoAdRewardType t)
	{
		PlayerPrefs.SetString("VideoRewardLastWatchTime_" + t, DateTime.Now.Ticks.ToString());
	}

	/// <summary>
	/// Plays a reward video; the callback gives the reward once the video was watched to its end.
	/// </summary>
	public static void ShowRewardVideoAd(Action watchedCallback, eVideoAdRewardType t)
	{
		DevConsole.Log("Ads: reward video " + t);
		watchedCallback();
	}

	/// <summary>
	/// The ad network's offer wall is always ready (here it shows no offer, so it pays nothing).
	/// </summary>
	public static bool IsIronSourceOfferWallAvailable()
	{
		return true;
	}

	public static void ShowIronSkyOfferWall()
	{
		offerWallsShown++;
	}

	[System.NonSerialized]
	public static int offerWallsShown;
}
