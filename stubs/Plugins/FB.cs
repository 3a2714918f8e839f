// Stands in for the Facebook SDK's FB class: Init calls back at once, ActivateApp has no app to report to, no user is logged in.
using System;

public static class FB
{
	public static bool IsLoggedIn { get { return false; } }

	public static void Init(Action onInitComplete, Action<bool> onHideUnity)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void ActivateApp()
	{
	}
}
