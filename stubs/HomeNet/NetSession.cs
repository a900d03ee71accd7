// Stands in for HomeNet's session: a hosted or joined game of a few players. The host registers it
// with the master server stand-in, which relays between the players: joins (the host accepts or
// refuses each), leaves, and the data the players send each other. What arrives is handed to the
// Networking instance and reaches the game as its events, on the engine's main thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HomeNet
{
	public class NetSession
	{
		public NetSessionInfo sessionInfo;
		readonly Networking networking;
		readonly NetLink link;
		readonly NetCreateSessionParams hostParams;
		readonly List<NetPlayer> players = new List<NetPlayer>();
		short localPlayerID = -1;
		short serverPlayerID = -1;
		bool connected;
		bool destroyed;
		readonly DateTime joinTimeout;

		internal NetSession(Networking networking, NetCreateSessionParams create, NetJoinSessionParams join)
		{
			this.networking = networking;
			hostParams = create;
			NetSessionParams p = create != null ? (NetSessionParams)create : join;
			sessionInfo = create != null ? create.sessionInfo : join.sessionInfo;
			link = new NetLink(NetConfig.masterSessionsHost, NetConfig.masterSessionsPort, f => networking.Post(() => OnLine(f)));
			joinTimeout = DateTime.Now.AddMilliseconds(NetConfig.joinTimeoutMs);
			if (create != null)
				link.Send(new object[] { "CREATE", NetConfig.gameID, create.broadcastSessionOnLAN ? NetConfig.gameProtocolVersionOnLAN : NetConfig.gameProtocolVersion, sessionInfo.maxPlayersCount,
					create.registerOnMasterServer ? 1 : 0, create.broadcastSessionOnLAN ? 1 : 0, p.localPlayerName, p.localPlayerAccountUID, p.localPlayerClanId, p.localPlayerClanTag }.Concat(ListedInfo().customParams).ToArray());
			else
				link.Send("JOIN", sessionInfo.masterServerSessionID, p.localPlayerName, p.localPlayerAccountUID, p.localPlayerClanId, p.localPlayerClanTag);
		}

		NetSessionInfo ListedInfo()
		{
			return hostParams.getSessionInfoForMasterServerCallback != null ? hostParams.getSessionInfoForMasterServerCallback(sessionInfo) : sessionInfo;
		}

		void OnLine(string[] f)
		{
			if (destroyed)
				return;
			if (f == null)
			{
				if (hostParams != null && !connected && hostParams.registerOnMasterServer)
					networking.RaiseFailedRegisterSession(this);
				Close(hostParams != null ? SessionDestroyCause.ServerConnectionLost : connected ? SessionDestroyCause.ClientDisconnectedFromServerByTimeout : SessionDestroyCause.ClientConnectFailTimedOut, 0);
				return;
			}
			switch (f[0])
			{
			case "CREATED":
				sessionInfo.masterServerSessionID = uint.Parse(f[1]);
				sessionInfo.hostAddress = NetAddress.FromString(f[3]);
				localPlayerID = serverPlayerID = short.Parse(f[2]);
				players.Add(new NetPlayer { playerID = localPlayerID, name = hostParams.localPlayerName, accountUID = hostParams.localPlayerAccountUID, clanId = hostParams.localPlayerClanId, clanTag = hostParams.localPlayerClanTag, address = sessionInfo.hostAddress });
				connected = true;
				networking.Log(DebugLevel.Info, "session " + f[1] + " created");
				// The host is the session's first player.
				networking.RaisePlayerJoined(this, localPlayerID);
				break;
			case "REQUEST":
				int refuse = hostParams.checkCustomRefuseJoiningPlayerCallback != null ? hostParams.checkCustomRefuseJoiningPlayerCallback(sessionInfo, uint.Parse(f[3]), uint.Parse(f[4])) : 0;
				networking.Log(DebugLevel.Info, "player " + f[2] + (refuse != 0 ? " refused: " + refuse : " accepted"));
				if (refuse != 0)
					link.Send("REFUSE", f[1], refuse);
				else
					link.Send("ACCEPT", f[1]);
				break;
			case "JOINED":
				players.Add(new NetPlayer { playerID = short.Parse(f[1]), name = f[2], accountUID = uint.Parse(f[3]), clanId = uint.Parse(f[4]), clanTag = f[5], address = NetAddress.FromString(f[6]) });
				if (connected)
					networking.RaisePlayerJoined(this, short.Parse(f[1]));
				break;
			case "WELCOME":
				localPlayerID = short.Parse(f[1]);
				serverPlayerID = short.Parse(f[2]);
				connected = true;
				networking.RaiseJoinSessionCompleted(this);
				break;
			case "LEFT":
				players.RemoveAll(p => p.playerID == short.Parse(f[1]));
				networking.RaisePlayerLeft(this, short.Parse(f[1]));
				break;
			case "DATA":
				networking.RaiseReceivedData(this, short.Parse(f[1]), Convert.FromBase64String(f[2]));
				break;
			case "CLOSED":
				Close(connected ? SessionDestroyCause.ClientDisconnectedFromServerHostClosed : SessionDestroyCause.ClientConnectFailSessionClosed, 0);
				break;
			case "FULL":
				Close(SessionDestroyCause.ClientConnectFailTargetFull, 0);
				break;
			// Refused by the host, or removed by it later: the host's value goes with the cause.
			case "REFUSED":
			case "KICKED":
				Close(SessionDestroyCause.ClientDisconnectedFromServerHostClosed, int.Parse(f[1]));
				break;
			}
		}

		internal void CheckTimeout()
		{
			if (!connected && DateTime.Now > joinTimeout)
				OnLine(null);
		}

		void Close(SessionDestroyCause cause, int customParam)
		{
			if (destroyed)
				return;
			destroyed = true;
			connected = false;
			link.Close();
			networking.RaiseDestroyedSession(this, cause, customParam);
		}

		public bool IsConnected()
		{
			return connected;
		}

		public bool IsServer()
		{
			return hostParams != null;
		}

		public NetPlayer GetServerPlayer()
		{
			return players.FirstOrDefault(p => p.playerID == serverPlayerID);
		}

		public NetPlayer GetLocalPlayer()
		{
			return players.FirstOrDefault(p => p.playerID == localPlayerID);
		}

		public List<NetPlayer> GetPlayers()
		{
			return new List<NetPlayer>(players);
		}

		/// <summary>
		/// The host changes one of its session's custom params; the master server lists the new ones.
		/// </summary>
		public void UpdateCustomParams(int index, string value)
		{
			sessionInfo.customParams[index] = value;
			if (hostParams != null)
				link.Send(new object[] { "INFO" }.Concat(ListedInfo().customParams).ToArray());
		}

		/// <summary>
		/// Data for one player of the session, or for all the others with toPlayerID -1; it arrives
		/// with the event receivedData.
		/// </summary>
		public void Send(short toPlayerID, byte[] data)
		{
			link.Send("SEND", toPlayerID, Convert.ToBase64String(data));
		}

		/// <summary>
		/// The host removes a player; the player's session ends with customParam.
		/// </summary>
		public void KickPlayer(short playerID, int customParam)
		{
			if (hostParams != null)
				link.Send("KICK", playerID, customParam);
		}

		public void Destroy()
		{
			Close(SessionDestroyCause.LocalDestroy, 0);
		}
	}
}
