using UnityEngine;

/// <summary>
/// The cargo shop: buys and sells the selected ship's cargo at the town's prices. A town pays
/// double for its dear ware and half for its cheap ware, and sells each a quarter dearer than it
/// pays; elsewhere (a base, or the multiplayer lobby's shop for the chosen ship) the plain prices
/// hold. One line a cargo type.
/// </summary>
[System.Serializable]
public class Ship_UI_Shop : MonoBehaviour
{
	public TextMesh namesText;
	public TextMesh countText;
	public TextMesh buyText;
	public TextMesh sellText;
	public TextMesh infoText;
	// Units a click buys or sells.
	public int amount = 10;

	private Manifest m;
	private eCargo expensive = eCargo.num;
	private eCargo cheap = eCargo.num;

	public virtual void OnEnable()
	{
		m = MultiplayerSession.instance ? MultiplayerSession.instance.GetSelectedShipManifestForShop() : ShipControl.GetShip().manifest;
		Location l = Player.IsInTown() ? Map.GetLocation(Player.area) : null;
		expensive = l ? l.GetExpensiveCargo() : eCargo.num;
		cheap = l ? l.GetCheapCargo() : eCargo.num;
		UpdateTexts();
	}

	public virtual int BuyPrice(eCargo c)
	{
		return SellPrice(c) * 5 / 4;
	}

	public virtual int SellPrice(eCargo c)
	{
		return Mathf.Max(1, Cargo.SellPrice((int)c) * (c == expensive ? 2 : 1) / (c == cheap ? 2 : 1));
	}

	public virtual void UpdateTexts()
	{
		namesText.text = countText.text = buyText.text = sellText.text = string.Empty;
		for (eCargo c = eCargo.wood; c < eCargo.num; c++)
		{
			namesText.text += Cargo.GetName(c) + "\n";
			countText.text += (m != null ? m.hold.GetCount(c) : 0) + "\n";
			buyText.text += BuyPrice(c) + "\n";
			sellText.text += SellPrice(c) + "\n";
		}
		infoText.text = Trl.Get("tGold") + ": " + Player.GetGold() + (m != null ? "\n" + m.hold.GetTotalWeight() + "/" + m.hold.GetSize() : string.Empty);
	}

	/// <summary>
	/// Buys as much of amount as the gold pays for and the hold takes.
	/// </summary>
	public virtual void OnBuy(int c)
	{
		if (m == null)
			return;
		int n = Mathf.Min(amount, Player.GetGold() / BuyPrice((eCargo)c), m.hold.GetFreeSpaceFor((eCargo)c));
		if (n < 1)
			return;
		Player.AddGold(-n * BuyPrice((eCargo)c));
		m.hold.Add((eCargo)c, n);
		Player.RaiseChangesCounter();
		UpdateTexts();
	}

	public virtual void OnSell(int c)
	{
		if (m == null)
			return;
		int n = Mathf.Min(amount, m.hold.GetCount((eCargo)c));
		if (n < 1)
			return;
		Player.AddGold(n * SellPrice((eCargo)c));
		m.hold.Add((eCargo)c, -n);
		Player.RaiseChangesCounter();
		UpdateTexts();
	}

	/// <summary>
	/// The lobby's shop hands back to the session; in port the screen just closes.
	/// </summary>
	public virtual void OnBack()
	{
		if (MultiplayerSession.instance)
			MultiplayerSession.instance.OnBackFromCargoShop();
		else
			gameObject.SetActive(false);
	}
}
