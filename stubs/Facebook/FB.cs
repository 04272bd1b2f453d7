// Stand-in for the Facebook SDK (Facebook.Unity): Init completes at once, app activation and
// logged events are reported, and app-link lookups answer with AppLinkUrl (none unless set).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult { }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
    }

    class AppLinkResult : IAppLinkResult
    {
        public string Url { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>The link the app was opened with, if any.</summary>
        public static string AppLinkUrl;

        internal static void Reset() { IsInitialized = false; AppLinkUrl = null; }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            Engine.Report("facebook init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Engine.Report("facebook activate app"); }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) { callback(new AppLinkResult { Url = AppLinkUrl }); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Engine.Report("facebook event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : ""));
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback) { callback(new AppLinkResult { Url = AppLinkUrl }); }
        }
    }
}
