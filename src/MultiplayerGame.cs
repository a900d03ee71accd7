using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using HomeNet;
using UnityEngine;

/// <summary>
/// A multiplayer match: the session's players with their teams, ready state and chosen ship, the
/// start, the ships passed between the players, the chat, the results with their rewards and
/// score, and the rematch (revenge). The session creates it from its prefab when it hosts or joins
/// a game; it lives on through the match's level (Mission_Multiplayer) until ShutdownNetwork. Each
/// player owns its ship (the host also the AI ships): the owner sails her and tells the others
/// where she is, and a hit dealt to her elsewhere is sent to her owner. A match leaves the player's
/// fleet as it was; it brings gold and experience, and score points for the leaderboards. The
/// anti-cheat detectors report to the running match, which tells the other players.
///
/// The players' messages go through the HomeNet session: UTF-8 text, the fields joined by tabs,
/// numbers written invariantly, the first field the message's name; the sender is the session
/// player id the data comes from.
///   P ready [shipId shipLocalIndex shipUid shipSave]  the sender's state (ready 0/1, the chosen
///                 ship and her Manifest save string), sent when it changes and when a player joins
///   T playerNum team   the host sets a player's team (0 A, 1 B); a player asks the host so for its own
///   S seed        the host starts the match, or the rematch; seed: the shared random sequence
///   KICK          the host removes the receiver from the session
///   CHAT teamOnly text, PING time, PONG time
///   SHIP id x z rotY sailState hull hullLeft sail sailBack crew struck   a ship's state from her
///                 owner, several times a second; id: her player's index at the start (players in
///                 order of their numbers), the host's AI ships 100 and up
///   HIT id part damage x y z party   a hit on the receiver's ship (part 0 hull, 1 sails; x y z:
///                 where, in the ship's space; party: who fired, as eParty)
///   DEALT part damage   the receiver's hit on the sender's ship, as she took it (part as in HIT)
///   REPAIR id kits wood sail cannon   the repairs used on the sender's ship so far
///   RACE laps checkpoint   racing progress; FIN: the sender crossed the finish line;
///   PLACE playerNum place   the host gives the finishing order
///   PICK id       the sender picked up that cargo barrel
///   REV, REVREADY   the sender asks for a rematch, is ready to start it
///   CHEAT         the anti-cheat detectors caught the sender
/// </summary>
[System.Serializable]
public class MultiplayerGame : MonoBehaviour
{
	[System.NonSerialized]
	public static MultiplayerGame instance;
	// Opponents beaten lately: beating them again within MultiplayerNoTournamentPointsForRecentPlayerTimeMin
	// minutes gives no tournament points.
	[System.NonSerialized]
	public static List<RecentPlayer> recentPlayers = new List<RecentPlayer>();

	[System.NonSerialized]
	public bool detectedObscuredHack;
	[System.NonSerialized]
	public bool detectedSpeedHack;

	protected MultiplayerGameConfig config;
	protected bool quickStart;
	protected NetSession session;
	protected List<MultiplayerPlayer> players = new List<MultiplayerPlayer>();
	protected MultiplayerPlayer[] playersOnStart = new MultiplayerPlayer[0];
	protected int serverNum;
	protected bool started, finished, observer, scoreSent;
	protected System.Random shared = new System.Random(0);
	protected float nextShipsSend, nextPing;
	protected Dictionary<int, int> rtt = new Dictionary<int, int>();
	protected List<string> chatLines = new List<string>();
	protected List<bool> chatLinesForTeamOnly = new List<bool>();
	protected bool chatSendToAll = true;
	protected Dictionary<int, Ship> ships = new Dictionary<int, Ship>();
	protected float dealtHull, dealtSail, dealtCrew;
	protected List<ReceivedMultiDamage> receivedDamage = new List<ReceivedMultiDamage>();
	protected int damageGold, victoryGold, scorePoints, tournamentPoints;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
		if (Networking.Instance)
		{
			Networking.Instance.receivedData -= OnReceivedData;
			Networking.Instance.playerJoined -= OnPlayerJoined;
			Networking.Instance.playerLeft -= OnPlayerLeft;
			Networking.Instance.destroyedSession -= OnDestroyedSession;
		}
		if (!started)
			return;
		if (!finished)
		{
			RestoreLocalShip();
			Player.LowerMultiplayerFairnessRating();
		}
		Ship.SetImmune(false);
		AntiCheat.OnEndMultiplayer();
	}

	/// <summary>
	/// Ends the match and the networking.
	/// </summary>
	public static void ShutdownNetwork()
	{
		if (instance)
			Destroy(instance.gameObject);
		instance = null;
		if (Networking.Instance)
			Networking.Instance.Destroy();
	}

	public static string GetNameWithClan(MultiplayerPlayer p)
	{
		return MultiplayerConfig.AddClanToName(p.name, p.clanTag);
	}

	public virtual void Init(MultiplayerGameConfig gameConfig, bool quickStartGameMode)
	{
		config = new MultiplayerGameConfig();
		config.Copy(gameConfig);
		quickStart = quickStartGameMode;
		session = MultiplayerSession.instance.GetNetSession();
		DontDestroyOnLoad(gameObject);
		Networking.Instance.receivedData += OnReceivedData;
		Networking.Instance.playerJoined += OnPlayerJoined;
		Networking.Instance.playerLeft += OnPlayerLeft;
		Networking.Instance.destroyedSession += OnDestroyedSession;
		UpdatePlayers();
		SendLocalPlayer();
	}

	public virtual MultiplayerGameConfig GetGameConfig()
	{
		return config;
	}

	public virtual bool IsQuickStartGameMode()
	{
		return quickStart;
	}

	public virtual bool IsServer()
	{
		return session != null && session.IsServer();
	}

	public virtual int LocalPlayerNum()
	{
		return session != null && session.GetLocalPlayer() != null ? session.GetLocalPlayer().playerID : -1;
	}

	public virtual List<MultiplayerPlayer> GetPlayers()
	{
		return players;
	}

	public virtual MultiplayerPlayer[] GetAllPlayersOnStart()
	{
		return playersOnStart;
	}

	public virtual MultiplayerPlayer GetLocalPlayer()
	{
		return FindPlayer(LocalPlayerNum());
	}

	protected virtual MultiplayerPlayer FindPlayer(int num)
	{
		return players.Find(p => p.networkNum == num);
	}

	public virtual MultiplayerPlayer FindPlayerByParty(eParty p)
	{
		return p == eParty.player ? GetLocalPlayer() : players.Find(x => x.party == p);
	}

	public virtual int GetPlayerRTT(int num)
	{
		int ms;
		return rtt.TryGetValue(num, out ms) ? ms : 0;
	}

	// Players ------------------------------------------------------------------------------------

	// The players are the session's: who came is added with what the session knows of him, who
	// left is dropped.
	protected virtual void UpdatePlayers()
	{
		if (session == null)
			return;
		List<NetPlayer> net = session.GetPlayers();
		players.RemoveAll(p => !net.Exists(n => n.playerID == p.networkNum));
		foreach (NetPlayer n in net)
			if (FindPlayer(n.playerID) == null)
			{
				MultiplayerPlayer p = new MultiplayerPlayer();
				p.networkNum = n.playerID;
				p.name = n.name;
				p.accountUID = n.accountUID;
				p.clanId = n.clanId;
				p.clanTag = n.clanTag;
				p.publicIP = n.address.ToString();
				p.startingLevel = n.playerID == LocalPlayerNum() ? Player.GetLevel() : 0;
				// The ship chosen before the session was hosted or joined.
				if (n.playerID == LocalPlayerNum() && config.localPlayerShip != null && config.localPlayerShip.uid >= 0 && !string.IsNullOrEmpty(config.localPlayerShip.save))
				{
					MultiplayerShipInfo s = new MultiplayerShipInfo();
					s.Copy(config.localPlayerShip);
					p.selectedShips.Add(s);
				}
				players.Add(p);
			}
	}

	protected virtual void OnChangedPlayers()
	{
		if (MultiplayerSession.instance)
			MultiplayerSession.instance.OnGameChangedPlayers();
	}

	// A newcomer learns every player's state, and from the host the teams; the host puts him in the
	// smaller team.
	protected virtual void OnPlayerJoined(NetSession s, short id)
	{
		if (s != session)
			return;
		UpdatePlayers();
		MultiplayerPlayer p = FindPlayer(id);
		if (IsServer())
		{
			if (p != null && id != LocalPlayerNum() && !MultiplayerConfig.IsPlayersInOneTeamGameType(config.gameType))
				p.team = CountPlayersInTeam(MultiplayerTeam.TeamA) - 1 <= CountPlayersInTeam(MultiplayerTeam.TeamB) ? MultiplayerTeam.TeamA : MultiplayerTeam.TeamB;
			foreach (MultiplayerPlayer q in players)
				Send(-1, "T", q.networkNum, (int)q.team);
		}
		SendLocalPlayer();
		OnChangedPlayers();
	}

	protected virtual void OnPlayerLeft(NetSession s, short id)
	{
		if (s != session)
			return;
		RemovePlayer(id);
		OnChangedPlayers();
	}

	// Who leaves during the match leaves his ships behind: they are gone.
	protected virtual void RemovePlayer(int num)
	{
		players.RemoveAll(p => p.networkNum == num);
		foreach (int id in ships.Keys.ToArray())
			if (GetShipOwner(id) == num)
			{
				if (ships[id])
					Destroy(ships[id].gameObject);
				ships.Remove(id);
			}
	}

	// In the lobby the session deals with a lost session; in the match the other players are gone.
	protected virtual void OnDestroyedSession(NetSession s, SessionDestroyCause cause, int customParam)
	{
		if (s != session || cause == SessionDestroyCause.LocalDestroy || !started)
			return;
		foreach (MultiplayerPlayer p in players.ToArray())
			if (p.networkNum != LocalPlayerNum())
				RemovePlayer(p.networkNum);
	}

	protected virtual void SendLocalPlayer()
	{
		MultiplayerPlayer l = GetLocalPlayer();
		if (l == null)
			return;
		if (l.selectedShips.Count > 0)
			Send(-1, "P", l.isReady ? 1 : 0, l.selectedShips[0].id, l.selectedShips[0].localIndex, l.selectedShips[0].uid, l.selectedShips[0].save);
		else
			Send(-1, "P", l.isReady ? 1 : 0);
	}

	public virtual bool IsLocalPlayerReady()
	{
		return GetLocalPlayer() != null && GetLocalPlayer().isReady;
	}

	public virtual void SetLocalPlayerReady(bool ready)
	{
		if (GetLocalPlayer() == null)
			return;
		GetLocalPlayer().isReady = ready;
		SendLocalPlayer();
		OnChangedPlayers();
	}

	public virtual bool AreAllPlayersReady()
	{
		return players.Count > 0 && players.TrueForAll(p => p.isReady);
	}

	public virtual int CountPlayersInTeam(MultiplayerTeam team)
	{
		return players.Count(p => p.team == team);
	}

	public virtual void SetLocalPlayerTeam(MultiplayerTeam team)
	{
		if (IsServer())
			SetPlayerTeam(LocalPlayerNum(), team);
		else if (GetLocalPlayer() != null)
		{
			GetLocalPlayer().requestChangeTeam = (int)team;
			Send(ServerPlayerNum(), "T", LocalPlayerNum(), (int)team);
		}
	}

	public virtual void SetPlayerTeam(int num, MultiplayerTeam team)
	{
		MultiplayerPlayer p = FindPlayer(num);
		if (!IsServer() || p == null)
			return;
		p.team = team;
		Send(-1, "T", num, (int)team);
		OnChangedPlayers();
	}

	protected virtual int ServerPlayerNum()
	{
		return session != null && session.GetServerPlayer() != null ? session.GetServerPlayer().playerID : -1;
	}

	/// <summary>
	/// A game for clans only takes two clans, each up to half the players.
	/// </summary>
	public virtual bool CanPlayerJoinClansOnlyGame(uint playerUID, uint clanId)
	{
		if (!config.clansOnlyGame)
			return true;
		if (clanId == 0)
			return false;
		List<uint> clans = players.Select(p => p.clanId).Distinct().ToList();
		return clans.Contains(clanId) ? players.Count(p => p.clanId == clanId) < Mathf.Max(1, config.playersCount / 2) : clans.Count < 2;
	}

	public virtual void RemovePlayerFromSessionByHost(int num)
	{
		if (!IsServer() || num == LocalPlayerNum())
			return;
		Send(num, "KICK");
		session.KickPlayer((short)num, 0);
	}

	public virtual void SetLocalPlayerSelectedShip(int id, int localIndex, int uid, string save)
	{
		config.localPlayerShip = new MultiplayerShipInfo();
		config.localPlayerShip.id = id;
		config.localPlayerShip.localIndex = localIndex;
		config.localPlayerShip.uid = uid;
		config.localPlayerShip.save = save;
		MultiplayerPlayer l = GetLocalPlayer();
		if (l != null)
		{
			MultiplayerShipInfo s = new MultiplayerShipInfo();
			s.Copy(config.localPlayerShip);
			l.selectedShips.Clear();
			l.selectedShips.Add(s);
		}
		SendLocalPlayer();
		OnChangedPlayers();
	}

	/// <summary>
	/// Back from the cargo shop: the others get the ship with her new hold.
	/// </summary>
	public virtual void OnSetLocalPlayerShipCargo()
	{
		MultiplayerPlayer l = GetLocalPlayer();
		Manifest m = l != null && l.selectedShips.Count > 0 ? Player.FindManifestByUID(l.selectedShips[0].uid) : null;
		if (m == null)
			return;
		l.selectedShips[0].save = config.localPlayerShip.save = m.GetSaveString();
		SendLocalPlayer();
	}

	/// <summary>
	/// The host starts the match for all.
	/// </summary>
	public virtual void StartGame()
	{
		if (!IsServer())
			return;
		int seed = Random.Range(1, int.MaxValue);
		Send(-1, "S", seed);
		OnStart(seed);
	}

	// Every player numbers the players alike, gives them their parties and takes to the sea.
	protected virtual void OnStart(int seed)
	{
		bool rematch = started;
		started = true;
		finished = observer = scoreSent = false;
		shared = new System.Random(seed);
		players.Sort((a, b) => a.networkNum.CompareTo(b.networkNum));
		for (int i = 0; i < players.Count; i++)
		{
			MultiplayerPlayer p = players[i];
			p.party = Party.netPlayers[i];
			p.controlledShipMultiplayerID = i;
			p.lostShips = p.defeat = p.victory = p.draw = p.requestingRevenge = p.readyStartRevenge = false;
			p.racingCheckpointIndex = -1;
			p.racingCheckpointLaps = p.racingCheckpointPlace = p.racingFinishPlaceLocal = p.racingFinishPlace = 0;
		}
		playersOnStart = players.ToArray();
		serverNum = ServerPlayerNum();
		ships.Clear();
		dealtHull = dealtSail = dealtCrew = 0;
		receivedDamage.Clear();
		damageGold = victoryGold = scorePoints = tournamentPoints = 0;
		// The last match's mission is over; its level stays until the next one is loaded.
		if (Mission_Multiplayer.instance)
			Mission_Multiplayer.instance.enabled = false;
		AntiCheat.OnStartMultiplayer();
		Map.OnLoadingMultiplayerLevel();
		if (rematch && Mission_UI.Instance())
			Mission_UI.Instance().ReloadGameLevel();
		else
			LoadingLevel.LoadLevel(LoadingLevel.levelGame, false);
	}

	// Messages ------------------------------------------------------------------------------------

	protected virtual void Send(int to, params object[] fields)
	{
		if (session == null || !session.IsConnected())
			return;
		string[] s = new string[fields.Length];
		for (int i = 0; i < s.Length; i++)
			s[i] = System.Convert.ToString(fields[i], CultureInfo.InvariantCulture).Replace('\t', ' ');
		session.Send((short)to, Encoding.UTF8.GetBytes(string.Join("\t", s)));
	}

	protected static int I(string s)
	{
		return int.Parse(s, CultureInfo.InvariantCulture);
	}

	protected static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	protected virtual void OnReceivedData(NetSession s, short from, byte[] data)
	{
		if (s != session)
			return;
		string[] f = Encoding.UTF8.GetString(data).Split('\t');
		MultiplayerPlayer p = FindPlayer(from);
		if (p == null)
		{
			UpdatePlayers();
			if ((p = FindPlayer(from)) == null)
				return;
		}
		bool fromServer = from == ServerPlayerNum();
		switch (f[0])
		{
		case "P":
			p.isReady = f[1] == "1";
			p.selectedShips.Clear();
			if (f.Length > 5)
			{
				MultiplayerShipInfo ship = new MultiplayerShipInfo();
				ship.id = I(f[2]);
				ship.localIndex = I(f[3]);
				ship.uid = I(f[4]);
				ship.save = f[5];
				p.selectedShips.Add(ship);
			}
			OnChangedPlayers();
			break;
		case "T":
			MultiplayerPlayer t = FindPlayer(I(f[1]));
			if (t != null && fromServer)
			{
				t.team = (MultiplayerTeam)I(f[2]);
				t.requestChangeTeam = -1;
				OnChangedPlayers();
			}
			else if (t == p)
				SetPlayerTeam(from, (MultiplayerTeam)I(f[2]));
			break;
		case "S":
			if (fromServer)
				OnStart(I(f[1]));
			break;
		case "KICK":
			if (fromServer && MultiplayerSession.instance)
				MultiplayerSession.instance.OnRemoveFromSessionByHost();
			break;
		case "CHAT":
			AddChat(GetNameWithClan(p) + ": " + MultiplayerSession.FilterBadWordChat(f[2]), f[1] == "1");
			break;
		case "PING":
			Send(from, "PONG", f[1]);
			break;
		case "PONG":
			rtt[from] = (int)((Time.realtimeSinceStartup - F(f[1])) * 1000);
			break;
		case "SHIP":
			OnShipState(from, f);
			break;
		case "HIT":
			Ship hit = GetShip(I(f[1]));
			if (!hit || GetShipOwner(I(f[1])) != LocalPlayerNum())
				break;
			CannonBall.hitPos = hit.transform.TransformPoint(new Vector3(F(f[4]), F(f[5]), F(f[6])));
			if (f[2] == "0")
				hit.HitHull(F(f[3]), (eParty)I(f[7]));
			else
				hit.HitSail(F(f[3]), (eParty)I(f[7]));
			break;
		case "DEALT":
			OnDealt(f[1] == "0", F(f[2]));
			break;
		case "REPAIR":
			Ship repaired = GetShip(I(f[1]));
			if (repaired && GetShipOwner(I(f[1])) == from)
			{
				repaired.usedRepairKits = I(f[2]);
				repaired.usedWoodCraft = I(f[3]);
				repaired.usedSailCraft = I(f[4]);
				repaired.usedCannonRepair = I(f[5]);
			}
			break;
		case "RACE":
			p.racingCheckpointLaps = I(f[1]);
			p.racingCheckpointIndex = I(f[2]);
			break;
		case "FIN":
			if (IsServer())
				SetFinishPlace(p);
			break;
		case "PLACE":
			MultiplayerPlayer placed = FindPlayer(I(f[1]));
			if (fromServer && placed != null)
				OnFinishPlace(placed, I(f[2]));
			break;
		case "PICK":
			foreach (CargoPickup c in FindObjectsOfType(typeof(CargoPickup)))
				if (c.GetMultiplayerID() == I(f[1]))
					c.OnRemotePicked();
			break;
		case "REV":
			p.requestingRevenge = true;
			CheckRevenge();
			break;
		case "REVREADY":
			p.readyStartRevenge = true;
			CheckRevenge();
			break;
		case "CHEAT":
			p.isDetectedCheating = true;
			Mission_UI.ShowMultiplayerWarningMessage(Trl.GetFormat("tNetPlayerCheatingDetected", GetNameWithClan(p)));
			break;
		}
	}

	public virtual void Update()
	{
		if (Time.realtimeSinceStartup >= nextPing)
		{
			nextPing = Time.realtimeSinceStartup + 2;
			Send(-1, "PING", Time.realtimeSinceStartup);
		}
		if (!started || Time.time < nextShipsSend)
			return;
		nextShipsSend = Time.time + MultiplayerConfig.positionPacketSendFrequency;
		foreach (KeyValuePair<int, Ship> s in ships)
			if (s.Value && GetShipOwner(s.Key) == LocalPlayerNum())
			{
				// A sinking ship stays sunk for the others, though FinishMatch gave her manifest back.
				Manifest m = s.Value.manifest;
				Send(-1, "SHIP", s.Key, s.Value.transform.position.x, s.Value.transform.position.z, s.Value.transform.eulerAngles.y, (int)s.Value.sailState,
					s.Value.IsAlive() ? m.GetHull() : 0, m.GetHullLeft(), m.GetSail(), m.GetSailBack(), m.GetCrew(), s.Value.party == eParty.whiteFlag ? 1 : 0);
			}
	}

	// Chat ---------------------------------------------------------------------------------------

	public virtual void SendChat(string text, bool teamOnly)
	{
		MultiplayerPlayer l = GetLocalPlayer();
		if (l == null)
			return;
		foreach (MultiplayerPlayer p in players)
			if (p != l && (!teamOnly || p.team == l.team))
				Send(p.networkNum, "CHAT", teamOnly ? 1 : 0, text);
		AddChat(GetNameWithClan(l) + ": " + text, teamOnly);
	}

	// A line shows in the session's chat in the lobby, in the match's at sea.
	protected virtual void AddChat(string line, bool teamOnly)
	{
		chatLines.Add(line);
		chatLinesForTeamOnly.Add(teamOnly);
		if (MultiplayerSession.instance)
			MultiplayerSession.instance.OnReceivedSessionChat(line);
		else if (Mission_UI.Instance())
			Mission_UI.OnReceivedMultiplayerChat(line, teamOnly);
	}

	public virtual List<string> GetChatLines()
	{
		return chatLines;
	}

	public virtual List<bool> GetChatLinesForTeamOnly()
	{
		return chatLinesForTeamOnly;
	}

	public virtual void SetChatSendToAll(bool toAll)
	{
		chatSendToAll = toAll;
	}

	public virtual bool GetChatSendToAll()
	{
		return chatSendToAll;
	}

	// Ships --------------------------------------------------------------------------------------

	/// <summary>
	/// The match's ship of that id (Mission_Multiplayer puts them on the water).
	/// </summary>
	public virtual void SetShip(int id, Ship s)
	{
		ships[id] = s;
	}

	public virtual Ship GetShip(int id)
	{
		Ship s;
		return ships.TryGetValue(id, out s) ? s : null;
	}

	protected virtual int GetShipOwner(int id)
	{
		return id < playersOnStart.Length ? playersOnStart[id].networkNum : serverNum;
	}

	protected virtual int GetShipID(Ship s)
	{
		foreach (KeyValuePair<int, Ship> x in ships)
			if (x.Value == s)
				return x.Key;
		return -1;
	}

	/// <summary>
	/// The AI ships of a battle against the AI: as many as PlayerMulti gives for the players, of
	/// the players' ship types in turn.
	/// </summary>
	public virtual int[] GetAIShipTypes()
	{
		int n = playersOnStart.Length > 0 ? PlayerMulti.GetAIShipsCountForPlayersCount(config.gameType, playersOnStart.Length) : 0;
		int[] types = new int[n];
		for (int i = 0; i < n; i++)
		{
			MultiplayerPlayer p = playersOnStart[i % playersOnStart.Length];
			types[i] = p.selectedShips.Count > 0 ? p.selectedShips[0].id : config.localPlayerShip.id;
		}
		return types;
	}

	protected virtual void OnShipState(int from, string[] f)
	{
		Ship s = GetShip(I(f[1]));
		if (!s || GetShipOwner(I(f[1])) != from)
			return;
		s.transform.position = new Vector3(F(f[2]), s.transform.position.y, F(f[3]));
		s.transform.eulerAngles = new Vector3(0, F(f[4]), 0);
		s.sailState = (eSailState)I(f[5]);
		s.manifest.hull = I(f[6]);
		s.manifest.hullLeft = I(f[7]);
		s.manifest.sail = I(f[8]);
		s.manifest.sailBack = I(f[9]);
		s.manifest.crew = I(f[10]);
		if (f[11] == "1" && s.party != eParty.whiteFlag)
		{
			s.SetPartyBeforWhiteFlag(s.party);
			s.SetParty(eParty.whiteFlag);
		}
	}

	/// <summary>
	/// A ship of the match is hit (Ship.HitHull, HitSail): a hit that her owner takes counts as dealt
	/// damage for who fired it (another player hears of it), a hit on the local player's ship as
	/// received; a hit on a ship that another player owns goes to him (true: she takes it there).
	/// </summary>
	public virtual bool OnShipHit(Ship s, bool hull, float damage, eParty from)
	{
		int id = GetShipID(s);
		if (id >= 0 && (s.multiplayerClient || s.multiplayerAI))
		{
			Vector3 at = s.transform.InverseTransformPoint(CannonBall.hitPos);
			Send(GetShipOwner(id), "HIT", id, hull ? 0 : 1, damage * MultiplayerConfig.sendReceivedDamageRatio, at.x, at.y, at.z,
				(int)(from == eParty.player && GetLocalPlayer() != null ? GetLocalPlayer().party : from));
			return true;
		}
		MultiplayerPlayer shooter = FindPlayerByParty(from);
		if (from == eParty.player)
			OnDealt(hull, damage);
		else if (shooter != null)
			Send(shooter.networkNum, "DEALT", hull ? 0 : 1, damage);
		if (s.party == eParty.player && from != eParty.player)
		{
			ReceivedMultiDamage r = receivedDamage.Find(x => x.byParty == from);
			if (r == null)
			{
				r = new ReceivedMultiDamage();
				r.byParty = from;
				receivedDamage.Add(r);
			}
			if (hull)
			{
				r.hull += damage;
				r.crew += Mathf.RoundToInt(damage / 4);
			}
			else
				r.sail += damage;
		}
		return false;
	}

	// A hit that the ship's owner took counts as dealt by who fired it.
	protected virtual void OnDealt(bool hull, float damage)
	{
		if (hull)
		{
			dealtHull += damage;
			dealtCrew += Mathf.RoundToInt(damage / 4);
		}
		else
			dealtSail += damage;
	}

	public virtual void OnUsedRepairKit(Ship s)
	{
		SendRepairs(s);
	}

	public virtual void OnUsedRepairWoodCraft(Ship s)
	{
		SendRepairs(s);
	}

	public virtual void OnUsedRepairSailCraft(Ship s)
	{
		SendRepairs(s);
	}

	public virtual void OnUsedRepairCannon(Ship s)
	{
		SendRepairs(s);
	}

	protected virtual void SendRepairs(Ship s)
	{
		int id = GetShipID(s);
		if (id >= 0)
			Send(-1, "REPAIR", id, s.usedRepairKits, s.usedWoodCraft, s.usedSailCraft, s.usedCannonRepair);
	}

	public virtual void OnPickedCargoPickup(CargoPickup c)
	{
		Send(-1, "PICK", c.GetMultiplayerID());
	}

	// The reefs of the match's map are laid alike for all from the seed of the start.
	public virtual int ReefRand()
	{
		return shared.Next();
	}

	public virtual float ReefRand0_1()
	{
		return (float)shared.NextDouble();
	}

	// Racing ---------------------------------------------------------------------------------------

	/// <summary>
	/// The local player passed a checkpoint (his racing fields tell which).
	/// </summary>
	public virtual void OnLocalRacingProgress()
	{
		MultiplayerPlayer l = GetLocalPlayer();
		Send(-1, "RACE", l.racingCheckpointLaps, l.racingCheckpointIndex);
	}

	/// <summary>
	/// The local player crossed the finish line; the host gives the places in the order it hears
	/// of them.
	/// </summary>
	public virtual void OnLocalFinishedRacing()
	{
		MultiplayerPlayer l = GetLocalPlayer();
		l.racingFinishPlaceLocal = playersOnStart.Count(p => p.racingFinishPlace > 0) + 1;
		if (IsServer())
			SetFinishPlace(l);
		else
			Send(-1, "FIN");
	}

	protected virtual void SetFinishPlace(MultiplayerPlayer p)
	{
		if (p.racingFinishPlace > 0)
			return;
		int place = playersOnStart.Count(x => x.racingFinishPlace > 0) + 1;
		Send(-1, "PLACE", p.networkNum, place);
		OnFinishPlace(p, place);
	}

	protected virtual void OnFinishPlace(MultiplayerPlayer p, int place)
	{
		p.racingFinishPlace = place;
		if (p == GetLocalPlayer())
			FinishMatch(place == 1, false);
	}

	// Observers ----------------------------------------------------------------------------------

	/// <summary>
	/// A player who lost his ships, or finished his race and stayed, watches the others.
	/// </summary>
	public virtual bool IsLocalPlayerObserver()
	{
		return GetLocalPlayer() != null && (observer || GetLocalPlayer().lostShips);
	}

	public virtual void SetLocalPlayerObserver()
	{
		observer = true;
	}

	/// <summary>
	/// The ship of another player still at it, for the observer's camera.
	/// </summary>
	public virtual Ship GetOtherTeamShipToFollow()
	{
		foreach (MultiplayerPlayer p in playersOnStart)
		{
			Ship s = GetShip(p.controlledShipMultiplayerID);
			if (p.networkNum != LocalPlayerNum() && s && s.IsAlive() && p.racingFinishPlace == 0)
				return s;
		}
		return null;
	}

	// Results ------------------------------------------------------------------------------------

	public virtual bool IsFinished()
	{
		return finished;
	}

	/// <summary>
	/// The local player's match is over: the opponents he beat (the other side when he won, in a
	/// race those who finished after him) give the victory gold (as for beaten pirates), 10 score
	/// points a tier each, and as many tournament points unless he beat them lately; the damage he
	/// dealt gives a coin a point and the experience. The gold and experience are saved, the points
	/// go to the leaderboards, his ship is as before the match, and the result window shows.
	/// </summary>
	public virtual void FinishMatch(bool victory, bool draw)
	{
		MultiplayerPlayer l = GetLocalPlayer();
		if (finished || l == null)
			return;
		finished = true;
		// The others learn at once that the fleet is sunk.
		nextShipsSend = 0;
		l.victory = victory;
		l.draw = draw;
		l.defeat = !victory && !draw;
		bool racing = config.gameType == eMultiGameType.eMultiGameTypeRacing;
		List<int> beaten = new List<int>();
		float minutes = GameConfig.GetConfigValueAsInt("MultiplayerNoTournamentPointsForRecentPlayerTimeMin");
		foreach (MultiplayerPlayer p in playersOnStart)
			if (p != l && p.selectedShips.Count > 0 && (racing ? p.racingFinishPlace == 0 || p.racingFinishPlace > l.racingFinishPlace : victory && p.team != l.team))
			{
				int tier = ShipData.GetTierFromTypeID(p.selectedShips[0].id);
				beaten.Add(p.selectedShips[0].id);
				scorePoints += 10 * tier;
				RecentPlayer recent = recentPlayers.Find(r => r.uid == p.accountUID);
				if (recent == null || p.accountUID == 0 || (System.DateTime.Now - recent.time).TotalMinutes >= minutes)
					tournamentPoints += 10 * tier;
				if (p.accountUID == 0)
					continue;
				if (recent == null)
					recentPlayers.Add(recent = new RecentPlayer());
				recent.uid = p.accountUID;
				recent.time = System.DateTime.Now;
			}
		if (victory && !racing)
			foreach (int type in GetAIShipTypes())
			{
				beaten.Add(type);
				scorePoints += 10 * ShipData.GetTierFromTypeID(type);
				tournamentPoints += 10 * ShipData.GetTierFromTypeID(type);
			}
		Mission beatenShips = new Mission();
		beatenShips.ships = beaten.ToArray();
		int damage = (int)(dealtHull + dealtSail + dealtCrew);
		damageGold = damage;
		victoryGold = victory && beaten.Count > 0 ? beatenShips.PiratesReward() : 0;
		Player.AddGold(damageGold + victoryGold);
		Player.AddExperience(Player.CalcExperienceFromMultiplayerDamage(damage));
		RestoreLocalShip();
		Ship.SetImmune(true);
		Player.SaveAfterReward();
		if (HaveScorePointsToSend(true))
		{
			scoreSent = true;
			MultiplayerWWW.AddScore(racing ? ShipData.tierScoreMultiRacing : ShipData.GetTierFromTypeID(config.localPlayerShip.id), scorePoints, tournamentPoints,
				r => DevConsole.Log("Net: score sent " + r), e => DevConsole.Log("Net: score not sent " + e));
		}
		if (!Mission_UI.Instance())
			return;
		Mission_UI.HideMultiplayerWarningMessage();
		if (draw)
			Mission_UI.Draw();
		else if (victory || racing)
			Mission_UI.Victory();
		else
			Mission_UI.Defeat();
	}

	// The ship the player took to the match comes back as she was chosen.
	protected virtual void RestoreLocalShip()
	{
		MultiplayerPlayer l = GetLocalPlayer();
		Manifest m = l != null && l.selectedShips.Count > 0 ? Player.FindManifestByUID(l.selectedShips[0].uid) : null;
		if (m != null)
			m.LoadFromString(l.selectedShips[0].save);
	}

	/// <summary>
	/// Points go to the leaderboards for a signed-in player not caught cheating (onlyNotSent: and
	/// not sent yet).
	/// </summary>
	public virtual bool HaveScorePointsToSend(bool onlyNotSent)
	{
		return CloudSave_UserSession.logged_account_id != 0 && GetLocalPlayer() != null && !GetLocalPlayer().isDetectedCheating && !(onlyNotSent && scoreSent);
	}

	public virtual float GetTotalDealtDamage_hull()
	{
		return dealtHull;
	}

	public virtual float GetTotalDealtDamage_sail()
	{
		return dealtSail;
	}

	public virtual float GetTotalDealtDamage_crew()
	{
		return dealtCrew;
	}

	public virtual float GetTotalReceivedDamage_hull()
	{
		return receivedDamage.Sum(r => r.hull);
	}

	public virtual float GetTotalReceivedDamage_sail()
	{
		return receivedDamage.Sum(r => r.sail);
	}

	public virtual float GetTotalReceivedDamage_crew()
	{
		return receivedDamage.Sum(r => r.crew);
	}

	public virtual int GetFinishMissionDamageRewardGold()
	{
		return damageGold;
	}

	public virtual int GetFinishMissionVictoryRewardGold()
	{
		return victoryGold;
	}

	public virtual int GetFinishMissionTotalRewardGold()
	{
		return damageGold + victoryGold;
	}

	public virtual int GetFinishMissionScorePoints()
	{
		return scorePoints;
	}

	public virtual int GetFinishMissionTournamentPoints()
	{
		return tournamentPoints;
	}

	// Revenge ------------------------------------------------------------------------------------

	/// <summary>
	/// After the match, while all its players are still there.
	/// </summary>
	public virtual bool IsRevengePossible()
	{
		return finished && players.Count > 1 && players.Count == playersOnStart.Length && session != null && session.IsConnected();
	}

	public virtual void RequestLocalPlayerRevenge()
	{
		GetLocalPlayer().requestingRevenge = true;
		Send(-1, "REV");
		CheckRevenge();
	}

	public virtual void SetReadyLocalPlayerRevenge()
	{
		GetLocalPlayer().readyStartRevenge = true;
		Send(-1, "REVREADY");
		CheckRevenge();
	}

	public virtual bool IsRevengeRequestedByAnyPlayer()
	{
		return players.Exists(p => p.requestingRevenge);
	}

	/// <summary>
	/// All asked for the rematch: each gets ready for it (the shop is open meanwhile).
	/// </summary>
	public virtual bool IsRestartingRevenge()
	{
		return IsRevengePossible() && players.TrueForAll(p => p.requestingRevenge);
	}

	public virtual bool IsReadyStartRevengeByLocalPlayer()
	{
		return GetLocalPlayer() != null && GetLocalPlayer().readyStartRevenge;
	}

	// The host starts the rematch when all are ready for it.
	protected virtual void CheckRevenge()
	{
		if (IsServer() && IsRestartingRevenge() && players.TrueForAll(p => p.readyStartRevenge))
			StartGame();
	}

	// Cheating -----------------------------------------------------------------------------------

	public virtual void OnObscuredHackDetected()
	{
		detectedObscuredHack = true;
		ReportCheating();
	}

	public virtual void OnSpeedHackDetected()
	{
		detectedSpeedHack = true;
		ReportCheating();
	}

	// The cheat is told to the others once; his points go to no leaderboard.
	protected virtual void ReportCheating()
	{
		MultiplayerPlayer l = GetLocalPlayer();
		if (l == null || l.isDetectedCheating || !AntiCheat.IsCheckMultiplayerCheating())
			return;
		l.isDetectedCheating = true;
		Send(-1, "CHEAT");
	}
}
