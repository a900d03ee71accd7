using UnityEngine;

/// <summary>
/// The base's buildings, a line each: its level and the price of building it or of its next level.
/// OnBuild(type) builds one once the building it needs stands (BData.PrevRequired), OnUpgrade(type)
/// raises its level within BData.CanUpgrade. The price is paid in gold, or in rubies where
/// BData.uRubinPrice; too little is refused with a message.
/// </summary>
[System.Serializable]
public class Window_Buildings : MonoBehaviour
{
	public TextMesh listText;
	public TextMesh infoText;

	public virtual void OnEnable()
	{
		UpdateTexts(string.Empty);
	}

	public virtual Manifest GetBuilding(eBuilding b)
	{
		return System.Array.Find(Player.GetBuildingsInThisBase(), m => m.typeID == (int)b);
	}

	public virtual void UpdateTexts(string message)
	{
		listText.text = string.Empty;
		for (eBuilding b = eBuilding.Warehouse; b < eBuilding.num; b++)
		{
			Manifest m = GetBuilding(b);
			listText.text += BData.GetName(b) + "  " + (m != null ? Trl.Get("tLevel") + " " + m.b_level : "-");
			if (m == null || BData.CanUpgrade(b, m.b_level))
				listText.text += "  " + Trl.GetFormat(BData.uRubinPrice[(int)b] ? "tQuestRewardRubyFormat" : "tQuestRewardGoldFormat", Price(b, m).ToString());
			listText.text += "\n";
		}
		infoText.text = Trl.Get("tGold") + ": " + Player.GetGold() + "  " + Trl.Get("tRubiesLabel") + " " + Player.GetRubyCount() + message;
	}

	// The price of building it, or of raising it from its level.
	private int Price(eBuilding b, Manifest m)
	{
		return m == null ? BData.BCost(b) : BData.UCost(b, m.b_level);
	}

	// False, with the message shown, when the gold or the rubies are too few.
	private bool Pay(eBuilding b, Manifest m)
	{
		bool rubies = BData.uRubinPrice[(int)b];
		int price = Price(b, m);
		if ((rubies ? Player.GetRubyCount() : Player.GetGold()) < price)
		{
			UpdateTexts("\n" + Trl.Get(rubies ? "tNotEnoughRubies" : "tRenameShipGoldMissing"));
			return false;
		}
		if (rubies)
			Player.AddRubiesFromOtherSource(-price);
		else
			Player.AddGold(-price);
		return true;
	}

	public virtual void OnBuild(int type)
	{
		eBuilding b = (eBuilding)type;
		eBuilding prev = BData.PrevRequired(b);
		if (GetBuilding(b) != null)
			return;
		if (prev != eBuilding.num && GetBuilding(prev) == null)
			UpdateTexts("\n" + Trl.Get("tNeedSkill") + " " + BData.GetName(prev));
		else if (Pay(b, null))
		{
			Player.AddBuilding(BData.Construct(b));
			UpdateTexts(string.Empty);
		}
	}

	public virtual void OnUpgrade(int type)
	{
		Manifest m = GetBuilding((eBuilding)type);
		if (m == null || !BData.CanUpgrade((eBuilding)type, m.b_level) || !Pay((eBuilding)type, m))
			return;
		BData.Upgrade(m);
		Player.RaiseChangesCounter();
		UpdateTexts(string.Empty);
	}
}
