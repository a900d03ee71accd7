/*
 * Exercises the side-quest system end to end: quest icons in town, the quest dialog, taking,
 * refusing and resigning quests, their rewards and failures, saving and loading progress, the
 * beginner's guide, and quests settled on arrival or in battle. Helpers build small scene objects
 * (the manager, the quest window, Mission_UI filled by reflection, the battle pieces), and each
 * test then drives them with SendMessage clicks and Engine frames. State shared across tests lives
 * in statics (Player, Map, the manager's quest data, the PlayerPrefs save and Debug.lines), so the
 * constructor resets it and Dispose clears the map arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuestsTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this runs before each one and starts it from
	/// fresh quest progress and a new game.
	/// </summary>
	public QuestsTests()
	{
		ResetStatics(typeof(SideQuestsManager));
		ResetStatics(typeof(TreasureIsland));
		Player.NewGame();
	}

	/// <summary>
	/// Parenting under the given object lets GetComponentsInChildren and the name-based lookups in
	/// Buttons() find the part.
	/// </summary>
	static GameObject Part(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// A button of the scene: a click sends its function to the target.
	static GameObject Button(GameObject parent, string name, GameObject target, string function)
	{
		// IconOf reads the renderer's material when these objects serve as quest icons.
		GameObject go = Part(parent, name, typeof(MeshRenderer), typeof(BoxCollider));
		MUI_Button b = go.AddComponent<MUI_Button>();
		b.target = target;
		b.function = function;
		return go;
	}

	static TextMesh Text(GameObject parent, string name)
	{
		GameObject go = Part(parent, name, typeof(TextMesh));
		go.AddComponent<MUI_setup_LineBreak>().wantedWidth = 100;
		return go.GetComponent<TextMesh>();
	}

	// The town's side-quest manager with its quest icons and the settings' replay button.
	static SideQuestsManager MakeManager(int icons, GameObject replayButton = null)
	{
		// The object stays inactive while it is wired, so the manager's Awake and OnEnable run
		// only at SetActive(true), after its icons and replay button are set.
		GameObject go = new GameObject("SideQuests");
		go.SetActive(false);
		SideQuestsManager m = go.AddComponent<SideQuestsManager>();
		// Every icon sends OnClickSideQuest to the manager's own object.
		m.questIngameIcons = Enumerable.Range(0, icons).Select(i => Button(go, "Icon" + i, go, "OnClickSideQuest")).ToArray();
		m.settingsReplaySideQuests1Button = replayButton;
		go.SetActive(true);
		return m;
	}

	static string IconOf(GameObject icon)
	{
		// A hidden icon gives null, so tests can assert both "nothing offered" and which portrait
		// is shown.
		return icon.activeSelf ? icon.renderer.sharedMaterial.name : null;
	}

	static Window_Quest MakeQuestWindow()
	{
		GameObject go = new GameObject("WindowQuest");
		// Kept inactive for the same reason as in MakeManager: the window starts only once all its
		// fields are set.
		go.SetActive(false);
		Window_Quest w = go.AddComponent<Window_Quest>();
		w.dialogText = Text(go, "Text");
		w.dialogTextFullWidth = Text(go, "TextFull");
		w.characterName = Text(go, "Name");
		w.icon = Part(go, "Icon", typeof(MeshRenderer));
		w.buttonYes = Button(go, "Yes", go, "OnYes");
		w.buttonNo = Button(go, "No", go, "OnNo");
		w.buttonClose = Button(go, "Close", go, "OnClose");
		w.buttonCloseSingle = Button(go, "CloseSingle", go, "OnClose");
		w.buttonResign = Button(go, "Resign", go, "OnResign");
		// The next-line button hides itself, then steps the dialog.
		w.buttonNextLine = Part(go, "NextLine", typeof(MUI_click_ShowHideObjects));
		w.buttonNextLine.GetComponent<MUI_click_ShowHideObjects>().hide = new[] { w.buttonNextLine };
		MUI_Button next = w.buttonNextLine.AddComponent<MUI_Button>();
		next.target = go;
		next.function = "Next";
		// Starts hidden; the dialog shows it while lines remain, and Buttons() then lists only
		// "NextLine".
		w.buttonNextLine.SetActive(false);
		w.customChoiceButtons = Enumerable.Range(0, 2).Select(i => Button(go, "Choice" + i, go, "OnCustomChoice")).ToArray();
		for (int i = 0; i < 2; i++)
		{
			// The param tells OnCustomChoice which answer was clicked;
			// ACustomChoiceIsAnsweredAndPaid clicks index 1 and gets the second answer.
			w.customChoiceButtons[i].GetComponent<MUI_Button>().param = i;
			// The label is read back through GetComponentInChildren<TextMesh> to check the choice
			// texts.
			Text(w.customChoiceButtons[i], "Label");
		}
		return w;
	}

	public override void Dispose()
	{
		// These static arrays are set by Scene and by tests; clearing them keeps one test's map
		// out of the next.
		Map.locations = null;
		Map.treasureIslands = null;
		base.Dispose();
	}

	// A town of the sea map, shown on it.
	static Location Town(int area)
	{
		// The object is never activated here, so the Location serves only as data: its area and
		// lName, which appear in dialog texts as "Port 102".
		GameObject go = new GameObject("Town" + area, typeof(MeshRenderer));
		go.SetActive(false);
		Location l = go.AddComponent<Location>();
		l.area = area;
		l.lName = "Port " + area;
		return l;
	}

	[Fact]
	public void TheTownShowsAnIconForEachQuestOnOffer()
	{
		SideQuestsManager manager = MakeManager(2);
		// Two frames let the manager's start-up fill the icons before they are read.
		Engine.RunFrames(2);
		// The first line's first quest is on offer; the second line waits for the first's third.
		Assert.Equal("icon_small_governor", IconOf(manager.questIngameIcons[0]));
		Assert.Null(IconOf(manager.questIngameIcons[1]));

		// The next quest is given in another town, a day after the last: once that town is on the
		// map, the quest is recalled there.
		Player.day = 5;
		// With the third argument 5 and the day at 5, the next quest stays hidden until Player.day
		// reaches 6 below.
		manager.SetSolvedQuest(1, 56, 5);
		manager.FillEnabledQuestsIcons();
		// Map.locations is still null here, so the quest's town cannot be found and no icon shows.
		Assert.Null(IconOf(manager.questIngameIcons[0]));
		Map.locations = new[] { Town(102), Town(103), Town(104) };
		manager.FillEnabledQuestsIcons();
		// The towns are on the map now, but it is still day 5.
		Assert.Null(IconOf(manager.questIngameIcons[0]));
		Player.day = 6;
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_governor", IconOf(manager.questIngameIcons[0]));

		// The second line opens when its required quest is solved, its third quest at task 19.
		manager.SetSolvedQuest(1, 57, 6);
		// Icons fill from slot 0, so the single offered quest appears there and slot 1 stays
		// hidden.
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));
		Assert.Null(IconOf(manager.questIngameIcons[1]));
		// With quest 61 solved, nothing is on offer while Player.task is below 19.
		manager.SetSolvedQuest(2, 61, 6);
		manager.FillEnabledQuestsIcons();
		Assert.Null(IconOf(manager.questIngameIcons[0]));
		Player.task = 19;
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));
		NoErrors();
	}

	[Fact]
	public void TheTreasureFoundOnTheIslandSolvesTheTreasureQuest()
	{
		Player.StartOpenWorld();
		SideQuestsManager.LoadFromString("2,62,0,a,63,0");
		Player.job.ActivateSideQuest(101, 1);
		GameObject island = new GameObject("TreasureIsland");
		island.SetActive(false);
		Window_Quest window = MakeQuestWindow();
		island.AddComponent<TreasureIsland>().windowQuest = window;
		// The job is already active when the island is enabled, so the island's start finds the
		// treasure quest.
		island.SetActive(true);
		SideQuestsManager manager = MakeManager(1);
		// One frame is enough for the island to settle the quest: it opens the dialog, pays and
		// clears the job.
		Engine.RunFrame();

		// The reward asserted here (5 rubies) matches the ruby count below, which starts at zero
		// after the new game.
		Assert.True(window.gameObject.activeSelf);
		Assert.Equal("The treasure is ours. Your reward: 5 rubies.", window.dialogText.text);
		Assert.Equal("Captain Hawke", window.characterName.text);
		Assert.Equal("icon_captain", window.icon.renderer.sharedMaterial.name);
		Assert.True(window.buttonCloseSingle.activeSelf);
		Assert.False(window.buttonYes.activeSelf);
		Assert.Equal(5, Player.GetRubyCount());
		Assert.False(Player.job.Has());
		Assert.False(SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure());
		// The line's next quest is on offer.
		Assert.Equal(new[] { 55, 64 }, manager.GetEnabledQuests().Select(q => q.uid));

		// Closing the dialog sails on: the sea level loads again.
		window.buttonCloseSingle.SendMessage("Click");
		// The close hides the window at once; the level load follows after a delay, hence the 1.2
		// second wait.
		Assert.False(window.gameObject.activeSelf);
		Engine.Wait(1.2f);
		Assert.Equal(LoadingLevel.levelGame, Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void TheFirstLineIsReplayedAtMostThreeTimesAndTheCountIsSaved()
	{
		GameObject replay = new GameObject("ReplaySideQuests1");
		SideQuestsManager manager = MakeManager(2, replay);
		// Solving the first line's last quest is what lets the replay button show.
		manager.SetSolvedQuest(1, SideQuestsManager.quests1LastQuestUID, 0);
		Engine.RunFrames(2);
		Assert.True(replay.activeSelf);

		for (int i = 1; i <= 3; i++)
		{
			// Each replay hides the button, so it is shown again before every attempt.
			replay.SetActive(true);
			manager.SendMessage("OnReplaySideQuests1");
			Assert.False(replay.activeSelf);
			Assert.Equal("icon_small_governor", IconOf(manager.questIngameIcons[0]));
			Assert.Null(IconOf(manager.questIngameIcons[1]));
			// The save records the replay count i, here from 1 to 3.
			Assert.Contains(";QUESTS;r1," + i + ",0;", PlayerPrefs.GetString(Player.saveKey));
			// The line is solved again so the next round can be replayed.
			manager.SetSolvedQuest(1, SideQuestsManager.quests1LastQuestUID, 0);
		}
		// A fourth replay is refused: the line stays solved.
		replay.SetActive(true);
		manager.SendMessage("OnReplaySideQuests1");
		// The button staying active shows the fourth click was ignored.
		Assert.True(replay.activeSelf);
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));

		// Loaded back, the line can't be replayed again.
		string save = PlayerPrefs.GetString(Player.saveKey);
		// The save is kept aside, cleared and restored, so Player.Load reads exactly what the
		// replays wrote.
		Player.ClearSavegame(false);
		PlayerPrefs.SetString(Player.saveKey, save);
		Player.Load();
		// Engine.Reset drops the old scene objects, so the new manager starts only from the loaded
		// progress.
		Engine.Reset();
		replay = new GameObject("ReplaySideQuests1");
		manager = MakeManager(2, replay);
		Engine.RunFrames(2);
		// With the stored count at three, the new manager hides the replay button.
		Assert.False(replay.activeSelf);
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));
		NoErrors();
	}

	[Fact]
	public void TheActiveQuestIsSavedWithItsJobAndLoadedBack()
	{
		SideQuestsManager.LoadFromString("1,55,3,a,56,0");
		// Activating the job writes the save read on the next line.
		Player.job.ActivateSideQuest(102, -1);
		string save = PlayerPrefs.GetString(Player.saveKey);
		Player.ClearSavegame(false);
		// After clearing, the progress string is "0", the same value a save without quests gives
		// below.
		Assert.Equal("0", SideQuestsManager.GetSaveString());

		PlayerPrefs.SetString(Player.saveKey, save);
		Player.Load();
		MakeManager(1);
		Engine.RunFrames(2);
		// The progress string round-trips unchanged through the save.
		Assert.Equal("1,55,3,a,56,0", SideQuestsManager.GetSaveString());
		Assert.True(Player.job.Has());
		Assert.Equal(eJob.sideQuest, Player.job.GetJobType());
		Assert.Equal(102, Player.job.GetArea());
		Assert.Equal(eQuestMissionType.sailToTown, SideQuestsManager.ActiveQuestJob_QuestType());
		// Map.locations holds nothing in this test, and the town name in the text is empty.
		Assert.Equal("Deliver the letter to .", SideQuestsManager.ActiveQuestJob_DescriptionText());

		// A save from before the quests holds no progress.
		string[] f = save.Split(';');
		// The save is a semicolon-separated list; removing "QUESTS" and the field after it gives a
		// save without quest progress.
		int q = Array.IndexOf(f, "QUESTS");
		Player.ClearSavegame(false);
		PlayerPrefs.SetString(Player.saveKey, string.Join(";", f.Take(q).Concat(f.Skip(q + 2))));
		Player.Load();
		Assert.Equal("0", SideQuestsManager.GetSaveString());
		// The rest of the save still loads: the gold is the starting gold.
		Assert.Equal(Player.startGold, Player.GetGold());
		NoErrors();
	}

	[Fact]
	public void TheGuideListsItsItemsAndOpensTheirFullTexts()
	{
		GameObject go = new GameObject("Guide");
		go.SetActive(false);
		Window_BeginnersGuide guide = go.AddComponent<Window_BeginnersGuide>();
		GameObject scroll = Part(go, "Scroll", typeof(MUI_Scroll));
		guide.scroller = scroll.GetComponent<MUI_Scroll>();
		guide.bkg = Part(scroll, "Bkg", typeof(MeshRenderer));
		guide.textPrefab = Text(scroll, "Text");
		// The collider and button make every line cloned from the text prefab clickable.
		guide.textPrefab.gameObject.AddComponent<BoxCollider>();
		guide.textPrefab.gameObject.AddComponent<MUI_Button>().function = "OnClickSwitchShowFullText";
		guide.textPrefabLast = Text(scroll, "TextLast");
		guide.textPrefabLast.transform.localPosition = new Vector3(0, -3, 0);
		guide.showButtonPrefab = Button(scroll, "Show", null, "OnClickSwitchShowChilds");
		guide.hideButtonPrefab = Button(scroll, "Hide", null, "OnClickSwitchShowChilds");
		guide.bulletOnTextPrefab = Button(scroll, "BulletOn", null, "OnClickSwitchShowFullText");
		guide.bulletOffTextPrefab = Button(scroll, "BulletOff", null, "OnClickSwitchShowFullText");
		// Activated only after all prefabs are set, so the guide builds its list from a complete
		// setup.
		go.SetActive(true);
		Engine.RunFrame();

		// Re-queried on each call, since clicks change which texts are active.
		Func<TextMesh[]> lines = () => scroll.GetComponentsInChildren<TextMesh>().Where(t => t.gameObject.activeInHierarchy).ToArray();
		string[] shown = lines().Select(t => t.text).ToArray();
		// Twelve active lines at start, headings included; "Bases" is the tenth.
		Assert.Equal(12, shown.Length);
		Assert.Equal(new[] { "Sailing", "Sails and helm...", "The map..." }, shown.Take(3));
		Assert.Equal("Bases", shown[9]);

		// A click on a cut text opens it whole, a second click cuts it again.
		lines()[1].SendMessage("Click");
		// One frame lets the guide apply the switch before the text is read.
		Engine.RunFrame();
		Assert.Equal(Trl.Get("tGuide_aa"), lines()[1].text);
		// Opening a text replaces its line's text and adds no line.
		Assert.Equal(12, lines().Length);
		lines()[1].SendMessage("Click");
		Engine.RunFrame();
		Assert.Equal("Sails and helm...", lines()[1].text);

		// The hide button of a heading closes its items.
		scroll.GetComponentsInChildren<MUI_Button>().First(b => b.name.StartsWith("Hide") && b.gameObject.activeInHierarchy).SendMessage("Click");
		Engine.RunFrame();
		// The first active Hide button belongs to "Sailing", so its items vanish and the next
		// heading, "Trading", comes second.
		Assert.Equal(new[] { "Sailing", "Trading", "Buying and selling..." }, lines().Take(3).Select(t => t.text));
		NoErrors();
	}

	// The sea level as it holds the quests: Mission_UI with its windows and the quest dialog, the
	// HUD, the quest icon, and these places on the sea map.
	static SideQuestsManager Scene(params Location[] map)
	{
		Map.locations = map;
		GameObject go = new GameObject("Mission_UI");
		go.SetActive(false);
		Mission_UI ui = go.AddComponent<Mission_UI>();
		// Every public GameObject field gets an empty child, every TextMesh field a text child and
		// every array an empty array, so Mission_UI meets no null reference; other field types
		// stay unset.
		foreach (FieldInfo f in typeof(Mission_UI).GetFields())
			if (f.FieldType == typeof(GameObject))
				f.SetValue(ui, Part(go, f.Name));
			else if (f.FieldType == typeof(TextMesh))
				f.SetValue(ui, Part(go, f.Name, typeof(TextMesh)).GetComponent<TextMesh>());
			else if (f.FieldType.IsArray)
				f.SetValue(ui, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		GameObject shop = Part(go, "Shop");
		// The shop is disabled before its component is added, so GameIAPShop is not started.
		shop.SetActive(false);
		ui.iapShopScript = shop.AddComponent<GameIAPShop>();
		// Dialog reads this window through Mission_UI.Instance(), so each call to Scene replaces
		// the dialog the tests see.
		ui.windowQuest = MakeQuestWindow();
		go.SetActive(true);
		// The HUD whose visibility the quest dialog switches, checked with IngameUI.IsVisible.
		Make<IngameUI>();
		// Each call builds a fresh manager with one icon; the tests call Scene again after Sail to
		// stand in for the loaded sea level.
		return MakeManager(1);
	}

	static Location MissionArea(int area)
	{
		Location l = Town(area);
		// Marked as a mission area and placed under a "Missions" object, unlike the plain towns.
		l.type = eLoc.mission;
		l.transform.parent = new GameObject("Missions").transform;
		return l;
	}

	// The battle's part of the level: camera, parties and helm (see ShipsTests), then the level
	// starts with its mission as Map.Start starts it.
	static void Battle()
	{
		Weather.SetWindDirection(Vector3.forward);
		Make<CameraMovement>("Camera");
		Make<Party>().flag = Enumerable.Range(0, 51).Select(i => new Material()).ToArray();
		Make<ShipControl>().status = new GameObject("Status").AddComponent<TextMesh>();
		// Starting the level after the camera, party and helm exist lets its mission spawn the
		// ships; three frames let them appear.
		Player.StartLevel();
		Engine.RunFrames(3);
	}

	static Window_Quest Dialog { get { return Mission_UI.Instance().windowQuest; } }

	static string Shown()
	{
		// With the portrait shown the narrow text is used, otherwise the full-width one; a closed
		// dialog gives null.
		return Dialog.gameObject.activeSelf ? (Dialog.icon.activeSelf ? Dialog.dialogText : Dialog.dialogTextFullWidth).text : null;
	}

	static string[] Buttons()
	{
		// Gives the names set in MakeQuestWindow, in child order; it checks activeSelf, so it
		// lists the buttons shown within the window.
		return Dialog.GetComponentsInChildren<MUI_Button>().Where(b => b.gameObject.activeSelf).Select(b => b.name).ToArray();
	}

	// Chosen on the map (Map.SetSail): the fleet sails there and the sea level loads.
	static void Sail(int area)
	{
		Player.SetNextLocation(Map.GetLocation(area));
		Player.StartTrip();
		// Only the level load is started here; the tests then rebuild the level with Scene and run
		// frames.
		Application.LoadLevel("sea");
	}

	static void NoErrors(string except = null)
	{
		// With except set, error lines containing that text are allowed.
		Assert.DoesNotContain(Debug.lines, l => (l.Key == LogType.Exception || l.Key == LogType.Error) && (except == null || !l.Value.Contains(except)));
	}

	[Fact]
	public void AQuestIsTakenInItsDialogAndTheLetterDeliveredOnArrival()
	{
		SideQuestsManager.LoadFromString("1,55,0");
		// The first icon of the returned manager is the only quest slot.
		GameObject icon = Scene(Town(102)).questIngameIcons[0];
		Engine.RunFrames(2);
		// Gold is read before the click so the deposit and the refusal can be checked against it.
		int gold = Player.GetGold();
		icon.SendMessage("Click");
		Assert.Equal("Carry my letter to the governor of Port 102. The courier's deposit is 50 gold. Your reward: 300 gold.", Shown());
		Assert.Equal("The Governor", Dialog.characterName.text);
		Assert.Equal("icon_governor", Dialog.icon.renderer.sharedMaterial.name);
		Assert.Equal(new[] { "Yes", "No" }, Buttons());
		// The HUD is hidden while the dialog is open and shown again once it closes.
		Assert.False(IngameUI.IsVisible());

		// Refused: the refusal is told, nothing is charged, the quest stays on offer.
		Dialog.buttonNo.SendMessage("Click");
		Assert.Equal("Then I shall find another courier.", Shown());
		Dialog.buttonCloseSingle.SendMessage("Click");
		Assert.Null(Shown());
		Assert.True(IngameUI.IsVisible());
		// Refusing takes no deposit and gives no job.
		Assert.Equal(gold, Player.GetGold());
		Assert.False(Player.job.Has());

		// Accepted: the deposit is paid, the job given and briefed, with a Resign button.
		icon.SendMessage("Click");
		Dialog.buttonYes.SendMessage("Click");
		// The 50 gold deposit is taken on acceptance, before sailing.
		Assert.Equal(gold - 50, Player.GetGold());
		Assert.Equal(eJob.sideQuest, Player.job.GetJobType());
		Assert.Equal(102, Player.job.GetArea());
		Assert.Equal("Sail straight to Port 102 and call at no other port, or the letter is void.", Shown());
		Assert.Equal(new[] { "Close", "Resign" }, Buttons());
		Dialog.buttonClose.SendMessage("Click");
		// Closing the briefing keeps the job.
		Assert.True(Player.job.Has());

		// At Port 102 the letter is delivered: the reward is paid and the progress saved.
		Sail(102);
		// Gold is read after the trip, so the check below sees only the 300 reward.
		gold = Player.GetGold();
		Scene(Town(102));
		Engine.RunFrames(2);
		Assert.Equal("The letter arrived safely. Your reward: 300 gold.", Shown());
		Assert.Equal(gold + 300, Player.GetGold());
		Assert.False(Player.job.Has());
		// Arriving writes the solved progress into the save at once.
		Assert.Contains(";QUESTS;1,56,0;", PlayerPrefs.GetString(Player.saveKey));
		NoErrors();
	}

	[Fact]
	public void TheCargoBroughtToTheTownSolvesTheTransportQuest()
	{
		SideQuestsManager.LoadFromString("1,56,0");
		Player.day = 1;
		Player.area = 102;
		// The first ship found in area 0 is moved with the player to area 102, where the quest is
		// taken.
		Manifest ship = Player.GetShipsManifestsInArea(0)[0];
		ship.area = 102;
		GameObject icon = Scene(Town(103)).questIngameIcons[0];
		Engine.RunFrames(2);
		icon.SendMessage("Click");
		Assert.Equal("Port 103 needs 20 " + Cargo.GetName(eCargo.wood) + " to mend its piers. Leave 100 gold as a pledge and bring it there. Your reward: 500 gold, 2 rubies.", Shown());
		Dialog.buttonYes.SendMessage("Click");
		// This quest has no briefing: accepting closes the dialog at once.
		Assert.Null(Shown());
		Assert.Equal(103, Player.job.GetArea());

		// 25 wood is loaded; the quest takes 20, so 25 - 20 = 5 stays in the ships, as asserted
		// below.
		ship.hold.Add(eCargo.wood, 25);
		Sail(103);
		int gold = Player.GetGold();
		Scene(Town(103));
		Engine.RunFrames(2);
		Assert.Equal("The piers will be mended. Your reward: 500 gold, 2 rubies.", Shown());
		Assert.Equal(gold + 500, Player.GetGold());
		Assert.Equal(2, Player.GetRubyCount());
		Assert.Equal(5, Player.CountCargoInAllShips(eCargo.wood));
		Assert.False(Player.job.Has());
		NoErrors();
	}

	[Fact]
	public void AQuestIsLostAtAnotherPortOrWithoutItsCargoOrWhenResigned()
	{
		// Resigned from its briefing, the quest is dropped and offered again; the deposit stays paid.
		SideQuestsManager.LoadFromString("1,55,0,a,56,0");
		// The job is already running, so a click on the icon opens its briefing with the Resign
		// button.
		Player.job.ActivateSideQuest(102, -1);
		GameObject icon = Scene(Town(102), Town(104)).questIngameIcons[0];
		Engine.RunFrames(2);
		icon.SendMessage("Click");
		Dialog.buttonResign.SendMessage("Click");
		Assert.False(Player.job.Has());
		// Resigning rolls the progress back to the string before the quest was taken.
		Assert.Equal("1,55,0", SideQuestsManager.GetSaveString());
		Assert.True(icon.activeSelf);

		// The letter is void at another port.
		icon.SendMessage("Click");
		Dialog.buttonYes.SendMessage("Click");
		Dialog.buttonClose.SendMessage("Click");
		// The letter's job is for Port 102, but the fleet sails to 104.
		Sail(104);
		Scene(Town(103), Town(105));
		Engine.RunFrames(2);
		Assert.Equal("You called at another port. The letter is void.", Shown());
		Assert.False(Player.job.Has());
		// Progress again returns to the string without the taken quest.
		Assert.Equal("1,55,0", SideQuestsManager.GetSaveString());

		// So is the timber's pledge.
		SideQuestsManager.LoadFromString("1,56,0,a,57,0");
		Player.job.ActivateSideQuest(103, -1);
		// The timber job is for Port 103; the fleet sails to 105.
		Sail(105);
		Scene(Town(103));
		Engine.RunFrames(2);
		Assert.Equal("You called at another port. The pledge is lost.", Shown());
		Assert.False(Player.job.Has());

		// The timber is lost when the hold lacks it.
		SideQuestsManager.LoadFromString("1,56,0,a,57,0");
		Player.job.ActivateSideQuest(103, -1);
		int gold = Player.GetGold();
		Sail(103);
		Scene(Town(103));
		Engine.RunFrames(2);
		// Arriving at the right port without the wood fails the job.
		Assert.Equal("You did not bring the 20 " + Cargo.GetName(eCargo.wood) + ". The job is lost.", Shown());
		// Failing pays nothing back: gold is unchanged.
		Assert.Equal(gold, Player.GetGold());
		Assert.False(Player.job.Has());
		NoErrors();
	}

	[Fact]
	public void ADialogQuestPaysAtOnceAndTheNextIsOffered()
	{
		SideQuestsManager manager = Scene(Town(0), Town(102));
		Engine.RunFrames(2);
		// A new game offers quest 55, which opens with a dialog of several lines.
		manager.questIngameIcons[0].SendMessage("Click");
		// The governor and his mate speak in turn; the answer waits for the last line.
		Assert.Equal("Welcome to Port 0, captain. The colony needs able sailors, and I hear you are one.", Shown());
		// While more lines remain only the next-line button shows.
		Assert.Equal(new[] { "NextLine" }, Buttons());
		Dialog.buttonNextLine.SendMessage("Click");
		Assert.Equal("The Governor pays well, captain. Shall we hear him out?", Shown());
		Assert.Equal("First Mate", Dialog.characterName.text);
		Assert.Equal("icon_mate", Dialog.icon.renderer.sharedMaterial.name);
		Dialog.buttonNextLine.SendMessage("Click");
		Assert.Equal("Take this purse as a sign of goodwill: 200 gold, 1 skill points.", Shown());
		Assert.Equal(new[] { "Yes", "No" }, Buttons());

		Dialog.buttonYes.SendMessage("Click");
		Assert.Null(Shown());
		// The purse is paid on "Yes": 200 gold and 1 skill point on top of the new game's start.
		Assert.Equal(Player.startGold + 200, Player.GetGold());
		Assert.Equal(1, Player.GetSkillPoints());
		Assert.False(Player.job.Has());
		// The quest needs no job; it is solved at once and quest 56 follows.
		Assert.Equal(new[] { 56 }, manager.GetEnabledQuests().Select(q => q.uid));
		NoErrors();
	}

	// A field of a quest as another quest project would give it.
	static void SetQuestValue(int uid, string field, string value)
	{
		// Init comes first so the project this reads exists.
		SideQuestsManager.Init();
		// The project is a private static of SideQuestsManager, so the edit holds for every later
		// lookup in this test.
		HNGquest.Project project = (HNGquest.Project)typeof(SideQuestsManager).GetField("project", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		// Each item keeps its fields in a private dictionary, written directly here.
		object values = typeof(HNGquest.ProjectItem).GetField("values", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(project.FindItemByUID(uid));
		((Dictionary<string, string>)values)[field] = value;
	}

	[Fact]
	public void AQuestWithoutStartDialogIsTakenAtOnceAndATreasureWithoutIslandCostsNothing()
	{
		SetQuestValue(55, "StartDialog", "");
		SideQuestsManager manager = Scene(Town(0), Town(102));
		Engine.RunFrames(2);
		manager.questIngameIcons[0].SendMessage("Click");
		// With an empty StartDialog no window opens; the quest is taken and paid at once.
		Assert.Null(Shown());
		Assert.Equal(Player.startGold + 200, Player.GetGold());
		Assert.Equal(new[] { 56 }, manager.GetEnabledQuests().Select(q => q.uid));

		// No treasure island lies on this map: the treasure is not taken and its deposit stays.
		SetQuestValue(63, "StartTakeGold", "100");
		SideQuestsManager.LoadFromString("1,59,0,2,62,0");
		// An empty island list means no treasure island can be picked.
		Map.treasureIslands = new Location[0];
		manager.FillEnabledQuestsIcons();
		manager.questIngameIcons[0].SendMessage("Click");
		Dialog.buttonYes.SendMessage("Click");
		// The 100 gold set as StartTakeGold is not taken: gold stays at start plus the earlier
		// 200.
		Assert.Equal(Player.startGold + 200, Player.GetGold());
		Assert.False(Player.job.Has());
		NoErrors();
	}

	[Fact]
	public void ACustomChoiceIsAnsweredAndPaid()
	{
		SideQuestsManager.LoadFromString("1,59,0,2,63,0");
		SideQuestsManager manager = Scene();
		Engine.RunFrames(2);
		manager.questIngameIcons[0].SendMessage("Click");
		Assert.Equal("Two captains ask for my ships. Whom shall I help?", Shown());
		Assert.Equal(new[] { "Choice0", "Choice1" }, Buttons());
		// The choice labels come from the quest, one per choice button.
		Assert.Equal(new[] { "The merchant", "The navy" }, Dialog.customChoiceButtons.Select(b => b.GetComponentInChildren<TextMesh>().text));

		Dialog.customChoiceButtons[1].SendMessage("Click");
		// Choice 1 gives its own answer and reward, and the dialog ends with a single close
		// button.
		Assert.Equal("The navy thanks you. Your reward: 2 skill points.", Shown());
		Assert.Equal(new[] { "CloseSingle" }, Buttons());
		Assert.Equal(2, Player.GetSkillPoints());
		// The choice solves the quest, and the progress moves on to quest 64.
		Assert.Equal("1,59,0,2,64,0", SideQuestsManager.GetSaveString());
		NoErrors();
	}

	[Fact]
	public void SinkingTheRaidersInTheQuestsBattleSolvesItWithAShipAndCrew()
	{
		// ShipControl's statics are reset since this test starts a battle.
		ResetStatics(typeof(ShipControl));
		Player.task = 19;
		SideQuestsManager.LoadFromString("1,58,0");
		GameObject icon = Scene(MissionArea(250)).questIngameIcons[0];
		Engine.RunFrames(2);
		icon.SendMessage("Click");
		// The reward's ship name comes from ShipData for type 3, the type looked for among the
		// ships at the end.
		string reward = "a " + ShipData.GetTypeName(3);
		Assert.Equal("Pirate raiders prey on our waters. Sink them. Your reward: " + reward + ".", Shown());
		Dialog.buttonYes.SendMessage("Click");
		Assert.Equal(250, Player.job.GetArea());

		Sail(250);
		// The flagship's crew is set to 5, so the 15 asserted below shows 10 crew were added.
		Player.GetShipsManifestsInArea(250)[0].crew = 5;
		Scene(MissionArea(250));
		// The level is rebuilt as after loading, then the battle starts its mission, which spawns
		// the raiders.
		Battle();
		Ship[] enemies = UnityEngine.Object.FindObjectsOfType<Ship>().Where(s => s.party == eParty.pirate).ToArray();
		Assert.NotEmpty(enemies);
		// Each pirate ship takes a hull hit credited to the player's party.
		foreach (Ship s in enemies)
			s.HitHull(10000, eParty.player);
		// Two seconds let the sinking be noticed and the quest settled.
		Engine.Wait(2);
		Assert.Equal("The raiders are sunk. Your reward: " + reward + ".", Shown());
		Assert.False(Player.job.Has());
		Assert.Equal(15, ShipControl.GetShip().manifest.GetCrew());
		// The reward ship of type 3 joins the ships in area 250.
		Assert.Contains(Player.GetShipsManifestsInArea(250), m => m.typeID == 3);
		NoErrors();
	}

	[Fact]
	public void LosingTheShipToRescueFailsTheQuestAndTheBattleIsFoughtAgain()
	{
		ResetStatics(typeof(ShipControl));
		Player.task = 19;
		SideQuestsManager.LoadFromString("2,60,0,a,61,0");
		Scene(MissionArea(250));
		Player.job.ActivateSideQuest(250, -1);
		Sail(250);
		Scene(MissionArea(250));
		Battle();
		// Exactly one British ship is in the battle: the merchant to rescue.
		Ship rescued = UnityEngine.Object.FindObjectsOfType<Ship>().Single(s => s.party == eParty.british);
		Assert.Equal("Lucky Star", rescued.manifest.myName);
		// The hit is credited to the pirates, which fails the rescue.
		rescued.HitHull(10000, eParty.pirate);
		Engine.Wait(2);
		Assert.Equal("The merchant ship was lost.", Shown());
		Assert.False(Player.job.Has());

		// Closing it loads the game saved on arrival: the quest is on again and its level reloads.
		Dialog.buttonCloseSingle.SendMessage("Click");
		// Closing reloads the save made on arrival, after the level load's delay.
		Engine.Wait(1.2f);
		Assert.Equal(LoadingLevel.levelGame, Application.loadedLevelName);
		Assert.True(Player.job.Has());
		// The reloaded progress is the one set at the start, with the quest active again.
		Assert.Equal("2,60,0,a,61,0", SideQuestsManager.GetSaveString());
		NoErrors();
	}
}
