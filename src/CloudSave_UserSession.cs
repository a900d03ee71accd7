using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's cloud account on the game server: login and register by mail and password, and the
/// logged-in account's id, player name and clan. A login brings the game's cloud save in step.
/// </summary>
public static class CloudSave_UserSession
{
	[NonSerialized]
	public static string logged_mail = string.Empty;
	[NonSerialized]
	public static string logged_player_name = string.Empty;
	[NonSerialized]
	public static uint logged_account_id;
	[NonSerialized]
	public static uint logged_clan_id;
	[NonSerialized]
	public static string logged_clan_tag = string.Empty;
	// The running tournament as the server last told it (MultiplayerWWW's form), "" when none.
	[NonSerialized]
	public static string active_tournament_info_saved = string.Empty;
	[NonSerialized]
	private static string logged_password = string.Empty;
	[NonSerialized]
	public static CloudSave_GameInterface game = new CloudSave_Game();

	public static bool IsLoggedIn()
	{
		return logged_account_id != 0;
	}

	/// <summary>
	/// A player's UID as players pass it on: the account id in digits.
	/// </summary>
	public static bool GetAccountIDFromStringUID(string uid, ref uint accountId)
	{
		uint id;
		if (!uint.TryParse(uid.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out id) || id == 0)
			return false;
		accountId = id;
		return true;
	}

	/// <summary>
	/// A request to the cloud with the account's mail and password.
	/// </summary>
	public static WWW Request(string route, WWWForm form)
	{
		form.AddField("mail", logged_mail);
		form.AddField("password", logged_password);
		return CloudSave_Utils.Post(route, form);
	}

	/// <summary>
	/// Logs in, then brings the cloud save in step; a refused login leaves the player logged out.
	/// </summary>
	public static IEnumerator Login(string mail, string password)
	{
		logged_mail = mail;
		logged_password = password;
		WWW www = Request("login", new WWWForm());
		yield return www;
		string reply = CloudSave_Utils.Reply(www);
		if (reply == null)
		{
			Logout();
			yield break;
		}
		string[] account = reply.Split('\n');
		logged_account_id = uint.Parse(account[0]);
		logged_player_name = account[1];
		logged_clan_id = uint.Parse(account[2]);
		logged_clan_tag = account[3];
		yield return game.Sync();
	}

	/// <summary>
	/// Makes a new account and logs in to it.
	/// </summary>
	public static IEnumerator Register(string mail, string password, string playerName)
	{
		logged_mail = mail;
		logged_password = password;
		WWWForm form = new WWWForm();
		form.AddField("name", playerName);
		WWW www = Request("register", form);
		yield return www;
		if (CloudSave_Utils.Reply(www) == null)
		{
			Logout();
			yield break;
		}
		game.DeleteLocalSaveOnRegister();
		yield return Login(mail, password);
	}

	public static void Logout()
	{
		logged_mail = logged_password = logged_player_name = logged_clan_tag = string.Empty;
		logged_account_id = logged_clan_id = 0;
	}
}
