/// <summary>
/// Gives a mission location its name, always the same for the same area: a word and a kind of
/// place picked by the area number.
/// </summary>
public static class LocationNameGenerator
{
	private static readonly string[] first = { "Shark", "Turtle", "Parrot", "Skull", "Coral", "Pelican", "Mangrove", "Smugglers'", "Windward", "Lantern", "Crab", "Palm", "Hurricane" };
	private static readonly string[] second = { "Bay", "Cove", "Reef", "Key", "Point", "Shoals", "Lagoon", "Sound", "Rocks", "Passage", "Banks" };

	public static string Get(int area)
	{
		return first[area % first.Length] + " " + second[(area / first.Length) % second.Length];
	}
}
