using System;
using UnityEngine;

/// <summary>
/// A ship or a building of the player's (or a ship of a fleet at sea): its type, where it stands,
/// its condition, crew, guns, hold and upgrades. Hull and sails are kept for both sides (hull right
/// and left, sails front and back). Guns are counted for four places: left, right, bow and stern.
/// </summary>
[Serializable]
public class Manifest
{
	public eManifest type;
	public int typeID;
	public int uid;
	public string myName = string.Empty;
	public int area;
	public bool activeShip;
	public int hull;
	public int hullLeft;
	public int sail;
	public int sailBack;
	public EncodedInt crew;
	public int[] guns = new int[4];
	public CargoHold hold = new CargoHold();
	public Upgrades upgrade = new Upgrades();
	public int b_level;
	public int b_day;

	public virtual void Init(eManifest t, int id)
	{
		type = t;
		typeID = id;
		area = Player.area;
		if (t == eManifest.ship)
		{
			ShipDataElement d = ShipData.Get(id);
			hull = hullLeft = d.hull;
			sail = sailBack = d.sail;
			crew = d.crew;
			guns = new int[] { d.gunsSide, d.gunsSide, 0, 0 };
			hold.Init(d.cargo);
		}
	}

	public virtual bool IsShip()
	{
		return type == eManifest.ship;
	}

	public virtual bool In(int a)
	{
		return area == a;
	}

	public virtual int GetCrew()
	{
		return crew;
	}

	public virtual int GetHull()
	{
		return hull;
	}

	public virtual int GetHullLeft()
	{
		return hullLeft;
	}

	public virtual int GetSail()
	{
		return sail;
	}

	public virtual int GetSailBack()
	{
		return sailBack;
	}

	public virtual int GetGunsCount(int place)
	{
		return guns[place];
	}

	public virtual void SetGuns(int place, int count)
	{
		guns[place] = count;
	}

	public virtual int GetTotalGunsCount()
	{
		return guns[0] + guns[1] + guns[2] + guns[3];
	}

	/// <summary>
	/// Fields are '|'-separated; the name loses the separators the saves use.
	/// </summary>
	public virtual string GetSaveString()
	{
		return (int)type + "|" + typeID + "|" + uid + "|" + myName.Replace("|", " ").Replace(";", " ") + "|" + area + "|" + (activeShip ? 1 : 0)
			+ "|" + hull + "|" + hullLeft + "|" + sail + "|" + sailBack + "|" + crew + "|" + string.Join(",", guns)
			+ "|" + hold.GetSaveString() + "|" + upgrade.GetSaveString() + "|" + b_level + "|" + b_day;
	}

	public virtual void LoadFromString(string s)
	{
		string[] f = s.Split('|');
		type = (eManifest)int.Parse(f[0]);
		typeID = int.Parse(f[1]);
		uid = int.Parse(f[2]);
		myName = f[3];
		area = int.Parse(f[4]);
		activeShip = f[5] == "1";
		hull = int.Parse(f[6]);
		hullLeft = int.Parse(f[7]);
		sail = int.Parse(f[8]);
		sailBack = int.Parse(f[9]);
		crew = int.Parse(f[10]);
		guns = Array.ConvertAll(f[11].Split(','), int.Parse);
		hold.LoadFromString(f[12]);
		upgrade.LoadFromString(f[13]);
		b_level = int.Parse(f[14]);
		b_day = int.Parse(f[15]);
	}
}
