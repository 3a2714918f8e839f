// Stands in for the Flurry analytics SDK (FlurryAgent): keeps the session, the user id, page views and logged events in memory instead of sending them.
using System.Collections.Generic;

public static class FlurryAgent
{
	static readonly List<string> s_Events = new List<string>();

	public static string ApiKey { get; private set; }
	public static bool InSession { get; private set; }
	public static string UserId { get; private set; }
	public static int PageViews { get; private set; }
	public static IList<string> Events { get { return s_Events.AsReadOnly(); } }

	public static void onStartSession(string apiKey)
	{
		ApiKey = apiKey;
		InSession = true;
	}

	public static void onEndSession()
	{
		InSession = false;
	}

	public static void logEvent(string eventId)
	{
		s_Events.Add(eventId);
	}

	public static void onPageView()
	{
		PageViews++;
	}

	public static void setUserId(string userId)
	{
		UserId = userId;
	}
}
