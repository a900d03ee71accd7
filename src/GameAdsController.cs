/// <summary>
/// The game's ad controller: it decides when ads may show. No ad network is linked into this build,
/// so no ad is ever shown.
/// </summary>
public static class GameAdsController
{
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
}
