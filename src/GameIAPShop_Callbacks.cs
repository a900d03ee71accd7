using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's side of the premium shop: its items (skus, prices, icons) and what each purchase
/// grants. Packs give gold, repair kits and premium specials (customValInt1 gold, customValInt2
/// kits, customValStr1 the specials' names); ships give a premium ship (customValInt1 its id).
/// </summary>
[System.Serializable]
public class GameIAPShop_Callbacks : MonoBehaviour
{
	[System.NonSerialized]
	public static string system_prefix = string.Empty;
	[System.NonSerialized]
	public static string prefix_ship = system_prefix + "sku_pirates_ship_";
	[System.NonSerialized]
	public static string sku_pirates_starter_pack = system_prefix + "sku_pirates_starter_pack";
	[System.NonSerialized]
	public static string sku_pirates_advanced_pack = system_prefix + "sku_pirates_advanced_pack";
	[System.NonSerialized]
	public static string sku_pirates_big_pack_1 = system_prefix + "sku_pirates_big_pack_1";
	[System.NonSerialized]
	public static string sku_pirates_big_pack_2 = system_prefix + "sku_pirates_big_pack_2";
	[System.NonSerialized]
	public static string sku_pirates_premium_houses = system_prefix + "sku_pirates_premium_houses";
	[System.NonSerialized]
	public static string sku_pirates_clan_leader = system_prefix + "sku_pirates_clan_leader";
	[System.NonSerialized]
	public static string sku_pirates_premium_customization = system_prefix + "sku_pirates_premium_customization";
	// Xiaomi's store prices in yuan: about six to the dollar, in whole yuan.
	private const float miPerDollar = 6;

	/// <summary>
	/// Every item of the shop, shown or not.
	/// </summary>
	public virtual List<IAPShopItem> AllItems()
	{
		List<IAPShopItem> items = new List<IAPShopItem>();
		items.Add(Item(IAPItemType.FreeWatchRewardVideoAd, true, system_prefix + "sku_pirates_free_gold", "0", null, 0, 0, ""));
		items.Add(Item(IAPItemType.InAppPurchase, true, sku_pirates_starter_pack, "$1.99", PurchasePack, 5000, 2, ""));
		items.Add(Item(IAPItemType.InAppPurchase, true, sku_pirates_advanced_pack, "$4.99", PurchasePack, 15000, 5, ""));
		items.Add(Item(IAPItemType.InAppPurchase, true, sku_pirates_big_pack_1, "$9.99", PurchasePack, 40000, 10, "premiumTowns"));
		items.Add(Item(IAPItemType.InAppPurchase, true, sku_pirates_big_pack_2, "$19.99", PurchasePack, 100000, 25, "premiumTowns"));
		items.Add(Item(IAPItemType.InAppPurchase, false, sku_pirates_premium_houses, "$2.99", PurchasePack, 0, 0, "premiumHouses"));
		items.Add(Item(IAPItemType.InAppPurchase, false, sku_pirates_premium_customization, "$2.99", PurchasePack, 0, 0, "premiumCustomization sailSymbolsPremium1"));
		items.Add(Item(IAPItemType.InAppPurchase, false, sku_pirates_clan_leader, "$4.99", PurchasePack, 0, 0, "premiumClanLeader"));
		items.Add(Item(IAPItemType.InAppPurchase, true, prefix_ship + eShipType.manOfWar, "$4.99", PurchaseShip, ShipData.GetIDByType(eShipType.manOfWar), 0, ""));
		items.Add(Item(IAPItemType.InAppPurchase, true, prefix_ship + eShipType.steamer, "$4.99", PurchaseShip, ShipData.GetIDByType(eShipType.steamer), 0, ""));
		items.Add(Item(IAPItemType.GoldPrice, true, system_prefix + "sku_pirates_repair_kits", "2500", PurchasePack, 0, 3, ""));
		return items;
	}

	protected virtual IAPShopItem Item(IAPItemType type, bool consumable, string sku, string price, Action<IAPShopItem> grant, int int1, int int2, string str1)
	{
		return new IAPShopItem(type, consumable, sku, price, GetIconForSku(sku), grant != null ? new CompilerGenerated.ShopItemCallable(grant) : null, int1, int2, str1, string.Empty);
	}

	/// <summary>
	/// The items the shop shows now: all but the unlocks the player already bought.
	/// </summary>
	public virtual void FillShopItems(List<IAPShopItem> items)
	{
		foreach (IAPShopItem item in AllItems())
			if (item.consumable || Player.CountPurchasedInApps(item.sku) == 0)
				items.Add(item);
	}

	/// <summary>
	/// The items sold for money, which the store is told of.
	/// </summary>
	public virtual void FillAllIAPShopItems(List<IAPShopItem> items)
	{
		foreach (IAPShopItem item in AllItems())
			if (item.type == IAPItemType.InAppPurchase)
				items.Add(item);
	}

	public virtual IAPShopItem FindIAPShopItemFromSku(string sku)
	{
		foreach (IAPShopItem item in AllItems())
			if (string.Equals(item.sku, sku, StringComparison.OrdinalIgnoreCase))
				return item;
		return null;
	}

	/// <summary>
	/// The icon "IAP/&lt;sku&gt;" ("IAP/*" for any item).
	/// </summary>
	public virtual Material GetIconForSku(string sku)
	{
		return (Material)Resources.Load("IAP/" + GameIAPShop.GetSkuForTrl(sku), typeof(Material));
	}

	public virtual float GetPriceMi(float price)
	{
		return Mathf.Round(price * miPerDollar);
	}

	public virtual void OnAddGoldReward(int gold)
	{
		Player.AddGold(gold);
	}

	/// <summary>
	/// Grants a bought item; a real purchase goes into the player's purchase log.
	/// </summary>
	public virtual void OnPurchasedItem(IAPShopItem item, string purchaseInfo, bool addToPurchaseLog)
	{
		DevConsole.Log("IAP: granting " + item.sku + " (" + purchaseInfo + ")");
		if (addToPurchaseLog)
			Player.AddPurchasedInApp(item.sku);
		if (item.purchaseItemCallback != null)
			item.purchaseItemCallback.Call(new object[] { item });
		Player.SaveImmediatelyAfterImportantChange();
	}

	public virtual void PurchasePack(IAPShopItem item)
	{
		Player.AddGold(item.customValInt1);
		Player.special.AddRepairKit(item.customValInt2);
		foreach (string special in item.customValStr1.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			Player.special.SetPremiumSpecialBonus((eSpecial)Enum.Parse(typeof(eSpecial), special));
	}

	/// <summary>
	/// A premium ship joins the fleet where the player is.
	/// </summary>
	public virtual void PurchaseShip(IAPShopItem item)
	{
		Manifest ship = Player.AddShip(item.customValInt1);
		ship.myName = ShipData.GetTypeName(item.customValInt1);
	}
}
