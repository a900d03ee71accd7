// Stands in for HomeNet's master server and for the way the players of a session reach each other:
// a host registers its session here and keeps its connection; the list (master server) and the
// LAN discovery are answered from the registered sessions; joining players connect here too, the
// host accepts or refuses them, and every message between the players of a session is relayed.
using System;
using System.Collections.Generic;
using System.Linq;

static class SessionServer
{
	internal sealed class Session
	{
		public uint id;
		public string gameID, version;
		public bool listed, lan;
		public int maxPlayers;
		public string[] customParams;
		public Peer host;
		public List<Peer> peers = new List<Peer>();
		public short nextID;

		public IEnumerable<Peer> Players() { return peers.Where(p => p.accepted); }
	}

	static readonly List<Session> sessions = new List<Session>();
	static uint lastID;

	public static void Reset()
	{
		sessions.Clear();
	}

	public static void Handle(Peer p, string[] f)
	{
		Session s = p.session;
		switch (f[0])
		{
		// CREATE gameID version maxPlayers listed lan name uid clanId clanTag params…
		case "CREATE":
			s = new Session { id = ++lastID, gameID = f[1], version = f[2], maxPlayers = int.Parse(f[3]), listed = f[4] == "1", lan = f[5] == "1", customParams = f.Skip(10).ToArray(), host = p, nextID = 1 };
			p.session = s;
			p.id = 0;
			p.accepted = true;
			p.player = f.Skip(6).Take(4).ToArray();
			s.peers.Add(p);
			sessions.Add(s);
			p.Send("CREATED", s.id, p.id, p.address);
			break;
		// INFO params…: the host's new session info
		case "INFO":
			if (s != null && s.host == p)
				s.customParams = f.Skip(1).ToArray();
			break;
		// LIST gameID version search fromID max: the master server's list
		case "LIST":
			int max = int.Parse(f[5]);
			List<Session> found = sessions.Where(x => x.listed && x.gameID == f[1] && x.id > uint.Parse(f[4]) && x.Players().Count() < x.maxPlayers && Fits(x.customParams, f[3])).ToList();
			List<Session> sameVersion = found.Where(x => x.version == f[2]).ToList();
			int versionDiff = sameVersion.Count == 0 && found.Count > 0 ? Math.Sign(int.Parse(found[0].version) - int.Parse(f[2])) : 0;
			foreach (Session x in sameVersion.Take(max))
				SendSession(p, x);
			p.Send("END", sameVersion.Count > max ? 1 : 0, versionDiff);
			break;
		// LAN gameID: the sessions broadcast on the LAN, any version
		case "LAN":
			foreach (Session x in sessions.Where(x => x.lan && x.gameID == f[1] && x.Players().Count() < x.maxPlayers))
				SendSession(p, x);
			p.Send("END", 0, 0);
			break;
		// JOIN sessionID name uid clanId clanTag: asks the host
		case "JOIN":
			s = sessions.FirstOrDefault(x => x.id == uint.Parse(f[1]));
			if (s == null)
				p.Send("CLOSED");
			else if (s.Players().Count() >= s.maxPlayers)
				p.Send("FULL");
			else
			{
				p.session = s;
				p.id = s.nextID++;
				p.player = f.Skip(2).Take(4).ToArray();
				s.peers.Add(p);
				s.host.Send(new object[] { "REQUEST", p.id }.Concat(p.player).Concat(new object[] { p.address }).ToArray());
			}
			break;
		// ACCEPT playerID / REFUSE playerID code: the host's answer
		case "ACCEPT":
		case "REFUSE":
			Peer q = s != null && s.host == p ? s.peers.FirstOrDefault(x => x.id == short.Parse(f[1]) && !x.accepted) : null;
			if (q == null)
				break;
			if (f[0] == "REFUSE" || s.Players().Count() >= s.maxPlayers)
			{
				s.peers.Remove(q);
				q.session = null;
				q.Send(f[0] == "REFUSE" ? "REFUSED" : "FULL", f[0] == "REFUSE" ? f[2] : "0");
				break;
			}
			foreach (Peer o in s.Players())
			{
				SendJoined(q, o);
				SendJoined(o, q);
			}
			q.accepted = true;
			SendJoined(q, q);
			q.Send("WELCOME", q.id, s.host.id);
			break;
		// SEND toPlayerID data: to one player, or to all others with -1
		case "SEND":
			if (s != null && p.accepted)
				foreach (Peer o in s.Players().Where(o => o != p && (f[1] == "-1" || o.id == short.Parse(f[1]))))
					o.Send("DATA", p.id, f[2]);
			break;
		// KICK playerID code: the host removes a player
		case "KICK":
			q = s != null && s.host == p ? s.peers.FirstOrDefault(x => x.id == short.Parse(f[1])) : null;
			if (q != null && q != p)
			{
				q.Send("KICKED", f[2]);
				Leave(q);
			}
			break;
		}
	}

	// A host that leaves closes its session; a player that leaves is gone for the others.
	public static void Leave(Peer p)
	{
		Session s = p.session;
		if (s == null)
			return;
		p.session = null;
		s.peers.Remove(p);
		if (s.host == p)
		{
			sessions.Remove(s);
			foreach (Peer o in s.peers)
			{
				o.session = null;
				o.Send("CLOSED");
			}
		}
		else if (p.accepted)
			foreach (Peer o in s.Players())
				o.Send("LEFT", p.id);
	}

	static void SendJoined(Peer to, Peer about)
	{
		to.Send(new object[] { "JOINED", about.id }.Concat(about.player).Concat(new object[] { about.address }).ToArray());
	}

	// SESSION id version maxPlayers playersCount hostAddress params…
	static void SendSession(Peer to, Session s)
	{
		to.Send(new object[] { "SESSION", s.id, s.version, s.maxPlayers, s.Players().Count(), s.host.address }.Concat(s.customParams).ToArray());
	}

	// The game's settings string (second custom param) against the search string, both as the
	// game writes them: the params version (field 7) and the quick start mark (8) must be the same,
	// and so must the players count, game type, time limit, mortars, speed, laps and ammo drops
	// (2, 3, 9, 14-17) unless the search leaves them open with -1; one of the searching player's
	// tiers (mask in 6) must lie within the allowed difference (5) of the session's tier (4).
	static bool Fits(string[] customParams, string search)
	{
		string[] s = customParams.Length > 1 ? customParams[1].Split(',') : new string[0];
		string[] q = search.Split(',');
		if (s.Length < 18 || q.Length < 18)
			return true;
		if (s[7] != q[7] || s[8] != q[8] || new int[] { 2, 3, 9, 14, 15, 16, 17 }.Any(i => q[i] != "-1" && q[i] != s[i]))
			return false;
		int tier = int.Parse(s[4]), diff = int.Parse(s[5]), mask = int.Parse(q[6]);
		for (int t = 0; t < 31; t++)
			if ((mask >> t & 1) != 0 && Math.Abs(t - tier) <= diff)
				return true;
		return false;
	}
}
