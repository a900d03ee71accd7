using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// One request to the game's web server (GameConfig "WebServer", paths "multi/…") and the callbacks
/// of its reply; the static methods start the requests. A request lives on an object of its own
/// until its reply has been handed on or it is cancelled, so a screen keeps it while it runs and
/// tests it as a bool. A reply is lines of tab-separated fields, its first line the result: "OK"
/// or the name of a WWWReplyResult. With useCache, the reply to the same request of the same player
/// is reused for cacheTime seconds.
/// </summary>
[Serializable]
public class MultiplayerWWW : MonoBehaviour
{
	[NonSerialized]
	public static float cacheTime = 60f;
	[NonSerialized]
	protected static List<CachedReply> cachedReplies = new List<CachedReply>();

	protected WWW www;
	protected CachedReply request;
	protected bool useCache;
	protected Action<string> onReply;
	protected Action<MultiplayerWWWErrorCode> onError;

	/// <summary>
	/// fields: names and values in turn; the player's account id is added.
	/// </summary>
	protected static MultiplayerWWW Request(string action, bool useCache, Action<string> onReply, Action<MultiplayerWWWErrorCode> onError, params object[] fields)
	{
		MultiplayerWWW r = new GameObject("MultiplayerWWW " + action).AddComponent<MultiplayerWWW>();
		Dictionary<string, string> p = new Dictionary<string, string>();
		p["account_id"] = CloudSave_UserSession.logged_account_id.ToString();
		for (int i = 0; i + 1 < fields.Length; i += 2)
			p[(string)fields[i]] = Convert.ToString(fields[i + 1], CultureInfo.InvariantCulture);
		r.request = new CachedReply(p["account_id"], action, p, string.Empty, Time.time);
		r.useCache = useCache;
		r.onReply = onReply;
		r.onError = onError;
		CachedReply cached = useCache ? cachedReplies.Find(c => r.IsSame(c) && Time.time - c.time < cacheTime) : null;
		if (cached != null)
			r.request.reply = cached.reply;
		else
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> f in p)
				form.AddField(f.Key, f.Value);
			r.www = new WWW(GameConfig.GetConfigValue("WebServer") + "multi/" + action, form);
		}
		return r;
	}

	protected virtual bool IsSame(CachedReply c)
	{
		return c.logged_mail == request.logged_mail && c.action == request.action && c.@params.Count == request.@params.Count && c.@params.All(f => request.@params.ContainsKey(f.Key) && request.@params[f.Key] == f.Value);
	}

	// The reply is handed on from a frame, never within the call that started the request.
	public virtual void Update()
	{
		if (onReply == null || (www != null && !www.isDone))
			return;
		Action<string> ok = onReply;
		Action<MultiplayerWWWErrorCode> fail = onError;
		CancelRequest();
		if (www != null && www.error != null)
		{
			// An HTTP status came back, or nothing did.
			fail(char.IsDigit(www.error[0]) ? MultiplayerWWWErrorCode.ServerError : MultiplayerWWWErrorCode.ConnectionFailed);
			return;
		}
		string text = www != null ? www.text.Replace("\r", string.Empty) : request.reply;
		if (text.Length == 0)
		{
			fail(MultiplayerWWWErrorCode.InvalidReply);
			return;
		}
		if (www != null && useCache && Result(text) == WWWReplyResult.OK)
		{
			request.reply = text;
			cachedReplies.RemoveAll(IsSame);
			cachedReplies.Add(request);
		}
		ok(text);
	}

	public virtual void CancelRequest()
	{
		onReply = null;
		onError = null;
		Destroy(gameObject);
	}

	protected static WWWReplyResult Result(string text)
	{
		WWWReplyResult r;
		return Enum.TryParse(text.Split('\n')[0], true, out r) ? r : WWWReplyResult.Error;
	}

	// The reply's records: the lines after the result, split into fields.
	protected static string[][] Records(string text)
	{
		return text.Split('\n').Skip(1).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToArray();
	}

	// id, name, position, games count, points
	protected static LeaderboardScore[] Scores(IEnumerable<string[]> records)
	{
		return records.Select(f => new LeaderboardScore { account_id = uint.Parse(f[0]), playerName = f[1], position = int.Parse(f[2]), gamesCnt = int.Parse(f[3]), points = int.Parse(f[4]) }).ToArray();
	}

	// id, tag, name, public and private www, owner
	protected static ClanInfo Clan(string[] f)
	{
		return new ClanInfo { clan_id = uint.Parse(f[0]), tag = f[1], name = f[2], public_www = f[3], private_www = f[4], owner_id = uint.Parse(f[5]) };
	}

	protected static DateTime Date(string s)
	{
		return DateTime.Parse(s, CultureInfo.InvariantCulture);
	}

	public static MultiplayerWWW GetScoreLeaderboard(int type, bool useCache, Action<int, LeaderboardScore[]> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("leaderboard", useCache, text => callback(type, Scores(Records(text))), error, "type", type);
	}

	/// <summary>
	/// The clans' scores: a row's id is the clan's and its name the clan's tag.
	/// </summary>
	public static MultiplayerWWW GetScoreClanLeaderboard(int type, bool useCache, Action<int, LeaderboardScore[]> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("clan_leaderboard", useCache, text => callback(type, Scores(Records(text))), error, "type", type);
	}

	/// <summary>
	/// The player's score of each type (the array's index), position 0 where it has none.
	/// </summary>
	public static MultiplayerWWW GetPlayerScore(Action<LeaderboardScore[]> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("player_score", false, text =>
		{
			LeaderboardScore[] scores = new LeaderboardScore[ShipData.GetMaxScoreType() + 1];
			for (int i = 0; i < scores.Length; i++)
				scores[i] = new LeaderboardScore();
			foreach (string[] f in Records(text).Where(f => int.Parse(f[0]) < scores.Length))
				scores[int.Parse(f[0])] = new LeaderboardScore { position = int.Parse(f[1]), gamesCnt = int.Parse(f[2]), points = int.Parse(f[3]) };
			callback(scores);
		}, error);
	}

	/// <summary>
	/// Type -1 the previous tournament, 0 the current one, 1 the next; null when there is none. The
	/// current one is kept in the player's session for the match's results.
	/// </summary>
	public static MultiplayerWWW GetTournamentInfo(int type, bool useCache, Action<int, TournamentInfo> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("tournament", useCache, text =>
		{
			string info = text.IndexOf('\n') < 0 ? string.Empty : text.Substring(text.IndexOf('\n') + 1);
			if (type == 0)
				CloudSave_UserSession.active_tournament_info_saved = info;
			callback(type, ParseTournamentInfo(info));
		}, error, "type", type);
	}

	/// <summary>
	/// A tournament as the server gives it: type, id, name, start, end, lowest and highest score
	/// type, three prizes, running, finished; then its leaderboard, a line a player.
	/// </summary>
	public static TournamentInfo ParseTournamentInfo(string info)
	{
		string[][] lines = Records("\n" + info);
		if (lines.Length == 0)
			return null;
		string[] f = lines[0];
		return new TournamentInfo { type = int.Parse(f[0]), tournament_id = int.Parse(f[1]), official_name = f[2], start_date = Date(f[3]), end_date = Date(f[4]), min_type = int.Parse(f[5]), max_type = int.Parse(f[6]),
			prize_1 = f[7], prize_2 = f[8], prize_3 = f[9], isactive = f[10] == "1", isfinished = f[11] == "1", leaderboard = Scores(lines.Skip(1)) };
	}

	/// <summary>
	/// Today's challenge, or null.
	/// </summary>
	public static MultiplayerWWW GetChallangeOfTheDay(Action<ChallangeParams> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("challange", false, text =>
		{
			string[][] r = Records(text);
			callback(r.Length == 0 ? null : new ChallangeParams { id = int.Parse(r[0][0]), date = Date(r[0][1]), type = (ChallangeType)int.Parse(r[0][2]), param1 = int.Parse(r[0][3]), param2 = int.Parse(r[0][4]), param3 = int.Parse(r[0][5]) });
		}, error);
	}

	public static MultiplayerWWW GetChallangeOfTheDayLeaderboard(bool useCache, Action<LeaderboardScore[]> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("challange_leaderboard", useCache, text => callback(Scores(Records(text))), error);
	}

	/// <summary>
	/// False when another player has that name.
	/// </summary>
	public static MultiplayerWWW ChangePlayerName(string name, Action<bool> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("change_name", false, text =>
		{
			bool changed = Records(text)[0][0] == "1";
			if (changed)
				CloudSave_UserSession.logged_player_name = name;
			callback(changed);
		}, error, "name", name);
	}

	/// <summary>
	/// A match's score points for its score type (a tier, or racing) and its tournament points.
	/// </summary>
	public static MultiplayerWWW AddScore(int type, int points, int tournamentPoints, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("add_score", false, text => callback(Result(text)), error, "type", type, "points", points, "tournament_points", tournamentPoints);
	}

	/// <summary>
	/// The messages other players and the server left the player: id, type, sender's id and name,
	/// date, then the params.
	/// </summary>
	public static MultiplayerWWW GetPlayerMessages(Action<PlayerMessage[]> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("messages", false, text => callback(Records(text).Select(f => new PlayerMessage { id = int.Parse(f[0]), type = int.Parse(f[1]), sender_id = uint.Parse(f[2]), sender_name = f[3], add_date = Date(f[4]), @params = f.Skip(5).ToArray() }).ToArray()), error);
	}

	public static MultiplayerWWW SetReceivedPlayerMessage(int id, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("message_received", false, text => callback(Result(text)), error, "id", id);
	}

	protected static void SetLoggedClan(uint id, string tag)
	{
		CloudSave_UserSession.logged_clan_id = id;
		CloudSave_UserSession.logged_clan_tag = tag;
	}

	/// <summary>
	/// The clan by its id, or by its tag; null when there is none. Its private www is given to
	/// its members only.
	/// </summary>
	public static MultiplayerWWW GetClanInfo(uint clanId, string tag, Action<WWWReplyResult, ClanInfo> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("clan_info", false, text => callback(Result(text), Records(text).Select(Clan).FirstOrDefault()), error, "clan_id", clanId, "tag", tag);
	}

	/// <summary>
	/// Founds a clan with this tag, name and www, or changes the player's own clan.
	/// </summary>
	public static MultiplayerWWW SetClanInfo(ClanInfo info, Action<WWWReplyResult, ClanInfo> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("set_clan", false, text =>
		{
			ClanInfo clan = Records(text).Select(Clan).FirstOrDefault();
			if (clan != null)
				SetLoggedClan(clan.clan_id, clan.tag);
			callback(Result(text), clan);
		}, error, "tag", info.tag, "name", info.name, "public_www", info.public_www, "private_www", info.private_www);
	}

	public static MultiplayerWWW LeaveClan(Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("leave_clan", false, text =>
		{
			if (Result(text) == WWWReplyResult.OK)
				SetLoggedClan(0, string.Empty);
			callback(Result(text));
		}, error);
	}

	/// <summary>
	/// target: the invited player's name or account id.
	/// </summary>
	public static MultiplayerWWW SendInviteToClan(string target, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("invite", false, text => callback(Result(text)), error, "target", target);
	}

	public static MultiplayerWWW InviteToClanReply(bool accept, uint clanId, uint senderId, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("invite_reply", false, text =>
		{
			ClanInfo clan = Records(text).Select(Clan).FirstOrDefault();
			if (clan != null)
				SetLoggedClan(clan.clan_id, clan.tag);
			callback(Result(text));
		}, error, "accept", accept ? 1 : 0, "clan_id", clanId, "sender_id", senderId);
	}

	/// <summary>
	/// The clan's members with their total scores, best first.
	/// </summary>
	public static MultiplayerWWW GetClanMembers(uint clanId, Action<LeaderboardScore[]> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("clan_members", false, text => callback(Scores(Records(text))), error, "clan_id", clanId);
	}

	/// <summary>
	/// The clan's owner removes a member, who is told so in a message.
	/// </summary>
	public static MultiplayerWWW RemoveFromClan(uint accountId, Action<WWWReplyResult> callback, Action<MultiplayerWWWErrorCode> error)
	{
		return Request("remove_member", false, text => callback(Result(text)), error, "member_id", accountId);
	}
}
