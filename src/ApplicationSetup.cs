using UnityEngine;

[System.Serializable]
public class ApplicationSetup : MonoBehaviour
{
	public void Awake()
	{
		// Desktop and Windows Store builds aim for 100 fps and all others for 30; the screen never
		// dims while the game runs.
		if(Platform.winStore || Platform.winStandalone || Platform.macOsStandalone || Platform.linuxStandalone)
			Application.targetFrameRate = 100;
		else
			Application.targetFrameRate = 30;
		Screen.sleepTimeout		= SleepTimeout.NeverSleep;
		MultiplayerConfig.StartupIninitialize();
		// The protected prefs are keyed before the saved game is read.
		AntiCheat.Initialize();
		Player.Load();
	}
}
