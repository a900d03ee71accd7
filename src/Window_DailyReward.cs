using UnityEngine;

/// <summary>
/// The level "DailyReward" that the main menu's DailyReward button loads: the reward is drawn from
/// GameConfig "DailyReward" (gold, skill points and repair kits, one line a choice) and kept until
/// OnTakeReward gives it to the player, clears it and goes back to the main menu.
/// </summary>
[System.Serializable]
public class Window_DailyReward : MonoBehaviour
{
	public TextMesh rewardText;

	public virtual void Start()
	{
		DailyReward.Load();
		// Only a claim (DailyReward.OnClickDailyReward) loads this level.
		if (DailyReward.rewardGold + DailyReward.rewardSkillPoint + DailyReward.rewardRepairKit == 0 && Application.loadedLevelName == "DailyReward")
		{
			string[] choices = GameConfig.GetConfigValues("DailyReward");
			string[] v = choices[Random.Range(0, choices.Length)].Split(' ');
			DailyReward.rewardGold = int.Parse(v[0]);
			DailyReward.rewardSkillPoint = int.Parse(v[1]);
			DailyReward.rewardRepairKit = int.Parse(v[2]);
			DailyReward.Save();
		}
		rewardText.text = Trl.Get("tDailyRewardTitle");
		if (DailyReward.rewardGold > 0)
			rewardText.text += "\n" + Trl.GetFormat("tQuestRewardGoldFormat", DailyReward.rewardGold.ToString());
		if (DailyReward.rewardSkillPoint > 0)
			rewardText.text += "\n" + Trl.GetFormat("tQuestRewardSkillPointsFormat", DailyReward.rewardSkillPoint.ToString());
		if (DailyReward.rewardRepairKit > 0)
			rewardText.text += "\n" + Trl.GetFormat("tDailyRewardRepairKitsFormat", DailyReward.rewardRepairKit.ToString());
	}

	public virtual void OnTakeReward()
	{
		Player.AddGold(DailyReward.rewardGold);
		Player.AddSkillPoints(DailyReward.rewardSkillPoint);
		Player.special.AddRepairKit(DailyReward.rewardRepairKit);
		Player.SaveAfterReward();
		DailyReward.Clear();
		LoadingLevel.LoadLevel(LoadingLevel.levelMainMenu, false);
	}
}
