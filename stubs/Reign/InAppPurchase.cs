// Stand-in for the Reign plugin's in-app purchase API over the platform stores (a billing service
// that can't be had here). The products it is given have their prices; no store takes money, so a
// purchase answers unpaid, there are no interrupted purchases and a restore restores nothing. Only
// a test's own call, TestOnlyMarkPaid, makes the next purchase of a product answer paid.
using System.Collections.Generic;
using System.Globalization;

namespace Reign
{
	public enum InAppPurchaseTypes { Consumable, NonConsumable }

	public enum InAppPurchaseAPIs { MicrosoftStore, BlackBerryWorld, AppleStore, OSXNative, GooglePlay, Amazon, Xiaomi }

	public delegate void InAppPurchaseCreatedCallbackMethod(bool succeeded);
	public delegate void InAppPurchaseBuyCallbackMethod(string inAppID, string receipt, bool succeeded);
	public delegate void InAppPurchaseAwardCallbackMethod(string inAppID, bool succeeded);
	public delegate void InAppPurchaseRestoreCallbackMethod(string inAppID, bool succeeded);
	public delegate void InAppPurchaseGetProductInfoCallbackMethod(InAppPurchaseInfo[] priceInfos, bool succeeded);

	// A product as the game declares it: its id, price, currency and kind.
	public class InAppPurchaseID
	{
		public string ID;
		public decimal Price;
		public string CurrencySymbol;
		public InAppPurchaseTypes Type;

		public InAppPurchaseID(string id, decimal price, string currencySymbol, InAppPurchaseTypes type)
		{
			ID = id;
			Price = price;
			CurrencySymbol = currencySymbol;
			Type = type;
		}
	}

	// A product's price as the store shows it.
	public class InAppPurchaseInfo
	{
		public string ID;
		public string FormattedPrice;
	}

	// The products and store of each platform; the desktop build's store takes Editor_InAppIDs.
	public class InAppPurchaseDesc
	{
		public bool Testing;
		public InAppPurchaseID[] Editor_InAppIDs;
		public InAppPurchaseID[] Steam_InAppIDs;
		public InAppPurchaseAPIs WinRT_InAppPurchaseAPI;
		public InAppPurchaseID[] WinRT_MicrosoftStore_InAppIDs;
		public InAppPurchaseAPIs WP8_InAppPurchaseAPI;
		public InAppPurchaseID[] WP8_MicrosoftStore_InAppIDs;
		public InAppPurchaseAPIs BB10_InAppPurchaseAPI;
		public InAppPurchaseID[] BB10_BlackBerryWorld_InAppIDs;
		public InAppPurchaseAPIs iOS_InAppPurchaseAPI;
		public InAppPurchaseID[] iOS_AppleStore_InAppIDs;
		public string iOS_AppleStore_SharedSecretKey;
		public InAppPurchaseAPIs OSX_InAppPurchaseAPI;
		public InAppPurchaseID[] OSX_OSXNative_InAppIDs;
		public InAppPurchaseAPIs Android_InAppPurchaseAPI;
		public InAppPurchaseID[] Android_GooglePlay_InAppIDs;
		public string Android_GooglePlay_Base64Key;
		public InAppPurchaseID[] Android_Amazon_InAppIDs;
		public InAppPurchaseID[] Android_Samsung_InAppIDs;
		public string Android_Samsung_ItemGroupID;
		public InAppPurchaseID[] Android_Xiaomi_InAppIDs;
		public string Android_Xiaomi_AppId;
		public string Android_Xiaomi_AppKey;
	}

	// The store's purchase calls; each answers through its callback at once.
	public class InAppPurchaseAPI
	{
		readonly InAppPurchaseID[] ids;
		internal readonly HashSet<string> paid = new HashSet<string>();
		int receipts;

		internal InAppPurchaseAPI(InAppPurchaseID[] ids)
		{
			this.ids = ids ?? new InAppPurchaseID[0];
		}

		public int GetAppIndexForAppID(string inAppID)
		{
			for (int i = 0; i < ids.Length; i++)
				if (ids[i].ID == inAppID)
					return i;
			return -1;
		}

		public void GetProductInfo(InAppPurchaseGetProductInfoCallbackMethod callback)
		{
			InAppPurchaseInfo[] infos = new InAppPurchaseInfo[ids.Length];
			for (int i = 0; i < ids.Length; i++)
				infos[i] = new InAppPurchaseInfo { ID = ids[i].ID, FormattedPrice = ids[i].CurrencySymbol + ids[i].Price.ToString("0.00", CultureInfo.InvariantCulture) };
			callback(infos, true);
		}

		// Unpaid unless a test marked this product paid; a paid answer uses the mark up.
		public void Buy(string inAppID, InAppPurchaseBuyCallbackMethod callback)
		{
			bool succeeded = GetAppIndexForAppID(inAppID) >= 0 && paid.Remove(inAppID);
			callback(inAppID, succeeded ? "receipt-" + inAppID + "-" + (++receipts) : null, succeeded);
		}

		// No purchase was interrupted, so there is nothing to award and no answer.
		public void AwardInterruptedPurchases(InAppPurchaseAwardCallbackMethod callback)
		{
		}

		// Nothing was bought before: the store answers once that nothing was restored.
		public void Restore(InAppPurchaseRestoreCallbackMethod callback)
		{
			callback(null, false);
		}
	}

	public static class InAppPurchaseManager
	{
		public static InAppPurchaseAPI MainInAppAPI;

		public static void Init(InAppPurchaseDesc desc, InAppPurchaseCreatedCallbackMethod createdCallback)
		{
			MainInAppAPI = new InAppPurchaseAPI(desc.Editor_InAppIDs);
			createdCallback(true);
		}

		// For tests only: the next purchase of this product answers paid, once.
		public static void TestOnlyMarkPaid(string inAppID)
		{
			MainInAppAPI.paid.Add(inAppID);
		}
	}
}
