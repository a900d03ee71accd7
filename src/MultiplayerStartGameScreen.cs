/*
 * Builds and edits the MultiplayerGameConfig used to quick-start or create a multiplayer game. The
 * first InitGameConfig creates the config from PlayerPrefs, keeping each stored value only if it
 * appears in the matching MultiplayerConfig list and using a default otherwise. It also picks a
 * map and hour and resolves the local ship; later calls only reapply mode rules and re-roll the
 * hour. Each scroll or switch handler changes gameConfig and then calls UpdateItemsFromGameConfig
 * to redraw the labels and checkboxes. One checkbox means clans-only in PvP and ammo drops in
 * racing, and the last* fields remember both choices. OnStartGame saves the settings and hands a
 * copy to the session.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiplayerStartGameScreen : MonoBehaviour
{
	public MultiplayerSession session;

	public GameObject selectedShipButton;

	public TextMesh selectedShipName;

	public GameObject playersCntPrev;

	public GameObject playersCntNext;

	public TextMesh playersCntValue;

	public GameObject gameTypePrev;

	public GameObject gameTypeNext;

	public TextMesh gameTypeValue;

	public GameObject timeLimitPrev;

	public GameObject timeLimitNext;

	public TextMesh timeLimitValue;

	public TextMesh timeLimitLabel;

	public CloudSave_Checkbox lanOnlyCheckbox;

	public CloudSave_Checkbox reservedCheckbox;

	public CloudSave_Checkbox clansOnlyGameCheckbox;

	public TextMesh clansOnlyGameCheckboxText;

	public CloudSave_Checkbox useMortarsCheckbox;

	public CloudSave_Checkbox speed2xCheckbox;

	public TextMesh startButtonText;

	/// <summary>
	/// Created by the first InitGameConfig and then kept, so edits survive while the screen is
	/// disabled and enabled again.
	/// </summary>
	protected MultiplayerGameConfig gameConfig;

	/// <summary>
	/// Remembered clans-only choice, kept while other game types hide the checkbox and saved
	/// instead of gameConfig's value.
	/// </summary>
	protected bool lastClansOnlyGame;

	/// <summary>
	/// Index shared by MultiplayerConfig.racingMaps and racingLaps, which are always read together.
	/// </summary>
	protected int lastRacingMapIndex;

	/// <summary>
	/// Remembered ammo-drop choice, kept across switches away from racing.
	/// </summary>
	protected bool lastRacingAmmoDrops;

	/// <summary>
	/// Display name of the selected ship; empty when no ship is available.
	/// </summary>
	protected string shipName = string.Empty;

	public virtual void Start()
	{
		// Unity runs OnEnable before Start, so this call only reapplies the mode rules and
		// re-rolls the hour on the existing config.
		InitGameConfig();
	}

	public virtual void OnEnable()
	{
		InitGameConfig();
		UpdateItemsFromGameConfig();
		// Quick start offers LAN-only but forces the reserved and clans-only settings off.
		if (session.IsCurrQuickStartGameMode())
		{
			startButtonText.text = Trl.Get("tNetStartGame");
			lanOnlyCheckbox.gameObject.SetActive(value: true);
			reservedCheckbox.gameObject.SetActive(value: false);
			reservedCheckbox.isChecked = false;
			gameConfig.reservedGame = false;
			clansOnlyGameCheckbox.gameObject.SetActive(value: false);
			clansOnlyGameCheckbox.isChecked = false;
			gameConfig.clansOnlyGame = false;
			return;
		}
		// Creating a session does the opposite: LAN-only is forced off and reserved is offered.
		startButtonText.text = Trl.Get("tNetCreateSession");
		lanOnlyCheckbox.gameObject.SetActive(value: false);
		lanOnlyCheckbox.isChecked = false;
		gameConfig.onlyLANSession = false;
		reservedCheckbox.gameObject.SetActive(value: true);
		// Clans-only is offered only in PvP and only when the player belongs to a clan (non-zero
		// clan id).
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypePvP && CloudSave_UserSession.logged_clan_id != 0)
		{
			clansOnlyGameCheckbox.gameObject.SetActive(value: true);
			clansOnlyGameCheckboxText.text = Trl.Get("tNetClanOnlyGameSetting");
			clansOnlyGameCheckbox.isChecked = lastClansOnlyGame;
			gameConfig.clansOnlyGame = lastClansOnlyGame;
		}
		else if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			// In racing the same checkbox is relabelled and drives ammo drops instead.
			gameConfig.clansOnlyGame = false;
			clansOnlyGameCheckbox.gameObject.SetActive(value: true);
			clansOnlyGameCheckboxText.text = Trl.Get("tNetRacingAmmoDropsSetting");
			clansOnlyGameCheckbox.isChecked = lastRacingAmmoDrops;
			gameConfig.racingAmmoDrops = lastRacingAmmoDrops;
		}
		else
		{
			clansOnlyGameCheckbox.gameObject.SetActive(value: false);
			clansOnlyGameCheckbox.isChecked = false;
			gameConfig.clansOnlyGame = false;
		}
	}

	public virtual void Update()
	{
	}

	public virtual void InitGameConfigHour()
	{
		// Integer Random.Range excludes its maximum, so half the time the hour is 8 to 19 and
		// otherwise 0 to 23; storms get a 1-in-4 chance.
		if (UnityEngine.Random.Range(0, 2) > 0)
		{
			gameConfig.hour = UnityEngine.Random.Range(8, 20);
		}
		else
		{
			gameConfig.hour = UnityEngine.Random.Range(0, 24);
		}
		gameConfig.allowStorm = UnityEngine.Random.Range(0, 4) == 0;
	}

	public virtual void InitGameConfig()
	{
		// Keeps the player's edits and only enforces the rules of the current mode.
		if (gameConfig != null)
		{
			if (!session.IsCurrQuickStartGameMode())
			{
				gameConfig.onlyLANSession = false;
			}
			if (session.IsCurrQuickStartGameMode())
			{
				gameConfig.reservedGame = false;
				gameConfig.clansOnlyGame = false;
			}
			InitGameConfigHour();
			return;
		}
		gameConfig = new MultiplayerGameConfig();
		gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
		gameConfig.localPlayerClanId = CloudSave_UserSession.logged_clan_id;
		gameConfig.localPlayerClanTag = CloudSave_UserSession.logged_clan_tag;
		// A negative useTestMap means a random map; the +1 makes maxMap itself reachable.
		if (MultiplayerConfig.useTestMap >= 0)
		{
			gameConfig.map = MultiplayerConfig.useTestMap;
		}
		else
		{
			gameConfig.map = UnityEngine.Random.Range(MultiplayerConfig.minMap, MultiplayerConfig.maxMap + 1);
		}
		InitGameConfigHour();
		int index;
		if (PlayerPrefs.HasKey("NetConfig_GameType"))
		{
			gameConfig.gameType = (eMultiGameType)PlayerPrefs.GetInt("NetConfig_GameType");
			// Linear search; a stored type that is no longer in gameTypes leaves index at Length
			// and falls back to the default.
			for (index = 0; index < MultiplayerConfig.gameTypes.Length && gameConfig.gameType != MultiplayerConfig.gameTypes[index]; index++)
			{
			}
			if (index >= MultiplayerConfig.gameTypes.Length)
			{
				gameConfig.gameType = MultiplayerConfig.defaultGameType;
			}
		}
		else
		{
			gameConfig.gameType = MultiplayerConfig.defaultGameType;
		}
		if (PlayerPrefs.HasKey("NetConfig_PlayersCount"))
		{
			gameConfig.playersCount = PlayerPrefs.GetInt("NetConfig_PlayersCount");
			// Checked against the list for the game type chosen above, so it must come after the
			// game type.
			for (index = 0; index < MultiplayerConfig.GetPlayersCount(gameConfig.gameType).Length && gameConfig.playersCount != MultiplayerConfig.GetPlayersCount(gameConfig.gameType)[index]; index++)
			{
			}
			if (index >= MultiplayerConfig.GetPlayersCount(gameConfig.gameType).Length)
			{
				gameConfig.playersCount = MultiplayerConfig.defaultPlayersCount;
			}
		}
		else
		{
			gameConfig.playersCount = MultiplayerConfig.defaultPlayersCount;
		}
		if (PlayerPrefs.HasKey("NetConfig_TimeLimit"))
		{
			gameConfig.timeLimit = PlayerPrefs.GetInt("NetConfig_TimeLimit");
			for (index = 0; index < MultiplayerConfig.timeLimits.Length && gameConfig.timeLimit != MultiplayerConfig.timeLimits[index]; index++)
			{
			}
			if (index >= MultiplayerConfig.timeLimits.Length)
			{
				gameConfig.timeLimit = MultiplayerConfig.defaultTimeLimit;
			}
		}
		else
		{
			gameConfig.timeLimit = MultiplayerConfig.defaultTimeLimit;
		}
		// LAN-only is restored only in quick start and reserved only when creating a session;
		// otherwise each is forced off.
		if (session.IsCurrQuickStartGameMode() && PlayerPrefs.HasKey("NetConfig_OnlyLANSession"))
		{
			gameConfig.onlyLANSession = PlayerPrefs.GetInt("NetConfig_OnlyLANSession") != 0;
		}
		else
		{
			gameConfig.onlyLANSession = false;
		}
		if (!session.IsCurrQuickStartGameMode() && PlayerPrefs.HasKey("NetConfig_ReservedGame"))
		{
			gameConfig.reservedGame = PlayerPrefs.GetInt("NetConfig_ReservedGame") != 0;
		}
		else
		{
			gameConfig.reservedGame = false;
		}
		if (PlayerPrefs.HasKey("NetConfig_ClansOnlyGame"))
		{
			lastClansOnlyGame = PlayerPrefs.GetInt("NetConfig_ClansOnlyGame") != 0;
		}
		else
		{
			lastClansOnlyGame = false;
		}
		if (!session.IsCurrQuickStartGameMode() && gameConfig.gameType == eMultiGameType.eMultiGameTypePvP)
		{
			gameConfig.clansOnlyGame = lastClansOnlyGame;
		}
		else
		{
			gameConfig.clansOnlyGame = false;
		}
		if (PlayerPrefs.HasKey("NetConfig_UseMortars"))
		{
			gameConfig.useMortars = PlayerPrefs.GetInt("NetConfig_UseMortars") != 0;
		}
		else
		{
			// With no stored value, mortars default to on.
			gameConfig.useMortars = true;
		}
		if (PlayerPrefs.HasKey("NetConfig_Speed2x"))
		{
			gameConfig.speed2x = PlayerPrefs.GetInt("NetConfig_Speed2x") != 0;
		}
		else
		{
			gameConfig.speed2x = false;
		}
		if (PlayerPrefs.HasKey("NetConfig_RacingAmmoDrops"))
		{
			gameConfig.racingAmmoDrops = PlayerPrefs.GetInt("NetConfig_RacingAmmoDrops") != 0;
		}
		else
		{
			gameConfig.racingAmmoDrops = false;
		}
		// Snapshot so a later non-racing edit cannot lose the racing choice.
		lastRacingAmmoDrops = gameConfig.racingAmmoDrops;
		if (PlayerPrefs.HasKey("NetConfig_RacingMapIndex"))
		{
			lastRacingMapIndex = PlayerPrefs.GetInt("NetConfig_RacingMapIndex");
		}
		else
		{
			lastRacingMapIndex = 0;
		}
		// Keeps a stored index inside racingMaps; for example, a stored 5 with three maps becomes
		// 2.
		lastRacingMapIndex = Mathf.Clamp(lastRacingMapIndex, 0, MultiplayerConfig.racingMaps.Length - 1);
		// Racing replaces the random map with the remembered track and its lap count.
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			gameConfig.map = MultiplayerConfig.racingMaps[lastRacingMapIndex];
			gameConfig.racingLaps = MultiplayerConfig.racingLaps[lastRacingMapIndex];
			gameConfig.racingAmmoDrops = lastRacingAmmoDrops;
		}
		// When nobody is logged in, a translated default name is used instead.
		if (CloudSave_UserSession.logged_player_name.Length > 0)
		{
			gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
		}
		else
		{
			gameConfig.localPlayerName = Trl.Get("tNetDefaultPlayerName");
		}
		gameConfig.localPlayerClanId = CloudSave_UserSession.logged_clan_id;
		gameConfig.localPlayerClanTag = CloudSave_UserSession.logged_clan_tag;
		gameConfig.localPlayerShip = new MultiplayerShipInfo();
		// Ship choice: the stored uid if that ship is still available, otherwise the first active
		// ship, otherwise the first ship, otherwise none.
		Manifest[] shipsManifestsAvailableForMultiplayer = Player.GetShipsManifestsAvailableForMultiplayer();
		int storedShipUID = -1;
		int shipIndex = -1;
		if (PlayerPrefs.HasKey("NetConfig_SelectedShip"))
		{
			storedShipUID = PlayerPrefs.GetInt("NetConfig_SelectedShip");
			for (index = 0; index < shipsManifestsAvailableForMultiplayer.Length; index++)
			{
				if (shipsManifestsAvailableForMultiplayer[index].uid == storedShipUID)
				{
					shipIndex = index;
					break;
				}
			}
		}
		if (shipIndex < 0)
		{
			// The first pass sets shipIndex to 0 as a fallback, and an active ship overrides it;
			// for [A, B(active), C] this gives 1, and with none active it gives 0.
			for (index = 0; index < shipsManifestsAvailableForMultiplayer.Length; index++)
			{
				if (shipIndex < 0)
				{
					shipIndex = index;
				}
				if (shipsManifestsAvailableForMultiplayer[index].activeShip)
				{
					shipIndex = index;
					break;
				}
			}
		}
		if (shipIndex >= 0)
		{
			Manifest manifest = shipsManifestsAvailableForMultiplayer[shipIndex];
			gameConfig.localPlayerShip.id = manifest.typeID;
			gameConfig.localPlayerShip.localIndex = shipIndex;
			gameConfig.localPlayerShip.uid = manifest.uid;
			gameConfig.localPlayerShip.save = manifest.GetSaveString();
			shipName = manifest.myName;
		}
		else
		{
			// A uid of -1 marks that no ship is available, and UpdateItemsFromGameConfig then
			// shows an empty ship name.
			gameConfig.localPlayerShip.uid = -1;
			shipName = string.Empty;
		}
	}

	/// <summary>
	/// Saves the remembered clans-only and ammo-drop choices rather than gameConfig's, because
	/// gameConfig forces those off for types that hide them.
	/// </summary>
	public virtual void StoreSelectedShip()
	{
		if (gameConfig != null)
		{
			PlayerPrefs.SetInt("NetConfig_PlayersCount", gameConfig.playersCount);
			PlayerPrefs.SetInt("NetConfig_GameType", (int)gameConfig.gameType);
			PlayerPrefs.SetInt("NetConfig_TimeLimit", gameConfig.timeLimit);
			PlayerPrefs.SetInt("NetConfig_OnlyLANSession", (!gameConfig.onlyLANSession) ? 0 : 1);
			PlayerPrefs.SetInt("NetConfig_ReservedGame", (!gameConfig.reservedGame) ? 0 : 1);
			PlayerPrefs.SetInt("NetConfig_ClansOnlyGame", (!lastClansOnlyGame) ? 0 : 1);
			PlayerPrefs.SetInt("NetConfig_UseMortars", (!gameConfig.useMortars) ? 0 : 1);
			PlayerPrefs.SetInt("NetConfig_Speed2x", (!gameConfig.speed2x) ? 0 : 1);
			PlayerPrefs.SetInt("NetConfig_RacingMapIndex", lastRacingMapIndex);
			PlayerPrefs.SetInt("NetConfig_RacingAmmoDrops", (!lastRacingAmmoDrops) ? 0 : 1);
			// The ship is saved only for a positive uid, together with a per-tier uid and a local
			// timestamp in the sortable "s" format.
			if (gameConfig.localPlayerShip != null && gameConfig.localPlayerShip.uid > 0)
			{
				PlayerPrefs.SetInt("NetConfig_SelectedShip", gameConfig.localPlayerShip.uid);
				int sessionTier = MultiplayerSession.GetSessionTier(gameConfig.localPlayerShip.id);
				PlayerPrefs.SetInt("NetConfig_SelectedShipUID_Tier" + sessionTier, gameConfig.localPlayerShip.uid);
				PlayerPrefs.SetString("NetConfig_SelectedShipDate_Tier" + sessionTier, DateTime.Now.ToString("s"));
			}
		}
	}

	public virtual void UpdateItemsFromGameConfig()
	{
		// A negative uid means no ship, so the label is blanked.
		if (gameConfig.localPlayerShip.uid < 0)
		{
			selectedShipName.text = string.Empty;
		}
		else
		{
			selectedShipName.text = shipName + " - " + Trl.Get("tShipType_" + Enum.GetName(typeof(eShipType), ShipData.Get(gameConfig.localPlayerShip.id).type));
		}
		// SendMessage is sent only while the screen is active.
		if (base.gameObject.activeSelf)
		{
			selectedShipName.gameObject.SendMessage("TextChanged");
		}
		// PvE shows human players plus AI ships, racing shows the plain count, and any other type
		// splits the count into two teams, e.g. 6 becomes 3 vs 3.
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypePvE)
		{
			playersCntValue.text = Trl.GetFormat("tNetPlayerCountFormat", gameConfig.playersCount, PlayerMulti.GetAIShipsCountForPlayersCount(gameConfig.gameType, gameConfig.playersCount));
		}
		else if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			playersCntValue.text = gameConfig.playersCount.ToString();
		}
		else
		{
			playersCntValue.text = Trl.GetFormat("tNetPlayerCountFormat", gameConfig.playersCount / 2, gameConfig.playersCount / 2);
		}
		gameTypeValue.text = Trl.Get("tNetGameType_" + Enum.GetName(typeof(eMultiGameType), gameConfig.gameType));
		// Racing reuses the time-limit row to show the map and lap count; OnStartGame sets the
		// racing time limit to 0.
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			timeLimitLabel.text = Trl.Get("tNetMapLabel");
			timeLimitLabel.gameObject.SendMessage("TextChanged");
			timeLimitValue.text = Trl.GetFormat("tNetMapNameRacing_" + gameConfig.map, gameConfig.racingLaps);
		}
		else
		{
			timeLimitLabel.text = Trl.Get("tNetTimeLimitLabel");
			timeLimitLabel.gameObject.SendMessage("TextChanged");
			// A time limit of 0 or less is shown as no limit.
			timeLimitValue.text = ((gameConfig.timeLimit > 0) ? Trl.GetFormat("tNetTimeLimitFormat", gameConfig.timeLimit) : Trl.Get("tNetTimeLimitNone"));
		}
		if (session.IsCurrQuickStartGameMode())
		{
			lanOnlyCheckbox.isChecked = gameConfig.onlyLANSession;
		}
		else
		{
			lanOnlyCheckbox.isChecked = false;
		}
		if (session.IsCurrQuickStartGameMode())
		{
			reservedCheckbox.isChecked = false;
		}
		else
		{
			reservedCheckbox.isChecked = gameConfig.reservedGame;
		}
		useMortarsCheckbox.isChecked = gameConfig.useMortars;
		speed2xCheckbox.isChecked = gameConfig.speed2x;
		// Matches OnEnable's rule, with an extra check that this is not a quick start.
		if (!session.IsCurrQuickStartGameMode() && gameConfig.gameType == eMultiGameType.eMultiGameTypePvP && CloudSave_UserSession.logged_clan_id != 0)
		{
			clansOnlyGameCheckbox.gameObject.SetActive(value: true);
			clansOnlyGameCheckboxText.text = Trl.Get("tNetClanOnlyGameSetting");
			clansOnlyGameCheckbox.isChecked = gameConfig.clansOnlyGame;
		}
		else if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			clansOnlyGameCheckbox.gameObject.SetActive(value: true);
			clansOnlyGameCheckboxText.text = Trl.Get("tNetRacingAmmoDropsSetting");
			clansOnlyGameCheckbox.isChecked = gameConfig.racingAmmoDrops;
			gameConfig.clansOnlyGame = false;
		}
		else
		{
			clansOnlyGameCheckbox.gameObject.SetActive(value: false);
			clansOnlyGameCheckbox.isChecked = false;
			gameConfig.clansOnlyGame = false;
		}
	}

	public virtual void OnSelectShip()
	{
		session.OnSelectShip();
	}

	public virtual void OnSelectCargoShop()
	{
		session.OnSelectCargoShop(false);
	}

	public virtual bool IsShipSelected(int id, int localIndex)
	{
		// A ship matches only if both its type id and its list index are equal.
		if (id == gameConfig.localPlayerShip.id && localIndex == gameConfig.localPlayerShip.localIndex)
		{
			return true;
		}
		return false;
	}

	public virtual void SetSelectedShip(bool selected, Manifest m, int idx)
	{
		// Deselect events are ignored; only a selection replaces the ship.
		if (!selected)
		{
			return;
		}
		gameConfig.localPlayerShip.id = m.typeID;
		gameConfig.localPlayerShip.localIndex = idx;
		gameConfig.localPlayerShip.uid = m.uid;
		gameConfig.localPlayerShip.save = m.GetSaveString();
		shipName = m.myName;
		UpdateItemsFromGameConfig();
	}

	public virtual Manifest GetSelectedShipManifestForShop()
	{
		// A uid of 0 returns null without searching.
		if (gameConfig.localPlayerShip.uid != 0)
		{
			return Player.FindManifestByUID(gameConfig.localPlayerShip.uid);
		}
		return null;
	}

	public virtual void OnScrollPlayersCount(int dir)
	{
		int index;
		// Finds the current count, steps by dir and wraps around; with list [2,4,6,8] and count 8,
		// +1 wraps to 2. A count that is not in the list leaves index at Length, so -1 picks the
		// last entry and +1 picks the first.
		for (index = 0; index < MultiplayerConfig.GetPlayersCount(gameConfig.gameType).Length && gameConfig.playersCount != MultiplayerConfig.GetPlayersCount(gameConfig.gameType)[index]; index++)
		{
		}
		index += dir;
		if (index < 0)
		{
			index = MultiplayerConfig.GetPlayersCount(gameConfig.gameType).Length - 1;
		}
		if (index >= MultiplayerConfig.GetPlayersCount(gameConfig.gameType).Length)
		{
			index = 0;
		}
		gameConfig.playersCount = MultiplayerConfig.GetPlayersCount(gameConfig.gameType)[index];
		UpdateItemsFromGameConfig();
	}

	public virtual void OnScrollGameType(int dir)
	{
		int index;
		for (index = 0; index < MultiplayerConfig.gameTypes.Length && gameConfig.gameType != MultiplayerConfig.gameTypes[index]; index++)
		{
		}
		index += dir;
		if (index < 0)
		{
			index = MultiplayerConfig.gameTypes.Length - 1;
		}
		if (index >= MultiplayerConfig.gameTypes.Length)
		{
			index = 0;
		}
		gameConfig.gameType = MultiplayerConfig.gameTypes[index];
		// After a type change the count is kept if the new type allows it. Otherwise the last
		// listed count below it is used, or the default if none is lower; for example, 8 with
		// [2,4,6] becomes 6.
		int lowerPlayersCount = -1;
		for (index = 0; index < MultiplayerConfig.GetPlayersCount(gameConfig.gameType).Length; index++)
		{
			if (gameConfig.playersCount == MultiplayerConfig.GetPlayersCount(gameConfig.gameType)[index])
			{
				break;
			}
			if (gameConfig.playersCount > MultiplayerConfig.GetPlayersCount(gameConfig.gameType)[index])
			{
				lowerPlayersCount = MultiplayerConfig.GetPlayersCount(gameConfig.gameType)[index];
			}
		}
		if (index >= MultiplayerConfig.GetPlayersCount(gameConfig.gameType).Length)
		{
			if (lowerPlayersCount > 0)
			{
				gameConfig.playersCount = lowerPlayersCount;
			}
			else
			{
				gameConfig.playersCount = MultiplayerConfig.defaultPlayersCount;
			}
		}
		// Racing restores the remembered track, while other types get a test map or a new random
		// map.
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			lastRacingMapIndex = Mathf.Clamp(lastRacingMapIndex, 0, MultiplayerConfig.racingMaps.Length - 1);
			gameConfig.map = MultiplayerConfig.racingMaps[lastRacingMapIndex];
			gameConfig.racingLaps = MultiplayerConfig.racingLaps[lastRacingMapIndex];
			gameConfig.racingAmmoDrops = lastRacingAmmoDrops;
		}
		else if (MultiplayerConfig.useTestMap >= 0)
		{
			gameConfig.map = MultiplayerConfig.useTestMap;
		}
		else
		{
			gameConfig.map = UnityEngine.Random.Range(MultiplayerConfig.minMap, MultiplayerConfig.maxMap + 1);
		}
		UpdateItemsFromGameConfig();
	}

	public virtual void OnScrollTimeLimit(int dir)
	{
		// In racing the time-limit arrows cycle through the tracks with wrap-around, and the lap
		// count follows the track.
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			lastRacingMapIndex += dir;
			if (lastRacingMapIndex >= MultiplayerConfig.racingMaps.Length)
			{
				lastRacingMapIndex = 0;
			}
			if (lastRacingMapIndex < 0)
			{
				lastRacingMapIndex = MultiplayerConfig.racingMaps.Length - 1;
			}
			gameConfig.map = MultiplayerConfig.racingMaps[lastRacingMapIndex];
			gameConfig.racingLaps = MultiplayerConfig.racingLaps[lastRacingMapIndex];
		}
		else
		{
			int index;
			for (index = 0; index < MultiplayerConfig.timeLimits.Length && gameConfig.timeLimit != MultiplayerConfig.timeLimits[index]; index++)
			{
			}
			index += dir;
			if (index < 0)
			{
				index = MultiplayerConfig.timeLimits.Length - 1;
			}
			if (index >= MultiplayerConfig.timeLimits.Length)
			{
				index = 0;
			}
			gameConfig.timeLimit = MultiplayerConfig.timeLimits[index];
		}
		UpdateItemsFromGameConfig();
	}

	public virtual void OnSwitchLanOnlyGame(bool on)
	{
		gameConfig.onlyLANSession = on;
		UpdateItemsFromGameConfig();
	}

	public virtual void OnSwitchReservedGame(bool on)
	{
		gameConfig.reservedGame = on;
		UpdateItemsFromGameConfig();
	}

	public virtual void OnSwitchClansOnlyGame(bool on)
	{
		// The shared checkbox's meaning depends on the game type, so each meaning updates its own
		// remembered field.
		if (gameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			lastRacingAmmoDrops = on;
			gameConfig.racingAmmoDrops = lastRacingAmmoDrops;
		}
		else
		{
			lastClansOnlyGame = on;
			gameConfig.clansOnlyGame = lastClansOnlyGame;
		}
		UpdateItemsFromGameConfig();
	}

	public virtual void OnSwitchUseMortars(bool on)
	{
		gameConfig.useMortars = on;
		UpdateItemsFromGameConfig();
	}

	public virtual void OnSwitch2xSpeed(bool on)
	{
		gameConfig.speed2x = on;
		UpdateItemsFromGameConfig();
	}

	public virtual void OnStartGame()
	{
		// Settings are saved first, then the session gets its own config filled by Copy, with the
		// racing time limit set to 0.
		StoreSelectedShip();
		MultiplayerGameConfig multiplayerGameConfig = new MultiplayerGameConfig();
		multiplayerGameConfig.Copy(gameConfig);
		if (multiplayerGameConfig.gameType == eMultiGameType.eMultiGameTypeRacing)
		{
			multiplayerGameConfig.timeLimit = 0;
		}
		session.StartGame(multiplayerGameConfig);
	}

	public virtual void OnBack()
	{
		session.OnBackFromStartGameScreen();
	}
}
