using UnityEngine;

/// <summary>
/// The multiplayer rules that hang on the number of players.
/// </summary>
public static class PlayerMulti
{
	/// <summary>
	/// A battle against the AI puts MultiplayerConfig.aiEnemiesPvECount ships against the players,
	/// by the players' count as MultiplayerConfig.playersCountPvE lists them (a count between two
	/// takes the lower); other games have none.
	/// </summary>
	public static int GetAIShipsCountForPlayersCount(eMultiGameType gameType, int playersCount)
	{
		if (gameType != eMultiGameType.eMultiGameTypePvE)
			return 0;
		int i = 0;
		while (i + 1 < MultiplayerConfig.playersCountPvE.Length && i + 1 < MultiplayerConfig.aiEnemiesPvECount.Length && MultiplayerConfig.playersCountPvE[i + 1] <= playersCount)
			i++;
		return MultiplayerConfig.aiEnemiesPvECount[i];
	}
}
