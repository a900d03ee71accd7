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
	public EncodedInt crew = 0;
	public int[] guns = new int[4];
	public CargoHold hold = new CargoHold();
	public Upgrades upgrade = new Upgrades();
	public int b_level;
	public int b_day;
	// The ship's paint, by Ship_UI_Repaint.GetManifestColorIndexFromType, as ColorToInt values; -1
	// keeps the model's own colour. The sail symbol is painted on every sail.
	public int[] colors = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1 };
	public SaveSailSymbol sailSymbol = new SaveSailSymbol();
	// The ship on the water, while she is.
	[NonSerialized]
	public Ship ship;

	public virtual void Init(eManifest t, int id)
	{
		type = t;
		typeID = id;
		area = Player.area;
		if (t == eManifest.ship)
		{
			ShipDataElement d = ShipData.Get(id);
			myName = NameGenerator.Get();
			hull = hullLeft = d.hull;
			sail = sailBack = d.sail;
			crew = d.crew;
			guns = new int[] { d.gunsSide, d.gunsSide, 0, 0 };
			hold.Init(d.cargo);
			// Upgrade 0 is the root of the ship's upgrade tree, as skill 0 is the player's.
			upgrade.Add(0);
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
	/// Half the class's price, less the share of hull lost.
	/// </summary>
	public virtual int GetSellPrice()
	{
		ShipDataElement d = ShipData.Get(typeID);
		return (int)(d.price * 0.5f * (hull + hullLeft) / (2f * d.hull));
	}

	/// <summary>
	/// Upgrades cost more on bigger ships: 1 for tier 1, 1.5 for tier 2, up to 3 for tier 5.
	/// </summary>
	public virtual float GetUpgradePriceMul()
	{
		return 0.5f + 0.5f * ShipData.GetTierFromTypeID(typeID);
	}

	/// <summary>
	/// A colour as 0xRRGGBB, so that colours compare and save as whole numbers.
	/// </summary>
	public static int ColorToInt(Color c)
	{
		return Mathf.RoundToInt(c.r * 255) << 16 | Mathf.RoundToInt(c.g * 255) << 8 | Mathf.RoundToInt(c.b * 255);
	}

	public static Color IntToColor(int i)
	{
		return new Color((i >> 16 & 255) / 255f, (i >> 8 & 255) / 255f, (i & 255) / 255f);
	}

	/// <summary>
	/// Puts this ship on the water: the prefab of her type ("Ships/Ship_" + typeID), heading rotY
	/// degrees, linked both ways with this manifest.
	/// </summary>
	public virtual void SpawnShip(Vector3 pos, float rotY)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Ships/Ship_" + typeID), pos, Quaternion.Euler(0, rotY, 0));
		go.GetComponent<Ship>().SetManifest(this);
		// Her own paint (Ship_UI_Repaint) on the hull's and the extra cabin's colours.
		for (int i = 0; i < 2 * Ship_UI_Repaint.colorsPerType; i++)
		{
			Renderer r = i < Ship_UI_Repaint.colorsPerType ? ship.renderer : ship.hullExtra;
			if (r && colors[i] >= 0)
				r.material.SetColor("_Color" + (i % Ship_UI_Repaint.colorsPerType + 1), IntToColor(colors[i]));
		}
	}

	/// <summary>
	/// An enemy ship is fitted with up to one upgrade a tier of her class, of those her class takes.
	/// </summary>
	public virtual void AddRandomUpgrades()
	{
		ShipDataElement d = ShipData.Get(typeID);
		for (int i = UnityEngine.Random.Range(0, d.tier + 1); i > 0; i--)
		{
			eUpgrade u = (eUpgrade)UnityEngine.Random.Range(0, (int)eUpgrade.upgrade27 + 1);
			if (!d.HasBlockedUpgrade(u))
				upgrade.Add((int)u);
		}
	}

	/// <summary>
	/// Fields are '|'-separated; the name loses the separators the saves use.
	/// </summary>
	public virtual string GetSaveString()
	{
		return (int)type + "|" + typeID + "|" + uid + "|" + myName.Replace("|", " ").Replace(";", " ") + "|" + area + "|" + (activeShip ? 1 : 0)
			+ "|" + hull + "|" + hullLeft + "|" + sail + "|" + sailBack + "|" + crew + "|" + string.Join(",", guns)
			+ "|" + hold.GetSaveString() + "|" + upgrade.GetSaveString() + "|" + b_level + "|" + b_day
			+ "|" + string.Join(",", colors) + "|" + sailSymbol.sailUID + "," + sailSymbol.symbolUID + "," + ColorToInt(sailSymbol.color1) + "," + ColorToInt(sailSymbol.color2);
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
		if (f.Length > 17)
		{
			colors = Array.ConvertAll(f[16].Split(','), int.Parse);
			int[] sy = Array.ConvertAll(f[17].Split(','), int.Parse);
			sailSymbol.sailUID = sy[0];
			sailSymbol.symbolUID = sy[1];
			sailSymbol.color1 = IntToColor(sy[2]);
			sailSymbol.color2 = IntToColor(sy[3]);
		}
	}
}
