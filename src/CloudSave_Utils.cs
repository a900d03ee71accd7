using System.Text;
using UnityEngine;

/// <summary>
/// Helpers of the cloud save.
/// </summary>
public static class CloudSave_Utils
{
	private const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

	// Why the last request failed: the server's reason, or the connection's error.
	[System.NonSerialized]
	public static string error = string.Empty;

	public static string GenRandomString(int length)
	{
		StringBuilder s = new StringBuilder(length);
		for (int i = 0; i < length; i++)
			s.Append(letters[UnityEngine.Random.Range(0, letters.Length)]);
		return s.ToString();
	}

	/// <summary>
	/// A request to a cloud route of the game server (GameConfig "WebServer").
	/// </summary>
	public static WWW Post(string route, WWWForm form)
	{
		return new WWW(GameConfig.GetConfigValue("WebServer") + "cloud/" + route, form);
	}

	/// <summary>
	/// What the server answered after its "OK" line, or null when the request failed (error tells
	/// why).
	/// </summary>
	public static string Reply(WWW www)
	{
		if (www.error == null && www.text.StartsWith("OK\n"))
			return www.text.Substring(3);
		error = www.error != null ? www.error : www.text.Substring(www.text.IndexOf('\n') + 1);
		Debug.Log("Cloud: " + error);
		return null;
	}
}
