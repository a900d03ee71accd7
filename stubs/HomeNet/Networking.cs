// Stands in for the HomeNet networking library: one instance hosts or joins sessions, asks the
// master server for its list of sessions, looks for sessions on the LAN and talks in the chat
// rooms, all against the game server stand-in (the LAN discovery asks it for the sessions hosted
// for the LAN). What the connections receive on their threads is queued and raised as events from
// Update, on the engine's main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HomeNet
{
	public class Networking : MonoBehaviour
	{
		static Networking instance;
		readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
		readonly List<NetSession> sessions = new List<NetSession>();
		readonly Dictionary<int, NetLink> chats = new Dictionary<int, NetLink>();
		NetLink listLink;
		NetLink lanLink;
		bool lanDiscovering;
		DateTime lanEnd;
		DateTime lanNextAsk;
		SessionFilterCallback lanFilter;
		object lanFilterParam;
		int lanInvalidVersion;
		bool lanFoundFiltered;
		int lastLocalUID;
		bool destroying;

		public event Action destroyingNetworking;
		public event Action destroyedNetworking;
		public event Action<NetSession, SessionDestroyCause, int> destroyedSession;
		public event Action<DebugLevel, string> customLog;
		public event Action<NetSession> joinSessionCompleted;
		public event Action<NetSession, short> playerJoined;
		public event Action<NetSession, short> playerLeft;
		public event Action<NetSession, short, byte[]> receivedData;
		public event Action<NetSession> failedRegisterSessionInMasterServer;
		// The stand-in's master server takes every protocol version, so this is never raised.
		public event Action<NetSession, int> masterServerInvalidProtocolVersion;
		public event Action<NetSessionInfo> receivedMasterServerSession;
		public event Action<bool, bool, int> finishedReceiveMasterServerSessions;
		public event Action<NetSessionInfo> lanDiscoveryFound;
		public event Action<int, bool> lanDiscoveryTimeout;

		public static Networking Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// False when an instance exists already.
		/// </summary>
		public static bool CreateInstance(bool dontDestroyOnLoad)
		{
			if (instance)
				return false;
			GameObject go = new GameObject("Networking");
			if (dontDestroyOnLoad)
				DontDestroyOnLoad(go);
			instance = go.AddComponent<Networking>();
			return true;
		}

		internal void Post(Action a)
		{
			received.Enqueue(a);
		}

		public virtual void Update()
		{
			Action a;
			while (!destroying && received.TryDequeue(out a))
				a();
			foreach (NetSession s in sessions.ToArray())
				s.CheckTimeout();
			if (lanDiscovering && lanLink == null && DateTime.Now >= lanNextAsk)
			{
				if (DateTime.Now < lanEnd)
					AskLAN();
				else
				{
					StopSessionOnLANDiscovery();
					if (lanDiscoveryTimeout != null)
						lanDiscoveryTimeout(lanInvalidVersion, lanFoundFiltered);
				}
			}
		}

		/// <summary>
		/// Ends the sessions, the searches and the chats, then the instance itself.
		/// </summary>
		public void Destroy()
		{
			if (destroying)
				return;
			if (destroyingNetworking != null)
				destroyingNetworking();
			CloseAll();
			Destroy(gameObject);
		}

		public virtual void OnDestroy()
		{
			CloseAll();
			if (destroyedNetworking != null)
				destroyedNetworking();
			if (instance == this)
				instance = null;
		}

		void CloseAll()
		{
			foreach (NetSession s in sessions.ToArray())
				s.Destroy();
			foreach (NetLink l in chats.Values)
				l.Close();
			chats.Clear();
			StopGettingMasterServerSessions();
			StopSessionOnLANDiscovery();
			destroying = true;
		}

		internal void Log(DebugLevel level, string text)
		{
			if (level > NetConfig.debugLevel)
				return;
			if (NetConfig.outputToDefaultLog)
				Debug.Log("HomeNet: " + text);
			if (NetConfig.debugInternalLog && customLog != null)
				customLog(level, "HomeNet: " + text);
		}

		public NetSession CreateSession(NetCreateSessionParams p)
		{
			NetSession s = new NetSession(this, p, null);
			sessions.Add(s);
			return s;
		}

		public NetSession JoinSession(NetJoinSessionParams p)
		{
			NetSession s = new NetSession(this, null, p);
			sessions.Add(s);
			return s;
		}

		internal void RaiseDestroyedSession(NetSession s, SessionDestroyCause cause, int customParam)
		{
			sessions.Remove(s);
			Log(DebugLevel.Info, "session ended: " + cause);
			if (destroyedSession != null)
				destroyedSession(s, cause, customParam);
		}

		internal void RaiseJoinSessionCompleted(NetSession s)
		{
			if (joinSessionCompleted != null)
				joinSessionCompleted(s);
		}

		internal void RaisePlayerJoined(NetSession s, short playerID)
		{
			if (playerJoined != null)
				playerJoined(s, playerID);
		}

		internal void RaisePlayerLeft(NetSession s, short playerID)
		{
			if (playerLeft != null)
				playerLeft(s, playerID);
		}

		internal void RaiseReceivedData(NetSession s, short fromPlayerID, byte[] data)
		{
			if (receivedData != null)
				receivedData(s, fromPlayerID, data);
		}

		internal void RaiseFailedRegisterSession(NetSession s)
		{
			Log(DebugLevel.Warning, "can't reach the master server");
			if (failedRegisterSessionInMasterServer != null)
				failedRegisterSessionInMasterServer(s);
		}

		// SESSION id version maxPlayers playersCount hostAddress params…
		NetSessionInfo ReadSession(string[] f)
		{
			NetSessionInfo info = new NetSessionInfo();
			info.masterServerSessionID = uint.Parse(f[1]);
			info.protocolVersion = short.Parse(f[2]);
			info.maxPlayersCount = byte.Parse(f[3]);
			info.playersCount = byte.Parse(f[4]);
			info.hostAddress = NetAddress.FromString(f[5]);
			info.customParams = f.Skip(6).ToArray();
			info.localUID = ++lastLocalUID;
			return info;
		}

		/// <summary>
		/// The master server's sessions that fit the search params, at most maxCount of them after
		/// fromSessionID: each comes with receivedMasterServerSession, then the end with
		/// finishedReceiveMasterServerSessions (timeout when the server can't be reached).
		/// </summary>
		public void GetMasterServerSessions(string searchParams, uint fromSessionID, byte maxCount)
		{
			StopGettingMasterServerSessions();
			NetLink link = null;
			link = listLink = new NetLink(NetConfig.masterSessionsHost, NetConfig.masterSessionsPort, f => Post(() =>
			{
				if (listLink != link)
					return;
				if (f == null || f[0] == "END")
					StopGettingMasterServerSessions();
				if (f == null)
				{
					if (finishedReceiveMasterServerSessions != null)
						finishedReceiveMasterServerSessions(true, false, 0);
				}
				else if (f[0] == "END")
				{
					if (finishedReceiveMasterServerSessions != null)
						finishedReceiveMasterServerSessions(false, f[1] == "1", int.Parse(f[2]));
				}
				else if (receivedMasterServerSession != null)
					receivedMasterServerSession(ReadSession(f));
			}));
			link.Send("LIST", NetConfig.gameID, NetConfig.gameProtocolVersion, searchParams, fromSessionID, maxCount);
		}

		public void StopGettingMasterServerSessions()
		{
			if (listLink != null)
				listLink.Close();
			listLink = null;
		}

		/// <summary>
		/// Asks for the LAN's sessions until one fits the filter (lanDiscoveryFound) or the time is
		/// up (lanDiscoveryTimeout, telling whether a session of another version, older below 0 or
		/// newer above, or one the filter refused was seen).
		/// </summary>
		public void DiscoverSessionOnLAN(NetLANDiscoveryParams p, SessionFilterCallback filter, object filterParam)
		{
			StopSessionOnLANDiscovery();
			lanDiscovering = true;
			lanEnd = DateTime.Now.AddMilliseconds(p.timeoutMs);
			lanNextAsk = DateTime.Now;
			lanFilter = filter;
			lanFilterParam = filterParam;
			lanInvalidVersion = 0;
			lanFoundFiltered = false;
		}

		// Asks again each half second while the discovery lasts.
		void AskLAN()
		{
			lanNextAsk = DateTime.Now.AddMilliseconds(500);
			NetLink link = null;
			link = lanLink = new NetLink(NetConfig.masterSessionsHost, NetConfig.masterSessionsPort, f => Post(() =>
			{
				if (lanLink != link)
					return;
				if (f == null || f[0] == "END")
				{
					link.Close();
					lanLink = null;
					return;
				}
				NetSessionInfo info = ReadSession(f);
				if (info.protocolVersion != NetConfig.gameProtocolVersionOnLAN)
					lanInvalidVersion = info.protocolVersion < NetConfig.gameProtocolVersionOnLAN ? -1 : 1;
				else if (!lanFilter(info, lanFilterParam))
					lanFoundFiltered = true;
				else
				{
					StopSessionOnLANDiscovery();
					if (lanDiscoveryFound != null)
						lanDiscoveryFound(info);
				}
			}));
			link.Send("LAN", NetConfig.gameID);
		}

		public void StopSessionOnLANDiscovery()
		{
			lanDiscovering = false;
			if (lanLink != null)
				lanLink.Close();
			lanLink = null;
		}

		/// <summary>
		/// Enters the chat room on that port: changedPlayers gets the room's head count, chat each
		/// line said there (port, account id, name, text).
		/// </summary>
		public void ConnectToChatRoom(int port, uint playerID, string playerName, Action<int, int> changedPlayers, Action<int, uint, string, string> chat)
		{
			DisconnectFromChat(port);
			NetLink link = null;
			link = chats[port] = new NetLink(NetConfig.chatHost, port, f => Post(() =>
			{
				NetLink current;
				if (f == null || !chats.TryGetValue(port, out current) || current != link)
					return;
				if (f[0] == "COUNT")
					changedPlayers(port, int.Parse(f[1]));
				else if (f[0] == "TEXT")
					chat(port, uint.Parse(f[1]), f[2], f[3]);
			}));
			link.Send("HELLO", playerID, playerName);
		}

		public void SendTextToChatRoom(int port, string text)
		{
			NetLink link;
			if (chats.TryGetValue(port, out link))
				link.Send("SAY", text);
		}

		public void DisconnectFromChat(int port)
		{
			NetLink link;
			if (chats.TryGetValue(port, out link))
			{
				chats.Remove(port);
				link.Close();
			}
		}
	}
}
