/*
 * Controls single-player game speed through Time.timeScale. One shortcut cycles 1x to 3x, or to 5x
 * in the open world; another toggles pause; the Steam overlay pauses and restores. A per-second
 * real-time frame count feeds lowFPSframesNow, which drops 5x to the slower 4x rate. After each
 * change, UpdateMaterial refreshes the speed and pause materials, the game-condition displays and
 * the sails UI. The object removes itself in a multiplayer game, after applying 2x when the config
 * asks, and once the player is in a base or town.
 */
using UnityEngine;

[System.Serializable]
public class TimeManager : MonoBehaviour
{
	public Material x1;
	public Material x2;
	public Material x0;
	public Material pauseOff;
	public Material pauseOn;
	public static float x3speed = 3.0f;
	public static float x5speed = 5.0f;
	public static float x5speed_lowfps = 4.0f;
	public static int lowFPSlimit = 13;
	public ShowGameCondition[] updateGameConditions;
	public GameObject pauseButton;
	
	protected bool pausedBySteamOverlay;
	protected float timeScaleBeforeSteamOverlay;
	/// <summary>
	/// Restored on resume; it also picks the speed material while paused.
	/// </summary>
	protected float timeScaleBeforePause = 1f;
	
	private float timeSum = 0;
	private int framesCnt = 0;
	/// <summary>
	/// Slow-second score from 0 to 10; 5 or more counts as a low frame rate.
	/// </summary>
	private int lowFPSframesNow = 0;
	
	public TimeManager() { }

	public void Start()
	{
		if (MultiplayerGame.instance)
		{
			if (MultiplayerGame.instance.GetGameConfig() != null && MultiplayerGame.instance.GetGameConfig().speed2x)
				Time.timeScale = 2f;
			Destroy(this.gameObject);
		}
		else
		{
			Time.timeScale = 1f;
			UpdateMaterial();
		}
	}
	
	public void OnEnable()
	{
		if (Platform.steam && SteamManager.Initialized)
			SteamManager.overlayActivated += OnSteamOverlayActivatedEvent;
		UpdateMaterial();
	}
	
	public void OnDisable()
	{
		if (Platform.steam && SteamManager.Initialized)
			SteamManager.overlayActivated -= OnSteamOverlayActivatedEvent;
	}
	
	public void Pause()
	{
		if (Time.timeScale != 0)
		{
			this.timeScaleBeforePause = Time.timeScale;
			Time.timeScale = 0;
			Message.Show(Trl.Get("tTimePaused"), 1);
		}
		else
		{
			Time.timeScale = timeScaleBeforePause;
			
			// The resume message is chosen by comparing the stored scale with the speed constants;
			// any other value shows none.
			if (timeScaleBeforePause == 1f)
				Message.Show(Trl.GetFormat("tTimeX", "1"), 3);
			else if (timeScaleBeforePause == x3speed)
				Message.Show(Trl.GetFormat("tTimeX", "3"), 9);
			else if (timeScaleBeforePause == x5speed || timeScaleBeforePause == x5speed_lowfps)
				Message.Show(Trl.GetFormat("tTimeX", "5"), 15);
		}
		UpdateMaterial();
	}
	
	public void ChangeTime()
	{
		// From pause it only resumes; from 1x it goes to 5x or 3x; from any other nonzero scale it
		// returns to 1x.
		if (Time.timeScale == 0)
		{
			Time.timeScale = timeScaleBeforePause;
			if (timeScaleBeforePause == 1f)
				Message.Show(Trl.GetFormat("tTimeX", "1"), 3);
			else if (timeScaleBeforePause == x3speed)
				Message.Show(Trl.GetFormat("tTimeX", "3"), 9);
			else if (timeScaleBeforePause == x5speed || timeScaleBeforePause == x5speed_lowfps)
				Message.Show(Trl.GetFormat("tTimeX", "5"), 15);
		}
		else if (Time.timeScale == 1f)
		{
			if (OpenWorld.Active())
			{
				if (lowFPSframesNow >= 5)
				{
					Time.timeScale = x5speed_lowfps;
					Debug.Log("TimeManager low fps -> timeScale lowered");
				}
				else
					Time.timeScale = x5speed;
				Message.Show(Trl.GetFormat("tTimeX", "5"), 15);
			}
			else 
			{
				Time.timeScale = x3speed;
				Message.Show(Trl.GetFormat("tTimeX", "3"), 9);
			}
		}
		else
		{
			Time.timeScale = 1f;
			Message.Show(Trl.GetFormat("tTimeX", "1"), 3);
		}
		UpdateMaterial();
	}
	
	public void Update()
	{
		StepFPS();
		
		if (lowFPSframesNow >= 5 && Time.timeScale == x5speed)
		{
			Time.timeScale = x5speed_lowfps;
			Debug.Log("TimeManager low fps -> timeScale lowered");
		}

		if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SetGameSpeed) && ! MultiplayerGame.instance)
			ChangeTime();
		
		if (KeyboardShortcuts.GetKeyDown(KbdShortcut.Pause) && ! MultiplayerGame.instance)
			Pause();

		if (Player.IsInBaseOrTown())
			Destroy(this.gameObject);
	}
	
	public void StepFPS()
	{
		if (Time.timeScale == 0) // game paused
		{
			this.timeSum = 0;
			this.framesCnt = 0;
		}
		else
		{
			// Dividing by timeScale gives real seconds: at 5x, a 0.25 s deltaTime adds 0.05.
			this.timeSum += Time.deltaTime / Time.timeScale;
			this.framesCnt += 1;
			
			if (this.timeSum >= 1f) // measured 1 second of real time
			{
				int fps = this.framesCnt;
				// Subtracting keeps any overshoot for the next second.
				this.timeSum -= 1f;
				this.framesCnt = 0;
				
				// Each slow second adds 1 and each fast one removes 2, so five slow seconds from 0
				// reach the limit, and one fast second then drops it to 3.
				if (fps <= lowFPSlimit)
					lowFPSframesNow = Mathf.Min(lowFPSframesNow+1, 10);
				else
					lowFPSframesNow = Mathf.Max(lowFPSframesNow-2, 0);
			}
		}
	}
	
	public void UpdateMaterial()
	{
		// While paused, the pre-pause scale picks the material, so a paused 3x still shows x2.
		float grossTimeScale = (Time.timeScale != 0) ? Time.timeScale : timeScaleBeforePause;
		if (grossTimeScale > 1f)
			GetComponent<Renderer>().material = x2;
		else
			GetComponent<Renderer>().material = x1;
		
		if (pauseButton)
			if (Time.timeScale == 0)
				pauseButton.GetComponent<Renderer>().material = pauseOn;
			else
				pauseButton.GetComponent<Renderer>().material = pauseOff;
		
		if (updateGameConditions != null)
			for (int i = 0; i < updateGameConditions.Length; i++)
				updateGameConditions[i].UpdateShow(false);
		
		if (ShipControl.Instance())
			ShipControl.Instance().UpdateSailsUIPos();
	}
	
	public void OnSteamOverlayActivatedEvent(bool active)
	{
		if (Player.IsInBaseOrTown() || MultiplayerGame.instance)
			return;
		if (active)
		{
			// Only a running game is paused, and only a pause made here is undone when the overlay
			// closes.
			if (Time.timeScale > 0)
			{
				pausedBySteamOverlay = true;
				timeScaleBeforeSteamOverlay = Time.timeScale;
				Time.timeScale = 0;
			}			
		}
		else if (pausedBySteamOverlay)
		{
			pausedBySteamOverlay = false;
			Time.timeScale = timeScaleBeforeSteamOverlay;
		}
		UpdateMaterial();
	}
}
