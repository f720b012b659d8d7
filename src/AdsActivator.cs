/*
 * Drives three ad networks for the game. InitAdsFramework caches a Chartboost interstitial and the
 * Chartboost more-apps page, starts the first StartApp load, and sets up AdBuddiz only when the
 * debug switch has not disabled ads. The display methods show ads from the network asked for, and
 * DisplayGameOverAd alternates between StartApp and AdBuddiz. Handlers added in OnEnable and
 * removed in OnDisable report each network callback to Analytics. The StartApp load callbacks keep
 * startAppReady in step with whether the last load succeeded.
 */
using System;
using UnityEngine;
using ChartboostSDK;
using StartApp;

/// <summary>
/// Implements the StartApp listener interfaces so this instance can be passed to
/// StartAppWrapper.loadAd and showAd, which then call back onReceiveAd, onFailedToReceiveAd and the
/// display callbacks.
/// </summary>
public class AdsActivator : MonoBehaviour, StartApp.StartAppWrapper.AdEventListener, StartApp.StartAppWrapper.AdDisplayListener
{
    public static string AdBuddizKeyAndroid = "ADBUDDIZ_ANDROID_PUBLISHER_KEY";
    public static string AdBuddizKeyApple = "ADBUDDIZ_IOS_PUBLISHER_KEY";
	
	/// <summary>
	/// Set only by InitAdsFramework, and only when ads are not disabled; while it is false
	/// DisplayAdBuddizAd logs a warning instead of showing.
	/// </summary>
	private bool initiated = false;
    /// <summary>
    /// Starts true, so the first game-over ad goes to StartApp before any load callback arrives;
    /// the StartApp load callbacks flip it.
    /// </summary>
    private bool startAppReady = true;
	/// <summary>
	/// The network DisplayGameOverAd prefers next; it starts at StartApp and swaps after every
	/// game-over ad.
	/// </summary>
	private GameOverAdsFrameworkType nextGameOverAdType = GameOverAdsFrameworkType.StartApp;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// The Chartboost caching and the StartApp load run even when ads are disabled; only the
	/// AdBuddiz setup and the initiated flag depend on the debug switch.
	/// </summary>
	public void InitAdsFramework() {
		Chartboost.cacheInterstitial(CBLocation.Default);
        Chartboost.cacheMoreApps(CBLocation.Default);
		
        StartAppWrapper.loadAd((StartApp.StartAppWrapper.AdEventListener)this);
		
		if(!TASingleton<DebugManager>.Instance.disableAds) {
			AdBuddizBinding.SetAndroidPublisherKey (AdBuddizKeyAndroid);
			AdBuddizBinding.SetIOSPublisherKey (AdBuddizKeyApple);
			AdBuddizBinding.CacheAds ();
			initiated = true;
		}
	}
	
	
	public void DisplayChartboostAd() {
        Chartboost.showInterstitial(CBLocation.Default);
	}

    public void DisplayMainMenuAd() {
        DisplayChartboostAd();
    }

    /// <summary>
    /// True while a Chartboost impression is on screen, which covers the interstitial shown by
    /// DisplayMainMenuAd.
    /// </summary>
    public bool IsMainMenuAdShowing() {
        return Chartboost.isImpressionVisible();
    }

    public void DisplayStartAppAd() {
        StartAppWrapper.showAd((StartApp.StartAppWrapper.AdDisplayListener)this);
        // Queues the next StartApp load right after showing, so a load callback can update
        // startAppReady before the next game-over ad is chosen.
        StartAppWrapper.loadAd((StartApp.StartAppWrapper.AdEventListener)this);
    }
	
	public void DisplayMoreGames() {
        Chartboost.showMoreApps(CBLocation.Default);
	}

    /// <summary>
    /// Picks the preferred network, falls back when it is not ready, and then prefers the other one
    /// next time. Example: AdBuddiz is preferred but not ready, so StartApp is shown and AdBuddiz
    /// is preferred again next time. Or StartApp is preferred with startAppReady false, so AdBuddiz
    /// is tried and StartApp is preferred next.
    /// </summary>
    public void DisplayGameOverAd() {
		GameOverAdsFrameworkType gameOverAdType = GameOverAdsFrameworkType.StartApp;

		if(nextGameOverAdType == GameOverAdsFrameworkType.AdBuddiz) {
			if(AdBuddizBinding.IsReadyToShowAd()) {
				gameOverAdType = GameOverAdsFrameworkType.AdBuddiz;
			} else {
				gameOverAdType = GameOverAdsFrameworkType.StartApp;
			}
		} else if(nextGameOverAdType == GameOverAdsFrameworkType.StartApp) {
			if(startAppReady) {
				gameOverAdType = GameOverAdsFrameworkType.StartApp;
			} else {
				// AdBuddiz readiness is not checked on this fallback; DisplayAdBuddizAd checks it
				// and shows nothing when no ad is ready.
				gameOverAdType = GameOverAdsFrameworkType.AdBuddiz;
			}
		}

		// gameOverAdType holds a single value, so at most one of these two branches runs per call
		// and the preference swaps exactly once.
		if(gameOverAdType == GameOverAdsFrameworkType.AdBuddiz) {
			this.DisplayAdBuddizAd();
			nextGameOverAdType = GameOverAdsFrameworkType.StartApp;
		}

        if (gameOverAdType == GameOverAdsFrameworkType.StartApp) {
            this.DisplayStartAppAd();
			nextGameOverAdType = GameOverAdsFrameworkType.AdBuddiz;
        }
    }

    /// <summary>
    /// Analytics records a display only when an AdBuddiz ad is actually shown. Calling before
    /// InitAdsFramework, or with ads disabled, only logs a warning and reports a framework problem.
    /// </summary>
    public void DisplayAdBuddizAd() {
		if(initiated) {
			bool ready = AdBuddizBinding.IsReadyToShowAd ();
			if (ready)
			{
                Analytics.DisplayAd();
				AdBuddizBinding.ShowAd ();        
            }
		} else {
            Debug.LogWarning("AdBuddizBinding DisplayAd not executed since InitAdsFramework has not been done");
            Analytics.AdFrameworkProblem();
		}
	}
	
    /// <summary>
    /// These events are static, so each handler added here has a matching removal in OnDisable;
    /// without it the events would keep calling this component after it was disabled or destroyed.
    /// </summary>
    void OnEnable() {
		// AdBuddiz delegates
		AdBuddizManager.didFailToShowAd+=ABDidFailToShowAd;
		AdBuddizManager.didShowAd+=ABDidShowAd;
		AdBuddizManager.didClick+=ABDidClick;
		AdBuddizManager.didHideAd+=ABDidHideAd;
        
        // Chartboost delegates
        Chartboost.didFailToLoadInterstitial += CBDidFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += CBDidDismissInterstitial;
        Chartboost.didCloseInterstitial += CBDidCloseInterstitial;
        Chartboost.didClickInterstitial += CBDidClickInterstitial;
        Chartboost.didCacheInterstitial += CBDidCacheInterstitial;
        Chartboost.didDisplayInterstitial += CBDidDisplayInterstitial;
	}

	void OnDisable() {
        // AdBuddiz delegates
		AdBuddizManager.didFailToShowAd-=ABDidFailToShowAd;
		AdBuddizManager.didShowAd-=ABDidShowAd;
		AdBuddizManager.didClick-=ABDidClick;
		AdBuddizManager.didHideAd-=ABDidHideAd;
        
        // Chartboost delegates
        Chartboost.didFailToLoadInterstitial -= CBDidFailToLoadInterstitial;
        Chartboost.didDismissInterstitial -= CBDidDismissInterstitial;
        Chartboost.didCloseInterstitial -= CBDidCloseInterstitial;
        Chartboost.didClickInterstitial -= CBDidClickInterstitial;
        Chartboost.didCacheInterstitial -= CBDidCacheInterstitial;
        Chartboost.didDisplayInterstitial -= CBDidDisplayInterstitial;
	}

	// AdBuddiz delegates

	void ABDidFailToShowAd(string adBuddizError) {
        Analytics.AdEvent("AdBuddiz", "DidFailToShowAd");
	}

	void ABDidShowAd() {
        Analytics.AdEvent("AdBuddiz", "DidShowAd");
	}

	void ABDidClick() {
        Analytics.AdEvent("AdBuddiz", "DidClick");
	}

	void ABDidHideAd() {
        Analytics.AdEvent("AdBuddiz", "DidHideAd");
	}
	
	// Chartboost delegates
	
    void CBDidFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
        Analytics.AdEvent("Chartboost", "CBDidFailToLoadInterstitial");
    }

    /// <summary>
    /// Besides logging, this refills the Chartboost cache, so DisplayChartboostAd has a fresh
    /// interstitial after the one cached in InitAdsFramework has been dismissed.
    /// </summary>
    void CBDidDismissInterstitial(CBLocation location) {
        Analytics.AdEvent("Chartboost", "CBDidDismissInterstitial");

        // I immediately cache another one for use later
        Chartboost.cacheInterstitial(CBLocation.Default);
    }

    void CBDidCloseInterstitial(CBLocation location) {
        Analytics.AdEvent("Chartboost", "CBDidCloseInterstitial");
    }

    void CBDidClickInterstitial(CBLocation location) {
        Analytics.AdEvent("Chartboost", "CBDidClickInterstitial");
    }

    void CBDidCacheInterstitial(CBLocation location) {
        Analytics.AdEvent("Chartboost", "CBDidCacheInterstitial");
    }

    void CBDidDisplayInterstitial(CBLocation location) {
        Analytics.AdEvent("Chartboost", "CBDidDisplayInterstitial");
    }
	
	// StartApp delegates
	
	public void onReceiveAd() {
        // A successful StartApp load lets the next StartApp turn of DisplayGameOverAd show
        // StartApp.
        startAppReady = true;
        Analytics.AdEvent("StartApp", "onReceiveAd");
	}


	public void onFailedToReceiveAd() {
        // A failed load sends the next StartApp turn of DisplayGameOverAd to AdBuddiz instead.
        startAppReady = false;
        Analytics.AdEvent("StartApp", "onFailedToReceiveAd");
	}
	
	public void adHidden() {
        Analytics.AdEvent("StartApp", "adHidden");
	}

	public void adDisplayed() {
        Analytics.AdEvent("StartApp", "adDisplayed");
	}

	public void adClicked() {
        Analytics.AdEvent("StartApp", "adClicked");
    }

    /// <summary>
    /// Does the same as onReceiveAd and onFailedToReceiveAd below: updates startAppReady from the
    /// load outcome and logs the event.
    /// </summary>
    private void didLoadAd() {
        startAppReady = true;
        Analytics.AdEvent("StartApp", "didLoadAd");
    }

    private void failedLoadAd(String Error) {
        startAppReady = false;
        Analytics.AdEvent("StartApp", "failedLoadAd");
    }

    private void didShowAd() {
        Analytics.AdEvent("StartApp", "didShowAd");
    }

    private void failedShowAd(String Error) {
        Analytics.AdEvent("StartApp", "failedShowAd");
    }

    private void didCloseAd() {
        Analytics.AdEvent("StartApp", "didCloseAd");
    }
}
