using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The area's mission in a multiplayer match (Area/Mission_Multiplayer): it lays out the match's map
/// (Area/Area_Multiplayer_N: the start points StartA and StartB, the racing checkpoints Checkpoint0,
/// Checkpoint1… and its reefs), puts the players' ships and the AI ships on the water and ends the
/// match for the local player. In a battle a side whose ships are all sunk or struck has lost, and
/// when the time limit runs out it is a draw. In a race the laps are sailed through the checkpoints
/// in turn (Checkpoint0 is the finish line), and a player who finished may stay to watch the others.
/// </summary>
[System.Serializable]
public class Mission_Multiplayer : MonoBehaviour
{
	[System.NonSerialized]
	public static Mission_Multiplayer instance;

	// How near a checkpoint a ship passes it.
	public float checkpointRange = 60;
	// The cannon balls of an ammo barrel.
	public int ammoDropAmount = 20;

	protected MultiplayerGame game;
	protected Transform[] checkpoints = new Transform[0];
	protected float startTime, victoryTime;
	protected bool observing;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public virtual void Start()
	{
		game = MultiplayerGame.instance;
		if (!game)
			return;
		MultiplayerGameConfig cfg = game.GetGameConfig();
		Transform area = ((GameObject)Instantiate(Resources.Load("Area/Area_Multiplayer_" + cfg.map))).transform;
		List<Transform> points = new List<Transform>();
		for (Transform t = area.Find("Checkpoint0"); t; t = area.Find("Checkpoint" + points.Count))
			points.Add(t);
		checkpoints = points.ToArray();
		Transform startA = area.Find("StartA");
		Transform startB = area.Find("StartB");
		bool oneTeam = MultiplayerConfig.IsPlayersInOneTeamGameType(cfg.gameType);
		int[] inTeam = new int[2];
		MultiplayerPlayer[] players = game.GetAllPlayersOnStart();
		for (int i = 0; i < players.Length; i++)
		{
			bool a = oneTeam || players[i].team == MultiplayerTeam.TeamA;
			SpawnPlayer(i, players[i], a ? startA : startB, a ? startB : startA, inTeam[a ? 0 : 1]++);
		}
		int[] ai = game.GetAIShipTypes();
		for (int i = 0; i < ai.Length; i++)
			SpawnAI(100 + i, ai[i], startB, startA, i);
		if (cfg.gameType == eMultiGameType.eMultiGameTypeRacing && cfg.racingAmmoDrops)
			for (int i = 0; i < checkpoints.Length; i++)
			{
				CargoPickup c = ((GameObject)Instantiate(CargoPickup.Prefab(), checkpoints[i].position + checkpoints[i].right * 20, Quaternion.identity)).GetComponent<CargoPickup>();
				c.InitCargo(eCargo.ball, ammoDropAmount);
				c.InitMultiplayer(false, i);
			}
		startTime = Time.time;
		Ship.SetImmune(false);
	}

	// Ships stand 40 apart at their side's start, bows toward the other side; a game without
	// mortars takes them off.
	protected virtual void Place(Manifest m, Transform start, Transform toward, int index)
	{
		Vector3 pos = start.position + start.right * 40 * index;
		m.SpawnShip(pos, Quaternion.LookRotation(toward.position - start.position).eulerAngles.y);
		if (!game.GetGameConfig().useMortars)
			foreach (Mortar mortar in m.ship.GetComponentsInChildren<Mortar>(true))
				Destroy(mortar.gameObject);
	}

	// The local player sails his own ship; the others' are built from their manifests.
	protected virtual void SpawnPlayer(int id, MultiplayerPlayer p, Transform start, Transform toward, int index)
	{
		bool local = p == game.GetLocalPlayer();
		if (p.selectedShips.Count == 0 || string.IsNullOrEmpty(p.selectedShips[0].save))
			return;
		Manifest m = local ? Player.FindManifestByUID(p.selectedShips[0].uid) : new Manifest();
		if (m == null)
			return;
		if (!local)
			m.LoadFromString(p.selectedShips[0].save);
		Place(m, start, toward, index);
		m.ship.SetParty(local ? eParty.player : p.party);
		m.ship.multiplayerClient = !local;
		game.SetShip(id, m.ship);
		if (local)
			ShipControl.SelectShip(m.ship);
	}

	// The host sails the AI ships.
	protected virtual void SpawnAI(int id, int type, Transform start, Transform toward, int index)
	{
		Manifest m = new Manifest();
		m.Init(eManifest.ship, type);
		Place(m, start, toward, index);
		m.ship.SetParty(Party.netAIparties[0]);
		if (game.IsServer())
		{
			m.hold.FillMilitary();
			m.ship.SetBehaviour(eAI.attack);
		}
		else
			m.ship.multiplayerAI = true;
		game.SetShip(id, m.ship);
	}

	protected virtual bool Afloat(int id)
	{
		Ship s = game.GetShip(id);
		return s && s.IsAlive() && s.party != eParty.whiteFlag;
	}

	public virtual void Update()
	{
		MultiplayerPlayer local = game ? game.GetLocalPlayer() : null;
		if (local == null)
			return;
		MultiplayerGameConfig cfg = game.GetGameConfig();
		if (cfg.gameType == eMultiGameType.eMultiGameTypeRacing)
			UpdateRacing(local, cfg);
		if (game.IsFinished())
			return;
		if (cfg.timeLimit > 0)
		{
			int left = Mathf.Max(0, Mathf.CeilToInt(cfg.timeLimit * 60 - (Time.time - startTime)));
			Mission_UI.ShowTimeLimit(true, (left / 60) + ":" + (left % 60).ToString("00"), left < 60);
			if (left == 0)
			{
				game.FinishMatch(false, true);
				return;
			}
		}
		if (cfg.gameType != eMultiGameType.eMultiGameTypeRacing)
			UpdateBattle(local, cfg);
	}

	// The local player's side has lost when none of its ships is afloat, and has won a moment
	// (MultiplayerConfig.delayedVictoryTime) after the last enemy went down.
	protected virtual void UpdateBattle(MultiplayerPlayer local, MultiplayerGameConfig cfg)
	{
		bool oneTeam = MultiplayerConfig.IsPlayersInOneTeamGameType(cfg.gameType);
		bool ours = false, enemies = false;
		foreach (MultiplayerPlayer p in game.GetAllPlayersOnStart())
			if (Afloat(p.controlledShipMultiplayerID))
			{
				if (oneTeam || p.team == local.team)
					ours = true;
				else
					enemies = true;
			}
		for (int i = 0; i < game.GetAIShipTypes().Length; i++)
			enemies |= Afloat(100 + i);
		if (!Afloat(local.controlledShipMultiplayerID) && ours && !local.lostShips)
		{
			local.lostShips = true;
			Mission_UI.MultiplayerLostShips();
		}
		if (!ours)
			game.FinishMatch(false, false);
		else if (enemies)
			victoryTime = 0;
		else if (victoryTime == 0)
			victoryTime = Time.time + MultiplayerConfig.delayedVictoryTime;
		else if (Time.time > victoryTime)
			game.FinishMatch(true, false);
	}

	protected virtual void UpdateRacing(MultiplayerPlayer local, MultiplayerGameConfig cfg)
	{
		Ship s = game.GetShip(local.controlledShipMultiplayerID);
		if (s && s.IsAlive() && local.racingFinishPlaceLocal == 0 && checkpoints.Length > 1)
		{
			int next = (local.racingCheckpointIndex + 1) % checkpoints.Length;
			Vector3 to = checkpoints[next].position - s.transform.position;
			to.y = 0;
			if (to.magnitude < checkpointRange)
			{
				if (next == 0 && local.racingCheckpointIndex >= 0)
					local.racingCheckpointLaps++;
				local.racingCheckpointIndex = next;
				game.OnLocalRacingProgress();
				if (local.racingCheckpointLaps >= cfg.racingLaps)
					game.OnLocalFinishedRacing();
			}
		}
		Mission_UI.ShowRacingInfo(local.racingFinishPlace == 0, Trl.GetFormat("tNetRacingLapFormat", Mathf.Min(local.racingCheckpointLaps + 1, cfg.racingLaps).ToString(), cfg.racingLaps.ToString()));
		Mission_UI.ShowRacingScore(true, Trl.Get("tNetLeaderboardNameRacing"), GetRacingScore(cfg));
		// The finish window comes back for the watching player when the race is over.
		if (observing && GetOtherPlayerNotFinishedRacing(false) == null)
		{
			observing = false;
			Mission_UI.GetMultiplayerFinishMissionWindow().SetActive(true);
		}
	}

	/// <summary>
	/// The racers in their order: those who finished by their places, then by laps and checkpoints.
	/// </summary>
	public virtual string GetRacingScore(MultiplayerGameConfig cfg)
	{
		MultiplayerPlayer[] order = game.GetAllPlayersOnStart().OrderBy(p => p.racingFinishPlace > 0 ? p.racingFinishPlace : int.MaxValue)
			.ThenByDescending(p => p.racingCheckpointLaps).ThenByDescending(p => p.racingCheckpointIndex).ToArray();
		string score = string.Empty;
		for (int i = 0; i < order.Length; i++)
		{
			order[i].racingCheckpointPlace = i + 1;
			score += (i > 0 ? "\n" : string.Empty) + (i + 1) + ". " + MultiplayerGame.GetNameWithClan(order[i])
				+ (order[i].racingFinishPlace > 0 ? string.Empty : "  " + Mathf.Min(order[i].racingCheckpointLaps + 1, cfg.racingLaps) + "/" + cfg.racingLaps);
		}
		return score;
	}

	/// <summary>
	/// A player still racing (includeLocalPlayer: the local player too), or null.
	/// </summary>
	public virtual MultiplayerPlayer GetOtherPlayerNotFinishedRacing(bool includeLocalPlayer)
	{
		foreach (MultiplayerPlayer p in game.GetPlayers())
			if ((includeLocalPlayer || p != game.GetLocalPlayer()) && p.racingFinishPlace == 0 && Afloat(p.controlledShipMultiplayerID))
				return p;
		return null;
	}

	/// <summary>
	/// The local player finished and stays to watch the others race.
	/// </summary>
	public virtual void SwitchFinishedPlayerToObserver()
	{
		game.SetLocalPlayerObserver();
		observing = true;
		Mission_UI.GetMultiplayerFinishMissionWindow().SetActive(false);
	}
}
