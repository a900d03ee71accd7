// Stands in for the HomeNet networking library's settings: the game's id and protocol versions,
// where its servers are (the master server, which also relays the sessions, and the chat rooms)
// and its logging.
namespace HomeNet
{
	/// <summary>
	/// How much the library logs: a message is logged when its level is at most debugLevel.
	/// </summary>
	public enum DebugLevel
	{
		Error,
		Warning,
		Info,
		DEBUG_NONET,
		DEBUG
	}

	public static class NetConfig
	{
		public static string gameID;
		public static short gameProtocolVersion;
		public static short gameProtocolVersionOnLAN;
		// The address servers: the relay tells each player its address, so the stand-in needs none.
		public static string masterIPReplyHost;
		public static int masterIPReplyPort;
		public static string masterIPReplySecondHost;
		public static int masterIPReplySecondPort;
		public static string masterSessionsHost;
		public static int masterSessionsPort;
		public static string chatHost;
		public static int[] chatRoomPorts;
		public static string[] chatRoomNames;
		public static int defaultLanDiscoveryTimeoutMs;
		public static int joinTimeoutMs;
		public static DebugLevel debugLevel;
		// Log to the customLog event, and to the engine's log.
		public static bool debugInternalLog;
		public static bool outputToDefaultLog;

		static NetConfig()
		{
			Initialize();
		}

		/// <summary>
		/// Back to the defaults: no servers, no chat rooms, warnings and errors logged nowhere.
		/// </summary>
		public static void Initialize()
		{
			gameID = masterIPReplyHost = masterIPReplySecondHost = masterSessionsHost = chatHost = string.Empty;
			gameProtocolVersion = gameProtocolVersionOnLAN = 0;
			masterIPReplyPort = masterIPReplySecondPort = masterSessionsPort = 0;
			chatRoomPorts = new int[0];
			chatRoomNames = new string[0];
			defaultLanDiscoveryTimeoutMs = 5000;
			joinTimeoutMs = 10000;
			debugLevel = DebugLevel.Warning;
			debugInternalLog = outputToDefaultLog = false;
		}
	}

	public class NetAddress
	{
		public string host = string.Empty;
		public int port;

		/// <summary>
		/// "host:port" into its parts; false, and nothing changed, when it has no port.
		/// </summary>
		public static bool GetIPPortFromString(string s, ref string host, ref int port)
		{
			int colon = s.LastIndexOf(':');
			int p;
			if (colon < 0 || !int.TryParse(s.Substring(colon + 1), out p))
				return false;
			host = s.Substring(0, colon);
			port = p;
			return true;
		}

		public static NetAddress FromString(string s)
		{
			NetAddress a = new NetAddress();
			GetIPPortFromString(s, ref a.host, ref a.port);
			return a;
		}

		public override string ToString()
		{
			return host + ":" + port;
		}
	}
}
