/*
 * A repair panel for the ship whose manifest is set. UpdateStatus fills the hull, sail and gun
 * texts, decides which parts may be repaired, records whether anything is damaged, and enables the
 * buttons. Each single repair charges one unit's price, mends one unit and refreshes the panel.
 * Full repair prices and loops over the parts flagged by the last UpdateStatus, so that method
 * must run first. The video-ad path asks for confirmation, shows the ad, and then runs a free full
 * repair.
 */
using UnityEngine;



[System.Serializable]
public class Ship_UI_Repairs: MonoBehaviour
{
	public TextMesh shipName;
	
	public TextMesh statusHull;
	public TextMesh statusWood;
	public GameObject buttonRepairHull;
	
	public TextMesh statusSail;
	public TextMesh statusSailcloth;
	public GameObject buttonRepairSails;
	
	public TextMesh statusGuns;
	public TextMesh statusCannons;
	public GameObject buttonRepairGuns;
	
	public TextMesh fullRepairPrice;
	public GameObject buttonFullRepair;
	
	
	
	/// <summary>
	/// Set by SetManifest. UpdateStatus does nothing while it is null or has no ship.
	/// </summary>
	private Manifest m;
	/// <summary>
	/// These three flags are written by UpdateStatus. CalcGoldForFullRepair prices only the flagged
	/// parts, and DoFullRepair clears each flag once repairs of that part stop succeeding.
	/// </summary>
	private bool repair_hull = false;
	private bool repair_sails = false;
	private bool repair_guns = false;
	/// <summary>
	/// True when any part is below 100 percent. It is read by the free-repair-for-video condition.
	/// </summary>
	private bool damaged = false;
	private int discount = 0;
	
	
	public virtual void OnEnable()
	{
		SetManifest(ShipControl.GetShip().manifest);
		UpdateStatus();
	}
	
	public virtual void SetManifest (Manifest mi)
	{
		m = mi;
		if(m == null)
			shipName.text = string.Empty;
		else
		{
			ShipControl.SelectShip(m.ship);
			UpdateStatus();
		}
	}
	
	
	
	public virtual void UpdateStatus ()
	{
		if(m == null || !m.ship) return;
		ShipDataElement sdata = ShipData.Get(m.typeID);
		bool bowGuns = m.upgrade.Has(UpgradeType.Ship_CameraObscuraShip);
		bool sternGuns = m.upgrade.Has(UpgradeType.Ship_CrowsNestShip);
		int status = (m.GetHull() + m.GetHullLeft() 
			+ m.GetSail() + m.GetSailBack() 
			+ m.GetTotalGunsCount()) * 100
			/ (sdata.hull + sdata.hull + sdata.sail + sdata.sail + sdata.GetTotalGunsCount(bowGuns, sternGuns));
		
		// name
		shipName.text = ShipData.GetTypeName(m.typeID) + " " + m.myName;
		
		// hull
		status = (int)((m.ship.HullCondition(true) + m.ship.HullCondition(false)) * 50);
		int price = Cargo.hullRepairPrice;
		statusHull.text = Trl.Get("tHull") + "  " + m.hull + "/" + m.hullLeft + "/" + ShipData.GetHull(m);
		statusWood.text = string.Empty + price;
		// A part can be repaired only when below 100% and the player can afford at least one unit;
		// the free repair for a video needs only the damage.
		damaged = status < 100;
		repair_hull = (status < 100 && price <= Player.GetGold());
		buttonRepairHull.SendMessage("SetEnabled", repair_hull);
		
		// sail
		status = (int)(m.ship.SailCondition() * 100);
		price = Cargo.sailRepairPrice;
		statusSail.text = Trl.Get("tSail") + "  " + m.sail + "/" + m.sailBack + "/" + ShipData.GetSail(m);
		statusSailcloth.text = string.Empty + price;
		damaged = damaged || status < 100;
		repair_sails = (status < 100 && price <= Player.GetGold());
		buttonRepairSails.SendMessage("SetEnabled", repair_sails);
		
		// guns
		int gunsCount = m.GetTotalGunsCount();
		int gunsMax = sdata.GetTotalGunsCount(bowGuns, sternGuns);
		// The percent uses integer division, so 18 of 20 guns gives 90.
		status = gunsCount * 100 / gunsMax;
		price = Cargo.cannonMountPrice;
		statusGuns.text = Trl.Get("tGunsE") + "  " + gunsCount + "/" + gunsMax;
		statusCannons.text = string.Empty + price;
		damaged = damaged || status < 100;
		repair_guns = (status < 100 && price <= Player.GetGold());
		buttonRepairGuns.SendMessage("SetEnabled", repair_guns);
		
		// full repair
		if(repair_hull || repair_sails || repair_guns)
		{
			int repairGold = CalcGoldForFullRepair();
			// For example, a full-repair price of 300 with a discount of 60 is shown as "300 -
			// 60".
			discount = Discount(repairGold);
			if(discount < 1)
				fullRepairPrice.text = Trl.Get("tFullRepairPrice") + ": " + repairGold;
			else
				fullRepairPrice.text = Trl.Get("tFullRepairPrice") + ": " + repairGold + " - " + discount;
		}
		else
			fullRepairPrice.text = string.Empty;
		buttonFullRepair.SendMessage("SetEnabled", repair_hull || repair_sails || repair_guns);
	}
	
	
	
	// Do repairs ----
	
	public virtual int Discount (int price)
	{
		Manifest baseManifest = Player.GetShipyardManifestInThisBase();
		if(baseManifest == null) return 0;
		// Each shipyard level in this base takes 10 percent off, with integer rounding: 250 * 3 /
		// 10 = 75. With no shipyard here the discount is 0.
		return price * baseManifest.b_level / 10;
	}
	
	public virtual void OnRepairHull ()
	{
		RepairHull(true, false);
	}
	
	public virtual bool RepairHull (bool updateS, bool forFree)
	{
		// A false return means nothing was mended, which is how DoFullRepair knows to stop
		// repairing this part.
		if(!m.ship || (m.GetHull() >= ShipData.GetHull(m) && m.GetHullLeft() >= ShipData.GetHull(m))) return false; // repaired fully before
		if(!forFree)
		{ // check price
			int price = Cargo.hullRepairPrice;
			if(price <= Player.GetGold()) // repair
				Player.AddGold(-price);
			else  // not enough money
				return false;
		}
		// Each unit goes to whichever of the two hull values is lower. On a tie it goes to the
		// side passed as true.
		if(m.GetHull() < m.GetHullLeft())
			m.ship.RepairHull(false, 1);
		else
			m.ship.RepairHull(true, 1);
		Player.RaiseChangesCounter();
		// DoFullRepair passes false here, so the panel is refreshed once at the end rather than
		// after every unit.
		if(updateS) UpdateStatus();
		return true;
	}
	
	public virtual void OnRepairSails ()
	{
		RepairSails(true, false);
	}
	
	public virtual bool RepairSails (bool updateS, bool forFree)
	{
		if(!m.ship || (m.GetSail() >= ShipData.GetSail(m) && m.GetSailBack() >= ShipData.GetSail(m))) return false; // repaired fully before
		if(!forFree)
		{ // check price
			int price = Cargo.sailRepairPrice;
			if(price <= Player.GetGold()) // repair
				Player.AddGold(-price);
			else  // not enough money
				return false;
		}
		// As with the hull, each unit goes to the lower of the two sail values.
		if(m.GetSail() < m.GetSailBack())
			m.ship.RepairSail(false, 1);
		else
			m.ship.RepairSail(true, 1);
		Player.RaiseChangesCounter();
		if(updateS) UpdateStatus();
		return true;
	}
	
	public virtual void OnRepairGuns ()
	{
		RepairGuns(true, false);
	}
	
	public virtual bool RepairGuns (bool updateS, bool forFree)
	{
		if(!m.ship) return false;
		bool bowGuns = m.upgrade.Has(UpgradeType.Ship_CameraObscuraShip);
		bool sternGuns = m.upgrade.Has(UpgradeType.Ship_CrowsNestShip);
		ShipDataElement sdata = ShipData.Get(m.typeID);
		// The gun maximum grows with the bow and stern upgrades, matching the count used in
		// UpdateStatus.
		if(m.GetTotalGunsCount() >= sdata.GetTotalGunsCount(bowGuns, sternGuns)) return false; // repaired fully before
		if(!forFree)
		{ // check price
			int price = Cargo.cannonMountPrice;
			if(price <= Player.GetGold()) // repair
				Player.AddGold(-price);
			else  // not enough money
				return false;
		}
		m.ship.RepairCannons(1);
		Player.RaiseChangesCounter();
		if(updateS) UpdateStatus();
		return true;
	}
	
	public virtual int CalcGoldForFullRepair ()
	{
		int price = 0;
		int missing;
		
		if(repair_hull)
		{
			// The missing units on both sides are added together. For example, a maximum of 100
			// with sides at 95 and 100 gives 5 units at the hull price.
			missing = (int)(Mathf.Ceil(ShipData.GetHull(m) - m.GetHull()) + Mathf.Ceil(ShipData.GetHull(m) - m.GetHullLeft()));
			if(missing > 0) price += Cargo.hullRepairPrice * missing;
		}
		if(repair_sails)
		{
			missing = (int)(Mathf.Ceil(ShipData.GetSail(m) - m.GetSail()) + Mathf.Ceil(ShipData.GetSail(m) - m.GetSailBack()));
			if(missing > 0) price += Cargo.sailRepairPrice * missing;
		}
		if(repair_guns)
		{
			bool bowGuns = m.upgrade.Has(UpgradeType.Ship_CameraObscuraShip);
			bool sternGuns = m.upgrade.Has(UpgradeType.Ship_CrowsNestShip);
			ShipDataElement sdata = ShipData.Get(m.typeID);
			missing = (int)Mathf.Ceil(sdata.GetTotalGunsCount(bowGuns, sternGuns) - m.GetTotalGunsCount());
			if(missing > 0) price += Cargo.cannonMountPrice * missing;
		}
		
		return price;
	}
	
	public virtual void OnFullRepair ()
	{
		DoFullRepair(false);
	}
	
	public virtual void DoFullRepair (bool forFree)
	{
		// Caps the loop at 10000 passes.
		int tries = 10000;
		// The discount is paid back first, then each unit is charged at full price, so the net
		// cost equals the shown price minus the discount; only when that pays for the full repair.
		int price = CalcGoldForFullRepair();
		// Worked example: with a price of 300 and a discount of 60, the player needs at least 240
		// gold. They receive 60 first and are then charged up to 300 unit by unit.
		if(!forFree && Player.GetGold() + Discount(price) >= price) Player.AddGold(Discount(price));
		// A free repair mends every part, whatever the player could pay for.
		if(forFree) repair_hull = repair_sails = repair_guns = true;
		// Each pass mends at most one unit per flagged part. A flag drops once that part is full
		// or can no longer be paid for.
		while(tries > 0)
		{
			if(repair_hull) repair_hull = RepairHull(false, forFree);
			if(repair_sails) repair_sails = RepairSails(false, forFree);
			if(repair_guns) repair_guns = RepairGuns(false, forFree);
			tries--;
			if(!repair_hull && !repair_sails && !repair_guns)
				break;
		}
		// Gold is clamped at zero after the loop.
		if(Player.GetGold() < 0) Player.SetGold(0);
		Player.RaiseChangesCounter();
		UpdateStatus();
	}
	
	public virtual void GameCondition_CanShowFreeRepairForVideo (GameConditionResult result)
	{
		// All three checks must pass: the reward is allowed, an ad is available, and the last
		// UpdateStatus found damage.
		if(GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeFullRepair))
			if(GameAdsController.IsAvailableRewardVideoAd())
				if(damaged)
					result.result = true;
	}
	
	public virtual void OnFreeRepairForVideoAd ()
	{
		Mission_UI.MessageBoxNoTranslate(Trl.Get("tFreeRepairForVideoQuestion"), true, new Mission_UI.BoolCallable(OnResultFreeRepairForVideoAd), false, false);
		SoundManager.Play(eSoundFX.check_out);
	}
	
	public virtual void OnResultFreeRepairForVideoAd (bool yes)
	{
		if(!yes)
			return;
		// RewardVideoAdWatchedCallback is passed as the callback for this ad.
		GameAdsController.ShowRewardVideoAd(RewardVideoAdWatchedCallback, GameAdsController.eVideoAdRewardType.freeFullRepair);
	}
	
	public virtual void RewardVideoAdWatchedCallback ()
	{
		// The watch time for this reward type is recorded before the free repair runs.
		GameAdsController.SetVideoRewardLastWatchTime(GameAdsController.eVideoAdRewardType.freeFullRepair);
		DoFullRepair(true);
	}

	
	public virtual void Main ()
	{
	}
}
