/// <summary>
/// Reputation with a party runs from -100 to 100; its text names the band it falls in. Above the
/// smuggler band a town lets the player in for a fee.
/// </summary>
public static class Reputation
{
	[System.NonSerialized]
	public const int min = -100;
	[System.NonSerialized]
	public const int max = 100;
	[System.NonSerialized]
	public const int enemy = -50;
	[System.NonSerialized]
	public const int smuggler = -20;
	[System.NonSerialized]
	public const int friend = 30;
	[System.NonSerialized]
	public const int hero = 70;

	public static string GetText(eParty p)
	{
		int r = Player.GetReputation(p);
		string band = r <= enemy ? "Enemy" : r <= smuggler ? "Smuggler" : r < friend ? "Neutral" : r < hero ? "Friend" : "Hero";
		return Trl.Get("tReputation" + band);
	}
}
