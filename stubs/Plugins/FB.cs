// Stands in for the Facebook SDK's FB class: Init calls back once the SDK is up, ActivateApp counts app activations, no user is logged in.
using System;
using UnityEngine;

public static class FB
{
	static bool s_Initialized;
	static int s_ActivateCount;

	public static bool IsInitialized { get { return s_Initialized; } }
	public static bool IsLoggedIn { get { return false; } }
	public static int ActivateCount { get { return s_ActivateCount; } }

	public static void Init(Action onInitComplete, Action<bool> onHideUnity)
	{
		s_Initialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	// 記錄一次 App 啟用（需先 Init）
	public static void ActivateApp()
	{
		if (!s_Initialized)
		{
			Debug.LogWarning("FB.ActivateApp: FB.Init has not been called");
			return;
		}
		s_ActivateCount++;
	}
}
