// Stand-in for the Fyber ad network SDK (FyberPlugin) behind the game's AdManager: an ad of any
// kind is available unless the host says `ads off`; a shown ad ends at once, as watched to the end.
namespace FyberPlugin
{
    public enum AdStatus { OK, Error }

    public static class AdNetwork
    {
        /// <summary>Set by the host's `ads on` / `ads off`.</summary>
        public static bool HasAds = true;

        internal static void Reset() { HasAds = true; }

        /// <summary>Shows an ad of the kind; false (nothing shown) when none is available.</summary>
        public static bool Show(string kind, string placementId)
        {
            if (!HasAds) return false;
            UnityEngine.Engine.Report("ad " + kind + " " + placementId + " shown");
            return true;
        }
    }
}
