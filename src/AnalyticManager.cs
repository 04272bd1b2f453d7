using GameAnalyticsSDK;

/// <summary>
/// Sends the game's design events to GameAnalytics, which GameManager.Awake initialises.
/// </summary>
public static class AnalyticManager
{
    public static void SendEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void SendEvent(string eventName, float eventValue)
    {
        GameAnalytics.NewDesignEvent(eventName, eventValue);
    }
}
