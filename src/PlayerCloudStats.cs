/*
 * Serializable data holders for multiplayer cloud replies: leaderboard rows, tournament
 * descriptions, clans and player messages. Each constructor sets string fields to empty and dates
 * to the current time, so readers such as the tournament screen can call Length or format the
 * values right away.
 */
using UnityEngine;
using System;

[System.Serializable()]
public class LeaderboardScore
{
	public	uint		account_id;
	public	string		playerName;
	public	int			position;
	public	int			gamesCnt;
	public	int			points;

	public LeaderboardScore()
	{
		playerName = string.Empty;
	}
}

[System.Serializable()]
public class TournamentInfo
{
	public	int						type;
	public	int						tournament_id;
	public	string					official_name;
	public	DateTime				start_date;
	public	DateTime				end_date;
	/// <summary>
	/// Tier bounds of the tournament; equal values mean a single tier or, at the racing value, the
	/// racing game type.
	/// </summary>
	public	int						min_type;
	public	int						max_type;
	/// <summary>
	/// Each prize uses the form "placeMin-placeMax|tag;tag;…" that ParsePrizesInfo reads.
	/// </summary>
	public	string					prize_1;
	public	string					prize_2;
	public	string					prize_3;
	public	bool					isactive;
	public	bool					isfinished;
	/// <summary>
	/// Not set by the constructor, so it stays null until filled; the screen checks for null before
	/// using it.
	/// </summary>
	public	LeaderboardScore[]		leaderboard;

	public TournamentInfo()
	{
		official_name = string.Empty;
		start_date = System.DateTime.Now;
		end_date = System.DateTime.Now;
		prize_1 = string.Empty;
		prize_2 = string.Empty;
		prize_3 = string.Empty;		
	}
}


[System.Serializable()]
public class ClanInfo
{
	public	uint		clan_id;
	public	string		tag;
	public	string		name;
	public	string		public_www;
	public	string		private_www;
	public	uint		owner_id;

	public ClanInfo()
	{
		tag = string.Empty;
		name = string.Empty;
		public_www = string.Empty;
		private_www = string.Empty;
	}
}


[System.Serializable()]
public class PlayerMessage
{
	public	int			id;
	public	int			type;
	public	uint		sender_id;
	public	string		sender_name;
	public	string[]	@params;
	public	string		message;
	public	DateTime	add_date;

	public PlayerMessage()
	{
		sender_name = string.Empty;
		// An empty array rather than null, so readers can take Length or loop over it without a
		// check.
		@params = new string[0];
		message = string.Empty;
		add_date = System.DateTime.Now;
	}
}
