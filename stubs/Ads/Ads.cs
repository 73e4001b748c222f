// Stand-in for the ad networks' SDKs (UnityEngine.Advertisements, AdColony, ChartboostSDK): no ad
// is ever available or shown; an interstitial fails to load at once. Each request prints a line.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Initialize(string gameId)
        {
            Debug.Log("Unity Ads: would initialize game " + gameId);
        }

        public static bool IsReady()
        {
            Debug.Log("Unity Ads: no ad is ready");
            return false;
        }

        public static bool IsReady(string placementId)
        {
            Debug.Log("Unity Ads: no ad is ready at " + placementId);
            return false;
        }

        /// <summary>
        /// Shows nothing, where Unity Ads shows an ad at the default placement.
        /// </summary>
        public static void Show()
        {
        }

        /// <summary>
        /// Calls the callback with Failed before returning and shows nothing; Unity Ads shows the
        /// ad and reports Finished, Skipped or Failed once it closes.
        /// </summary>
        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(ShowResult.Failed);
            }
        }
    }
}

public static class AdColony
{
    // success, currency name, amount.
    public static Action<bool, string, int> OnV4VCResult;

    public static void Configure(string appVersion, string appId, string[] zoneIds)
    {
        Debug.Log("AdColony: would configure app " + appId + " with zones " + string.Join(", ", zoneIds));
    }

    public static bool IsVideoAvailable(string zoneId)
    {
        Debug.Log("AdColony: no video is ready in zone " + zoneId);
        return false;
    }

    public static void ShowVideoAd(string zoneId)
    {
    }

    public static bool IsV4VCAvailable(string zoneId)
    {
        return false;
    }

    public static void OfferV4VC(bool showPopup, string zoneId)
    {
    }
}

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation MainMenu = new CBLocation("Main Menu");

        private string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum CBImpressionError
    {
        NoAdFound
    }

#pragma warning disable 67
    public static class Chartboost
    {
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log("Chartboost: no interstitial found at " + location);
            if (didFailToLoadInterstitial != null)
            {
                didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
            }
        }

        public static void cacheMoreApps(CBLocation location)
        {
            Debug.Log("Chartboost: would cache the more-apps page at " + location);
        }

        public static void showMoreApps(CBLocation location)
        {
            Debug.Log("Chartboost: would show the more-apps page at " + location);
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return false;
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
        }

        public static void showRewardedVideo(CBLocation location)
        {
        }
    }
#pragma warning restore 67
}
