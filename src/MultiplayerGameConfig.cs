/*
 * Holds the settings of a multiplayer match (map, hour, storm, player count, game type, time limit
 * and racing options) together with the local player's ship, name and clan. Copy overwrites every
 * field from another config, so one config can be duplicated without sharing its ship object.
 */
using System;
using UnityEngine;


[Serializable]
public class MultiplayerGameConfig
{	
	
	
	public MultiplayerShipInfo localPlayerShip;
	public string localPlayerName;
	public uint localPlayerClanId;
	public string localPlayerClanTag;
		
	public int map;
	public int hour;
	public bool allowStorm;
	public int playersCount;
	public eMultiGameType gameType;
	public bool onlyLANSession;
	public bool reservedGame;
	public int timeLimit;
	public bool clansOnlyGame;
	public bool useMortars;
	public bool speed2x;
	// Racing
	public int racingLaps;
	public bool racingAmmoDrops;

	public MultiplayerGameConfig()
	{
		localPlayerName = string.Empty;
		localPlayerClanTag = string.Empty;
		// The start hour defaults to 12 while the other numbers stay 0, and the name strings start
		// empty rather than null.
		hour = 12;
	}
	
	/// <summary>
	/// The source config must not be null, because its fields are read without a check.
	/// </summary>
	public virtual void Copy( MultiplayerGameConfig config )
	{
		// A new ship object is built from the source's four fields, so later edits to either
		// config's ship leave the other untouched; a null source ship clears this config's ship.
		if ( config.localPlayerShip != null )
		{
			localPlayerShip = new MultiplayerShipInfo();
			localPlayerShip.id = config.localPlayerShip.id;
			localPlayerShip.localIndex = config.localPlayerShip.localIndex;
			localPlayerShip.uid = config.localPlayerShip.uid;
			localPlayerShip.save = config.localPlayerShip.save;
		}
		else
		{
			localPlayerShip = null;
		}
		
		localPlayerName = config.localPlayerName;
		localPlayerClanId = config.localPlayerClanId;
		localPlayerClanTag = config.localPlayerClanTag;				
		map = config.map;
		hour = config.hour;
		allowStorm = config.allowStorm;		
		playersCount = config.playersCount;
		gameType = config.gameType;
		onlyLANSession = config.onlyLANSession;
		reservedGame = config.reservedGame;
		timeLimit = config.timeLimit;
		clansOnlyGame = config.clansOnlyGame;
		useMortars = config.useMortars;
		speed2x = config.speed2x;
		// Racing
		racingLaps = config.racingLaps;
		racingAmmoDrops = config.racingAmmoDrops;
	}
	
}
