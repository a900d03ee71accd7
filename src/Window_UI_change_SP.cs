/*
 * Trades skill points for repair kits, gold or rubies. OnEnable sets the rates, where a ruby rate
 * of 0 from config hides that group, and each trade spends points, raises the changes counter,
 * worsens its rate and refreshes the texts.
 */
using UnityEngine;

[System.Serializable]
public class Window_UI_change_SP : MonoBehaviour
{
	public TextMesh[] text;
	public GameObject groupRubinExchange;

	private int rateRK = 5;
	private int rateGold = 1000;

	private int rateSkills4Rubin = 5; //config

	//Main
	public virtual void OnEnable()
	{		
		if(GameConfig.HaveConfigValue("ExchangeRateSkills4Rubin")) rateSkills4Rubin = GameConfig.GetConfigValueAsInt("ExchangeRateSkills4Rubin");
		if(rateSkills4Rubin == 0) groupRubinExchange.SetActive(false);

		// Kit rate runs 4 to 6; gold runs 900 to 1500 in steps of 100, e.g. hour 10 gives 1200.
		// Rates reset on each enable.
		rateRK = 4 + (Player.area + Player.day)%3;
		rateGold = 900 + (Player.hour % 7)*100;

		UpdateTexts();
	}

	//Main
	public virtual void UpdateTexts()
	{
		// Fixed slots, so text needs at least seven entries.
		text[0].text = string.Empty + Player.GetSkillPoints();
		text[1].text = string.Empty + Player.special.GetRepairKitCount();
		
		text[2].text = string.Empty + Player.GetGold();
		
		text[3].text = string.Empty + rateRK;
		text[4].text = string.Empty + rateGold;
		text[5].text = string.Empty + rateSkills4Rubin;

		text[6].text = string.Empty + Player.GetRubyCount();
	}

	//Main
	public virtual void ChangeForRK()
	{
		if(Player.GetSkillPoints() < 1) return;
		Player.AddSkillPoints(-1);
		Player.special.AddRepairKit(rateRK);
		Player.RaiseChangesCounter();
		// Each trade gives one kit less, down to 2.
		if(rateRK > 2) rateRK--;
		UpdateTexts();
	}

	//Main
	public virtual void ChangeForGold()
	{
		if(Player.GetSkillPoints() < 1) return;
		Player.AddSkillPoints(-1);
		Player.AddGold(rateGold);
		Player.RaiseChangesCounter();
		// Each trade gives 100 gold less, down to 500.
		if(rateGold > 500) rateGold -= 100;
		UpdateTexts();
	}

	//Main
	public virtual void ChangeForRubin()
	{
		if(Player.GetSkillPoints() < rateSkills4Rubin ) return;
		Player.AddSkillPoints(-rateSkills4Rubin );
		Player.AddRubiesFromOtherSource(1);
		Player.RaiseChangesCounter();
		UpdateTexts();
	}
}
