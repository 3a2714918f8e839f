// Stands in for Prime31's GoogleIAB (Google Play billing): every purchase is answered "canceled" (unpaid) and nothing is owned.
using System.Collections.Generic;

public static class GoogleIAB
{
	static bool s_Initialized;

	public static void init(string publicKey)
	{
		// publicKey is ignored and billing is always reported supported; the real plug-in can
		// instead raise billingNotSupportedEvent.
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
		GoogleIABManager.PostQueryInventorySucceeded(new List<GooglePurchase>(), skuList);
	}

	public static void purchaseProduct(string sku)
	{
		if (!s_Initialized)
		{
			GoogleIABManager.PostPurchaseFailed("billing is not initialized");
			return;
		}
		GoogleIABManager.PostPurchaseFailed("User canceled. (response: -1005)");
	}

	public static void consumeProduct(string sku)
	{
		GoogleIABManager.PostConsumeFailed("Item not owned: " + sku);
	}

	public static void consumeProducts(string[] skus)
	{
		if (skus == null)
			return;
		foreach (string sku in skus)
			consumeProduct(sku);
	}
}
