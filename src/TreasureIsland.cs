using UnityEngine;

/// <summary>
/// The treasure island's level. Landing with a treasure map to it digs up the treasure; a side
/// quest's dialogs show in its quest window.
/// </summary>
[System.Serializable]
public class TreasureIsland : MonoBehaviour
{
	[System.NonSerialized]
	public static TreasureIsland instance;
	public Window_Quest windowQuest;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void Start()
	{
		// A side quest's treasure found here solves the quest.
		if (SideQuestsManager.ActiveQuestJob_IsMissionFindTreasure())
		{
			SideQuestsManager.ActiveQuestJob_FoundTreasureOnIsland();
			return;
		}
		if (!Player.HaveTreasureMap())
			return;
		// The open world shows the island once more after the landing.
		OpenWorldGenerator.SetPrevTreasureIslandId(Player.currTreasureIslandId);
		Player.currTreasureIslandId = Player.currTreasureIslandTownId = 0;
		int gold = 250 * (1 + Player.maxMap);
		Player.AddGold(gold);
		Message.Show(Trl.GetFormat("tTreasureFound", gold.ToString()), 10);
		SoundManager.Play(eSoundFX.item_found);
	}
}
