/// <summary>
/// Flurry統計的呼叫包裝
/// </summary>
public static class gFlurry
{
	private const string C_ApiKey = "YOUR_FLURRY_API_KEY";

	// 開始統計
	public static void CallOnStart()
	{
		// Opens the session with the fixed key; the other methods pass their argument straight to
		// FlurryAgent.
		FlurryAgent.onStartSession(C_ApiKey);
	}

	public static void onEndSession()
	{
		FlurryAgent.onEndSession();
	}

	public static void logEvent(string strEvent)
	{
		FlurryAgent.logEvent(strEvent);
	}

	public static void onPageView()
	{
		FlurryAgent.onPageView();
	}

	public static void setUserID(string strID)
	{
		FlurryAgent.setUserId(strID);
	}
}
