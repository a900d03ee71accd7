using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The ship catalogue, read once from the text asset "ShipData", and the choice of ships for the
/// fleets the game puts to sea: their tier grows with the farthest map the player has reached.
/// </summary>
public static class ShipData
{
	[NonSerialized]
	public static int tierScoreMultiRacing = 6;
	[NonSerialized]
	public static string sailText = string.Empty;
	[NonSerialized]
	public static string hullText = string.Empty;
	[NonSerialized]
	public static string crewText = string.Empty;
	[NonSerialized]
	public static string cannonText = string.Empty;
	[NonSerialized]
	public static string cargoText = string.Empty;
	[NonSerialized]
	public static string broadsideText = string.Empty;

	private static Dictionary<int, ShipDataElement> ships;

	private static Dictionary<int, ShipDataElement> Ships()
	{
		if (ships == null)
		{
			ships = new Dictionary<int, ShipDataElement>();
			TextAsset asset = Resources.Load("ShipData", typeof(TextAsset)) as TextAsset;
			foreach (string line in asset.text.Split('\n'))
			{
				string[] f = line.Trim('\r').Split('\t');
				if (line.StartsWith("#") || f.Length < 18)
					continue;
				ShipDataElement e = new ShipDataElement();
				e.id = int.Parse(f[0]);
				e.type = (eShipType)Enum.Parse(typeof(eShipType), f[1]);
				e.tier = int.Parse(f[2]);
				e.purpose = (eShipPurpose)Enum.Parse(typeof(eShipPurpose), f[3]);
				e.hull = int.Parse(f[4]);
				e.sail = int.Parse(f[5]);
				e.crew = int.Parse(f[6]);
				e.minCrew = int.Parse(f[7]);
				e.cargo = int.Parse(f[8]);
				e.gunsSide = int.Parse(f[9]);
				e.gunsFront = int.Parse(f[10]);
				e.gunsBack = int.Parse(f[11]);
				e.speed = new Vector2(float.Parse(f[12], CultureInfo.InvariantCulture), float.Parse(f[13], CultureInfo.InvariantCulture));
				e.steamSpeed = float.Parse(f[14], CultureInfo.InvariantCulture);
				e.deadAngle = float.Parse(f[15], CultureInfo.InvariantCulture);
				e.price = int.Parse(f[16]);
				e.premium = f[17] == "1";
				if (f.Length > 18)
					foreach (string u in f[18].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						e.blockedUpgrades.Add((eUpgrade)Enum.Parse(typeof(eUpgrade), u));
				ships[e.id] = e;
				// The class table lists one row a class, in class order.
				if (e.id == (int)e.type && e.type != eShipType.cargo)
				{
					sailText += e.sail + "\n";
					hullText += e.hull + "\n";
					crewText += e.crew + "\n";
					cannonText += e.GetTotalGunsCount(true, true) + "\n";
					cargoText += e.cargo + "\n";
					broadsideText += e.gunsSide + "\n";
				}
			}
		}
		return ships;
	}

	public static ShipDataElement Get(int id)
	{
		ShipDataElement e;
		return Ships().TryGetValue(id, out e) ? e : null;
	}

	public static string GetTypeName(int id)
	{
		return GetClassName(Get(id).type);
	}

	public static string GetClassName(eShipType t)
	{
		return Trl.Get("tShipType_" + t);
	}

	public static string GetTierName(int tier)
	{
		return Trl.Get("tTier" + tier);
	}

	public static int GetMaxScoreType()
	{
		return tierScoreMultiRacing;
	}

	public static int GetTierFromTypeID(int id)
	{
		return Get(id).tier;
	}

	public static bool IsCargo(int id)
	{
		return Get(id).type == eShipType.cargo;
	}

	public static int GetMinCrew(int id)
	{
		return Get(id).minCrew;
	}

	public static int GetCrew(Manifest m)
	{
		return Get(m.typeID).crew;
	}

	public static int GetHull(Manifest m)
	{
		return Get(m.typeID).hull;
	}

	public static int GetSail(Manifest m)
	{
		return Get(m.typeID).sail;
	}

	public static int GetRenamePrice(int id)
	{
		return 50 * Get(id).tier;
	}

	/// <summary>
	/// A premium class; with ownedOnly, only when the ship is the player's.
	/// </summary>
	public static bool IsPremium(Manifest m, bool ownedOnly)
	{
		return Get(m.typeID).premium && (!ownedOnly || Player.FindManifestIndex(m) >= 0);
	}

	public static int GetIDByType(eShipType t)
	{
		return Ships().Values.First(e => e.type == t).id;
	}

	public static int GetWhalerShip()
	{
		return GetIDByType(eShipType.whaler);
	}

	public static int GetSlaveShip()
	{
		return GetIDByType(eShipType.snow);
	}

	/// <summary>
	/// Tier 1 up to map 2, then one tier more every three maps, up to 5.
	/// </summary>
	private static int Tier(int maxMap)
	{
		return Mathf.Clamp(1 + maxMap / 3, 1, 5);
	}

	// A random class of that purpose and tier (one tier lower where the tier has none), premium
	// and special ships left out.
	private static int Pick(eShipPurpose purpose, int tier)
	{
		for (int t = tier; t >= 1; t--)
		{
			int[] ids = Ships().Values.Where(e => e.purpose == purpose && e.tier == t && !e.premium && e.id == (int)e.type
				&& e.type != eShipType.cargo && e.type != eShipType.whaler).Select(e => e.id).ToArray();
			if (ids.Length > 0)
				return ids[UnityEngine.Random.Range(0, ids.Length)];
		}
		return (int)eShipType.sloop;
	}

	public static int GetMilitaryShip(int maxMap)
	{
		return Pick(eShipPurpose.military, Tier(maxMap));
	}

	public static int GetEscortMilitaryShip(int maxMap)
	{
		return Pick(eShipPurpose.military, Mathf.Max(1, Tier(maxMap) - 1));
	}

	/// <summary>
	/// The first ship of a pirate fleet is its leader, of the full tier; the others are a tier
	/// lower.
	/// </summary>
	public static int GetPirateShip(int maxMap, int index)
	{
		return Pick(eShipPurpose.military, index == 0 ? Tier(maxMap) : Mathf.Max(1, Tier(maxMap) - 1));
	}

	public static int GetCivilShip(int maxMap)
	{
		return Pick(eShipPurpose.civil, Tier(maxMap));
	}

	/// <summary>
	/// The civil class of the tier with the biggest hold.
	/// </summary>
	public static int GetMerchantCivilShip(int maxMap)
	{
		int tier = Tier(maxMap);
		return Ships().Values.Where(e => e.purpose == eShipPurpose.civil && e.tier == tier && !e.premium && e.id == (int)e.type && e.type != eShipType.cargo && e.type != eShipType.whaler)
			.OrderByDescending(e => e.cargo).First().id;
	}

	public static int GetEscortedCivilShip(int maxMap)
	{
		return Pick(eShipPurpose.civil, Mathf.Max(1, Tier(maxMap) - 1));
	}

	/// <summary>
	/// Smugglers sail the fast schooner early on and clippers later.
	/// </summary>
	public static int GetSmugglerShip(int maxMap)
	{
		return Tier(maxMap) <= 2 ? 304 : (int)eShipType.cliper;
	}
}
