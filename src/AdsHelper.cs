/*
 * Handle Unity and Admob Ads all in one place
 * 
 */


using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;


/// <summary>
/// Picks between Unity Ads and AdMob for both plain and rewarded ads, always trying Unity Ads first
/// and falling back to an AdMob ad that has already loaded. AdMob ads are requested ahead of time,
/// and the refresh flags stop a new request until the last ad has been closed.
/// </summary>
public class AdsHelper
{
    /// <summary>
    /// Created lazily by GetSingleton, which also picks the ad unit IDs and starts the first AdMob
    /// loads.
    /// </summary>
    public static AdsHelper singleton;
    static string admobInterstitialId = "unused";
    static string admobRewardedId = "unused";

    System.Action _rewardedAdsCallback;

    /// <summary>
    /// Both flags start true so the first Load call sends a request; each Load call clears its
    /// flag, and only the matching closed handler sets it back.
    /// </summary>
    bool admobInterstitialRefreshNeeded = true;
    bool admobRewardedRefreshNeeded = true;

    bool rewardBasedEventHandlersSet = false;

    /// <summary>
    /// Set only by the AdMob rewarded path, which never calls the callback passed to
    /// ShowRewardedAds; reward completion there shows up only through this static flag.
    /// </summary>
    public static bool completedAdmobRewarded = false;
    InterstitialAd interstitial;

	//Singleton Pattern
    public static AdsHelper GetSingleton()
    {
        if (singleton == null)
        {
            // A bundle identifier containing "amazon" selects the Amazon ad unit IDs; every other
            // build uses the Android IDs.
            if (Application.identifier.Contains("amazon"))
            {
                admobInterstitialId = GameConfig.AmazonAdmobInterstitialID;
                admobRewardedId = GameConfig.AmazonAdmobRewardedID;
            }
            else
            {
                admobInterstitialId = GameConfig.AndroidAdmobInterstitialID;
                admobRewardedId = GameConfig.AndroidAdmobRewardedID;
            }

            singleton = new AdsHelper();

            //Force a load so rewarded works with Admob
            singleton.LoadRewardedIfNeeded();
            singleton.LoadInterstitialIfNeeded();
        }

        return singleton;
    }

    public void LoadRewardedIfNeeded()
    {
        // The flag is set to true again only once HandleRewardBasedVideoClosed is subscribed,
        // which happens the first time ShowRewardedAds takes the AdMob path.
        if (admobRewardedRefreshNeeded && !RewardBasedVideoAd.Instance.IsLoaded())
        {
            admobRewardedRefreshNeeded = false;

            AdRequest request = new AdRequest.Builder()
                .AddTestDevice("SIMULATOR")
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();

            RewardBasedVideoAd.Instance.LoadAd(request, admobRewardedId);
        }
    }

    public void LoadInterstitialIfNeeded()
    {
        if (admobInterstitialRefreshNeeded)
        {
            admobInterstitialRefreshNeeded = false;

            // The old interstitial is destroyed before its replacement is built, so at most one is
            // held; a new one is built only after HandleOnAdClosed has set the flag again.
            if (interstitial != null)
            {
                interstitial.Destroy();
            }

            interstitial = new InterstitialAd(admobInterstitialId);

            interstitial.OnAdClosed += HandleOnAdClosed;

            AdRequest request = new AdRequest.Builder()
                .AddTestDevice("SIMULATOR")
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();


            interstitial.LoadAd(request);
        }
    }

    public bool IsThereAnyAdsReady()
    {
        //Try Unity Ads
        if (Advertisement.isSupported && Advertisement.IsReady())
		{
			return true;
		}

        if (interstitial != null && interstitial.IsLoaded())
        {
            return true;
        }

        return false;
    }

    public bool IsThereAnyRewardedAdsReady()
    {
        if (Advertisement.isSupported && Advertisement.IsReady("rewardedVideo"))
        {
            return true;
        }

        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same order as IsThereAnyAdsReady and returns false without showing anything when
    /// neither source is ready.
    /// </summary>
    public bool ShowAds()
    {
        //Try Unity Ads
        if (Advertisement.isSupported && Advertisement.IsReady())
		{
			Advertisement.Show();
            return true;
		}

        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
            return true;
        }

        return false;
    }

    public bool ShowRewardedAds(System.Action rewardedAdsCallback)
    {
        //Try Unity Ads
        if (Advertisement.isSupported && Advertisement.IsReady("rewardedVideo"))
        {
            // The callback is stored only on the Unity path, and HandleShowResult consumes it.
            _rewardedAdsCallback = rewardedAdsCallback;
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
            return true;
        }

        if (RewardBasedVideoAd.Instance.IsLoaded())
        {
            //Hook handler for results
            if (!rewardBasedEventHandlersSet)
            {
                RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;
                ad.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
                ad.OnAdClosed += this.HandleRewardBasedVideoClosed;
                rewardBasedEventHandlersSet = true;
            }

            RewardBasedVideoAd.Instance.Show();

            return true;
        }

        return false;
    }


    public bool IsThereAnyAdsSupport()
    {
        // This reports that a network exists, not that an ad is loaded: it is true once an
        // interstitial object has been built, even if that interstitial failed to load.
        return Advertisement.isSupported || (interstitial != null && RewardBasedVideoAd.Instance != null);
    }

    /// <summary>
    /// The ShowResult value is not checked, so the callback runs once for any result Unity reports,
    /// and clearing it means a second result does nothing.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (_rewardedAdsCallback != null)
        {
            _rewardedAdsCallback();

            //Null callback to prevent multiple calls
            _rewardedAdsCallback = null;
        }
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        admobInterstitialRefreshNeeded = true;
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        admobRewardedRefreshNeeded = true;
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        completedAdmobRewarded = true;
    }
}
