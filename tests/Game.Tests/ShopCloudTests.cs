using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// Issue 9: the cloud save against the game server stand-in, and the reward videos. The shop's jobs
// and Mission_UI's (reward video for gold, delete the save) wait for GameIAPShop and Mission_UI.
public class ShopCloudTests : GameTest
{
	// Runs the cloud's coroutines, as the cloud screens that start them would; it outlives the
	// return to the main menu that an import makes.
	class CloudScreen : MonoBehaviour { }

	readonly string mail = Guid.NewGuid().ToString("N") + "@sea.test";

	public ShopCloudTests()
	{
		ResetStatics(typeof(GameAdsController));
		ResetStatics(typeof(CloudSave_UserSession));
		Player.NewGame();
	}

	public override void Dispose()
	{
		GameServer.Stop();
		ResetStatics(typeof(GameConfig));
		ResetStatics(typeof(CloudSave_UserSession));
		base.Dispose();
	}

	// The game server stand-in on free ports; the game finds it through GameConfig "WebServer".
	static void StartServer()
	{
		int port = new System.Random().Next(20000, 60000);
		GameServer.Start(port, port + 1, port + 2);
		GameConfig.HaveConfigValue("WebServer");
		var values = (Dictionary<string, List<string>>)typeof(GameConfig).GetField("values", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		values["WebServer"] = new List<string> { "http://127.0.0.1:" + port + "/" };
	}

	// The main menu's camera with its cloud status line.
	static TextMesh MakeMainMenu()
	{
		Transform t = new GameObject("MUI_Camera").transform;
		foreach (string name in new[] { "MainScreen", "Anchor Center", "Cloud_Status_Text" })
		{
			GameObject child = new GameObject(name);
			child.transform.parent = t;
			t = child.transform;
		}
		return t.gameObject.AddComponent<TextMesh>();
	}

	static void Run(IEnumerator routine)
	{
		bool done = false;
		CloudScreen screen = Make<CloudScreen>();
		UnityEngine.Object.DontDestroyOnLoad(screen.gameObject);
		screen.StartCoroutine(Then(routine, () => done = true));
		for (int i = 0; i < 1000 && !done; i++)
		{
			Thread.Sleep(5);
			Engine.RunFrame();
		}
		Assert.True(done);
	}

	static IEnumerator Then(IEnumerator routine, Action after)
	{
		yield return routine;
		after();
	}

	// The save the server keeps for the account.
	static string[] CloudSaveOf(string mail, string password)
	{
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
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));

		Assert.True(CloudSave_UserSession.IsLoggedIn());
		Assert.Equal(Trl.Get("tCloudStatusSaved"), status.text);
		string[] sent = CloudSaveOf(mail, "pw");
		Assert.Equal((Player.startGold + 300).ToString(), sent[1]);
		Assert.Equal(CloudSave_UserSession.logged_account_id.ToString(), sent[14]);

		// On another device the account's save is newer than a new game: it is loaded.
		CloudSave_UserSession.Logout();
		Player.ClearSavegame(true);
		Run(CloudSave_UserSession.Login(mail, "pw"));
		Assert.Equal(Player.startGold + 300, Player.GetGold());
		Assert.Equal(9, Player.day);
		Assert.Equal(Trl.Get("tCloudStatusLoaded"), status.text);
		Assert.Equal("mainmenu", Application.loadedLevelName);

		// The same save on both sides moves nothing; a newer local save goes to the server.
		status = MakeMainMenu();
		Run(CloudSave_UserSession.Login(mail, "pw"));
		Assert.Equal(Trl.Get("tCloudStatusSaved"), status.text);
		Assert.Equal(Player.startGold + 300, Player.GetGold());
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
		Player.AddGold(700);
		Run(CloudSave_UserSession.Register(otherMail, "pw2", "Bess"));
		CloudSave_UserSession.Logout();
		// A new account for a save of another account starts a new game.
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));
		Assert.Equal(Player.startGold, Player.GetGold());
		CloudSave_UserSession.Logout();

		Application.LoadLevel("mainmenu");
		MakeMainMenu();
		GameObject question = new GameObject("CloudConflictMessage");
		question.transform.parent = GameObject.Find("MUI_Camera").transform;
		question.SetActive(false);
		Run(CloudSave_UserSession.Login(otherMail, "pw2"));
		Assert.True(question.activeSelf);
		Assert.Equal(Player.startGold, Player.GetGold());

		Run(CloudSave_UserSession.game.ResolveConflict(true));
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
		string local = Player.GetSaveString();

		Run(CloudSave_UserSession.Login(mail, "wrong"));
		Assert.False(CloudSave_UserSession.IsLoggedIn());
		Run(CloudSave_UserSession.Register(mail, "pw", "Anne"));
		Assert.False(CloudSave_UserSession.IsLoggedIn());
		Run(CloudSave_UserSession.game.ExportToCloud());
		Assert.Equal(local, Player.GetSaveString());

		Run(CloudSave_UserSession.Login(mail, "pw"));
		GameServer.Stop();
		Player.AddGold(10);
		Run(CloudSave_UserSession.game.ExportToCloud());
		Assert.Equal(Trl.Get("tCloudStatusError"), status.text);
		Assert.Equal(Player.startGold + 20, Player.GetGold());
	}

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
		string s = With(Player.GetSaveString(), 0, 5, 3, 2, 4, 23, 5, 1);
		Assert.Equal(CompareSaveResult.Same, cloud.CompareSave(s, " " + s + "\n"));
		Assert.Equal(CompareSaveResult.Cloud, cloud.CompareSave("", s));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(s, ""));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 0, 6, 3, 1), s));
		Assert.Equal(CompareSaveResult.Cloud, cloud.CompareSave(s, With(s, 3, 3, 4, 0)));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 5, 2), s));
		Assert.Equal(CompareSaveResult.Same, cloud.CompareSave(With(s, 1, 999), s));

		Assert.Equal(CompareSaveResult.ErrorDifferentUserId, cloud.CompareSave(With(s, 0, 9, 14, 1), With(s, 14, 2)));
		Assert.Equal(CompareSaveResult.ErrorDifferentUserId, cloud.CompareSave(With(s, 0, 9, 13, 1), With(s, 13, 2)));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 0, 9, 14, 1), s));
		Assert.Equal(CompareSaveResult.Local, cloud.CompareSave(With(s, 0, 9, 13, "Anne"), With(s, 13, 2)));

		// The preview the player chooses by: day, hour, gold, bases (+ extra bases), experience.
		Player.AddExtraBaseReward(120);
		string preview = cloud.GetSavePreview(With(Player.GetSaveString(), 1, 77, 3, 4, 4, 8, 6, 1, 9, 250));
		Assert.Equal("4\n8\n77\n2+1\n250", preview);
	}

	// The port's repair screen over the player's ship, and its "free repair for a video" offer.
	static Ship_UI_Repairs MakeRepairsScreen()
	{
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
	public void FreeRepairIsGivenOnlyForAWatchedVideo()
	{
		Make<ShipControl>();
		Engine.RunFrame();
		Manifest m = ShipControl.GetShip().manifest;
		m.hull -= 10;
		m.sail -= 4;
		Ship_UI_Repairs repairs = MakeRepairsScreen();
		GameObject offer = new GameObject("FreeRepairForVideo");
		offer.SetActive(false);
		ShowGameCondition condition = offer.AddComponent<ShowGameCondition>();
		condition.target = repairs.gameObject;
		condition.condition = "CanShowFreeRepairForVideo";
		offer.SetActive(true);
		Assert.True(offer.activeSelf);

		// The player says yes, but the video is not watched to its end.
		repairs.OnResultFreeRepairForVideoAd(true);
		Assert.Equal(ShipData.GetHull(m) - 10, m.hull);
		condition.UpdateShow(false);
		Assert.True(offer.activeSelf);

		GameAdsController.TestOnlyWatchNextRewardVideo();
		repairs.OnResultFreeRepairForVideoAd(false);
		Assert.Equal(ShipData.GetHull(m) - 10, m.hull);
		repairs.OnResultFreeRepairForVideoAd(true);
		Assert.Equal(ShipData.GetHull(m), m.hull);
		Assert.Equal(ShipData.GetSail(m), m.sail);
		Assert.Equal(Player.startGold, Player.GetGold());
		Assert.Equal(string.Empty, repairs.fullRepairPrice.text);

		// The next free repair waits the config's 30 minutes; other rewards don't wait for it.
		m.hull -= 10;
		repairs.UpdateStatus();
		condition.UpdateShow(false);
		Assert.False(offer.activeSelf);
		Assert.True(GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeGold));
		PlayerPrefs.SetString("VideoRewardLastWatchTime_freeFullRepair", DateTime.Now.AddMinutes(-31).Ticks.ToString());
		condition.UpdateShow(false);
		Assert.True(offer.activeSelf);
	}
}
