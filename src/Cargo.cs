using UnityEngine;

/// <summary>
/// The cargo types' names, icons, weights and prices. Rum to silk are the wares whose price changes
/// from town to town.
/// </summary>
public static class Cargo
{
	//											wood sailCloth cannon ball chainball rum cotton sugar tobacco coffee cocoa spices silk oil
	private static readonly int[] weight	= {	1,	1,	5,	1,	1,	1,	1,	1,	1,	1,	1,	1,	1,	1 };
	private static readonly int[] price		= {	10,	12,	60,	4,	6,	20,	15,	18,	25,	30,	28,	45,	60,	35 };

	[System.NonSerialized]
	public static eCargo firstPriceChangeCargo = eCargo.rum;
	[System.NonSerialized]
	public static int numPriceChangeCargo = 8;

	[System.NonSerialized]
	public static int hullRepairPrice = 8;
	[System.NonSerialized]
	public static int sailRepairPrice = 6;
	[System.NonSerialized]
	public static int cannonMountPrice = 40;

	public static string GetName(eCargo c)
	{
		return Trl.Get("tCargo_" + c);
	}

	public static Material GetIcon(eCargo c)
	{
		return Resources.Load("cargo/" + c, typeof(Material)) as Material;
	}

	public static int GetWeight(eCargo c, int count)
	{
		return (int)c < weight.Length ? weight[(int)c] * count : 0;
	}

	public static int SellPrice(int c)
	{
		return c < price.Length ? price[c] : 0;
	}

	/// <summary>
	/// Smugglers pay twice the price.
	/// </summary>
	public static int SellPriceSmuggler(int c)
	{
		return SellPrice(c) * 2;
	}

	/// <summary>
	/// What the smugglers of an area buy: one of the changing wares, fixed for the area.
	/// </summary>
	public static eCargo GetSmugglerCargo(int area)
	{
		return (eCargo)((int)firstPriceChangeCargo + area % numPriceChangeCargo);
	}

	public static eCargo GetRandomCivilCargo()
	{
		return (eCargo)Random.Range((int)firstPriceChangeCargo, (int)firstPriceChangeCargo + numPriceChangeCargo);
	}

	/// <summary>
	/// The ware that is dear everywhere this week and a half: it changes every ten days.
	/// </summary>
	public static eCargo GetEventExpensiveCargo()
	{
		return (eCargo)((int)firstPriceChangeCargo + Player.day / 10 % numPriceChangeCargo);
	}
}
