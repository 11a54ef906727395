// Stands in for the OpenIAB in-app billing plug-in. No store is reached: init reports billing as
// supported, queryInventory lists the mapped SKUs at the price in the OPENIAB_PRICE environment
// variable (120 when unset) with no purchase, and every purchase answers unpaid unless a test has
// called TestSetPurchaseSucceeds for that SKU. Answers come through OpenIABEventManager's events
// on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode { VERIFY_SKIP }

	public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public string[] prefferedStoreNames;
		public string[] availableStoreNames;
		public Dictionary<string, string> storeKeys;
		public SearchStrategy storeSearchStrategy;
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public static class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public static class OpenIAB
	{
		// Google Play's BILLING_UNAVAILABLE code, the answer to every purchase not set to succeed.
		const int BILLING_UNAVAILABLE = 3;

		static readonly HashSet<string> mappedSkus = new HashSet<string>();
		static readonly HashSet<string> succeedingSkus = new HashSet<string>();
		static readonly HashSet<string> ownedTokens = new HashSet<string>();
		static int orderCount;

		/// <summary>Only tests call this: purchases of the SKU succeed from now on (or fail again with false).</summary>
		public static void TestSetPurchaseSucceeds(string sku, bool succeeds = true)
		{
			if (succeeds) succeedingSkus.Add(sku); else succeedingSkus.Remove(sku);
		}

		public static void init(Options options)
		{
			Debug.Log("[OpenIAB] init");
			OpenIABEventManager.Raise(OpenIABEventManager.BillingSupported);
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			mappedSkus.Add(sku);
		}

		public static void queryInventory(string[] skus)
		{
			string text = Environment.GetEnvironmentVariable("OPENIAB_PRICE");
			long price = long.TryParse(text, out long value) ? value : 120;
			var inventory = new Inventory();
			foreach (string sku in skus)
			{
				if (mappedSkus.Contains(sku)) inventory.AddSkuDetails(new SkuDetails(sku, price));
			}
			Debug.Log("[OpenIAB] queryInventory: " + string.Join(",", skus));
			OpenIABEventManager.Raise(() => OpenIABEventManager.QueryInventorySucceeded(inventory));
		}

		public static void purchaseProduct(string sku)
		{
			Debug.Log("[OpenIAB] purchaseProduct: " + sku);
			if (!succeedingSkus.Contains(sku))
			{
				OpenIABEventManager.Raise(() => OpenIABEventManager.PurchaseFailed(BILLING_UNAVAILABLE, "Billing unavailable"));
				return;
			}
			orderCount++;
			var purchase = new Purchase { Sku = sku, OrderId = "order." + orderCount, Token = Guid.NewGuid().ToString("N") };
			ownedTokens.Add(purchase.Token);
			OpenIABEventManager.Raise(() => OpenIABEventManager.PurchaseSucceeded(purchase));
		}

		public static void consumeProduct(Purchase purchase)
		{
			Debug.Log("[OpenIAB] consumeProduct: " + (purchase == null ? "null" : purchase.Sku));
			if (purchase != null && purchase.Token != null && ownedTokens.Remove(purchase.Token))
			{
				OpenIABEventManager.Raise(() => OpenIABEventManager.ConsumePurchaseSucceeded(purchase));
			}
			else
			{
				OpenIABEventManager.Raise(() => OpenIABEventManager.ConsumePurchaseFailed("Item not owned"));
			}
		}
	}
}
