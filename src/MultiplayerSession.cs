/*
 * Drives the multiplayer menu scene as one Unity component. It shows one screen GameObject at a
 * time and tracks a UI state and a session state. Player choices become work on the HomeNet
 * Networking singleton. Quick start searches the LAN or the master server for a host whose encoded
 * custom parameters match the player's config, joins it, or hosts one when nothing fits. Manual
 * mode lists master-server hosts for the player to pick. Handlers registered in CreateNetworking
 * advance the session state, and Update polls it to rejoin after a restart, mark readiness, start
 * the game and show queued player messages.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using HomeNet;

/// <summary>
/// Scene-wide controller for the multiplayer menus. The static instance field points at the first
/// one to wake. The screen fields are wired in the scene so that ShowScreen can switch among them.
/// </summary>
[Serializable]
public class MultiplayerSession : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first component to wake. Cleared in OnDestroy only by that same object.
    /// </summary>
    [NonSerialized]
    public static MultiplayerSession instance;
    /// <summary>
    /// ShowScreen reads every screen field from here to clanInviteScreen, plus both chat keyboards,
    /// on each switch, so all of them must be assigned in the scene.
    /// </summary>
    public MultiplayerInfoScreen infoScreen;
    public MultiplayerStartScreen startScreen;
    public MultiplayerPlayerScoreScreen playerScoreScreen;
    public MultiplayerLeaderboardsScreen leaderboardsScreen;
    public MultiplayerTournamentsScreen tournamentsScreen;
    public MultiplayerSettingsScreen settingsScreen;
    public MultiplayerStartGameScreen startGameScreen;
    public MultiplayerWaitForQuickStartScreen waitForQuickStartScreen;
    public MultiplayerManualLaunchSessionScreen manualLaunchSessionScreen;
    public MultiplayerManualSessionsListScreen manualSessionsListScreen;
    /// <summary>
    /// Shared by two flows: picking a ship on the start-game screen, and picking one while joining
    /// a listed session. selectShipsTierMin tells the two apart.
    /// </summary>
    public Ship_UI_Ships selectShipsScreen;
    public Ship_UI_Shop shopWindow;
    public MultiplayerGlobalChat globalChat;
    /// <summary>
    /// OnOpenSessionChat shows one of these two keyboards, chosen by
    /// ChatScreenKeyboard.showInputOnlyKeyboard. ShowScreen hides both on every switch.
    /// </summary>
    public MultiplayerGameChatScreenKeyboard sessionChatKeyboard;
    public MultiplayerGameChatScreenKeyboard sessionChatInputKeyboard;
    public MultiplayerGameRulesScreen gameRulesScreen;
    public MultiplayerClanSetupScreen clanSetupScreen;
    public MultiplayerClanMainScreen clanMainScreen;
    public MultiplayerClanMembersScreen clanMembersScreen;
    public MultiplayerClanRulesScreen clanRulesScreen;
    public MultiplayerClanInviteScreen clanInviteScreen;
    /// <summary>
    /// The message box and info box are overlays that ShowScreen never touches. They stay up across
    /// screen switches until their own handlers close them.
    /// </summary>
    public GameObject messageBoxScreen;
    public TextMesh messageBoxText;
    public TextMesh messageBoxTextOK;
    public TextMesh messageBoxTextCancel;
    public TextMesh messageBoxTextClose;
    public GameObject infoBoxScreen;
    public TextMesh infoBoxText;
    /// <summary>
    /// Opened by CallbackInfoCreateClanRequirements when the player may not yet create a clan.
    /// </summary>
    public GameObject windowShopPremium;
    /// <summary>
    /// Instantiated once a session is created or joined. Its MultiplayerGame component is
    /// initialised with gameConfig and the quick-start flag.
    /// </summary>
    public GameObject multiplayerGamePrefab;

    /// <summary>
    /// The screen that is logically current. Back handlers and network events branch on it. It can
    /// differ from what is visible, because the chats and the premium shop call ShowScreen(null,
    /// ...) and keep or set a state of their own.
    /// </summary>
    protected UIState currUIState = UIState.startScreen;
    /// <summary>
    /// Progress of the network flow. Update and the event handlers act only when it matches the
    /// step they expect, so a late event for an abandoned step changes nothing.
    /// </summary>
    protected SessionState currSessionState = SessionState.nothing;
    /// <summary>
    /// True for quick start, which searches, joins or hosts automatically. False for manual create
    /// and join. Most network handlers have a separate branch for each mode.
    /// </summary>
    protected bool isCurrQuickStartGameMode = false;
    /// <summary>
    /// Null means nothing has been received yet. Event_receivedMasterServerSession creates the list
    /// on demand, and StopNetwork sets it to null, so code that must keep it across a stop saves
    /// and restores it around that call.
    /// </summary>
    protected List<NetSessionInfo> listHostsFromMaster; //currently visible sessions on screen
    /// <summary>
    /// Set when a master-server request starts (and by StopNetwork), and cleared when
    /// Event_finishedReceiveMasterServerSessions arrives. Update reads it to decide when the manual
    /// list can be shown.
    /// </summary>
    protected bool haveMoreHostsFromMaster = false;
    protected bool isGettingHostsFromMaster = false;
    /// <summary>
    /// Working config for the current flow. StartGame copies it from the screen's config, and
    /// OnSelectedManualHost rebuilds it from a listed host's params. Joining, hosting, filtering
    /// and the readiness count all read it.
    /// </summary>
    protected MultiplayerGameConfig gameConfig;
    [NonSerialized]
    public static int civilTierOffset = 10;

    protected NetSession session = null; //session for current game (join or host)
    /// <summary>
    /// Set in OnApplicationQuit so that StopNetwork destroys Networking outright instead of calling
    /// MultiplayerGame.ShutdownNetwork.
    /// </summary>
    protected bool applicationIsQuiting = false;
	
    /// <summary>
    /// Raised by OnGameChangedPlayers and consumed on the next Update, where readiness and the
    /// delayed start are worked out again.
    /// </summary>
    protected bool changedPlayers = false;
    /// <summary>
    /// Time.time at which a quick-start server starts the game. Zero means no start is pending.
    /// </summary>
    protected float startDelayedTime = 0;
    /// <summary>
    /// localUID of the listed host to join once the old Networking is gone after a restart. Zero,
    /// or any uid no longer listed, makes Update fall back to the first listed host.
    /// </summary>
    protected int joinSessionAfterRestartingUID = 0;

    /// <summary>
    /// -1 means the ship screen was opened from the start-game screen. Otherwise these hold the
    /// tier range allowed by the session being joined. IsShipSelected, SetSelectedShip and
    /// OnBackFromSelectShipsScreen branch on whether the minimum is negative.
    /// </summary>
    protected int selectShipsTierMin = -1;
    protected int selectShipsTierMax = -1;
    /// <summary>
    /// Whether a ship was picked since the ship screen opened. When joining, going back with a pick
    /// commits the ship; going back without one leaves the session in manual mode.
    /// </summary>
    protected bool selectedShipInShipsScreen = false;

    /// <summary>
    /// Stored by ShowMessageBox and called with true by OnMessageBoxOK or with false by
    /// OnMessageBoxCancel.
    /// </summary>
    protected Boo.Lang.ICallable messageBoxResultCallback = null;
    /// <summary>
    /// Incremented by each ShowInfoBox. HideInfoBox closes the box only for the latest id, so an
    /// older hide request cannot close a newer box.
    /// </summary>
    protected int currInfoBoxId = 0;
	
    /// <summary>
    /// Server-side messages fetched but not shown yet, in arrival order. Entries whose id is
    /// already queued are not added again.
    /// </summary>
    protected List<PlayerMessage> playerMessages = new List<PlayerMessage>();
    /// <summary>
    /// Starts one hour back so that the first UpdateGetPlayerMessages call passes the two-minute
    /// throttle.
    /// </summary>
    protected DateTime lastRequestPlayerMessages = DateTime.Now.AddHours(-1);
    /// <summary>
    /// The pending web request, if any. While it is set, UpdateGetPlayerMessages starts no new
    /// fetch. The clan invite reply also stores its request here.
    /// </summary>
    protected MultiplayerWWW requestMessages = null;
    /// <summary>
    /// Invite being answered and the answer given. Both are kept until
    /// InviteToClanReplyCallbackResult or the error callback has used them.
    /// </summary>
    protected PlayerMessage inviteToClanMessage = null;
    protected bool inviteToClanReply = false;
    /// <summary>
    /// Id of the "processing" info box shown during an invite reply, handed back to HideInfoBox.
    /// </summary>
    protected int infoBoxId = -1;

    /// <summary>
    /// Static, so both flags outlive the scene change to the match and back. Start reads them once
    /// and then clears the first one.
    /// </summary>
    [NonSerialized]
    protected static bool isComingBackFromMultiplayerMission = false;
    [NonSerialized]
    protected static bool isComingBackFromQuickStartGameMode = false;

    /// <summary>
    /// Guards OnBackFromStartScreen, so that a second press during the one-second fade does not
    /// start another level load.
    /// </summary>
    private bool insideBackFromStartScreen = false;

    /// <summary>
    /// Called before returning to this scene from a match. Start then skips the name checks and
    /// opens the start-game screen (quick start) or the start screen, in both cases without
    /// stopping the network.
    /// </summary>
    public static void SetIsComingBackFromMultiplayerMission(bool quickStartGameMode)
    {
        isComingBackFromMultiplayerMission = true;
        isComingBackFromQuickStartGameMode = quickStartGameMode;
    }

    /// <summary>
    /// Singleton: the first instance keeps itself, and any later copy destroys its whole
    /// GameObject.
    /// </summary>
    public virtual void Awake()
    {
        if (instance == null){
                instance = this;
        } else {
                Destroy(gameObject);
        }
    }
	
    public virtual void Start()
    {
        // The fairness rating is stepped and the HomeNet config is set up before any screen can
        // create networking.
        Player.StepMultiplayerFairnessRating();
        MultiplayerConfig.SetupHomeNetConfig();
		
        // Clear the flag at once so that a later Start in the same run takes the normal path with
        // the name checks.
        if (isComingBackFromMultiplayerMission) {
            isComingBackFromMultiplayerMission = false;
            if (isComingBackFromQuickStartGameMode) {
                SwitchToStartGameScreen(true, false);
            } else {
                SwitchToStartScreen(false);
            }
        } else {
            // A fresh entry needs a valid player name. An empty name, or one containing either
            // clan tag marker, goes to the info screen in UIState.infoChangePlayerName, whose back
            // button opens settings.
            if (CloudSave_UserSession.logged_player_name.Length == 0) {
                ShowInfoPlayerNameMessage(Trl.Get("tNetInfoDefinePlayerName"));
            } else if (CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkBeg)>=0 || CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkEnd)>=0) {
                ShowInfoPlayerNameMessage(Trl.Get("tNetInfoRemoveClanSignsFromName"));
            } else {
                SwitchToStartScreen(false);
            }
        }
    }

    public virtual void OnApplicationQuit()
    {
        applicationIsQuiting = true;
    }

    /// <summary>
    /// Clears the singleton only if this object holds it. Without a live MultiplayerGame the menu
    /// is closing mid-search, so networking stops. With a game alive, the network is left running
    /// for it and only this object's handlers are detached.
    /// </summary>
    public virtual void OnDestroy() 
    {
        if (instance == this) {
            instance = null;
        }
        if (!MultiplayerGame.instance) {
            StopNetwork(true); //server or client search for session, but player press back button
        } else if (Networking.Instance) {
            UnregisterEvents();
        }
    }

    public virtual void StopNetwork()
    {
        StopNetwork(false);
    }

    /// <summary>
    /// Resets the host list state first, even when no Networking exists. isGettingHostsFromMaster
    /// is set to true, which keeps Update from showing the manual list until a new finish event
    /// clears it.
    /// </summary>
    public virtual void StopNetwork(bool fromDestroy)
    {
        listHostsFromMaster = null;
        haveMoreHostsFromMaster = false;
        isGettingHostsFromMaster = true;
        if (!Networking.Instance) {
            return;
        }
        // On quit the Networking object itself is destroyed. Otherwise
        // MultiplayerGame.ShutdownNetwork handles the shutdown.
        if (applicationIsQuiting) {
            Networking.Instance.Destroy();
        } else {
            if (!fromDestroy && MultiplayerGame.instance) { //don't log event send during game to Event_customLog_ for system events, it make confusion in diagnostic logs
                // Re-attaches the log handler that CreateSession and Event_joinSessionCompleted
                // detach once a game exists.
                Networking.Instance.customLog += Event_customLog;
            }
            MultiplayerGame.ShutdownNetwork();
        }
    }

    public virtual void OnRestartingRevenge()
    {
    }

    public virtual NetSession GetNetSession()
    {
        return session;
    }

    public virtual MultiplayerGameConfig GetGameConfig()
    {
        return gameConfig;
    }

    public virtual SessionState GetCurrentSessionState()
    {
        return currSessionState;
    }

    public virtual bool IsCurrQuickStartGameMode()
    {
        return isCurrQuickStartGameMode;
    }

    /// <summary>
    /// Linear search of the visible host list by localUID, skipping null entries. Returns -1 when
    /// the list is null or nothing matches.
    /// </summary>
    public virtual int GetIndexOfHostFromMasterFromUID(int uid)
    {
        if (listHostsFromMaster != null) {
            for (int i=0; i<listHostsFromMaster.Count; i++) {
                if (listHostsFromMaster[i] != null && listHostsFromMaster[i].localUID == uid) {
                    return i;
                }
            }	        
        }
        return -1;
    }

    /// <summary>
    /// Polled state machine. Each frame it handles, in order: rejoining after a restart, showing
    /// the manual list, quick-start readiness and the delayed start, then pending player messages.
    /// </summary>
    public virtual void Update()
    {
        // After OnRestartAndJoinOtherSession or a failed quick-start connection, wait until the
        // old Networking is gone. Then join the chosen host, or the first host if that uid is
        // gone. With no hosts left, start over through StartGame with the current config.
        if (currSessionState == SessionState.restarting && !Networking.Instance) {
            if (listHostsFromMaster != null && listHostsFromMaster.Count > 0) {
                int index = GetIndexOfHostFromMasterFromUID(joinSessionAfterRestartingUID);
                if (index < 0) index = 0;
                NetSessionInfo sess = listHostsFromMaster[index];
                // In quick start the joined host is taken off the list. If this join also fails,
                // Event_destroyedSession tries listHostsFromMaster[0], which is then the next
                // candidate.
                if (isCurrQuickStartGameMode) {
                    listHostsFromMaster.RemoveAt(index);
                }
                JoinToSession(sess);
            } else {
                StartGame(gameConfig);
            }
        }
        // Manual mode shows the list as soon as one host has arrived or the request has finished,
        // even with zero hosts. SessionState.nothing, set by ShowScreen, stops this from firing
        // again.
        if (currSessionState == SessionState.waitingForSessionsListFromMaster && !isCurrQuickStartGameMode) {
            if (listHostsFromMaster != null || !isGettingHostsFromMaster) { //if we receive any session and/or receive not full list then show screen
                ShowScreen(manualSessionsListScreen, UIState.manualSessionsListScreen, SessionState.nothing);
            }
        }
        // Runs once for each batch of player changes reported by OnGameChangedPlayers.
        if (changedPlayers) {
            changedPlayers = false;

            //quick game server - when all player selected ship - set server selected ready
            if (session != null && session.IsConnected() && MultiplayerGame.instance && !MultiplayerGame.instance.IsLocalPlayerReady() && isCurrQuickStartGameMode) {
                // The local player is not ready yet but has picked a ship. The server marks itself
                // ready at once. A client becomes ready only after the server player, found by
                // matching networkNum to the session's server player ID, has a ship too.
                if (MultiplayerGame.instance.GetLocalPlayer() != null && MultiplayerGame.instance.GetLocalPlayer().selectedShips.Count > 0) {
                    if (MultiplayerGame.instance.IsServer()) {
                        MultiplayerGame.instance.SetLocalPlayerReady(true);
                    }else{
                        //check if server already have selectedShips
                        bool isServerHaveShip = false;
                        // Stays -1 when the session knows no server player. Then no player matches
                        // and the client stays unready.
                        short serverPlayerID = -1;
                        if (session.GetServerPlayer() != null) {
                            serverPlayerID = session.GetServerPlayer().GetPlayerID();
                        }
                        for (int i=0; i<MultiplayerGame.instance.GetPlayers().Count; i++) {
                            if (MultiplayerGame.instance.GetPlayers()[i].networkNum == serverPlayerID && MultiplayerGame.instance.GetPlayers()[i].selectedShips.Count > 0) {
                                isServerHaveShip = true;
                                break;
                            }
                        }
                        if (isServerHaveShip) {
                            MultiplayerGame.instance.SetLocalPlayerReady(true);
                        }
                    }
                }
            }

            // Only the quick-start server schedules the start, one second ahead. Any change that
            // leaves the players unready resets the timer to zero.
            if (MultiplayerGame.instance && MultiplayerGame.instance.IsServer() && AreAllPlayersReadyToStart() && isCurrQuickStartGameMode) {
                startDelayedTime = Time.time + 1f;
            } else {
                startDelayedTime = 0;
            }
        }
        // When the delay has passed, readiness is checked again, because players may have left in
        // that second. If they are not all ready, the wait screen just refreshes.
        if (startDelayedTime > 0 && Time.time > startDelayedTime && isCurrQuickStartGameMode) {
            startDelayedTime = 0;
            if (MultiplayerGame.instance && AreAllPlayersReadyToStart()) {
                MultiplayerGame.instance.StartGame();
            } else {
                waitForQuickStartScreen.UpdateInfo();
            }
        }

        StepShowPlayerMessages();
    }

    /// <summary>
    /// True only with exactly gameConfig.playersCount players, each ready and holding at least one
    /// ship. For example, four players in a four-player game with one still unready gives false.
    /// Three ready players in a four-player game also give false.
    /// </summary>
    public virtual bool AreAllPlayersReadyToStart()
    {
        if (!MultiplayerGame.instance) {
            return false;
        }
        if (MultiplayerGame.instance.GetPlayers().Count != gameConfig.playersCount) {
            return false;
        }
        for (int i=0; i<MultiplayerGame.instance.GetPlayers().Count; i++) {	            
            if (!MultiplayerGame.instance.GetPlayers()[i].isReady || MultiplayerGame.instance.GetPlayers()[i].selectedShips.Count == 0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Steps the fairness rating and sets the protocol version before Networking exists. Handlers
    /// are registered only when Networking.CreateInstance returns true. JoinToSession,
    /// CreateSession, StartGame and RequestManualSessionsList all call this before using
    /// Networking.Instance.
    /// </summary>
    public virtual void CreateNetworking()
    {
        Player.StepMultiplayerFairnessRating();
        MultiplayerConfig.SetupHomeNetProtocolVersion();
        if (Networking.CreateInstance(true)) {
            RegisterEvents();
        }
    }

    /// <summary>
    /// Each handler added here has a matching removal in UnregisterEvents. Keep the two lists in
    /// step when adding an event.
    /// </summary>
    private void RegisterEvents()
    {
        Networking.Instance.destroyingNetworking += Event_destroyingNetworking;
        Networking.Instance.destroyedNetworking += Event_destroyedNetworking;
        Networking.Instance.destroyedSession += Event_destroyedSession;
        Networking.Instance.customLog += Event_customLog;
        Networking.Instance.joinSessionCompleted += Event_joinSessionCompleted;
        Networking.Instance.playerJoined += Event_playerJoined;
        Networking.Instance.failedRegisterSessionInMasterServer += Event_failedRegisterSessionInMasterServer;
        Networking.Instance.masterServerInvalidProtocolVersion += Event_masterServerInvalidProtocolVersion;
        Networking.Instance.receivedMasterServerSession += Event_receivedMasterServerSession;
        Networking.Instance.finishedReceiveMasterServerSessions += Event_finishedReceiveMasterServerSessions;
        Networking.Instance.lanDiscoveryFound += Event_lanDiscoveryFound;
        Networking.Instance.lanDiscoveryTimeout += Event_lanDiscoveryTimeout;
    }

    private void UnregisterEvents()
    {
        Networking.Instance.destroyingNetworking -= Event_destroyingNetworking;
        Networking.Instance.destroyedNetworking -= Event_destroyedNetworking;
        Networking.Instance.destroyedSession -= Event_destroyedSession;
        Networking.Instance.customLog -= Event_customLog;
        Networking.Instance.joinSessionCompleted -= Event_joinSessionCompleted;
        Networking.Instance.playerJoined -= Event_playerJoined;
        Networking.Instance.failedRegisterSessionInMasterServer -= Event_failedRegisterSessionInMasterServer;
        Networking.Instance.masterServerInvalidProtocolVersion -= Event_masterServerInvalidProtocolVersion;
        Networking.Instance.receivedMasterServerSession -= Event_receivedMasterServerSession;
        Networking.Instance.finishedReceiveMasterServerSessions -= Event_finishedReceiveMasterServerSessions;
        Networking.Instance.lanDiscoveryFound -= Event_lanDiscoveryFound;
        Networking.Instance.lanDiscoveryTimeout -= Event_lanDiscoveryTimeout;
    }

    /// <summary>
    /// Both destroy notices are only logged. The flow reacts to Event_destroyedSession instead.
    /// </summary>
    private void Event_destroyingNetworking()
    {
        DevConsole.Log("Net: Session received Event_destroyingNetworking");
    }

    private void Event_destroyedNetworking()
    {
        DevConsole.Log("Net: Session received Event_destroyedNetworking");
    }

    /// <summary>
    /// Drops the session reference whatever the cause. Quick start treats connection failures and
    /// disconnects as a cue to try another host. Manual mode stops networking and explains the
    /// cause on the info screen. Any cause not listed changes nothing else.
    /// </summary>
    public virtual void Event_destroyedSession(NetSession destroyedSession, SessionDestroyCause cause, int customParam)
    {
        DevConsole.Log("Net: Session received Event_destroyedSession cause="+cause+" customParam="+customParam);
        // The mismatch is only logged; session is still cleared below.
        if (destroyedSession != session) {
            Debug.LogError("Net: Session (destroyedSession != session)");
        }   
        session = null;
        if (isCurrQuickStartGameMode) {
            switch (cause) {
            case SessionDestroyCause.ClientConnectFailTimedOut:
            case SessionDestroyCause.ClientConnectFailTargetFull:
            case SessionDestroyCause.ClientConnectFailSessionClosed:
            case SessionDestroyCause.ClientDisconnectedFromServerHostClosed:
            case SessionDestroyCause.ClientDisconnectedFromServerByTimeout:
            case SessionDestroyCause.ClientDisconnectedFromServerByServerPing:
                //search for other session
                if (listHostsFromMaster != null && listHostsFromMaster.Count > 0) {
                    OnRestartAndJoinOtherSession(listHostsFromMaster[0].localUID, false);
                } else {
                    StopNetwork();
                    joinSessionAfterRestartingUID = 0;
                    currSessionState = SessionState.restarting;
                }
                waitForQuickStartScreen.UpdateInfo();
                break;                              
            }
        }else{
            switch (cause) {
            case SessionDestroyCause.ClientConnectFailTimedOut:
                StopNetwork();
                SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedConnectToHost"), SessionState.nothing);
                break;
            case SessionDestroyCause.ClientConnectFailTargetFull:
                StopNetwork();
                SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedConnectToFullHost"), SessionState.nothing);
                break;
            case SessionDestroyCause.ClientConnectFailSessionClosed:
                StopNetwork();
                SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedConnectToHost"), SessionState.nothing);
                break;
            case SessionDestroyCause.ClientDisconnectedFromServerHostClosed:
                StopNetwork();
                // The codes 1 and 2 are the same values that CheckCustomRefuseJoiningPlayer
                // returns for a refused joiner.
                if (customParam == 1) { //player banned
                    SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedConnectPlayerBanned"), SessionState.nothing);
                }else if (customParam == 2) { //clans only game
                    SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedConnectClansOnlyGameFull"), SessionState.nothing);
                } else {
					SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetDisconnectedFromServer"), SessionState.nothing);
                }
                break;
            case SessionDestroyCause.ClientDisconnectedFromServerByTimeout:
            case SessionDestroyCause.ClientDisconnectedFromServerByServerPing:
                StopNetwork();
                SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetDisconnectedFromServer"), SessionState.nothing);
                break;
            }
        }
    }
	
    /// <summary>
    /// Acts only while joining. Spawns the game object, as CreateSession does. Opens ship selection
    /// in manual mode, or in quick start when the config's ship uid is negative, which
    /// JoinSessionAndSelectShip sets when the player picked a listed host.
    /// </summary>
    private void Event_joinSessionCompleted(NetSession session)
    {
        DevConsole.Log("Net: Session received Event_joinSessionCompleted");
        if (currSessionState == SessionState.joiningToSession) {
			// Once a game exists the log handler is detached, and StopNetwork puts it back.
			Networking.Instance.customLog -= Event_customLog;
			
            GameObject go = (GameObject) GameObject.Instantiate(multiplayerGamePrefab, Vector3.zero, Quaternion.identity);
            MultiplayerGame mult = (MultiplayerGame) go.GetComponent(typeof(MultiplayerGame));
            mult.Init(gameConfig, isCurrQuickStartGameMode);
            currSessionState = SessionState.joinedSession;
            if (!isCurrQuickStartGameMode || (gameConfig.localPlayerShip != null && gameConfig.localPlayerShip.uid < 0)) {
                ShowScreen(selectShipsScreen);
            }
        }
    }

    /// <summary>
    /// Nothing refreshes while the ship screen is open. Otherwise only the quick-start wait screen
    /// is updated here.
    /// </summary>
    private void Event_playerJoined(NetSession session, short playerID)
    {
        DevConsole.Log("Net Session received Event_playerJoined playerID="+playerID);
		if (selectShipsScreen.gameObject.activeSelf) {
			return;
		}
		if (isCurrQuickStartGameMode) {
            waitForQuickStartScreen.UpdateInfo();
		}
    }

    /// <summary>
    /// Reported only on the two screens that host a session. Elsewhere the failure is just logged.
    /// </summary>
    private void Event_failedRegisterSessionInMasterServer(NetSession session)
    {
        DevConsole.Log("Net: Session received Event_failedRegisterSessionInMasterServer");
        if (currUIState == UIState.waitForQuickStartScreen || currUIState == UIState.manualLaunchSessionScreen) {
            SwitchToInfoScreen(UIState.failedInfoRegisterServer, Trl.Get("tNetErrorFailedServerConnectToMasterServer"), SessionState.nothing);
        }
    }

    /// <summary>
    /// The sign of versionDiff picks the text: a positive value gives the master-server-newer
    /// message, zero or negative the older one. A hosting session and a client each get their own
    /// pair of texts.
    /// </summary>
    private void Event_masterServerInvalidProtocolVersion(NetSession session, int versionDiff)
    {
        DevConsole.Log("Net: Session received Event_failedRegisterSessionInMasterServer versionDiff="+versionDiff);
        if (currUIState == UIState.waitForQuickStartScreen || currUIState == UIState.manualLaunchSessionScreen) {
            if (session.IsServer()) {
                if (versionDiff > 0) {
                    SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionServerMasterServerHaveNewerVersion"), SessionState.nothing);
                } else {
                    SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionServerMasterServerHaveOlderVersion"), SessionState.nothing);
                }
            } else {
                if (versionDiff > 0) {
                    SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionClientMasterServerHaveNewerVersion"), SessionState.nothing);
                } else {
                    SwitchToInfoScreen(UIState.failedInfoInvalidMasterServerVersion, Trl.Get("tNetErrorSessionClientMasterServerHaveOlderVersion"), SessionState.nothing);
                }
            }
        }
    }

    /// <summary>
    /// Forwards only levels up to DebugLevel.Warning in enum order, and only while the dev console
    /// is logging.
    /// </summary>
    private void Event_customLog(DebugLevel level, string log)
    {
        if (DevConsole.IsLogging() && level <= DebugLevel.Warning) {
            DevConsole.Log(log);            
        }
    }

    /// <summary>
    /// Every host that reaches here and passes the ban check is appended to the visible list, in
    /// arrival order.
    /// </summary>
    private void Event_receivedMasterServerSession(NetSessionInfo session)
    {
        DevConsole.Log("Net: Session received Event_receivedMasterServerSession");
        if (IsSessionBannedFromJoin(session)) {
            return;
        }
        if (listHostsFromMaster == null) listHostsFromMaster = new List<NetSessionInfo>();
        listHostsFromMaster.Add(session);
        // In quick start the first host that passes FilterSession is joined at once and taken off
        // the list. Hosts received before it stay in the list as fallbacks for
        // Event_destroyedSession.
        if (isCurrQuickStartGameMode && currSessionState == SessionState.waitingForSessionsListFromMaster) {
            // In quick start every received session is listed, but it is only joined at once if it
            // passes the filter.
            if (gameConfig == null || FilterSession(session, GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode))) {
                listHostsFromMaster.Remove(session);
                // The filter leaves the map open: the host's is played.
                gameConfig.map = GetSessionConfigFromCustomParams(session.customParams[1]).map;
                JoinToSession(session);
            }
        }
    }

    /// <summary>
    /// Ends a list request. In manual mode a timeout is reported only while still waiting; a normal
    /// finish is shown by Update. In quick start, still waiting here means no host matched, so this
    /// client hosts one itself.
    /// </summary>
    private void Event_finishedReceiveMasterServerSessions(bool timeout, bool _haveMoreSessions, int _versionDiff)
    {
        DevConsole.Log("Net: Session received Event_finishedReceiveMasterServerSessions timeout="+timeout+" haveMoreSessions="+_haveMoreSessions+" versionDiff="+_versionDiff);
        haveMoreHostsFromMaster = _haveMoreSessions;
        isGettingHostsFromMaster = false;
        if (!isCurrQuickStartGameMode) {
            if (timeout && currSessionState == SessionState.waitingForSessionsListFromMaster) {
                SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetErrorFailedClientConnectToMasterServer"), SessionState.nothing);
            }
        }
        if (isCurrQuickStartGameMode && currSessionState == SessionState.waitingForSessionsListFromMaster) {
            //not find session - start new server host
            CreateSession();
        }
    }

    public virtual void Event_lanDiscoveryFound(NetSessionInfo info)
    {
        // Discovery is stopped first whatever the state. A find that arrives after the player left
        // the search is then ignored.
        Networking.Instance.StopSessionOnLANDiscovery();
        if (currSessionState != SessionState.searchingLanSession) return;
		if (info != null) {
			JoinToSession(info);
		}
    }

    /// <summary>
    /// A negative version code means the LAN host is older, a positive one newer. Zero with a
    /// filtered-out host asks the player, whose back press then hosts (see OnBackFromInfoScreen).
    /// Zero without one hosts straight away.
    /// </summary>
    public virtual void Event_lanDiscoveryTimeout(int invalidGameVersionOnLAN, bool foundFilteredSession)
    {
        if (currSessionState != SessionState.searchingLanSession) return;
        if (invalidGameVersionOnLAN<0) {
            SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetFoundLANServerHaveOlderVersion"), SessionState.nothing);
        } else if (invalidGameVersionOnLAN>0) {
            SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetFoundLANServerHaveNewerVersion"), SessionState.nothing);
        } else if (foundFilteredSession) { //if LAN discovery found session that not fit in FilterSession(session,param) validation
            SwitchToInfoScreen(UIState.infoLanFoundFilteredSession, Trl.Get("tNetFoundLANServerDifferentParams"), SessionState.nothing);
        } else { //not find session - start new server host
            CreateSession();
        }
    }

    /// <summary>
    /// True if field 2 parses as a host account id on the local ban list, or if field 3, the host's
    /// semicolon-separated ban list, holds this player's account id. Param arrays too short for a
    /// field skip that test.
    /// </summary>
    public virtual bool IsSessionBannedFromJoin(NetSessionInfo sessionInfo)
    {
        uint hostAccountID = 0;
        return (sessionInfo.customParams.Length>=3 && uint.TryParse(sessionInfo.customParams[2], out hostAccountID) && Player.IsNetBannedPlayerID(hostAccountID)) || (sessionInfo.customParams.Length>=4 && IsPlayerUIDOnBannedPlayersCustomParamsList(sessionInfo.customParams[3], CloudSave_UserSession.logged_account_id));
    }

    public virtual bool CanShipBeSelectedToMultiplayer()
    {
        return true;
    }

    /// <summary>
    /// When joining a listed session (tier minimum set), the ship in gameConfig counts as the
    /// selection, and with no config nothing is selected. Otherwise the start-game screen decides.
    /// </summary>
    public virtual bool IsShipSelected(int id, int localIndex)
    {
        if (selectShipsTierMin >= 0) {
            if (gameConfig != null) {
                return (id == gameConfig.localPlayerShip.id && localIndex == gameConfig.localPlayerShip.localIndex);
            }
            return false;
        }
        return startGameScreen.IsShipSelected(id, localIndex);
    }

    /// <summary>
    /// Only a selection sets the flag; a deselect never clears it. When joining, the manifest's
    /// type, index, uid and save string go into gameConfig, and OnBackFromSelectShipsScreen later
    /// passes them to the game.
    /// </summary>
    public virtual void SetSelectedShip(bool selected, Manifest m, int idx) 
    {
        if (selected) selectedShipInShipsScreen = true;
        if (selectShipsTierMin < 0) {
            startGameScreen.SetSelectedShip(selected, m, idx); 
        } else { //select ship in dialog that show when click on running session in list sessions
            if (gameConfig != null) { //set ship localPlayerShip to use in preview
                if (selected) {
                    selectedShipInShipsScreen = true; //OnClose for disable selecting ship into startGameScreen since under multiplayer ship selected operate on multigame and not directly
                    gameConfig.localPlayerShip.id = m.typeID;
                    gameConfig.localPlayerShip.localIndex = idx;
                    gameConfig.localPlayerShip.uid = m.uid;
                    gameConfig.localPlayerShip.save = m.GetSaveString();
                }
            }
        } 
    }

    public virtual Manifest GetSelectedShipManifestForShop()
    {
        return startGameScreen.GetSelectedShipManifestForShop();
    }

    /// <summary>
    /// One ship per player in multiplayer, both as the count selected and as the limit.
    /// </summary>
    public virtual int GetSelectedShipsCount()
    {
        return 1;
    }

    public virtual int GetMaxSelectShipsCount()
    {
        return 1;
    }

    /// <summary>
    /// Tier-3 ships that are of civil purpose or of type flute count as civil, except the cliper
    /// type. Ids with no ShipData entry are never civil.
    /// </summary>
    public static bool IsCivilTier(int id)
    {
        ShipDataElement sde = ShipData.Get(id);
        if (sde) {
            if (ShipData.GetTierFromTypeID(id) == 3 && sde.type != eShipType.cliper && (sde.GetPurpose() == eShipPurpose.civil || sde.type == eShipType.flute)) {
                return true;
            }
        }           
        return false;
    }

    /// <summary>
    /// Example: a non-civil tier-3 ship gives 3, and a civil one gives 13 with the offset of 10.
    /// Ships of other tiers keep their tier.
    /// </summary>
    public static int GetSessionTier(int id)
    {
        int sessTier = ShipData.GetTierFromTypeID(id);
        if (IsCivilTier(id)) {
            sessTier += civilTierOffset;
        }
        return sessTier;
    }

    /// <summary>
    /// Reverses the offset for values above it: 13 becomes 3. A value equal to the offset, 10,
    /// stays 10 because the test is strictly greater.
    /// </summary>
    public static int GetTierFromSessionTier(int tier)
    {
        if (tier > civilTierOffset) {
            tier -= civilTierOffset;
        }
        return tier;
    }

    /// <summary>
    /// Used for quick-start master-server hosts and as the LAN discovery filter. param is the
    /// searcher's own encoded params. Every listed setting must match exactly, the clans-only rules
    /// each apply in one direction, and the session tiers must lie within the game type's allowed
    /// difference. Hosts without a config field never pass.
    /// </summary>
    public virtual bool FilterSession(NetSessionInfo session, object param)
    {
        if (ReferenceEquals(session.customParams,null) || session.customParams.Length<2) {
            return false;
        }
        MultiplayerGameConfig sessionConfig = GetSessionConfigFromCustomParams(session.customParams[1]);
        MultiplayerGameConfig searchConfig = GetSessionConfigFromCustomParams(param as string);
        if (sessionConfig.playersCount != searchConfig.playersCount) {
            return false;
        }
        if (sessionConfig.gameType != searchConfig.gameType) {
            return false;
        }
        if (sessionConfig.timeLimit != searchConfig.timeLimit) {
            return false;
        }
        // A clans-only host needs a searcher with a clan id other than zero.
        if (sessionConfig.clansOnlyGame && searchConfig.localPlayerClanId==0) { //if session is clan only game then player must join to clan
            return false;
        }
        if (searchConfig.clansOnlyGame && !sessionConfig.clansOnlyGame) { //if client want only clan games then server must returns clanOnlyGame games
            return false;
        }
        if (sessionConfig.useMortars != searchConfig.useMortars) {
            return false;
        }
        if (sessionConfig.speed2x != searchConfig.speed2x) {
            return false;
        }
        if (sessionConfig.racingLaps != searchConfig.racingLaps) {
            return false;
        }
        if (sessionConfig.racingAmmoDrops != searchConfig.racingAmmoDrops) {
            return false;
        }
        // Example, if the allowed difference were 1: host tier 3 with searcher tier 4 passes, but
        // a civil searcher at 13 against host 3 fails, since the gap is 10.
        int sessTier = GetSessionTier(sessionConfig.localPlayerShip.id);
        int searchTier = GetSessionTier(searchConfig.localPlayerShip.id);
        if (Mathf.Abs(sessTier-searchTier) > MultiplayerConfig.GetAllowedTiersDifference(sessionConfig.gameType)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Host-side check for each joiner: 0 admits, 1 and 2 refuse. The ban list is checked first, so
    /// a banned player who also fails the clans-only rule gets 1.
    /// </summary>
    public virtual int CheckCustomRefuseJoiningPlayer(NetSessionInfo sessionInfo, uint playerUID, uint playerClanId)
    {
        if (sessionInfo.customParams.Length>=4 && IsPlayerUIDOnBannedPlayersCustomParamsList(sessionInfo.customParams[3], playerUID)) {
            return 1; //player banned
        }
        if (!ReferenceEquals(MultiplayerGame.instance,null) && !MultiplayerGame.instance.CanPlayerJoinClansOnlyGame(playerUID,playerClanId)) { //for now can only check this locally when joined to existing server so for player that create or don't join clan but select settig "only clan games" on start screen this check not working
            return 2; //clans only game
        }
        return 0;
    }
		
    public virtual NetSessionInfo GetSessionInfoForMasterServer(NetSessionInfo sessionInfo)
    {
        //cut list with banned players when we send to master server, since on server side if listBanned is too big then can be problems with sending proper data in udp, and then whole session is not visible in lan session or list with session from master server
        NetSessionInfo ret = new NetSessionInfo();
        ret.Copy(sessionInfo);
        if (ret.customParams.Length < 4) return ret;
        // Cuts field 3 just before the separator whose count reaches maxBannedPlayersSendToMaster.
        // With a limit of 2, "1;2;3;4" becomes "1;2". Lists with fewer separators go out whole.
        int counter = 0;
        for (int i=0; i<ret.customParams[3].Length; i++) {
            if (ret.customParams[3][i] == ';') {
                counter++;
                if (counter == MultiplayerConfig.maxBannedPlayersSendToMaster) {
                    ret.customParams[3] = ret.customParams[3].Substring(0, i);
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Quick start searches the LAN or the master server and hosts only when nothing fits. Manual
    /// mode hosts at once.
    /// </summary>
    public virtual void StartGame(MultiplayerGameConfig _gameConfig)
    {
        gameConfig = new MultiplayerGameConfig(); //copy it to unlink from callbacks
        gameConfig.Copy(_gameConfig);
		if (isCurrQuickStartGameMode) {
	        ShowScreen(waitForQuickStartScreen, UIState.waitForQuickStartScreen);
	        // Discovery gets FilterSession and this player's encoded params, so hosts that don't
	        // fit are reported as filtered instead of being joined.
	        if (gameConfig.onlyLANSession) {
	            currSessionState = SessionState.searchingLanSession;
	            CreateNetworking();
	            Networking.Instance.DiscoverSessionOnLAN(new NetLANDiscoveryParams(), FilterSession, GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode));
	            waitForQuickStartScreen.UpdateInfo();
	        } else {
	            // List state is reset before the request, so that
	            // Event_receivedMasterServerSession starts a fresh list and Update sees a running
	            // request.
	            listHostsFromMaster = null;
	            haveMoreHostsFromMaster = false;
	            isGettingHostsFromMaster = true;
	            currSessionState = SessionState.waitingForSessionsListFromMaster;
                CreateNetworking();
                Networking.Instance.GetMasterServerSessions(GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode), 0, (byte)MultiplayerConfig.getMaxSessionsFromMaster);
                DevConsole.Log("Net: StartRequestList from masterServer");
                waitForQuickStartScreen.UpdateInfo();
	        }
		} else {
			CreateSession();
		}
    }

    /// <summary>
    /// Encodes the config as 18 comma-separated fields in a fixed order: ship id, map, player
    /// count, game type, session tier, allowed tier difference, tier masks, a constant 1,
    /// quick-start flag, then time limit to racing ammo drops. GetSessionConfigFromCustomParams
    /// reads them back by position and checks the length before each field from index 9 onward. New
    /// fields therefore go at the end.
    /// </summary>
    public static string GetSessionCustomParams(MultiplayerGameConfig gameConfig, bool quickStart)
    {
        return ""
            + gameConfig.localPlayerShip.id + ","
            + gameConfig.map + ","
            + gameConfig.playersCount + ","
            + ((int)gameConfig.gameType) + ","
            + GetSessionTier(gameConfig.localPlayerShip.id) + ","
            + MultiplayerConfig.GetAllowedTiersDifference(gameConfig.gameType) + ","
            + Player.GetShipsTiersMasksAvailableForMultiplayer() + ","
            + (1) + ","
            + (quickStart ? 1 : 0) + ","
            + gameConfig.timeLimit + ","
            + (gameConfig.reservedGame ? 1 : 0) + ","
            + (gameConfig.clansOnlyGame ? 1 : 0) + ","
            + gameConfig.localPlayerClanId + ","
            + gameConfig.localPlayerClanTag + ","
            + (gameConfig.useMortars ? 1 : 0) + ","
            + (gameConfig.speed2x ? 1 : 0) + ","
            + (gameConfig.racingLaps) + ","
            + (gameConfig.racingAmmoDrops ? 1 : 0)
            ;
    }

    /// <summary>
    /// Fewer than four fields logs an error and returns defaults with an empty ship. Each later
    /// field is read only if the string is long enough, so a ten-field string fills the time limit
    /// and keeps defaults after it. A non-numeric field makes int.Parse throw a FormatException.
    /// </summary>
    public static MultiplayerGameConfig GetSessionConfigFromCustomParams(string @params)
    {
        MultiplayerGameConfig ret = new MultiplayerGameConfig();
        ret.localPlayerShip = new MultiplayerShipInfo();
        string[] arrayParams = @params.Split(","[0]);
        if (arrayParams.Length < 4) {
            Debug.LogError("Net: GetSessionConfigFromCustomParams - not enough params");
            return ret;
        }		
        ret.localPlayerShip.id = int.Parse(arrayParams[0]);
        ret.map = int.Parse(arrayParams[1]);
        ret.playersCount = int.Parse(arrayParams[2]);
        ret.gameType = (eMultiGameType)int.Parse(arrayParams[3]);
        if (arrayParams.Length >= 10) ret.timeLimit = int.Parse(arrayParams[9]);
        if (arrayParams.Length >= 11) ret.reservedGame = (int.Parse(arrayParams[10]) != 0);
        if (arrayParams.Length >= 12) ret.clansOnlyGame = (int.Parse(arrayParams[11]) != 0);
        if (arrayParams.Length >= 13) ret.localPlayerClanId = (uint)int.Parse(arrayParams[12]);
        if (arrayParams.Length >= 14) ret.localPlayerClanTag = arrayParams[13];
        if (arrayParams.Length >= 15) ret.useMortars = (int.Parse(arrayParams[14]) != 0);
        if (arrayParams.Length >= 16) ret.speed2x = (int.Parse(arrayParams[15]) != 0);
        if (arrayParams.Length >= 17) ret.racingLaps = (int.Parse(arrayParams[16]));
        if (arrayParams.Length >= 18) ret.racingAmmoDrops = (int.Parse(arrayParams[17]) != 0);
        return ret;
    }

    /// <summary>
    /// Same 18-field layout as GetSessionCustomParams, with -1 in most setting fields, 0 for the
    /// flags, and the player's tier masks and clan in their places.
    /// </summary>
    public static string GetSessionManualSearchCustomParams()
    {
        return ""
            + (-1) + ","
                + (-1) + ","
                + (-1) + ","
                + (-1) + ","
                + (-1) + ","
                + (-1) + ","
                + (Player.GetShipsTiersMasksAvailableForMultiplayer()) + ","
                + ("1") + ","
                + (0) + ","
                + (-1) + ","
                + (0) + ","
                + (0) + ","
                + (CloudSave_UserSession.logged_clan_id) + ","
                + (CloudSave_UserSession.logged_clan_tag) + ","
                + (-1) + ","
                + (-1) + ","
                + (-1) + ","
                + (-1)
                ;
    }

    /// <summary>
    /// Joins the local ban list with semicolons, so ids 5 and 9 give "5;9". A null or empty list
    /// gives an empty string.
    /// </summary>
    public static string GetBannedPlayersCustomParamsList()
    {
        string ret = string.Empty;
        if (Player.netBannedPlayersIDs != null && Player.netBannedPlayersIDs.Length > 0) {
            for (int i=0; i<Player.netBannedPlayersIDs.Length; i++) {
                if (ret.Length > 0) ret += ";";
                ret += Player.netBannedPlayersIDs[i];
            }            
        }
        return ret;
    }

    /// <summary>
    /// An empty list means nobody is banned. Entries that do not parse as uint are skipped.
    /// </summary>
    public static bool IsPlayerUIDOnBannedPlayersCustomParamsList(string bannedList, uint uid)
    {
        if (bannedList.Length == 0) {
            return false;
        }
        string[] arrayIds = bannedList.Split(";"[0]);
        for (int i=0; i<arrayIds.Length; i++) {
            uint id = 0;
            if (uint.TryParse(arrayIds[i], out id)) {
                if (id == uid) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Switches to manual mode, resets the list state and asks for the first page (start id 0). The
    /// info screen's session state, waitingForSessionsListFromMaster, is what Update watches to
    /// open the list.
    /// </summary>
    public virtual void RequestManualSessionsList()
    {
        CreateNetworking();
        isCurrQuickStartGameMode = false;
        listHostsFromMaster = null;
        haveMoreHostsFromMaster = false;
        isGettingHostsFromMaster = true;
        Networking.Instance.GetMasterServerSessions(GetSessionManualSearchCustomParams(), 0, (byte)manualSessionsListScreen.getMaxSessionsCount);
        DevConsole.Log("StartRequestList from masterServer");
        SwitchToInfoScreen(UIState.waitingForSessionsListInfo, Trl.Get("tNetConnectingToMasterServer"), SessionState.waitingForSessionsListFromMaster);
    }

    /// <summary>
    /// Pages by passing the masterServerSessionID of the last listed host as the start point. New
    /// hosts are appended to the same list by Event_receivedMasterServerSession.
    /// </summary>
    public virtual void RequestMoreManualHostsFromMaster()
    {
        haveMoreHostsFromMaster = false;
        isGettingHostsFromMaster = true;
        uint lastSessionID = 0;
        if (listHostsFromMaster != null && listHostsFromMaster.Count > 0) lastSessionID = listHostsFromMaster[listHostsFromMaster.Count-1].masterServerSessionID;
        Networking.Instance.GetMasterServerSessions(GetSessionManualSearchCustomParams(), lastSessionID, (byte)manualSessionsListScreen.getMaxSessionsCount);
    }

    /// <summary>
    /// Hosts a session from gameConfig. The custom params hold the name at index 0, the encoded
    /// config at 1, the account id at 2 and the ban list at 3. IsSessionBannedFromJoin,
    /// FilterSession and JoinSessionAndSelectShip read these same positions.
    /// </summary>
    public virtual void CreateSession()
    {
		currSessionState = SessionState.creatingSession;
        if (isCurrQuickStartGameMode) {
            waitForQuickStartScreen.UpdateInfo();
        }
        if (session != null) { //for any case, when networking != 0, but session not exists yet
            session.Destroy();
            session = null;
        }
        CreateNetworking();

        NetCreateSessionParams netParams = new NetCreateSessionParams();
        
        netParams.sessionInfo.maxPlayersCount = (byte)gameConfig.playersCount;
        netParams.localPlayerName = gameConfig.localPlayerName;
        netParams.localPlayerAccountUID = CloudSave_UserSession.logged_account_id;
        netParams.localPlayerClanId = CloudSave_UserSession.logged_clan_id;
        netParams.localPlayerClanTag = CloudSave_UserSession.logged_clan_tag;
        
        netParams.sessionInfo.customParams = new string[4]; //player name will be in netParams.name, but it is also readeable from list sessions so for overview also store it in netParams.customParams
        netParams.sessionInfo.customParams[0] = gameConfig.localPlayerName;
        netParams.sessionInfo.customParams[1] = GetSessionCustomParams(gameConfig, isCurrQuickStartGameMode);
        netParams.sessionInfo.customParams[2] = CloudSave_UserSession.logged_account_id.ToString();
        netParams.sessionInfo.customParams[3] = GetBannedPlayersCustomParamsList(); //send it as custom param, since we have each down to hundred chars and each userID can be uint32 consist of 10 chars and separator so there is space for like 8-9 userIDs and it is a little
			
        netParams.checkCustomRefuseJoiningPlayerCallback = CheckCustomRefuseJoiningPlayer;
        netParams.getSessionInfoForMasterServerCallback = GetSessionInfoForMasterServer;
        // LAN-only games skip UPnP, the public address lookup and master-server registration, and
        // broadcast on the LAN instead.
        netParams.openUPnP = !gameConfig.onlyLANSession;
        netParams.getPublicAddress = !gameConfig.onlyLANSession;
        netParams.registerOnMasterServer = !gameConfig.onlyLANSession;
        netParams.broadcastSessionOnLAN = gameConfig.onlyLANSession;
		
        session = Networking.Instance.CreateSession(netParams);
        // On success the game object is spawned at once, so the host is in the game from creation.
        // The wait screen or the manual launch screen follows.
        if (session == null) {
            SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetError_StartServerFailed"), SessionState.nothing);
        } else {
            DevConsole.Log("Net: created session");
            Networking.Instance.customLog -= Event_customLog;
            GameObject go = (GameObject) GameObject.Instantiate(multiplayerGamePrefab, Vector3.zero, Quaternion.identity);
            MultiplayerGame mult = (MultiplayerGame) go.GetComponent(typeof(MultiplayerGame));
            mult.Init(gameConfig, isCurrQuickStartGameMode);
            currSessionState = SessionState.createdSession;
            //show wait screen
            if (isCurrQuickStartGameMode) {
                waitForQuickStartScreen.UpdateInfo();
            } else {
                ShowScreen(manualLaunchSessionScreen, UIState.manualLaunchSessionScreen);
            }
        }
    }

    /// <summary>
    /// Refreshes the visible session screen now, and leaves the readiness checks to the next Update
    /// through changedPlayers.
    /// </summary>
    public virtual void OnGameChangedPlayers()
    {
        if (currUIState == UIState.waitForQuickStartScreen) {
            waitForQuickStartScreen.UpdateInfo();
        } else if (currUIState == UIState.manualLaunchSessionScreen) {
            manualLaunchSessionScreen.OnGameChangedPlayers();
        }
        changedPlayers = true;
    }

    public virtual List<NetSessionInfo> GetListHostsFromMaster()
    {
        return listHostsFromMaster;
    }

    public virtual bool HaveMoreHostsFromMaster()
    {
        return haveMoreHostsFromMaster;
    }

    public virtual bool IsGettingHostsFromMaster()
    {
        return isGettingHostsFromMaster;
    }

    /// <summary>
    /// Returns false when the uid is not listed. With resetOtherSessions, the chosen host moves to
    /// the front and all others are dropped, so [A,B,C] with B chosen becomes [B]. The host's
    /// settings overwrite gameConfig, networking stops, and Update joins once Networking is gone.
    /// </summary>
    public virtual bool OnRestartAndJoinOtherSession(int uid, bool resetOtherSessions)
    {
        int index = GetIndexOfHostFromMasterFromUID(uid);
        if (index < 0) return false;
        if (resetOtherSessions && listHostsFromMaster.Count>1) { //restart, client disconnected from session that search
            if (index>0) listHostsFromMaster.Insert(0, listHostsFromMaster[index]);
            listHostsFromMaster.RemoveRange(1, listHostsFromMaster.Count-1);
            index = 0;
        }
        if (gameConfig != null && listHostsFromMaster[index].customParams.Length>=2) {
            MultiplayerGameConfig preservedSessionCustomParam = GetSessionConfigFromCustomParams(listHostsFromMaster[index].customParams[1]);
            gameConfig.map = preservedSessionCustomParam.map;
            gameConfig.hour = preservedSessionCustomParam.hour;
            gameConfig.allowStorm = preservedSessionCustomParam.allowStorm;
            gameConfig.playersCount = preservedSessionCustomParam.playersCount;
            gameConfig.gameType = preservedSessionCustomParam.gameType;
            gameConfig.onlyLANSession = preservedSessionCustomParam.onlyLANSession;
            gameConfig.reservedGame = preservedSessionCustomParam.reservedGame;
            gameConfig.timeLimit = preservedSessionCustomParam.timeLimit;
            gameConfig.clansOnlyGame = preservedSessionCustomParam.clansOnlyGame;
            gameConfig.useMortars = preservedSessionCustomParam.useMortars;
            gameConfig.speed2x = preservedSessionCustomParam.speed2x;
            gameConfig.racingLaps = preservedSessionCustomParam.racingLaps;
            gameConfig.racingAmmoDrops = preservedSessionCustomParam.racingAmmoDrops;
        }
        // StopNetwork sets listHostsFromMaster to null, so the list is saved here and put back for
        // Update to use.
        List<NetSessionInfo> preservedlistHostsFromMaster = listHostsFromMaster;
        listHostsFromMaster = null;
        StopNetwork();
        listHostsFromMaster = preservedlistHostsFromMaster;
        joinSessionAfterRestartingUID = uid;
        currSessionState = SessionState.restarting;
        ShowScreen(waitForQuickStartScreen);
        waitForQuickStartScreen.UpdateInfo();
        return true;
    }

    /// <summary>
    /// Opened from the start-game screen. Tiers of -1 mean no range limit is passed, and selection
    /// goes to startGameScreen.
    /// </summary>
    public virtual void OnSelectShip()
    {
        selectShipsTierMin = -1;
        selectShipsTierMax = -1;
        selectedShipInShipsScreen = false;
        selectShipsScreen.SetMultiplayerMatchingTiers(selectShipsTierMin, selectShipsTierMax);
        ShowScreen(selectShipsScreen);
    }

    public virtual void OnSelectCargoShop(bool fromLaunchSession)
    {
        ShowScreen(shopWindow);
    }

    /// <summary>
    /// While a game exists, the shop was reached from the launch screen, so it returns there
    /// together with that screen's own refresh.
    /// </summary>
    public virtual void OnBackFromCargoShop()
    {
        if (MultiplayerGame.instance) {
            ShowScreen(manualLaunchSessionScreen);
            manualLaunchSessionScreen.OnBackFromCargoShop();
        } else {
            ShowScreen(startGameScreen);
        }
    }

    /// <summary>
    /// Builds gameConfig from the host's encoded params with an empty ship slot and this player's
    /// name and clan, then joins. The translated default name is used when no player name is logged
    /// in.
    /// </summary>
    public virtual void OnSelectedManualHost(int uid)
    {
        int index = GetIndexOfHostFromMasterFromUID(uid);
        if (index < 0) return;
        isCurrQuickStartGameMode = false;
        if (listHostsFromMaster[index].customParams.Length>=2) {
            gameConfig = GetSessionConfigFromCustomParams(listHostsFromMaster[index].customParams[1]);
            gameConfig.localPlayerShip.id = 0;
            gameConfig.localPlayerShip.localIndex = -1;
            gameConfig.localPlayerShip.uid = -1;
            gameConfig.localPlayerShip.save = string.Empty;
            if (CloudSave_UserSession.logged_player_name.Length > 0) {
                gameConfig.localPlayerName = CloudSave_UserSession.logged_player_name;
            } else {
                gameConfig.localPlayerName = Trl.Get("tNetDefaultPlayerName");
            }
            gameConfig.localPlayerClanId = CloudSave_UserSession.logged_clan_id;
            gameConfig.localPlayerClanTag = CloudSave_UserSession.logged_clan_tag;
        }
        JoinSessionAndSelectShip(uid);
    }

    /// <summary>
    /// Limits ship choice to the host's session tier plus or minus the allowed difference, with the
    /// minimum floored at 0. Host tier 3 with a difference of 1 gives 2 to 4. The host must have a
    /// config field at index 1.
    /// </summary>
    public virtual void JoinSessionAndSelectShip(int uid)
    {
        int index = GetIndexOfHostFromMasterFromUID(uid);
        if (index < 0) return;
        MultiplayerGameConfig sessionConfig = GetSessionConfigFromCustomParams(listHostsFromMaster[index].customParams[1]);
        selectShipsTierMin = Mathf.Max(GetSessionTier(sessionConfig.localPlayerShip.id) - MultiplayerConfig.GetAllowedTiersDifference(sessionConfig.gameType), 0);
        selectShipsTierMax = GetSessionTier(sessionConfig.localPlayerShip.id) + MultiplayerConfig.GetAllowedTiersDifference(sessionConfig.gameType);
        selectedShipInShipsScreen = false;
        selectShipsScreen.SetMultiplayerMatchingTiers(selectShipsTierMin, selectShipsTierMax);
        if (gameConfig != null && gameConfig.localPlayerShip!=null) { //clear selected ship when we change server
            gameConfig.localPlayerShip.id = 0;
            gameConfig.localPlayerShip.localIndex = -1;
            gameConfig.localPlayerShip.uid = -1;
            gameConfig.localPlayerShip.save = string.Empty;
        }
        // Quick start restarts networking to join this host alone; if the uid has gone, the wait
        // screen shows instead. Manual mode joins directly.
        if (isCurrQuickStartGameMode) {
            joinSessionAfterRestartingUID = uid; 
            if (!OnRestartAndJoinOtherSession(joinSessionAfterRestartingUID, true)) {
                ShowScreen(waitForQuickStartScreen);
				return;
            }
        } else {
            JoinToSession(listHostsFromMaster[index]);
        }
    }

    /// <summary>
    /// Opened from the start-game screen: just return there. When joining, a picked ship is sent to
    /// the game and the session screen returns. With no pick, quick start goes back to waiting and
    /// manual mode leaves the session.
    /// </summary>
    public virtual void OnBackFromSelectShipsScreen()
    {
        if (selectShipsTierMin < 0) {
            ShowScreen(startGameScreen);
        } else {
            if (selectedShipInShipsScreen) {
                if (MultiplayerGame.instance) MultiplayerGame.instance.SetLocalPlayerSelectedShip(gameConfig.localPlayerShip.id, gameConfig.localPlayerShip.localIndex, gameConfig.localPlayerShip.uid, gameConfig.localPlayerShip.save);
                if (isCurrQuickStartGameMode) {
                    ShowScreen(waitForQuickStartScreen);
                } else {
                    ShowScreen(manualLaunchSessionScreen, UIState.manualLaunchSessionScreen);
                }
            } else {
                if (isCurrQuickStartGameMode) {
                    ShowScreen(waitForQuickStartScreen);
                } else {
                    // Leaves the session first, then shows the list again, so the start screen
                    // only appears for a moment; the list is kept through the network's stop.
                    List<NetSessionInfo> preservedlistHostsFromMaster = listHostsFromMaster;
                    SwitchToStartScreen();
                    listHostsFromMaster = preservedlistHostsFromMaster;
                    // StopNetwork set this to true. False tells the list screen that no request is
                    // running.
                    isGettingHostsFromMaster = false;
                    ShowScreen(manualSessionsListScreen, UIState.manualSessionsListScreen);
                }
            }
        }
    }

    /// <summary>
    /// Needs gameConfig for the LAN flag and the name. The join completes in
    /// Event_joinSessionCompleted or fails in Event_destroyedSession. A null session from
    /// JoinSession fails at once.
    /// </summary>
    public virtual void JoinToSession(NetSessionInfo info)
    {
        DevConsole.Log("Net: JoinToSession "+info.hostAddress);
        currSessionState = SessionState.joiningToSession;
        CreateNetworking();
        
        NetJoinSessionParams netParams = new NetJoinSessionParams(info);
        
        netParams.openUPnP = !gameConfig.onlyLANSession;
        netParams.getPublicAddress = !gameConfig.onlyLANSession;
        netParams.localPlayerName = gameConfig.localPlayerName;
        netParams.localPlayerAccountUID = CloudSave_UserSession.logged_account_id;
        netParams.localPlayerClanId = CloudSave_UserSession.logged_clan_id;
        netParams.localPlayerClanTag = CloudSave_UserSession.logged_clan_tag;
        
        session = Networking.Instance.JoinSession(netParams);
        if (session == null) {
            SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetError_FailedJoinServer"), SessionState.nothing);
        }else{
            DevConsole.Log("Net: connecting to: "+info.hostAddress);
            if (isCurrQuickStartGameMode) {
                waitForQuickStartScreen.UpdateInfo();
            } else {
                SwitchToInfoScreen(UIState.joiningToSession, Trl.Get("tNetConnectingServer"), SessionState.joiningToSession);
            }
        }		
    }

    /// <summary>
    /// Hides every known screen except the target, always hides both chat keyboards, then activates
    /// the target. Passing null only hides things, which the chats and the premium shop use to show
    /// their own windows.
    /// </summary>
    protected virtual void ShowScreen(MonoBehaviour screen)
    {
        if (screen != infoScreen && infoScreen.gameObject.activeSelf)
            infoScreen.gameObject.SetActive(false);
        if (screen != startScreen && startScreen.gameObject.activeSelf)
            startScreen.gameObject.SetActive(false);
        if (screen != playerScoreScreen && playerScoreScreen.gameObject.activeSelf)
            playerScoreScreen.gameObject.SetActive(false);
        if (screen != leaderboardsScreen && leaderboardsScreen.gameObject.activeSelf)
            leaderboardsScreen.gameObject.SetActive(false);
        if (screen != tournamentsScreen && tournamentsScreen.gameObject.activeSelf)
            tournamentsScreen.gameObject.SetActive(false);
        if (screen != settingsScreen && settingsScreen.gameObject.activeSelf)
            settingsScreen.gameObject.SetActive(false);
        if (screen != startGameScreen && startGameScreen.gameObject.activeSelf)
            startGameScreen.gameObject.SetActive(false);
        if (screen != waitForQuickStartScreen && waitForQuickStartScreen.gameObject.activeSelf)
            waitForQuickStartScreen.gameObject.SetActive(false);
        if (screen != manualLaunchSessionScreen && manualLaunchSessionScreen.gameObject.activeSelf)
            manualLaunchSessionScreen.gameObject.SetActive(false);
        if (screen != manualSessionsListScreen && manualSessionsListScreen.gameObject.activeSelf)
            manualSessionsListScreen.gameObject.SetActive(false);
        if (screen != selectShipsScreen && selectShipsScreen.gameObject.activeSelf)
            selectShipsScreen.gameObject.SetActive(false);
        if (screen != shopWindow && shopWindow.gameObject.activeSelf)
            shopWindow.gameObject.SetActive(false);
        if (screen != gameRulesScreen && gameRulesScreen.gameObject.activeSelf)
            gameRulesScreen.gameObject.SetActive(false);
        if (screen != clanSetupScreen && clanSetupScreen.gameObject.activeSelf)
            clanSetupScreen.gameObject.SetActive(false);
        if (screen != clanMainScreen && clanMainScreen.gameObject.activeSelf)
            clanMainScreen.gameObject.SetActive(false);
        if (screen != clanMembersScreen && clanMembersScreen.gameObject.activeSelf)
            clanMembersScreen.gameObject.SetActive(false);
        if (screen != clanRulesScreen && clanRulesScreen.gameObject.activeSelf)
            clanRulesScreen.gameObject.SetActive(false);
        if (screen != clanInviteScreen && clanInviteScreen.gameObject.activeSelf)
            clanInviteScreen.gameObject.SetActive(false);
        if (sessionChatInputKeyboard.gameObject.activeSelf)
            sessionChatInputKeyboard.gameObject.SetActive(false);
        if (sessionChatKeyboard.gameObject.activeSelf)
            sessionChatKeyboard.gameObject.SetActive(false);
        if (screen && !screen.gameObject.activeSelf)
            screen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each overload runs the one below it and then sets one more state, so the screen switch
    /// always comes before the state change.
    /// </summary>
    protected virtual void ShowScreen(MonoBehaviour screen, UIState stateUI)
    {
        ShowScreen(screen);
        currUIState = stateUI;
    }

    protected virtual void ShowScreen(MonoBehaviour screen, UIState stateUI, SessionState stateSession)
    {
        ShowScreen(screen, stateUI);
        currSessionState = stateSession;
    }

    protected virtual void SwitchToStartScreen()
    {
        SwitchToStartScreen(true);
    }

    /// <summary>
    /// Passing false keeps networking up, for returns from a match or from screens that never start
    /// it. Each visit also tries a throttled fetch of player messages.
    /// </summary>
    protected virtual void SwitchToStartScreen(bool stopNetwork)
    {
        if (stopNetwork) { //key msg was from info screen
                StopNetwork();
        }
        ShowScreen(startScreen, UIState.startScreen, SessionState.nothing);
        UpdateGetPlayerMessages();
    }

    protected virtual void SwitchToStartGameScreen(bool quickMode)
    {
        SwitchToStartGameScreen(quickMode, true);
    }

    /// <summary>
    /// Sets the mode flag that every later step of the flow branches on.
    /// </summary>
    protected virtual void SwitchToStartGameScreen(bool quickMode, bool stopNetwork)
    {
        if (stopNetwork) { //key msg was from info screen
            StopNetwork();
        }
        isCurrQuickStartGameMode = quickMode;
        ShowScreen(startGameScreen, UIState.startGameScreen, SessionState.nothing);
    }

    protected virtual void SwitchToInfoScreen(UIState stateUI, string info)
    {
        ShowScreen(infoScreen, stateUI);
        infoScreen.Show(info);
    }

    protected virtual void SwitchToInfoScreen(UIState stateUI, string info, SessionState stateSession)
    {
        SwitchToInfoScreen(stateUI, info);
        currSessionState = stateSession;
    }

    public virtual void OnBackFromStartGameScreen()
    {
        SwitchToStartScreen();
    }

    public virtual void OnBackFromManualLaunchSessionScreen()
    {
        SwitchToStartScreen();
    }

    public virtual void OnBackFromManualSessionListScreen()
    {
        SwitchToStartScreen();
    }

    public virtual void OnBackFromSettingsNoPlayerName()
    {
        if (CloudSave_UserSession.logged_player_name.Length == 0) {
            ShowInfoPlayerNameMessage(Trl.Get("tNetInfoDefinePlayerName"));
        } else if (CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkBeg)>=0 || CloudSave_UserSession.logged_player_name.IndexOf(MultiplayerConfig.clanTagMarkEnd)>=0) {
            ShowInfoPlayerNameMessage(Trl.Get("tNetInfoRemoveClanSignsFromName"));
        } else {
            SwitchToStartScreen(false);
        }
    }

    /// <summary>
    /// Leaves the session through the start screen, which stops networking, and then shows the
    /// notice on top.
    /// </summary>
    public virtual void OnRemoveFromSessionByHost()
    {
        SwitchToStartScreen();
        SwitchToInfoScreen(UIState.failedInfo, Trl.Get("tNetInfoRemovedFromSessionByHost"), SessionState.nothing);
    }

    /// <summary>
    /// Coroutine that tells Player the menu was left, fades out for one second, then loads the game
    /// level.
    /// </summary>
    public virtual IEnumerator OnBackFromStartScreen()
    {
        if (insideBackFromStartScreen) {
            yield break;
        }
        insideBackFromStartScreen = true;
        Player.BackFromMulti(eBackFromMulti.BackFromSessionMenu, eMultiGameType.eMultiGameTypeNone);
        MUI_Fade.Out(1f);
        yield return new WaitForSeconds(1f);
        LoadingLevel.LoadLevel(LoadingLevel.levelGame, true);
        insideBackFromStartScreen = false;
    }

    public virtual void OnQuickPlayGameFromStartScreen()
    {
        SwitchToStartGameScreen(true);
    }

    public virtual void OnCreateSessionFromStartScreen()
    {
        SwitchToStartGameScreen(false);
    }

    public virtual void OnJoinSessionFromStartScreen()
    {
        RequestManualSessionsList();
    }

    public virtual void OnShowPlayerScoreScreen()
    {
        ShowScreen(playerScoreScreen, UIState.playerScoreScreen, SessionState.nothing);
    }

    public virtual void OnShowLeaderboardsScreen()
    {
        ShowScreen(leaderboardsScreen, UIState.leaderboardsScreen, SessionState.nothing);
    }

    public virtual void OnShowTournamentsScreen()
    {
        ShowScreen(tournamentsScreen, UIState.tournamentsScreen, SessionState.nothing);
    }


    public virtual void OnShowSettingsScreen()
    {
        ShowScreen(settingsScreen, UIState.settingsScreen, SessionState.nothing);
    }
    public virtual void OnOpenGlobalChat()
    {
        // All screens are hidden, and the chat object opens its own display.
        ShowScreen(null, UIState.globalChat, SessionState.nothing);
        globalChat.OpenChat();
    }
    public virtual void OnBackFromGlobalChat()
    {
        SwitchToStartScreen(false);
    }

    public virtual void OnOpenSessionChat()
    {
        //not change UI state, go directly to chat
        ShowScreen(null, currUIState, currSessionState);
        // showInputOnlyKeyboard selects the input-only keyboard instead of the full one.
        MultiplayerGameChatScreenKeyboard chatKeyboard = (!ChatScreenKeyboard.showInputOnlyKeyboard) ? sessionChatKeyboard : sessionChatInputKeyboard;
        chatKeyboard.gameObject.SetActive(true);
    }

    /// <summary>
    /// Forwards a chat line to any open chat keyboard, and makes the chat button blink on whichever
    /// session screen is active.
    /// </summary>
    public virtual void OnReceivedSessionChat(string chat)
    {
		if (sessionChatInputKeyboard && sessionChatInputKeyboard.gameObject.activeInHierarchy) {
			sessionChatInputKeyboard.OnReceivedMultiplayerChat();
		}
		if (sessionChatKeyboard && sessionChatKeyboard.gameObject.activeInHierarchy) {
			sessionChatKeyboard.OnReceivedMultiplayerChat();
		}	
		if (manualLaunchSessionScreen.gameObject.activeInHierarchy) {
			manualLaunchSessionScreen.BlinkChatButton();
		}
		if (waitForQuickStartScreen.gameObject.activeInHierarchy) {
			waitForQuickStartScreen.BlinkChatButton();
		}
    }

    /// <summary>
    /// Returns to the screen recorded in currUIState, which OnOpenSessionChat left unchanged.
    /// </summary>
    public virtual void OnBackFromSessionChat()
    {
        if (currUIState == UIState.manualLaunchSessionScreen) {
            ShowScreen(manualLaunchSessionScreen, UIState.manualLaunchSessionScreen);
        } else if (currUIState == UIState.waitForQuickStartScreen) {
            ShowScreen(waitForQuickStartScreen, UIState.waitForQuickStartScreen);
        } else {
            SwitchToStartScreen(); //should never happen
        }
    }

    public virtual void OnBackToStartScreen()
    {
        SwitchToStartScreen();
    }

    public virtual void OnBackFromWaitForQuickStartScreen()
    {
        SwitchToStartGameScreen(true);
    }

    /// <summary>
    /// The back target depends on what the info screen showed. It can cancel a pending list
    /// request, return to start-game or start, host after a filtered LAN find, or open settings for
    /// a name problem.
    /// </summary>
    public virtual void OnBackFromInfoScreen()
    {
        if (currUIState == UIState.waitingForSessionsListInfo && Networking.Instance) {
            Networking.Instance.StopGettingMasterServerSessions();
        }
        if (currUIState == UIState.failedInfoRegisterServer || currUIState == UIState.failedInfoInvalidMasterServerVersion) {
            if (isCurrQuickStartGameMode) {
                SwitchToStartGameScreen(true);
            } else {
                SwitchToStartScreen();
            }
        } else if (currUIState == UIState.infoLanFoundFilteredSession) {
            // The player accepted not joining the differing LAN host, so this client hosts
            // instead.
            ShowScreen(waitForQuickStartScreen, UIState.waitForQuickStartScreen);
            CreateSession();
        } else if (currUIState == UIState.infoChangePlayerName) {
            OnShowSettingsScreen();
        } else {
            SwitchToStartScreen();
        }
    }

    public virtual void OnShowGameRulesScreen()
    {
        ShowScreen(gameRulesScreen, UIState.gameRulesScreen, SessionState.nothing);
    }

    public virtual void ShowInfoPlayerNameMessage(string text)
    {
        SwitchToInfoScreen(UIState.infoChangePlayerName, text, SessionState.nothing);
    }

    /// <summary>
    /// The name, tag and clan-name checks return true when the bad-word manager finds no bad word
    /// and no punctuation in the text.
    /// </summary>
    public static bool FilterBadWordPlayerName(string playerName)
    {
        return !Crosstales.BadWord.MultiManager.Contains(playerName, ManagerMask.BadWord | ManagerMask.Punctuation, new string[0]);
    }

    public static bool FilterBadWordClanTag(string clanTag)
    {
        return !Crosstales.BadWord.MultiManager.Contains(clanTag, ManagerMask.BadWord | ManagerMask.Punctuation, new string[0]);
    }

    public static bool FilterBadWordClanName(string clanName)
    {
        return !Crosstales.BadWord.MultiManager.Contains(clanName, ManagerMask.BadWord | ManagerMask.Punctuation, new string[0]);
    }
	
    /// <summary>
    /// The website check tests bad words only, so punctuation is allowed here.
    /// </summary>
    public static bool FilterBadWordClanWWW(string clanWWW)
    {
        return !Crosstales.BadWord.MultiManager.Contains(clanWWW, ManagerMask.BadWord, new string[0]);
    }

    /// <summary>
    /// Returns the chat with bad words replaced instead of rejecting it.
    /// </summary>
    public static string FilterBadWordChat(string chat)
    {
        return Crosstales.BadWord.MultiManager.ReplaceAll(chat, ManagerMask.BadWord, new string[0]);
    }

    //--------------------------------------
    // info box and message box

    protected class BoolCallback : Boo.Lang.ICallable
    {
        /// <summary>
        /// Adapts an Action&lt;bool&gt; to the Boo ICallable that the message box stores. Call
        /// casts args[0] to bool, so callers must pass a bool first.
        /// </summary>
        private Action<bool> callback;

        public BoolCallback(Action<bool> callback)
        {
            this.callback = callback;
        }

        public object Call(object[] args)
        {
            callback((bool)args[0]);
            return null;
        }
    }
                
    /// <summary>
    /// OK/Cancel and Yes/No show the two-button pair with different labels. Close and OK show only
    /// the single button. The callback replaces any earlier one, and null means no reaction.
    /// </summary>
    public virtual void ShowMessageBox(string msg, MultiMessageBoxButtons buttons, Boo.Lang.ICallable resultCallback)
    {
        messageBoxScreen.SetActive(true);
        messageBoxText.text = msg;
        // TextChanged is sent so that components on the text object can react to the new content.
        messageBoxText.gameObject.SendMessage("TextChanged");
        switch (buttons) {
        case MultiMessageBoxButtons.OK_Cancel:
            messageBoxTextOK.gameObject.transform.parent.gameObject.SetActive(true);
            messageBoxTextCancel.gameObject.transform.parent.gameObject.SetActive(true);
            messageBoxTextClose.gameObject.transform.parent.gameObject.SetActive(false);
            messageBoxTextOK.text = Trl.Get("tOK");
            messageBoxTextCancel.text = Trl.Get("tCancel");
            break;
        case MultiMessageBoxButtons.Yes_No:
            messageBoxTextOK.gameObject.transform.parent.gameObject.SetActive(true);
            messageBoxTextCancel.gameObject.transform.parent.gameObject.SetActive(true);
            messageBoxTextClose.gameObject.transform.parent.gameObject.SetActive(false);
            messageBoxTextOK.text = Trl.Get("tYes");
            messageBoxTextCancel.text = Trl.Get("tNo");
            break;
        case MultiMessageBoxButtons.Close:
            messageBoxTextOK.gameObject.transform.parent.gameObject.SetActive(false);
            messageBoxTextCancel.gameObject.transform.parent.gameObject.SetActive(false);
            messageBoxTextClose.gameObject.transform.parent.gameObject.SetActive(true);
            messageBoxTextClose.text = Trl.Get("tClose");
            break;
        case MultiMessageBoxButtons.OK:
            messageBoxTextOK.gameObject.transform.parent.gameObject.SetActive(false);
            messageBoxTextCancel.gameObject.transform.parent.gameObject.SetActive(false);
            messageBoxTextClose.gameObject.transform.parent.gameObject.SetActive(true);
            messageBoxTextClose.text = Trl.Get("tOK");
            break;
        }
        messageBoxResultCallback = resultCallback;
    }

    public virtual void OnMessageBoxOK()
    {
        messageBoxScreen.SetActive(false);
        if (messageBoxResultCallback != null) messageBoxResultCallback.Call(new object[]{true});
    }

    public virtual void OnMessageBoxCancel()
    {
        messageBoxScreen.SetActive(false);
        if (messageBoxResultCallback != null) messageBoxResultCallback.Call(new object[]{false});
    }

    /// <summary>
    /// Returns a new id on each call: the first box gets 1, the next 2.
    /// </summary>
    public virtual int ShowInfoBox(string msg)
    {
        infoBoxScreen.SetActive(true);
        infoBoxText.text = msg;
        infoBoxText.gameObject.SendMessage("TextChanged");
        currInfoBoxId++;
        return currInfoBoxId;
    }

    /// <summary>
    /// Example: boxes 1 and then 2 are shown; HideInfoBox(1) leaves box 2 open.
    /// </summary>
    public virtual void HideInfoBox(int infoBoxId)
    {
        if (infoBoxId == currInfoBoxId && infoBoxScreen.activeSelf) {
            infoBoxScreen.SetActive(false);
        }
    }

    //--------------------------------------
    // clan

    public virtual void OnShowClanScreen()
    {
        // With no clan, a premium clan leader or a player at freeCreateClanExpLevel or higher
        // opens setup. Anyone else sees a box leading to the premium shop. With a clan, the main
        // clan screen opens and later returns to the start screen.
        if (CloudSave_UserSession.logged_clan_id == 0) {
            if (Player.special != null && Player.special.HasPremiumClanLeader() || Player.GetLevel() >= MultiplayerConfig.freeCreateClanExpLevel) {
                ShowScreen(clanSetupScreen, UIState.clanSetupScreen, SessionState.nothing);
            } else {
                ShowMessageBox(Trl.GetFormat("tNetInfoCreateClanRequirements", MultiplayerConfig.freeCreateClanExpLevel.ToString()), MultiMessageBoxButtons.OK, new BoolCallback(CallbackInfoCreateClanRequirements));
            }          
        } else {
            ShowClanMainScreen(CloudSave_UserSession.logged_clan_id, null, UIState.startScreen);
        }
    }

    public virtual void OnShowSetupClanScreen()
    {
        ShowScreen(clanSetupScreen, UIState.clanSetupScreen, SessionState.nothing);
    }

    public virtual void ShowClanMainScreen(uint clan_id, ClanInfo clanInfo, UIState _backToScreen)
    {
        clanMainScreen.Init(clan_id, clanInfo, _backToScreen);
        ShowScreen(clanMainScreen, UIState.clanMainScreen, SessionState.nothing);
    }

    /// <summary>
    /// Only the start screen and the leaderboards are valid targets. Any other value logs an error
    /// and leaves the screen as it is.
    /// </summary>
    public virtual void OnBackFromClanMainScreen(UIState backToScreen)
    {
        switch (backToScreen) {
        case UIState.startScreen:
            SwitchToStartScreen();
            break;
        case UIState.leaderboardsScreen:
            OnShowLeaderboardsScreen();
            break;
        default:
            Debug.LogError("OnBackFromClanMainScreen - unknown backToScreen="+backToScreen);
            break;
        }
    }

    public virtual void ShowClanMembersListScreen(ClanInfo clanInfo, UIState backToScreen)
    {
        clanMembersScreen.Init(clanInfo, backToScreen);
        ShowScreen(clanMembersScreen, UIState.clanMembersScreen, SessionState.nothing);
    }
    
    /// <summary>
    /// Runs whichever button was pressed, since ret is ignored. The shop is told to return to the
    /// start screen.
    /// </summary>
    public virtual void CallbackInfoCreateClanRequirements(bool ret)
    {
        ShowScreen(null, UIState.premiumShop, SessionState.nothing);
        windowShopPremium.SetActive(true);
        GameIAPShop iap = (GameIAPShop)windowShopPremium.GetComponentInChildren(typeof(GameIAPShop));
        iap.SendMessage("SetMultiplayerSessionBackToStartScreen");
    }

    public virtual void OnShowClanRulesScreen()
    {
        ShowScreen(clanRulesScreen, UIState.clanRulesScreen, SessionState.nothing);
    }

    public virtual void ShowInviteToClanScreen(UIState backToScreen)
    {
        clanInviteScreen.Init(backToScreen);
        ShowScreen(clanInviteScreen, UIState.clanInviteScreen, SessionState.nothing);
    }

    /// <summary>
    /// Only a return to the members screen is handled. Other targets do nothing.
    /// </summary>
    public virtual void OnBackFromClanInviteScreen(UIState backToScreen)
    {
        switch (backToScreen) {
        case UIState.clanMembersScreen:
            ShowScreen(clanMembersScreen, UIState.clanMembersScreen, SessionState.nothing);
            break;
        }
    }

    //--------------------------------------
    // messages

    public virtual void UpdateGetPlayerMessages()
    {
        if ((DateTime.Now-lastRequestPlayerMessages).TotalMinutes < 2) return; //cut update messages between scene for fast working of some scenes
        // Only one fetch runs at a time. The result and error callbacks clear requestMessages.
        if (requestMessages) return;
        
        lastRequestPlayerMessages = DateTime.Now;
        requestMessages = MultiplayerWWW.GetPlayerMessages(GetPlayerMessagesCallbackResult, GetPlayerMessagesCallbackError);
    }

    /// <summary>
    /// Adds only messages whose id is not queued yet, so a fetch repeated before display causes no
    /// duplicates.
    /// </summary>
    public virtual void GetPlayerMessagesCallbackResult(PlayerMessage[] messages)
    {
        requestMessages = null;
        for (int i=0; i<messages.Length; i++) {
            int j=0;
            for (; j<playerMessages.Count; j++) {
                if (playerMessages[j].id == messages[i].id) break;
            }
            if (j >= playerMessages.Count) {
                playerMessages.Add(messages[i]);
            }
        }
    }

    public virtual void GetPlayerMessagesCallbackError(MultiplayerWWWErrorCode e)
    {
        requestMessages = null;
        Debug.Log("GetPlayerMessagesCallbackError: "+e);
    }

    public virtual void StepShowPlayerMessages()
    {
        // Messages appear only on the idle start screen, one at a time once no box is open, so they
        // never cover a session flow or each other.
        if (playerMessages.Count == 0 || currUIState != UIState.startScreen || currSessionState != SessionState.nothing || messageBoxScreen.activeSelf || infoBoxScreen.activeSelf) {
            return;
        }
        
        // Taken off the queue and marked received on the server before display, so it does not
        // come back even if a check below skips showing it.
        PlayerMessage msg = playerMessages[0];
        playerMessages.RemoveAt(0);
        
        //delete data on server about that we already receive player
        MultiplayerWWW.SetReceivedPlayerMessage(msg.id, SetReceivedPlayerMessageCallbackResult, SetReceivedPlayerMessageCallbackError);
        
        // Message types other than the three handled are dropped without being shown.
        switch (msg.type) {
        case 2: //invite to clan
            if (CloudSave_UserSession.logged_clan_id != 0) { //don't show invitation if player already has a clan
                return;
            }
            if (msg.@params.Length < 2) { //should never happen
                return;
            }
            inviteToClanMessage = msg;
            ShowMessageBox(Trl.GetFormat("tNetInviteToClanReceivedMessage", MultiplayerConfig.ClanTag(msg.@params[1]), msg.sender_name), MultiMessageBoxButtons.Yes_No, new BoolCallback(InviteToClanReceivedMessageCallback));
            break;
        case 3: //invite to clan reply
            if (msg.@params.Length < 2) { //should never happen
                return;
            }
            int reply = 0;
            // The reply is parsed as an int, giving 0 if unparsable. Positive means accepted, zero
            // refused, negative could not be accepted.
            int.TryParse(msg.@params[1], out reply);
            if (reply > 0) ShowMessageBox(Trl.GetFormat("tNetInviteToClanReplyAccepted", msg.sender_name), MultiMessageBoxButtons.Close, null);
            else if (reply == 0) ShowMessageBox(Trl.GetFormat("tNetInviteToClanReplyRefused", msg.sender_name), MultiMessageBoxButtons.Close, null);
            else if (reply < 0) ShowMessageBox(Trl.GetFormat("tNetInviteToClanReplyCannotBeAccepted", msg.sender_name), MultiMessageBoxButtons.Close, null);
            break;
        case 4: //removed from clan by leader
            string clanTag = null;
            if (msg.@params.Length >= 2) clanTag = msg.@params[1]; //param2 = current clan tag/name if exists else old clan tag/name else "???"
            else clanTag = "???";
            ShowMessageBox(Trl.GetFormat("tNetRemoveFromClanByLeader", MultiplayerConfig.ClanTag(clanTag), msg.sender_name), MultiMessageBoxButtons.Close, null);
            break;
        }
    }

    public virtual void SetReceivedPlayerMessageCallbackResult(WWWReplyResult result)
    {
        Debug.Log("SetReceivedPlayerMessageCallbackResult: "+result);
    }

    public virtual void SetReceivedPlayerMessageCallbackError(MultiplayerWWWErrorCode e)
    {
        Debug.Log("SetReceivedPlayerMessageCallbackError: "+e);
    }

    /// <summary>
    /// The invite's params[0] must parse as a uint id, otherwise the invite is dropped. The answer
    /// is sent with the sender id while an info box shows progress.
    /// </summary>
    public virtual void InviteToClanReceivedMessageCallback(bool ret)
    {
        if (inviteToClanMessage == null || inviteToClanMessage.@params.Length < 1) {
            inviteToClanMessage = null;
            return;
        }
        uint id;
        if (!uint.TryParse(inviteToClanMessage.@params[0], out id)) {
            inviteToClanMessage = null;
            return;
        }
        inviteToClanReply = ret;
        infoBoxId = ShowInfoBox(Trl.Get("tNetClanProcessingWWWRequest"));
        requestMessages = MultiplayerWWW.InviteToClanReply(ret, id, inviteToClanMessage.sender_id, InviteToClanReplyCallbackResult, InviteToClanReplyCallbackError);
    }

    /// <summary>
    /// OK shows a confirmation only for an acceptance. Errors map to specific texts for a full clan
    /// or a missing clan, and to a generic text otherwise.
    /// </summary>
    public virtual void InviteToClanReplyCallbackResult(WWWReplyResult result)
    {
        requestMessages = null;
        HideInfoBox(infoBoxId);
        if (result == WWWReplyResult.OK) {
            if (inviteToClanReply) ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericOK"), MultiMessageBoxButtons.Close, null);
        } else {
            if (result == WWWReplyResult.InviteToClanReply_ReachedMaximumNumberOfMembers) {
                ShowMessageBox(Trl.GetFormat("tNetMessageCantAcceptInviteMaxPlayersReached", MultiplayerConfig.GetMaxClanMembersCount().ToString()), MultiMessageBoxButtons.Close, null);
            } else if (result == WWWReplyResult.InviteToClanReply_ClanNotFound) {
                string clanTag = null;
                if (inviteToClanMessage != null && inviteToClanMessage.@params.Length >= 2) clanTag = inviteToClanMessage.@params[1];
                else clanTag = "???";
                ShowMessageBox(Trl.GetFormat("tNetMessageCantAcceptInviteClanNotFound", MultiplayerConfig.ClanTag(clanTag)), MultiMessageBoxButtons.Close, null);
            }else{
                ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
            }
        }
        inviteToClanMessage = null;
    }

    /// <summary>
    /// Clears the request and the invite, closes the progress box, then shows the generic error.
    /// </summary>
    public virtual void InviteToClanReplyCallbackError(MultiplayerWWWErrorCode e)
    {
        requestMessages = null;
        HideInfoBox(infoBoxId);
        inviteToClanMessage = null;
        Debug.Log("InviteToClanReplyCallbackError: "+e);
        ShowMessageBox(Trl.Get("tNetWWWRequestResultGenericError"), MultiMessageBoxButtons.Close, null);
    }

}
