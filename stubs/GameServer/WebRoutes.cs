// Stands in for the multiplayer part of the game's web server, the paths "multi/…" that
// MultiplayerWWW asks: player names, clans and invitations, player messages, the leaderboards of
// players and clans, tournaments and the challenge of the day. A request names the asking player
// in the field account_id. A reply is lines of tab-separated fields; the first line is the result,
// "OK" or the name of the failure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

public static class WebRoutes
{
	/// <summary>
	/// A tournament as the server's operator sets it: its points by account ({points, games}) are
	/// those of the scores sent while it runs for a type between minType and maxType.
	/// </summary>
	public sealed class Tournament
	{
		public int id;
		public string name = string.Empty;
		public DateTime start, end;
		public int minType, maxType;
		public string[] prizes = { string.Empty, string.Empty, string.Empty };
		public Dictionary<uint, int[]> points = new Dictionary<uint, int[]>();
	}

	sealed class Account { public uint id, clan; public string name = string.Empty; }
	sealed class Clan { public uint id, owner; public string tag, name, publicWWW, privateWWW; }
	sealed class Message { public int id, type; public uint to, sender; public object[] prms; public DateTime date; }

	public static int maxClanMembers = 30;
	public static int leaderboardRows = 10;
	public static readonly List<Tournament> tournaments = new List<Tournament>();
	// The challenge of the day (id, type, param1, param2, param3), null when there is none, and its
	// points by account ({points, games}): those of the scores sent while it is served.
	public static int[] challange;
	public static readonly Dictionary<uint, int[]> challangeScores = new Dictionary<uint, int[]>();

	static readonly Dictionary<uint, Account> accounts = new Dictionary<uint, Account>();
	static readonly Dictionary<uint, Clan> clans = new Dictionary<uint, Clan>();
	static readonly List<Message> messages = new List<Message>();
	// Score type (0 total, then the tiers and racing) → account → {points, games}.
	static readonly Dictionary<int, Dictionary<uint, int[]>> scores = new Dictionary<int, Dictionary<uint, int[]>>();
	static uint lastClan;
	static int lastMessage;

	public static void Reset()
	{
		tournaments.Clear();
		challange = null;
		challangeScores.Clear();
		accounts.Clear();
		clans.Clear();
		messages.Clear();
		scores.Clear();
	}

	/// <summary>
	/// The tournaments and the challenge of the day from Tournaments.txt beside the program: lines
	/// of tab-separated fields, "tournament" id name start end minType maxType prizes… and
	/// "challange" id type param1 param2 param3; a line starting with '#' is a comment.
	/// </summary>
	public static void Load()
	{
		foreach (string[] f in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Tournaments.txt")).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split('\t')))
			if (f[0] == "challange")
				challange = f.Skip(1).Select(int.Parse).ToArray();
			else
				tournaments.Add(new Tournament { id = int.Parse(f[1]), name = f[2], start = DateTime.Parse(f[3], CultureInfo.InvariantCulture), end = DateTime.Parse(f[4], CultureInfo.InvariantCulture), minType = int.Parse(f[5]), maxType = int.Parse(f[6]), prizes = f.Skip(7).Concat(new[] { string.Empty, string.Empty, string.Empty }).Take(3).ToArray() });
	}

	public static string Handle(string path, Dictionary<string, string> f)
	{
		if (!path.StartsWith("multi/"))
			return null;
		Account me = Get(U(f, "account_id"));
		Clan clan = me.clan != 0 ? clans[me.clan] : null;
		Clan other;
		Account to;
		switch (path.Substring(6))
		{
		case "change_name":
			bool free = !accounts.Values.Any(a => a != me && a.name.Equals(f["name"], StringComparison.OrdinalIgnoreCase));
			if (free)
				me.name = f["name"];
			return "OK\n" + (free ? 1 : 0);
		case "leaderboard":
			return "OK" + Board(Scores(I(f, "type")), me.id, id => Get(id).name, leaderboardRows);
		case "clan_leaderboard":
			Dictionary<uint, int[]> clanScores = new Dictionary<uint, int[]>();
			foreach (KeyValuePair<uint, int[]> s in Scores(I(f, "type")))
				if (Get(s.Key).clan != 0)
					Add(clanScores, Get(s.Key).clan, s.Value[0], s.Value[1]);
			return "OK" + Board(clanScores, me.clan, id => clans[id].tag, leaderboardRows);
		case "player_score":
			StringBuilder b = new StringBuilder("OK");
			foreach (int type in scores.Keys.Where(t => scores[t].ContainsKey(me.id)))
			{
				int[] s = scores[type][me.id];
				b.Append("\n" + type + "\t" + (1 + scores[type].Values.Count(x => x[0] > s[0])) + "\t" + s[1] + "\t" + s[0]);
			}
			return b.ToString();
		case "add_score":
			Add(Scores(I(f, "type")), me.id, I(f, "points"), 1);
			Add(Scores(0), me.id, I(f, "points"), 1);
			foreach (Tournament t in tournaments.Where(t => t.start <= DateTime.Now && DateTime.Now < t.end && t.minType <= I(f, "type") && I(f, "type") <= t.maxType))
				Add(t.points, me.id, I(f, "tournament_points"), 1);
			if (challange != null)
				Add(challangeScores, me.id, I(f, "points"), 1);
			return "OK";
		case "tournament":
			Tournament tr = PickTournament(I(f, "type"));
			if (tr == null)
				return "OK";
			return "OK\n" + string.Join("\t", f["type"], tr.id, tr.name, D(tr.start), D(tr.end), tr.minType, tr.maxType, tr.prizes[0], tr.prizes[1], tr.prizes[2], tr.start <= DateTime.Now && DateTime.Now < tr.end ? 1 : 0, tr.end <= DateTime.Now ? 1 : 0)
				+ Board(tr.points, me.id, id => Get(id).name, leaderboardRows);
		case "challange":
			return challange == null ? "OK" : "OK\n" + string.Join("\t", challange[0], D(DateTime.Today), challange[1], challange[2], challange[3], challange[4]);
		case "challange_leaderboard":
			return "OK" + Board(challangeScores, me.id, id => Get(id).name, leaderboardRows);
		case "messages":
			return "OK" + string.Concat(messages.Where(m => m.to == me.id).Select(m => "\n" + string.Join("\t", new object[] { m.id, m.type, m.sender, Get(m.sender).name, D(m.date) }.Concat(m.prms))));
		case "message_received":
			messages.RemoveAll(m => m.to == me.id && m.id == I(f, "id"));
			return "OK";
		case "clan_info":
			other = clans.Values.FirstOrDefault(c => c.id == U(f, "clan_id") || (f.ContainsKey("tag") && c.tag == f["tag"]));
			return "OK" + (other == null ? string.Empty : "\n" + ClanLine(other, me));
		case "set_clan":
			if (clan != null && clan.owner != me.id)
				return "ERROR";
			if (clans.Values.Any(c => c != clan && c.tag.Equals(f["tag"], StringComparison.OrdinalIgnoreCase)))
				return "SetClan_TagAlreadyUsed";
			if (clans.Values.Any(c => c != clan && c.name.Equals(f["name"], StringComparison.OrdinalIgnoreCase)))
				return "SetClan_NameAlreadyUsed";
			if (clan == null)
			{
				clans[++lastClan] = clan = new Clan { id = lastClan, owner = me.id };
				me.clan = clan.id;
			}
			clan.tag = f["tag"];
			clan.name = f["name"];
			clan.publicWWW = f["public_www"];
			clan.privateWWW = f["private_www"];
			return "OK\n" + ClanLine(clan, me);
		case "leave_clan":
			if (clan == null)
				return "ERROR";
			me.clan = 0;
			// The last member's leaving ends the clan; the owner's passes it on.
			if (!Members(clan).Any())
				clans.Remove(clan.id);
			else if (clan.owner == me.id)
				clan.owner = Members(clan).First().id;
			return "OK";
		case "invite":
			uint targetId;
			to = uint.TryParse(f["target"], out targetId) && accounts.ContainsKey(targetId) ? accounts[targetId] : accounts.Values.FirstOrDefault(a => a.name.Length > 0 && a.name.Equals(f["target"], StringComparison.OrdinalIgnoreCase));
			if (clan == null)
				return "ERROR";
			if (to == null)
				return "SendInviteToClan_PlayerNotFound";
			if (to.clan == clan.id)
				return "SendInviteToClan_PlayerAlreadyInThisClan";
			if (to.clan != 0)
				return "SendInviteToClan_PlayerAlreadyInOtherClan";
			if (Members(clan).Count() >= maxClanMembers)
				return "SendInviteToClan_ReachedMaximumNumberOfMembers";
			Send(to.id, 2, me.id, clan.id, clan.tag);
			return "OK";
		case "invite_reply":
			clans.TryGetValue(U(f, "clan_id"), out other);
			string result = "OK";
			if (f["accept"] == "1")
			{
				if (other == null)
					result = "InviteToClanReply_ClanNotFound";
				else if (Members(other).Count() >= maxClanMembers)
					result = "InviteToClanReply_ReachedMaximumNumberOfMembers";
				else if (clan != null)
					result = "ERROR";
				else
					me.clan = other.id;
			}
			// The inviting player learns the answer: 1 accepted, 0 refused, -1 could not be accepted.
			Send(U(f, "sender_id"), 3, me.id, U(f, "clan_id"), f["accept"] != "1" ? 0 : result == "OK" ? 1 : -1);
			return result == "OK" && f["accept"] == "1" ? "OK\n" + ClanLine(other, me) : result;
		case "clan_members":
			Dictionary<uint, int[]> members = new Dictionary<uint, int[]>();
			if (clans.TryGetValue(U(f, "clan_id"), out other))
				foreach (Account a in Members(other))
					members[a.id] = Scores(0).ContainsKey(a.id) ? Scores(0)[a.id] : new int[2];
			return "OK" + Board(members, 0, id => Get(id).name, int.MaxValue);
		case "remove_member":
			to = Get(U(f, "member_id"));
			if (clan == null || clan.owner != me.id || to.clan != clan.id || to == me)
				return "ERROR";
			to.clan = 0;
			Send(to.id, 4, me.id, clan.id, clan.tag);
			return "OK";
		}
		return null;
	}

	/// <summary>
	/// What the login tells of an account: its name, clan id and clan tag, a line each.
	/// </summary>
	public static string Player(uint id)
	{
		Account a = Get(id);
		return string.Join("\n", a.name, a.clan, a.clan != 0 ? clans[a.clan].tag : string.Empty);
	}

	static uint U(Dictionary<string, string> f, string key)
	{
		uint u;
		return f.ContainsKey(key) && uint.TryParse(f[key], out u) ? u : 0;
	}

	static int I(Dictionary<string, string> f, string key)
	{
		int i;
		return f.ContainsKey(key) && int.TryParse(f[key], out i) ? i : 0;
	}

	static string D(DateTime d)
	{
		return d.ToString("s", CultureInfo.InvariantCulture);
	}

	static Account Get(uint id)
	{
		Account a;
		if (!accounts.TryGetValue(id, out a))
			accounts[id] = a = new Account { id = id };
		return a;
	}

	static IEnumerable<Account> Members(Clan c)
	{
		return accounts.Values.Where(a => a.clan == c.id);
	}

	static Dictionary<uint, int[]> Scores(int type)
	{
		Dictionary<uint, int[]> s;
		if (!scores.TryGetValue(type, out s))
			scores[type] = s = new Dictionary<uint, int[]>();
		return s;
	}

	static void Add(Dictionary<uint, int[]> s, uint id, int points, int games)
	{
		if (!s.ContainsKey(id))
			s[id] = new int[2];
		s[id][0] += points;
		s[id][1] += games;
	}

	static void Send(uint to, int type, uint sender, params object[] prms)
	{
		messages.Add(new Message { id = ++lastMessage, type = type, to = to, sender = sender, prms = prms, date = DateTime.Now });
	}

	static string ClanLine(Clan c, Account me)
	{
		return string.Join("\t", c.id, c.tag, c.name, c.publicWWW, me.clan == c.id ? c.privateWWW : string.Empty, c.owner);
	}

	// Type -1 the last one that ended, 0 the one running, 1 the next one to start.
	static Tournament PickTournament(int type)
	{
		DateTime now = DateTime.Now;
		if (type < 0)
			return tournaments.Where(t => t.end <= now).OrderBy(t => t.end).LastOrDefault();
		if (type == 0)
			return tournaments.FirstOrDefault(t => t.start <= now && now < t.end);
		return tournaments.Where(t => t.start > now).OrderBy(t => t.start).FirstOrDefault();
	}

	// The best rows (id, name, position, games, points), then the asking one's own row: its place,
	// or position 0 when it has no score.
	static string Board(Dictionary<uint, int[]> s, uint mine, Func<uint, string> name, int rows)
	{
		StringBuilder b = new StringBuilder();
		List<KeyValuePair<uint, int[]>> order = s.OrderByDescending(x => x.Value[0]).ToList();
		for (int i = 0; i < order.Count; i++)
			if (i < rows || order[i].Key == mine)
				b.Append("\n" + string.Join("\t", order[i].Key, name(order[i].Key), i + 1, order[i].Value[1], order[i].Value[0]));
		if (mine != 0 && !s.ContainsKey(mine))
			b.Append("\n" + string.Join("\t", mine, name(mine), 0, 0, 0));
		return b.ToString();
	}
}
