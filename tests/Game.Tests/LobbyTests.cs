/*
 * Runs the multiplayer lobby (MultiplayerSession and its screens) end to end against a local game
 * server that each test starts. Screens are driven with SendMessage, and Until pumps engine frames
 * until a condition holds. The constructor resets static state (the reply cache, config, player
 * save, bans and login) and names accounts 101 and 202 through the server's web routes, so every
 * test starts from the same data. Lobby builds the scene by reflection through Wire. Other makes a
 * second Networking whose events go into log and found, and Join adds a data listener that writes
 * into heard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using HomeNet;
using UnityEngine;
using Xunit;

// The multiplayer lobby against the game server stand-in. The lobby's player is account 101,
// Blackbeard; the other player, 202, plays through a HomeNet Networking of its own and web requests.
public class LobbyTests : GameTest
{
	/// <summary>
	/// Port returned by StartServer; Web posts to it and the global chat room listens on web + 2.
	/// </summary>
	int web;
	/// <summary>
	/// Set only by Lobby; tests that never call Lobby leave it null.
	/// </summary>
	MultiplayerSession s;
	/// <summary>
	/// Event lines from every Other networking ("playerJoined id", "destroyed cause p", "listed");
	/// tests wait for exact strings here, so the formats at the handlers must not change.
	/// </summary>
	List<string> log = new List<string>();
	/// <summary>
	/// Sessions reported by a master server listing, in the order received.
	/// </summary>
	List<NetSessionInfo> found = new List<NetSessionInfo>();
	/// <summary>
	/// Lines of the form "account message": the account id given to Join, then the UTF-8 text
	/// received.
	/// </summary>
	List<string> heard = new List<string>();

	public LobbyTests()
	{
		((System.Collections.IList)typeof(MultiplayerWWW).GetField("cachedReplies", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		NetConfig.Initialize();
		Player.NewGame();
		Player.ClearNetBannedPlayersIDs(false);
		// Must come before the Web calls below, which post to this port.
		web = StartServer();
		CloudSave_UserSession.Logout();
		// Marks the lobby's player as logged in directly, without a login request.
		CloudSave_UserSession.logged_account_id = 101;
		CloudSave_UserSession.logged_player_name = "Blackbeard";
		// Web defaults to account 202, so the pair here overrides it to name account 101; the next
		// call names 202. The name test later relies on the second name being taken.
		Web("change_name", "account_id", "101", "name", "Blackbeard");
		Web("change_name", "name", "Redbeard");
	}

	public override void Dispose()
	{
		base.Dispose();
		// The server is stopped only after the base teardown.
		GameServer.Stop();
	}

	/// <summary>
	/// Polls done for at most five seconds of wall-clock time, running one engine frame and
	/// sleeping 2 ms per turn. It calls done once more at the end, so a condition that became true
	/// on the last frame still counts. On timeout it returns false instead of throwing, which is
	/// why callers wrap it in Assert.True.
	/// </summary>
	static bool Until(Func<bool> done)
	{
		for (DateTime end = DateTime.Now.AddSeconds(5); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(2))
			Engine.RunFrame();
		return done();
	}

	// The other player's web request (or that of the account given).
	string Web(string path, params string[] kv)
	{
		// Account 202 unless the pairs override it; for example Web("add_score", "account_id",
		// "101", "points", "30") posts account_id=101 and points=30. An odd number of strings
		// throws at kv[i + 1].
		var fields = new Dictionary<string, string> { { "account_id", "202" } };
		for (int i = 0; i < kv.Length; i += 2)
			fields[kv[i]] = kv[i + 1];
		using HttpClient http = new HttpClient();
		// Blocks on Result, so a failed request surfaces here as an AggregateException.
		return http.PostAsync("http://127.0.0.1:" + web + "/multi/" + path, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// As the scene sets the inspector's fields: a reference to the component's owner, or an object
	// of its own under the component (four of each row); screens and keyboards start hidden.
	static void Wire(Component c)
	{
		// MUI_Button components get an empty field list and are never wired. For every other
		// component, each public field of a GameObject or Component type (or an array of one) that
		// is still unset is filled. A component of that type found on the object or one of its
		// ancestors is used first, and new child objects are made only when none is found.
		foreach (FieldInfo f in c is MUI_Button ? new FieldInfo[0] : c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType, e = t.IsArray ? t.GetElementType() : t;
			object v = f.GetValue(c);
			// Skips fields that are already set (a live Unity object, a non-empty array or any
			// other non-null value), fields that are not GameObject or Component types, and fields
			// whose type the component itself satisfies.
			if ((v is UnityEngine.Object o ? o : v is Array a ? a.Length > 0 : v != null) || !(e == typeof(GameObject) || e.IsSubclassOf(typeof(Component))) || e.IsInstanceOfType(c))
				continue;
			Component owner = null;
			// The ancestor search is what ends the recursion below: a nested screen whose field
			// points back to a type already up the chain gets that ancestor, not a new child.
			// GameObject fields never search.
			for (Transform p = c.transform; p && !owner && e != typeof(GameObject); p = p.parent)
				owner = p.GetComponent(e);
			// Array fields get four new elements, single fields one.
			Array items = Array.CreateInstance(e, t.IsArray ? 4 : 1);
			for (int i = 0; !owner && i < items.Length; i++)
			{
				GameObject go = Child(c.gameObject, f.Name + i);
				// Plain GameObjects and non-MonoBehaviour components start active. MonoBehaviour
				// screens start hidden, except input texts, checkboxes and session lines, which
				// tests read or type into directly.
				go.SetActive(!e.IsSubclassOf(typeof(MonoBehaviour)) || e == typeof(MUI_InputText) || e == typeof(CloudSave_Checkbox) || e == typeof(MultiplayerManualSessionLine));
				if (e == typeof(GameObject))
					go.AddComponent<MeshRenderer>();
				else
					Wire(go.AddComponent(e));
				items.SetValue(e == typeof(GameObject) ? go : (object)go.GetComponent(e), i);
			}
			// An ancestor's component wins over the new items; an array field takes the whole
			// array and a single field its one element.
			f.SetValue(c, owner ? owner : t.IsArray ? (object)items : items.GetValue(0));
		}
	}

	void Lobby()
	{
		// The root stays inactive until wiring is done, so MultiplayerSession only becomes active
		// at SetActive(true) with every field set; the frame run after that lets its start-up code
		// run.
		GameObject root = new GameObject("Lobby");
		root.SetActive(false);
		s = root.AddComponent<MultiplayerSession>();
		GameObject prefabs = Child(root, "Prefabs");
		// The inactive holder keeps the MultiplayerGame prefab object from running as a live game.
		prefabs.SetActive(false);
		s.multiplayerGamePrefab = Child(prefabs, "MultiplayerGame");
		s.multiplayerGamePrefab.AddComponent<MultiplayerGame>();
		Wire(s);
		// The message box's texts lie on its buttons.
		foreach (TextMesh t in new[] { s.messageBoxText, s.messageBoxTextOK, s.messageBoxTextCancel, s.messageBoxTextClose })
			t.transform.parent = t == s.messageBoxText ? s.messageBoxScreen.transform : Child(s.messageBoxScreen, t.name).transform;
		foreach (GameObject w in new[] { s.messageBoxScreen, s.infoBoxScreen, s.windowShopPremium })
			w.SetActive(false);
		s.globalChat.gameObject.SetActive(true);
		root.SetActive(true);
		Engine.RunFrame();
	}

	Networking Other()
	{
		// Another program's: the host's level loads leave it be.
		Networking net = new GameObject("OtherClient").AddComponent<Networking>();
		UnityEngine.Object.DontDestroyOnLoad(net.gameObject);
		// These handlers write the exact strings tests wait for, e.g. "destroyed
		// ClientDisconnectedFromServerHostClosed 1".
		net.playerJoined += (x, id) => log.Add("playerJoined " + id);
		net.destroyedSession += (x, cause, p) => log.Add("destroyed " + cause + " " + p);
		net.receivedMasterServerSession += found.Add;
		net.finishedReceiveMasterServerSessions += (t, m, v) => log.Add("listed");
		return net;
	}

	void RedClan()
	{
		// Account 202 founds clan RB with both web addresses empty.
		Web("set_clan", "tag", "RB", "name", "Red Brethren", "public_www", "", "private_www", "");
	}

	// The other player hosts a game as the lobby does: name, settings, account id, bans.
	NetSession OtherHosts(Networking net, bool quick, int map = 0)
	{
		// customParams hold the host's name, the config string, the host's account id and the ban
		// list, in that order; other tests read the listed game's params in this layout and
		// replace the ban list at index 3.
		NetCreateSessionParams p = new NetCreateSessionParams { localPlayerName = "Redbeard", localPlayerAccountUID = 202, registerOnMasterServer = true };
		p.sessionInfo.maxPlayersCount = 2;
		MultiplayerGameConfig c = new MultiplayerGameConfig { map = map, gameType = eMultiGameType.eMultiGameTypePvP, playersCount = 2, useMortars = true, localPlayerShip = new MultiplayerShipInfo() };
		p.sessionInfo.customParams = new[] { "Redbeard", MultiplayerSession.GetSessionCustomParams(c, quick), "202", "" };
		NetSession hosted = net.CreateSession(p);
		// The method group is passed straight to Until as its condition.
		Assert.True(Until(hosted.IsConnected));
		return hosted;
	}

	// The lobby joins the other's game from its list.
	NetSession JoinListed()
	{
		Lobby();
		NetSession hosted = OtherHosts(Other(), false);
		// Open the list of games, wait for its first line to appear, then pick it.
		s.startScreen.SendMessage("OnJoinSession");
		Assert.True(Until(() => s.manualSessionsListScreen.lines[0].gameObject.activeInHierarchy));
		// The cast sends 0 as the message argument; an unboxed 0 would bind to the
		// SendMessageOptions overload instead.
		s.manualSessionsListScreen.SendMessage("OnSelectSession", (object)0);
		// The host records the lobby's player as id 1, the host's own being at index 0 of its
		// players.
		Assert.True(Until(() => s.selectShipsScreen.gameObject.activeSelf && log.Contains("playerJoined 1")));
		return hosted;
	}

	// Logs in as the account's window does; with a name, to a new account.
	void LogIn(string mail, string name = null)
	{
		CloudSave_UserSession.Logout();
		// The start screen only hosts the coroutine. Without a name this logs in; with a name,
		// even an empty one, it registers a new account under that name.
		Make<MultiplayerStartScreen>().StartCoroutine(name == null ? CloudSave_UserSession.Login(mail, "secret") : CloudSave_UserSession.Register(mail, "secret", name));
		Assert.True(Until(CloudSave_UserSession.IsLoggedIn));
	}

	void ShowsBox(string text)
	{
		// The box is hidden again after the check, so the next ShowsBox waits for a fresh showing.
		Assert.True(Until(() => s.messageBoxScreen.activeSelf));
		Assert.Equal(text, s.messageBoxText.text);
		s.messageBoxScreen.SetActive(false);
	}

	// The lobby hosts a reserved game for four; the others join it, hearing its data as "id message".
	MultiplayerManualLaunchSessionScreen Host()
	{
		Lobby();
		s.startScreen.SendMessage("OnCreateSession");
		s.startGameScreen.SendMessage("OnScrollPlayersCount", 1);
		// The game is made reserved before it starts; then the wait is for the lobby's own session
		// to connect.
		s.startGameScreen.SendMessage("OnSwitchReservedGame", true);
		s.startGameScreen.SendMessage("OnStartGame");
		Assert.True(Until(() => s.GetNetSession() != null && s.GetNetSession().IsConnected()));
		return s.manualLaunchSessionScreen;
	}

	NetSession Join(uint id, string name)
	{
		Networking net = Other();
		// Each joiner tags what it hears with its own account id, so a test can tell which player
		// received a team-only line.
		net.receivedData += (x, from, d) => heard.Add(id + " " + Encoding.UTF8.GetString(d));
		// The join parameters are taken from the lobby's live session info, not from a master
		// server listing.
		return net.JoinSession(new NetJoinSessionParams(s.GetNetSession().sessionInfo) { localPlayerName = name, localPlayerAccountUID = id });
	}

	static void Say(NetSession n, params object[] f)
	{
		// Fields are joined with tabs: Say(red, "CHAT", 0, "Ahoy") sends "CHAT\t0\tAhoy", the same
		// form that heard records.
		n.Send(-1, Encoding.UTF8.GetBytes(string.Join("\t", f)));
	}

	[Fact]
	public void TheHostMovesTeamsAndStartsOnceAllAreReadyInBothTeams()
	{
		MultiplayerManualLaunchSessionScreen m = Host();
		NetSession red = Join(202, "Redbeard");
		Assert.True(Until(red.IsConnected));
		Manifest ship = Player.GetShipsManifestsAvailableForMultiplayer()[0];
		// A ship message with the ready flag r, the ship type, the ship's uid and its save string;
		// r = 1 marks the player ready, as the "(ready)" text later shows.
		Action<int> ready = r => Say(red, "P", r, ship.typeID, 0, ship.uid, ship.GetSaveString());
		ready(0);
		// The joiner's ship line has arrived once it matches the host's own.
		Assert.True(Until(() => m.playersShipsTexts[1].text == m.playersShipsTexts[0].text));
		Assert.Equal(new[] { "Blackbeard", "Redbeard", "Ships: Sloop - tier I" }, new[] { m.playersTexts[0].text, m.playersTexts[1].text, m.playersShipsTexts[1].text });
		// Joined to team B; its button moves him to A.
		Assert.True(Until(() => heard.Contains("202 T\t1\t1")) && m.playersTeamBButtons[1].activeSelf);
		m.SendMessage("OnClickTeamB", 1);
		Assert.True(Until(() => heard.Contains("202 T\t1\t0")) && m.playersTeamAButtons[1].activeSelf);
		// Wire leaves the checkbox without a function; setting it makes Click call OnReady.
		m.readyCheckbox.function = "OnReady";
		Action hostReady = () => m.readyCheckbox.SendMessage("Click");
		hostReady();
		Assert.True(Until(() => heard.Exists(h => h.StartsWith("202 P\t1\t"))));
		// Each call asks to start and reports whether the game level was loaded.
		Func<bool> started = () => { m.SendMessage("OnStart"); return Application.loadedLevelName == LoadingLevel.levelGame; };
		// Refused: account 202 is not ready yet.
		Assert.False(started());
		ready(1);
		Assert.True(Until(() => m.playersTexts[1].text == "Redbeard (ready)"));
		// Still refused, although both are ready: both players are in team A, and a start needs
		// players in both teams.
		Assert.False(started());
		// Both in team A; while the host is ready, teams stay.
		m.SendMessage("OnClickTeamA", 1);
		Assert.True(m.playersTeamAButtons[1].activeSelf);
		// The host drops its ready state, so the next move of 202 takes effect; 202 goes to team B
		// and the host readies again.
		hostReady();
		m.SendMessage("OnClickTeamA", 1);
		hostReady();
		Assert.True(started());
		// The start reaches the joiner as an S message.
		Assert.True(Until(() => heard.Exists(h => h.StartsWith("202 S\t"))));
	}

	[Fact]
	public void AKickWithBanRefusesTheRejoin()
	{
		MultiplayerManualLaunchSessionScreen m = Host();
		Join(202, "Redbeard");
		// A remove button appears on the joiner's row only, never on the host's own.
		Assert.True(Until(() => m.playersKillButtons[1].activeSelf) && !m.playersKillButtons[0].activeSelf);
		m.SendMessage("OnClickKill", 1);
		Assert.Equal("Remove Redbeard from the game?", m.killPlayerConfirmText.text);
		// The ban box is ticked before confirming, so the kick also bans.
		m.killPlayerBanCheckBox.SendMessage("Click");
		m.SendMessage("OnConfirmKillPlayer");
		// The kicked client reports HostClosed with a final value of 0, while the refused rejoin
		// at the end reports 1.
		Assert.True(Until(() => heard.Contains("202 KICK") && log.Contains("destroyed ClientDisconnectedFromServerHostClosed 0")));
		// The ban is kept in the player's save data.
		Assert.True(Player.IsNetBannedPlayerID(202));
		Join(202, "Redbeard");
		Assert.True(Until(() => log.Contains("destroyed ClientDisconnectedFromServerHostClosed 1")));
	}

	[Fact]
	public void TheHostsKickShowsTheRemovedMessage()
	{
		NetSession hosted = JoinListed();
		// The KICK text goes out before KickPlayer, and with a last argument of 0 the lobby shows
		// the removal message. The listed-game test passes 1 and gets the ban message instead.
		Say(hosted, "KICK");
		hosted.KickPlayer(1, 0);
		// The lobby's own networking must also be gone.
		Assert.True(Until(() => s.infoScreen.infoText.text == "The host removed you from the game." && !Networking.Instance));
	}

	[Fact]
	public void SessionChatLinesAreFilteredAndTeamLinesGoToTheTeam()
	{
		MultiplayerManualLaunchSessionScreen m = Host();
		NetSession red = Join(202, "Redbeard");
		Assert.True(Until(red.IsConnected));
		// A third player joins; he lands in the host's team A, as the comment below relies on.
		Join(303, "Greybeard");
		Assert.True(Until(() => m.playersTexts[2].text == "Greybeard"));
		MultiplayerGameChatScreenKeyboard chat = s.sessionChatKeyboard;
		// A fixed team colour lets the test check that a team line is drawn in it.
		chat.textColorTeam = Color.red;
		m.SendMessage("OnShowSessionChat");
		// Channel 0 is for everyone and 1 for the team, as the lines heard below show.
		Say(red, "CHAT", 0, "You shit");
		// The filtered word is replaced by stars before it is shown.
		Assert.True(Until(() => chat.chatLines[0].text == "Redbeard: You ****"));
		// Greybeard came to the host's team A: the chat may go to the team alone.
		Assert.True(chat.buttonSwitchSelectTarget.activeSelf);
		chat.SendMessage("OnChatTargetTeam");
		// Typing means setting the input and closing the keyboard, which sends the line.
		Action<string> type = text => { chat.inputText.text = text; chat.SendMessage("CloseKeyboard"); };
		type("Tack to port");
		// The host's own team line shows at once, in the team colour, without waiting.
		Assert.True(chat.chatLines[1].text == "Blackbeard: Tack to port" && chat.chatLines[1].color == Color.red);
		chat.SendMessage("OnChatTargetAll");
		type("Bloody shit");
		Assert.True(Until(() => heard.Contains("202 CHAT\t0\tBloody ****") && heard.Contains("303 CHAT\t0\tBloody ****")));
		Assert.Contains("303 CHAT\t1\tTack to port", heard);
		// Account 202 is in the other team, so the team line never reaches him.
		Assert.DoesNotContain("202 CHAT\t1\tTack to port", heard);
	}

	[Fact]
	public void ANameIsAskedForCheckedAndKeptAtTheNextLogin()
	{
		// Registers a new account with an empty captain name.
		LogIn("jack@sea.example" + web, "");
		Lobby();
		// Without a name the lobby opens on a notice instead of the start screen.
		Assert.Equal("Choose your captain's name first.", s.infoScreen.infoText.text);
		Assert.False(s.startScreen.gameObject.activeSelf);
		s.infoScreen.SendMessage("OnBack");
		// Submits a name, waits for the given refusal, goes back and checks that the rejected name
		// is still in the input.
		Action<string, string> refused = (name, info) =>
		{
			s.settingsScreen.playerNameInput.text = name;
			s.settingsScreen.SendMessage("OnChangePlayerName");
			Assert.True(Until(() => s.infoScreen.infoText.text == info));
			s.infoScreen.SendMessage("OnBack");
			Assert.Equal(name, s.settingsScreen.playerNameInput.text);
		};
		refused("Jo", "A name needs at least 4 characters.");
		refused("Captain Longjohns", "A name may have at most 15 characters.");
		refused("Jack{Rackham}", "This character is not allowed in a name: {}");
		refused("Shit Happens", Trl.Get("tNetInaapropriatePlayerNameMessage"));
		// The lower-case form of an existing name counts as taken, so the check ignores case.
		refused("redbeard", "That name is already taken.");
		// The surrounding spaces are trimmed before saving, as the later login shows.
		s.settingsScreen.playerNameInput.text = " Calico Jack ";
		s.settingsScreen.SendMessage("OnChangePlayerName");
		Assert.True(Until(() => s.startScreen.gameObject.activeSelf));
		// Logging in again without a name reads the saved one back.
		LogIn("jack@sea.example" + web);
		Assert.Equal("Calico Jack", CloudSave_UserSession.logged_player_name);
	}

	[Fact]
	public void AHostedGameIsListedAndRefusesBannedPlayers()
	{
		// Bans accounts 10, 20, ..., 210: twenty-one in all.
		for (uint id = 1; id <= 21; id++)
			Player.AddNetBannedPlayerID(id * 10, "Pest");
		Player.ClearNetBannedPlayersIDs(false);
		// After the clear, Load brings all twenty-one bans back, as the refused join of account
		// 210 below shows.
		Player.Load();
		Lobby();
		// Shown before its game is made, the launch screen shows no game.
		s.manualLaunchSessionScreen.gameObject.SetActive(true);
		// Before any game exists the launch screen shows no game info and no scroll button.
		Assert.Equal("", s.manualLaunchSessionScreen.gameInfoText.text);
		Assert.False(s.manualLaunchSessionScreen.buttonScrollNext.activeSelf);
		s.startScreen.SendMessage("OnCreateSession");
		s.startGameScreen.SendMessage("OnStartGame");
		Assert.True(Until(() => s.GetNetSession() != null && s.GetNetSession().IsConnected()));
		Assert.True(s.manualLaunchSessionScreen.gameObject.activeSelf);
		Networking other = Other();
		other.GetMasterServerSessions(MultiplayerSession.GetSessionManualSearchCustomParams(), 0, 4);
		Assert.True(Until(() => log.Contains("listed")));
		NetSessionInfo listed = Assert.Single(found);
		// Index 1, the config string, is skipped. The ban list carries only the first twenty ids
		// (10 to 200) joined by ";", yet account 210 is still refused at join.
		Assert.Equal(new[] { "Blackbeard", "101", string.Join(";", Enumerable.Range(1, 20).Select(i => i * 10)) }, listed.customParams.Where((x, i) => i != 1));

		other.JoinSession(new NetJoinSessionParams(listed) { localPlayerName = "Pest", localPlayerAccountUID = 210 });
		Assert.True(Until(() => log.Contains("destroyed ClientDisconnectedFromServerHostClosed 1")));
		other.JoinSession(new NetJoinSessionParams(listed) { localPlayerName = "Redbeard", localPlayerAccountUID = 202 });
		// An account that is not banned is let in after the host.
		Assert.True(Until(() => s.GetNetSession().GetPlayers().Select(p => p.name).SequenceEqual(new[] { "Blackbeard", "Redbeard" })));
	}

	[Fact]
	public void AListedGameIsJoinedAndItsHostsBanHidesIt()
	{
		NetSession hosted = JoinListed();
		MultiplayerManualSessionLine line = s.manualSessionsListScreen.lines[0];
		// The line shows the host's name, the game type and tier, and the player count out of the
		// maximum.
		Assert.Equal(new[] { "Redbeard", "Captains' battle - tier I" }, new[] { line.line1.text, line.line2.text });
		Assert.StartsWith("Captains: 1/2 - ", line.line3.text);
		Assert.Equal("Blackbeard", hosted.GetPlayers()[1].name);

		// Putting account 101 in the ban list, then kicking with 1, makes the lobby report a ban.
		hosted.UpdateCustomParams(3, "101");
		hosted.KickPlayer(1, 1);
		Assert.True(Until(() => s.infoScreen.infoText.text == "The host has banned you from this game."));
		s.infoScreen.SendMessage("OnBack");
		Assert.True(Until(() => !Networking.Instance));
		s.startScreen.SendMessage("OnJoinSession");
		// The banning host's game is no longer offered to the banned player.
		Assert.True(Until(() => s.manualSessionsListScreen.infoText.text == "No games found. Create one!"));
		Assert.False(line.gameObject.activeSelf);
	}

	[Fact]
	public void LeavingTheShipChoiceOfAListedGameListsTheGamesAgain()
	{
		JoinListed();
		s.selectShipsScreen.SendMessage("OnBack");
		Assert.True(Until(() => s.manualSessionsListScreen.lines[0].gameObject.activeInHierarchy));
		Assert.Equal("Redbeard", s.manualSessionsListScreen.lines[0].line1.text);
		// Going back from the ship choice leaves the session; the networking must be gone before
		// the rejoin.
		Assert.True(Until(() => !Networking.Instance));
		s.manualSessionsListScreen.SendMessage("OnSelectSession", (object)0);
		// The rejoin is seen by the host as player 2.
		Assert.True(Until(() => s.selectShipsScreen.gameObject.activeSelf && log.Contains("playerJoined 2")));
	}

	[Fact]
	public void AClanMembersClanOnlyChoiceComesBackAfterQuickPlay()
	{
		CloudSave_UserSession.logged_clan_id = 7;
		// A clan member with a saved clans-only choice: quick play clears the box, but creating a
		// game ticks it again.
		PlayerPrefs.SetInt("NetConfig_ClansOnlyGame", 1);
		Lobby();
		s.startScreen.SendMessage("OnQuickPlayGame");
		Assert.False(s.startGameScreen.clansOnlyGameCheckbox.isChecked);
		s.startGameScreen.SendMessage("OnBack");
		s.startScreen.SendMessage("OnCreateSession");
		Assert.True(s.startGameScreen.clansOnlyGameCheckbox.isChecked);
		s.startGameScreen.SendMessage("OnStartGame");
		Assert.True(Until(() => MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().clansOnlyGame));
	}

	[Fact]
	public void QuickPlayHostsOrJoinsAWaitingGame()
	{
		Lobby();
		s.startScreen.SendMessage("OnQuickPlayGame");
		s.startGameScreen.SendMessage("OnStartGame");
		Assert.True(Until(() => s.GetCurrentSessionState() == SessionState.createdSession && s.GetNetSession().IsConnected()));
		Assert.True(s.waitForQuickStartScreen.gameObject.activeSelf);
		// A map other than the one the lobby just hosted, wrapping modulo 7; for example 6 gives
		// 0. This shows that the joiner takes the host's map.
		int map = (MultiplayerGame.instance.GetGameConfig().map + 1) % 7;

		s.waitForQuickStartScreen.SendMessage("OnBack");
		Assert.True(Until(() => !Networking.Instance));
		NetSession hosted = OtherHosts(Other(), true, map);
		// With the other player's quick game waiting, the lobby's quick play now joins it instead
		// of hosting.
		s.startGameScreen.SendMessage("OnStartGame");
		Assert.True(Until(() => log.Contains("playerJoined 1") && s.GetCurrentSessionState() == SessionState.joinedSession));
		Assert.Equal("Blackbeard", hosted.GetPlayers()[1].name);
		// The joiner sails on the host's map.
		Assert.Equal(map, MultiplayerGame.instance.GetGameConfig().map);
	}

	[Fact]
	public void GlobalChatLinesReachTheOtherFiltered()
	{
		Lobby();
		Assert.True(s.startScreen.gameObject.activeSelf);
		s.startScreen.SendMessage("OnOpenGlobalChat");
		MultiplayerGlobalChatScreenKeyboard chat = s.globalChat.chatKeyboard;
		// This local list shadows the field and collects only chat lines.
		List<string> heard = new List<string>();
		Networking other = Other();
		// The chat room is at web + 2; the other player hears lines as "name: text".
		other.ConnectToChatRoom(web + 2, 202, "Redbeard", (port, n) => { }, (port, id, name, text) => heard.Add(name + ": " + text));
		Assert.True(Until(() => chat.playersCount.text == "Captains in chat: 2"));
		other.SendTextToChatRoom(web + 2, "Ahoy");
		Assert.True(Until(() => chat.chatLines[0].text == "Redbeard: Ahoy"));

		chat.inputText.text = "Stop that shit";
		chat.SendMessage("CloseKeyboard");
		// The filtered line reaches the other player and the lobby's own chat in the same starred
		// form.
		Assert.True(Until(() => heard.Contains("Blackbeard: Stop that ****") && chat.chatLines[1].text == "Blackbeard: Stop that ****"));
		s.globalChat.SendMessage("CloseChat");
		Assert.True(s.startScreen.gameObject.activeSelf && !chat.gameObject.activeSelf);
	}

	[Fact]
	public void LeaderboardsOfPlayersAndClans()
	{
		RedClan();
		// Account 202 scores 50 and 101 scores 30 of type 2; account 303, which has no name,
		// scores 10 of type 6.
		Web("add_score", "type", "2", "points", "50");
		Web("add_score", "account_id", "101", "type", "2", "points", "30");
		Web("add_score", "account_id", "303", "type", "6", "points", "10");
		Lobby();
		s.startScreen.SendMessage("OnShowLeaderboards");
		MultiplayerLeaderboardsScreen board = s.leaderboardsScreen;
		// Each row is position, name, a space and points, rows joined by ","; an empty row adds
		// only the space.
		Func<string, bool> shows = rows => Until(() => string.Join(",", board.positionsValues.Select((p, i) => p.text + board.playerNamesValues[i].text + " " + board.pointsValues[i].text)) == rows);
		// The first board ranks all three scores; account 303's row has an empty name.
		Assert.True(shows("1.Redbeard 50,2.Blackbeard 30,3. 10, "));
		// The lobby player's own row is drawn in the board's colour for our score.
		Assert.Equal(board.ourScoreFontColor, board.playerNamesValues[1].color);
		board.SendMessage("OnPrevLeaderboard");
		// The Racing board ranks only the type 6 score; the lobby player's unranked row follows
		// with dashes.
		Assert.True(shows("1. 10,-Blackbeard -, , "));
		Assert.Equal("Racing", board.leaderboardTypeText.text);
		// Clans have no racing board: the switch goes on to their total.
		board.SendMessage("OnSwitchPlayersClans");
		// Only clan RB of account 202 scores, with its 50 points.
		Assert.True(shows("1.[RB] 50, , , "));
	}

	[Fact]
	public void TournamentsCurrentPreviousAndNext()
	{
		DateTime now = DateTime.Now;
		WebRoutes.Load();
		// A race tournament from nine to five days back, added after Load's own list; it is the
		// one shown one step back from the current one.
		WebRoutes.tournaments.Add(new WebRoutes.Tournament { id = 2, name = "Winter Race", start = now.AddDays(-9), end = now.AddDays(-5), minType = 6, maxType = 6 });
		// The tournament board shows the 7 tournament points, not the 30 ordinary ones.
		Web("add_score", "account_id", "101", "type", "2", "points", "30", "tournament_points", "7");
		Lobby();
		s.startScreen.SendMessage("OnShowTournaments");
		MultiplayerTournamentsScreen t = s.tournamentsScreen;
		Assert.True(Until(() => t.tournamentNameText.text == "\"Summer Cup\"" && t.playerNamesValues[0].text == "Blackbeard"));
		Assert.EndsWith("\nTiers: I - V", t.tournamentInfo.text);
		Assert.Equal("7", t.pointsValues[0].text);
		t.SendMessage("OnShowMoreInfo");
		Assert.Contains("\nPrizes:\n1. Rubies: 50\n2-3. any premium item\n\n", t.tournamentInfo.text);
		t.SendMessage("OnPrevLeaderboard");
		Assert.True(Until(() => t.tournamentInfo.text.EndsWith("\nGame type: Race")));
		t.SendMessage("OnPrevLeaderboard");
		Assert.True(Until(() => t.tournamentInfo.text == "No tournament is planned yet."));
		// Two steps back the list ends and the next button is hidden.
		Assert.False(t.scrollNextButton.activeSelf);
	}

	[Fact]
	public void ChallengeOfTheDayAndItsLeaderboard()
	{
		WebRoutes.Load();
		Web("add_score", "type", "2", "points", "40");
		// Made before the window, so the challenge is loaded; the wait below ends when no object
		// named "MultiplayerWWW challange" is left.
		Make<ChallangeOfTheDay>();
		GameObject window = new GameObject("Window_ChallangeOfTheDay");
		window.SetActive(false);
		Window_ChallangeOfTheDay info = window.AddComponent<Window_ChallangeOfTheDay>();
		Window_ChallangeLeaderboard board = window.AddComponent<Window_ChallangeLeaderboard>();
		Wire(info);
		Wire(board);
		Engine.RunFrame();
		Assert.True(Until(() => !GameObject.Find("MultiplayerWWW challange")));
		window.SetActive(true);
		Assert.True(Until(() => board.playerNamesValues[0].text == "Redbeard"));
		// The lobby player has no score today: he is listed unranked, with dashes, after the
		// leader.
		Assert.Equal(new[] { "1.", "40", "-", "Blackbeard", "-" }, new[] { board.positionsValues[0].text, board.pointsValues[0].text, board.positionsValues[1].text, board.playerNamesValues[1].text, board.pointsValues[1].text });
		Assert.Equal("Today's challenge: type 1, parameters 3, 2, 50.", info.textInfo.text);
		Assert.True(info.leaderboardButton.activeSelf);
	}

	[Fact]
	public void AClanIsFoundedFromLevel50WithRightNamesAndItsOwnerInvitesMembers()
	{
		// Account 303 owns tag RB, so tag "rb" must be refused below, case ignored.
		Web("set_clan", "account_id", "303", "tag", "RB", "name", "Rum Runners", "public_www", "", "private_www", "");
		// One experience point short of level 50, so founding is refused until the next point.
		Player.AddExperience(Player.ExpPerLevel(50) - 1);
		Lobby();
		s.startScreen.SendMessage("OnShowClan");
		ShowsBox("You may found a clan from level 50, or with the Clan Leader item.");
		Player.AddExperience(1);
		s.startScreen.SendMessage("OnShowClan");
		MultiplayerClanSetupScreen setup = s.clanSetupScreen;
		// Fills the form and saves; a null refusal means the save must succeed without a box.
		Action<string, string, string, string> save = (tag, name, www, refusal) =>
		{
			setup.tagInput.text = tag;
			setup.nameInput.text = name;
			setup.publicWWWInput.text = www;
			setup.SendMessage("OnSave");
			if (refusal != null)
				ShowsBox(refusal);
		};
		save("B-B", "Sail", "", "A clan tag takes letters and digits only, not: -");
		save("BB", "Sail", "", "A clan name needs 5 to 25 characters.");
		save("BB", "Piss Pirates", "", Trl.Get("tNetInaapropriateClanNameMessage"));
		save("BB", "Black Sails", "bollocks.example", "That web address is not allowed.");
		save("rb", "Black Sails", "", "Another clan has that tag.");
		save("BB", "Black Sails", "", null);
		Assert.True(Until(() => s.clanMainScreen.tagValue.text == "[BB]"));
		Assert.True(s.clanMainScreen.manageClanButton.activeSelf);
		Assert.Equal("BB", CloudSave_UserSession.logged_clan_tag);

		s.clanMainScreen.SendMessage("OnShowMembersList");
		MultiplayerClanMembersScreen members = s.clanMembersScreen;
		Assert.True(Until(() => members.playerNamesValues[0].text == "Blackbeard"));
		members.SendMessage("OnInvite");
		// The invitee is named in the e-mail input by captain name.
		s.clanInviteScreen.emailInput.text = "Redbeard";
		s.clanInviteScreen.SendMessage("OnSendInvitation");
		ShowsBox("Done.");
		// The second line of account 202's messages, split on tabs: fields 1 to 3 are checked, and
		// field 5 is the clan id sent back to accept.
		string[] invitation = Web("messages").Split('\n')[1].Split('\t');
		Assert.Equal(new[] { "2", "101", "Blackbeard" }, invitation.Skip(1).Take(3));
		Web("invite_reply", "accept", "1", "clan_id", invitation[5], "sender_id", "101");
		s.clanInviteScreen.SendMessage("OnBack");
		Assert.True(Until(() => members.playerNamesValues[1].text != ""));
		int red = Array.FindIndex(members.playerNamesValues, n => n.text == "Redbeard");
		// Only the new member's row has a remove button, not the owner's; 1 - red assumes exactly
		// two members.
		Assert.True(members.removeButtons[red].activeSelf && !members.removeButtons[1 - red].activeSelf);
	}

	[Fact]
	public void InvitationsAreAnsweredInTurnAndOneIsAcceptedKeptAndTheClanLeft()
	{
		LogIn("jack@sea.example" + web, "Calico Jack");
		Web("change_name", "account_id", "303", "name", "Greybeard");
		Web("set_clan", "account_id", "303", "tag", "RR", "name", "Rum Runners", "public_www", "", "private_www", "");
		RedClan();
		// Both invitations name the new captain in lower case, which the server matches.
		Assert.Equal("OK", Web("invite", "account_id", "303", "target", "calico jack"));
		Assert.Equal("OK", Web("invite", "target", "calico jack"));
		Lobby();
		// The second invitation waits until the first is answered.
		Assert.True(Until(() => s.messageBoxScreen.activeSelf));
		// A few more frames give the second invitation a chance to replace the first; the text
		// must stay on the first.
		Engine.RunFrames(3);
		Assert.Equal("Greybeard invites you to join clan [RR]. Accept?", s.messageBoxText.text);
		// Declining answers account 303 with a type 3 message naming the new account.
		s.SendMessage("OnMessageBoxCancel");
		// The next invitation follows at once, with no info box in between.
		Assert.True(Until(() => s.messageBoxScreen.activeSelf && !s.infoBoxScreen.activeSelf));
		Assert.Contains("\t3\t" + CloudSave_UserSession.logged_account_id + "\tCalico Jack\t", Web("messages", "account_id", "303"));
		Assert.Equal(new[] { "Redbeard invites you to join clan [RB]. Accept?", "Yes" }, new[] { s.messageBoxText.text, s.messageBoxTextOK.text });
		s.SendMessage("OnMessageBoxOK");
		ShowsBox("Done.");
		// Accepting also sends a type 3 message, here to account 202.
		Assert.Contains("\t3\t" + CloudSave_UserSession.logged_account_id + "\tCalico Jack\t", Web("messages"));
		// Logging in again picks up the new clan tag.
		LogIn("jack@sea.example" + web);
		Assert.Equal("RB", CloudSave_UserSession.logged_clan_tag);

		s.startScreen.SendMessage("OnShowClan");
		MultiplayerClanMainScreen clan = s.clanMainScreen;
		Assert.True(Until(() => clan.tagValue.text == "[RB]"));
		// A plain member gets no manage button.
		Assert.False(clan.manageClanButton.activeSelf);
		clan.SendMessage("OnLeaveClan");
		Assert.Equal("Leave your clan?", s.messageBoxText.text);
		s.SendMessage("OnMessageBoxOK");
		Assert.True(Until(() => s.startScreen.gameObject.activeSelf));
		ShowsBox("Done.");
		// Leaving resets the clan id to 0.
		Assert.Equal(0u, CloudSave_UserSession.logged_clan_id);
	}
}
