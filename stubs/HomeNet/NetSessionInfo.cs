// Stands in for HomeNet's session descriptions: a session as listed, the parameters to host or
// join one or to look for one on the LAN, a player of a session, and why a session ended.
namespace HomeNet
{
	public enum SessionDestroyCause
	{
		LocalDestroy,
		ServerConnectionLost,
		ClientConnectFailTimedOut,
		ClientConnectFailTargetFull,
		ClientConnectFailSessionClosed,
		ClientDisconnectedFromServerHostClosed,
		ClientDisconnectedFromServerByTimeout,
		ClientDisconnectedFromServerByServerPing
	}

	public delegate bool SessionFilterCallback(NetSessionInfo session, object param);
	public delegate int CheckCustomRefuseJoiningPlayerCallback(NetSessionInfo session, uint playerAccountUID, uint playerClanId);
	public delegate NetSessionInfo GetSessionInfoForMasterServerCallback(NetSessionInfo session);

	public class NetSessionInfo
	{
		public string[] customParams = new string[0];
		// Numbers each session this client has received, so that it can be picked again.
		public int localUID;
		public uint masterServerSessionID;
		public NetAddress hostAddress = new NetAddress();
		public byte maxPlayersCount;
		public byte playersCount;
		public short protocolVersion;

		public virtual void Copy(NetSessionInfo from)
		{
			customParams = (string[])from.customParams.Clone();
			localUID = from.localUID;
			masterServerSessionID = from.masterServerSessionID;
			hostAddress = from.hostAddress;
			maxPlayersCount = from.maxPlayersCount;
			playersCount = from.playersCount;
			protocolVersion = from.protocolVersion;
		}
	}

	/// <summary>
	/// The local player as the others will see it. UPnP and the public address are not needed
	/// where the server relays the sessions.
	/// </summary>
	public class NetSessionParams
	{
		public string localPlayerName = string.Empty;
		public uint localPlayerAccountUID;
		public uint localPlayerClanId;
		public string localPlayerClanTag = string.Empty;
		public bool openUPnP;
		public bool getPublicAddress;
	}

	public class NetCreateSessionParams : NetSessionParams
	{
		public NetSessionInfo sessionInfo = new NetSessionInfo();
		// Listed by the master server, and found by LAN discovery.
		public bool registerOnMasterServer;
		public bool broadcastSessionOnLAN;
		// Nonzero refuses a joining player; the player's session ends with that value.
		public CheckCustomRefuseJoiningPlayerCallback checkCustomRefuseJoiningPlayerCallback;
		// The session info as the master server and LAN discovery show it.
		public GetSessionInfoForMasterServerCallback getSessionInfoForMasterServerCallback;
	}

	public class NetJoinSessionParams : NetSessionParams
	{
		public NetSessionInfo sessionInfo;

		public NetJoinSessionParams(NetSessionInfo info)
		{
			sessionInfo = info;
		}
	}

	public class NetLANDiscoveryParams
	{
		public int timeoutMs = NetConfig.defaultLanDiscoveryTimeoutMs;
	}

	/// <summary>
	/// A player of a session, as it joined.
	/// </summary>
	public class NetPlayer
	{
		public short playerID;
		public string name;
		public uint accountUID;
		public uint clanId;
		public string clanTag;
		public NetAddress address;

		public short GetPlayerID()
		{
			return playerID;
		}
	}
}
