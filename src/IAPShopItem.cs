/*
 * Describes one shop entry: its kind, a consumable flag, its sku, display price, icon, purchase
 * callback and up to four custom values. Each constructor sets every field, leaves the ones it
 * does not take at zero, empty or null, and passes the price through GetPlatformPrice.
 */
using UnityEngine;
using System;

[System.Serializable]
public class IAPShopItem {
	public IAPItemType type = IAPItemType.InAppPurchase;
	public bool consumable = false;
	public string sku = "";
	public string price = "";
	public Material iconMaterial = null;
	public Boo.Lang.ICallable purchaseItemCallback = null;
	public int customValInt1 = 0;
	public int customValInt2 = 0;
	public string customValStr1 = "";
	public string customValStr2 = "";
	
	public IAPShopItem(string _sku, string _price)
	{
		// This short form marks the item consumable, unlike the false default of the field
		// initializer.
		type=IAPItemType.InAppPurchase;
		consumable = true;
		sku=_sku;
		price=GetPlatformPrice(_price);
		iconMaterial = null;
		purchaseItemCallback = null;
		customValInt1 = 0;
		customValInt2 = 0;
		customValStr1 = "";
		customValStr2 = "";
	}
	
	public IAPShopItem(bool _consumable, string _sku, string _price)
	{
		type=IAPItemType.InAppPurchase;
		consumable = _consumable;
		sku=_sku;
		price=GetPlatformPrice(_price);
		iconMaterial = null;
		purchaseItemCallback = null;
		customValInt1 = 0;
		customValInt2 = 0;
		customValStr1 = "";
		customValStr2 = "";
	}
	
	public IAPShopItem(IAPItemType _type, bool _consumable, string _sku, string _price, Material _iconMaterial, Boo.Lang.ICallable _purchaseItemCallback)
	{
		type=_type;
		consumable = _consumable;
		sku=_sku;
		price=GetPlatformPrice(_price);
		iconMaterial = _iconMaterial;
		purchaseItemCallback = _purchaseItemCallback;
		customValInt1 = 0;
		customValInt2 = 0;
		customValStr1 = "";
		customValStr2 = "";
	}
	
	/// <summary>
	/// The overloads differ only in which custom values they accept: a single int fills
	/// customValInt1, and a single string fills customValStr1.
	/// </summary>
	public IAPShopItem(IAPItemType _type, bool _consumable, string _sku, string _price, Material _iconMaterial, Boo.Lang.ICallable _purchaseItemCallback, int _customValInt1)
	{
		type=_type;
		consumable = _consumable;
		sku=_sku;
		price=GetPlatformPrice(_price);
		iconMaterial = _iconMaterial;
		purchaseItemCallback = _purchaseItemCallback;
		customValInt1 = _customValInt1;
		customValInt2 = 0;
		customValStr1 = "";
		customValStr2 = "";
	}
	
	public IAPShopItem(IAPItemType _type, bool _consumable, string _sku, string _price, Material _iconMaterial, Boo.Lang.ICallable _purchaseItemCallback, string _customValStr1)
	{
		type=_type;
		consumable = _consumable;
		sku=_sku;
		price=GetPlatformPrice(_price);
		iconMaterial = _iconMaterial;
		purchaseItemCallback = _purchaseItemCallback;
		customValInt1 = 0;
		customValInt2 = 0;
		customValStr1 = _customValStr1;
		customValStr2 = "";
	}
	
	public IAPShopItem(IAPItemType _type, bool _consumable, string _sku, string _price, Material _iconMaterial, Boo.Lang.ICallable _purchaseItemCallback, int _customValInt1, int _customValInt2, string _customValStr1, string _customValStr2)
	{
		type=_type;
		consumable = _consumable;
		sku=_sku;
		price=GetPlatformPrice(_price);
		iconMaterial = _iconMaterial;
		purchaseItemCallback = _purchaseItemCallback;
		customValInt1 = _customValInt1;
		customValInt2 = _customValInt2;
		customValStr1 = _customValStr1;
		customValStr2 = _customValStr2;
	}
	
	/// <summary>
	/// Keeps the text before the first slash, e.g. "0.99/1.99" gives "0.99". With no slash the
	/// price comes back unchanged, and a leading slash gives an empty string. The input must not be
	/// null, since IndexOf is called on it.
	/// </summary>
	public static string GetPlatformPrice(string _price) 
	{
		
		int pos = _price.IndexOf("/");
		if (pos < 0)
			return _price;
		
		return _price.Substring(0,pos);
	}
}
