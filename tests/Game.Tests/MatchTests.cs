/*
 * Plays multiplayer matches end to end against the server that StartServer launches. The game
 * plays Alice through its own Networking instance. A second, raw Networking component in the same
 * process plays Bob: it sends tab-separated text frames and records every frame it receives in
 * got. Each test builds a match with Match, starts it with Start, then feeds Bob's messages and
 * waits with Until for the game's replies, checking UI texts, the save and the server's
 * leaderboard. Sea is hooked to level loads for the whole test, so every load of the game level is
 * given the objects the mission UI needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using HomeNet;
using UnityEngine;
using Xunit;

// The multiplayer match against the game server stand-in. The game plays Alice, who
// hosts the session or joins Bob's; Bob is a raw HomeNet networking component that speaks the
// match's messages (see the top of MultiplayerGame.cs).
public class MatchTests : GameTest
{
	/// <summary>
	/// Kept alive across level loads by DontDestroyOnLoad in Match, so Bob's connection survives
	/// the sea level loading and reloading.
	/// </summary>
	Networking bob;
	/// <summary>
	/// The session Bob sends through: the joined one when Alice hosts, the created one when Bob
	/// hosts.
	/// </summary>
	NetSession bobSession;
	/// <summary>
	/// Every frame Bob received, split on tabs, in arrival order; field 0 is the message name.
	/// Tests that must ignore earlier frames clear it first.
	/// </summary>
	readonly List<string[]> got = new List<string[]>();
	/// <summary>
	/// Sea replaces this on each load of the game level, so after a rematch it refers to the new
	/// window; the revenge test detects the reload by comparing against the old reference.
	/// </summary>
	Mission_UI ui;
	Manifest ship;

	/// <summary>
	/// The base constructor resets the engine; these classes' statics are reset as well, so a
	/// match, session or detector left by another test is not seen here.
	/// </summary>
	public MatchTests()
	{
		ResetStatics(typeof(MultiplayerGame));
		ResetStatics(typeof(CloudSave_UserSession));
		ResetStatics(typeof(AntiCheat));
		Player.NewGame();
		// The first ship of area 0 after NewGame stands for the local player's chosen ship;
		// indexing throws if the new game has none there.
		ship = Player.GetShipsManifestsInArea(0)[0];
		Engine.LevelLoaded += Sea;
	}

	public override void Dispose()
	{
		// Unhooked before cleanup, so level loads during cleanup don't run Sea against this test's
		// fields.
		Engine.LevelLoaded -= Sea;
		GameServer.Stop();
		base.Dispose();
		// The player leaves the lobby for the game.
		Player.BackFromMulti(eBackFromMulti.BackFromSessionMenu, eMultiGameType.eMultiGameTypePvP);
		// Reset after BackFromMulti, so whatever that call leaves in these statics is cleared as
		// well. GameConfig is included because SetConfig wrote the server addresses into its
		// values.
		foreach (Type t in new[] { typeof(GameConfig), typeof(CloudSave_UserSession), typeof(MultiplayerSession), typeof(MultiplayerGame), typeof(AntiCheat), typeof(Mission_UI), typeof(Window_PickupCargo) })
			ResetStatics(t);
	}

	/// <summary>
	/// Each argument is converted with the invariant culture, so numbers never get a culture's
	/// comma, then joined with tabs and sent as UTF-8. For example, Bob("PICK", 2) sends "PICK\t2";
	/// -1 is passed as Send's first argument.
	/// </summary>
	void Bob(params object[] f)
	{
		bobSession.Send(-1, Encoding.UTF8.GetBytes(string.Join("\t", f.Select(x => Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)))));
	}

	/// <summary>
	/// The index-th received frame with that name (zero-based), or null; Got("S", 1) is the second
	/// start, the one after a rematch.
	/// </summary>
	string[] Got(string name, int index = 0)
	{
		return got.Where(f => f[0] == name).Skip(index).FirstOrDefault();
	}

	// A match of two: the lobby hosts it and Bob joins, or Bob hosts and the lobby joins (as
	// MultiplayerSession's CreateSession and JoinToSession do; its screens are not part of this
	// scene); the match comes from its prefab, and both choose a ship.
	MultiplayerGame Match(eMultiGameType type, int map, int timeLimit = 0, bool host = true, Action signIn = null)
	{
		// Starts the server and points the game's web and multiplayer settings at it before the
		// lobby and HomeNet are set up.
		int port = StartServer();
		CloudSave_UserSession.logged_account_id = 5;
		CloudSave_UserSession.logged_player_name = "Alice";
		// Runs after the defaults above so a sign-in can replace them; the sign-in test logs out
		// and registers, and then reads logged_account_id.
		signIn?.Invoke();
		// The map opens the lobby, which sets up HomeNet.
		Player.StartMulti();
		MultiplayerConfig.SetupHomeNetConfig();
		bob = new GameObject("Bob").AddComponent<Networking>();
		UnityEngine.Object.DontDestroyOnLoad(bob.gameObject);
		bob.receivedData += (s, from, data) => got.Add(Encoding.UTF8.GetString(data).Split('\t'));
		// This instance is Alice's Networking.Instance; Bob's component was made beforehand and
		// takes no part in it.
		Networking.CreateInstance(true);
		// Whoever hosts creates the session under his own name and account (Alice 5, Bob 7).
		// Registering on the master server lets the other side join by its master-server session
		// ID alone.
		NetCreateSessionParams create = new NetCreateSessionParams { localPlayerName = host ? "Alice" : "Bob", localPlayerAccountUID = host ? 5u : 7u, registerOnMasterServer = true };
		create.sessionInfo.maxPlayersCount = 2;
		NetSession created = (host ? Networking.Instance : bob).CreateSession(create);
		Assert.True(Until(() => created.IsConnected()));
		// As host, Alice's lobby and match exist on the created session before Bob joins;
		// otherwise they are made on her joined session once it connects.
		if (host)
			Init(created, type, map, timeLimit);
		NetJoinSessionParams join = new NetJoinSessionParams(new NetSessionInfo { masterServerSessionID = created.sessionInfo.masterServerSessionID });
		join.localPlayerName = host ? "Bob" : "Alice";
		join.localPlayerAccountUID = host ? 7u : 5u;
		NetSession joined = (host ? bob : Networking.Instance).JoinSession(join);
		Assert.True(Until(() => joined.IsConnected()));
		bobSession = host ? joined : created;
		if (!host)
			Init(joined, type, map, timeLimit);
		MultiplayerGame game = MultiplayerGame.instance;
		// Bob announces himself with the same ship type and save string as Alice's ship. The wait
		// below holds until both players are listed and each has a ship selected.
		Bob("P", 1, ship.typeID, 0, 99, ship.GetSaveString());
		Assert.True(Until(() => game.GetPlayers().Count == 2 && game.GetPlayers().All(p => p.selectedShips.Count > 0)));
		return game;
	}

	/// <summary>
	/// Builds what the lobby's create and join steps leave behind.
	/// </summary>
	void Init(NetSession session, eMultiGameType type, int map, int timeLimit)
	{
		GameObject lobby = new GameObject("MultiplayerSession");
		// Unity defers Awake on an inactive object; this one is never activated, so the lobby
		// component holds its fields but runs none of its own start-up.
		lobby.SetActive(false);
		MultiplayerSession.instance = lobby.AddComponent<MultiplayerSession>();
		// The lobby's private session field is set by reflection, as creating or joining would set
		// it.
		typeof(MultiplayerSession).GetField("session", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(MultiplayerSession.instance, session);
		MultiplayerGameConfig cfg = new MultiplayerGameConfig { gameType = type, map = map, playersCount = 2, localPlayerName = "Alice", racingLaps = 1, racingAmmoDrops = true, timeLimit = timeLimit };
		cfg.localPlayerShip = new MultiplayerShipInfo { id = ship.typeID, uid = ship.uid, save = ship.GetSaveString() };
		((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Multiplayer/MultiplayerGame"))).GetComponent<MultiplayerGame>().Init(cfg, false);
	}

	// The host starts; the sea level comes with its scene.
	Ship Start(MultiplayerGame game)
	{
		// Ready, then start. The wait needs both the "S" frame reaching Bob and Bob's ship (ship
		// 1) existing; ship 0 is returned as Alice's when she hosts.
		game.SetLocalPlayerReady(true);
		game.StartGame();
		Assert.True(Until(() => Got("S") != null && game.GetShip(1)));
		return game.GetShip(0);
	}

	static TextMesh Text(string name)
	{
		// The TextMesh returned is the one on the same object as the added MUI_setup_LineBreak;
		// GetComponent gives null if none is there.
		return new GameObject(name).AddComponent<MUI_setup_LineBreak>().GetComponent<TextMesh>();
	}

	static GameObject Window(string name, GameObject parent = null)
	{
		GameObject w = new GameObject(name);
		// Unity objects convert to false when null or destroyed, so a missing parent leaves the
		// window at the root.
		if (parent)
			w.transform.parent = parent.transform;
		return w;
	}

	// A message box: its texts, background and buttons, each with its text.
	static GameObject MessageBox()
	{
		GameObject box = Window("MessageBox");
		// Eight buttons, each with a "Text" child, plus the box's own texts and background, under
		// the same child names that WorldTests gives its message box.
		foreach (string b in new[] { "ButtonClose", "ButtonYes", "ButtonNo", "ButtonClose2", "ButtonYes2", "ButtonNo2", "ButtonYes3", "ButtonNo3" })
			Text("Text").transform.parent = Window(b, box).transform;
		Text("Text").transform.parent = box.transform;
		Text("Text_LeftAligned").transform.parent = box.transform;
		Make<MUI_setup_Bkg>("Bkg").transform.parent = box.transform;
		return box;
	}

	// The sea level's scene: the parties, the helm, the camera and the mission's UI; its map starts
	// the level.
	void Sea(string level)
	{
		// Only the game level is built; loads of the lobby level, such as on leaving a match, pass
		// through.
		if (level != LoadingLevel.levelGame)
			return;
		Make<CameraMovement>("Camera");
		Make<Party>().flag = Enumerable.Range(0, 51).Select(i => new Material()).ToArray();
		Make<ShipControl>().status = new GameObject("Status").AddComponent<TextMesh>();
		GameObject go = new GameObject("Mission_UI");
		// Kept inactive while its fields are filled, so Mission_UI's Awake runs only at
		// SetActive(true) below, with every field in place.
		go.SetActive(false);
		ui = go.AddComponent<Mission_UI>();
		ui.mapButton = Window("Map");
		ui.noMapButton = Window("NoMap");
		ui.noMapPortButton = Window("NoMapPort");
		ui.VictoryWindow = Window("Victory");
		ui.DefeatWindow = Window("Defeat");
		ui.MultiplayerFinishMissionWindow = Window("Finish");
		// Fourteen finish texts, read by index in the tests: 0 title, 1 info line, 2–4 damage
		// dealt (hull, sails, crew), 5–7 damage received, 8 damage gold, 9 victory gold, 10 total
		// gold, 11 experience, 12 score points, 13 tournament points.
		ui.MultiplayerFinishMissionTexts = Enumerable.Range(0, 14).Select(i => Text("FinishText" + i)).ToArray();
		ui.MultiplayerFinishMissionVictoryLabels = Enumerable.Range(0, 3).Select(i => Text("FinishLabel" + i)).ToArray();
		// Empty arrays rather than null, so code that loops over these fields finds nothing to do.
		ui.MultiplayerFinishShowChatButtonItems = new GameObject[0];
		ui.MultiplayerFinishButtonClose = Window("Close");
		ui.MultiplayerFinishButtonClose2 = Window("Close2");
		ui.MultiplayerFinishButtonRevenge = Window("Revenge");
		ui.MultiplayerFinishButtonRevengeText = Text("RevengeText");
		ui.MultiplayerFinishButtonRevengeReady = Make<CloudSave_Checkbox>("RevengeReady");
		ui.MultiplayerFinishButtonShop = Window("Shop");
		ui.MultiplayerLostShipsWindow = Window("LostShips");
		ui.MessageBoxWindow = MessageBox();
		ui.IngameMessageWindow = Window("IngameMessage");
		Text("Text").transform.parent = Window("Anchor Upper_Center", ui.IngameMessageWindow).transform;
		ui.MultiplayerWarningWindow = Window("Warning");
		ui.MultiplayerWarningText = Text("WarningText");
		ui.windowsToHide = new GameObject[0];
		ui.chatLines = new TextMesh[0];
		ui.timeLimitItem = Make<MUI_Button>("TimeLimit").gameObject;
		ui.timeLimitText = Text("TimeLimitText");
		ui.racingInfoItem = Window("RacingInfo");
		ui.racingInfoText = Text("RacingInfoText");
		ui.racingScoreWindow = Window("RacingScore");
		ui.racingScoreText = Text("RacingScoreText");
		ui.racingScoreTitle = Text("RacingScoreTitle");
		ui.racingScoreBkg = Make<MUI_setup_Bkg>("RacingScoreBkg").gameObject;
		// The pickup window gets an AudioSource on its own object and is not kept in a field;
		// Dispose resets Window_PickupCargo's statics.
		Window_PickupCargo pickup = new GameObject("PickupCargo").AddComponent<AudioSource>().gameObject.AddComponent<Window_PickupCargo>();
		pickup.icon = Make<MeshRenderer>("Icon");
		pickup.text = Text("Count");
		GameObject shop = new GameObject("IAPShop");
		shop.SetActive(false);
		ui.iapShopScript = shop.AddComponent<GameIAPShop>();
		// The UI is activated before StartLevel, so the level starts with its windows ready.
		go.SetActive(true);
		Player.StartLevel();
	}

	// The barrels' warning marks have no receiver for their "Init" (no class of the game has one).
	static void NoErrors()
	{
		// Error and exception log lines, minus that one exact message, are joined and used as the
		// assertion's message, so a failure shows what was logged.
		string errors = string.Join("\n", Debug.lines.Where(l => (l.Key == LogType.Exception || l.Key == LogType.Error) && l.Value != "SendMessage Init has no receiver!").Select(l => l.Value));
		Assert.True(errors.Length == 0, errors);
	}

	// Bob's ship goes down; Alice wins a moment later.
	void Sink(MultiplayerGame game)
	{
		// Frame fields after "SHIP": ship number, x, z, heading, one further value, hull,
		// hullLeft, sail, sailBack, crew, last value. Here ship 1 is at (30, 40) heading 90 with
		// hull 0; up to 600 frames are allowed for the finish.
		Bob("SHIP", 1, 30, 40, 90, 0, 0, 0, 0, 0, 0, 0);
		Assert.True(Until(() => game.IsFinished(), 600));
	}

	// The score points of account 5 on the server's leaderboard of all tiers, as the leaderboard
	// screen reads it once the game's requests are answered.
	static int Leaderboard(uint account = 5)
	{
		// Waits until no MultiplayerWWW object is left, so the game's reports have reached the
		// server before it is queried. An error gives an empty list, and an account absent from it
		// reads 0 points.
		Assert.True(Until(() => !UnityEngine.Object.FindObjectOfType(typeof(MultiplayerWWW))));
		LeaderboardScore[] rows = null;
		MultiplayerWWW.GetScoreLeaderboard(0, false, (t, r) => rows = r, e => rows = new LeaderboardScore[0]);
		Assert.True(Until(() => rows != null));
		return rows.Where(r => r.account_id == account).Select(r => r.points).FirstOrDefault();
	}

	[Fact]
	public void EachPlayerSeesTheOthersShipMoveAndTakeHits()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1);
		Ship mine = Start(game), his = game.GetShip(1);
		Assert.Equal(LoadingLevel.levelGame, Application.loadedLevelName);
		Assert.Same(mine, ShipControl.GetShip());
		Assert.True(his.multiplayerClient);

		// Alice's shot at Bob's ship goes to Bob, whose ship takes it.
		int hull = his.manifest.hull;
		CannonBall.hitPos = his.transform.position;
		his.HitHull(12, eParty.player);
		// The hit is not applied locally: only the ship's owner applies it, so it is sent to Bob
		// as "HIT" for ship 1 with 12 points.
		Assert.Equal(hull, his.manifest.hull);
		Assert.True(Until(() => Got("HIT") != null));
		Assert.Equal(new[] { "HIT", "1", "0", "12" }, Got("HIT").Take(4));
		// Bob's ship where Bob says she is, with the hull he says she has.
		Bob("SHIP", 1, 30, 40, 90, 2, hull - 12, his.manifest.hullLeft, his.manifest.sail, his.manifest.sailBack, his.manifest.crew, 0);
		Assert.True(Until(() => his.transform.position.x == 30));
		Assert.Equal(40, his.transform.position.z, 2);
		Assert.Equal(90, his.transform.eulerAngles.y, 1);
		Assert.Equal(hull - 12, his.manifest.hull);

		// Bob's hit on Alice's ship: she takes it, and Bob hears where she is and what hull she has.
		int before = mine.manifest.GetHull();
		// A 20-point hull hit from Bob's party on ship 0; the last field carries the attacker's
		// party number.
		Bob("HIT", 0, 0, 20, 0, 0, 0, (int)game.GetPlayers()[1].party);
		Assert.True(Until(() => mine.manifest.GetHull() < before));
		mine.transform.position = new Vector3(-20, 0, 10);
		string h = mine.manifest.GetHull().ToString();
		// Moving Alice to (-20, 0, 10) must produce a "SHIP" frame for ship 0 with x "-20" and her
		// current hull in field 6.
		Assert.True(Until(() => got.Any(f => f[0] == "SHIP" && f[1] == "0" && f[2] == "-20" && f[6] == h)));
		NoErrors();
	}

	[Fact]
	public void TheResultsShowTheDamageAndTheRewardsWhichReachTheSaveAndTheLeaderboard()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1);
		Ship mine = Start(game), his = game.GetShip(1);
		int gold = Player.GetGold(), experience = Player.GetExperience(), tier = ShipData.GetTierFromTypeID(ship.typeID);
		string chosen = ship.GetSaveString();
		CannonBall.hitPos = his.transform.position;
		his.HitHull(40, eParty.player);
		// Damage counts as dealt only when Bob confirms it: "DEALT" for hull (0) with 40 points.
		Bob("DEALT", 0, 40);
		Bob("HIT", 0, 0, 20, 0, 0, 0, (int)game.GetPlayers()[1].party);
		Assert.True(Until(() => game.GetTotalReceivedDamage_hull() > 0));
		Sink(game);

		TextMesh[] t = ui.MultiplayerFinishMissionTexts;
		Assert.True(ui.MultiplayerFinishMissionWindow.activeSelf);
		Assert.Equal(Trl.Get("tMultiplayerMissionFinished"), t[0].text);
		// Dealt: hull, sails, crew; received alike.
		Assert.Equal(new[] { "40", "0", "10", "20", "0", "5" }, t.Skip(2).Take(6).Select(x => x.text));
		// The damage gold is a coin a point of damage; the victory gold that of the beaten ship.
		Assert.Equal("50", t[8].text);
		Assert.True(int.Parse(t[9].text) > 0);
		Assert.Equal((50 + int.Parse(t[9].text)).ToString(), t[10].text);
		Assert.Equal(Player.CalcExperienceFromMultiplayerDamage(50).ToString(), t[11].text);
		// Score and tournament points are both ten per tier of the chosen ship.
		Assert.Equal((10 * tier).ToString(), t[12].text);
		Assert.Equal((10 * tier).ToString(), t[13].text);

		// The gold and experience are saved, and the ship as she was chosen.
		Player.Load();
		// The save keeps the ship as chosen: damage taken in the match isn't written back.
		Assert.Equal(chosen, Player.FindManifestByUID(ship.uid).GetSaveString());
		Assert.Equal(gold + int.Parse(t[10].text), Player.GetGold());
		Assert.Equal(experience + int.Parse(t[11].text), Player.GetExperience());
		// The leaderboard's points for account 5 equal the score points shown.
		Assert.Equal(10 * tier, Leaderboard());
		NoErrors();
	}

	// The captain signs in at the main menu; the map's multiplayer window lets him in.
	[Fact]
	public void ASignedInCaptainEntersAndHisWonMatchsPointsShowOnTheLeaderboard()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1, signIn: () =>
		{
			// Logs out the defaults set by Match, then registers at the main menu; Press waits
			// until the cloud status line changes.
			CloudSave_UserSession.Logout();
			Press(LoginScreen("alice@sea.test", "pw", "Alice"), "OnRegister");
			GameObject go = new GameObject("MultiplayerDescription");
			// The multiplayer window is filled while inactive and then activated; its Enter button
			// showing means the signed-in player may enter.
			go.SetActive(false);
			MultiplayerDescriptionWindow gate = go.AddComponent<MultiplayerDescriptionWindow>();
			gate.description = Text("Description");
			gate.buttonClose = Window("Close", go);
			gate.buttonEnter = Window("Enter", go);
			gate.buttonCloseNotAvailable = Window("CloseNotAvailable", go);
			go.SetActive(true);
			Assert.True(gate.buttonEnter.activeSelf);
		});
		Start(game);
		Sink(game);
		// Read for the account the registration produced, not the default 5.
		Assert.Equal(10 * ShipData.GetTierFromTypeID(ship.typeID), Leaderboard(CloudSave_UserSession.logged_account_id));
	}

	[Fact]
	public void BothAskForRevengeAndANewMatchStarts()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1);
		Start(game);
		Sink(game);
		Assert.True(ui.MultiplayerFinishButtonRevenge.activeSelf);
		// Alice's request goes out as "REV"; only once Bob's "REV" has also arrived do the ready
		// checkbox and shop appear in place of the revenge button.
		ui.SendMessage("OnClickMultiplayerFinishRevenge");
		Assert.True(Until(() => Got("REV") != null));
		Bob("REV");
		// All asked: each gets ready, the shop open meanwhile.
		Assert.True(Until(() => ui.MultiplayerFinishButtonShop.activeSelf));
		Assert.True(ui.MultiplayerFinishButtonRevengeReady.gameObject.activeSelf);
		Assert.False(ui.MultiplayerFinishButtonRevenge.activeSelf);
		ui.SendMessage("OnClickMultiplayerReadyRevenge");
		Bob("REVREADY");
		// A second "S" frame is the new match's start; the level then reloads, which Sea marks by
		// replacing ui.
		Assert.True(Until(() => Got("S", 1) != null));
		Assert.False(game.IsFinished());

		Mission_UI first = ui;
		Assert.True(Until(() => ui != first && game.GetShip(0) && game.GetShip(1)));
		Assert.False(ui.MultiplayerFinishMissionWindow.activeSelf);
		// Beating the same player again so soon brings score points but no tournament points.
		Sink(game);
		Assert.Equal((10 * ShipData.GetTierFromTypeID(ship.typeID)).ToString(), ui.MultiplayerFinishMissionTexts[12].text);
		// Winning against the same opponent again gives the tier's score points but 0 tournament
		// points.
		Assert.Equal("0", ui.MultiplayerFinishMissionTexts[13].text);
		NoErrors();
	}

	[Fact]
	public void ABarrelPickedUpByOnePlayerIsGoneForTheOther()
	{
		// Racing on map 10, which this test expects to hold four barrels with multiplayer IDs.
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypeRacing, 10);
		Ship mine = Start(game);
		CargoPickup[] barrels = (CargoPickup[])UnityEngine.Object.FindObjectsOfType(typeof(CargoPickup));
		Assert.Equal(4, barrels.Length);
		// Bob takes barrel 2, so Alice's copy of it must go inactive.
		Bob("PICK", 2);
		Assert.True(Until(() => !barrels.First(b => b.GetMultiplayerID() == 2).gameObject.activeSelf));

		CargoPickup barrel = barrels.First(b => b.GetMultiplayerID() == 1);
		int balls = mine.manifest.hold.GetCount(eCargo.ball);
		// Sailing onto barrel 1 picks it up: "PICK 1" goes to Bob, and the hold gains 20 cannon
		// balls, leaving two barrels active.
		mine.transform.position = barrel.transform.position;
		Assert.True(Until(() => Got("PICK") != null));
		Assert.Equal("1", Got("PICK")[1]);
		Assert.False(barrel.gameObject.activeSelf);
		Assert.Equal(balls + 20, mine.manifest.hold.GetCount(eCargo.ball));
		Assert.Equal(2, barrels.Count(b => b.gameObject.activeSelf));
		NoErrors();
	}

	[Fact]
	public void AFinishedRacerWatchesTheOthersWithTheRacingScore()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypeRacing, 10);
		Ship mine = Start(game);
		// One lap (racingLaps is 1): each checkpoint in turn and back to the first; two frames at
		// each, so every position registers.
		foreach (string c in new[] { "Checkpoint0", "Checkpoint1", "Checkpoint2", "Checkpoint3", "Checkpoint0" })
		{
			mine.transform.position = GameObject.Find(c).transform.position;
			Engine.RunFrames(2);
		}
		Assert.True(Until(() => game.IsFinished() && Got("PLACE") != null));
		// As host Alice places herself: "PLACE", her player number, place 1.
		Assert.Equal(new[] { "PLACE", game.LocalPlayerNum().ToString(), "1" }, Got("PLACE"));
		Assert.True(ui.MultiplayerFinishMissionWindow.activeSelf);
		Assert.Equal(Trl.Get("tMultiplayerMissionFinished"), ui.MultiplayerFinishMissionTexts[0].text);

		// Bob still races: Alice stays to watch.
		ui.SendMessage("OnClickMultiplayerFinishMission");
		// Closing the results while Bob still races makes Alice an observer on the same level
		// instead of leaving.
		Assert.True(game.IsLocalPlayerObserver());
		Assert.False(ui.MultiplayerFinishMissionWindow.activeSelf);
		Assert.Equal(LoadingLevel.levelGame, Application.loadedLevelName);
		Engine.RunFrame();
		Assert.True(ui.racingScoreWindow.activeSelf);
		Assert.Equal(Trl.Get("tNetLeaderboardNameRacing"), ui.racingScoreTitle.text);
		// A racer still on the course is shown with his laps done over the laps to race, here 1/1.
		Assert.Equal("1. Alice\n2. Bob  1/1", ui.racingScoreText.text);

		// Bob finishes second: the race is over and the results come back.
		Bob("FIN");
		Assert.True(Until(() => ui.MultiplayerFinishMissionWindow.activeSelf));
		Assert.Equal("1. Alice\n2. Bob", ui.racingScoreText.text);
		NoErrors();
	}

	[Fact]
	public void CheatingIsReportedAndACheatersPointsAreNotSent()
	{
		// The detector is started before the match so its report below goes through this match.
		AntiCheat.Initialize();
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1);
		Start(game);
		// Bob was caught: Alice is warned.
		Bob("CHEAT");
		Assert.True(Until(() => ui.MultiplayerWarningWindow.activeSelf));
		Assert.Contains("Bob", ui.MultiplayerWarningText.text);
		Assert.True(game.GetPlayers().Single(p => p.name == "Bob").isDetectedCheating);

		// The detector finds a forged obscured value of Alice's: Bob hears of it, once.
		MethodInfo report = typeof(CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector).GetMethod("Report", BindingFlags.Static | BindingFlags.NonPublic);
		report.Invoke(null, null);
		report.Invoke(null, null);
		Assert.True(Until(() => Got("CHEAT") != null));
		Sink(game);
		// A cheater's score-points line is hidden and nothing reaches the leaderboard, which reads
		// 0.
		Assert.False(ui.MultiplayerFinishMissionTexts[12].gameObject.activeSelf);
		Assert.Equal(0, Leaderboard());
		Assert.Single(got, f => f[0] == "CHEAT");
		NoErrors();
	}

	// A hit counts as dealt when the ship's owner takes it, and a sunk ship takes no more.
	[Fact]
	public void AHitCountsAsDealtOnlyWhenTheShipsOwnerTakesIt()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1);
		Ship mine = Start(game), his = game.GetShip(1);
		CannonBall.hitPos = his.transform.position;
		his.HitHull(12, eParty.player);
		// Hitting Bob's ship adds nothing until his "DEALT" confirms it, which then counts 12.
		Assert.Equal(0, game.GetTotalDealtDamage_hull());
		Bob("DEALT", 0, 12);
		Assert.True(Until(() => game.GetTotalDealtDamage_hull() == 12));

		int party = (int)game.GetPlayers()[1].party;
		// The 10000-point hit sinks Alice; the 20-point hit after it must be ignored. PING is sent
		// last and its PONG awaited, so the test counts on both hits having been handled by then.
		Bob("HIT", 0, 0, 10000, 0, 0, 0, party);
		Bob("HIT", 0, 0, 20, 0, 0, 0, party);
		Bob("PING", 1);
		Assert.True(Until(() => Got("PONG") != null));
		// A sunk ship takes no further hits: exactly one "DEALT" goes back, for the 10000 points.
		Assert.Equal(new[] { "DEALT", "0", "10000" }, got.Single(f => f[0] == "DEALT"));
		Assert.Equal(10000, game.GetTotalReceivedDamage_hull());
	}

	[Fact]
	public void ALostMatchBringsTheDamageGoldOnlyAndLeadsBackToTheLobby()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1);
		Ship mine = Start(game), his = game.GetShip(1);
		string chosen = ship.GetSaveString();
		int gold = Player.GetGold();
		CannonBall.hitPos = his.transform.position;
		his.HitSail(30, eParty.player);
		Bob("DEALT", 1, 30);
		// Bob confirms 30 sail points, then sinks Alice with a 10000-point hit: a loss.
		Bob("HIT", 0, 0, 10000, 0, 0, 0, (int)game.GetPlayers()[1].party);
		Assert.True(Until(() => game.IsFinished()));
		TextMesh[] t = ui.MultiplayerFinishMissionTexts;
		Assert.Equal(Trl.Get("tMultiplayerMissionFailed"), t[0].text);
		Assert.Equal(Trl.Get("tMultiplayerTryAgain"), t[1].text);
		// Dealt hull, sails, crew; damage, victory and total gold; score and tournament points.
		Assert.Equal(new[] { "0", "30", "0", "30", "0", "30", "0", "0" }, new[] { t[2], t[3], t[4], t[8], t[9], t[10], t[12], t[13] }.Select(x => x.text));
		Assert.Equal(gold + 30, Player.GetGold());
		Assert.Equal(chosen, ship.GetSaveString());
		// Her ship is sunk for Bob too, who wins.
		got.Clear();
		Assert.True(Until(() => Got("SHIP") != null));
		// Field 6 of her "SHIP" frame is the hull, 0, so Bob sees her sunk.
		Assert.Equal("0", Got("SHIP")[6]);

		ui.SendMessage("OnClickMultiplayerFinishMission");
		// The lobby level loads after a delay, hence the 1.1-second wait; the match and Networking
		// are gone afterwards.
		Engine.Wait(1.1f);
		Assert.Equal(LoadingLevel.levelMultiplayer, Application.loadedLevelName);
		Assert.False(MultiplayerGame.instance);
		Assert.False(Networking.Instance);
		NoErrors();
	}

	// Closing the game is leaving too.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WhoLeavesAStartedMatchIsRatedLowerAndMeetsTheLowRatedOnly(bool closingTheGame)
	{
		// Any rating below a new player's is low.
		SetConfig("MultiplayerFairnessRatingLowLimit", "10");
		Start(Match(eMultiGameType.eMultiGameTypePvP, 1));
		Assert.False(Player.IsLowLevelMultiplayerFairnessRating());
		if (closingTheGame)
			Application.Quit();
		else
		{
			ui.SendMessage("OnClickMultiplayerFinishMission");
			Engine.Wait(1.1f);
			Assert.Equal(LoadingLevel.levelMultiplayer, Application.loadedLevelName);
		}
		Player.Load();
		// After leaving, the reloaded save holds a low rating, and the protocol version then
		// carries the 0x4000 bit.
		Assert.True(Player.IsLowLevelMultiplayerFairnessRating());
		MultiplayerConfig.SetupHomeNetProtocolVersion();
		Assert.Equal(0x4000, NetConfig.gameProtocolVersion & 0x4000);
	}

	[Fact]
	public void WhenTheTimeRunsOutItIsADraw()
	{
		// A time limit of 1: after 30 seconds the timer shows 0:30 left and the match runs on;
		// after 61 it has ended in a draw.
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1, 1);
		Start(game);
		Engine.Wait(30);
		Assert.True(ui.timeLimitItem.activeSelf);
		Assert.Equal("0:30", ui.timeLimitText.text);
		Assert.False(game.IsFinished());
		Engine.Wait(31);
		Assert.True(game.IsFinished());
		Assert.Equal(Trl.Get("tMultiplayerMissionDraw"), ui.MultiplayerFinishMissionTexts[0].text);
		Assert.Equal(Trl.Get("tMultiplayerMissionInfoDrawTimeLimit"), ui.MultiplayerFinishMissionTexts[1].text);
		// A draw gives no victory gold.
		Assert.Equal("0", ui.MultiplayerFinishMissionTexts[9].text);
		NoErrors();
	}

	[Fact]
	public void APlayerMovesOnlyHisOwnShipAndTakesHerWithHimWhenHeLeaves()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypePvP, 1);
		Ship mine = Start(game), his = game.GetShip(1);
		// Bob can't sail Alice's ship, nor restart the match.
		Vector3 at = mine.transform.position;
		// Bob's update for Alice's ship 0 and his "S" are both ignored; his update for his own
		// ship 1 is awaited, and the test counts on the earlier frames having been handled by
		// then.
		Bob("SHIP", 0, 30, 40, 90, 2, 0, 0, 0, 0, 0, 0);
		Bob("S", 99);
		Bob("SHIP", 1, 30, 40, 90, 2, his.manifest.hull, his.manifest.hullLeft, his.manifest.sail, his.manifest.sailBack, his.manifest.crew, 0);
		Assert.True(Until(() => his.transform.position.x == 30));
		Assert.Equal(at.x, mine.transform.position.x, 1);
		Assert.True(mine.IsAlive());
		Assert.Same(mine, game.GetShip(0));

		// Destroying Bob's session is his leaving: the match finishes, his ship is destroyed and
		// no rematch is offered.
		bobSession.Destroy();
		Assert.True(Until(() => game.IsFinished(), 600));
		Assert.False(his);
		Assert.Equal(Trl.Get("tMultiplayerMissionFinished"), ui.MultiplayerFinishMissionTexts[0].text);
		Assert.False(ui.MultiplayerFinishButtonRevenge.activeSelf);
		NoErrors();
	}

	[Fact]
	public void AJoinedPlayerRacesAsTheHostStartsAndPlacesHim()
	{
		MultiplayerGame game = Match(eMultiGameType.eMultiGameTypeRacing, 10, 0, false);
		Assert.False(game.IsServer());
		// As the joiner, Alice waits for the host's "S" (with any value) to start.
		Bob("S", 12345);
		Assert.True(Until(() => game.GetShip(0) && game.GetShip(1)));
		// The joiner's ship is found through the controlled-ship ID, since ship 0 need not be
		// hers.
		Ship mine = game.GetShip(game.GetLocalPlayer().controlledShipMultiplayerID);
		Assert.Same(mine, ShipControl.GetShip());
		// Bob, the host, finishes first.
		Bob("PLACE", game.GetPlayers().Single(p => p.name == "Bob").networkNum, 1);
		foreach (string c in new[] { "Checkpoint0", "Checkpoint1", "Checkpoint2", "Checkpoint3", "Checkpoint0" })
		{
			mine.transform.position = GameObject.Find(c).transform.position;
			Engine.RunFrames(2);
		}
		// Alice tells the host, who gives her place.
		Assert.True(Until(() => Got("FIN") != null));
		Assert.False(game.IsFinished());
		Bob("PLACE", game.LocalPlayerNum(), 2);
		Assert.True(Until(() => game.IsFinished()));
		Assert.Equal(Trl.GetFormat("tNetRacingFinishedScreenTitle", "2"), ui.MultiplayerFinishMissionTexts[0].text);
		Assert.Equal("1. Bob\n2. Alice", ui.racingScoreText.text);
		NoErrors();
	}
}
