using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fleet list, one line a ship ('>' marks the selected one) with a cloned row button each. In
/// port it lists the ships here, selects the one the port's screens work on, and in a town's yard
/// also sells the ships of forSale. In the multiplayer lobby it lists the ships that may sail
/// there, within the session's tiers when SetMultiplayerMatchingTiers gave some, and hands the
/// choice to MultiplayerSession.
/// </summary>
[System.Serializable]
public class Ship_UI_Ships : MonoBehaviour
{
	public TextMesh shipsText;
	public TextMesh forSaleText;
	public GameObject button;
	public GameObject buttonBuy;
	public GameObject scroller;
	public float spaceY = 0.9f;
	public ShipBookItem[] forSale = new ShipBookItem[0];

	private int tierMin = -1;
	private int tierMax = -1;
	private Manifest[] ships = new Manifest[0];
	private List<GameObject> tmpB = new List<GameObject>();

	/// <summary>
	/// Below 0: any tier.
	/// </summary>
	public virtual void SetMultiplayerMatchingTiers(int min, int max)
	{
		tierMin = min;
		tierMax = max;
	}

	public virtual void OnEnable()
	{
		MultiplayerSession session = MultiplayerSession.instance;
		ships = session ? Player.GetShipsManifestsAvailableForMultiplayer() : Player.GetShipsManifestsInArea(Player.area);
		shipsText.text = string.Empty;
		forSaleText.text = string.Empty;
		for (int i = 0; i < ships.Length; i++)
		{
			Manifest m = ships[i];
			int tier = MultiplayerSession.GetSessionTier(m.typeID);
			if (session && tierMin >= 0 && (tier < tierMin || tier > tierMax))
				continue;
			bool selected = session ? session.IsShipSelected(m.typeID, i) : ShipControl.GetShip() && ShipControl.GetShip().manifest == m;
			shipsText.text += (selected ? "> " : "   ") + ShipData.GetTypeName(m.typeID) + "  " + m.myName + "\n";
			AddRow(button, i, shipsText);
		}
		bool yard = !session && Player.IsInTown();
		for (int i = 0; yard && i < forSale.Length; i++)
		{
			forSaleText.text += ShipData.GetTypeName(forSale[i].id) + "  " + ShipData.Get(forSale[i].id).GetBuildPrice() + "\n";
			AddRow(buttonBuy, i, forSaleText);
		}
		button.SetActive(false);
		buttonBuy.SetActive(false);
	}

	// A row button under the last line of the text, sending its index.
	protected virtual void AddRow(GameObject template, int i, TextMesh text)
	{
		template.SetActive(true);
		Vector3 v = template.transform.position;
		v.y -= (text.text.Split('\n').Length - 2) * spaceY * MUI_data.scale;
		GameObject inst = (GameObject)Instantiate(template, v, template.transform.rotation);
		inst.SendMessage("MUI_SetParam", i, SendMessageOptions.DontRequireReceiver);
		inst.transform.parent = scroller.transform;
		tmpB.Add(inst);
	}

	public virtual void OnDisable()
	{
		for (int i = 0; i < tmpB.Count; i++) Destroy(tmpB[i]);
		tmpB.Clear();
	}

	public virtual void OnSelectShip(int i)
	{
		if (MultiplayerSession.instance)
		{
			if (MultiplayerSession.instance.CanShipBeSelectedToMultiplayer())
				MultiplayerSession.instance.SetSelectedShip(true, ships[i], i);
		}
		else
			ShipControl.SelectShip(ships[i].ship);
		OnDisable();
		OnEnable();
	}

	/// <summary>
	/// Premium ships are sold in the premium shop, not for gold.
	/// </summary>
	public virtual void OnBuyShip(int i)
	{
		ShipDataElement d = ShipData.Get(forSale[i].id);
		if (forSale[i].premium || Player.GetGold() < d.GetBuildPrice())
			return;
		Player.AddGold(-d.GetBuildPrice());
		Player.CreateBoughtShip(forSale[i].id, string.Empty);
		OnDisable();
		OnEnable();
	}

	public virtual void OnBack()
	{
		if (MultiplayerSession.instance)
			MultiplayerSession.instance.OnBackFromSelectShipsScreen();
		else
			gameObject.SetActive(false);
	}
}
