/*
 * Holds the multiplayer tuning values as static fields shared by all callers, and copies the
 * networking-related ones into HomeNet.NetConfig. StartupIninitialize sets up HomeNet and its
 * debug logging. SetupHomeNetConfig sets the game ID and protocol version. It then picks one
 * server entry at random from the "MultiplayerServer" config values and lets two config keys
 * override the static defaults. The remaining helpers map a game type to its player-count choices
 * or allowed tier gap, and build clan-tagged names.
 */
using UnityEngine;
using System;

[Serializable]
public class MultiplayerConfig : MonoBehaviour {
	[NonSerialized] public static float	positionPacketSendFrequency = 0.3f;
	[NonSerialized] public static int	defaultMap = 0;
	[NonSerialized] public static int	minMap = 0;
	[NonSerialized] public static int	positionPacketDelayedJumpTime = 1300;
	[NonSerialized] public static float	sendGamePacketsRatio = 0.1f;
	[NonSerialized] public static float	sendReceivedDamageRatio = 1.0f;
	[NonSerialized] public static int	hitCannonsChance = 5;
	[NonSerialized] public static int	getMaxSessionsFromMaster = 3;
	[NonSerialized] public static int	defaultTimeLimit = 0;
	[NonSerialized] public static int	shipsTierAllowedDifference;
	[NonSerialized] public static int	maxMap = 6;
	/// <summary>
	/// Both racing arrays have seven entries, so one index can select a map and a lap count
	/// together. For example, index 4 gives map 11 with 2 laps.
	/// </summary>
	[NonSerialized] public static int[] racingMaps = new int[] {10, 10, 10, 11, 11, 11, 12};
	[NonSerialized] public static int[] racingLaps = new int[] {1, 3, 5, 1, 2, 3, 1};
	[NonSerialized] public static int[] playersCountPvP = new int[] {2, 4, 6, 8, 10};
	[NonSerialized] public static int[] playersCountPvE = new int[] {2, 3, 4, 5, 6};
	[NonSerialized] public static int[] playersCountRacing = new int[] {2, 3, 4, 5, 6};
	/// <summary>
	/// StartupIninitialize swaps in a different array when testStrongAIHit is set. Code still
	/// holding the old array reference keeps the old counts.
	/// </summary>
	[NonSerialized] public static int[] aiEnemiesPvECount = new int[] {4, 5, 6, 8, 10};
	[NonSerialized] public static int defaultPlayersCount = 2;
	[NonSerialized] public static eMultiGameType[] gameTypes = new eMultiGameType[] {eMultiGameType.eMultiGameTypePvP, eMultiGameType.eMultiGameTypePvE, eMultiGameType.eMultiGameTypeRacing};
	[NonSerialized] public static eMultiGameType defaultGameType = eMultiGameType.eMultiGameTypePvP;
	[NonSerialized] public static int[] timeLimits = new int[] {0, 5, 10, 20, 30};
	[NonSerialized] public static int maxBannedPlayersSendToMaster = 20;
	[NonSerialized] public static int	maxUsedRepairWoodCraft = 10;
	[NonSerialized] public static int	maxUsedRepairSailCraft = 10;
	[NonSerialized] public static int	maxUsedRepairKits = 0;
	[NonSerialized] public static int	maxUsedCannonRepair = 10;
	[NonSerialized] public static bool addDebugAmmo = false;
	[NonSerialized] public static float delayedVictoryTime = 3.0f;
	[NonSerialized] public static float outsideAllowedAreaMaxTimeSec = 60f;
	[NonSerialized] public static float outsideAllowedAreaRacingMaxTimeSec = 15f;
	[NonSerialized] public static string allowedCharactersInNames = " !@#$%^&*|_-=<>,.\"'?`~/\\";
	[NonSerialized] public static int minNameLength = 4;
	[NonSerialized] public static int maxNameLength = 15;
	[NonSerialized] public static int	freeCreateClanExpLevel = 50;
	[NonSerialized] public static int	clanTagLengthMin = 2;
	[NonSerialized] public static int clanTagLengthMax = 8;
	[NonSerialized] public static int clanNameLengthMin = 5;
	[NonSerialized] public static int clanNameLengthMax = 25;
	[NonSerialized] public static string clanTagMarkBeg = "[";
	[NonSerialized] public static string clanTagMarkEnd = "]";
	[NonSerialized] public static int	clanWWWLengthMax = 100;
	[NonSerialized] public static string allowedClanTagCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
	[NonSerialized] public static int useTestMap = -1;
	[NonSerialized] public static bool testStrongAIHit = false;

	/// <summary>
	/// PvE and Racing return true. PvP and any other value return false.
	/// </summary>
	public static bool IsPlayersInOneTeamGameType(eMultiGameType gameType)
	{
		return gameType == eMultiGameType.eMultiGameTypePvE || gameType == eMultiGameType.eMultiGameTypeRacing;
	}
	
    public static void StartupIninitialize()
    {
		// This replaces the array reference rather than its contents.
		if (testStrongAIHit)
			aiEnemiesPvECount = new int[]{1, 2, 2, 2, 2};
			
        HomeNet.NetConfig.Initialize();
        HomeNet.NetConfig.debugLevel = HomeNet.DebugLevel.DEBUG_NONET;
        HomeNet.NetConfig.debugInternalLog = true;
        HomeNet.NetConfig.outputToDefaultLog = true;
    }
	
    public static void SetupHomeNetProtocolVersion()
    {
        // Players with a low fairness rating get a different online protocol version. If bit
        // 0x4000 is already set, the version is incremented; otherwise the bit is set. For
        // example, 0x0105 becomes 0x4105, and 0x4105 becomes 0x4106.
        short iver = GameConfig.GetVersionNumberShort(GameConfig.GetApplicationVersion());
        if (Player.IsLowLevelMultiplayerFairnessRating())
        {
            if ((iver & 0x4000) != 0)
                HomeNet.NetConfig.gameProtocolVersion = (short)(iver + 1);
            else
                HomeNet.NetConfig.gameProtocolVersion = (short)(iver | 0x4000);
        }
        else
            HomeNet.NetConfig.gameProtocolVersion = iver;
        // The LAN version is always the unmodified version number, whatever the fairness rating.
        HomeNet.NetConfig.gameProtocolVersionOnLAN = iver;
    }
    
    public static void SetupHomeNetConfig()
    {
        HomeNet.NetConfig.gameID = "Pirates";
        
        SetupHomeNetProtocolVersion();
        
        // Each entry must split on ';' into four parts: reply host, second reply host, sessions
        // host and chat spec. Random.Range with int arguments excludes the maximum, so any entry
        // can be chosen. A chosen entry with another part count is skipped, leaving the HomeNet
        // values untouched.
        string[] ip = GameConfig.GetConfigValues("MultiplayerServer");
        if (ip.Length > 0)
        {
            ip = ip[UnityEngine.Random.Range(0, ip.Length)].Split(';');
            if (ip.Length == 4)
            {
                HomeNet.NetAddress.GetIPPortFromString(ip[0], ref HomeNet.NetConfig.masterIPReplyHost, ref HomeNet.NetConfig.masterIPReplyPort);
                HomeNet.NetAddress.GetIPPortFromString(ip[1], ref HomeNet.NetConfig.masterIPReplySecondHost, ref HomeNet.NetConfig.masterIPReplySecondPort);
                HomeNet.NetAddress.GetIPPortFromString(ip[2], ref HomeNet.NetConfig.masterSessionsHost, ref HomeNet.NetConfig.masterSessionsPort);
                
                // The chat spec must contain exactly one ':' as "host:port,name,port,name". For
                // example, "h:5000,Main,5001,Trade" gives ports {5000, 5001} and names {Main,
                // Trade}. With an odd item count, the last item is dropped by both the integer
                // division and the loop bound. A port that fails to parse is stored as 0.
                string[] chatHostAndRooms = ip[3].Split(':');
                if (chatHostAndRooms.Length == 2)
                {
                    HomeNet.NetConfig.chatHost = chatHostAndRooms[0];
                    string[] roomPortsAndNames = chatHostAndRooms[1].Split(',');
                    HomeNet.NetConfig.chatRoomPorts = new int[roomPortsAndNames.Length / 2];
                    HomeNet.NetConfig.chatRoomNames = new string[roomPortsAndNames.Length / 2];
                    for (int i = 0; i + 1 < roomPortsAndNames.Length; i+=2)
                    {
                        int.TryParse(roomPortsAndNames[i + 0], out HomeNet.NetConfig.chatRoomPorts[i / 2]);
                        HomeNet.NetConfig.chatRoomNames[i / 2] = roomPortsAndNames[i + 1];
                    }
                }
            }
        }
        
        HomeNet.NetConfig.defaultLanDiscoveryTimeoutMs = 5000;
        
        // The key is read with the spelling shown here, and each override applies only when its
        // key exists.
        if (GameConfig.HaveConfigValue("MultiplayerPsitionPacketDelayedJumpTime"))
            positionPacketDelayedJumpTime = GameConfig.GetConfigValueAsInt("MultiplayerPsitionPacketDelayedJumpTime");        
        if (GameConfig.HaveConfigValue("MultiplayerHitCannonsChance"))
            hitCannonsChance = GameConfig.GetConfigValueAsInt("MultiplayerHitCannonsChance");
    }
    
	/// <summary>
	/// Any game type other than PvP or PvE gets the racing player counts.
	/// </summary>
	public static int[] GetPlayersCount(eMultiGameType gameType)
	{
		if (gameType == eMultiGameType.eMultiGameTypePvP)
			return playersCountPvP;
		else if (gameType == eMultiGameType.eMultiGameTypePvE)
			return playersCountPvE;
		else
			return playersCountRacing;
	}
	
	/// <summary>
	/// Racing allows a tier gap of 10. Other types use shipsTierAllowedDifference, which is 0
	/// unless assigned elsewhere because it has no initializer.
	/// </summary>
	public static int GetAllowedTiersDifference(eMultiGameType gameType)
	{
		if (gameType == eMultiGameType.eMultiGameTypeRacing)
			return 10;
		else
			return shipsTierAllowedDifference;
	}

	/// <summary>
	/// No empty check is made here, so an empty tag yields "[]".
	/// </summary>
	public static string ClanTag(string tag)  { return clanTagMarkBeg + tag + clanTagMarkEnd; }

	/// <summary>
	/// With name "Bob" and tag "ABC", the result is "Bob[ABC]", with no separating space. A null
	/// tag throws on Length.
	/// </summary>
	public static string AddClanToName(string name, string tag)  
	{ 
		if (tag.Length == 0)
			return name;
		return name + clanTagMarkBeg + tag + clanTagMarkEnd; 
	}

	/// <summary>
	/// The value is read from config on every call, with no cached value or fallback default.
	/// </summary>
	public static int GetMaxClanMembersCount()
	{
		return GameConfig.GetConfigValueAsInt("MultiplayerMaxClanMembersCount");
	}
}
