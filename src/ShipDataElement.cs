using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One class of ship in the catalogue (a row of the text asset "ShipData"). Guns are counted a side,
/// plus bow and stern guns, which a ship carries only with the upgrades that make room for them.
/// </summary>
[Serializable]
public class ShipDataElement : UnityEngine.Object
{
	public int id;
	public eShipType type;
	public int tier;
	public eShipPurpose purpose;
	public int hull;
	public int sail;
	public int crew;
	public int minCrew;
	public int cargo;
	public int gunsSide;
	public int gunsFront;
	public int gunsBack;
	// x: speed with the wind, y: speed with a side wind, in knots.
	public Vector2 speed;
	public float steamSpeed;
	public float deadAngle;
	public int price;
	public bool premium;
	public List<eUpgrade> blockedUpgrades = new List<eUpgrade>();

	public virtual eShipPurpose GetPurpose()
	{
		return purpose;
	}

	public virtual int GetInitialTotalGunsCount()
	{
		return gunsSide * 2;
	}

	public virtual int GetTotalGunsCount(bool bowGuns, bool sternGuns)
	{
		return gunsSide * 2 + (bowGuns ? gunsFront : 0) + (sternGuns ? gunsBack : 0);
	}

	public virtual bool HasBlockedUpgrade(eUpgrade u)
	{
		return blockedUpgrades.Contains(u);
	}

	public virtual int GetBuildPrice()
	{
		return price;
	}
}
