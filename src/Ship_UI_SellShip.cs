/*
 * A panel for selling the current ship. OnEnable shows the ship's name and sell price. Selling a
 * premium ship first opens a confirmation box, whose callback re-enters OnMakeSellShip with
 * confirm set. A completed sale adds reputation and gold equal to the sell price, removes the ship
 * from the player, and then clicks the close button.
 */
using UnityEngine;

[System.Serializable]
public class Ship_UI_SellShip: MonoBehaviour
{
	public TextMesh textName;
	public TextMesh textPrice;
	
	public GameObject buttonClose;
	
	
	private Manifest m;
	
	
	public virtual void OnEnable()
	{
		SetManifest(ShipControl.GetShip().manifest);
	}
	
	public virtual void SetManifest (Manifest mi)
	{
		m = mi;
		if(m == null)
		{
			textName.text = string.Empty;
			textPrice.text = string.Empty;
		}
		else
		{
			ShipControl.SelectShip(m.ship);
			textName.text = ShipData.GetTypeName(m.typeID) + "  " + m.myName;
			textPrice.text = Trl.Get("tPrice") + ": " + m.GetSellPrice();
		}
	}
	
	public virtual void OnSellShip ()
	{
		OnMakeSellShip(false);
	}
	
	public virtual void ConfirmSellCallback (bool ret)
	{
		if(ret) OnMakeSellShip(true);
	}

	public virtual void OnMakeSellShip (bool confirm)
	{
		// Premium ships need the player's confirmation first. Other ships are sold at once.
		if(!confirm && m != null && ShipData.IsPremium(m, true))
		{ // need confirmation
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tDestroyPremiumShipWarning"), true, new Mission_UI.BoolCallable(ConfirmSellCallback), false, false);
			return;
		}
		
		
		if(m != null)
		{
			Player.AddReputationFromShopTransaction(m.GetSellPrice());
			Player.AddGold(m.GetSellPrice());
			Player.RemoveShip(m);
			Player.RaiseChangesCounter();
		}
		// The close button is clicked even when no manifest is set.
		buttonClose.SendMessage("Click");
	}
	
	public virtual void Main ()
	{
	}
}
