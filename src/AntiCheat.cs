/*
 * Configures the anti-cheat library once per run and links its detectors to multiplayer sessions.
 * Initialize sets the protected-prefs options and key, reseeds Unity's random generator, gives
 * each obscured value type a new random key and then starts the obscured-value detector. That
 * detector's callback reaches the multiplayer game only while multiplayerStarted is set.
 * OnStartMultiplayer and OnEndMultiplayer toggle that flag and start or stop the speed-hack
 * detector along with it.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

[Serializable]
public class AntiCheat : MonoBehaviour
{
	[System.NonSerialized]
	protected static bool		initialized = false;
	[System.NonSerialized]
	protected static bool		multiplayerNotCheckCheatingValues = false;
	
	[System.NonSerialized]
	protected static bool		multiplayerStarted;
	
	public static void Initialize()
	{
		// Later calls return at once, so keys are drawn and the config flag is read only on the
		// first call.
		if(initialized)
			return;
		
		initialized				= true;
		ObscuredPrefs.preservePlayerPrefs = false;
		ObscuredPrefs.lockToDevice = ObscuredPrefs.DeviceLockLevel.None;
		
		ObscuredPrefs.ForceLockToDeviceInit();
		ObscuredPrefs.SetNewCryptoKey("YOUR_PREFS_CRYPTO_KEY");
		
		// The seed comes from the clock's minute, second and millisecond: at 12:34:56.789 it is
		// 789 + 56000 + 34*60000 = 2096789.
		UnityEngine.Random.seed = (DateTime.Now.Millisecond + DateTime.Now.Second * 1000 + DateTime.Now.Minute * 1000 * 60);

		ObscuredBool.SetNewCryptoKey((byte)UnityEngine.Random.Range(1000, 100000));
		ObscuredByte.SetNewCryptoKey((byte)UnityEngine.Random.Range(1000, 100000));
		ObscuredChar.SetNewCryptoKey((char)UnityEngine.Random.Range(1000, 100000));
		ObscuredDecimal.SetNewCryptoKey((long)UnityEngine.Random.Range(1000, 100000));
		ObscuredDouble.SetNewCryptoKey((long)UnityEngine.Random.Range(1000, 100000));
		ObscuredFloat.SetNewCryptoKey(UnityEngine.Random.Range(1000, 100000));
		ObscuredInt.SetNewCryptoKey(UnityEngine.Random.Range(1000, 100000));
		ObscuredLong.SetNewCryptoKey((long)UnityEngine.Random.Range(1000, 100000));
		ObscuredQuaternion.SetNewCryptoKey(UnityEngine.Random.Range(1000, 100000));
		ObscuredSByte.SetNewCryptoKey((SByte)UnityEngine.Random.Range(1000, 100000));
		ObscuredShort.SetNewCryptoKey((Int16)UnityEngine.Random.Range(1000, 100000));
		ObscuredString.SetNewCryptoKey(CloudSave_Utils.GenRandomString(10));
		ObscuredUInt.SetNewCryptoKey((uint)UnityEngine.Random.Range(1000, 100000));
		ObscuredULong.SetNewCryptoKey((ulong)((uint)UnityEngine.Random.Range(1000, 100000)));
		ObscuredUShort.SetNewCryptoKey((UInt16)UnityEngine.Random.Range(1000, 100000));
		ObscuredVector2.SetNewCryptoKey(UnityEngine.Random.Range(1000, 100000));
		ObscuredVector3.SetNewCryptoKey(UnityEngine.Random.Range(1000, 100000));
		
		multiplayerNotCheckCheatingValues = GameConfig.GetConfigValueAsBool("MultiplayerNotCheckCheatingValues");
		
		// The detector can fire at any time, so OnObscuredHackDetected checks the session flag
		// itself.
		ObscuredCheatingDetector.StartDetection(OnObscuredHackDetected);
	}
	
	public static void OnObscuredHackDetected()
	{
		if(multiplayerStarted && MultiplayerGame.instance)
			MultiplayerGame.instance.OnObscuredHackDetected();
	}
	
	public static void OnStartMultiplayer()
	{
		multiplayerStarted			= true;
		// This dereferences MultiplayerGame.instance, so the multiplayer game must exist before
		// this call.
		SpeedHackDetector.StartDetection(MultiplayerGame.instance.OnSpeedHackDetected);
	}
	
	public static void OnEndMultiplayer()
	{
		multiplayerStarted			= false;
		SpeedHackDetector.StopDetection();
		// The detector is stopped before it is disposed, so a later OnStartMultiplayer starts it
		// again from scratch.
		SpeedHackDetector.Dispose();
	}
	
	public static bool IsCheckMultiplayerCheating ()
	{
		// This is true only when the config flag is off and the platform is neither iOS nor macOS
		// standalone.
		return multiplayerNotCheckCheatingValues? false: (Platform.iOS || Platform.macOsStandalone)? false: true;
	}
}
