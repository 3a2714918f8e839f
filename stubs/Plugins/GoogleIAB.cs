// Stands in for Prime31's GoogleIAB (Google Play billing): a purchase is answered "canceled" (unpaid) unless a test sets answerPaid.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	// 只有測試可設定：購買是否視為已付款
	public static bool answerPaid = false;

	static bool s_Initialized;
	static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();
	static int s_OrderNo;

	public static void init(string publicKey)
	{
		if (string.IsNullOrEmpty(publicKey))
		{
			GoogleIABManager.PostBillingNotSupported("no public key");
			return;
		}
		s_Initialized = true;
		GoogleIABManager.PostBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		if (!s_Initialized)
		{
			GoogleIABManager.PostQueryInventoryFailed("billing is not initialized");
			return;
		}
		List<GoogleSkuInfo> skuList = new List<GoogleSkuInfo>();
		if (skus != null)
		{
			foreach (string sku in skus)
				skuList.Add(new GoogleSkuInfo { productId = sku });
		}
		GoogleIABManager.PostQueryInventorySucceeded(new List<GooglePurchase>(s_Owned), skuList);
	}

	public static void purchaseProduct(string sku)
	{
		if (!s_Initialized)
		{
			GoogleIABManager.PostPurchaseFailed("billing is not initialized");
			return;
		}
		if (!answerPaid)
		{
			GoogleIABManager.PostPurchaseFailed("User canceled. (response: -1005)");
			return;
		}
		s_OrderNo++;
		Dictionary<string, object> json = new Dictionary<string, object>();
		json["orderId"] = "TEST." + s_OrderNo;
		json["productId"] = sku;
		json["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		json["purchaseState"] = 0;
		GooglePurchase p = new GooglePurchase();
		p.productId = sku;
		p.originalJson = P31RestKit.Json.encode(json);
		p.signature = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(p.originalJson));
		s_Owned.Add(p);
		GoogleIABManager.PostPurchaseAwaitingVerification(p.originalJson, p.signature);
		GoogleIABManager.PostPurchaseSucceeded(p);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase p = s_Owned.Find(x => x.productId == sku);
		if (p == null)
		{
			GoogleIABManager.PostConsumeFailed("Item not owned: " + sku);
			return;
		}
		s_Owned.Remove(p);
		GoogleIABManager.PostConsumeSucceeded(p);
	}

	public static void consumeProducts(string[] skus)
	{
		if (skus == null)
			return;
		foreach (string sku in skus)
			consumeProduct(sku);
	}
}
