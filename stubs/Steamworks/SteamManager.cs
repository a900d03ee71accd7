// Stands in for Steamworks.NET's SteamManager: there is no Steam client here, so Steam is never
// initialized and the overlay never opens.
using System;

public static class SteamManager
{
	public static bool Initialized { get { return false; } }

	// Raised with true when the Steam overlay opens and false when it closes.
	public static event Action<bool> overlayActivated;
}
