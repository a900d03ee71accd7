using System.Collections.Generic;

using UnityEngine;

[System.Serializable] // mark this class as serializable so it apprears in the Inspector
public class MultiplayerManualLaunchSessionScreen : MonoBehaviour {
	public MultiplayerSession 		session;

	public TextMesh[] 				playersTexts; 		// array of TextMesh, that is displaying player texts (player numbers, names and ping)
	public TextMesh[] 				playersShipsTexts; 	// array of TextMesh, that is displaying player ship info (types of selected ships)
	public TextMesh[] 				playersPingTexts; 	// array of TextMesh, that is displaying player ping
	public GameObject[] 			playersTeamAButtons;// buttons to set team A for player
	public GameObject[] 			playersTeamBButtons;// buttons to set team B for player
	public GameObject[] 			playersKillButtons;	// buttons to remove players from session
	public GameObject 				startButton;		// start button (visible for server only)
	public CloudSave_Checkbox 		readyCheckbox;		// check-box to set local paler state to 'ready'
	
	public GameObject			 	buttonScrollPrev;
	public GameObject 				buttonScrollNext;
	public GameObject[] 			showChatButtonItems;// buttons to show chat for session
	
	public TextMesh 				gameInfoText;		// session info (game mode and player count)
	public TextMesh 				gameInfo2Text;		// additional session info (ships types info, when PvE mode is selected

	public GameObject				killPlayerConfirmWindow;
	public TextMesh				killPlayerConfirmText;
	public CloudSave_Checkbox		killPlayerBanCheckBox;	

	public Color					pingColorLow 		= new Color(0.0f, 0.7f, 0.0f); 	// color to display low ping values
	public Color					pingColorMedium 	= new Color(0.86f, 0.86f, 0.0f);// color to display medium ping values
	public Color					pingColorHigh 		= new Color(1.0f, 0.0f, 0.0f);	// color to display high ping values
	public GameObject				shopButton;
	
	protected float					notReadyBlinkTime 	= 3.0f;		// show red on 'not ready' items this time after Start button pressed
	protected bool					noTeamsMode 		= false;	// true when player can't change team (2 players game)
	protected int					firstVisibleIndex 	= 0;		// index in all-players-array for first visible player
	/// <summary>
	/// Built by UpdatePlayers; stays null until MultiplayerGame.instance exists, so scroll, kill
	/// and ping handlers must cope with that.
	/// </summary>
	protected MultiplayerPlayer[]	currPlayers; 					// players in current session, local player is always on first place
	
	protected float					blinkChatButtonTime = 0.0f; // how long need to wait before next change in the chat buttons blinking state [in sec.]
	protected float					blinkChatButtonCount= 0; // how many times chat buttons should blink
	
	protected int					killPlayerNetworkNum = 0; // playe number to remove from game session
	
	/// <summary>
	/// Read once in Awake; an RTT at or below this shows pingColorLow, up to pingDisplayMedium
	/// shows pingColorMedium, above that pingColorHigh.
	/// </summary>
	protected int					pingDisplayLow = 0; 	// low border for ping values for color changing
	protected int					pingDisplayMedium = 0;	// medium border for ping values for color changing
	
	protected float					lastUpdatePingTime;

	// Use this for initialization
	public virtual void Awake () {
		// get ping borders
		pingDisplayLow = GameConfig.GetConfigValueAsInt("MultiplayerPingDisplayLow");
		pingDisplayMedium = GameConfig.GetConfigValueAsInt("MultiplayerPingDisplayMedium");
	}
	
	public virtual void Start () {
		
	}

	public virtual void OnEnable() {
		// don't blink Chat buttons at start
		blinkChatButtonCount = 0;
		blinkChatButtonTime = 0;
		// Blinking may have been stopped half way with renderers hidden, so re-enabling every item
		// here keeps the chat buttons from staying invisible.
		for(int i=0; i<showChatButtonItems.Length; i++)
			showChatButtonItems[i].renderer.enabled = true;

		// check for 'no team' mode (2 players mode now)
		noTeamsMode = false;
		if(MultiplayerGame.instance && MultiplayerConfig.IsPlayersInOneTeamGameType(MultiplayerGame.instance.GetGameConfig().gameType)) 
			noTeamsMode = true;
		
		// Game info goes first; UpdatePlayers then builds currPlayers, which the once-a-second
		// ping refresh in Update needs.
		UpdateGameInfo();
		UpdatePlayers();
		lastUpdatePingTime = Time.time;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		StepBlinkChatButton ();
		
		// Ping text is refreshed at most once per second instead of every frame.
		if(Time.time - lastUpdatePingTime>1.0f)
		{
			lastUpdatePingTime = Time.time;
			UpdatePlayersPing ();
		}
	}
	
	// update description text with detailed game mode and player count info
	public virtual void UpdateGameInfo() {
		if(MultiplayerGame.instance) {
			string playersOrMap = null;
			if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvE)
				playersOrMap = Trl.GetFormat("tNetPlayerCountFormat",
				                        MultiplayerGame.instance.GetGameConfig().playersCount.ToString(),
				                        PlayerMulti.GetAIShipsCountForPlayersCount(MultiplayerGame.instance.GetGameConfig().gameType, MultiplayerGame.instance.GetGameConfig().playersCount).ToString());
			else if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing)
				playersOrMap = Trl.GetFormat("tNetMapNameRacing_"+MultiplayerGame.instance.GetGameConfig().map, MultiplayerGame.instance.GetGameConfig().racingLaps.ToString());
			else
				playersOrMap = Trl.GetFormat("tNetPlayerCountFormat",
				                        (MultiplayerGame.instance.GetGameConfig().playersCount/2).ToString(),
				                        (MultiplayerGame.instance.GetGameConfig().playersCount/2).ToString()); 
			gameInfoText.text = 
				Trl.Get("tNetGameType_"+System.Enum.GetName(typeof(eMultiGameType), MultiplayerGame.instance.GetGameConfig().gameType))+
				" - "+playersOrMap+" - "+
				Trl.Get("tNetPlayersCountLabel")+" "+MultiplayerGame.instance.GetPlayers().Count+"/"+
				MultiplayerGame.instance.GetGameConfig().playersCount+" - "+
				Trl.Get("tNetTimeLimitShortLabel")+" "+
				(MultiplayerGame.instance.GetGameConfig().timeLimit<=0?
				 Trl.Get("tNetTimeLimitNone"):
				 Trl.GetFormat("tNetTimeLimitFormat", MultiplayerGame.instance.GetGameConfig().timeLimit.ToString()));
			// The text component is told the text changed so it can update its layout.
			gameInfoText.gameObject.SendMessage("TextChanged");
			
			string info2Text = string.Empty;
			if(MultiplayerGame.instance.GetGameConfig().reservedGame || MultiplayerGame.instance.GetGameConfig().clansOnlyGame) {
				if(MultiplayerGame.instance.GetGameConfig().reservedGame)
					info2Text += Trl.Get("tNetHostReservedLabel");
				if(MultiplayerGame.instance.GetGameConfig().clansOnlyGame) {
					if(info2Text.Length>0)
						info2Text += ", ";
					info2Text += Trl.Get("tNetHostClansOnlyLabel");	
				}
			}
			
			// Each option label is joined with ", ", and the whole list is wrapped in " (...)"
			// only when it isn't empty.
			if(info2Text.Length>0)
				info2Text += ", ";
			if(MultiplayerGame.instance.GetGameConfig().useMortars)	
				info2Text += Trl.Get("tNetMortarsOnLabel");
			else
				info2Text += Trl.Get("tNetMortarsOffLabel");
			if(MultiplayerGame.instance.GetGameConfig().speed2x)	
			{
				if(info2Text.Length>0)
					info2Text += ", ";
				info2Text += Trl.Get("tNetSpeed2xOnLabel");
			}		
			if(MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeRacing) {
				if(info2Text.Length>0)
					info2Text += ", ";
				info2Text +=
					MultiplayerGame.instance.GetGameConfig().racingAmmoDrops?
						Trl.Get("tNetAmmoDropsOnLabel"):
						Trl.Get("tNetAmmoDropsOffLabel");
			}
			if(info2Text.Length>0)
				info2Text = " ("+info2Text+")";
			gameInfo2Text.text = info2Text;
			gameInfo2Text.gameObject.SendMessage("TextChanged");
		} else {
			gameInfoText.text = 	string.Empty;
			gameInfo2Text.text =	string.Empty;
		}
	}

	// update session players info.
	public virtual void UpdatePlayers() {
		// update display text
		int			i;
		int			idxLine			= 0;
		int			visIndex 		= 0;
		MultiplayerPlayer	networkPlayer 	= null;
		// get displayed items texts form game expert
		// on this step append local player info
		idxLine = 0;
		if(MultiplayerGame.instance) {
			// get max visible players index
			if(firstVisibleIndex + playersTexts.Length > MultiplayerGame.instance.GetPlayers().Count)
				firstVisibleIndex = Mathf.Max(MultiplayerGame.instance.GetPlayers().Count-playersTexts.Length, 0);
			
			// try to set local player on first position in players list
			currPlayers = new MultiplayerPlayer[MultiplayerGame.instance.GetPlayers().Count];
			// First pass puts the local player at index 0; the second pass appends everyone else
			// in game order. If the local player isn't found, index 0 holds another player and
			// networkPlayer stays null.
			for(i=0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
				if(MultiplayerGame.instance.GetPlayers()[i].networkNum == MultiplayerGame.instance.LocalPlayerNum()) {
					networkPlayer = MultiplayerGame.instance.GetPlayers()[i];
					currPlayers[visIndex] = MultiplayerGame.instance.GetPlayers()[i];
					visIndex ++;
					break;
				}
			for(i=0; i < MultiplayerGame.instance.GetPlayers().Count; i++)
				if(MultiplayerGame.instance.GetPlayers()[i].networkNum != MultiplayerGame.instance.LocalPlayerNum()) {
					currPlayers[visIndex] = MultiplayerGame.instance.GetPlayers()[i];
					visIndex ++;
				}
			
			visIndex = firstVisibleIndex;
			for(i=visIndex; i < currPlayers.Length; i++) {
				UpdatePlayer(idxLine, currPlayers[i]);
				idxLine ++;
				visIndex ++;
				if(idxLine>=playersTexts.Length)
					break;
			}	
		}
		// Rows left over after the visible players are hidden.
		for(; idxLine < playersTexts.Length; idxLine ++) {
			UpdatePlayer(idxLine, null);
		}
		// update ready button state according to player state
		if(networkPlayer!=null) {
			// The checkbox follows the networked ready state, and the shop button is only shown
			// while not ready.
			readyCheckbox.isChecked = networkPlayer.isReady;
		}
		if(shopButton) shopButton.SetActive(!readyCheckbox.isChecked);
		// show / hide start button depending on server or client mode
		if(MultiplayerGame.instance)
			startButton.gameObject.SetActive(MultiplayerGame.instance.IsServer());
		
		buttonScrollPrev.SetActive(firstVisibleIndex>0);
		// Next is shown only while players remain below the last visible row.
		buttonScrollNext.SetActive(currPlayers != null && firstVisibleIndex+playersTexts.Length < currPlayers.Length);
	}
	
	public virtual void UpdatePlayersPing() {
		if(!MultiplayerGame.instance || currPlayers==null)
			return;

		int i = firstVisibleIndex;
		int idxLine = 0;
		for(int visIndex = i; visIndex < currPlayers.Length; visIndex ++) {
			UpdatePlayerPing(currPlayers[visIndex], idxLine);
			idxLine ++;
			i ++;
			if(idxLine>=playersTexts.Length)
				break;
		}	

	}
	
	// text display lines - update player row text and visibility
	public virtual void UpdatePlayer(int idxLine, MultiplayerPlayer player) {
		if(!MultiplayerGame.instance || player==null) { // no player at this place
			playersTexts[idxLine].gameObject.SetActive(false);
			playersShipsTexts[idxLine].gameObject.SetActive(false);
			playersPingTexts[idxLine].gameObject.SetActive(false);
			playersTeamAButtons[idxLine].SetActive(false);
			playersTeamBButtons[idxLine].SetActive(false);
			playersKillButtons[idxLine].SetActive(false);
		} else {
			// fill player data text
			playersTexts[idxLine].gameObject.SetActive(true);
			playersTexts[idxLine].text = 
				MultiplayerGame.GetNameWithClan(player);
			if(player.isReady)
				playersTexts[idxLine].text = playersTexts[idxLine].text + " " + Trl.Get ("tNetPlayerInfoReady");//"Ready"
			
			// fill player ships info
			playersShipsTexts[idxLine].gameObject.SetActive(true);
			playersShipsTexts[idxLine].text = Trl.Get("tNetPlayerInfoShipsLabel")+ " "; // "Ships: "
			
			List<MultiplayerShipInfo>	shipsInfo 	= new List<MultiplayerShipInfo>();
			List<int>					shipsCount	= new List<int>();
			int i;
			// Groups duplicate ship ids so three of the same ship show as "3x Type - Tier" rather
			// than three entries.
			for(i=0; i<player.selectedShips.Count; i++) {
				int idx;
				for(idx=0; idx<shipsInfo.Count; idx++)
					if(shipsInfo[idx].id == player.selectedShips[i].id) {
						shipsCount[idx] = shipsCount[idx] + 1;						
						break;
					}
				if(idx>=shipsInfo.Count) {
					shipsInfo.Add(player.selectedShips[i]);
					shipsCount.Add(1);
				}
			}
			
			for(i=0; i<shipsInfo.Count;i++) {
				if(i>0) playersShipsTexts[idxLine].text = playersShipsTexts[idxLine].text + ", ";
				if(shipsCount[i]>1) playersShipsTexts[idxLine].text = playersShipsTexts[idxLine].text + shipsCount[i]+"x ";
				playersShipsTexts[idxLine].text = 
					playersShipsTexts[idxLine].text + 
					Trl.Get("tShipType_"+System.Enum.GetName(typeof(eShipType), ShipData.Get(shipsInfo[i].id).type))+ 
					" - "+Trl.GetFormat("tNetTierInfoFormat", ShipData.GetTierName(ShipData.GetTierFromTypeID(shipsInfo[i].id)));
				if(MultiplayerSession.IsCivilTier(shipsInfo[i].id))
					playersShipsTexts[idxLine].text = playersShipsTexts[idxLine].text + " " + Trl.Get("tNetCivilShipLabel");
			}
			if(player.selectedShips.Count==0)
				playersShipsTexts[idxLine].text = playersShipsTexts[idxLine].text + Trl.Get("tNetShipsSelectingInfo");
			
			// fill player ping info
			playersPingTexts[idxLine].gameObject.SetActive(true);
			UpdatePlayerPing(player, idxLine);
			
			// enable team change button for host only when more than 2 players
			if(MultiplayerGame.instance.GetGameConfig().playersCount == 2 || 
			   (!MultiplayerGame.instance.IsServer() && player.networkNum!=MultiplayerGame.instance.LocalPlayerNum())) {
				playersTeamAButtons[idxLine].SetActive(true);
				playersTeamBButtons[idxLine].SetActive(true);
				playersTeamAButtons[idxLine].SendMessage("SetEnabled", false);
				playersTeamBButtons[idxLine].SendMessage("SetEnabled", false);
			} else {
				playersTeamAButtons[idxLine].SetActive(true);
				playersTeamBButtons[idxLine].SetActive(true);
				playersTeamAButtons[idxLine].SendMessage("SetEnabled", true);
				playersTeamBButtons[idxLine].SendMessage("SetEnabled", true);
			}
			// Runs after the enable block: only the button for the player's current team stays
			// active, and in noTeamsMode neither does.
			playersTeamAButtons[idxLine].SetActive(!noTeamsMode && player.team==MultiplayerTeam.TeamA);
			playersTeamBButtons[idxLine].SetActive(!noTeamsMode && player.team==MultiplayerTeam.TeamB);
			
			// enable 'kill player' button for host in reserved game
			if(MultiplayerGame.instance.GetGameConfig().reservedGame && MultiplayerGame.instance.IsServer() && player.networkNum!=MultiplayerGame.instance.LocalPlayerNum()) {
				playersKillButtons[idxLine].SetActive(true);
			} else {
				playersKillButtons[idxLine].SetActive(false);
			}
		}
	}
	
	public virtual void OnGameChangedPlayers() {
		if(!gameObject.activeSelf)
			return;
		UpdateGameInfo();
		UpdatePlayers();
	}

	public virtual void OnScrollPrev() {
		if(firstVisibleIndex>0)
			firstVisibleIndex --;
		UpdatePlayers();
	}

	public virtual void OnScrollNext() {
		if(firstVisibleIndex+playersTexts.Length < currPlayers.Length)
			firstVisibleIndex ++;
		UpdatePlayers();
	}
	
	/// <summary>
	/// The clicked button shows the current team, so clicking it moves the player to the other
	/// team: A gives B, B gives A.
	/// </summary>
	public virtual void OnClickTeamA(int lineIdx) {
		OnSetTeam(lineIdx, MultiplayerTeam.TeamB);
	}

	public virtual void OnClickTeamB(int lineIdx) {
		OnSetTeam(lineIdx, MultiplayerTeam.TeamA);
	}

	public virtual void OnSetTeam(int lineIdx, MultiplayerTeam team) {
		// Position 0 in currPlayers is always the local player, so any player can change their own
		// team; only the host can change others.
		if(firstVisibleIndex + lineIdx ==0) {
			// try to set when game started
			if(MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerReady()) {
				// Teams are locked once the local player is ready; the ready checkbox blinks as a
				// hint instead.
				readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", notReadyBlinkTime);
			} else if(MultiplayerGame.instance) {
				MultiplayerGame.instance.SetLocalPlayerTeam(team);
			}
		} else if(MultiplayerGame.instance && MultiplayerGame.instance.IsServer()) {
			// try to set when game started
			if(MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerReady()) {
				readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", notReadyBlinkTime);
			} else {
				if(currPlayers==null || firstVisibleIndex + lineIdx <0 || firstVisibleIndex + lineIdx >= currPlayers.Length)
					return;
				MultiplayerGame.instance.SetPlayerTeam(currPlayers[firstVisibleIndex + lineIdx].networkNum, team);
			}
		}
	}
	
	public virtual void OnClickKill(int lineIdx) {
		int lineNum = firstVisibleIndex + lineIdx;
		// Refuses out-of-range rows and the local player, so the host can't remove themselves.
		if(lineNum<0 || lineNum>=currPlayers.Length || (MultiplayerGame.instance && currPlayers[lineNum].networkNum == MultiplayerGame.instance.LocalPlayerNum()))
			return;
		killPlayerNetworkNum = currPlayers[lineNum].networkNum;
		killPlayerConfirmText.text = Trl.GetFormat("tNetConfirmRemovePlayerMessage", MultiplayerGame.GetNameWithClan(currPlayers[lineNum]));
		killPlayerConfirmWindow.SetActive(true);
		killPlayerConfirmText.gameObject.SendMessage("TextChanged");
		killPlayerBanCheckBox.isChecked = false;
	}
	
	public virtual void OnConfirmKillPlayer() {
		for(int i=0; i<currPlayers.Length; i++)
			if(killPlayerNetworkNum == currPlayers[i].networkNum) {
				// Account-based banning needs a nonzero account UID; otherwise the player is only
				// kicked.
				if(currPlayers[i].accountUID!=0) {
					string 	bannedPlayersList 	= string.Empty;
					if(killPlayerBanCheckBox.isChecked) {
						Player.AddNetBannedPlayerID(currPlayers[i].accountUID, currPlayers[i].name);
						bannedPlayersList = MultiplayerSession.GetBannedPlayersCustomParamsList();
					} else {
						bannedPlayersList = MultiplayerSession.GetBannedPlayersCustomParamsList();
						if(bannedPlayersList.Length>0)
							bannedPlayersList = bannedPlayersList + ";";
						bannedPlayersList = bannedPlayersList + currPlayers[i].accountUID.ToString();
					}
					if(session.GetNetSession()!=null)
						session.GetNetSession().UpdateCustomParams(
							3, bannedPlayersList);
				}
				// find player in net game and kick it
				MultiplayerGame.instance.RemovePlayerFromSessionByHost(killPlayerNetworkNum);
				break;
			}
		killPlayerNetworkNum = 0;
	}
	
	public virtual void UpdatePlayerPing(MultiplayerPlayer player, int idxLine) {
		int rtt = 0;
		// The local player has no RTT to itself, so its ping text stays empty.
		if(MultiplayerGame.instance && player.networkNum != MultiplayerGame.instance.LocalPlayerNum())
			rtt = MultiplayerGame.instance.GetPlayerRTT(player.networkNum);
		if(rtt > 0) {
			playersPingTexts[idxLine].text = Trl.GetFormat("tNetPingInfo", 
			                                               rtt.ToString());
			if(rtt<=pingDisplayLow)
				playersPingTexts[idxLine].color = pingColorLow; 
			else if(rtt<=pingDisplayMedium)
				playersPingTexts[idxLine].color = pingColorMedium;
			else
				playersPingTexts[idxLine].color = pingColorHigh;
		} else {
			playersPingTexts[idxLine].text = string.Empty;
		}
	}

	public virtual void OnBack() {
		session.OnBackFromManualLaunchSessionScreen();
	}

	public virtual void OnShowSessionChat() {
		session.OnOpenSessionChat();
	}
	
	public virtual void BlinkChatButton() {
		// Each new message restarts five blinks; the timer is only set when no blink is pending,
		// so a running blink isn't delayed.
		blinkChatButtonCount = 5;
		if(blinkChatButtonTime == 0.0f)
			blinkChatButtonTime = Time.time + 0.8f;
	}
	
	public virtual void StepBlinkChatButton() {
		if(blinkChatButtonCount<=0)
			return;
		if(Time.time <= blinkChatButtonTime)
			return;
		
		bool toVisible = false;
		for(int i=0; i<showChatButtonItems.Length; i++) {
			showChatButtonItems[i].renderer.enabled = !showChatButtonItems[i].renderer.enabled;
			toVisible = showChatButtonItems[i].renderer.enabled;
		}
		
		// Visible phases last 0.8 s, hidden ones 0.5 s; one blink is counted on each return to
		// visible, so blinking ends with the buttons shown.
		blinkChatButtonTime = Time.time + (toVisible?0.8f:0.5f);
		if(toVisible) {
			blinkChatButtonCount --;
			if(blinkChatButtonCount==0)
				blinkChatButtonCount = 0;
		}
	}

	public virtual void OnReady() {
		if(MultiplayerGame.instance)
			MultiplayerGame.instance.SetLocalPlayerReady(readyCheckbox.isChecked);
	}
	
	public virtual void OnStart() {
		int i;
		// Start is blocked until everyone is ready; only rows on screen for unready players blink,
		// as their row index is i-firstVisibleIndex.
		if(!MultiplayerGame.instance || !MultiplayerGame.instance.AreAllPlayersReady()) {
			readyCheckbox.gameObject.BroadcastMessage("StartBlinkTime", notReadyBlinkTime);
			if(MultiplayerGame.instance && currPlayers!=null) {
				for(i=0; i<currPlayers.Length; i++) {
					if(!currPlayers[i].isReady && 
					   i >= firstVisibleIndex && i < firstVisibleIndex+playersTexts.Length)
						playersTexts[i-firstVisibleIndex].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
				}
			}
		} else {
			// all players are ready, now check for other conditions (> 1 player needs choose teams)
			if(!noTeamsMode && MultiplayerGame.instance.GetPlayers().Count > 1)
				if(MultiplayerGame.instance.CountPlayersInTeam(MultiplayerTeam.TeamA)==0 ||
				   MultiplayerGame.instance.CountPlayersInTeam(MultiplayerTeam.TeamB)==0) {
					if(MultiplayerGame.instance && currPlayers!=null) {
						for(i=0; i<currPlayers.Length; i++) 
							if(i >= firstVisibleIndex && i < firstVisibleIndex+playersTexts.Length)
								if(currPlayers[i].team == MultiplayerTeam.TeamA)
								   playersTeamAButtons[i-firstVisibleIndex].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
								else
								   playersTeamBButtons[i-firstVisibleIndex].gameObject.SendMessage("StartBlinkTime", notReadyBlinkTime);
								
					}
					return;
				}
			MultiplayerGame.instance.StartGame();
		}
	}

	// 'enter to shop screen' item buy
	public virtual void OnSelectCargoShop() {
		session.OnSelectCargoShop(true);
	}

	public virtual void OnBackFromCargoShop() {
		if(MultiplayerGame.instance)
			MultiplayerGame.instance.OnSetLocalPlayerShipCargo();
	}

	public virtual void Main() {
	}
}
