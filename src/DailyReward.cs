/*
 * Decides whether a daily reward is available from two timestamps kept in ObscuredPrefs: the first
 * time the check ran and the time the last reward was taken. The result and the next allowed time
 * live in static fields shared by every instance. Start forces a recompute, and HaveDailyReward
 * runs one lazily if none has run yet. Reward counts for gold, skill points and repair kits are
 * saved separately in PlayerPrefs.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class DailyReward : MonoBehaviour
{
	static protected bool dailyRewardInitialized = false;
	
	static protected bool haveDailyReward = false;
	
	static protected System.DateTime minAllowedDate;	
	
	static protected string dailyRewardPrev = "";
	
	static protected bool firstCheckDateNotShow = false;
	
	static public int rewardSkillPoint = 0;
	static public int rewardRepairKit = 0;
	static public int rewardGold = 0;

	static public int dailyRewardBonusDays = 0;
	static public int dailyReward1dayGold = 0;
	
	static public void InitializeDailyReward()
	{
		if (dailyRewardInitialized)
			return;
		dailyRewardInitialized = true;

		System.DateTime dateNow = System.DateTime.Now;
		
		string dailyRewardFirstCheck = GetFirstCheckDate();
		// On the very first run the current time is stored in the sortable "s" format and nothing
		// is offered that session.
		if (dailyRewardFirstCheck.Length == 0)
		{
			firstCheckDateNotShow = true;
			SetFirstCheckDate(dateNow.ToString("s"));
		}
		else
		{
			System.DateTime dateFirstCheck = System.DateTime.Parse(dailyRewardFirstCheck);

			// Within the same calendar day as the first check, the reward is still withheld.
			if ((dateNow - dateFirstCheck).Days <= 0 && dateFirstCheck.Day == dateNow.Day)
			{
				firstCheckDateNotShow = true;
			}
			else 
			{	
				System.DateTime dateRewardPrev = new System.DateTime();
				dailyRewardPrev = GetDailyRewardPrev();
				if (dailyRewardPrev.Length > 0)
					dateRewardPrev = System.DateTime.Parse(dailyRewardPrev);
				else
					dateRewardPrev = dateNow.AddDays(-1);
				
				System.DateTime dateRewardPrevDay = new System.DateTime(dateRewardPrev.Year, dateRewardPrev.Month, dateRewardPrev.Day, 0, 0, 0, 0);
				
				minAllowedDate = dateRewardPrev;
				if ((dateNow - dateRewardPrev).Hours >= 24)
					minAllowedDate = dateNow;
				else if (dateNow.DayOfWeek == System.DayOfWeek.Saturday || dateNow.DayOfWeek == System.DayOfWeek.Sunday)
				{
					// The schedule follows the current day of the week and counts from midnight of
					// the last reward's day: on weekends a previous reward before 11:00 opens at
					// 16:00, before 16:00 at 23:00, and later at 06:00 the next day.
					if (dateRewardPrev.Hour < 11)
						minAllowedDate = dateRewardPrevDay.AddHours(16);
					else if (dateRewardPrev.Hour < 16)
						minAllowedDate = dateRewardPrevDay.AddHours(23);
					else
						minAllowedDate = dateRewardPrevDay.AddHours(30);
				}
				else 
				{
					// On weekdays a previous reward before 11:00 opens at 20:00 the same day, and
					// otherwise at 07:00 the next day (midnight plus 31 hours).
					if (dateRewardPrev.Hour < 11)
						minAllowedDate = dateRewardPrevDay.AddHours(20);
					else
						minAllowedDate = dateRewardPrevDay.AddHours(31);
				}
				
				if (dateNow > minAllowedDate)
				{
					haveDailyReward = true;
					// The time is only kept in memory here; SetDailyRewardCurrent writes it to
					// storage when the reward is taken.
					dailyRewardPrev = dateNow.ToString("s");
				}
				else
				{
					haveDailyReward = false;
				}
			}
		}
	}
	
	static public bool HaveDailyReward()
	{
		InitializeDailyReward();
		return haveDailyReward;
	}
	
	static public void SetDailyRewardCurrent()
	{
		if (HaveDailyReward() == false)
			return;
		haveDailyReward = false;
		SetDailyRewardPrev(dailyRewardPrev);
	}
	
	static string GetDailyRewardPrev()
	{
		if (ObscuredPrefs.HasKey("DailyReward_Prev"))
			return ObscuredPrefs.GetString("DailyReward_Prev");
		else
			return "";
	}

	static void SetDailyRewardPrev(string val)
	{
		ObscuredPrefs.SetString("DailyReward_Prev", val);
	}
	
	static string GetFirstCheckDate()
	{
		if (ObscuredPrefs.HasKey("DailyReward_FirstTime"))
			return ObscuredPrefs.GetString("DailyReward_FirstTime");
		else
			return "";
	}
	static void SetFirstCheckDate(string val)
	{
		ObscuredPrefs.SetString("DailyReward_FirstTime", val);
	}
	
	static public bool HaveDailyRewardBonus()
	{
		return false;
	}

	static public int GetDailyRewardValue()
	{
		return 0;
	}
	
	static public int ConsumeDailyReward()
	{
		return 0;
	}

	public virtual void Start() 
	{
		// Clearing the static flag forces a fresh evaluation each time a reward button starts.
		dailyRewardInitialized = false;
		InitializeDailyReward();

		if (rewardInfoText && !firstCheckDateNotShow)
		{
			if (HaveDailyReward())
			{
				rewardInfoText.text = Trl.Get("tMMDailyReward");
			}
			else
			{
				System.TimeSpan timeLeft = minAllowedDate - System.DateTime.Now;
				// Hours is only the hour part of the remaining span; minutes under 10 get a
				// leading zero, e.g. 7 becomes "07".
				rewardInfoText.text = Trl.GetFormat("tDailyRewardTimeLeftFormat", timeLeft.Hours.ToString(), timeLeft.Minutes >= 10 ? timeLeft.Minutes.ToString() : "0"+timeLeft.Minutes);
			}
		}
		else
		{
			// Without a text field, or during the first-check day, the object simply hides when no
			// reward is available.
			if (!HaveDailyReward())
				gameObject.SetActive(false);
		}
	}
	
	public virtual void OnClickDailyReward()
	{
		if (HaveDailyReward() == false)
			return;
		
		GameAnalytics.LogAnalyticsEvent("DailyReward", "Taken", "Taken", 1);
		
		// The reward is marked as taken before the reward scene loads.
		SetDailyRewardCurrent();
		
		LoadingLevel.LoadLevel("DailyReward", false);
	}
	
	static public void Save() 
	{
		PlayerPrefs.SetInt("DR1", rewardGold);
		PlayerPrefs.SetInt("DR2", rewardSkillPoint);
		PlayerPrefs.SetInt("DR3", rewardRepairKit);

		PlayerPrefs.Save();
	}
	
	static public void Load() 
	{
		// Missing keys read as 0, which matches the cleared state.
		rewardGold = PlayerPrefs.GetInt("DR1");
		rewardSkillPoint = PlayerPrefs.GetInt("DR2");
		rewardRepairKit = PlayerPrefs.GetInt("DR3");
	}
	
	static public void Clear() 
	{
		rewardRepairKit = 0;
		rewardSkillPoint = 0;
		rewardGold = 0;
		
		PlayerPrefs.DeleteKey("DR1");
		PlayerPrefs.DeleteKey("DR2");
		PlayerPrefs.DeleteKey("DR3");
		PlayerPrefs.Save();
	}
	
	public TextMesh rewardInfoText;
}
