/// <summary>
/// A ship's figures as the shop's descriptions show them.
/// </summary>
public static class Ship_Info
{
	public static string SailTextNum(Manifest m)
	{
		return string.Empty + m.GetSail();
	}

	public static string HullTextNum(Manifest m)
	{
		return string.Empty + m.GetHull();
	}

	public static string CrewTextNum(Manifest m)
	{
		return string.Empty + m.GetCrew();
	}

	public static string GunsTextNum(Manifest m)
	{
		return string.Empty + m.GetTotalGunsCount();
	}

	/// <summary>
	/// The hold's size; with load, its load over its size.
	/// </summary>
	public static string CargoTextNum(Manifest m, bool load)
	{
		return (load ? m.hold.GetTotalWeight() + "/" : string.Empty) + m.hold.GetSize();
	}

	/// <summary>
	/// The share of the guns that one broadside fires, in percent.
	/// </summary>
	public static string BroadsideRatioTextNum(Manifest m)
	{
		int total = m.GetTotalGunsCount();
		return (total > 0 ? 100 * m.GetGunsCount(0) / total : 0) + "%";
	}
}
