using UnityEngine;

// The build's platform and store, read where the game behaves differently per platform. Each flag
// follows the platform the game runs on; the store flags name the store the build was made for, and
// no store's client runs here.
public static class Platform
{
	public static bool iOS						= Application.platform == RuntimePlatform.IPhonePlayer;
	public static bool winStandalone			= Application.platform == RuntimePlatform.WindowsPlayer;
	public static bool macOsStandalone			= Application.platform == RuntimePlatform.OSXPlayer;
	public static bool linuxStandalone			= Application.platform == RuntimePlatform.LinuxPlayer;
	public static bool winStore					= Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64;
	public static bool winPhone					= Application.platform == RuntimePlatform.WP8Player;

	// Android stores.
	public static bool google					= false;
	public static bool amazon					= false;
	public static bool amazonAppstore			= false;
	public static bool amazonUnderground		= false;
	public static bool androidAppsClub			= false;
	public static bool androidLeTang			= false;
	public static bool androidXiaomi			= false;

	public static bool steam					= false;
	public static bool noIAPshop				= false;
	public static bool keyboardAvailable		= winStandalone || macOsStandalone || linuxStandalone || winStore;
	public static bool testVersionWithoutSaves	= false;
}
