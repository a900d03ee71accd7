using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The nation that holds each town of the map at the game's date. A town of a nation that is not
/// yet independent (see Party.IsAvailable) belongs to the nation it broke away from; a conquered
/// town is the player's (Location.ChangeTownParty).
/// </summary>
public static class TownsParty
{
	// Each town's party as the map sets it, seen before any change.
	[System.NonSerialized]
	private static Dictionary<int, eParty> mapParty = new Dictionary<int, eParty>();

	public static void UpdateParty(Location loc)
	{
		if (!mapParty.ContainsKey(loc.area))
			mapParty[loc.area] = loc.party;
		eParty p = mapParty[loc.area];
		if (!Party.IsAvailable(p))
			p = p == eParty.usa ? eParty.british : p == eParty.haiti ? eParty.french : p == eParty.portugal ? p : eParty.spain;
		loc.ChangeTownParty(p);
	}
}
