/*
 * Runs an in-game store screen that lists items to buy, takes the Reign store plugin through
 * creation, price lookup and restoring earlier purchases, and grants items paid with real money,
 * with gold or by watching a video ad. Start calls InitReign once per process. Each OnEnable then
 * either starts a wait or rebuilds the list, and Update moves that wait on each frame from
 * creation to price info to restore, after which FillShopItems rebuilds the scrolling list. Plugin
 * callbacks only set flags and lists, and Update acts on them in later frames, so purchases,
 * restores and free bonus grants happen in frame order. Static flags keep store state across
 * instances and scene reloads, and every granted item reaches gameCallbacks through
 * OnPurchasedItem.
 */
using Boo.Lang.Runtime;
using Reign;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public partial class GameIAPShop : MonoBehaviour
{
	/// <summary>
	/// Passed to the store plugin as its Testing flag in InitReign.
	/// </summary>
	public bool testingShop;
	/// <summary>
	/// Template row. Each clone's child objects are found by the names of this template's children,
	/// and the offset from group to nextPos sets the row step.
	/// </summary>
	public IAPItemObject itemPrefab;
	public GameObject recommendedPos;
	/// <summary>
	/// Upper limit on recommended rows added after the normal list; FillShopItems stops collecting
	/// once it has this many.
	/// </summary>
	public int recommendedCount = 3;
	public TextMesh bonusItemPromoText1;
	public TextMesh bonusItemPromoText2;
	public GameObject bonusItemPromoIcon;
	public GameObject screenBackground;
	public IAPItemDescription description;
	public IAPItemDescriptionShip descriptionShip;
	/// <summary>
	/// Extra objects that are shown with any description panel and hidden with it.
	/// </summary>
	public GameObject[] otherDescriptionItems;
	public GameObject buttonClose;
	public GameObject buttonCloseInCorner;
	public GameObject buttonBackToCargoShop;
	public GameObject buttonBackToCargoShop2;
	public GameObject anchorItems;
	public GameObject anchorCenter;
	public GameObject anchorUpperLeft;
	public GameObject shopScreen;
	public GameObject backScreen;
	public GameObject closeScreen;
	public GameObject purchasingInfoWindow;
	public TextMesh purchasingInfoText;
	public GameObject purchasingInfoClose;
	/// <summary>
	/// These keys and ids are passed unchanged into the store description in InitReign.
	/// </summary>
	public string googlePlayKey;
	public string xiaomiAppId;
	public string xiaomiAppKey;
	public GameIAPShop_Callbacks gameCallbacks;
	/// <summary>
	/// Seconds a close request waits for a running purchase before the shop closes anyway. Zero or
	/// less turns the wait off, so the shop closes at once.
	/// </summary>
	public float closePurchasingTimeout = 15.0f;
	/// <summary>
	/// Per-platform choice of restoring purchases automatically once prices arrive. It is read only
	/// when the matching manual flag is false.
	/// </summary>
	public bool autoRestoreIOS;
	public bool autoRestoreOSX;
	public bool autoRestoreSteam;
	public bool autoRestoreOthers;
	/// <summary>
	/// Per-platform choice to leave restore to manualRestoreButton. When set, the restore stage in
	/// Update ends without calling the plugin.
	/// </summary>
	public bool manualRestoreIOS;
	public bool manualRestoreOSX;
	public bool manualRestoreSteam;
	public bool manualRestoreOthers;
	public GameObject manualRestoreButton;
	/// <summary>
	/// Seconds Update waits for the plugin's created callback before it treats creation as failed.
	/// </summary>
	public float waitForInitializeTimeout = 15.0f;
	/// <summary>
	/// Static, so InitReign sets up the plugin only once per process, even when the shop object is
	/// created again.
	/// </summary>
	[NonSerialized]
	private static bool reignInitialized;
	/// <summary>
	/// Set by the plugin callback or by the timeout in Update. reignCreatedValid records whether
	/// creation succeeded, and real-money rows are listed only when it is true.
	/// </summary>
	[NonSerialized]
	private static bool reignCreated;
	[NonSerialized]
	private static bool reignCreatedValid;
	/// <summary>
	/// Set once purchases were restored, restore was skipped, or a manual restore began. Static, so
	/// restore runs once per process.
	/// </summary>
	[NonSerialized]
	private static bool reignRestored;
	/// <summary>
	/// allIAPShopItems holds every real-money item and is used only to register ids with the
	/// plugin. shopItems is the list on screen and the one every sku lookup searches.
	/// </summary>
	protected List<IAPShopItem> allIAPShopItems = new List<IAPShopItem>();
	protected List<IAPShopItem> shopItems = new List<IAPShopItem>();
	protected List<IAPShopItem> recommendedItems = new List<IAPShopItem>();
	/// <summary>
	/// One entry per laid-out row, in display order: normal items first, then recommended ones.
	/// FillShopItems rebuilds it and OnDisable empties it.
	/// </summary>
	protected List<IAPItemObject> itemsObjects = new List<IAPItemObject>();
	/// <summary>
	/// Skus reported by restore that still have to be granted or bought again;
	/// StepRestorePurchasedItems works through it.
	/// </summary>
	protected List<string> restorePurchasedItems = new List<string>();
	/// <summary>
	/// Null until product info arrives. An empty array marks a lookup that failed or was skipped,
	/// so the price stage in Update still ends.
	/// </summary>
	protected Reign.InAppPurchaseInfo[] reignPriceInfos;
	/// <summary>
	/// True until the first OnEnable, which starts the initialization stages.
	/// </summary>
	protected bool firstEnable = true;
	/// <summary>
	/// Initialization stages that Update moves through in this order. While any of them is set, the
	/// list stays hidden behind the waiting message.
	/// </summary>
	protected bool waitForReignCreate;
	protected float startCreateTime;
	protected bool waitForReignPriceInfos;
	protected bool waitForReignRestore;
	/// <summary>
	/// True from a plugin Buy call until its callback arrives. It blocks restore steps and delays
	/// closing.
	/// </summary>
	protected bool requestingPurchase;
	/// <summary>
	/// Countdown in seconds for a delayed close armed by CloseShop; zero means no close is pending.
	/// timeoutBack keeps the back argument of that close.
	/// </summary>
	protected float closeTimeout;
	protected bool timeoutBack;
	protected Vector3 posAnchorStart = Vector3.zero;
	protected Vector3 posAnchorLocalStart = Vector3.zero;
	/// <summary>
	/// Set on every enable, so the next layout scrolls back to the top instead of only clamping.
	/// </summary>
	protected bool resetScrollPos;
	/// <summary>
	/// Negative until the background's original vertical scale and position are captured, on the
	/// first layout that stretches it.
	/// </summary>
	protected float screenBackgroundInitScale = -1.0f;
	protected float screenBackgroundInitPos = -1.0f;
	/// <summary>
	/// Time of the last real drag. It stays fresh while the pointer is held and is cleared 0.2 s
	/// after release; dragSum is the absolute drag summed since then.
	/// </summary>
	protected float lastDragTime;
	protected Vector2 dragSum;
	/// <summary>
	/// True while the description panel shows a plain message, so FillShopItems leaves it open.
	/// </summary>
	protected bool descriptionIsMessage;
	/// <summary>
	/// Called with the sku after every granted item.
	/// </summary>
	protected Boo.Lang.ICallable purchaseCallback;
	/// <summary>
	/// Free picks the player can still spend on any real-money item. While it is above zero, every
	/// real-money price shows a label instead and OnClickBuy grants instead of buying. Static, so
	/// it survives the shop being recreated.
	/// </summary>
	[NonSerialized]
	protected static int addNextFreeBonusItemsCnt;
	/// <summary>
	/// Set after a paid purchase when a free bonus is available; Update grants the bonus once the
	/// purchasing window is closed.
	/// </summary>
	protected bool addFreeBonusItem;
	/// <summary>
	/// When set, closing returns to the multiplayer start screen instead of backScreen or
	/// closeScreen.
	/// </summary>
	protected bool multiplayerSessionBackToStartScreen;
	/// <summary>
	/// Sku whose description should open as soon as the list is built; empty means none.
	/// </summary>
	protected string purchaseSkuAfterShopOpen = string.Empty;
	protected bool initializedCurrentFreeBonusItemSku;
	protected string currentFreeBonusItemSku = string.Empty;
	/// <summary>
	/// Scroll extent from the last layout. scrollSizeExt adds one screen height and is used while a
	/// ship description is open.
	/// </summary>
	protected Vector2 scrollSize;
	protected Vector2 scrollSizeExt;
	
	public static void OnReceivedAppLovinRewardInfoValue(int val)
	{
		// Only writes the value to the developer console.
		DevConsole.Log(RuntimeServices.op_Addition("IAPShop: OnReceivedAppLovinRewardInfoValue=", val));
	}
	
	/// <summary>
	/// Reports whether the current free bonus can still be granted. It never can in multiplayer or
	/// without a bonus sku, and it can't when its id is zero or above and the player has already
	/// used it. A "*" id parses to -1 and is never marked used, so such a bonus stays available.
	/// </summary>
	public virtual bool HaveFreeBonusItem()
	{
		bool result = false;
		if (Player.IsInMultiplayerMode())
		{
			result = false;
		}
		else
		{
			string sku = GetFreeBonusItemSku();
			int id = GetFreeBonusItemId();
			if (sku.Length == 0)
			{
				result = false;
			}
			else
			{
				if (id >= 0 && Player.HaveUsedFreeBonusItem(id))
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Takes the second space-separated field of the current bonus entry and adds system_prefix to
	/// it, unless the field is "*" or already starts with the prefix (case-insensitive). With a
	/// prefix P, "4 big_pack" gives "Pbig_pack" and "4 *" gives "*". An empty entry, or one with a
	/// single field, gives an empty string.
	/// </summary>
	public virtual string GetFreeBonusItemSku()
	{
		string item = GetCurrentFreeBonusItem();
		string result;
		if (item.Length == 0)
		{
			result = string.Empty;
		}
		else
		{
			// " "[0] is the space character, so the split is on single spaces; repeated spaces
			// produce empty fields.
			string[] items = item.Split(new char[]{" "[0]});
			if (items.Length < 2)
			{
				result = string.Empty;
			}
			else
			{
				string sku = items[1];
				if (sku != "*" && GameIAPShop_Callbacks.system_prefix.Length > 0 && !sku.StartsWith(GameIAPShop_Callbacks.system_prefix, System.StringComparison.OrdinalIgnoreCase))
				{
					sku = RuntimeServices.op_Addition(GameIAPShop_Callbacks.system_prefix, sku);
				}
				result = sku;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Takes the id from the first field: "4 big_pack" gives 4 and "* big_pack" gives -1. An empty
	/// entry, or one with fewer than two fields, gives 0. A non-numeric first field other than "*"
	/// makes int.Parse throw.
	/// </summary>
	public virtual int GetFreeBonusItemId()
	{
		string item = GetCurrentFreeBonusItem();
		int result;
		if (item.Length == 0)
		{
			result = 0;
		}
		else
		{
			string[] items = item.Split(new char[]{" "[0]});
			result = (items.Length >= 2) ? ((items[0] != "*") ? int.Parse(items[0]) : -1) : 0;
		}
		return result;
	}
	
	/// <summary>
	/// Returns the special named by the IAPBonusUnlockSpecial config value. It returns
	/// eSpecial.num, meaning none, when the value is missing, is not an enum name, or names a
	/// special the player already has. IsDefined with a string compares names exactly, so a name in
	/// different case counts as missing.
	/// </summary>
	public virtual eSpecial GetFreeBonusItemSpecial()
	{
		eSpecial special = eSpecial.num;
		if (GameConfig.HaveConfigValue("IAPBonusUnlockSpecial") && System.Enum.IsDefined(typeof(eSpecial), GameConfig.GetConfigValue("IAPBonusUnlockSpecial")))
		{
			special = (eSpecial)System.Enum.Parse(typeof(eSpecial), GameConfig.GetConfigValue("IAPBonusUnlockSpecial"));
			if (Player.special.Has(special))
			{
				special = eSpecial.num;
			}
		}
		return special;
	}
	
	/// <summary>
	/// Hides the template row, the recommended marker and all description panels, which serve only
	/// as sources for cloning and layout. It then prepares the daily reward and the store plugin.
	/// On iOS the corner close button replaces the regular one.
	/// </summary>
	public virtual void Start()
	{
		if (itemPrefab.group)
		{
			itemPrefab.group.SetActive(false);
			itemPrefab.nextPos.SetActive(false);
		}
		if (recommendedPos)
		{
			recommendedPos.SetActive(false);
		}
		if (description.group)
		{
			description.group.SetActive(false);
		}
		if (descriptionShip.group)
		{
			descriptionShip.group.SetActive(false);
		}
		int i = 0;
		while (i < otherDescriptionItems.Length)
		{
			otherDescriptionItems[i].SetActive(false);
			i++;
		}
		descriptionIsMessage = false;
		DailyReward.InitializeDailyReward();
		InitReign();
		if (Platform.iOS)
		{
			if (buttonClose)
			{
				buttonClose.SetActive(false);
			}
			if (buttonCloseInCorner)
			{
				buttonCloseInCorner.SetActive(true);
			}
		}
		else
		{
			if (buttonClose)
			{
				buttonClose.SetActive(true);
			}
			if (buttonCloseInCorner)
			{
				buttonCloseInCorner.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Runs each time the screen opens. It resets the per-visit UI, then does one of three things:
	/// starts the initialization stages on the first visit, keeps the list hidden behind the
	/// waiting message while a stage is still running, or rebuilds the list at once.
	/// </summary>
	public virtual void OnEnable()
	{
		GameAnalytics.LogAnalyticsEvent("IAP", "Screen", "Show", 1);
		multiplayerSessionBackToStartScreen = false;
		if (buttonBackToCargoShop)
		{
			buttonBackToCargoShop.SetActive(true);
		}
		if (anchorItems)
		{
			anchorItems.SetActive(true);
		}
		if (description.group)
		{
			description.group.SetActive(false);
		}
		if (descriptionShip.group)
		{
			descriptionShip.group.SetActive(false);
		}
		int i = 0;
		while (i < otherDescriptionItems.Length)
		{
			otherDescriptionItems[i].SetActive(false);
			i++;
		}
		descriptionIsMessage = false;
		if (manualRestoreButton)
		{
			manualRestoreButton.SetActive(false);
		}
		if (purchasingInfoWindow)
		{
			purchasingInfoWindow.SetActive(false);
		}
		resetScrollPos = true;
		if (firstEnable)
		{
			firstEnable = false;
			waitForReignCreate = true;
			waitForReignPriceInfos = false;
			waitForReignRestore = false;
			startCreateTime = Time.time;
			// This first build runs while creation is still awaited, so shopItems is not refilled
			// and stays empty. The real list comes when Update finishes the stages.
			StartCoroutine_Auto(FillShopItems());
			if (anchorItems)
			{
				anchorItems.SetActive(false);
				ShowInitializingInfo();
			}
		}
		else
		{
			if (waitForReignCreate || waitForReignPriceInfos || waitForReignRestore)
			{
				if (anchorItems)
				{
					anchorItems.SetActive(false);
					ShowInitializingInfo();
				}
			}
			else
			{
				if (anchorItems)
				{
					HideInitializingInfo();
					anchorItems.SetActive(true);
				}
				StartCoroutine_Auto(FillShopItems());
			}
			// Runs one Update step at once, so a finished stage or a pending close is handled
			// without waiting for the next frame.
			Update();
		}
	}
	
	/// <summary>
	/// Destroys the cloned rows so a hidden shop holds no row objects; FillShopItems creates them
	/// again on the next enable.
	/// </summary>
	public virtual void OnDisable()
	{
		int i = 0;
		while (i < itemsObjects.Count)
		{
			if (itemsObjects[i].group)
			{
				UnityEngine.Object.Destroy(itemsObjects[i].group);
			}
			i++;
		}
		itemsObjects.Clear();
	}
	
	/// <summary>
	/// Per-frame driver. It moves initialization on, works through restores, grants a queued free
	/// bonus, runs the delayed close and tracks dragging. The steps run in this order, so one frame
	/// can pass through several stages.
	/// </summary>
	public virtual void Update()
	{
		if (waitForReignCreate)
		{
			// After waitForInitializeTimeout seconds without the created callback, creation counts
			// as done but failed, which lets the shop open without real-money rows. Example:
			// creation starts at 10 s with a timeout of 15, so the fallback fires on the first
			// frame after 25 s.
			if (!reignCreated && !(Time.time - startCreateTime <= waitForInitializeTimeout))
			{
				reignCreated = true;
				reignCreatedValid = false;
			}
			if (reignCreated)
			{
				waitForReignCreate = false;
				startCreateTime = 0;
				if (reignCreatedValid)
				{
					waitForReignPriceInfos = true;
					// Prices are requested only once per instance; later builds reuse the array.
					if (reignPriceInfos == null)
					{
						ReignGetProductsInfo();
					}
				}
				else
				{
					// Failure path. The message window switches to the failed text with a close
					// button, the list is shown without real-money rows, and the price and restore
					// stages are skipped.
					if (anchorItems)
					{
						ShowInitializingFailed();
						anchorItems.SetActive(true);
					}
					StartCoroutine_Auto(FillShopItems());
				}
			}
		}
		// Once prices are in, decides whether restore is needed. On a platform with auto restore
		// off, or one that restores manually, the code moves on without calling the plugin.
		if (waitForReignPriceInfos && reignPriceInfos != null)
		{
			waitForReignPriceInfos = false;
			waitForReignRestore = true;
			if (!reignRestored && !IsManualRestore())
			{
				// Picks the auto flag for the current platform, checking iOS, Steam, macOS
				// standalone and then all others.
				if (!((!Platform.iOS) ? ((!Platform.steam) ? ((!Platform.macOsStandalone) ? autoRestoreOthers : autoRestoreOSX) : autoRestoreSteam) : autoRestoreIOS))
				{
					reignRestored = true;
				}
				else
				{
					ReignRestore();
				}
			}
		}
		// The list appears only at this point, once restore has answered or has been left to the
		// player's button.
		if (waitForReignRestore){
			if (reignRestored || IsManualRestore())
			{
				waitForReignRestore = false;
				if (anchorItems)
				{
					HideInitializingInfo();
					anchorItems.SetActive(true);
				}
				StartCoroutine_Auto(FillShopItems());
			}
		}
		// Handles pending restored items one step per frame, and only while no plugin purchase is
		// running, because consumables are bought again through Buy.
		if (!waitForReignCreate && !waitForReignPriceInfos && !waitForReignRestore && restorePurchasedItems.Count > 0 && !requestingPurchase)
		{
			StepRestorePurchasedItems();
		}
		// Waits until the purchasing window is closed, so the bonus message does not cover the
		// purchase confirmation.
		if (addFreeBonusItem)
		{
			if (!purchasingInfoWindow || !purchasingInfoWindow.activeSelf)
			{
				addFreeBonusItem = false;
				if (HaveFreeBonusItem())
				{
					string sku = GetFreeBonusItemSku();
					int id = GetFreeBonusItemId();
					// A negative id from "*" is not marked used, so the same bonus can be granted
					// again on later purchases.
					if (id >= 0)
					{
						Player.SetUsedFreeBonusItem(id);
					}
					eSpecial special = GetFreeBonusItemSpecial();
					if (special != eSpecial.num)
					{
						Player.special.SetPremiumSpecialBonus(special);
					}
					string msg = null;
					// A "*" sku grants a free pick of any real-money item instead of a named one.
					// The list is rebuilt so prices show the free label.
					if (sku == "*")
					{
						DevConsole.Log(RuntimeServices.op_Addition("IAP: Adding next free bonus item id=", id));
						addNextFreeBonusItemsCnt++;
						StartCoroutine_Auto(FillShopItems());
						msg = Trl.Get("tIAPInfoGetBonusAnyItemNow");
						if (special != eSpecial.num)
						{
							Player.SaveImmediatelyAfterImportantChange();
						}
					}
					else
					{
						DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: Adding free bonus item id=", id), " sku="), sku));
						// Grants the named item through the normal purchase path, with "BONUS" as
						// the purchase info.
						OnPurchasedItem(sku, "BONUS", true);
						msg = Trl.GetFormat("tIAPReceivedFreeBonusItem", Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(sku))));
					}
					if (special != eSpecial.num)
					{
						msg = RuntimeServices.op_Addition(msg, RuntimeServices.op_Addition("\n", Trl.Get(RuntimeServices.op_Addition("tIAPInfoReceivedSpecial_", special))));
					}
					Mission_UI.MessageBoxNoTranslate(msg, false, (Boo.Lang.ICallable)null, false, false);
				}
			}
		}
		// Delayed close countdown. Once no purchase is running, the countdown is set to zero and
		// the subtraction takes it below zero, so the shop closes in the same frame.
		if (!(closeTimeout <= 0))
		{
			if (!requestingPurchase)
			{
				closeTimeout = 0;
			}
			closeTimeout -= Time.deltaTime;
			if (!(closeTimeout > 0))
			{
				closeTimeout = 0;
				CloseShop(true, timeoutBack);
			}
		}
		// Adds up absolute drag on each axis. Once the vector of these sums is longer than 3, the
		// gesture counts as a drag and lastDragTime is refreshed each frame.
		if (MUI_Input.drag)
		{
			dragSum.x = dragSum.x + Mathf.Abs(MUI_Input.vDrag.x);
			dragSum.y = dragSum.y + Mathf.Abs(MUI_Input.vDrag.y);
			if (!(dragSum.magnitude <= 3))
			{
				lastDragTime = Time.time;
			}
		}
		else
		{
			// After a drag, holding one touch or the left mouse button keeps the drag time fresh.
			// The early return skips nothing, because this is the last step.
			if (!(lastDragTime <= 0))
			{
				if (Input.touchCount == 1 || Input.GetMouseButton(0))
				{
					lastDragTime = Time.time;
					return;
				}
			}
			// The drag state is cleared 0.2 seconds after release.
			if (!(lastDragTime <= 0) && !(Time.time - lastDragTime <= 0.2f))
			{
				lastDragTime = 0;
				dragSum = Vector2.zero;
			}
		}
	}
	
	/// <summary>
	/// Adds a free pick from outside the purchase flow. The rebuild runs only while the shop is
	/// active; otherwise the next enable uses the static count.
	/// </summary>
	public virtual void AddFreeBonusItemFromOtherSource()
	{
		addNextFreeBonusItemsCnt++;
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine_Auto(FillShopItems());
		}
	}
	
	/// <summary>
	/// Uses the same platform order as the auto restore choice: iOS, Steam, macOS standalone, then
	/// all others.
	/// </summary>
	public virtual bool IsManualRestore()
	{
		return (!Platform.iOS) ? ((!Platform.steam) ? ((!Platform.macOsStandalone) ? manualRestoreOthers : manualRestoreOSX) : manualRestoreSteam) : manualRestoreIOS;
	}
	
	/// <summary>
	/// Records the anchor's start position, then shifts the anchor by half a row step against
	/// posDelta and records its local position for the scroll. It runs once, while posAnchorStart
	/// is still zero.
	/// </summary>
	public virtual void InitAnchorItems()
	{
		Vector3 posDelta  = default(Vector3);
		if (itemPrefab.group)
		{
			posDelta = itemPrefab.group.transform.position - itemPrefab.nextPos.transform.position;
			posDelta.z = 0;
			posAnchorStart = anchorItems.transform.position;
			anchorItems.transform.position = anchorItems.transform.position - posDelta / 2;
			posAnchorLocalStart = anchorItems.transform.localPosition;
		}
	}
	
	/// <summary>
	/// If rows already exist and the anchor is visible, it opens the description with its price at
	/// once; otherwise FillShopItems does this after its next layout. Once acted on, the sku is
	/// cleared even if no row matches it.
	/// </summary>
	public virtual void SetPurchaseAfterOpenShop(string sku)
	{
		purchaseSkuAfterShopOpen = sku;
		if (anchorItems.activeInHierarchy && purchaseSkuAfterShopOpen.Length > 0 && itemsObjects.Count > 0)
		{
			if (FindSkuItem(purchaseSkuAfterShopOpen) != null)
			{
				OnShowDescription(purchaseSkuAfterShopOpen, true);
			}
			purchaseSkuAfterShopOpen = string.Empty;
		}
	}
	
	/// <summary>
	/// Coroutine that rebuilds the list. It refreshes shopItems from gameCallbacks, picks
	/// recommended items, clones one row per shown item, then sizes the scroll area, background and
	/// description panels. It yields only at the end, and only when the store is not valid, so it
	/// can scroll to the bottom after the layout settles.
	/// </summary>
	public virtual IEnumerator FillShopItems()
	{
		int i = default(int);
		Vector3 pos = default(Vector3);
		Vector3 posDelta = default(Vector3);
		GameObject obj = null;
		IAPShopItem shopItem = null;
		// posAnchorStart is zero only before the first layout, so anchor setup runs once.
		if (posAnchorStart == Vector3.zero)
		{
			InitAnchorItems();
		}
		if (!waitForReignCreate)
		{
			shopItems.Clear();
			gameCallbacks.FillShopItems(shopItems);
		}
		if (manualRestoreButton)
		{
			if (!waitForReignCreate)
			{
				// The restore button shows only when the store works, nothing has been restored
				// yet, this platform restores manually and the game is not in multiplayer.
				manualRestoreButton.SetActive(reignCreatedValid && !reignRestored && IsManualRestore() && !Player.IsInMultiplayerMode());
			}
			else
			{
				manualRestoreButton.SetActive(false);
			}
		}
		i = 0;
		while (i < itemsObjects.Count)
		{
			if (itemsObjects[i].group)
			{
				UnityEngine.Object.Destroy(itemsObjects[i].group);
			}
			i++;
		}
		itemsObjects.Clear();
		if (anchorItems)
		{
			// Resets the scale so rows are placed at unscaled positions before UpdateScale is
			// sent.
			anchorItems.transform.localScale = new Vector3(1, 1, 1);
			pos = itemPrefab.group.transform.position;
			posDelta = itemPrefab.group.transform.position - itemPrefab.nextPos.transform.position;
			posDelta.z = 0;
		}
		recommendedItems.Clear();
		if (recommendedPos)
		{
			// RecommendedIAP lists candidate skus without the prefix, and each one gets
			// system_prefix added.
			string[] allRec = GameConfig.GetConfigValue("RecommendedIAP").Split(new char[]{" "[0]});
			string[] recShips = GameConfig.GetConfigValue("RecommendedIAP_Ships").Split(new char[]{" "[0]});
			i = 0;
			while (i < allRec.Length)
			{
				string recSku = RuntimeServices.op_Addition(GameIAPShop_Callbacks.system_prefix, allRec[i]);
				// A ship the player already owns is swapped for the first ship in
				// RecommendedIAP_Ships that is neither recommended yet nor owned; if none fits,
				// the owned ship stays the candidate. Example: candidate A is owned and the list
				// is "A B C" with B also owned, so C is used.
				if (recSku.StartsWith(GameIAPShop_Callbacks.prefix_ship, System.StringComparison.OrdinalIgnoreCase) && Player.CountPurchasedInApps(recSku) > 0)
				{
					int j = 0;
					while (j < recShips.Length)
					{
						string recSku2 = RuntimeServices.op_Addition(GameIAPShop_Callbacks.system_prefix, recShips[j]);
						int k = 0;
						while (k < recommendedItems.Count)
						{
							if (recommendedItems[k].sku == recSku2)
							{
								break;
							}
							k++;
						}
						if (k < recommendedItems.Count)
						{
							j++;
							continue;
						}
						if (Player.CountPurchasedInApps(recSku2) == 0)
						{
							recSku = recSku2;
							break;
						}
						j++;
					}
				}
				// These two packs are dropped once bought; all other items stay recommended even
				// when owned.
				if (recSku == GameIAPShop_Callbacks.sku_pirates_starter_pack || recSku == GameIAPShop_Callbacks.sku_pirates_advanced_pack)
				{
					if (Player.CountPurchasedInApps(recSku) > 0)
					{
						i++;
						continue;
					}
				}
				// Only skus in the current shopItems can be recommended. Unknown skus are skipped
				// and do not count toward recommendedCount.
				shopItem = FindSkuShopItem(recSku);
				if (shopItem != null)
				{
					recommendedItems.Add(shopItem);
					if (recommendedItems.Count >= recommendedCount)
					{
						break;
					}
				}
				i++;
			}
		}
		int lastNormalPosIdx = 0;
		i = 0;
		// Indices below shopItems.Count lay out normal items. The rest lay out recommended items,
		// starting at recommendedPos, so an item can appear in both sections.
		while (i < (shopItems.Count + recommendedItems.Count))
		{
			if (i < shopItems.Count)
			{
				shopItem = shopItems[i];
			}
			else
			{
				shopItem = recommendedItems[i - shopItems.Count];
				if (i == shopItems.Count)
				{
					pos = recommendedPos.transform.position;
				}
			}
			// Video ad rows appear only while an ad is ready, and real-money rows only when the
			// store was created successfully. A skipped item gets no row and takes no slot.
			if (shopItem.type == IAPItemType.FreeWatchRewardVideoAd)
			{
				if (!GameAdsController.IsAvailableRewardVideoAd())
				{
					i++;
					continue;
				}
			}
			else if (shopItem.type == IAPItemType.InAppPurchase)
			{
				if (!reignCreatedValid)
				{
					i++;
					continue;
				}
			}
			var item = new IAPItemObject();
			itemsObjects.Add(item);
			item.shopItem = shopItem;
			item.sku = shopItem.sku;
			if (itemPrefab.group)
			{
				// Each clone is placed at pos, and pos then moves one row step, so rows stack with
				// equal spacing.
				item.group = (GameObject)UnityEngine.Object.Instantiate(itemPrefab.group, pos, itemPrefab.group.transform.rotation);
				pos -= posDelta;
				item.group.SetActive(true);
				item.group.transform.parent = anchorItems.transform;
				item.button = item.group.transform.Find(itemPrefab.button.gameObject.name).gameObject;
				item.buttondisabled = item.group.transform.Find(itemPrefab.buttondisabled.gameObject.name).gameObject;
				item.itemIcon = item.group.transform.Find(itemPrefab.itemIcon.gameObject.name).gameObject;
				obj = item.group.transform.Find(itemPrefab.name.gameObject.name).gameObject;
				item.name = (TextMesh)obj.GetComponent(typeof(TextMesh));
				obj = item.button.transform.Find(itemPrefab.price.gameObject.name).gameObject;
				item.price = (TextMesh)obj.GetComponent(typeof(TextMesh));
				obj = item.button.transform.Find(itemPrefab.priceGold.gameObject.name).gameObject;
				item.priceGold = (TextMesh)obj.GetComponent(typeof(TextMesh));
				item.iconGold = item.button.transform.Find(itemPrefab.iconGold.gameObject.name).gameObject;
				obj = item.buttondisabled.transform.Find(itemPrefab.priceDisabled.gameObject.name).gameObject;
				item.priceDisabled = (TextMesh)obj.GetComponent(typeof(TextMesh));
				obj = item.buttondisabled.transform.Find(itemPrefab.priceGoldDisabled.gameObject.name).gameObject;
				item.priceGoldDisabled = (TextMesh)obj.GetComponent(typeof(TextMesh));
				item.iconGoldDisabled = item.buttondisabled.transform.Find(itemPrefab.iconGoldDisabled.gameObject.name).gameObject;
				item.descriptionButton = item.group.transform.Find(itemPrefab.descriptionButton.gameObject.name).gameObject;
				// Tracks the last normal row, which sets the scroll height; recommended rows below
				// it are not counted.
				if (i < shopItems.Count)
				{
					lastNormalPosIdx = itemsObjects.Count - 1;
				}
			}
			UpdateItem(item);
			i++;
		}
		MUI_Scroll scroll;
		if (anchorItems)
		{
			pos += posDelta;
			anchorItems.SendMessage("UpdateScale");
			scroll = (MUI_Scroll)anchorItems.GetComponent(typeof(MUI_Scroll));
			scroll.ResetOrgPos(posAnchorLocalStart);
			// The scroll height covers the normal rows plus one row. The scrollable amount is
			// whatever exceeds one screen, plus two rows of margin, in anchor units, plus 15.
			// Example: row step 1, ten normal rows, anchor start 4 above centre, scale 1. Then
			// height is 9+1=10, screen is 8, and size is max(10-8+2,0)+15=19; SetSize receives
			// twice that.
			if (itemsObjects.Count > 0 && lastNormalPosIdx >= 0)
			{
				Vector2 size = scroll.size;
				if (itemsObjects.Count > 1)
				{
					// The row step is measured again from the first two clones after UpdateScale,
					// rather than taken from the template.
					posDelta.y = itemsObjects[0].group.transform.position.y - itemsObjects[1].group.transform.position.y;
				}
				float height = itemsObjects[0].group.transform.position.y - itemsObjects[lastNormalPosIdx].group.transform.position.y + posDelta.y;
				float screenSize = (posAnchorStart.y - anchorCenter.transform.position.y) * 2;
				size.y = Mathf.Max(height - screenSize + posDelta.y * 2, 0);
				size.y = size.y / anchorItems.transform.localScale.y;
				size.y = size.y + 15;
				scrollSize = size;
				// scrollSizeExt adds one screen so the taller ship description can be scrolled
				// into view.
				scrollSizeExt = size;
				scrollSizeExt.y = scrollSizeExt.y + screenSize;
				scroll.SetSize(size * 2);
			}
			else
			{
				scroll.SetSize(new Vector2(0, 0));
			}
			scroll.SetSizeMinY(0);
			// A new visit starts at the top. A rebuild while the shop is open keeps the scroll
			// position, only clamped to the new size.
			if (resetScrollPos)
			{
				resetScrollPos = false;
				scroll.ResetScroll();
			}
			else
			{
				scroll.Clamp();
			}
			// Stretches the background to cover rows from the second to the last normal one. Its
			// scale grows by the distance between icon bottoms, in anchor units, and its local
			// position drops by half the growth so the top edge stays put. Example: initial scale
			// 5 and distance 3 at scale 1 give scale 8, with the position lowered by 1.5.
			if (screenBackground && lastNormalPosIdx > 1)
			{
				if (!(screenBackgroundInitScale >= 0))
				{
					screenBackgroundInitScale = screenBackground.transform.localScale.y;
					screenBackgroundInitPos = screenBackground.transform.localPosition.y;
				}
				Bounds bounds1 = itemsObjects[1].itemIcon.renderer.bounds;
				Bounds boundsLast = itemsObjects[lastNormalPosIdx].itemIcon.renderer.bounds;
				screenBackground.transform.localScale = new Vector3(screenBackground.transform.localScale.x, (screenBackgroundInitScale + Mathf.Max(bounds1.min.y - boundsLast.min.y, 0) / anchorItems.transform.localScale.y), screenBackground.transform.localScale.z);
				screenBackground.transform.localPosition = new Vector3(screenBackground.transform.localPosition.x, (screenBackgroundInitPos - (screenBackground.transform.localScale.y - screenBackgroundInitScale) / 2.0f), screenBackground.transform.localPosition.z);
				screenBackground.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
			}
			// While initLineSize is negative, it captures the height of one line of description
			// text and the background's scale and position, which are used later to grow the panel
			// for longer texts.
			if (description.group && !(description.initLineSize >= 0))
			{
				description.initLineSize = description.descr.renderer.bounds.size.y;
				description.initBkgScale = description.bkg.transform.localScale.y;
				description.initBkgPos = description.bkg.transform.localPosition.y;
			}
			// A message from ShowMessageOnDescription stays visible across rebuilds. Item
			// descriptions are closed, because their rows were replaced.
			if (description.group && !descriptionIsMessage)
			{
				description.group.SetActive(false);
			}
			if (descriptionShip.group && !(descriptionShip.initLineSize >= 0))
			{
				descriptionShip.initLineSize = descriptionShip.descr.renderer.bounds.size.y;
				descriptionShip.initBkgScale = descriptionShip.bkg.transform.localScale.y;
				descriptionShip.initBkgPos = descriptionShip.bkg.transform.localPosition.y;
			}
			if (descriptionShip.group)
			{
				descriptionShip.group.SetActive(false);
			}
			int idx = 0;
			while (idx < otherDescriptionItems.Length)
			{
				otherDescriptionItems[idx].SetActive(false);
				idx++;
			}
		}
		if (purchaseSkuAfterShopOpen.Length > 0 && itemsObjects.Count > 0)
		{
			if (FindSkuItem(purchaseSkuAfterShopOpen) != null)
			{
				OnShowDescription(purchaseSkuAfterShopOpen, true);
			}
			purchaseSkuAfterShopOpen = string.Empty;
		}
		FillBonusItemPromoInfo();
		// With no working store, the list scrolls to the bottom one frame later, after the scroll
		// component has taken in the new size.
		if (!reignCreatedValid && anchorItems)
		{
			yield return null;
			scroll = (MUI_Scroll)anchorItems.GetComponent(typeof(MUI_Scroll));
			if (scroll)
			{
				scroll.ScrollToBottom();
			}
		}
	}
	
	/// <summary>
	/// Fills the promo texts, and does nothing without bonusItemPromoText1. With no bonus sku it
	/// shows the unavailable text and hides the icon. Otherwise line one names the bonus ("*" means
	/// any item) and line two says whether it can still be claimed, for one purchase (id above 0)
	/// or without limit, with the end time when there is one.
	/// </summary>
	public virtual void FillBonusItemPromoInfo()
	{
		if (bonusItemPromoText1 == null)
		{
			return;
		}
		string sku = GetFreeBonusItemSku();
		if (sku == string.Empty)
		{
			bonusItemPromoText1.text = Trl.Get("tIAPFreeBonusUnavailable");
			bonusItemPromoText1.gameObject.SendMessage("TextChanged");
			bonusItemPromoText2.text = string.Empty;
			bonusItemPromoIcon.SetActive(false);
		}
		else
		{
			if (sku == "*")
			{
				bonusItemPromoText1.text = Trl.Get("tIAPFreeBonusAnyItemMessage");
			}
			else
			{
				bonusItemPromoText1.text = Trl.GetFormat("tIAPFreeBonusOtherItemMessage", Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(sku))));
			}
			bonusItemPromoText1.gameObject.SendMessage("TextChanged");
			if (HaveFreeBonusItem())
			{
				// DateTime.MinValue is treated as no end time. Any other value is printed in the
				// current culture's general short format ("g").
				var endTime = GetFreeBonusItemEndTime();
				if (GetFreeBonusItemId() > 0)
				{
					if (endTime != DateTime.MinValue)
					{
						bonusItemPromoText2.text = Trl.GetFormat("tIAPGetBonusOnePurchaseTimeEnd", endTime.ToString("g"));
					}
					else
					{
						bonusItemPromoText2.text = Trl.Get("tIAPGetBonusOnePurchase");
					}
				}
				else
				{
					if (endTime != DateTime.MinValue)
					{
						bonusItemPromoText2.text = Trl.GetFormat("tIAPGetBonusUnlimitedPurchaseTimeEnd", endTime.ToString("g"));
					}
					else
					{
						bonusItemPromoText2.text = Trl.Get("tIAPGetBonusUnlimitedPurchase");
					}
				}
				eSpecial special = GetFreeBonusItemSpecial();
				if (special != eSpecial.num)
				{
					bonusItemPromoText2.text = RuntimeServices.op_Addition(bonusItemPromoText2.text, RuntimeServices.op_Addition("\n", Trl.Get(RuntimeServices.op_Addition("tIAPInfoSpecial_", special))));
				}
			}
			else
			{
				bonusItemPromoText2.text = Trl.Get("tIAPFreeBonusItemUsed");
			}
			bonusItemPromoText2.gameObject.SendMessage("TextChanged");
			bonusItemPromoIcon.SetActive(true);
			bonusItemPromoIcon.renderer.material = gameCallbacks.GetIconForSku(sku);
		}
	}
	
	/// <summary>
	/// Strips system_prefix (case-insensitive) so translation keys use the bare sku. With a prefix
	/// P, "Pgold" gives "gold" and the key "tName_gold". A sku without the prefix is returned
	/// unchanged.
	/// </summary>
	public static string GetSkuForTrl(string sku)
	{
		if (GameIAPShop_Callbacks.system_prefix.Length > 0 && sku.StartsWith(GameIAPShop_Callbacks.system_prefix, System.StringComparison.OrdinalIgnoreCase))
		{
			sku = sku.Substring(GameIAPShop_Callbacks.system_prefix.Length);
		}
		return sku;
	}
	
	public virtual string GetSteamItemDescription(string sku)
	{
		return Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(sku)));
	}
	
	public virtual string GetSteamItemCategory(string sku)
	{
		return "items";
	}
	
	/// <summary>
	/// Fills one row according to its item type. Video rows show a free price and the reward
	/// amount; gold rows enable the buy button only when the player has enough gold; real-money
	/// rows show the store price. Rows without a cloned group are left alone. Each button receives
	/// the sku through SetParam, so a click can name its item.
	/// </summary>
	public virtual void UpdateItem(IAPItemObject item)
	{
		TextMesh textMesh  = null;
		if (!item.group)
		{
			return;
		}
		int price;
		string reignRealPriceInfo;
		if (item.shopItem.type == IAPItemType.FreeWatchRewardVideoAd)
		{
			item.button.SetActive(true);
			item.buttondisabled.SetActive(false);
			item.name.text = Trl.GetFormat(RuntimeServices.op_Addition(RuntimeServices.op_Addition("tName_", GetSkuForTrl(item.sku)), "_video"), GetWatchRewardVideoAdGold().ToString());
			item.descriptionText = Trl.GetFormat(RuntimeServices.op_Addition(RuntimeServices.op_Addition("tDescription_", GetSkuForTrl(item.sku)), "_video"), GetWatchRewardVideoAdGold().ToString());
			item.price.text = item.priceDisabled.text = Trl.Get("tIAPPriceSpecialFree");
			item.price.gameObject.SetActive(true);
			item.priceDisabled.gameObject.SetActive(true);
			item.priceGold.gameObject.SetActive(false);
			item.priceGoldDisabled.gameObject.SetActive(false);
			item.iconGoldDisabled.SetActive(false);
		}
		else if (item.shopItem.type == IAPItemType.GoldPrice)
		{
			// Example: a price of "500" shows the disabled button when the player has 400 gold,
			// and the enabled button at 500 or more.
			price = UnityScript.Lang.UnityBuiltins.parseInt(item.shopItem.price);
			if (price <= Player.GetGold())
			{
				item.button.SetActive(true);
				item.buttondisabled.SetActive(false);
			}
			else
			{
				item.button.SetActive(false);
				item.buttondisabled.SetActive(true);
			}
			item.priceGold.text = item.priceGoldDisabled.text = item.shopItem.price;
			item.priceGold.gameObject.SetActive(true);
			item.priceGoldDisabled.gameObject.SetActive(true);
			item.iconGold.SetActive(true);
			item.iconGoldDisabled.SetActive(true);
			item.price.gameObject.SetActive(false);
			item.priceDisabled.gameObject.SetActive(false);
			item.name.text = Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(item.sku)));
			item.descriptionText = Trl.Get(RuntimeServices.op_Addition("tDescription_", GetSkuForTrl(item.sku)));
		}
		else
		{
			item.button.SetActive(true);
			item.buttondisabled.SetActive(false);
			// The store's localized price comes first, and while free picks remain it is replaced
			// by the free label. Without either, the configured price string itself is used as a
			// translation key.
			reignRealPriceInfo = GetReignRealPriceInfo(item.sku);
			if (addNextFreeBonusItemsCnt > 0)
			{
				reignRealPriceInfo = Trl.Get("tIAPNextFreeItemLabel");
			}
			if (reignRealPriceInfo.Length > 0)
			{
				item.price.text = item.priceDisabled.text = reignRealPriceInfo;
			}
			else
			{
				item.price.text = item.priceDisabled.text = Trl.Get(item.shopItem.price);
			}
			item.price.gameObject.SetActive(true);
			item.priceDisabled.gameObject.SetActive(true);
			item.priceGold.gameObject.SetActive(false);
			item.priceGoldDisabled.gameObject.SetActive(false);
			item.iconGold.SetActive(false);
			item.iconGoldDisabled.SetActive(false);
			item.name.text = Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(item.sku)));
			item.descriptionText = Trl.Get(RuntimeServices.op_Addition("tDescription_", GetSkuForTrl(item.sku)));
		}
		// Sku-specific additions to the description, applied after the generic text so they can
		// extend or replace it.
		if (item.sku == GameIAPShop_Callbacks.sku_pirates_big_pack_1 || item.sku == GameIAPShop_Callbacks.sku_pirates_big_pack_2)
		{
			if (!Player.special.HasPremiumTowns())
			{
				item.descriptionText = RuntimeServices.op_Addition(item.descriptionText, RuntimeServices.op_Addition("\n", Trl.Get("tDescription_sku_pirates_big_pack_towns_info")));
			}
		}
		if (item.sku == GameIAPShop_Callbacks.sku_pirates_premium_houses)
		{
			if (Trl.Has("tDescription_sku_pirates_premium_houses_new_info"))
			{
				item.descriptionText = Trl.Get("tDescription_sku_pirates_premium_houses_new_info");
			}
		}
		if (item.sku == GameIAPShop_Callbacks.sku_pirates_clan_leader)
		{
			item.descriptionText = Trl.GetFormat("tDescription_sku_pirates_clan_leader", MultiplayerConfig.freeCreateClanExpLevel.ToString());
		}
		if (item.sku == GameIAPShop_Callbacks.sku_pirates_premium_customization)
		{
			item.descriptionText = RuntimeServices.op_Addition(item.descriptionText, RuntimeServices.op_Addition("\n", Trl.Get("tDescription_sku_pirates_premium_customization_info")));
		}
		item.descriptionButton.SendMessage("SetParam", item.sku, SendMessageOptions.DontRequireReceiver);
		item.button.SendMessage("SetParam", item.sku, SendMessageOptions.DontRequireReceiver);
		item.buttondisabled.SendMessage("SetParam", item.sku, SendMessageOptions.DontRequireReceiver);
		if (item.itemIcon && item.shopItem.iconMaterial)
		{
			item.itemIcon.renderer.material = item.shopItem.iconMaterial;
		}
	}
	
	public virtual void OnClickClose()
	{
		CloseShop(false, false);
	}
	
	public virtual void OnClickBack()
	{
		CloseShop(false, true);
	}
	
	/// <summary>
	/// Marks this visit as opened from a multiplayer session. The cargo shop back button is hidden
	/// and both close paths return to the session start screen. The next OnEnable clears the mark.
	/// </summary>
	public virtual void SetMultiplayerSessionBackToStartScreen()
	{
		multiplayerSessionBackToStartScreen = true;
		if (buttonBackToCargoShop)
		{
			buttonBackToCargoShop.SetActive(false);
		}
	}
	
	/// <summary>
	/// Closes the descriptions, then either delays the close while a purchase runs or switches to
	/// the target screen. A back close goes to backScreen; otherwise the target depends on the
	/// multiplayer state, checked in the order shown.
	/// </summary>
	public virtual void CloseShop(bool fromTimeout, bool back)
	{
		if (description.group)
		{
			description.group.SetActive(false);
		}
		if (descriptionShip.group)
		{
			descriptionShip.group.SetActive(false);
		}
		int i = 0;
		while (i < otherDescriptionItems.Length)
		{
			otherDescriptionItems[i].SetActive(false);
			i++;
		}
		descriptionIsMessage = false;
		// Delayed close during a purchase. The first request arms the countdown and returns. Later
		// requests are ignored until 3 seconds have passed, after which the shop closes at once.
		// Example with 15 s: a click 2 s later sees 15-13=2 and returns, and a click 4 s later
		// sees 4 and closes.
		if (!fromTimeout && requestingPurchase && !(closePurchasingTimeout <= 0))
		{
			if (!(closeTimeout <= 0))
			{
				if (!(closePurchasingTimeout - closeTimeout >= 3))
				{
					return;
				}
			}
			else
			{
				closeTimeout = closePurchasingTimeout;
				timeoutBack = back;
				return;
			}
		}
		// Cancels any pending countdown, because the close happens now.
		closeTimeout = 0;
		if (shopScreen)
		{
			shopScreen.SetActive(false);
		}
		if (back)
		{
			if (MultiplayerSession.instance && multiplayerSessionBackToStartScreen)
			{
				MultiplayerSession.instance.OnBackToStartScreen();
			}
			else
			{
				if (backScreen)
				{
					backScreen.SetActive(true);
				}
			}
		}
		else
		{
			// A revenge restart sends the player back to the mission finish window.
			if (MultiplayerGame.instance && MultiplayerGame.instance.IsRestartingRevenge())
			{
				Mission_UI.GetMultiplayerFinishMissionWindow().SetActive(true);
			}
			else if (MultiplayerSession.instance && multiplayerSessionBackToStartScreen)
			{
				MultiplayerSession.instance.OnBackToStartScreen();
			}
			else if (MultiplayerGame.instance)
			{
				if (backScreen)
				{
					backScreen.SetActive(true);
				}
			}
			else if (closeScreen)
			{
				closeScreen.SetActive(true);
			}
		}
	}
	
	public virtual void OnShowDescription(string sku)
	{
		OnShowDescription(sku, false);
	}
	
	/// <summary>
	/// Shows the description panel for a listed sku, using the ship panel when the item's purchase
	/// callback is gameCallbacks.PurchaseShip. The panel grows with its text, sits near the
	/// purchasing window without rising past anchorUpperLeft, and copies the row's buttons. For an
	/// unlisted sku or a missing panel, every panel stays hidden.
	/// </summary>
	public virtual void OnShowDescription(string sku, bool showPrice)
	{
		HideDescription();
		IAPItemObject it = FindSkuItem(sku);
		if (it == null)
		{
			return;
		}
		bool ship = false;
		// Delegates compare equal when they wrap the same method on the same target, which marks
		// ship items without a separate flag.
		if (RuntimeServices.EqualityOperator(it.shopItem.purchaseItemCallback, new CompilerGenerated.ShopItemCallable(gameCallbacks.PurchaseShip)))
		{
			ship = true;
		}
		IAPItemDescription des = (!ship) ? description : descriptionShip;
		if (!des.group)
		{
			return;
		}
		des.name.text = it.name.text;
		des.descr.text = it.descriptionText;
		if (it.shopItem.type == IAPItemType.FreeWatchRewardVideoAd)
		{
			des.price.text = string.Empty;
		}
		else if (it.shopItem.type == IAPItemType.GoldPrice)
		{
			des.price.text = it.shopItem.price;
		}
		else
		{
			string reignRealPriceInfo = GetReignRealPriceInfo(it.sku);
			if (addNextFreeBonusItemsCnt > 0)
			{
				reignRealPriceInfo = Trl.Get("tIAPNextFreeItemLabel");
			}
			if (reignRealPriceInfo.Length > 0)
			{
				des.price.text = reignRealPriceInfo;
			}
			else
			{
				des.price.text = Trl.Get(it.shopItem.price);
			}
		}
		des.price.gameObject.SetActive(showPrice);
		des.group.SetActive(true);
		des.descr.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		string buttonText;
		TextMesh textMesh;
		int shipId;
		ShipDataElement shipConfig;
		Manifest manifest;
		int j;
		MUI_Scroll scroll;
		des.bkg.transform.localScale = new Vector3(des.bkg.transform.localScale.x, (des.initBkgScale + Mathf.Max(des.descr.renderer.bounds.size.y - des.initLineSize, 0) / anchorItems.transform.localScale.y), des.bkg.transform.localScale.z);
		des.bkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
		// The group is placed above the purchasing window's height by half the growth. If the
		// panel's top would pass anchorUpperLeft, it moves down to that line minus half the
		// initial scale. The background is then lowered locally by half the growth.
		float tmp = (purchasingInfoWindow.transform.position.y + (des.bkg.transform.localScale.y - des.initBkgScale) / 2.0f);
		des.group.transform.position = new Vector3(des.group.transform.position.x, tmp, des.group.transform.position.z);
		if (!(des.group.transform.position.y + des.bkg.transform.localScale.y / 2 <= anchorUpperLeft.transform.position.y))
		{
			tmp = (anchorUpperLeft.transform.position.y - des.initBkgScale / 2);
			des.group.transform.position = new Vector3(des.group.transform.position.x, tmp, des.group.transform.position.z);
		}
		tmp = (des.initBkgPos - (des.bkg.transform.localScale.y - des.initBkgScale) / 2.0f);
		des.bkg.transform.localPosition = new Vector3(des.bkg.transform.localPosition.x, tmp, des.bkg.transform.localPosition.z);
		// The panel's buttons copy which of the row's buttons is active, so an unaffordable gold
		// item shows the disabled button here as well.
		des.button.SetActive(it.button.activeSelf);
		des.buttonDisabled.SetActive(it.buttondisabled.activeSelf);
		if (des.button.activeSelf)
		{
			des.button.SendMessage("SetParam", it.sku);
		}
		buttonText = null;
		if (it.shopItem.type == IAPItemType.FreeWatchRewardVideoAd)
		{
			buttonText = "tIAPGet";
		}
		else
		{
			buttonText = "tIAPBuy";
		}
		if (des.button)
		{
			textMesh = (TextMesh)des.button.GetComponentInChildren(typeof(TextMesh));
			if (textMesh)
			{
				textMesh.text = Trl.Get(buttonText);
			}
		}
		if (des.buttonDisabled)
		{
			textMesh = (TextMesh)des.buttonDisabled.GetComponentInChildren(typeof(TextMesh));
			if (textMesh)
			{
				textMesh.text = Trl.Get(buttonText);
			}
		}
		if (ship)
		{
			// customValInt1 holds the ship id for ship items. A missing or mismatched config logs
			// an error and returns before the stats, the extra items and the scroll extension are
			// set.
			shipId = it.shopItem.customValInt1;
			shipConfig = ShipData.Get(shipId);
			if (!shipConfig || shipConfig.id != shipId)
			{
				DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: Not found ship ", shipId), " description "), sku));
				Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: Not found ship ", shipId), " description "), sku));
				return;
			}
			manifest = new Manifest();
			manifest.Init(eManifest.ship, shipId);
			descriptionShip.sails.text = Ship_Info.SailTextNum(manifest);
			descriptionShip.hull.text = Ship_Info.HullTextNum(manifest);
			descriptionShip.cargo.text = Ship_Info.CargoTextNum(manifest, false);
			descriptionShip.crew.text = Ship_Info.CrewTextNum(manifest);
			descriptionShip.cannons.text = Ship_Info.GunsTextNum(manifest);
			descriptionShip.speed.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("", shipConfig.speed.x), " kn");
			descriptionShip.sideSpeed.text = RuntimeServices.op_Addition("", shipConfig.speed.y);
			if (shipConfig.steamSpeed > 0)
			{
				descriptionShip.deadAngle.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("", shipConfig.steamSpeed), " kn");
			}
			else
			{
				// Without steam speed, this field shows twice deadAngle, in degrees.
				descriptionShip.deadAngle.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("", (shipConfig.deadAngle * 2)), "°");
			}
			descriptionShip.broadsideRatio.text = Ship_Info.BroadsideRatioTextNum(manifest);
		}
		j = 0;
		while (j < otherDescriptionItems.Length)
		{
			otherDescriptionItems[j].SetActive(true);
			j++;
		}
		descriptionIsMessage = false;
		// The ship panel is taller, so the scroll range is extended by one screen until
		// HideDescription restores it.
		if (ship)
		{
			scroll = (MUI_Scroll)anchorItems.GetComponent(typeof(MUI_Scroll));
			scroll.SetSize(scrollSizeExt * 2);
		}
	}
	
	/// <summary>
	/// Shows a text message in the normal description panel, centred on anchorCenter with both
	/// buttons hidden. descriptionIsMessage keeps it open across list rebuilds.
	/// </summary>
	public virtual void ShowMessageOnDescription(string msg)
	{
		HideDescription();
		IAPItemDescription des = description;
		if (!des.group)
		{
			return;
		}
		des.name.text = string.Empty;
		des.descr.text = msg;
		des.price.text = string.Empty;
		des.group.SetActive(true);
		des.descr.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		int j;
		des.bkg.transform.localScale = new Vector3(des.bkg.transform.localScale.x, (des.initBkgScale + Mathf.Max(des.descr.renderer.bounds.size.y - des.initLineSize, 0) / anchorItems.transform.localScale.y), des.bkg.transform.localScale.z);
		des.bkg.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
		if (anchorCenter)
		{
			des.group.transform.position = new Vector3(des.group.transform.position.x, anchorCenter.transform.position.y, des.group.transform.position.z);
		}
		des.bkg.transform.localPosition = new Vector3(des.bkg.transform.localPosition.x, (des.initBkgPos - (des.bkg.transform.localScale.y - des.initBkgScale) / 2.0f), des.bkg.transform.localPosition.z);
		des.button.SetActive(false);
		des.buttonDisabled.SetActive(false);
		j = 0;
		while (j < otherDescriptionItems.Length)
		{
			otherDescriptionItems[j].SetActive(true);
			j++;
		}
		descriptionIsMessage = true;
	}
	
	public virtual void OnHideDescription()
	{
		HideDescription();
	}
	
	/// <summary>
	/// Hides both panels and the extra items. The scroll size is reset only when the ship panel was
	/// open, because only that panel extends it.
	/// </summary>
	public virtual void HideDescription()
	{
		bool ship = false;
		if (description.group && description.group.activeSelf)
		{
			description.group.SetActive(false);
		}
		if (descriptionShip.group && descriptionShip.group.activeSelf)
		{
			descriptionShip.group.SetActive(false);
			ship = true;
		}
		int i = 0;
		while (i < otherDescriptionItems.Length)
		{
			otherDescriptionItems[i].SetActive(false);
			i++;
		}
		descriptionIsMessage = false;
		if (ship)
		{
			MUI_Scroll scroll = (MUI_Scroll)anchorItems.GetComponent(typeof(MUI_Scroll));
			scroll.SetSize(scrollSize * 2);
			scroll.UpdateZoom();
		}
	}
	
	/// <summary>
	/// Sets reignRestored right away, so the button is not offered again even before the plugin
	/// answers.
	/// </summary>
	public virtual void OnManualRestore()
	{
		ReignRestore();
		reignRestored = true;
		if (manualRestoreButton)
		{
			manualRestoreButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// True only when the store was created successfully and all three stages have finished.
	/// </summary>
	public virtual bool IsInitializationFinishedValid()
	{
		return (reignCreated && reignCreatedValid && !waitForReignCreate && !waitForReignPriceInfos && !waitForReignRestore) ? true : false;
	}
	
	public virtual bool IsRequestingPurchase()
	{
		return requestingPurchase;
	}
	
	/// <summary>
	/// Coroutine for a buy click. Real-money items wait one frame, then either spend a free pick or
	/// start a plugin purchase that ends in ReignBuyAppCallback. Video items show an ad that pays
	/// out through RewardVideoAdWatchedCallback. Gold items are granted at once when affordable and
	/// otherwise do nothing. Unknown skus do nothing.
	/// </summary>
	public virtual IEnumerator OnClickBuy(string sku)
	{
		IAPItemObject item = FindSkuItem(sku);
		bool itemsChanged = false;
		if (item != null)
		{
			if (item.shopItem.type == IAPItemType.InAppPurchase)
			{
				yield return null;
				if (addNextFreeBonusItemsCnt > 0)
				{
					addNextFreeBonusItemsCnt--;
					DevConsole.Log(RuntimeServices.op_Addition("IAP -> addNextFreeBonusItemsCnt ", sku));
					OnPurchasedItem(sku, "BONUS", true);
					Mission_UI.MessageBoxNoTranslate(Trl.GetFormat("tIAPInfoChosenBonusAnyItem", Trl.Get(RuntimeServices.op_Addition("tName_", GameIAPShop.GetSkuForTrl(sku)))), false, (Boo.Lang.ICallable)null, false, false);
				}
				else
				{
					DevConsole.Log(RuntimeServices.op_Addition("IAP: Reign.Buy ", sku));
					// Stays set until the callback arrives, which holds back closing and restore
					// steps in the meantime.
					requestingPurchase = true;
					ShowPurchasingInfo(sku);
					GameAnalytics.LogAnalyticsEvent("IAP", "CashPurchaseStarted", item.shopItem.sku, 1);
					Reign.InAppPurchaseManager.MainInAppAPI.Buy(sku, new Reign.InAppPurchaseBuyCallbackMethod(ReignBuyAppCallback));
				}
			}
			else
			{
				if (item.shopItem.type == IAPItemType.FreeWatchRewardVideoAd)
				{
					DevConsole.Log(RuntimeServices.op_Addition("IAP: Get ", sku));
					GameAdsController.ShowRewardVideoAd(RewardVideoAdWatchedCallback, GameAdsController.eVideoAdRewardType.freeGold);
				}
				else if (item.shopItem.type == IAPItemType.GoldPrice)
				{
					int goldPrice = UnityScript.Lang.UnityBuiltins.parseInt(item.shopItem.price);
					if (goldPrice <= Player.GetGold())
					{
						// Takes the gold before granting the item; gold purchases pass false for
						// addToPurchaseLog.
						Player.AddGold(-goldPrice);
						GameAnalytics.LogAnalyticsEvent("IAP", "GoldPurchase", item.shopItem.sku, 1);
						OnPurchasedItem(item.shopItem.sku, "GOLDPRICE", false);
						ShowPurchasedInfo(sku);
					}
				}
			}
		}
		if (itemsChanged)
		{
			int i = 0;
			while (i < itemsObjects.Count)
			{
				if (itemsObjects[i].shopItem.type == IAPItemType.GoldPrice)
				{
					UpdateItem(itemsObjects[i]);
				}
				i++;
			}
		}
	}
	
	/// <summary>
	/// Waiting text without a close button; the window closes or changes when the buy callback
	/// arrives.
	/// </summary>
	public virtual void ShowPurchasingInfo(string sku)
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoText.text = Trl.GetFormat("tIAPurchasingInfo", Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(sku))));
			purchasingInfoWindow.SetActive(true);
			purchasingInfoClose.SetActive(false);
			purchasingInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Same window with a close button after a grant. Closing it lets Update hand out a queued free
	/// bonus.
	/// </summary>
	public virtual void ShowPurchasedInfo(string sku)
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoText.text = Trl.GetFormat("tIAPurchasedInfo", Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(sku))));
			purchasingInfoWindow.SetActive(true);
			purchasingInfoClose.SetActive(true);
			purchasingInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void ShowSteamOverlayDisabledInfo()
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoText.text = Trl.Get("tSteamOverlayDisabledCannotPurchaseInfo");
			purchasingInfoWindow.SetActive(true);
			purchasingInfoClose.SetActive(true);
			purchasingInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void OnPurchasingInfoClose()
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoWindow.SetActive(false);
		}
	}
	
	public virtual void ShowInitializingInfo()
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoText.text = Trl.Get("tIAPWaitForInitialization");
			purchasingInfoWindow.SetActive(true);
			purchasingInfoClose.SetActive(false);
			purchasingInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void ShowPurchasingMessage(string msg)
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoText.text = msg;
			purchasingInfoWindow.SetActive(true);
			purchasingInfoClose.SetActive(true);
			purchasingInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void HideInitializingInfo()
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoWindow.SetActive(false);
		}
	}
	
	/// <summary>
	/// The failed text gets a close button, unlike the waiting text it replaces.
	/// </summary>
	public virtual void ShowInitializingFailed()
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoText.text = Trl.Get("tIAPInitializationFailed");
			purchasingInfoWindow.SetActive(true);
			purchasingInfoClose.SetActive(true);
			purchasingInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void HidePurchasingInfo()
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoWindow.SetActive(false);
		}
	}
	
	public virtual void ShowRestoringPurchasesInfo()
	{
		if (purchasingInfoWindow)
		{
			purchasingInfoText.text = Trl.Get("tIAPRestoringPurchasesInfo");
			purchasingInfoWindow.SetActive(true);
			purchasingInfoClose.SetActive(false);
			purchasingInfoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Grants the gold amount computed when the ad finishes, records the watch time, and rebuilds
	/// the list while the shop is active so the video row follows ad availability.
	/// </summary>
	public virtual void RewardVideoAdWatchedCallback()
	{
		DevConsole.Log("IAP: RewardVideoAdWatchedCallback");
		int gold = GetWatchRewardVideoAdGold();
		if (gameCallbacks)
		{
			gameCallbacks.OnAddGoldReward(gold);
		}
		GameAdsController.SetVideoRewardLastWatchTime(GameAdsController.eVideoAdRewardType.freeGold);
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine_Auto(FillShopItems());
		}
	}
	
	public virtual bool CanShowFreeGoldTooltip()
	{
		return (DailyReward.HaveDailyReward() || (GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeGold) && GameAdsController.IsAvailableRewardVideoAd())) ? true : false;
	}
	
	/// <summary>
	/// Starts from WatchRewardVideoAdGold. Each "need reward" pair in WatchRewardVideoAdGoldLvl
	/// whose need is at or below the player's gold then overrides it, so the last matching pair
	/// wins and order matters. Example: base 50 with pairs "0 60" and "1000 40" gives 40 at 1500
	/// gold and 60 at 500. Malformed pairs are ignored.
	/// </summary>
	public static int GetWatchRewardVideoAdGold()
	{
		int gold = GameConfig.GetConfigValueAsInt("WatchRewardVideoAdGold");
		var lvls = GameConfig.GetConfigValues("WatchRewardVideoAdGoldLvl");
		foreach (var onelvl in lvls)
		{
			var goldLvl = onelvl.Split(new char[]{" "[0]});
			int needGold = default(int);
			int specGold = default(int);
			if (goldLvl.Length == 2 && int.TryParse(goldLvl[0], out needGold) && int.TryParse(goldLvl[1], out specGold) && Player.GetGold() >= needGold)
			{
				gold = specGold;
			}
		}
		return gold;
	}
	
	public virtual void SetPurchaseCallback(Boo.Lang.ICallable callback)
	{
		purchaseCallback = callback;
	}
	
	/// <summary>
	/// The one grant path for purchases, restores, bonuses and gold buys. The sku must be in the
	/// current shopItems (case-insensitive); otherwise an error is logged and nothing is granted.
	/// Real-money grants store the time in IAP_LastPurchaseDate in sortable form, the list is
	/// rebuilt while visible, and purchaseCallback receives the sku.
	/// </summary>
	public virtual void OnPurchasedItem(string sku, string purchaseInfo, bool addToPurchaseLog)
	{
		DevConsole.Log(RuntimeServices.op_Addition("IAP: OnPurchasedItem ", sku));
		if (!gameCallbacks)
		{
			return;
		}
		IAPShopItem shopItem = FindSkuShopItem(sku);
		if (shopItem == null)
		{
			Debug.LogError("OnPurchasedItem - not found sku");
		}
		else
		{
			gameCallbacks.OnPurchasedItem(shopItem, purchaseInfo, addToPurchaseLog);
			if (shopItem.type == IAPItemType.InAppPurchase)
			{
				PlayerPrefs.SetString("IAP_LastPurchaseDate", System.DateTime.Now.ToString("s"));
			}
			if (shopScreen.activeSelf)
			{
				StartCoroutine_Auto(FillShopItems());
			}
			if (purchaseCallback != null)
			{
				purchaseCallback.Call(new object[]{sku});
			}
		}
	}
	
	/// <summary>
	/// One restore step. Non-consumables, and on Steam every item, are granted directly, and skus
	/// not in shopItems are dropped. Then one remaining consumable is bought again through the
	/// plugin per step, unless Platform.amazonAppstore is set, in which case the rest are
	/// discarded. Update calls this again once requestingPurchase clears.
	/// </summary>
	public virtual void StepRestorePurchasedItems()
	{
		int i = 0;
		while (i < restorePurchasedItems.Count)
		{
			string sku = restorePurchasedItems[i];
			IAPShopItem shopItem = FindSkuShopItem(sku);
			if (shopItem != null)
			{
				if (!shopItem.consumable || Platform.steam)
				{
					DevConsole.Log(RuntimeServices.op_Addition("IAP: StepRestorePurchasedItems -> purchasing non-consumable / Steam consumable ", sku));
					OnPurchasedItem(sku, "RESTORE", true);
					// Removing at i without advancing leaves the next item at the same index.
					restorePurchasedItems.RemoveAt(i);
					continue;
				}
			}
			else
			{
				DevConsole.Log(RuntimeServices.op_Addition("IAP: StepRestorePurchasedItems -> already purchased non-consumable", sku));
				restorePurchasedItems.RemoveAt(i);
				continue;
			}
			i++;
		}
		if (restorePurchasedItems.Count == 0)
		{
			return;
		}
		if (!Platform.amazonAppstore)
		{
			string sku = restorePurchasedItems[0];
			restorePurchasedItems.RemoveAt(0);
			DevConsole.Log(RuntimeServices.op_Addition("IAP: StepRestorePurchasedItems -> buying consumable", sku));
			requestingPurchase = true;
			Reign.InAppPurchaseManager.MainInAppAPI.Buy(sku, new Reign.InAppPurchaseBuyCallbackMethod(ReignRestoreAppCallback));
		}
		else
		{
			restorePurchasedItems.Clear();
		}
	}
	
	/// <summary>
	/// Case-insensitive search of the laid-out rows, so skipped items are not found.
	/// </summary>
	public virtual IAPItemObject FindSkuItem(string sku)
	{
		for (int i = 0; i < itemsObjects.Count; i++)
		{
			if (string.Equals(itemsObjects[i].sku, sku, System.StringComparison.OrdinalIgnoreCase))
			{
				return itemsObjects[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Case-insensitive search of the current shop list; the first match wins.
	/// </summary>
	public virtual IAPShopItem FindSkuShopItem(string sku)
	{
		for (int i = 0; i < shopItems.Count; i++)
		{
			if (string.Equals(shopItems[i].sku, sku, System.StringComparison.OrdinalIgnoreCase))
			{
				return shopItems[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Registers every real-money item with the plugin, once per process. Without a store platform,
	/// creation counts as valid at once. Otherwise each price string loses "$" and is parsed in
	/// invariant culture ("$4.99" gives 4.99, unparsable gives 0), converted on androidXiaomi
	/// builds, and the same id array goes into every platform slot. The plugin answers through
	/// ReignCreatedCallback.
	/// </summary>
	public virtual void InitReign()
	{
		int i;
		float price;
		if (reignInitialized)
		{
			return;
		}
		reignInitialized = true;
		if (Platform.noIAPshop)
		{
			reignCreatedValid = true;
			reignCreated = true;
		}
		else
		{
			allIAPShopItems.Clear();
			gameCallbacks.FillAllIAPShopItems(allIAPShopItems);
			List<Reign.InAppPurchaseID> idList = new List<Reign.InAppPurchaseID>();
			i = 0;
			while (i < allIAPShopItems.Count)
			{
				// Items that are not real-money purchases are logged as errors and left out of the
				// id list.
				if (allIAPShopItems[i].type != IAPItemType.InAppPurchase)
				{
					Debug.LogError("FillAllIAPShopItems - only InAppPurchase");
				}
				else
				{
					string currFormat = "$";
					price = 0;
					float.TryParse(allIAPShopItems[i].price.Replace("$", string.Empty), NumberStyles.Any, CultureInfo.InvariantCulture, out price);
					if (Platform.androidXiaomi)
					{
						currFormat = Trl.Get("tXiaomiCurrency");
						price = gameCallbacks.GetPriceMi(price);
					}
					idList.Add(new Reign.InAppPurchaseID(allIAPShopItems[i].sku, (decimal)price, currFormat, allIAPShopItems[i].consumable ? Reign.InAppPurchaseTypes.Consumable : Reign.InAppPurchaseTypes.NonConsumable));
				}
				i++;
			}
			Reign.InAppPurchaseID[] inAppIDs = idList.ToArray();
			Reign.InAppPurchaseDesc desc = new Reign.InAppPurchaseDesc();
			desc.Testing = testingShop;
			desc.Editor_InAppIDs = inAppIDs;
			desc.Steam_InAppIDs = inAppIDs;
			desc.WinRT_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.MicrosoftStore;
			desc.WinRT_MicrosoftStore_InAppIDs = inAppIDs;
			desc.WP8_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.MicrosoftStore;
			desc.WP8_MicrosoftStore_InAppIDs = inAppIDs;
			desc.BB10_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.BlackBerryWorld;
			desc.BB10_BlackBerryWorld_InAppIDs = inAppIDs;
			desc.iOS_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.AppleStore;
			desc.iOS_AppleStore_InAppIDs = inAppIDs;
			desc.iOS_AppleStore_SharedSecretKey = string.Empty;
			desc.OSX_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.OSXNative;
			desc.OSX_OSXNative_InAppIDs = inAppIDs;
			// Platform flags pick the Android store API; every Android id list is filled either
			// way.
			if (Platform.amazon)
			{
				desc.Android_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.Amazon;
			}
			else
			{
				if (Platform.androidXiaomi)
				{
					desc.Android_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.Xiaomi;
				}
				else
				{
					desc.Android_InAppPurchaseAPI = Reign.InAppPurchaseAPIs.GooglePlay;
				}
			}
			desc.Android_GooglePlay_InAppIDs = inAppIDs;
			desc.Android_GooglePlay_Base64Key = googlePlayKey;
			desc.Android_Amazon_InAppIDs = inAppIDs;
			desc.Android_Samsung_InAppIDs = inAppIDs;
			desc.Android_Samsung_ItemGroupID = string.Empty;
			desc.Android_Xiaomi_InAppIDs = inAppIDs;
			desc.Android_Xiaomi_AppId = xiaomiAppId;
			desc.Android_Xiaomi_AppKey = xiaomiAppKey;
			DevConsole.Log("IAP: Reign.InAppPurchaseManager.Init");
			Reign.InAppPurchaseManager.Init(desc, new Reign.InAppPurchaseCreatedCallbackMethod(ReignCreatedCallback));
		}
	}

	/// <summary>
	/// Static because it only sets the shared flags; Update on any instance sees them on its next
	/// frame.
	/// </summary>
	static void ReignCreatedCallback(bool succeeded)
	{
		DevConsole.Log(RuntimeServices.op_Addition("IAP: ReignCreatedCallback: ", succeeded));
		reignCreatedValid = succeeded;
		reignCreated = true;
	}

	/// <summary>
	/// Awards earlier interrupted purchases, then asks for restore; the manual path first shows a
	/// waiting message. Without a store platform, restore simply counts as done.
	/// </summary>
	void ReignRestore()
	{
		if (Platform.noIAPshop)
		{
			reignRestored = true;
		}
		else
		{
			if (IsManualRestore())
			{
				ShowRestoringPurchasesInfo();
			}
			DevConsole.Log("IAP: AwardInterruptedPurchases");
			Reign.InAppPurchaseManager.MainInAppAPI.AwardInterruptedPurchases(new Reign.InAppPurchaseAwardCallbackMethod(ReignAwardInterruptedPurchase));
			DevConsole.Log("IAP: ReignRestore");
			Reign.InAppPurchaseManager.MainInAppAPI.Restore(new Reign.InAppPurchaseRestoreCallbackMethod(ReignRestoreAppsCallback));
		}
	}

	/// <summary>
	/// Handles one restore answer. Any answer marks restore done and closes the manual waiting
	/// window. A successful sku that the plugin knows is queued once in restorePurchasedItems. For
	/// manual restore, a success shows the names of the queued items or a nothing-found message.
	/// </summary>
	void ReignRestoreAppsCallback(string inAppID, bool succeeded)
	{
		int appdIndex;
		if (succeeded)
		{
			DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: ReignRestoreAppsCallback: ", inAppID), " -> "), succeeded));
		}
		reignRestored = true;
		if (IsManualRestore())
		{
			HidePurchasingInfo();
		}
		appdIndex = Reign.InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(inAppID);
		int j;
		if (appdIndex != -1)
		{
			if (succeeded)
			{
				DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: Restore Status: ", inAppID), ": "), succeeded), " Index: "), appdIndex));
			}
			if (succeeded)
			{
				DevConsole.Log(RuntimeServices.op_Addition("IAP: Restore -> add to restorePurchasedItems ", inAppID));
				j = 0;
				while (j < restorePurchasedItems.Count)
				{
					if (restorePurchasedItems[j] == inAppID)
					{
						break;
					}
					j++;
				}
				if (j >= restorePurchasedItems.Count)
				{
					restorePurchasedItems.Add(inAppID);
				}
			}
		}
		if (IsManualRestore())
		{
			if (succeeded)
			{
				string msg = null;
				if (restorePurchasedItems.Count > 0)
				{
					msg = Trl.Get("tIAPManualRestoreMsgRestoredItems");
					j = 0;
					while (j < restorePurchasedItems.Count)
					{
						msg = RuntimeServices.op_Addition(msg, RuntimeServices.op_Addition(RuntimeServices.op_Addition("\n", "   "), Trl.Get(RuntimeServices.op_Addition("tName_", GetSkuForTrl(restorePurchasedItems[j])))));
						j++;
					}
				}
				else
				{
					msg = Trl.Get("tIAPManualRestoreMsgNoItems");
				}
				ShowMessageOnDescription(msg);
			}
		}
	}

	/// <summary>
	/// Without a store platform, an empty price array ends the price stage on the next frame.
	/// </summary>
	void ReignGetProductsInfo()
	{
		if (Platform.noIAPshop)
		{
			reignPriceInfos = new Reign.InAppPurchaseInfo[0];
		}
		else
		{
			DevConsole.Log("IAP: ReignGetProductsInfo");
			Reign.InAppPurchaseManager.MainInAppAPI.GetProductInfo(new Reign.InAppPurchaseGetProductInfoCallbackMethod(ReignProductInfoCallback));
		}
	}

	/// <summary>
	/// On failure an empty array is stored, so Update still leaves the price stage and rows fall
	/// back to configured prices.
	/// </summary>
	void ReignProductInfoCallback(Reign.InAppPurchaseInfo[] priceInfos, bool succeeded)
	{
		DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: ReignGetProductsInfo succeeded=", succeeded), " itemsCount="), (priceInfos == null) ? -1 : priceInfos.Length));
		if (succeeded)
		{
			reignPriceInfos = priceInfos;
		}
		else
		{
			reignPriceInfos = new Reign.InAppPurchaseInfo[0];
		}
	}
	
	
	/// <summary>
	/// Exact, case-sensitive match of ids against the plugin's price list. It returns empty when
	/// nothing matches, and callers then use the configured price.
	/// </summary>
	public virtual string GetReignRealPriceInfo(string sku)
	{
		if (Platform.noIAPshop || reignPriceInfos == null)
		{
			return string.Empty;
		}
		for (int i = 0; i < reignPriceInfos.Length; i++)
		{
			if (reignPriceInfos[i].ID == sku)
			{
				return reignPriceInfos[i].FormattedPrice;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Interrupted purchases are granted with "INTERRUPTED" as the purchase info.
	/// </summary>
	void ReignAwardInterruptedPurchase(string inAppID, bool succeeded)
	{
		int appdIndex = Reign.InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(inAppID);
		DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: ReignAwardInterruptedPurchase: ", inAppID), "\n Success: "), succeeded), "\n Index: "), appdIndex));
		if (succeeded)
		{
			GameAnalytics.LogAnalyticsEvent("IAP", "CashPurchaseFinished", inAppID, 1);
			OnPurchasedItem(inAppID, "INTERRUPTED", true);
		}
	}

	/// <summary>
	/// Clears requestingPurchase first, so a pending close or restore step can go ahead. On success
	/// it grants the item, closes descriptions, shows the confirmation and queues a free bonus if
	/// one is available; on failure it only closes the waiting window. The receipt is logged cut to
	/// 10 characters.
	/// </summary>
	void ReignBuyAppCallback(string inAppID, string receipt, bool succeeded)
	{
		int appdIndex = Reign.InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(inAppID);
		DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: ReignBuyAppCallback: ", inAppID), "\n Success: "), succeeded), "\n Index: "), appdIndex), "\n receipt: "), (receipt != null) ? ((receipt.Length > 10) ? RuntimeServices.op_Addition(receipt.Substring(0, 10), "...") : receipt) : "null"));
		requestingPurchase = false;
		if (succeeded)
		{
			GameAnalytics.LogAnalyticsEvent("IAP", "CashPurchaseFinished", inAppID, 1);
			OnPurchasedItem(inAppID, "BUY", true);
			HideDescription();
			ShowPurchasedInfo(inAppID);
			if (HaveFreeBonusItem())
			{
				addFreeBonusItem = true;
			}
		}
		else
		{
			HidePurchasingInfo();
		}
	}

	/// <summary>
	/// Ends one consumable rebuy started by StepRestorePurchasedItems; clearing requestingPurchase
	/// lets Update run the next step. On failure the item is dropped without a message.
	/// </summary>
	void ReignRestoreAppCallback(string inAppID, string receipt, bool succeeded)
	{
		int appdIndex = Reign.InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(inAppID);
		DevConsole.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("IAP: ReignRestoreAppCallback: ", inAppID), "\n Success: "), succeeded), "\n Index: "), appdIndex), "\n receipt: "), (receipt != null) ? ((receipt.Length > 10) ? RuntimeServices.op_Addition(receipt.Substring(0, 10), "...") : receipt) : "null"));
		requestingPurchase = false;
		if (succeeded)
		{
			GameAnalytics.LogAnalyticsEvent("IAP", "CashPurchaseFinished", inAppID, 1);
			OnPurchasedItem(inAppID, "RESTORE", true);
		}
	}
}
