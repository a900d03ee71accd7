using UnityEngine;

/// <summary>
/// Gives a random ship name: an adjective and a noun.
/// </summary>
public static class NameGenerator
{
	private static readonly string[] first = { "Swift", "Black", "Golden", "Silent", "Red", "Royal", "Wild", "Brave", "Lucky", "Grey", "Proud", "Restless" };
	private static readonly string[] second = { "Gull", "Hawk", "Star", "Wind", "Maiden", "Fortune", "Tide", "Serpent", "Dolphin", "Shark", "Rose", "Albatross" };

	public static string Get()
	{
		return first[Random.Range(0, first.Length)] + " " + second[Random.Range(0, second.Length)];
	}
}
