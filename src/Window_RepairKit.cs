/*
 * Unity panel for repairing the player's ship during a mission, driven by UI calls. OnEnable runs
 * ShowText, which caches the current ship and its manifest in fields and refreshes eight labels:
 * cargo counts at even indices and action captions at odd ones. The repair actions then use that
 * cached ship: hull and sail repairs cost one wood or sail cloth, mounting a cannon costs cannons,
 * and a full repair costs one repair kit or a watched reward video. In a multiplayer game each
 * action is capped by a per-ship usage counter, which is also reported to the game.
 */
using UnityEngine;
using Boo.Lang;
[System.Serializable]
public class Window_RepairKit : MonoBehaviour
{
	public TextMesh[] text;
	/// <summary>
	/// Cached by ShowText; every action except RepairNow reads these, so ShowText must run first.
	/// </summary>
	Manifest m;
	Ship ship;
	protected EncodedInt value1 = 1;
	public virtual void OnEnable() { ShowText(); }
	public virtual void ShowText()
	{
		ship = ShipControl.GetShip();
		m = ship.manifest;
		text[0].text = m.hold.GetCount(eCargo.wood).ToString();
		text[2].text = m.hold.GetCount(eCargo.sailCloth).ToString();
		text[4].text = m.hold.GetCount(eCargo.cannon).ToString();
		text[6].text = Player.special.GetRepairKitCount().ToString(); // repair kit
		// For each action the multiplayer cap message takes priority over the upgrade-based
		// caption.
		if(MultiplayerGame.instance && ship.usedWoodCraft >= MultiplayerConfig.maxUsedRepairWoodCraft)  text[1].text = Trl.GetFormat("tRepairsWoodUsedLimitInMultiplayerGame" , MultiplayerConfig.maxUsedRepairWoodCraft.ToString());
		else if(Player.upgrade.Has(19)) text[1].text = Trl.Get("tRepairsWood"); else text[1].text = Trl.Get("tRepairsWoodNo");
		if(MultiplayerGame.instance && ship.usedSailCraft >= MultiplayerConfig.maxUsedRepairSailCraft)  text[3].text = Trl.GetFormat("tRepairsSailUsedLimitInMultiplayerGame" , MultiplayerConfig.maxUsedRepairSailCraft.ToString());
		else if(Player.upgrade.Has(20)) text[3].text = Trl.Get("tRepairsSail"); else text[3].text = Trl.Get("tRepairsSailNo");
		if(MultiplayerGame.instance && ship.usedCannonRepair >= MultiplayerConfig.maxUsedCannonRepair)  text[5].text = Trl.GetFormat("tCannonRepairUsedLimitInMultiplayerGame" , MultiplayerConfig.maxUsedCannonRepair.ToString());
		else if(Player.upgrade.Has(21)) text[5].text = Trl.Get("tRepairsCannon"); else text[5].text = Trl.Get("tRepairsCannonNo");
		if(MultiplayerGame.instance && ship.usedRepairKits >= MultiplayerConfig.maxUsedRepairKits)  text[7].text = Trl.GetFormat("tRepairsRapairKitUsedLimitInMultiplayerGame" , MultiplayerConfig.maxUsedRepairKits.ToString());
		else if(Player.special.GetRepairKitCount() < 1)
		{
			if(CanFreeRepairForVideo())
			{
				// The kit count is blanked so only the free-repair offer shows.
				text[6].text = string.Empty;
				text[7].text = Trl.Get("tRepairsFreeRepairKidForVideoAd");	
			}
			else
				text[7].text = Trl.Get("tRepairsRapairKitNo");	
		}
		else text[7].text = Trl.Get("tRepairsRapairKit");
	}
	public virtual void RepairNow()
	{
		// condition
		Ship pship = ShipControl.GetShip();
		// Uses its own ship lookup for the checks, but DoFullRepair acts on the cached field.
		if(pship.manifest.GetHull() < 1 || pship.manifest.GetHullLeft() < 1) return;
		// Sums four conditions; with a full part at 1, as RepairHull treats it, 3.95 means nearly
		// intact and the kit is not spent.
		float cond = pship.HullCondition(true) +
		pship.HullCondition(false) +
		pship.SailConditionFront() +
		pship.SailConditionBack();
		if(cond >= 3.95f) return;
		// repair kit count
		if(Player.special.GetRepairKitCount() < 1)
		{
			if(CanFreeRepairForVideo())
			{
				Mission_UI.MessageBoxNoTranslate(Trl.Get("tFreeRepairForVideoQuestion") , true , new BoolCallable(OnResultFreeRepairForVideoAd) , false , false);		
				SoundManager.Play(eSoundFX.check_out);
			}
			// Without a kit, the action stops here; any free repair happens later through the ad
			// callback.
			return;			
		}		
		if(MultiplayerGame.instance && pship.usedRepairKits >= MultiplayerConfig.maxUsedRepairKits) return;
		// The kit is consumed and counted before repairing, so the multiplayer cap counts this
		// use.
		Player.special.AddRepairKit(-1);
		pship.usedRepairKits ++;
		if(MultiplayerGame.instance) MultiplayerGame.instance.OnUsedRepairKit(pship);
		DoFullRepair();
	}
	public virtual void DoFullRepair()
	{
		// Repairs both hull sides and both sails by 1000 each, with no cost of its own.
		ship.RepairHull(true , 1000);
		ship.RepairHull(false , 1000);
		ship.RepairSail(true , 1000);
		ship.RepairSail(false , 1000);
		ShipDataElement data = ShipData.Get(m.typeID);
		bool bowGuns = m.upgrade.Has(UpgradeType.Ship_CameraObscuraShip);
		bool sternGuns = m.upgrade.Has(UpgradeType.Ship_CrowsNestShip);
		int gunsCount = m.GetTotalGunsCount();
		int fullGunsCount = data.GetTotalGunsCount(bowGuns,sternGuns);
		// Calls RepairCannons once per missing gun, e.g. full 20, mounted 17 gives three calls.
		for(int i = fullGunsCount - gunsCount ; i > 0 ; i --)
			ship.RepairCannons(value1.getValue());
		ShowText();
	}
	public virtual bool CanFreeRepairForVideo()
	{
		// Free repair is offered only outside multiplayer, when the reward is allowed and an ad is
		// available.
		return (!MultiplayerGame.instance && GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.missionFullRepair) && GameAdsController.IsAvailableRewardVideoAd()) ? true : false;
	}
	public virtual void OnResultFreeRepairForVideoAd(bool yes)
	{
		if(!yes) return;
		GameAdsController.ShowRewardVideoAd(RewardVideoAdWatchedCallback , GameAdsController.eVideoAdRewardType.missionFullRepair);		
	}
	public virtual void RewardVideoAdWatchedCallback()
	{
		// Records the watch time before repairing, which gates the next offer, and leaves the kit
		// count unchanged.
		GameAdsController.SetVideoRewardLastWatchTime(GameAdsController.eVideoAdRewardType.missionFullRepair);
		DoFullRepair();
	}
	public virtual void RepairHull()
	{
		if(!ship || !Player.upgrade.Has(19)) return;
		if(m.hold.GetCount(eCargo.wood) < 1) return;
		if (ship.manifest.GetHull() < 1 || ship.manifest.GetHullLeft() < 1) return;
		if(MultiplayerGame.instance && ship.usedWoodCraft >= MultiplayerConfig.maxUsedRepairWoodCraft) return;
		float cond1 = ship.HullCondition(true);
		float cond2 = ship.HullCondition(false);
		// Stops before spending wood when both conditions already reach 1.
		if(cond1 >= 1 && cond2 >= 1) return;
		ship.usedWoodCraft ++;
		if(MultiplayerGame.instance) MultiplayerGame.instance.OnUsedRepairWoodCraft(ship);
		m.hold.Add(eCargo.wood, -1);
		// One wood buys up to five repair steps; each pass re-reads both conditions and repairs
		// based on which is lower and still below 1, so passes after both reach 1 do nothing.
		for(int i = 0 ; i < 5 ; i ++)
		{
			cond1 = ship.HullCondition(true);
			cond2 = ship.HullCondition(false);
			if(cond1 <= cond2 && cond1 < 1)
				ship.RepairHull(false , value1.getValue());
			else if(cond2 <= cond1 && cond2 < 1)
				ship.RepairHull(true , value1.getValue());
		}
		ShowText();
	}
	public virtual void RepairSail()
	{
		if(!ship || !Player.upgrade.Has(20)) return;
		if(m.hold.GetCount(eCargo.sailCloth) < 1) return;
		if (ship.manifest.GetHull() < 1 || ship.manifest.GetHullLeft() < 1) return;
		if(MultiplayerGame.instance && ship.usedSailCraft >= MultiplayerConfig.maxUsedRepairSailCraft) return;
		float cond1 = ship.SailConditionFront();
		float cond2 = ship.SailConditionBack();
		if(cond1 >= 1 && cond2 >= 1) return;
		ship.usedSailCraft ++;
		if(MultiplayerGame.instance) MultiplayerGame.instance.OnUsedRepairSailCraft(ship);
		m.hold.Add(eCargo.sailCloth, -1);
		// Same five-step pattern as RepairHull, paid with one sail cloth.
		for(int i = 0 ; i < 5 ; i ++)
		{
			cond1 = ship.SailConditionFront();
			cond2 = ship.SailConditionBack();
			if(cond1 <= cond2 && cond1 < 1)
				ship.RepairSail(false , value1.getValue());
			else if (cond2 <= cond1 && cond2 < 1)	
				ship.RepairSail(true , value1.getValue());
		}
		ShowText();
	}
	public virtual void MountCannon()
	{
		if(!ship || !Player.upgrade.Has(21)) return;
		if(m.hold.GetCount(eCargo.cannon) < 1) return;
		if (ship.manifest.GetHull() < 1 || ship.manifest.GetHullLeft() < 1) return;
		if(MultiplayerGame.instance && ship.usedCannonRepair >= MultiplayerConfig.maxUsedCannonRepair) return;
		ShipDataElement data = ShipData.Get(m.typeID);
		bool bowGuns = m.upgrade.Has(UpgradeType.Ship_CameraObscuraShip);
		bool sternGuns = m.upgrade.Has(UpgradeType.Ship_CrowsNestShip);
		int gunsCount = m.GetTotalGunsCount();
		int fullGunsCount = data.GetTotalGunsCount(bowGuns,sternGuns);
		// A cannon is mounted and paid for only while fewer guns are mounted than the ship type
		// allows with its bow and stern upgrades.
		if(gunsCount < fullGunsCount) 
		{
			ship.usedCannonRepair ++;
			if(MultiplayerGame.instance) MultiplayerGame.instance.OnUsedRepairCannon(ship);
			ship.RepairCannons(value1.getValue());
			m.hold.Add(eCargo.cannon, 0-value1.getValue());
			ShowText();
		}
	}	
	/// <summary>
	/// Wraps an Action&lt;bool&gt; as a Boo ICallable so the message box can pass the yes/no
	/// answer, read from the first argument.
	/// </summary>
	class BoolCallable : ICallable
	{
		System.Action<bool> action;
		public BoolCallable(System.Action<bool> action) { this.action = action; }
		public object Call(object[] args)
		{
			action((bool)args[0]);
			return null;
		}
	}
}
