using System.Collections;
using UnityEngine;
using FyberPlugin;

/// <summary>
/// Shows interstitial, rewarded and banner ads through the ad network and reports each result
/// through its static events, one frame after the ad is shown, when it closes.
/// </summary>
public class AdManager : MonoBehaviour
{
    public enum RewardedVideoResult
    {
        CLOSE_FINISHED, CLOSE_ABORTED, ERROR
    }

    public delegate void InterstitialAdResult(string placementId, AdStatus status);
    public delegate void RewardedAdResult(string placementId, AdStatus status, RewardedVideoResult result);
    public delegate void AdEvent();

    public static event InterstitialAdResult OnInterstitialAdResult;
    public static event RewardedAdResult OnRewardedAdResult;
    public static event AdEvent OnRewardedAdRemoved;
    public static event AdEvent OnBannerShow;

    public static AdManager Instance;

    public string interstitialPlacementId;
    public string rewardedPlacementId;
    public string bannerPlacementId;

    // A run shorter than this many seconds ends without an interstitial.
    public float minPlayTimeForInterstitial;

    public bool IsShowingBanner { get; private set; }

    bool rewardedAdLoaded;
    bool bannerRequested;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);
    }

    void Start()
    {
        RequestRewardedAd(null);
        bannerRequested = true;
    }

    void Update()
    {
        // A loaded rewarded ad that the network takes back is reported once; once the network
        // has ads again, one is requested again, as the ad SDK reloads.
        if (rewardedAdLoaded && !AdNetwork.HasAds)
        {
            rewardedAdLoaded = false;
            if (OnRewardedAdRemoved != null)
                OnRewardedAdRemoved();
        }
        else if (!rewardedAdLoaded && AdNetwork.HasAds)
            RequestRewardedAd(null);

        // The banner is shown at the bottom of the portrait screen only.
        if (bannerRequested && !IsShowingBanner && (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            && AdNetwork.Show("banner", bannerPlacementId))
        {
            IsShowingBanner = true;
            if (OnBannerShow != null)
                OnBannerShow();
        }
    }

    public bool IsRewardedAdLoaded()
    {
        return rewardedAdLoaded && AdNetwork.HasAds;
    }

    public bool CanShowRewardedAd()
    {
        return IsRewardedAdLoaded();
    }

    public void RequestRewardedAd(System.Action<bool> callback)
    {
        rewardedAdLoaded = AdNetwork.HasAds;
        if (callback != null)
            callback(rewardedAdLoaded);
    }

    public void ShowRewardedAd()
    {
        StartCoroutine(ShowRewarded());
    }

    /// <summary>
    /// Same as ShowRewardedAd, for ads that the player asks for outside the revive flow.
    /// </summary>
    public void ShowOutOfFlowRewardedAd()
    {
        StartCoroutine(ShowRewarded());
    }

    IEnumerator ShowRewarded()
    {
        bool shown = AdNetwork.Show("rewarded", rewardedPlacementId);
        rewardedAdLoaded = false;
        yield return null;
        if (OnRewardedAdResult != null)
        {
            if (shown)
                OnRewardedAdResult(rewardedPlacementId, AdStatus.OK, RewardedVideoResult.CLOSE_FINISHED);
            else
                OnRewardedAdResult(rewardedPlacementId, AdStatus.Error, RewardedVideoResult.ERROR);
        }
        RequestRewardedAd(null);
    }

    public bool CanShowInterstitialAd(float playTime)
    {
        return playTime >= minPlayTimeForInterstitial && AdNetwork.HasAds;
    }

    public void ShowInterstitialAd()
    {
        StartCoroutine(ShowInterstitial());
    }

    IEnumerator ShowInterstitial()
    {
        bool shown = AdNetwork.Show("interstitial", interstitialPlacementId);
        yield return null;
        if (OnInterstitialAdResult != null)
            OnInterstitialAdResult(interstitialPlacementId, shown ? AdStatus.OK : AdStatus.Error);
    }
}
