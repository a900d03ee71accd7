using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestsTests : GameTest
{
	public QuestsTests()
	{
		ResetStatics(typeof(SideQuestsManager));
		ResetStatics(typeof(TreasureIsland));
		Player.NewGame();
	}

	static GameObject Part(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// A button of the scene: a click sends its function to the target.
	static GameObject Button(GameObject parent, string name, GameObject target, string function)
	{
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
		GameObject go = new GameObject("SideQuests");
		go.SetActive(false);
		SideQuestsManager m = go.AddComponent<SideQuestsManager>();
		m.questIngameIcons = Enumerable.Range(0, icons).Select(i => Button(go, "Icon" + i, go, "OnClickSideQuest")).ToArray();
		m.settingsReplaySideQuests1Button = replayButton;
		go.SetActive(true);
		return m;
	}

	static string IconOf(GameObject icon)
	{
		return icon.activeSelf ? icon.renderer.sharedMaterial.name : null;
	}

	static Window_Quest MakeQuestWindow()
	{
		GameObject go = new GameObject("WindowQuest");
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
		w.buttonNextLine = Button(go, "NextLine", go, "Next");
		w.buttonNextLine.SetActive(false);
		w.customChoiceButtons = new GameObject[0];
		return w;
	}

	public override void Dispose()
	{
		Map.locations = null;
		base.Dispose();
	}

	// A town of the sea map, shown on it.
	static Location Town(int area)
	{
		GameObject go = new GameObject("Town" + area, typeof(MeshRenderer));
		go.SetActive(false);
		Location l = go.AddComponent<Location>();
		l.area = area;
		return l;
	}

	[Fact]
	public void TheTownShowsAnIconForEachQuestOnOffer()
	{
		SideQuestsManager manager = MakeManager(2);
		Engine.RunFrames(2);
		// The first line's first quest is on offer; the second line waits for the first's third.
		Assert.Equal("icon_small_governor", IconOf(manager.questIngameIcons[0]));
		Assert.Null(IconOf(manager.questIngameIcons[1]));

		// The next quest is given in another town, a day after the last: once that town is on the
		// map, the quest is recalled there.
		Player.day = 5;
		manager.SetSolvedQuest(1, 56, 5);
		manager.FillEnabledQuestsIcons();
		Assert.Null(IconOf(manager.questIngameIcons[0]));
		Map.locations = new[] { Town(102), Town(103), Town(104) };
		manager.FillEnabledQuestsIcons();
		Assert.Null(IconOf(manager.questIngameIcons[0]));
		Player.day = 6;
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_governor", IconOf(manager.questIngameIcons[0]));

		// The second line opens when its required quest is solved, its third quest at task 19.
		manager.SetSolvedQuest(1, 57, 6);
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));
		Assert.Null(IconOf(manager.questIngameIcons[1]));
		manager.SetSolvedQuest(2, 61, 6);
		manager.FillEnabledQuestsIcons();
		Assert.Null(IconOf(manager.questIngameIcons[0]));
		Player.task = 19;
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception || l.Key == LogType.Error);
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
		island.SetActive(true);
		SideQuestsManager manager = MakeManager(1);
		Engine.RunFrame();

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
		Assert.False(window.gameObject.activeSelf);
		Engine.Wait(1.2f);
		Assert.Equal(LoadingLevel.levelGame, Application.loadedLevelName);
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception || l.Key == LogType.Error);
	}

	[Fact]
	public void TheFirstLineIsReplayedAtMostThreeTimesAndTheCountIsSaved()
	{
		GameObject replay = new GameObject("ReplaySideQuests1");
		SideQuestsManager manager = MakeManager(2, replay);
		manager.SetSolvedQuest(1, SideQuestsManager.quests1LastQuestUID, 0);
		Engine.RunFrames(2);
		Assert.True(replay.activeSelf);

		for (int i = 1; i <= 3; i++)
		{
			replay.SetActive(true);
			manager.SendMessage("OnReplaySideQuests1");
			Assert.False(replay.activeSelf);
			Assert.Equal("icon_small_governor", IconOf(manager.questIngameIcons[0]));
			Assert.Null(IconOf(manager.questIngameIcons[1]));
			Assert.Contains(";QUESTS;r1," + i + ",0;", PlayerPrefs.GetString(Player.saveKey));
			manager.SetSolvedQuest(1, SideQuestsManager.quests1LastQuestUID, 0);
		}
		// A fourth replay is refused: the line stays solved.
		replay.SetActive(true);
		manager.SendMessage("OnReplaySideQuests1");
		Assert.True(replay.activeSelf);
		manager.FillEnabledQuestsIcons();
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));

		// Loaded back, the line can't be replayed again.
		string save = PlayerPrefs.GetString(Player.saveKey);
		Player.ClearSavegame(false);
		PlayerPrefs.SetString(Player.saveKey, save);
		Player.Load();
		Engine.Reset();
		replay = new GameObject("ReplaySideQuests1");
		manager = MakeManager(2, replay);
		Engine.RunFrames(2);
		Assert.False(replay.activeSelf);
		Assert.Equal("icon_small_captain", IconOf(manager.questIngameIcons[0]));
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception || l.Key == LogType.Error);
	}

	[Fact]
	public void TheActiveQuestIsSavedWithItsJobAndLoadedBack()
	{
		SideQuestsManager.LoadFromString("1,55,3,a,56,0");
		Player.job.ActivateSideQuest(102, -1);
		string save = PlayerPrefs.GetString(Player.saveKey);
		Player.ClearSavegame(false);
		Assert.Equal("0", SideQuestsManager.GetSaveString());

		PlayerPrefs.SetString(Player.saveKey, save);
		Player.Load();
		MakeManager(1);
		Engine.RunFrames(2);
		Assert.Equal("1,55,3,a,56,0", SideQuestsManager.GetSaveString());
		Assert.True(Player.job.Has());
		Assert.Equal(eJob.sideQuest, Player.job.GetJobType());
		Assert.Equal(102, Player.job.GetArea());
		Assert.Equal(eQuestMissionType.sailToTown, SideQuestsManager.ActiveQuestJob_QuestType());
		Assert.Equal("Deliver the letter to .", SideQuestsManager.ActiveQuestJob_DescriptionText());

		// A save from before the quests holds no progress.
		string[] f = save.Split(';');
		int q = Array.IndexOf(f, "QUESTS");
		Player.ClearSavegame(false);
		PlayerPrefs.SetString(Player.saveKey, string.Join(";", f.Take(q).Concat(f.Skip(q + 2))));
		Player.Load();
		Assert.Equal("0", SideQuestsManager.GetSaveString());
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception || l.Key == LogType.Error);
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
		guide.textPrefab.gameObject.AddComponent<BoxCollider>();
		guide.textPrefab.gameObject.AddComponent<MUI_Button>().function = "OnClickSwitchShowFullText";
		guide.textPrefabLast = Text(scroll, "TextLast");
		guide.textPrefabLast.transform.localPosition = new Vector3(0, -3, 0);
		guide.showButtonPrefab = Button(scroll, "Show", null, "OnClickSwitchShowChilds");
		guide.hideButtonPrefab = Button(scroll, "Hide", null, "OnClickSwitchShowChilds");
		guide.bulletOnTextPrefab = Button(scroll, "BulletOn", null, "OnClickSwitchShowFullText");
		guide.bulletOffTextPrefab = Button(scroll, "BulletOff", null, "OnClickSwitchShowFullText");
		go.SetActive(true);
		Engine.RunFrame();

		Func<TextMesh[]> lines = () => scroll.GetComponentsInChildren<TextMesh>().Where(t => t.gameObject.activeInHierarchy).ToArray();
		string[] shown = lines().Select(t => t.text).ToArray();
		Assert.Equal(12, shown.Length);
		Assert.Equal(new[] { "Sailing", "Sails and helm...", "The map..." }, shown.Take(3));
		Assert.Equal("Bases", shown[9]);

		// A click on a cut text opens it whole, a second click cuts it again.
		lines()[1].SendMessage("Click");
		Engine.RunFrame();
		Assert.Equal(Trl.Get("tGuide_aa"), lines()[1].text);
		Assert.Equal(12, lines().Length);
		lines()[1].SendMessage("Click");
		Engine.RunFrame();
		Assert.Equal("Sails and helm...", lines()[1].text);

		// The hide button of a heading closes its items.
		scroll.GetComponentsInChildren<MUI_Button>().First(b => b.name.StartsWith("Hide") && b.gameObject.activeInHierarchy).SendMessage("Click");
		Engine.RunFrame();
		Assert.Equal(new[] { "Sailing", "Trading", "Buying and selling..." }, lines().Take(3).Select(t => t.text));
		Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception || l.Key == LogType.Error);
	}
}
