/*
 * Shows what scrapping the selected ship yields and, once the player agrees, moves those goods
 * into this base's warehouse and removes the ship. OnEnable passes the ship's manifest to
 * SetManifest, which works out wood, sailcloth and gun counts, writes them to the labels, and
 * enables the recycle button only when their total weight fits the warehouse's free space.
 * OnRecycle goes through OnMakeRecycle, which for a premium ship first shows a warning and resumes
 * through ConfirmRecycleCallback. The counts cached by SetManifest are what get stored.
 */
using System;
using UnityEngine;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;

[Serializable]
public class Ship_UI_Recycle : MonoBehaviour
{
	public TextMesh valueWood;

	public TextMesh valueSailcloth;

	public TextMesh valueGuns;

	public TextMesh labelWarehouseInfo;

	public TextMesh shipyardInfo;

	public GameObject buttonRecycle;

	public GameObject buttonClose;

	private Manifest m;

	private Manifest mw;

	private Manifest msy;

	private int wood;

	private int sailcloth;

	private int guns;

	public virtual void OnEnable()
	{
		SetManifest(ShipControl.GetShip().manifest);
	}

	public virtual void SetManifest(Manifest mi)
	{
		m = mi;
		mw = Player.GetWarehouseManifestInThisBase();
		msy = Player.GetShipyardManifestInThisBase();
		// The base values keep the ship's own yield, so any extra from the shipyard can be shown
		// apart from it.
		int baseWood = wood = 0;
		int baseSailcloth = sailcloth = 0;
		guns = 0;
		if (m != null)
		{
			if (m.ship)
			{
				baseWood = wood = m.ship.GetWoodsCountForRecycle();
				baseSailcloth = sailcloth = m.ship.GetSailClothCountForRecycle();
				guns = m.ship.GetGunsCountForRecycle();
			}
			if (!RuntimeServices.EqualityOperator(msy, null))
			{
				// The counts the ship yields are passed through the shipyard manifest, and the
				// result replaces them.
				wood = BData.GetShipyardRecycleCargoCount(msy, eCargo.wood, wood);
				sailcloth = BData.GetShipyardRecycleCargoCount(msy, eCargo.sailCloth, sailcloth);
			}
		}
		if (m != null)
		{
			ShipControl.SelectShip(m.ship);
		}
		// For example, a base of 10 raised to 14 reads "10+4".
		if (wood > baseWood)
		{
			valueWood.text = string.Empty + baseWood + "+" + (wood - baseWood);
		}
		else
		{
			valueWood.text = string.Empty + wood;
		}
		if (sailcloth > baseSailcloth)
		{
			valueSailcloth.text = string.Empty + baseSailcloth + "+" + (sailcloth - baseSailcloth);
		}
		else
		{
			valueSailcloth.text = string.Empty + sailcloth;
		}
		valueGuns.text = string.Empty + guns;
		// With no ship or warehouse, recycling is blocked and the info labels are left as they
		// were.
		if (m == null || mw == null)
		{
			buttonRecycle.SendMessage("SetEnabled", false);
			return;
		}
		int weight = Cargo.GetWeight(eCargo.wood, wood) + Cargo.GetWeight(eCargo.sailCloth, sailcloth) + Cargo.GetWeight(eCargo.cannon, guns);
		Debug.Log(weight + "  warehouse " + mw.hold.GetFreeSpace());
		if (weight > mw.hold.GetFreeSpace())
		{
			buttonRecycle.SendMessage("SetEnabled", false);
			shipyardInfo.gameObject.SetActive(false);
			labelWarehouseInfo.gameObject.SetActive(true);
		}
		else
		{
			buttonRecycle.SendMessage("SetEnabled", true);
			shipyardInfo.gameObject.SetActive(true);
			labelWarehouseInfo.gameObject.SetActive(false);
		}
	}

	public virtual void OnRecycle()
	{
		OnMakeRecycle(false);
	}

	public virtual void ConfirmRecycleCallback(bool ret)
	{
		if (ret)
		{
			OnMakeRecycle(true);
		}
	}

	public virtual void OnMakeRecycle(bool confirm)
	{
		// Only the first, unconfirmed call warns; the confirmed call skips this check.
		if (!confirm && m != null && ShipData.IsPremium(m, true))
		{
			Mission_UI.MessageBoxNoTranslate(Trl.Get("tDestroyPremiumShipWarning"), true, new Mission_UI.BoolCallable(ConfirmRecycleCallback), false, false);
			return;
		}
		if (mw != null)
		{
			if (wood > 0)
			{
				mw.hold.Add(eCargo.wood, wood);
			}
			if (sailcloth > 0)
			{
				mw.hold.Add(eCargo.sailCloth, sailcloth);
			}
			if (guns > 0)
			{
				mw.hold.Add(eCargo.cannon, guns);
			}
		}
		// Goods are stored first, then the ship is removed and the panel is closed by clicking its
		// close button.
		if (m != null)
		{
			Player.RemoveShip(m);
		}
		Player.RaiseChangesCounter();
		buttonClose.SendMessage("Click");
	}

	public virtual void Main()
	{
	}
}
