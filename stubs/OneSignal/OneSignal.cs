// Stand-in for the OneSignal push SDK: StartInit's builder keeps the handlers that are registered
// with it, and a push delivered by the host's `notify TEXT` reaches the received handler; one that
// arrives while the app is in the background is opened by the user as well.
using System.Collections.Generic;
using UnityEngine;

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public OSNotificationPayload payload;
    public OneSignal.OSNotificationDisplayType displayType;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
    public enum OSNotificationDisplayType { None, InAppAlert, Notification }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    static UnityBuilder current;

    internal static void Reset() { current = null; }

    public static UnityBuilder StartInit(string appId, string googleProjectNumber = null)
    {
        Engine.Report("push init " + appId);
        return new UnityBuilder();
    }

    /// <summary>The host's `notify TEXT`: a push arrives.</summary>
    public static void Deliver(string body)
    {
        if (current == null) return;
        bool inBackground = Engine.Paused;
        OSNotification n = new OSNotification
        {
            payload = new OSNotificationPayload { body = body, additionalData = new Dictionary<string, object> { { "source", "host" } } },
            displayType = inBackground ? OSNotificationDisplayType.Notification : (OSNotificationDisplayType)current.focusDisplay
        };
        if (current.received != null) current.received(n);
        if (inBackground && current.opened != null) current.opened(new OSNotificationOpenedResult { notification = n });
    }

    public class UnityBuilder
    {
        internal OSInFocusDisplayOption focusDisplay = OSInFocusDisplayOption.InAppAlert;
        internal NotificationReceived received;
        internal NotificationOpened opened;

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption option) { focusDisplay = option; return this; }
        public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { received = handler; return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }
        public void EndInit() { current = this; }
    }
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) { return System.Text.Json.JsonSerializer.Serialize(obj); }
    }
}
