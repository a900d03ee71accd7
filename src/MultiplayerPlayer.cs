/*
 * Holds one networked participant's state: identity and clan, team and party, chosen ships,
 * readiness, random values, pause and packet counters, match results, revenge flags, allowed-area
 * timing and racing progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MultiplayerPlayer
{				
	public int networkNum;				
	public string name;
	public uint clanId;
	public string clanTag;
	public uint accountUID;
	public string publicIP;
	public MultiplayerTeam team;		
	public int requestChangeTeam;
	public eParty party;	
	public List<MultiplayerShipInfo> selectedShips;
	public bool isReady;	
	public uint initHoldRand;
	public uint holdRand;			
	public int startingLevel;
	public bool isPaused;
	public int lastPlayerPositionPacketNum;
	public int lastAIPositionPacketNum;
	// Results
	public bool lostShips;
	public bool defeat;
	public bool victory;
	public bool draw;
	public int controlledShipMultiplayerID;
	public bool isDetectedCheating;
	// Revenge
	public bool requestingRevenge;
	public bool readyStartRevenge;	
	public DateTime startTimeOutsideAllowedArea;
	public float lastSendOutsideAllowedAreaTime;
	// Racing
	public int racingCheckpointIndex;
	public int racingCheckpointLaps;
	public int racingCheckpointPlace;
	public int racingFinishPlaceLocal;
	public int racingFinishPlace;
	
	public MultiplayerPlayer()
	{
		name = string.Empty;
		clanTag = string.Empty;
		publicIP = string.Empty;
		// A value of -1 marks the team change request, controlled ship ID and racing checkpoint
		// index as unset.
		requestChangeTeam = -1;
		party = eParty.netPlayer1;
		// The ship list is created here, so a newly built player never has a null list.
		selectedShips = new List<MultiplayerShipInfo>();
		controlledShipMultiplayerID = -1;
		// DateTime.MinValue serves as the unset time for leaving the allowed area.
		startTimeOutsideAllowedArea = DateTime.MinValue;
		racingCheckpointIndex = -1;
	}
}
