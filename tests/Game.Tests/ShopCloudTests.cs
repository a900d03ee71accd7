/*
 * Tests the premium shop, the reward videos, the cloud save and save deletion. Each screen's
 * objects are built by hand and driven through messages, clicks and coroutines. Cloud tests start
 * a game server and run the session's coroutines to their end through Run. They then read the
 * server's copy straight from its download route with CloudSaveOf. Shop tests open a window wired
 * by OpenShop and read its list through Item, which runs a frame first so a refilled list is
 * current. Static state of the ads, session, shop and mission screen is reset around every test so
 * nothing carries over to the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The premium shop over the billing stand-in, the reward videos, the cloud save against the
// game server stand-in and the deletion of the save.
public class ShopCloudTests : GameTest
{
	// Runs the cloud's coroutines, as the cloud screens that start them would; it outlives the
	// return to the main menu that an import makes.
	class CloudScreen : MonoBehaviour { }

	/// <summary>
	/// A fresh account mail for each test instance: the 32-hex-digit Guid keeps its last 12 digits,
	/// so tests that register on the same server don't clash over a mail.
	/// </summary>
	readonly string mail = Guid.NewGuid().ToString("N").Substring(20) + "@sea.test";

	/// <summary>
	/// Static state from an earlier test is cleared before the new game is made, so a session, shop
	/// or ad timer left over can't change what the new game starts from.
	/// </summary>
	public ShopCloudTests()
	{
		ResetStatics(typeof(GameAdsController));
		ResetStatics(typeof(CloudSave_UserSession));
		ResetStatics(typeof(GameIAPShop));
		ResetStatics(typeof(Mission_UI));
		Player.NewGame();
	}

	/// <summary>
	/// The server is stopped and the config cleared, since one test sets IAPFreeBonusItem, before
	/// the base class tears down the rest.
	/// </summary>
	public override void Dispose()
	{
		GameServer.Stop();
		ResetStatics(typeof(GameConfig));
		ResetStatics(typeof(CloudSave_UserSession));
		ResetStatics(typeof(Mission_UI));
		base.Dispose();
	}

	/// <summary>
	/// Runs a coroutine on a screen kept across level loads, so a login that imports a save and
	/// loads the main menu still reaches its end. The test fails when Until reports that done never
	/// turned true.
	/// </summary>
	static void Run(IEnumerator routine)
	{
		bool done = false;
		CloudScreen screen = Make<CloudScreen>();
		UnityEngine.Object.DontDestroyOnLoad(screen.gameObject);
		screen.StartCoroutine(Then(routine, () => done = true));
		Assert.True(Until(() => done));
	}

	/// <summary>
	/// Yielding the routine lets the coroutine runner finish it, nested routines included, before
	/// after runs; Run relies on this to learn that the whole routine ended.
	/// </summary>
	static IEnumerator Then(IEnumerator routine, Action after)
	{
		yield return routine;
		after();
	}

	// The save the server keeps for the account.
	static string[] CloudSaveOf(string mail, string password)
	{
		// The first three characters of the reply are dropped and the rest is split at semicolons,
		// giving the save's fields; the tests read field 1 as gold and field 14 as the account id.
		string reply = CloudRoutes.Handle("cloud/download", new Dictionary<string, string> { { "mail", mail }, { "password", password }, { "game", CloudSave_Game.gameID }, { "save_name", "gameplay" } });
		return reply.Substring(3).Split(';');
	}

	[Fact]
	public void CloudSaveIsSentToTheServerAndLoadedBack()
	{
		StartServer();
		TextMesh status = MakeMainMenu();
		Player.day = 9;
		Player.AddGold(300);
		// Registering uploads the local game (day 9, 300 gold over the start) and tags it with the
		// new account's id in field 14.
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));

		Assert.True(CloudSave_UserSession.IsLoggedIn());
		Assert.Equal(Trl.Get("tCloudStatusSaved"), status.text);
		string[] sent = CloudSaveOf(mail, "pw");
		Assert.Equal((Player.startGold + 300).ToString(), sent[1]);
		Assert.Equal(CloudSave_UserSession.logged_account_id.ToString(), sent[14]);

		// On another device the account's save is newer than a new game: it is loaded.
		CloudSave_UserSession.Logout();
		// Clearing the local save makes this device look new, so the account's save counts as
		// newer and is imported, which also loads the main menu.
		Player.ClearSavegame(true);
		Run(CloudSave_UserSession.Login(mail, "pw"));
		Assert.Equal(Player.startGold + 300, Player.GetGold());
		Assert.Equal(9, Player.day);
		Assert.Equal(Trl.Get("tCloudStatusLoaded"), status.text);
		Assert.Equal("mainmenu", Application.loadedLevelName);

		// The same save on both sides moves nothing; a newer local save goes to the server.
		status = MakeMainMenu();
		// The status text comes from a main menu made anew after the import's level load.
		Run(CloudSave_UserSession.Login(mail, "pw"));
		Assert.Equal(Trl.Get("tCloudStatusSaved"), status.text);
		Assert.Equal(Player.startGold + 300, Player.GetGold());
		// Fifty more gold locally makes the local save newer, so the next login exports it instead
		// of importing.
		Player.AddGold(50);
		Run(CloudSave_UserSession.Login(mail, "pw"));
		Assert.Equal((Player.startGold + 350).ToString(), CloudSaveOf(mail, "pw")[1]);
		Assert.Equal(Player.startGold + 350, Player.GetGold());
	}

	[Fact]
	public void AnotherAccountsSaveIsAConflictThePlayerSettles()
	{
		StartServer();
		string otherMail = "other-" + mail;
		// The 700 gold are registered under the other account, so the local save then carries that
		// account's id.
		Player.AddGold(700);
		Run(CloudSave_UserSession.Register(otherMail, "pw2", "Bess"));
		CloudSave_UserSession.Logout();
		// A new account for a save of another account starts a new game.
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));
		Assert.Equal(Player.startGold, Player.GetGold());
		CloudSave_UserSession.Logout();

		// The main menu is loaded and rebuilt, and the conflict question is placed under
		// MUI_Camera inactive, so the login below must be what turns it on.
		Application.LoadLevel("mainmenu");
		MakeMainMenu();
		GameObject question = new GameObject("CloudConflictMessage");
		question.transform.parent = GameObject.Find("MUI_Camera").transform;
		question.SetActive(false);
		Run(CloudSave_UserSession.Login(otherMail, "pw2"));
		Assert.True(question.activeSelf);
		// Nothing is imported until the player answers.
		Assert.Equal(Player.startGold, Player.GetGold());

		// Answer 1 takes the account's save: the 700 gold come back and the save is tagged with
		// the logged account's id.
		Assert.Equal(Trl.Get("tCloudStatusLoaded"), Press(LoginScreen("", ""), "OnResolveConflict", 1));
		Assert.Equal(Player.startGold + 700, Player.GetGold());
		Assert.Equal(CloudSave_UserSession.logged_account_id, Player.GetSaveCloudUserId());
	}

	[Fact]
	public void RefusedLoginsAndALostServerChangeNothing()
	{
		StartServer();
		TextMesh status = MakeMainMenu();
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));
		CloudSave_UserSession.Logout();
		Player.AddGold(10);
		// The local save string before the refused attempts; it must come through all of them
		// unchanged.
		string local = Player.GetSaveString();

		Run(CloudSave_UserSession.Login(mail, "wrong"));
		Assert.False(CloudSave_UserSession.IsLoggedIn());
		// Registering a mail that already has an account is refused and leaves the session logged
		// out.
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));
		Assert.False(CloudSave_UserSession.IsLoggedIn());
		// An export while logged out must not touch the local save either.
		Run(CloudSave_UserSession.game.ExportToCloud());
		Assert.Equal(local, Player.GetSaveString());

		Run(CloudSave_UserSession.Login(mail, "pw"));
		// With the server gone, the export ends in the error status and the local gold, 20 over
		// the start, is kept.
		GameServer.Stop();
		Player.AddGold(10);
		Run(CloudSave_UserSession.game.ExportToCloud());
		Assert.Equal(Trl.Get("tCloudStatusError"), status.text);
		Assert.Equal(Player.startGold + 20, Player.GetGold());
	}

	// The sign-in window.
	[Fact]
	public void ANewAccountTakesTheChangedGameAndItsLaterChanges()
	{
		StartServer();
		Player.AddGold(300);
		// Press returns the status shown after the window's register handler runs; the server then
		// holds the 300 gold.
		Assert.Equal(Trl.Get("tCloudStatusSaved"), Press(LoginScreen(mail, "pw", "Anne"), "OnRegister"));
		Assert.Equal((Player.startGold + 300).ToString(), CloudSaveOf(mail, "pw")[1]);
		Assert.Equal("Anne", CloudSave_UserSession.logged_player_name);

		Player.AddGold(50);
		// No call exports here: within 200 frames the logged-in session sends the 50 new gold to
		// the server by itself.
		Run(Frames(200));
		Assert.Equal((Player.startGold + 350).ToString(), CloudSaveOf(mail, "pw")[1]);
		// A second register with the same mail is refused with the window's message and ends the
		// logged-in session.
		Assert.Equal("This mail has an account already.", Press(LoginScreen(mail, "pw2", "Bess"), "OnRegister"));
		Assert.False(CloudSave_UserSession.IsLoggedIn());
	}

	[Fact]
	public void SigningInRefusesAWrongPasswordThenLoadsTheAccountsGame()
	{
		StartServer();
		Player.AddGold(300);
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));
		CloudSave_UserSession.Logout();
		Player.ClearSavegame(true);

		// The same window is reused; only its password field changes between the two attempts.
		CloudSave_LoginScreen w = LoginScreen(mail, "wrong");
		Assert.Equal("Wrong mail or password.", Press(w, "OnLogin"));
		Assert.Equal(Player.startGold, Player.GetGold());
		w.passwordInput.text = "pw";
		Assert.Equal(Trl.Get("tCloudStatusLoaded"), Press(w, "OnLogin"));
		Assert.Equal(Player.startGold + 300, Player.GetGold());
	}

	/// <summary>
	/// Yields n times, so a coroutine running it waits n frames.
	/// </summary>
	static IEnumerator Frames(int n)
	{
		for (int i = 0; i < n; i++)
			yield return null;
	}

	/// <summary>
	/// Overwrites fields of a semicolon save by index/value pairs: With("a;b;c", 1, 9) gives
	/// "a;9;c". Indexes must be boxed ints, and an odd number of arguments or an index past the
	/// last field throws.
	/// </summary>
	static string With(string save, params object[] fieldsAndValues)
	{
		string[] f = save.Split(';');
		for (int i = 0; i < fieldsAndValues.Length; i += 2)
			f[(int)fieldsAndValues[i]] = fieldsAndValues[i + 1].ToString();
		return string.Join(";", f);
	}

	[Fact]
	public void SavesCompareByChangesThenTimeThenTaskAndOnlyForOneAccount()
	{
		CloudSave_Game cloud = new CloudSave_Game();
		// The base save for the comparisons: field 0 set to 5, field 3 to 2, field 4 to 23 and
		// field 5 to 1.
		string s = With(Player.GetSaveString(), 0, 5, 3, 2, 4, 23, 5, 1);
		// Whitespace around the cloud copy doesn't count, and an empty side loses to the other.
		Assert.Equal(CompareSaveResult.Same, cloud.CompareSave(s, " " + s + "\n"));
		Assert.Equal(CompareSaveResult.Cloud, cloud.CompareSave("", s));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(s, ""));
		// Field 0 is compared first: local 6 beats cloud 5 although the local field 3 is lower.
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 0, 6, 3, 1), s));
		// With field 0 equal, field 3 decides before field 4: cloud 3 beats local 2 even with its
		// field 4 at 0.
		Assert.Equal(CompareSaveResult.Cloud, cloud.CompareSave(s, With(s, 3, 3, 4, 0)));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 5, 2), s));
		// Field 1, the gold, is not compared at all.
		Assert.Equal(CompareSaveResult.Same, cloud.CompareSave(With(s, 1, 999), s));

		// Different numbers in field 14 or in field 13 are an id conflict, even when field 0 would
		// pick the local save.
		Assert.Equal(CompareSaveResult.ErrorDifferentUserId, cloud.CompareSave(With(s, 0, 9, 14, 1), With(s, 14, 2)));
		Assert.Equal(CompareSaveResult.ErrorDifferentUserId, cloud.CompareSave(With(s, 0, 9, 13, 1), With(s, 13, 2)));
		// Only a mismatch counts: when the cloud keeps the base save's field 14, a local id 1 is
		// simply newer, and so is a non-numeric field 13 against 2.
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 0, 9, 14, 1), s));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 0, 9, 13, "Anne"), With(s, 13, 2)));

		// The preview the player chooses by: day, hour, gold, bases (+ extra bases), experience.
		Player.AddExtraBaseReward(120);
		// Fields 3, 4, 1 and 9 give day 4, hour 8, gold 77 and experience 250; field 6 at 1 shows
		// as 2, and the one extra base reward added above follows after the plus.
		string preview = cloud.GetSavePreview(With(Player.GetSaveString(), 1, 77, 3, 4, 4, 8, 6, 1, 9, 250));
		Assert.Equal("4\n8\n77\n2+1\n250", preview);
	}

	// The port's repair screen over the player's ship, and its "free repair for a video" offer.
	static Ship_UI_Repairs MakeRepairsScreen()
	{
		// The object stays inactive while its fields are wired, so the screen's Awake and OnEnable
		// run only once everything they read is set.
		GameObject go = new GameObject("Repairs");
		go.SetActive(false);
		Ship_UI_Repairs r = go.AddComponent<Ship_UI_Repairs>();
		r.shipName = Make<TextMesh>("Name");
		r.statusHull = Make<TextMesh>("Hull");
		r.statusWood = Make<TextMesh>("Wood");
		r.statusSail = Make<TextMesh>("Sail");
		r.statusSailcloth = Make<TextMesh>("Sailcloth");
		r.statusGuns = Make<TextMesh>("Guns");
		r.statusCannons = Make<TextMesh>("Cannons");
		r.fullRepairPrice = Make<TextMesh>("Price");
		r.buttonRepairHull = Make<MUI_Button>("RepairHull").gameObject;
		r.buttonRepairSails = Make<MUI_Button>("RepairSails").gameObject;
		r.buttonRepairGuns = Make<MUI_Button>("RepairGuns").gameObject;
		r.buttonFullRepair = Make<MUI_Button>("FullRepair").gameObject;
		go.SetActive(true);
		return r;
	}

	[Fact]
	public void FreeRepairIsGivenForAVideoOnlyOnYes()
	{
		// A frame lets the ship control set up, so that GetShip returns the player's ship.
		Make<ShipControl>();
		Engine.RunFrame();
		Manifest m = ShipControl.GetShip().manifest;
		m.hull -= 10;
		m.sail -= 4;
		Ship_UI_Repairs repairs = MakeRepairsScreen();
		GameObject offer = new GameObject("FreeRepairForVideo");
		offer.SetActive(false);
		// The offer's visibility follows the repair screen's CanShowFreeRepairForVideo condition.
		ShowGameCondition condition = offer.AddComponent<ShowGameCondition>();
		condition.target = repairs.gameObject;
		condition.condition = "CanShowFreeRepairForVideo";
		offer.SetActive(true);
		Assert.True(offer.activeSelf);

		// Declining the video repairs nothing; accepting repairs hull and sail to full, takes no
		// gold and leaves the full-repair price empty.
		repairs.OnResultFreeRepairForVideoAd(false);
		Assert.Equal(ShipData.GetHull(m) - 10, m.hull);
		repairs.OnResultFreeRepairForVideoAd(true);
		Assert.Equal(ShipData.GetHull(m), m.hull);
		Assert.Equal(ShipData.GetSail(m), m.sail);
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.Equal(string.Empty, repairs.fullRepairPrice.text);

		// The next free repair waits the config's 30 minutes; other rewards don't wait for it.
		m.hull -= 10;
		// The wait is kept per reward type in PlayerPrefs as ticks, which is why the free-gold
		// reward stays possible while the repair waits.
		repairs.UpdateStatus();
		condition.UpdateShow(false);
		Assert.False(offer.activeSelf);
		Assert.True(GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeGold));
		// Setting the repair's last watch 31 minutes back puts it past the wait, so the offer
		// shows again.
		PlayerPrefs.SetString("VideoRewardLastWatchTime_freeFullRepair", DateTime.Now.AddMinutes(-31).Ticks.ToString());
		condition.UpdateShow(false);
		Assert.True(offer.activeSelf);

		// Without the gold for a single unit, the video still repairs the whole ship.
		Player.SetGold(0);
		// With zero gold the offer still shows, and the video still repairs the whole hull.
		repairs.UpdateStatus();
		condition.UpdateShow(false);
		Assert.True(offer.activeSelf);
		repairs.OnResultFreeRepairForVideoAd(true);
		Assert.Equal(ShipData.GetHull(m), m.hull);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static TextMesh Text(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<TextMesh>();
	}

	// A button that sends its function up to the window's script.
	static GameObject Button(GameObject parent, string name, string function)
	{
		MUI_Button b = Child(parent, name).AddComponent<MUI_Button>();
		b.function = function;
		return b.gameObject;
	}

	static void Click(GameObject parent, string button)
	{
		// Transform.Find takes a slash path, so a nested button such as PurchasingInfo/Close can
		// be clicked too.
		parent.transform.Find(button).SendMessage("Click");
	}

	// The premium shop's window: the item template (name, icon, buy button with its prices, the
	// disabled button, the description button), the list, the description and the info window.
	static GameIAPShop OpenShop()
	{
		// The window is built inactive and activated at the end, so the shop's start-up finds the
		// item template, the description and the info window already set.
		GameObject root = new GameObject("ShopPremium");
		root.SetActive(false);
		GameIAPShop shop = root.AddComponent<GameIAPShop>();
		shop.gameCallbacks = root.AddComponent<GameIAPShop_Callbacks>();
		shop.shopScreen = root;
		shop.anchorCenter = Child(root, "Anchor Center");
		shop.anchorUpperLeft = Child(root, "Anchor UpperLeft");
		shop.anchorItems = Child(shop.anchorCenter, "Items");
		shop.anchorItems.AddComponent<MUI_Scroll>();
		// The template item: its buy button holds the money and gold price texts, and the disabled
		// button their disabled copies; NextPos is placed two units down.
		IAPItemObject p = shop.itemPrefab = new IAPItemObject();
		p.group = Child(root, "Item");
		p.name = Text(p.group, "Name");
		p.itemIcon = Child(p.group, "Icon");
		p.itemIcon.AddComponent<MeshRenderer>();
		p.descriptionButton = Button(p.group, "DescriptionButton", "OnShowDescription");
		p.button = Button(p.group, "Button", "OnClickBuy");
		p.price = Text(p.button, "Price");
		p.priceGold = Text(p.button, "PriceGold");
		p.iconGold = Child(p.button, "IconGold");
		p.buttondisabled = Child(p.group, "ButtonDisabled");
		p.priceDisabled = Text(p.buttondisabled, "PriceDisabled");
		p.priceGoldDisabled = Text(p.buttondisabled, "PriceGoldDisabled");
		p.iconGoldDisabled = Child(p.buttondisabled, "IconGoldDisabled");
		p.nextPos = Child(root, "NextPos");
		p.nextPos.transform.position = Vector3.down * 2;
		IAPItemDescription d = shop.description = new IAPItemDescription();
		d.group = Child(root, "Description");
		d.bkg = Child(d.group, "Bkg");
		d.name = Text(d.group, "Name");
		d.descr = Text(d.group, "Text");
		d.price = Text(d.group, "Price");
		d.button = Button(d.group, "Buy", "OnClickBuy");
		d.buttonDisabled = Child(d.group, "BuyDisabled");
		shop.descriptionShip = new IAPItemDescriptionShip();
		shop.otherDescriptionItems = new GameObject[0];
		shop.purchasingInfoWindow = Child(root, "PurchasingInfo");
		shop.purchasingInfoText = Text(shop.purchasingInfoWindow, "Text");
		shop.purchasingInfoClose = Button(shop.purchasingInfoWindow, "Close", "OnPurchasingInfoClose");
		root.SetActive(true);
		return shop;
	}

	// The shop's list as the player sees it after a frame (a refilled list drops its old items at the
	// frame's end): an item by its name, and the price on its button.
	static GameObject Item(GameIAPShop shop, string name)
	{
		// Returns null when no item has that name, which tests use to check an item is gone; the
		// Name text's parent is the item's group.
		Engine.RunFrame();
		return shop.anchorItems.GetComponentsInChildren<TextMesh>().FirstOrDefault(t => t.name == "Name" && t.text == name)?.transform.parent.gameObject;
	}

	static string Price(GameObject item, string button)
	{
		// GetComponentInChildren skips inactive objects, so this reads the first price text the
		// shop left visible on that button.
		return item.transform.Find(button).GetComponentInChildren<TextMesh>().text;
	}

	// The sea scene's Mission_UI with the windows its Awake and Start hide and its message box (text,
	// background, three button sets), beside the ship control, the camera and the parties' flags.
	static Mission_UI MakeMissionUI(GameIAPShop shop)
	{
		// The party gets 51 empty flag materials, and the camera and ship control sit beside the
		// screen.
		Make<Party>().flag = Enumerable.Range(0, 51).Select(i => new Material()).ToArray();
		Make<CameraMovement>();
		Make<ShipControl>();
		GameObject go = new GameObject("Mission_UI");
		go.SetActive(false);
		Mission_UI ui = go.AddComponent<Mission_UI>();
		foreach (string w in new[] { "mapButton", "VictoryWindow", "DefeatWindow", "MultiplayerFinishMissionWindow", "MultiplayerLostShipsWindow", "MultiplayerWarningWindow", "timeLimitItem", "racingInfoItem", "racingScoreWindow", "racingScoreBkg", "MessageBoxWindow" })
			typeof(Mission_UI).GetField(w).SetValue(ui, Child(go, w));
		ui.chatLines = new TextMesh[0];
		ui.windowsToHide = new GameObject[0];
		ui.iapShopScript = shop;
		GameObject box = ui.MessageBoxWindow;
		Text(box, "Text");
		Text(box, "Text_LeftAligned");
		Child(box, "Bkg").AddComponent<MUI_setup_Bkg>();
		foreach (string set in new[] { "", "2", "3" })
		{
			// Three button sets with the suffixes none, 2 and 3; the third has only Yes and No,
			// which the delete-save test relies on.
			Button(box, "ButtonYes" + set, "OnClickMessageBoxYes");
			Button(box, "ButtonNo" + set, "OnClickMessageBoxNo");
			if (set != "3")
				Text(Button(box, "ButtonClose" + set, "OnClickMessageBoxClose"), "Text");
		}
		// The message box starts hidden, so BoxText's activeSelf check proves that a message was
		// shown.
		box.SetActive(false);
		go.SetActive(true);
		return ui;
	}

	static string BoxText(Mission_UI ui)
	{
		Assert.True(ui.MessageBoxWindow.activeSelf);
		return ui.MessageBoxWindow.transform.Find("Text").GetComponent<TextMesh>().text;
	}

	[Fact]
	public void TheShopFillsItsItemsOnceTheStoreHasStarted()
	{
		GameIAPShop shop = OpenShop();
		// Before the store starts, the info window shows the wait text and the list stays hidden.
		Assert.Equal(Trl.Get("tIAPWaitForInitialization"), shop.purchasingInfoText.text);
		Assert.False(shop.anchorItems.activeSelf);

		// Item runs a frame first, by which time the store has started, the list holds 11 items
		// and the info window is gone.
		Assert.Equal("$1.99", Price(Item(shop, "Starter Pack"), "Button"));
		Assert.False(shop.purchasingInfoWindow.activeSelf);
		Assert.Equal(11, shop.anchorItems.GetComponentsInChildren<TextMesh>().Count(t => t.name == "Name"));
		Assert.Equal("$4.99", Price(Item(shop, "Man-of-War"), "Button"));
		Assert.Equal("Free", Price(Item(shop, "Free gold: 500"), "Button"));
		// The gold-priced kits cost 2500, which a new game can't pay, so their price sits on the
		// disabled button.
		Assert.Equal("2500", Price(Item(shop, "Repair Kits"), "ButtonDisabled"));

		// The description joins the item's two description texts with a newline.
		Click(Item(shop, "Big Pack"), "DescriptionButton");
		Assert.True(shop.description.group.activeSelf);
		Assert.Equal("Big Pack", shop.description.name.text);
		Assert.Equal(Trl.Get("tDescription_sku_pirates_big_pack_1") + "\n" + Trl.Get("tDescription_sku_pirates_big_pack_towns_info"), shop.description.descr.text);
	}

	[Fact]
	public void AStoreThatNeverAnswersLeavesTheItemsThatNeedNoStore()
	{
		// The store was asked to start and gives no answer.
		typeof(GameIAPShop).GetField("reignInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
		GameIAPShop shop = OpenShop();
		// After the wait the store items never appear, while the free gold and the gold-priced
		// kits still do, and nothing throws.
		Engine.Wait(16);
		Assert.Null(Item(shop, "Starter Pack"));
		Assert.Equal("Free", Price(Item(shop, "Free gold: 500"), "Button"));
		Assert.Equal("2500", Price(Item(shop, "Repair Kits"), "ButtonDisabled"));
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void AGoldPriceTakesTheGoldOrGrantsNothing()
	{
		// Exactly the 2500 the kits cost, so the buy leaves the start gold and 3 kits.
		Player.AddGold(2500);
		GameIAPShop shop = OpenShop();
		Click(Item(shop, "Repair Kits"), "Button");
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.Equal(3, Player.special.GetRepairKitCount());
		Assert.Equal(Trl.GetFormat("tIAPurchasedInfo", "Repair Kits"), shop.purchasingInfoText.text);

		// Out of reach now: the button is disabled, and a buy that comes anyway is refused.
		Assert.Equal("2500", Price(Item(shop, "Repair Kits"), "ButtonDisabled"));
		// The buy message is sent straight to the shop, past the disabled button.
		shop.SendMessage("OnClickBuy", "sku_pirates_repair_kits");
		Assert.Equal(Player.startGold, Player.GetGold());
		// Reloading proves the refusal saved nothing; gold-priced buys are not counted among
		// in-app purchases either.
		Player.Load();
		Assert.Equal(3, Player.special.GetRepairKitCount());
		Assert.Equal(0, Player.CountPurchasedInApps("sku_pirates_repair_kits"));
	}

	[Fact]
	public void AStorePurchaseGrantsNothingUnpaidAndItsItemOncePaid()
	{
		GameIAPShop shop = OpenShop();
		string sku = GameIAPShop_Callbacks.sku_pirates_starter_pack;
		// Without a payment the click grants nothing and, after a frame, leaves no info window
		// open.
		Click(Item(shop, "Starter Pack"), "Button");
		Engine.RunFrame();
		Assert.False(shop.purchasingInfoWindow.activeSelf);
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.Equal(0, Player.special.GetRepairKitCount());

		// The first pass marks the starter pack paid; the second clicks without a new payment, and
		// the totals of 5000 gold and 2 kits must stay, so one payment grants once.
		for (int i = 0; i < 2; i++)
		{
			GameObject item = Item(shop, "Starter Pack");
			if (i == 0)
				Reign.InAppPurchaseManager.TestOnlyMarkPaid(sku);
			Click(item, "Button");
			Engine.RunFrame();
			Assert.Equal(Player.startGold + 5000, Player.GetGold());
			Assert.Equal(2, Player.special.GetRepairKitCount());
			Assert.Equal(1, Player.CountPurchasedInApps(sku));
		}

		// A bought unlock leaves the shop and stays in the save.
		GameObject houses = Item(shop, "Premium Buildings");
		// Once bought, the unlock disappears from the list, and its flag and purchase count
		// survive a reload.
		Reign.InAppPurchaseManager.TestOnlyMarkPaid(GameIAPShop_Callbacks.sku_pirates_premium_houses);
		Click(houses, "Button");
		Engine.RunFrame();
		Assert.Equal(Trl.GetFormat("tIAPurchasedInfo", "Premium Buildings"), shop.purchasingInfoText.text);
		Assert.Null(Item(shop, "Premium Buildings"));
		Player.Load();
		Assert.True(Player.special.Has(eSpecial.premiumHouses));
		Assert.Equal(1, Player.CountPurchasedInApps(GameIAPShop_Callbacks.sku_pirates_premium_houses));
	}

	[Fact]
	public void TheFreeBonusItemComesAfterTheFirstPurchaseOnly()
	{
		// The config names bonus 1 as repair kits: a purchase adds 2 kits and the bonus 3 more.
		SetConfig("IAPFreeBonusItem", "1 sku_pirates_repair_kits");
		GameIAPShop shop = OpenShop();
		Mission_UI ui = MakeMissionUI(shop);
		// Expected kit counts: the first purchase gives 2 and closing its info window adds the
		// bonus for 5; the second gives 7 and its close adds nothing.
		int[] bought = { 2, 7 }, withBonus = { 5, 7 };
		for (int i = 0; i < 2; i++)
		{
			GameObject item = Item(shop, "Starter Pack");
			Reign.InAppPurchaseManager.TestOnlyMarkPaid(GameIAPShop_Callbacks.sku_pirates_starter_pack);
			Click(item, "Button");
			Engine.RunFrame();
			// The bonus waits until the player closes the purchase's info window.
			Assert.Equal(bought[i], Player.special.GetRepairKitCount());
			Click(shop.gameObject, "PurchasingInfo/Close");
			Engine.RunFrame();
			Assert.Equal(withBonus[i], Player.special.GetRepairKitCount());
			if (i == 0)
				Assert.Equal(Trl.GetFormat("tIAPReceivedFreeBonusItem", "Repair Kits"), BoxText(ui));
		}
		Assert.True(Player.HaveUsedFreeBonusItem(1));
	}

	[Fact]
	public void AVideoWatchedToItsEndGivesGoldThenWaits()
	{
		GameIAPShop shop = OpenShop();
		// The shop's free gold item pays 500 at once.
		Click(Item(shop, "Free gold: 500"), "Button");
		Assert.Equal(Player.startGold + 500, Player.GetGold());

		// Mission_UI's offer of gold for a video hides while the reward waits.
		Mission_UI ui = MakeMissionUI(shop);
		GameObject offer = Button(ui.gameObject, "RewardForViewAds", "OnClickRewardForViewAds");
		offer.SetActive(false);
		ShowGameCondition condition = offer.AddComponent<ShowGameCondition>();
		condition.target = ui.gameObject;
		condition.condition = "CanShowRewardForViewAds";
		offer.SetActive(true);
		// That payment started the free-gold wait, so the offer comes up hidden until the last
		// watch is set 61 minutes back.
		Assert.False(offer.activeSelf);
		PlayerPrefs.SetString("VideoRewardLastWatchTime_freeGold", DateTime.Now.AddMinutes(-61).Ticks.ToString());
		condition.UpdateShow(false);
		Assert.True(offer.activeSelf);

		Click(ui.gameObject, "RewardForViewAds");
		// The offer asks first; Yes pays another 500, shows the received message and starts the
		// wait again.
		Assert.Equal(Trl.GetFormat("tMessageRewardForViewAds_video", 500), BoxText(ui));
		Click(ui.MessageBoxWindow, "ButtonYes");
		Assert.Equal(Player.startGold + 1000, Player.GetGold());
		Assert.Equal(Trl.GetFormat("tMessageRewardForViewAdsReceived", 500), BoxText(ui));
		condition.UpdateShow(false);
		Assert.False(offer.activeSelf);
	}

	[Fact]
	public void ScreensThatHideTheBannerLogItOffAndOnUnlessAdsAreRemoved()
	{
		// Only the banner lines of the log, in order.
		Func<string[]> log = () => Debug.lines.Select(l => l.Value).Where(l => l.StartsWith("Ads: banner")).ToArray();
		GameObject shop = Make<GameAdsBannerOff>("Shop").gameObject;
		GameObject box = Make<GameAdsBannerOff>("MessageBox").gameObject;
		box.SetActive(false);
		// Two hiding screens log a single off; closing the message box while the shop is still
		// open logs nothing, and closing the shop logs on.
		Assert.Equal(new[] { "Ads: banner off" }, log());
		shop.SetActive(false);
		Assert.Equal(new[] { "Ads: banner off", "Ads: banner on" }, log());
		Player.special.SetRemovedAds();
		// Once ads are removed, opening and closing the shop logs nothing more.
		shop.SetActive(true);
		shop.SetActive(false);
		Assert.Equal(2, log().Length);
	}

	[Fact]
	public void TheSaveIsDeletedOnlyAfterTwoYes()
	{
		Player.AddGold(1000);
		Player.day = 7;
		Player.Save();
		// The stored save before any answer, compared again after the refused deletion.
		string saved = PlayerPrefs.GetString(Player.saveKey);
		Mission_UI ui = MakeMissionUI(null);
		GameObject box = ui.MessageBoxWindow;

		// No at the first question, then Yes and No at the second.
		ui.SendMessage("OnDeleteSave");
		Assert.Equal(Trl.Get("tDeleteSaveWarningInfo1"), BoxText(ui));
		Click(box, "ButtonNo");
		ui.SendMessage("OnDeleteSave");
		Click(box, "ButtonYes");
		Assert.Equal(Trl.Get("tDeleteSaveWarningInfo2"), BoxText(ui));
		// The second question switches to the third button set, so the first Yes is hidden and
		// ButtonNo3 answers it.
		Assert.False(box.transform.Find("ButtonYes").gameObject.activeSelf);
		Click(box, "ButtonNo3");
		// A frame passes before checking that neither the stored save nor the day changed and no
		// main menu was loaded.
		Engine.RunFrame();
		Assert.Equal(saved, PlayerPrefs.GetString(Player.saveKey));
		Assert.Equal(7, Player.day);
		Assert.NotEqual(LoadingLevel.levelMainMenu, Application.loadedLevelName);

		ui.SendMessage("OnDeleteSave");
		Click(box, "ButtonYes");
		// Two Yes answers delete the save: the main menu loads with a new game whose string is
		// what the prefs now hold.
		Click(box, "ButtonYes3");
		Assert.Equal(LoadingLevel.levelMainMenu, Application.loadedLevelName);
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.Equal(0, Player.day);
		Assert.Equal(Player.GetSaveString(), PlayerPrefs.GetString(Player.saveKey));
	}
}
