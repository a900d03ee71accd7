using UnityEngine;

/// <summary>
/// Opens the next part of the sea map for its price (GameConfig "MapPartPrice", the parts after
/// the first in turn): Player.maxMap rises by one, and the map shows the parts up to it.
/// </summary>
[System.Serializable]
public class Window_MapParts : MonoBehaviour
{
	public TextMesh infoText;

	public virtual void OnEnable()
	{
		UpdateText(string.Empty);
	}

	/// <summary>
	/// 0 when every part is open.
	/// </summary>
	public virtual int Price()
	{
		string[] prices = GameConfig.GetConfigValue("MapPartPrice").Split(' ');
		return Player.maxMap < prices.Length ? int.Parse(prices[Player.maxMap]) : 0;
	}

	public virtual void UpdateText(string message)
	{
		infoText.text = (Price() > 0 ? Trl.GetFormat("tMapPartPriceFormat", Price().ToString()) : Trl.Get("tMapPartsAllOpen")) + "\n" + Trl.Get("tGold") + ": " + Player.GetGold() + message;
	}

	public virtual void OnBuyMapPart()
	{
		int price = Price();
		if (price < 1)
			return;
		if (Player.GetGold() < price)
		{
			UpdateText("\n" + Trl.Get("tRenameShipGoldMissing"));
			return;
		}
		Player.AddGold(-price);
		Player.maxMap++;
		Player.RaiseChangesCounter();
		UpdateText(string.Empty);
	}
}
