// Stand-in for the Chartboost, AdBuddiz and StartApp ad SDKs: no ad network, so every cache, load and show answers "no ad" on the next frame.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        Internal,
        InternetUnavailable,
        NoAdFound
    }

    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class Chartboost
    {
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;

        public static void cacheInterstitial(CBLocation location)
        {
            FailInterstitial(location);
        }

        // Showing an interstitial that is not cached makes the SDK load one first, which fails here too.
        public static void showInterstitial(CBLocation location)
        {
            FailInterstitial(location);
        }

        // More-apps pages have no callback the game listens to: with no network nothing happens.
        public static void cacheMoreApps(CBLocation location)
        {
        }

        public static void showMoreApps(CBLocation location)
        {
        }

        public static bool isImpressionVisible()
        {
            return false;
        }

        private static void FailInterstitial(CBLocation location)
        {
            Engine.Post(() => didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound));
        }
    }
}

namespace StartApp
{
    public static class StartAppWrapper
    {
        public interface AdEventListener
        {
            void onReceiveAd();
            void onFailedToReceiveAd();
        }

        public interface AdDisplayListener
        {
            void adHidden();
            void adDisplayed();
            void adClicked();
        }

        public static void loadAd(AdEventListener listener)
        {
            Engine.Post(() => listener.onFailedToReceiveAd());
        }

        // No ad was received, so nothing is displayed and the display listener is never called.
        public static bool showAd(AdDisplayListener listener)
        {
            return false;
        }
    }
}

public static class AdBuddizBinding
{
    public static void SetAndroidPublisherKey(string key)
    {
    }

    public static void SetIOSPublisherKey(string key)
    {
    }

    public static void CacheAds()
    {
    }

    public static bool IsReadyToShowAd()
    {
        return false;
    }

    public static void ShowAd()
    {
        Engine.Post(() => AdBuddizManager.RaiseFailToShowAd("NO_MORE_AVAILABLE_ADS"));
    }
}

public static class AdBuddizManager
{
    public static event Action<string> didFailToShowAd;
    public static event Action didShowAd;
    public static event Action didClick;
    public static event Action didHideAd;

    internal static void RaiseFailToShowAd(string error)
    {
        didFailToShowAd?.Invoke(error);
    }
}
