// The game server's cloud routes (stand-in for the game's login and cloud-save service): accounts
// by mail and password, and one save per account, game and save name, kept in memory; an account's
// name and clan are the multiplayer routes' (WebRoutes). Routes:
// cloud/register (mail, password, name), cloud/login (mail, password), cloud/upload (mail,
// password, game, save_name, save), cloud/download (mail, password, game, save_name). A reply is
// "OK" and a line break followed by the answer, or "ERROR" and a line break followed by the reason.
using System.Collections.Generic;

public static class CloudRoutes
{
	class Account
	{
		public uint id;
		public string password;
		public readonly Dictionary<string, string> saves = new Dictionary<string, string>();
	}

	static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();

	public static void Reset() { lock (accounts) accounts.Clear(); }

	// The reply body for a cloud request, or null when the path is not a cloud route.
	public static string Handle(string path, Dictionary<string, string> fields)
	{
		string route = path.Trim('/');
		if (route != "cloud/register" && route != "cloud/login" && route != "cloud/upload" && route != "cloud/download")
			return null;
		string mail = Field(fields, "mail").Trim().ToLowerInvariant();
		string password = Field(fields, "password");
		lock (accounts)
		{
			Account account;
			accounts.TryGetValue(mail, out account);
			if (route == "cloud/register")
			{
				if (mail.Length == 0 || password.Length == 0)
					return "ERROR\nA mail and a password are needed.";
				if (account != null)
					return "ERROR\nThis mail has an account already.";
				account = new Account { id = (uint)accounts.Count + 1, password = password };
				accounts[mail] = account;
				WebRoutes.Handle("multi/change_name", new Dictionary<string, string> { { "account_id", account.id.ToString() }, { "name", Field(fields, "name") } });
				return "OK\n" + account.id;
			}
			if (account == null || account.password != password)
				return "ERROR\nWrong mail or password.";
			string save = Field(fields, "game") + "/" + Field(fields, "save_name");
			if (route == "cloud/login")
				return "OK\n" + account.id + "\n" + WebRoutes.Player(account.id);
			if (route == "cloud/upload")
			{
				account.saves[save] = Field(fields, "save");
				return "OK\n";
			}
			string text;
			return "OK\n" + (account.saves.TryGetValue(save, out text) ? text : "");
		}
	}

	static string Field(Dictionary<string, string> fields, string key)
	{
		string value;
		return fields != null && fields.TryGetValue(key, out value) && value != null ? value : "";
	}
}
