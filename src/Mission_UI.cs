/*
 * Runs the mission, base and town UI through one MonoBehaviour that Awake registers in a static
 * field, which all the static methods read. The UI covers end-of-mission windows, a modal message
 * box with a bool callback, timed info messages, scrolling multiplayer chat, the race score panel,
 * screenshots, ad and offer-wall rewards, and free bonus item notices. Each frame, Update expires
 * the info message, advances the chat scroll and blink timers, and refreshes the revenge buttons
 * on the multiplayer finish window. LateUpdate retries a race score layout that was deferred. The
 * GameCondition_ methods set result.result to true when their condition holds and otherwise leave
 * it untouched.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Mission_UI : MonoBehaviour {

    public GameObject mapButton;
    public GameObject noMapButton;
	public GameObject noMapPortButton;
    public GameObject VictoryWindow;
	public TextMesh victoryText;
    public GameObject DefeatWindow;
    public GameObject MultiplayerFinishMissionWindow;
    /// <summary>
    /// ShowMultiplayerFinishMissionWindow fills these by fixed index, so the array needs at least
    /// 14 entries: 0 title, 1 subtitle, 2-4 dealt hull/sail/crew damage, 5-7 received damage, 8-10
    /// damage/victory/total gold, 11 experience, 12 score points, 13 tournament points.
    /// </summary>
    public TextMesh[] MultiplayerFinishMissionTexts;
    /// <summary>
    /// All entries are dimmed on a loss, and entries 1 and 2 are toggled by the stats checks, so at
    /// least three are required.
    /// </summary>
    public TextMesh[] MultiplayerFinishMissionVictoryLabels;
    /// <summary>
    /// The renderers of these items blink after chat arrives while the finish window is open; null
    /// entries are skipped.
    /// </summary>
    public GameObject[] MultiplayerFinishShowChatButtonItems;
    public GameObject MultiplayerFinishButtonClose;
    public GameObject MultiplayerFinishButtonClose2;
    public GameObject MultiplayerFinishButtonRevenge;
    public TextMesh MultiplayerFinishButtonRevengeText;
    public CloudSave_Checkbox MultiplayerFinishButtonRevengeReady;
    public GameObject MultiplayerFinishButtonShop;
    public GameObject MultiplayerLostShipsWindow;
    public GameObject MessageBoxWindow;
    public GameObject IngameMessageWindow;
    public GameObject MultiplayerWarningWindow;
    public TextMesh MultiplayerWarningText;

    /// <summary>
    /// Deactivated when an end-of-mission window, the lost ships window or a message box that hides
    /// windows appears; null entries are skipped.
    /// </summary>
    public GameObject[] windowsToHide;
	
	public GameIAPShop iapShopScript;

	public MultiplayerGameChatScreenKeyboard chatKeyboard;
	public MultiplayerGameChatScreenKeyboard chatInputKeyboard;
	/// <summary>
	/// One TextMesh per visible chat row. Outside a multiplayer game Start destroys them and leaves
	/// an empty array, which makes every chat routine return early.
	/// </summary>
	public TextMesh[] chatLines;
	/// <summary>
	/// Seconds between scroll steps in StepChat, each of which drops the oldest buffered line; a
	/// larger value scrolls more slowly.
	/// </summary>
	public float chatScrollSpeed = 2.0f;
    public Color chatTextColorTeam;

	public TextMesh freeBonusItemText;
	public GameObject freeBonusItemIcon;
	public TextMesh freeBonusItemIconText;

	public GameObject timeLimitItem;
	public TextMesh timeLimitText;

	public GameObject racingInfoItem;
	public TextMesh racingInfoText;

	public GameObject racingScoreWindow;
    public TextMesh racingScoreText;
    public TextMesh racingScoreTitle;
    public GameObject racingScoreBkg;
	
	public Window_Quest windowQuest;
	public GameObject windowFreeIAPItemInfo;
	public GameObject windowSettingsCustomColorFX;

    /// <summary>
    /// Callback for the open message box. The click handlers clear it before invoking it, so a
    /// second click does nothing and the callback may open a new box without losing its own
    /// callback.
    /// </summary>
    Boo.Lang.ICallable messageBoxCallback;
    /// <summary>
    /// Time.time at which the info message hides itself; 0 means no timeout is pending.
    /// </summary>
    float messageInfoHideTime = 0;
    bool ingameMessageCanBeSkipped = false;

    /// <summary>
    /// Set once by BackFromMissionToBase and never cleared in this class; while it is true, end
    /// windows, message boxes, new info messages and further returns to base are ignored.
    /// </summary>
    bool closingGame = false;

    /// <summary>
    /// These two flags hold the outcome shown in the finish window; OnClickMultiplayerFinishMission
    /// reads them to choose the result it reports.
    /// </summary>
    bool finishMissionVictory = false;
    bool finishMissionDraw = false;
    /// <summary>
    /// Parallel buffers, oldest entry first; every add and remove touches both lists so an index
    /// always pairs a text with its team-only flag.
    /// </summary>
    List<string> scrolledChatLines = new List<string>();
    List<bool> scrolledChatLinesForTeamOnly = new List<bool>();
    float lastChatScrollSpeedTime = 0;
    /// <summary>
    /// Set when a chat line arrives; StepChat refills the rows only once the first row is active in
    /// the hierarchy.
    /// </summary>
    bool updateChatLines = false;
    
	/// <summary>
	/// Time of the next blink toggle for the show-chat button items; 0 means idle.
	/// </summary>
	float blinkMultiplayerShowChatButtonsTime = 0;
	/// <summary>
	/// Remaining blink cycles. It drops by one only when the items turn visible again, so 5 gives
	/// five off/on cycles.
	/// </summary>
	float blinkMultiplayerShowChatButtonsCount = 0;
	/// <summary>
	/// Next toggle time for the blinking revenge label; 0 until a revenge request is first seen.
	/// </summary>
	float blinkMultiplayerFinishMissionRevange = 0;
    /// <summary>
    /// Latches true the first time the local player is ready for revenge and stays true for this
    /// component, keeping the ready checkbox shown.
    /// </summary>
    bool readyStartRevengeByLocalPlayer = false;
    /// <summary>
    /// Time.time when Start ran; the free bonus notices are offered only in the first 60 seconds
    /// after it.
    /// </summary>
    float startTime = 0;
    GameObject captureAndSave;
    /// <summary>
    /// Last blink state sent to the time limit item, so StartBlink and StopBlink are sent only when
    /// the state changes.
    /// </summary>
    bool timeLimitBlinking;
    Color chatTextColorNormal;
    /// <summary>
    /// Ensures the normal chat color is captured only once, before FillChatLines can recolor row 0
    /// with the team color.
    /// </summary>
    bool chatTextColorNormalInitialized = false;

    /// <summary>
    /// Set when the race score background was inactive during a layout request; LateUpdate then
    /// retries every frame until the layout runs.
    /// </summary>
    bool updateRacingScoreBkg;
    /// <summary>
    /// Start records the background's initial transform; UpdateRacingScoreBkg uses it as the
    /// minimum size and as the anchor when the panel grows.
    /// </summary>
    Vector3 racingScoreBkgInitPos;
    Vector3 racingScoreBkgInitScale;

	bool showMultiRacingScore = true;

    [NonSerialized]
    private static Mission_UI inst;

    /// <summary>
    /// Per instance, so it resets with each scene. The static flag below persists across scene
    /// loads for the lifetime of the process.
    /// </summary>
    protected bool shownFreeBonusItemMessage = false;
    [NonSerialized]
    protected static  bool shownIAPFreeBonusItemInfo = false;

    /// <summary>
    /// Adapts an Action&lt;bool&gt; to the ICallable the message box stores. Call casts args[0] to
    /// bool, so invokers must pass a bool as the first argument, as the three click handlers do.
    /// </summary>
    public class BoolCallable : Boo.Lang.ICallable
    {
        readonly Action<bool> handler;

        public BoolCallable(Action<bool> handler)
        {
            this.handler = handler;
        }

        public object Call(object[] args)
        {
            handler((bool)args[0]);
            return null;
        }
    }

public Mission_UI()
{
}
    /// <summary>
    /// Resets the end-of-mission and warning windows to hidden, shows the map button, and registers
    /// this component as the instance the static API uses, so no static member works before some
    /// Mission_UI has awakened.
    /// </summary>
    public  virtual void Awake()
    {
        mapButton.SetActive(true);
        VictoryWindow.SetActive(false);
        DefeatWindow.SetActive(false);
        MultiplayerFinishMissionWindow.SetActive(false);
        MultiplayerLostShipsWindow.SetActive(false);
        MultiplayerWarningWindow.SetActive(false);
        inst = this;
    }
    
    public static Mission_UI Instance()
    {
        return inst;
    }

    /// <summary>
    /// Takes row 0's color as the normal chat color. Start repeats the same guarded check in case
    /// the rows were not available here.
    /// </summary>
    public virtual void OnEnable()
    {
        if (chatLines.Length > 0 && !chatTextColorNormalInitialized)
        {
            chatTextColorNormalInitialized = true;
            chatTextColorNormal = chatLines[0].color;
        }
    }

    /// <summary>
    /// Prepares chat, hides the time limit and race items, and records the race background
    /// transform and start time. It then hooks up screenshot support, fills the free bonus text
    /// after 2 s, and after another 0.5 s starts the reward and bonus-info coroutines when the
    /// player is in base or town.
    /// </summary>
    public virtual IEnumerator Start()
    {	
		// With no multiplayer game the chat rows are destroyed and replaced by an empty array; the
		// Length == 0 checks elsewhere depend on this.
		if (!MultiplayerGame.instance)
		{
			for(int i = 0; i < chatLines.Length; ++i)		            
				UnityEngine.Object.Destroy(chatLines[i].gameObject);				
			chatLines = new TextMesh[0];
		}
        
		if (chatLines.Length > 0 && !chatTextColorNormalInitialized)
		{
			chatTextColorNormalInitialized = true;
			chatTextColorNormal = chatLines[0].color;
		}

        FillChatLines();

		timeLimitItem.SetActive(false);
		racingInfoItem.SetActive(false);
        racingScoreWindow.SetActive(false);

        // Captured before any UpdateRacingScoreBkg call resizes the background, so the stored
        // values are the designed size.
        racingScoreBkgInitPos = racingScoreBkg.transform.localPosition;
        racingScoreBkgInitScale = racingScoreBkg.transform.localScale;
        startTime = Time.time;

		// Screenshots are set up only when neither Android store flag is set. An existing
		// CaptureAndSave in the scene is reused, otherwise the Resources prefab is instantiated;
		// if both fail, captureAndSave stays null and OnTakeScreenshot logs and stops.
		if (!Platform.androidAppsClub && !Platform.androidLeTang)
		{
			CaptureAndSave capture = (CaptureAndSave)FindObjectOfType(typeof(CaptureAndSave));

			if (capture)
				captureAndSave = capture.gameObject;
			else
			{
				UnityEngine.Object prefab = Resources.Load("CaptureAndSave/CaptureAndSave");
					
				if (prefab)
					captureAndSave = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			}
			

			if (captureAndSave)
			{
                // These subscribe to static events; OnDestroy removes them under the same
                // condition, so the handlers do not outlive this component.
                CaptureAndSaveEventListener.onError += OnScreenshotError;
                CaptureAndSaveEventListener.onSuccess += OnScreenshotSuccess;
                
				((CaptureAndSave)captureAndSave.GetComponent(typeof(CaptureAndSave))).FILENAME_PREFIX = "ThePirate_Screenshot";
				((CaptureAndSave)captureAndSave.GetComponent(typeof(CaptureAndSave))).ALBUM_NAME = "The Pirate Caribbean Hunt";
			}
		}

		yield return new WaitForSeconds(2.0f);

		if (iapShopScript.HaveFreeBonusItem())
		{
			string sku = iapShopScript.GetFreeBonusItemSku();
			
			if (freeBonusItemText)
			{
				// A sku of "*" selects the generic any-second-item message, and the icon-material
				// branch below is skipped for it.
				if (sku == "*")
					freeBonusItemText.text = Trl.Get("tIAPGetBonusAnySecondItemMessage");
				else
					freeBonusItemText.text = Trl.GetFormat("tIAPGetFreeBonusItemMessage", Trl.Get("tName_"+GameIAPShop.GetSkuForTrl(sku)));
				
				// A positive bonus item id adds a line limiting the bonus to one purchase.
				if (iapShopScript.GetFreeBonusItemId() > 0)
					freeBonusItemText.text += "\n" + Trl.Get("tIAPGetBonusOnlyOnePurchase");

				eSpecial special = iapShopScript.GetFreeBonusItemSpecial();
				// eSpecial.num means the bonus carries no special, so no extra line is appended.
				if (special != eSpecial.num)
					freeBonusItemText.text += "\n" + Trl.Get("tIAPInfoSpecial_"+special);
			}
            
            if (freeBonusItemIconText && sku == "*")
            {
                freeBonusItemIconText.text = Trl.Get("tIAPGetBonusAnySecondItemInfo");
            }
            
            if (freeBonusItemIcon && iapShopScript && sku != "*")
            {
            	IAPShopItem iapItem = iapShopScript.gameCallbacks.FindIAPShopItemFromSku(sku);
                
                // The icon material is replaced only when the shop item, its material and the icon
                // renderer all exist; otherwise the prefab's material remains.
                if (iapItem != null && iapItem.iconMaterial && freeBonusItemIcon.renderer)
                    freeBonusItemIcon.renderer.material = iapItem.iconMaterial;
            }
		}

        yield return new WaitForSeconds(0.5f);
        // Both coroutines start only in base or town. The offer-wall poller loops for as long as
        // this component lives.
        if (Player.IsInBaseOrTown())
            StartCoroutine(ShowRewardFromIronSrcOfferWall());
		if (Player.IsInBaseOrTown())
			StartCoroutine(ShowIAPFreeBonusItemInfo());
    }

    public virtual void OnDestroy()
    {
		if (!Platform.androidAppsClub && !Platform.androidLeTang && captureAndSave)
		{
			CaptureAndSaveEventListener.onError -= OnScreenshotError;
			CaptureAndSaveEventListener.onSuccess -= OnScreenshotSuccess;
		}
    }

    /// <summary>
    /// Expires the timed info message, then advances chat and the finish window state on every
    /// frame.
    /// </summary>
    public virtual void Update()
    {
        // Example: MessageInfo with showtime 3 at Time.time 10 stores 13, and the first frame
        // after 13 hides the window and resets the timer to 0.
        if (messageInfoHideTime > 0 &&
            Time.time > messageInfoHideTime)
        {
            IngameMessageWindow.SetActive(false);
            messageInfoHideTime = 0;
            ingameMessageCanBeSkipped = false;
        }

        StepChat();
        UpdateMultiplayerFinishWindow();
    }
    
    public virtual void LateUpdate()
    {
        if (updateRacingScoreBkg)
            UpdateRacingScoreBkg();
    }

    public virtual void RestartMission()
    {
        Player.Load();
    }

    /// <summary>
    /// Runs at most once, because closingGame blocks re-entry, including from concurrent
    /// coroutines. In multiplayer it records the result unless a revenge restart is in progress; in
    /// single player it reloads the player. It then fades for one second, shuts down networking,
    /// and loads the game or multiplayer level.
    /// </summary>
    public virtual IEnumerator BackFromMissionToBase(eBackFromMulti result)
    {
        if (closingGame)
            yield break;

        closingGame = true;
        
		bool multiplayer = false;
		bool multiplayerQuickStart = false;
		if (MultiplayerGame.instance)
		{
			if (!MultiplayerGame.instance.IsRestartingRevenge())
				Player.BackFromMulti(result, MultiplayerGame.instance.GetGameConfig().gameType);
			multiplayer = true;
			multiplayerQuickStart = MultiplayerGame.instance.IsQuickStartGameMode();
		}
		else
        	Player.Load();

		MUI_Fade.Out(1.0f);
		yield return new WaitForSeconds(1.0f);
		
		// Called in single player too, because the fade path is shared; it is a static call and
		// does not depend on MultiplayerGame.instance.
		MultiplayerGame.ShutdownNetwork();
		
		if (multiplayer)
			MultiplayerSession.SetIsComingBackFromMultiplayerMission(multiplayerQuickStart);
		
        LoadingLevel.LoadLevel(!multiplayer ? LoadingLevel.levelGame : LoadingLevel.levelMultiplayer, false, null, multiplayer);
    }

    public static bool IsClosingGame()
    {
        return inst.closingGame;
    }


    /// <summary>
    /// In a race where another player is still racing, the local player becomes an observer, gets
    /// an info box, and has the score panel forced visible, and the mission continues. Otherwise
    /// the stored flags pick the result passed to BackFromMissionToBase.
    /// </summary>
    public virtual void OnClickMultiplayerFinishMission()
    {
		DevConsole.Log("OnClickMultiplayerFinishMission victory="+finishMissionVictory+" draw="+finishMissionDraw);

        if (MultiplayerGame.instance &&
            MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing &&
            Mission_Multiplayer.instance &&
            Mission_Multiplayer.instance.GetOtherPlayerNotFinishedRacing(false) != null)
        {
            Mission_Multiplayer.instance.SwitchFinishedPlayerToObserver();

            MessageBoxNoTranslate(Trl.Get("tNetRacingFinishedByPlayerInfo"), false, null);

			if (!showMultiRacingScore)
				OnSwithShowMultiRacingScore();
        }
        else
        {
	        // Victory wins over draw: victory true returns Victory, victory false with draw true
	        // returns Draw, and both false return Defeat.
	        StartCoroutine(BackFromMissionToBase(!finishMissionVictory ? !finishMissionDraw ? eBackFromMulti.eBackFromMulti_Defeat : eBackFromMulti.eBackFromMulti_Draw : eBackFromMulti.eBackFromMulti_Victory));
		}
    }

    public virtual void OnClickMultiplayerFinishRevenge()
    {
        if (MultiplayerGame.instance)
            MultiplayerGame.instance.RequestLocalPlayerRevenge();
    }

    public virtual void OnClickMultiplayerReadyRevenge()
    {
        if (MultiplayerGame.instance)
            MultiplayerGame.instance.SetReadyLocalPlayerRevenge();
    }
    public virtual void OnClickMultiplayerLostShips()
    {
        DevConsole.Log("OnClickMultiplayerLostShips");
    }
    
    /// <summary>
    /// The button is offered only when a free-gold video reward is possible and a rewarded video is
    /// loaded.
    /// </summary>
    public virtual void GameCondition_CanShowRewardForViewAds(GameConditionResult result)
    {
        if (GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeGold) &&
            GameAdsController.IsAvailableRewardVideoAd())
            result.result = true;
    }
    /// <summary>
    /// Opens a yes/no box that shows the gold amount; the answer reaches OnResultRewardForViewAds
    /// through BoolCallable.
    /// </summary>
    public virtual void OnClickRewardForViewAds()
    {
        string s = null;
        s = Trl.GetFormat("tMessageRewardForViewAds_video", GameIAPShop.GetWatchRewardVideoAdGold().ToString());
        
        MessageBoxNoTranslate(s, true, new BoolCallable(OnResultRewardForViewAds));
    }
    /// <summary>
    /// Shows the rewarded video only after a yes; on completion, RewardVideoAdWatchedCallback is
    /// called.
    /// </summary>
    public virtual void OnResultRewardForViewAds(bool yes)
    {
        if (!yes)
            return;

        GameAdsController.ShowRewardVideoAd(RewardVideoAdWatchedCallback,
            GameAdsController.eVideoAdRewardType.freeGold);
    }
    /// <summary>
    /// Leaves the granting to the shop script, then confirms the amount using the same gold getter
    /// the offer used.
    /// </summary>
    public virtual void RewardVideoAdWatchedCallback()
    {
        iapShopScript.RewardVideoAdWatchedCallback();
        string s = Trl.GetFormat("tMessageRewardForViewAdsReceived", GameIAPShop.GetWatchRewardVideoAdGold().ToString());
        MessageBoxNoTranslate(s, false, null);
        SoundManager.Play(eSoundFX.check_out);
    }
    
    public virtual void GameCondition_CanShowOfferWall(GameConditionResult result)
    {
        if (GameAdsController.IsIronSourceOfferWallAvailable())
            result.result = true;
    }
    
    public virtual void OnClickShowOfferWall()
    {
        if (GameAdsController.IsIronSourceOfferWallAvailable())
            GameAdsController.ShowIronSkyOfferWall();
    }

    /// <summary>
    /// Adds to any amount not yet consumed in the persistent obscured prefs, so several callbacks
    /// before the next poll sum up. Example: 50 stored plus 30 saves 80. It is static, so it works
    /// with no UI instance present.
    /// </summary>
    public static void AddRewardFromIronSrcOfferWall(int gold)
    {
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IronSrcOfferWallValue"))
            gold += CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("IronSrcOfferWallValue");

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("IronSrcOfferWallValue", gold);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
    }
    /// <summary>
    /// Polls once a second. The key is read, deleted and saved before the gold is added, so one
    /// stored value is granted once, and the message shows the combined total.
    /// </summary>
    public virtual IEnumerator ShowRewardFromIronSrcOfferWall()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);

            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IronSrcOfferWallValue"))
            {
                int gold = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("IronSrcOfferWallValue");
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey("IronSrcOfferWallValue");
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

                Player.AddGold(gold);
                Player.SaveAfterReward();

                string msg = Trl.GetFormat("tMessageRewardForViewAdsReceived", gold.ToString());
                MessageBoxNoTranslate(msg, false, null);
                SoundManager.Play(eSoundFX.check_out);
            }
        }
    }

    /// <summary>
    /// True only when all hold: the bonus message was not clicked yet, fewer than 60 s have passed
    /// since Start, the shop has a free bonus item, and the platform has an IAP shop.
    /// </summary>
    public virtual void GameCondition_CanShowFreeBonusItem(GameConditionResult result)
    {
        if (shownFreeBonusItemMessage)
            return;
        if (Time.time - startTime >= 60)
        	return;
        if (!iapShopScript.HaveFreeBonusItem())
            return;
        if (Platform.noIAPshop)
            return;
        
        result.result = true;
    }

    public virtual void OnClickMessageFreeBonusItem()
    {
		shownFreeBonusItemMessage = true;
		shownIAPFreeBonusItemInfo = true; //if we tap it from outside battle it then will not show in battle

        SoundManager.Play(eSoundFX.check_out);
    }
    /// <summary>
    /// Uses the same conditions as GameCondition_CanShowFreeBonusItem plus the static
    /// once-per-process flag and a config switch. These are checked once up front; it then waits 2
    /// s and polls every second until the in-game UI is visible before showing the info window.
    /// </summary>
    public virtual IEnumerator ShowIAPFreeBonusItemInfo()
    {
        if (!Player.IsInBaseOrTown())
            yield break;

        // The empty block with an else is the negated condition: any failing check ends the
        // coroutine.
        if (!shownIAPFreeBonusItemInfo &&
            !shownFreeBonusItemMessage &&
            !(Time.time - startTime >= 60) &&
            iapShopScript.HaveFreeBonusItem() &&
            !Platform.noIAPshop) {}
        else
            yield break;
        
        if (!GameConfig.GetConfigValueAsBool("ShowIAPFreeBonusItemsInfo"))
            yield break;

        yield return new WaitForSeconds(2.0f);

        while (!IngameUI.IsVisible())
            yield return new WaitForSeconds(1.0f);

		// Marked as shown even when the window is not assigned, so the wait is not repeated later
		// in the process.
		shownIAPFreeBonusItemInfo = true;

        if (windowFreeIAPItemInfo)
        {
			IngameUI.Hide();
            windowFreeIAPItemInfo.SetActive(true);
            SoundManager.Play(eSoundFX.check_out);
        }
    }

	public static void SetVictoryText(string t)
	{
		inst.victoryText.text = t;
	}

    /// <summary>
    /// Ignored once the game is closing. It clears zoom, chat, the lost ships window and
    /// windowsToHide, then shows the multiplayer finish window as a victory, or in single player
    /// the victory window together with the map button.
    /// </summary>
    public static void Victory()
    {
        if (IsClosingGame())
            return;
        
        ShipControl.Instance().ZoomOff();

		HideMultiplayerChat();
		
        inst.MultiplayerLostShipsWindow.SetActive(false);

        foreach (GameObject ui in inst.windowsToHide)
        {
            if (ui != null)
                ui.SetActive(false);
        }
        if (MultiplayerGame.instance)
            ShowMultiplayerFinishMissionWindow(true, false);
        else
        {
	        inst.VictoryWindow.SetActive(true);
	        inst.mapButton.SetActive(true);
		}

        SoundManager.Play(eSoundFX.mission_succeed);
    }
    

    /// <summary>
    /// Reads MultiplayerGame.instance throughout, so it is called only while a multiplayer game
    /// exists, as Victory, Defeat and Draw do. It fills the finish window's texts by index, dims
    /// the reward rows on a loss, decides which stats rows appear, and sets the close and revenge
    /// buttons.
    /// </summary>
    public static void ShowMultiplayerFinishMissionWindow(bool victory, bool draw)
    {
		HideMultiplayerChat();

        int i;

        // Experience comes from the sum of the hull, sail and crew damage dealt, truncated to int
        // before conversion.
        int experience = Player.CalcExperienceFromMultiplayerDamage((int)(MultiplayerGame.instance.GetTotalDealtDamage_hull() +
                                                                         MultiplayerGame.instance.GetTotalDealtDamage_sail() +
                                                                         MultiplayerGame.instance.GetTotalDealtDamage_crew()));
        
        string vsClanLabel = string.Empty;

		bool isRacing = false;
		int racingPlace = 0;

        if (MultiplayerGame.instance.GetGameConfig() != null &&
            MultiplayerGame.instance.GetLocalPlayer() != null)
        {
            // racingPlace stays 0 outside racing or when the config or local player is missing.
            // Any place above 1 forces victory to false, while place 1 keeps the flag passed in.
            if (MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing)
            {
                isRacing = true;
                racingPlace = MultiplayerGame.instance.GetLocalPlayer().racingFinishPlace;
                
                if (racingPlace > 1)
                    victory = false;
            }

            // In clan-only games the opponent tag is the first starting player whose tag differs
            // from the local one; if none differs, it stays empty.
            if (MultiplayerGame.instance.GetGameConfig().clansOnlyGame)
            {
                string clanTag = MultiplayerGame.instance.GetLocalPlayer().clanTag;
                string clanTagOther = string.Empty;
                for (i = 0; i < MultiplayerGame.instance.GetAllPlayersOnStart().Length; ++i)
                    if (MultiplayerGame.instance.GetAllPlayersOnStart()[i].clanTag != clanTag)
                    {
                        clanTagOther = MultiplayerGame.instance.GetAllPlayersOnStart()[i].clanTag;
                        break;
                    }
                
                vsClanLabel = Trl.GetFormat("tNetClanVsClanLabel", MultiplayerConfig.ClanTag(clanTag), MultiplayerConfig.ClanTag(clanTagOther))+"  -  ";
            }
        }

        inst.finishMissionVictory = victory;
        inst.finishMissionDraw = draw;
        inst.MultiplayerFinishMissionWindow.SetActive(true);
        // Title examples: place 3 gives the race-finished title formatted with 3; place 1 gives
        // the mission-finished text; place 0 gives the clan prefix plus the failed, draw or
        // finished text.
        if (racingPlace > 0)
			if (racingPlace > 1)
				inst.MultiplayerFinishMissionTexts[0].text = Trl.GetFormat("tNetRacingFinishedScreenTitle", racingPlace.ToString());
			else
				inst.MultiplayerFinishMissionTexts[0].text = Trl.Get("tMultiplayerMissionFinished");
		else
			inst.MultiplayerFinishMissionTexts[0].text = vsClanLabel+(!victory ? (!draw ? Trl.Get("tMultiplayerMissionFailed") : Trl.Get("tMultiplayerMissionDraw")) : Trl.Get("tMultiplayerMissionFinished"));

		if (racingPlace == 0)
			inst.MultiplayerFinishMissionTexts[1].text = !victory ? (!draw ? Trl.Get("tMultiplayerTryAgain") : Trl.Get("tMultiplayerMissionInfoDrawTimeLimit")) : string.Empty;
		else
			inst.MultiplayerFinishMissionTexts[1].text = string.Empty;

        // The damage, gold and points values are truncated to whole numbers for display.
        inst.MultiplayerFinishMissionTexts[2].text = ((int)MultiplayerGame.instance.GetTotalDealtDamage_hull()).ToString();
        inst.MultiplayerFinishMissionTexts[3].text = ((int)MultiplayerGame.instance.GetTotalDealtDamage_sail()).ToString();
        inst.MultiplayerFinishMissionTexts[4].text = ((int)MultiplayerGame.instance.GetTotalDealtDamage_crew()).ToString();
        
        inst.MultiplayerFinishMissionTexts[5].text = ((int)MultiplayerGame.instance.GetTotalReceivedDamage_hull()).ToString();
        inst.MultiplayerFinishMissionTexts[6].text = ((int)MultiplayerGame.instance.GetTotalReceivedDamage_sail()).ToString();
        inst.MultiplayerFinishMissionTexts[7].text = ((int)MultiplayerGame.instance.GetTotalReceivedDamage_crew()).ToString();
        
        inst.MultiplayerFinishMissionTexts[8].text = ((int)MultiplayerGame.instance.GetFinishMissionDamageRewardGold()).ToString();
        inst.MultiplayerFinishMissionTexts[9].text = ((int)MultiplayerGame.instance.GetFinishMissionVictoryRewardGold()).ToString();
        inst.MultiplayerFinishMissionTexts[10].text = ((int)MultiplayerGame.instance.GetFinishMissionTotalRewardGold()).ToString();
        
        inst.MultiplayerFinishMissionTexts[11].text = experience.ToString();
        
        inst.MultiplayerFinishMissionTexts[12].text = ((int)MultiplayerGame.instance.GetFinishMissionScorePoints()).ToString();
        inst.MultiplayerFinishMissionTexts[13].text = ((int)MultiplayerGame.instance.GetFinishMissionTournamentPoints()).ToString();
        
        // A loss halves the current alpha of the victory gold row, the score row and every victory
        // label, for example from 1.0 to 0.5.
        if (!victory)
        {
            float alpha;
            Color c;

            alpha = inst.MultiplayerFinishMissionTexts[9].color.a/2;
            c = inst.MultiplayerFinishMissionTexts[9].color;
            c.a = alpha;
            inst.MultiplayerFinishMissionTexts[9].color = c;
            
            alpha = inst.MultiplayerFinishMissionTexts[12].color.a/2;
            c = inst.MultiplayerFinishMissionTexts[12].color;
            c.a = alpha;
            inst.MultiplayerFinishMissionTexts[12].color = c;

            for (i = 0; i < inst.MultiplayerFinishMissionVictoryLabels.Length; i++)
            {
                alpha = inst.MultiplayerFinishMissionVictoryLabels[i].color.a/2;
                c = inst.MultiplayerFinishMissionVictoryLabels[i].color;
                c.a = alpha;
                inst.MultiplayerFinishMissionVictoryLabels[i].color = c;
            }
        }
        
        // The score row needs score points to send. The tournament row also needs the player's
        // ship tier within the saved active tournament's min_type..max_type; for example, tier 3
        // with a range of 2..4 shows it.
        bool fullStatsToSend = MultiplayerGame.instance.HaveScorePointsToSend(false);
		bool statsToSend = false;

		if (CloudSave_UserSession.active_tournament_info_saved.Length > 0)
		{
			TournamentInfo t = MultiplayerWWW.ParseTournamentInfo(CloudSave_UserSession.active_tournament_info_saved);

			int playerShipType = 0;
			
			// The if/else below is the body of this null check, so without a config playerShipType
			// stays 0. Racing uses one fixed tier constant instead of the ship's tier.
			if (MultiplayerGame.instance.GetGameConfig() != null)
			if (isRacing)
				playerShipType = ShipData.tierScoreMultiRacing;
			else
				playerShipType = ShipData.GetTierFromTypeID(MultiplayerGame.instance.GetGameConfig().localPlayerShip.id);

			if (playerShipType >= t.min_type &&
				playerShipType <= t.max_type)
				statsToSend = true;
		}
					

        inst.MultiplayerFinishMissionTexts[12].gameObject.SetActive(fullStatsToSend);
        inst.MultiplayerFinishMissionTexts[13].gameObject.SetActive(fullStatsToSend ? statsToSend : false);
        inst.MultiplayerFinishMissionVictoryLabels[1].gameObject.SetActive(fullStatsToSend);
        inst.MultiplayerFinishMissionVictoryLabels[2].gameObject.SetActive(fullStatsToSend ? statsToSend : false);

        // With revenge possible, the second close button and the revenge button replace the single
        // close button.
        if (MultiplayerGame.instance.IsRevengePossible())
        {
            inst.MultiplayerFinishButtonClose.SetActive(false);
            inst.MultiplayerFinishButtonClose2.SetActive(true);
            inst.MultiplayerFinishButtonRevenge.SetActive(true);
        }
        else
        {
            inst.MultiplayerFinishButtonClose.SetActive(true);
            inst.MultiplayerFinishButtonClose2.SetActive(false);
            inst.MultiplayerFinishButtonRevenge.SetActive(false);
        }
        // Restores the revenge label and resets its blink timer, since
        // UpdateMultiplayerFinishWindow may have left the label hidden.
        inst.MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled = true;
        inst.MultiplayerFinishButtonRevengeReady.gameObject.SetActive(false);
        inst.MultiplayerFinishButtonShop.SetActive(false);

        inst.blinkMultiplayerFinishMissionRevange = 0;
    }
    
    /// <summary>
    /// Runs each frame while the finish window is active and picks the first matching state.
    /// Revenge impossible leaves only close. Local player ready (latched) shows the checked ready
    /// box. Restarting shows the shop and ready box. A request from any player shows the blinking
    /// revenge button.
    /// </summary>
    public virtual void UpdateMultiplayerFinishWindow()
    {
        if (!MultiplayerGame.instance)
            return;
            
        if (!MultiplayerFinishMissionWindow.activeInHierarchy)
            return;
        
        if (!MultiplayerGame.instance.IsRevengePossible())
        {
            if (MultiplayerFinishButtonRevenge.activeInHierarchy ||
                MultiplayerFinishButtonRevengeReady.gameObject.activeInHierarchy)
            {
                MultiplayerFinishButtonClose.SetActive(true);
                MultiplayerFinishButtonClose2.SetActive(false);
                MultiplayerFinishButtonRevenge.SetActive(false);
                MultiplayerFinishButtonRevengeReady.gameObject.SetActive(false);
                MultiplayerFinishButtonShop.SetActive(false);
            }
        }
        else if (MultiplayerGame.instance.IsReadyStartRevengeByLocalPlayer() ||
            readyStartRevengeByLocalPlayer)
        {
            readyStartRevengeByLocalPlayer = true;
            if (MultiplayerFinishButtonShop.activeSelf)
                MultiplayerFinishButtonShop.SetActive(false);
            if (MultiplayerFinishButtonRevenge.activeSelf)
                MultiplayerFinishButtonRevenge.SetActive(false);
            if (!MultiplayerFinishButtonRevengeReady.gameObject.activeSelf)
                MultiplayerFinishButtonRevengeReady.gameObject.SetActive(true);
            MultiplayerFinishButtonRevengeReady.isChecked = true;
        }
        else if (MultiplayerGame.instance.IsRestartingRevenge())
        {
            if (!MultiplayerFinishButtonShop.activeSelf)
                MultiplayerFinishButtonShop.SetActive(true);
            if (MultiplayerFinishButtonRevenge.activeSelf)
                MultiplayerFinishButtonRevenge.SetActive(false);
            MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled = true;
            if (!MultiplayerFinishButtonRevengeReady.gameObject.activeSelf)
                MultiplayerFinishButtonRevengeReady.gameObject.SetActive(true);
        }
        else if (MultiplayerGame.instance.IsRevengeRequestedByAnyPlayer())
        {
            if (MultiplayerFinishButtonShop.activeSelf)
                MultiplayerFinishButtonShop.SetActive(false);
            if (!MultiplayerFinishButtonRevenge.activeSelf)
                MultiplayerFinishButtonRevenge.SetActive(true);
            if (MultiplayerFinishButtonRevengeReady.gameObject.activeSelf)
                MultiplayerFinishButtonRevengeReady.gameObject.SetActive(false);

            // Blink timing: the first toggle comes 0.8 s after the request is seen; afterwards the
            // label stays on for 0.8 s and off for 0.5 s.
            if (blinkMultiplayerFinishMissionRevange == 0)
                blinkMultiplayerFinishMissionRevange = Time.time+0.8f;

            if (Time.time > blinkMultiplayerFinishMissionRevange)
            {
                bool visible = false;
                MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled = !MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled;
                visible = MultiplayerFinishButtonRevengeText.gameObject.renderer.enabled;
                blinkMultiplayerFinishMissionRevange = Time.time + (visible ? 0.8f : 0.5f);
            }
        }
    }

    public static GameObject GetMultiplayerFinishMissionWindow()
    {
        return inst.MultiplayerFinishMissionWindow;
    }

    /// <summary>
    /// No-op without an instance. The text and the TextChanged message change only when the text
    /// differs, so repeated per-frame calls do not relayout.
    /// </summary>
    public static void ShowMultiplayerWarningMessage(string msg)
    {
        if (!inst)
            return;
		
		if (!inst.MultiplayerWarningWindow.activeSelf)
			inst.MultiplayerWarningWindow.SetActive(true);

        if (inst.MultiplayerWarningText.text != msg)
        {
            inst.MultiplayerWarningText.text = msg;
            inst.MultiplayerWarningText.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
        }
    }
	
	public static void HideMultiplayerWarningMessage()
	{
		if (!inst)
            return;
			
		if (inst.MultiplayerWarningWindow.activeSelf)
			inst.MultiplayerWarningWindow.SetActive(false);
	}

    public static void ShowMap()
    {
        inst.mapButton.SetActive(true);
    }
    
    public static void HideMap()
    {
        inst.mapButton.SetActive(false);
    }

    /// <summary>
    /// The map and no-map buttons are separate objects: DisableMap shows the no-map overlay without
    /// hiding the map button.
    /// </summary>
    public static void DisableMap()
    {
        inst.noMapButton.SetActive(true);
    }
    
    public static void EnableMap()
    {
        inst.noMapButton.SetActive(false);
    }
    
    /// <summary>
    /// The map counts as available only when the map button is active and both no-map overlays are
    /// inactive; the port overlay is not toggled in this class.
    /// </summary>
    public static bool IsMapAvailable()
    {
        return inst.mapButton.activeSelf && !inst.noMapButton.activeSelf && !inst.noMapPortButton.activeSelf;
    }

    /// <summary>
    /// Single player clears the enemy base attack flag. For an active side quest whose defeat
    /// handler returns true, it returns before the defeat window and the failure sound.
    /// </summary>
    public static void Defeat()
    {
        if (IsClosingGame())
            return;

		ShipControl.Instance().ZoomOff();
		HideMultiplayerChat();

        inst.MultiplayerLostShipsWindow.SetActive(false);

        foreach (GameObject ui in inst.windowsToHide)
        {
            if (ui != null)
                ui.SetActive(false);
        }
        if (MultiplayerGame.instance)
		{
			ShowMultiplayerFinishMissionWindow(false, false);
		}
        else
        {
            Player.attackingEnemyBase = false;
            
            if (Player.job != null && Player.job.GetJobType() == eJob.sideQuest && SideQuestsManager.ActiveQuestJob_OnDefeat())
                return;
            
            inst.DefeatWindow.SetActive(true);
        }

        SoundManager.Play(eSoundFX.mission_failed);
    }
    
    /// <summary>
    /// In single player a draw reuses the defeat window without the side quest check; only
    /// multiplayer shows a distinct draw.
    /// </summary>
    public static void Draw()
    {
        if (IsClosingGame())
            return;

		ShipControl.Instance().ZoomOff();
		HideMultiplayerChat();

        inst.MultiplayerLostShipsWindow.SetActive(false);

        foreach (GameObject ui in inst.windowsToHide)
        {
            if (ui != null)
                ui.SetActive(false);
        }
        if (MultiplayerGame.instance)
            ShowMultiplayerFinishMissionWindow(false, true);
        else
        {
            Player.attackingEnemyBase = false;
            
            inst.DefeatWindow.SetActive(true);
        }

        SoundManager.Play(eSoundFX.mission_failed);
    }

    /// <summary>
    /// Shows the lost ships window over a cleared UI; unlike the other end states, it touches
    /// neither the finish windows nor the map.
    /// </summary>
    public static void MultiplayerLostShips()
    {
        if (IsClosingGame())
            return;
        
		ShipControl.Instance().ZoomOff();
		HideMultiplayerChat();

        foreach (GameObject ui in inst.windowsToHide)
        {
            if (ui != null)
                ui.SetActive(false);
        }
        
        inst.MultiplayerLostShipsWindow.SetActive(true);

        SoundManager.Play(eSoundFX.mission_failed);
    }

    /// <summary>
    /// Translates the key first; the NoTranslate variants take finished text.
    /// </summary>
    public static void MessageBox(string text, bool yesno, Boo.Lang.ICallable callback)
    {
        MessageBoxNoTranslate(Trl.Get(text), yesno, callback);
    }

    /// <summary>
    /// Defaults: show at once and hide windowsToHide.
    /// </summary>
    public static void MessageBoxNoTranslate(string text, bool yesno, Boo.Lang.ICallable callback)
    {
        inst.MessageBoxNoTranslate2(text, yesno, callback, false/*waitForEmptyScreen*/, true/*hideWindowsToHide*/);
    }

    public static void MessageBoxNoTranslate(string text, bool yesno, Boo.Lang.ICallable callback, bool waitForEmptyScreen, bool hideWindowsToHide)
    {
        inst.MessageBoxNoTranslate2(text, yesno, callback, waitForEmptyScreen, hideWindowsToHide);
    }

    /// <summary>
    /// Centered text, standard yes/no buttons and a Close label.
    /// </summary>
    public virtual void MessageBoxNoTranslate2(string text, bool yesno, Boo.Lang.ICallable callback, bool waitForEmptyScreen, bool hideWindowsToHide)
    {
    	StartCoroutine(MessageBoxNoTranslate3(text, yesno, callback, waitForEmptyScreen, hideWindowsToHide, false/*yesnoreplaced*/, false/*textok*/, true/*textCenter*/));
    }
    /// <summary>
    /// Waits if requested, aborts when closing, stores the callback, replacing any pending one,
    /// picks one of three button sets, and then sizes the window from the measured text. The
    /// button, text and background children are found by name, so renaming them in the prefab
    /// breaks this.
    /// </summary>
    public virtual IEnumerator MessageBoxNoTranslate3(string text, bool yesno, Boo.Lang.ICallable callback, bool waitForEmptyScreen,
            bool hideWindowsToHide, bool yesnoreplaced, bool textok, bool textCenter)
    {
        // Polls every 0.2 s until the in-game UI is visible or the game starts closing; the check
        // below then drops the box if closing.
        if (waitForEmptyScreen)
            while (!IsClosingGame() && !IngameUI.IsVisible())
                yield return new WaitForSeconds(0.2f);
        
        if (IsClosingGame())
            yield break;

		ShipControl.Instance().ZoomOff();

        if (hideWindowsToHide)
        {
            foreach (GameObject ui in inst.windowsToHide)
            {
                if (ui != null)
                    ui.SetActive(false);
            }
        }
        
        inst.MessageBoxWindow.SetActive(true);

        inst.messageBoxCallback = callback;
        
        GameObject buttonClose = inst.MessageBoxWindow.transform.Find("ButtonClose").gameObject;
        GameObject buttonYes = inst.MessageBoxWindow.transform.Find("ButtonYes").gameObject;
        GameObject buttonNo = inst.MessageBoxWindow.transform.Find("ButtonNo").gameObject;

        GameObject buttonClose2 = inst.MessageBoxWindow.transform.Find("ButtonClose2").gameObject;
        GameObject buttonYes2 = inst.MessageBoxWindow.transform.Find("ButtonYes2").gameObject;
        GameObject buttonNo2 = inst.MessageBoxWindow.transform.Find("ButtonNo2").gameObject;
        
        GameObject buttonYes3 = inst.MessageBoxWindow.transform.Find("ButtonYes3").gameObject;
        GameObject buttonNo3 = inst.MessageBoxWindow.transform.Find("ButtonNo3").gameObject;
        
        // Button sets: set 3 when yesnoreplaced and yesno are both true; otherwise set 1 if
        // windowsToHide are hidden, or set 2 if they stay visible. In sets 1 and 2, yesno picks
        // Yes/No over Close.
        if (yesnoreplaced && yesno != false)
        {
        	buttonClose.SetActive(false);
            buttonYes.SetActive(false);
            buttonNo.SetActive(false);

            buttonClose2.SetActive(false);
            buttonYes2.SetActive(false);
            buttonNo2.SetActive(false);
            
            buttonYes3.SetActive(true);
            buttonNo3.SetActive(true);
        }
        else
        {
	        if (hideWindowsToHide)
	        {
	            if (yesno)
	            {
	                buttonClose.SetActive(false);
	                buttonYes.SetActive(true);
	                buttonNo.SetActive(true);
	            }
	            else
	            {
	                buttonClose.SetActive(true);
	                buttonYes.SetActive(false);
	                buttonNo.SetActive(false);
	            }
	            
	            buttonClose2.SetActive(false);
	            buttonYes2.SetActive(false);
	            buttonNo2.SetActive(false);
	        }
	        else
	        {
	            if (yesno)
	            {
	                buttonClose2.SetActive(false);
	                buttonYes2.SetActive(true);
	                buttonNo2.SetActive(true);
	            }
	            else
	            {
	                buttonClose2.SetActive(true);
	                buttonYes2.SetActive(false);
	                buttonNo2.SetActive(false);
	            }

	            buttonClose.SetActive(false);
	            buttonYes.SetActive(false);
	            buttonNo.SetActive(false);
	        }
	        
	        buttonYes3.SetActive(false);
	        buttonNo3.SetActive(false);
		}
        
        // Only a visible close button gets its label, OK when textok is set and Close otherwise.
        if (buttonClose.activeSelf)
            ((TextMesh)buttonClose.transform.Find("Text").GetComponent(typeof(TextMesh))).text = Trl.Get(!textok ? "tClose" : "tOK");
        if (buttonClose2.activeSelf)
            ((TextMesh)buttonClose2.transform.Find("Text").GetComponent(typeof(TextMesh))).text = Trl.Get(!textok ? "tClose" : "tOK");
        
        
        GameObject textObjCenter = inst.MessageBoxWindow.transform.Find("Text").gameObject;
        GameObject textObjLeft = inst.MessageBoxWindow.transform.Find("Text_LeftAligned").gameObject;
        GameObject textObj = null;
        if (textCenter)
        {
        	textObj = textObjCenter;
        	textObjCenter.SetActive(true);
        	textObjLeft.SetActive(false);
    	}
    	else
    	{
    		textObj = textObjLeft;
        	textObjCenter.SetActive(false);
        	textObjLeft.SetActive(true);
    	}
        
        ((TextMesh)textObj.GetComponent(typeof(TextMesh))).text = text;
        textObj.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

        
        // The scale is reset to 1 before measuring, so the renderer bounds are in unscaled units;
        // the last line multiplies MUI_data.scale back in.
        inst.MessageBoxWindow.transform.localScale = new Vector3(1,1,1);
        
        GameObject bkg = inst.MessageBoxWindow.transform.Find("Bkg").gameObject;
        Vector3 size = textObj.renderer.bounds.size;
        if(!textCenter)
        {
            // Left-aligned text is shifted left by half its width so the block stays centered on x
            // = 0.
            textObj.transform.localPosition = new Vector3(-size.x/2, textObj.transform.localPosition.y, textObj.transform.localPosition.z);
    	}
        // Example: text bounds 6 by 2 give a background scale of (7, 4.7) at y 2.35, and the
        // window moves to y = -scale * 2.5.
        bkg.transform.localScale = new Vector3(size.x+1, size.y+2.7f, 1);
        bkg.SendMessage("Calculate");
        
        float x = (size.y+2.7f)/2;
        bkg.transform.localPosition = new Vector3(bkg.transform.localPosition.x, x, bkg.transform.localPosition.z);
        
        float y = -MUI_data.scale * (size.y+3)/2;
        inst.MessageBoxWindow.transform.localPosition = new Vector3(inst.MessageBoxWindow.transform.localPosition.x, y, inst.MessageBoxWindow.transform.localPosition.z);

        inst.MessageBoxWindow.transform.localScale = inst.MessageBoxWindow.transform.localScale * MUI_data.scale;
    }
    
    /// <summary>
    /// Reports true, the same as Yes. The window is not deactivated here.
    /// </summary>
    public virtual void OnClickMessageBoxClose()
    {
        if (messageBoxCallback != null)
        {
            Boo.Lang.ICallable f = messageBoxCallback;
            messageBoxCallback = null;
            f.Call(new object[] { true });
        }
    }
    public virtual void OnClickMessageBoxYes()
    {
        if (messageBoxCallback != null)
        {
            Boo.Lang.ICallable f = messageBoxCallback;
            messageBoxCallback = null;
            f.Call(new object[] { true });
        }
    }
    public virtual void OnClickMessageBoxNo()
    {
        if (messageBoxCallback != null)
        {
            Boo.Lang.ICallable f = messageBoxCallback;
            messageBoxCallback = null;
            f.Call(new object[] { false });
        }
    }
    
    /// <summary>
    /// Empty text hides the window and clears the timer even while closing; non-empty text is
    /// ignored once closing. A showtime of 0 or less keeps the message until it is replaced,
    /// skipped or cleared.
    /// </summary>
    public static void MessageInfo(string text, float showtime, bool canBeSkipped)
    {
        if (text.Length > 0 &&
            IsClosingGame())
            return;
        
        if (text.Length == 0)
        {
            inst.IngameMessageWindow.SetActive(false);
            inst.messageInfoHideTime = 0;
            inst.ingameMessageCanBeSkipped = false;
        }
        else
        {
            inst.IngameMessageWindow.SetActive(true);

            GameObject textObj  = inst.IngameMessageWindow.transform.Find("Anchor Upper_Center/Text").gameObject;

            ((TextMesh)textObj.GetComponent(typeof(TextMesh))).text = text;
            textObj.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);

            inst.messageInfoHideTime = showtime <= 0 ? 0 : Time.time + showtime;
            inst.ingameMessageCanBeSkipped = canBeSkipped;
        }
    }
    /// <summary>
    /// Hides only skippable messages. A pending timeout still runs in Update and resets the fields
    /// later.
    /// </summary>
    public virtual void OnClickInfoMessage()
    {
        if (ingameMessageCanBeSkipped)
            inst.IngameMessageWindow.SetActive(false);
    }

    /// <summary>
    /// A nonzero argument means the chat was opened from the finish window, which the keyboards
    /// will hide and show in place of the in-game UI window.
    /// ChatScreenKeyboard.showInputOnlyKeyboard picks which keyboard opens.
    /// </summary>
    public virtual void OnShowMultiplayerChat(int fromFinishMissionWindow)
    {
        List<GameObject> hideShowWindows = new List<GameObject>();
        
        if (fromFinishMissionWindow != 0)
            hideShowWindows.Add(MultiplayerFinishMissionWindow);
        else
            hideShowWindows.Add(IngameUI.GetWindow());
        
        chatKeyboard.hideShowWindows = hideShowWindows.ToArray();
        chatInputKeyboard.hideShowWindows = hideShowWindows.ToArray();
        
        MultiplayerGameChatScreenKeyboard showKeyboard = !ChatScreenKeyboard.showInputOnlyKeyboard ? chatKeyboard : chatInputKeyboard;
        showKeyboard.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Cancels whichever chat keyboard is active, so end windows and the finish window do not open
    /// over it.
    /// </summary>
    public static void HideMultiplayerChat()
    {
        if (inst.chatKeyboard && inst.chatKeyboard.gameObject.activeInHierarchy)
			inst.chatKeyboard.CancelKeyboard();
		if (inst.chatInputKeyboard && inst.chatInputKeyboard.gameObject.activeInHierarchy)
			inst.chatInputKeyboard.CancelKeyboard();
			
    }

	/// <summary>
	/// Forwards the line to open keyboards, then appends it to the scroll buffer and triggers five
	/// blink cycles of the show-chat buttons if the finish window is open.
	/// </summary>
	public static void OnReceivedMultiplayerChat(string chat, bool teamOnly)
	{
        if (inst.chatKeyboard && inst.chatKeyboard.gameObject.activeInHierarchy)
			((ChatScreenKeyboard)inst.chatKeyboard).OnReceivedMultiplayerChat();
        if (inst.chatInputKeyboard && inst.chatInputKeyboard.gameObject.activeInHierarchy)
			((ChatScreenKeyboard)inst.chatInputKeyboard).OnReceivedMultiplayerChat();
        
        // A full buffer drops its oldest entry. Otherwise empty entries pad it to Length-1 before
        // the append. Example: four rows and an empty buffer give three blanks plus the new line.
        if (inst.scrolledChatLines.Count >= inst.chatLines.Length)
        {
            inst.scrolledChatLines.RemoveAt(0);
            inst.scrolledChatLinesForTeamOnly.RemoveAt(0);
        }
        else
        	for (; inst.scrolledChatLines.Count < (inst.chatLines.Length-1);)
        	{
            	inst.scrolledChatLines.Add(string.Empty);
				inst.scrolledChatLinesForTeamOnly.Add(false);
			}
        
        inst.scrolledChatLines.Add(chat);
        inst.scrolledChatLinesForTeamOnly.Add(teamOnly);

        inst.updateChatLines = true;

        if (inst.MultiplayerFinishMissionWindow.activeInHierarchy)
        {
			inst.blinkMultiplayerShowChatButtonsCount = 5;
            if (inst.blinkMultiplayerShowChatButtonsTime == 0)
                inst.blinkMultiplayerShowChatButtonsTime = Time.time + 0.8f;
        }
	}

    /// <summary>
    /// Advances the show-chat button blink, refills the rows when new chat arrived, and every
    /// chatScrollSpeed seconds drops the oldest entry while the rows are visible.
    /// </summary>
    public virtual void StepChat()
    {
    	if (blinkMultiplayerShowChatButtonsCount > 0 &&
			Time.time > blinkMultiplayerShowChatButtonsTime)
		{
			bool visible = false;

			// Every item is toggled; visible ends up as the state of the last non-null item.
			for (int i = 0; i < MultiplayerFinishShowChatButtonItems.Length; ++i)
				if (MultiplayerFinishShowChatButtonItems[i])
				{
					MultiplayerFinishShowChatButtonItems[i].renderer.enabled = !MultiplayerFinishShowChatButtonItems[i].renderer.enabled;
					visible = MultiplayerFinishShowChatButtonItems[i].renderer.enabled;
				}

			blinkMultiplayerShowChatButtonsTime = Time.time + (visible ? 0.8f : 0.5f);
            
            // Counting only on the visible phase leaves the items visible after the last cycle,
            // with the timer back at 0.
            if (visible)
            {
                blinkMultiplayerShowChatButtonsCount--;
                if (blinkMultiplayerShowChatButtonsCount == 0)
                    blinkMultiplayerShowChatButtonsTime = 0;
            }
		}
        
        if (scrolledChatLines.Count == 0)
			return;
        if (chatLines.Length == 0)
            return;
        
        if (updateChatLines && chatLines[0].gameObject.activeInHierarchy)
        {
            updateChatLines = false;

            FillChatLines();
            lastChatScrollSpeedTime = Time.time;
        }
        
        // Example: with the default 2.0 and four buffered entries, four steps about 8 s apart
        // empty the buffer. The last refill clears the rows, and later calls return early.
        if (Time.time - lastChatScrollSpeedTime > chatScrollSpeed)
        {
            lastChatScrollSpeedTime = Time.time;
            
            if (chatLines[0].gameObject.activeInHierarchy)
            {
                scrolledChatLines.RemoveAt(0);
                scrolledChatLinesForTeamOnly.RemoveAt(0);
                FillChatLines();
            }
        }
    }
    
    /// <summary>
    /// Wrapping into row-sized lines is delegated to ChatScreenKeyboard.PrepareWrappedChatLines.
    /// Rows beyond the wrapped lines are blanked and reset to the normal color.
    /// </summary>
    public virtual void FillChatLines()
    {
		if (!MultiplayerGame.instance)
			return;
        if (chatLines.Length == 0)
            return;

        int i;

        List<string> wrappedChatLines = new List<string>();
        List<bool> wrappedChatLinesForTeamOnly = new List<bool>();

        ChatScreenKeyboard.PrepareWrappedChatLines(chatLines[0], chatLines.Length,
            scrolledChatLines, scrolledChatLinesForTeamOnly, wrappedChatLines, wrappedChatLinesForTeamOnly);

        for (i = 0; i < wrappedChatLines.Count && i < chatLines.Length; i++)
        {
            chatLines[i].text = wrappedChatLines[i];
            chatLines[i].color = wrappedChatLinesForTeamOnly[i] ? chatTextColorTeam : chatTextColorNormal;
        }

        for (; i < chatLines.Length; i++)
        {
            chatLines[i].text = string.Empty;
            chatLines[i].color = chatTextColorNormal;
        }
    }

    /// <summary>
    /// In base or town the menu check must be set; at sea the button appears only when
    /// Time.timeScale is below 0.1.
    /// </summary>
    public virtual void GameCondition_CanShowScreenshotButton(GameConditionResult result)
    {
        if (Player.IsInBaseOrTown())
        {
            if (MUI_data.Get(eCheck.menu))
                result.result = true;
        }
        else
        {
            if (Time.timeScale < 0.1f)
                result.result = true;
        }
    }
    public virtual void GameCondition_CanShowGiftGiver(GameConditionResult result)
    {
        if (Player.special.HasPremiumGiftGiver())
            result.result = true;
    }
    public virtual void GameCondition_CanShowNoGiftGiverInfo(GameConditionResult result)
    {
        if (!Player.special.HasPremiumGiftGiver())
            result.result = true;
    }
	
    /// <summary>
    /// Shown unless the player has an active job of type side quest.
    /// </summary>
    public virtual void GameCondition_CanShowJobButton(GameConditionResult result)
    {
        if (!Player.job.Has() || Player.job.GetJobType() != eJob.sideQuest)
            result.result = true;
    }

	public virtual void GameCondition_CanShowWindowCustomColorFX(GameConditionResult result)
	{
        if (MUI_data.Get(eCheck.shopFX))
            result.result = true;
    }
	
    /// <summary>
    /// Uses the same base/town and time-scale gating as the screenshot button, then requires the
    /// shop FX check.
    /// </summary>
    public virtual void GameCondition_CanShowWindowCustomColorFXInScreenshotButton(GameConditionResult result)
    {
        if (Player.IsInBaseOrTown())
        {
            if (MUI_data.Get(eCheck.menu))
                GameCondition_CanShowWindowCustomColorFX(result);
        }
        else
        {
            if (Time.timeScale < 0.1f)
                GameCondition_CanShowWindowCustomColorFX(result);
        }
    }

    /// <summary>
    /// Hides the in-game UI and the color FX window, waits a frame and the end of the next so the
    /// hidden UI is not captured, captures, then restores what was hidden and reports success.
    /// </summary>
    public virtual IEnumerator OnTakeScreenshot()
    {
		if (Platform.androidAppsClub || Platform.androidLeTang)
			yield break;

		bool ingameUIVisible = IngameUI.IsVisible();
		bool customColorFXvisible = false;
		if (windowSettingsCustomColorFX && windowSettingsCustomColorFX.activeSelf)
			customColorFXvisible = true;
		
        if (!captureAndSave || !(CaptureAndSave)captureAndSave.GetComponent(typeof(CaptureAndSave)))
        {
            Debug.Log("Screenshot: CaptureAndSave not found");
			yield break;
        }
        Debug.Log("Screenshot: Start time="+Time.unscaledTime);
        if (ingameUIVisible)
            IngameUI.Hide();
		if (customColorFXvisible)
			windowSettingsCustomColorFX.SetActive(false);

        // The extra frame lets the deactivated UI drop out of rendering before the end-of-frame
        // capture.
        yield return null;
        yield return new WaitForEndOfFrame();
        // Any exception from the capture is caught, so the hidden UI below is always restored; the
        // player is then not told the screenshot was saved.
        bool saved = true;
        try
        {
            ((CaptureAndSave)captureAndSave.GetComponent(typeof(CaptureAndSave))).CaptureAndSaveToAlbum();
        }
        catch(Exception e)
        {
            saved = false;
            OnScreenshotError(e.Message);
        }
        yield return new WaitForEndOfFrame();
        
        // Real-clock time is used because the screenshot button appears while Time.timeScale is
        // near 0, where a scaled WaitForSeconds would not finish.
        DateTime next = DateTime.Now.AddSeconds(0.5f);
        while (DateTime.Now < next)
            yield return null;
        
        if (ingameUIVisible)
            IngameUI.Show();
        if (customColorFXvisible)
			windowSettingsCustomColorFX.SetActive(true);

        if (saved)
            Message.Show(Trl.Get("tScreenshotSaved"), 3.0f);

        DevConsole.Log("Screenshot: end");
    }
    /// <summary>
    /// Both handlers only log; success is reported to the player by OnTakeScreenshot.
    /// </summary>
    public virtual void OnScreenshotError(string error)
    {
        Debug.Log("Screenshot: OnScreenshotError "+error+" time="+Time.unscaledTime);
    }
    public virtual void OnScreenshotSuccess(string msg)
    {
        Debug.Log("Screenshot: OnScreenshotSuccess "+msg+" time="+Time.unscaledTime);
    }
    
    /// <summary>
    /// Two confirmations are needed. The second uses the replaced yes/no buttons (set 3), and only
    /// the second yes loads the main menu and clears the save.
    /// </summary>
    public virtual void OnDeleteSave()
    {
        MessageBox("tDeleteSaveWarningInfo1", true, new BoolCallable(OnDeleteSaveConfirm1));
    }
    public virtual void OnDeleteSaveConfirm1(bool yes)
    {
        if (yes)
            StartCoroutine(MessageBoxNoTranslate3(Trl.Get("tDeleteSaveWarningInfo2"), true, new BoolCallable(OnDeleteSaveConfirm2),
                false, true, true, false, true));
    }
    public virtual void OnDeleteSaveConfirm2(bool yes)
    {
        if (yes)
        {
            Application.LoadLevel(LoadingLevel.levelMainMenu);
            Player.ClearSavegame(true);
        }
    }
	/// <summary>
	/// Both help boxes show at once with a single Close button and hide windowsToHide.
	/// </summary>
	public virtual void OnShowFreeCameraHelpTouch()
	{
		MessageBoxNoTranslate(Trl.Get("tFreeCameraHelpTouch"), false, null, false, true);
	}
	public virtual void OnShowFreeCameraHelpKbd()
	{
		MessageBoxNoTranslate(Trl.Get("tFreeCameraHelpKbd"), false, null, false, true);
	}

    public virtual void ShowIAPShopCallback()
    {
        iapShopScript.shopScreen.SetActive(true);
    }

	/// <summary>
	/// The active state, text and blink are each updated only when they change; blink changes are
	/// sent as StartBlink or StopBlink to the item.
	/// </summary>
	public static void ShowTimeLimit(bool show, string msg, bool blink)
	{
		if (inst.timeLimitItem.activeSelf != show) inst.timeLimitItem.SetActive(show);
		if (msg != inst.timeLimitText.text) inst.timeLimitText.text = msg;
		
		if (blink != inst.timeLimitBlinking)
        {
            inst.timeLimitBlinking = blink;
            if (inst.timeLimitBlinking)
                inst.timeLimitItem.gameObject.SendMessage("StartBlink");
            else
                inst.timeLimitItem.gameObject.SendMessage("StopBlink");
        }
	}

	/// <summary>
	/// TextChanged is sent without DontRequireReceiver, only when the text changes.
	/// </summary>
	public static void ShowRacingInfo(bool show, string msg)
	{
		if (inst.racingInfoItem.activeSelf != show) inst.racingInfoItem.SetActive(show);
		if (msg != inst.racingInfoText.text)
		{
			inst.racingInfoText.text = msg;
			inst.racingInfoText.gameObject.SendMessage("TextChanged");
		}
	}

	/// <summary>
	/// Shows or hides the panel. The layout is recomputed only when the title or score text
	/// actually changed.
	/// </summary>
	public static void ShowRacingScore(bool show, string title, string msg)
	{
		if (inst.racingScoreWindow.activeSelf != show)
			inst.racingScoreWindow.SetActive(show);
		
        bool updateAfter = false;
		if (title != inst.racingScoreTitle.text)
        {
			inst.racingScoreTitle.text = title;
            inst.racingScoreTitle.gameObject.SendMessage("TextChanged");
            
            updateAfter = true;
        }
        if (msg != inst.racingScoreText.text)
        {
            inst.racingScoreText.text = msg;
            inst.racingScoreText.gameObject.SetActive(true);
            inst.racingScoreText.gameObject.SendMessage("TextChanged");
            
            updateAfter = true;
        }
        if (updateAfter)
            UpdateRacingScoreBkg();
	}
    
    /// <summary>
    /// Defers itself while the background is inactive. Bounds are divided by MUI_data.scale to get
    /// local units, and the score text is activated just for measuring, then set from
    /// showMultiRacingScore.
    /// </summary>
    public static void UpdateRacingScoreBkg()
    {
        if (!inst.racingScoreBkg.activeInHierarchy)
        {
            inst.updateRacingScoreBkg = true;
            return;
        }
        inst.updateRacingScoreBkg = false;
        
        inst.racingScoreText.gameObject.SetActive(true);
        Vector3 sizeMultiTitle = inst.racingScoreTitle.renderer.bounds.size / MUI_data.scale;
        Vector3 sizeMultiRacingScore = inst.racingScoreText.renderer.bounds.size / MUI_data.scale;

        inst.racingScoreText.gameObject.SetActive(inst.showMultiRacingScore);

        // Expanded, the width is max(text width + 0.3, initial) and the height is max(title height
        // + 0.15 + text height + 0.3, initial). Collapsed keeps the width and restores the initial
        // height.
        if (inst.showMultiRacingScore)
        {
            inst.racingScoreBkg.transform.localScale = new Vector3(
                Mathf.Max(sizeMultiRacingScore.x+0.3f, inst.racingScoreBkgInitScale.x),
                Mathf.Max(sizeMultiTitle.y+0.15f+sizeMultiRacingScore.y+0.3f, inst.racingScoreBkgInitScale.y),
                inst.racingScoreBkg.transform.localScale.z);
        }
        else
        {
            inst.racingScoreBkg.transform.localScale = new Vector3(
                inst.racingScoreBkg.transform.localScale.x,
                inst.racingScoreBkgInitScale.y,
                inst.racingScoreBkg.transform.localScale.z);
        }
        // The position keeps the right and top edges fixed. Example: initial position (0, 0) and
        // scale (4, 1) grown to (6, 2) give x = 0 + 2 - 3 = -1 and y = 0 - 0.5 = -0.5.
        inst.racingScoreBkg.transform.localPosition = new Vector3(
            inst.racingScoreBkgInitPos.x+inst.racingScoreBkgInitScale.x/2-inst.racingScoreBkg.transform.localScale.x/2,
            inst.racingScoreBkgInitPos.y - (inst.racingScoreBkg.transform.localScale.y-inst.racingScoreBkgInitScale.y)/2,
            inst.racingScoreBkg.transform.localPosition.z);

        // Places the score text half its width left of the background center, so the text is
        // centered horizontally.
        inst.racingScoreText.transform.localPosition = new Vector3(
            inst.racingScoreBkg.transform.localPosition.x-sizeMultiRacingScore.x/2,
            inst.racingScoreText.transform.localPosition.y,
            inst.racingScoreText.transform.localPosition.z);
        inst.racingScoreBkg.SendMessage("Calculate");
    }
	
	public virtual void OnSwithShowMultiRacingScore()
	{
		showMultiRacingScore = !showMultiRacingScore;
		
        UpdateRacingScoreBkg();
	}
	
    /// <summary>
    /// Guards StartMulti against starting twice during the fade.
    /// </summary>
    bool startingMulti;
    public virtual IEnumerator StartMulti()
    {
        if (startingMulti)
            yield break;
        startingMulti = true;
        
        float fadeTime = 1.0f;
        bool showLoadingText = true;
        
        // A zero timeScale would stop the scaled WaitForSeconds below, so the game is unpaused
        // before the fade.
        if (Time.timeScale == 0)
            Time.timeScale = 1.0f;
        
        MUI_Fade.Out(fadeTime);
        if (showLoadingText)
            MUI_Fade.SetText(ShowHint.GetHintText(MUI_Fade.hint));
        // Waiting just under the fade time loads the level as the fade completes; the flag is
        // cleared first.
        yield return new WaitForSeconds(fadeTime-0.01f);

        startingMulti = false;
        
        Map.StartMulti();
        Application.LoadLevel(LoadingLevel.levelMultiplayer);
    }
    
    public virtual void ReloadGameLevel()
    {
        StartCoroutine(ReloadGameLevel2());
    }
    /// <summary>
    /// Fades out for one second, then loads the sea scene by name.
    /// </summary>
    public virtual IEnumerator ReloadGameLevel2()
    {
        MUI_Fade.Out(1.0f);
        yield return new WaitForSeconds(0.99f);
        Application.LoadLevel("sea");
    }

    public  virtual void Main()
    {
    }
}
