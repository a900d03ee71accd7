using System;

/// <summary>
/// A treasure island and the town whose treasure map leads to it.
/// </summary>
[Serializable]
public class PairTownTreasureIsland
{
	public int townId;
	public int treasureIslandId;
}
