using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// All ships in the scene (each registers itself) and the floating cargo pickups, with the
/// questions the missions ask about them: who is an enemy of whom, who is near, who can be
/// boarded. Two parties are enemies unless they are the same, friends (Party.SetFriend), or one of
/// them has struck her colours (white flag) or has no side.
/// </summary>
public static class ShipsManager
{
	// How near the player's ship an enemy counts as in the area.
	[NonSerialized]
	public static float areaRange = 1000;
	// How near a ship to board must be for the boarding ring to show.
	[NonSerialized]
	public static float boardRange = 300;

	[NonSerialized]
	private static List<Ship> ships = new List<Ship>();
	[NonSerialized]
	private static List<CargoPickup> cargoPickups = new List<CargoPickup>();

	public static void Add(Ship s)
	{
		ships.Add(s);
	}

	public static void Remove(Ship s)
	{
		ships.Remove(s);
	}

	public static void AddCargoPickup(CargoPickup c)
	{
		cargoPickups.Add(c);
	}

	public static void RemoveCargoPickup(CargoPickup c)
	{
		cargoPickups.Remove(c);
	}

	/// <summary>
	/// Every ship put on the water, sinking ones included.
	/// </summary>
	public static Ship[] GetAllShips()
	{
		return ships.Where(s => s && s.manifest != null).ToArray();
	}

	/// <summary>
	/// The ships afloat.
	/// </summary>
	public static Ship[] GetShips()
	{
		return ships.Where(s => s && s.IsAlive()).ToArray();
	}

	public static bool IsEnemy(eParty a, eParty b)
	{
		return a != b && Party.GetFriend(a) != b && Party.GetFriend(b) != a
			&& a != eParty.whiteFlag && b != eParty.whiteFlag && a != eParty.none && b != eParty.none;
	}

	public static bool IsEnemyShip(eParty p)
	{
		return IsEnemyShip(p, null);
	}

	/// <summary>
	/// Whether an enemy of the party is afloat, leaving out the ships given.
	/// </summary>
	public static bool IsEnemyShip(eParty p, Ship[] exclude)
	{
		return GetShips().Any(s => IsEnemy(p, s.party) && (exclude == null || Array.IndexOf(exclude, s) < 0));
	}

	/// <summary>
	/// Whether an enemy of the player is afloat within areaRange of the player's ship.
	/// </summary>
	public static bool IsEnemyShipInArea()
	{
		Ship my = ShipControl.GetShip();
		return my && GetShips().Any(s => IsEnemy(eParty.player, s.party) && Vector3.Distance(s.transform.position, my.transform.position) < areaRange);
	}

	public static int CountEnemyShips(eParty p)
	{
		return GetShips().Count(s => IsEnemy(p, s.party));
	}

	/// <summary>
	/// The ships afloat that struck their colours and were enemies of the party before.
	/// </summary>
	public static int CountAliveEnemyWhiteFlagShips(eParty p)
	{
		return GetShips().Count(s => s.party == eParty.whiteFlag && IsEnemy(p, s.GetPartyBeforWhiteFlag()));
	}

	public static int GetNumberShipsOfPartyRange(eParty from, eParty to)
	{
		return GetShips().Count(s => s.party >= from && s.party <= to);
	}

	/// <summary>
	/// The player may open the map when no enemy is in the area.
	/// </summary>
	public static bool CanOpenMap()
	{
		return !IsEnemyShipInArea();
	}

	public static Ship FindNearestShip(Vector3 pos, float range)
	{
		return Nearest(GetShips(), pos, range);
	}

	public static Ship FindNearestEnemy(Ship ship)
	{
		return Nearest(GetShips().Where(s => IsEnemy(ship.party, s.party)), ship.transform.position, float.MaxValue);
	}

	/// <summary>
	/// The nearest white-flag ship within dist of the ship.
	/// </summary>
	public static Ship GetWhiteFlagShipInDist(Ship ship, float dist)
	{
		return ship ? Nearest(GetShips().Where(s => s.party == eParty.whiteFlag), ship.transform.position, dist) : null;
	}

	/// <summary>
	/// The nearest ship within boardRange that the ship can board: one of her own side's, one that
	/// struck her colours, floating cargo or a slave ship; she must lie (nearly) still.
	/// </summary>
	public static Ship FindShipToBoard(Ship ship)
	{
		return Nearest(GetShips().Where(s => s != ship && s.GetSpeed() < 3
			&& (s.party == ship.party || s.party == eParty.whiteFlag || ShipData.IsCargo(s.manifest.typeID) || s.IsSlaveShip())), ship.transform.position, boardRange);
	}

	private static Ship Nearest(IEnumerable<Ship> list, Vector3 pos, float range)
	{
		Ship best = null;
		foreach (Ship s in list)
		{
			float d = Vector3.Distance(s.transform.position, pos);
			if (d < range)
			{
				range = d;
				best = s;
			}
		}
		return best;
	}
}
