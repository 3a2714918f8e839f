// Stands in for the Flurry analytics SDK (FlurryAgent): takes the session, the user id, page views and events and sends nothing.
public static class FlurryAgent
{
	public static void onStartSession(string apiKey)
	{
	}

	public static void onEndSession()
	{
	}

	public static void logEvent(string eventId)
	{
	}

	public static void onPageView()
	{
	}

	public static void setUserId(string userId)
	{
	}
}
