// Stands in for Prime31's GoogleIABManager: the billing events, delivered on a later frame like the real plug-in's messages.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	/// <summary>
	/// billingNotSupported, purchaseCompleteAwaitingVerification, purchaseSucceeded and
	/// consumePurchaseSucceeded have no Post method here, so this stub never raises them.
	/// </summary>
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager s_Instance;
	static readonly Queue<Action> s_Pending = new Queue<Action>();

	// 排入下一幀送出的事件
	static void Post(Action a)
	{
		if (s_Instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<GoogleIABManager>();
		}
		s_Pending.Enqueue(a);
	}

	void Update()
	{
		int iCount = s_Pending.Count;
		for (int i = 0; i < iCount; i++)
			s_Pending.Dequeue()();
	}

	internal static void PostBillingSupported() { Post(() => billingSupportedEvent?.Invoke()); }
	internal static void PostQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { Post(() => queryInventorySucceededEvent?.Invoke(purchases, skus)); }
	internal static void PostQueryInventoryFailed(string error) { Post(() => queryInventoryFailedEvent?.Invoke(error)); }
	internal static void PostPurchaseFailed(string error) { Post(() => purchaseFailedEvent?.Invoke(error)); }
	internal static void PostConsumeFailed(string error) { Post(() => consumePurchaseFailedEvent?.Invoke(error)); }
}
