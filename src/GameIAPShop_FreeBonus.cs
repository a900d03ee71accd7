using System;
using System.Globalization;

/// <summary>
/// The premium shop's free bonus item offer, from the config's "IAPFreeBonusItem" lines: "id sku
/// [end]". The id (1 and up) makes the bonus once-only, "*" unlimited; the sku is the item given
/// with a purchase, "*" any item the player picks; end is when the offer ends (as 2027-01-31T23:59).
/// </summary>
public partial class GameIAPShop
{
	/// <summary>
	/// The first offer that has not ended, or "" when there is none; chosen once for this shop.
	/// </summary>
	public virtual string GetCurrentFreeBonusItem()
	{
		if (!initializedCurrentFreeBonusItemSku)
		{
			initializedCurrentFreeBonusItemSku = true;
			currentFreeBonusItemSku = string.Empty;
			foreach (string item in GameConfig.GetConfigValues("IAPFreeBonusItem"))
			{
				DateTime end = GetEndTime(item);
				if (end == DateTime.MinValue || end > DateTime.Now)
				{
					currentFreeBonusItemSku = item;
					break;
				}
			}
		}
		return currentFreeBonusItemSku;
	}

	/// <summary>
	/// When the current offer ends, or DateTime.MinValue when it does not.
	/// </summary>
	public virtual DateTime GetFreeBonusItemEndTime()
	{
		return GetEndTime(GetCurrentFreeBonusItem());
	}

	protected static DateTime GetEndTime(string item)
	{
		string[] f = item.Split(new char[] { ' ' });
		DateTime end;
		if (f.Length >= 3 && DateTime.TryParse(f[2], CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
			return end;
		return DateTime.MinValue;
	}
}
