/*
 * Keeps one ad controller alive across scenes. It picks the AdColony, Unity Ads and Chartboost ids
 * for the configured store, then decides when to show an ad and which one. Update counts down a
 * delay, and ShowAds only acts once that delay has run out. A successful show, or a Chartboost
 * display callback, restarts the delay with delayBetweenAds. Interstitial-style ads rotate through
 * the providers via curAdsId: the current one is tried first and the others are fallbacks.
 * Rewarded ads rotate separately via curAdsV4VCId, and that happens on every ShowAdsReward call.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;
using ChartboostSDK;

public class AdsManager : MonoBehaviour {
    public Market market;
	/// <summary>
	/// Set by the first instance to wake; later copies destroy themselves in Awake, so callers
	/// reach the surviving object through this.
	/// </summary>
	public static AdsManager Instance {
		get;
		private set;
	}
	/// <summary>
	/// Overwritten in Awake with Application.version and passed to AdColony.Configure in Start, so
	/// a value typed in the Inspector has no effect.
	/// </summary>
	public string bundleVersion;

	[Header("Google Play")]
	public string adcolonyAppId_GP;
	public string adcolonyZone_GP;
	public string adcolonyZoneV4VC_GP;

	[Header("Amazon")]
	public string adcolonyAppId_Amazon;
	public string adcolonyZone_Amazon;
	public string adcolonyZoneV4VC_Amazon;

	[Header("AppStore")]
	public string adcolonyAppId_AppStore;
	public string adcolonyZone_AppStore;
	public string adcolonyZoneV4VC_AppStore;

	[Header("Google Play")]
	[Space(5)]
	public string unityadsGameId_GP;
	public string unityadsZoneV4VC_GP;

	[Header("AppStore")]
	public string unityadsGameId_AppStore;
	public string unityadsZoneV4VC_AppStore;

	/// <summary>
	/// Provider tried first by ShowThreeAdsType. It is advanced by ResetAdsTimer and by three
	/// MainMenu load failures, and wraps from Chartboost back to AdColony.
	/// </summary>
	private Ads curAdsId;
	/// <summary>
	/// Provider tried first by ShowAdsReward; it is advanced after every call, whether or not a
	/// video started.
	/// </summary>
	private Ads curAdsV4VCId;

	/// <summary>
	/// Working ids are copied from the store-specific fields in Start; they stay null for an
	/// unmatched market, which skips AdColony setup.
	/// </summary>
	private string adcolonyAppId;
	private string adcolonyZone;
	private string adcolonyZoneV4VC;

	/// <summary>
	/// Left null on Amazon, where MarketUsingUnityAds is false, so Unity Ads is never initialised
	/// there.
	/// </summary>
	private string unityadsGameId;
	private string unityadsZoneV4VC;

	/// <summary>
	/// Gate for ShowAds: false while timeToShowAdsDelay counts down in Update, and true once it
	/// drops below zero.
	/// </summary>
	private bool itsTimeToShowAds;
	private float timeToShowAdsDelay;
	/// <summary>
	/// Counts MainMenu interstitial load failures; it returns to zero after the third failure and
	/// whenever ResetAdsTimer runs.
	/// </summary>
	private int fail;

	string pubLink = "https://play.google.com/store/apps/developer?id=Calbetor%20Games";

	[Space(5)]
	public bool adsInMainMenu;
	public bool adsInGarage;
	public bool adsInLoading;
	public bool adsAtPause;
	public bool adsAtMissionEnd;
	public bool adsInGame;

	/// <summary>
	/// Seconds ShowAds stays blocked after an ad. It is counted with Time.deltaTime, so the
	/// countdown stops while Time.timeScale is zero.
	/// </summary>
	public float delayBetweenAds;

	/// <summary>
	/// When set, Start loads levelName right after ad setup; this object survives the load through
	/// DontDestroyOnLoad.
	/// </summary>
	public bool autoLoadNextScene;
	public string levelName;

	void Awake() {
		// A second copy arriving with a reloaded scene removes itself, so only the first copy
		// keeps its ids, timer and rotation state.
		if (Instance != null) {
			DestroyImmediate(gameObject);
		} else {
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}

		bundleVersion = Application.version;
		print (bundleVersion);
	}

	/// <summary>
	/// Chartboost events are static, so handlers added here must be removed in OnDisable; otherwise
	/// a disabled or destroyed instance would still be invoked.
	/// </summary>
	void OnEnable() {
		// Listen to all impression-related events
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didDisplayInterstitial += didDisplayInterstitial;
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;

		// Listen to reward-related events
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
	}

	void OnDisable() {
		// Remove event handlers
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
	}

	// Use this for initialization
	void Start () {
		// AdColony reports rewarded-video results through this single static callback.
		AdColony.OnV4VCResult = OnV4VCResult;

		// Copies the Inspector ids for the chosen store; the Amazon case sets no Unity Ads ids.
		switch (market) {
		case Market.GooglePlay:
			adcolonyAppId = adcolonyAppId_GP;
			adcolonyZone = adcolonyZone_GP;
			adcolonyZoneV4VC = adcolonyZoneV4VC_GP;

			unityadsGameId = unityadsGameId_GP;
			unityadsZoneV4VC = unityadsZoneV4VC_GP;
			break;
		case Market.Amazon:
            adcolonyAppId = adcolonyAppId_Amazon;
            adcolonyZone = adcolonyZone_Amazon;
            adcolonyZoneV4VC = adcolonyZoneV4VC_Amazon;
            break;
		case Market.AppStore:
			adcolonyAppId = adcolonyAppId_AppStore;
			adcolonyZone = adcolonyZone_AppStore;
			adcolonyZoneV4VC = adcolonyZoneV4VC_AppStore;

			unityadsGameId = unityadsGameId_AppStore;
			unityadsZoneV4VC = unityadsZoneV4VC_AppStore;
			break;
		}

		// Unity Ads is initialised only on Google Play or the App Store, and only with a non-empty
		// game id.
		if (MarketUsingUnityAds()) {
			if (unityadsGameId != null && !unityadsGameId.Equals(string.Empty)) {
				Advertisement.Initialize(unityadsGameId);
			}
		}

        // Both AdColony zones are registered together, so ShowThreeAdsType and ShowAdsReward can
        // query either one.
        if (adcolonyAppId != null && !adcolonyAppId.Equals(string.Empty)) {
			AdColony.Configure (bundleVersion, adcolonyAppId, new string[]{ adcolonyZone, adcolonyZoneV4VC });
		}

		//FIRST TIME
		timeToShowAdsDelay = 12;

		if (autoLoadNextScene) {
			Application.LoadLevel (levelName);
		}
        // Caches the Chartboost more-apps page so that ShowMoreGames can open it on stores other
        // than Google Play.
        Chartboost.cacheMoreApps(CBLocation.Default);
	}

	// Update is called once per frame
	void Update () {
        // SHOW ADS by time
        if (!itsTimeToShowAds) {
			// Counts down from 12 s at startup, then from delayBetweenAds after each ad. For
			// example, with delayBetweenAds 20, ShowAds starts working again about 20 s after the
			// last ad.
			timeToShowAdsDelay -= Time.deltaTime;
			if (timeToShowAdsDelay < 0) {
				itsTimeToShowAds = true;
			}
		}
	}

	/// <summary>
	/// Does nothing until the delay has run out. MainMenu and Garage go through provider rotation.
	/// The other locations show a Chartboost interstitial at CBLocation.Default, whose display
	/// callback restarts the timer without rotating.
	/// </summary>
	public void ShowAds(Location loc) {
        Debug.Log("Showing AD at " + loc);
		if (itsTimeToShowAds) {
			switch (loc) {
			case Location.MainMenu:
				if (adsInMainMenu) {
					ShowThreeAdsType (); 
				}
				break;
			case Location.Garage:
                if (adsInGarage)
                {
                    ShowThreeAdsType();
                }
				break;
			case Location.Loading:
                
                if (adsInLoading)
                {
					Chartboost.showInterstitial (CBLocation.Default);
                }
				break;
			case Location.Pause:
                if (adsAtPause)
                {
					Chartboost.showInterstitial (CBLocation.Default);
                }
				break;
			case Location.MissionEnd:
                if (adsAtMissionEnd)
                {
					Chartboost.showInterstitial (CBLocation.Default);
                }
				break;
			case Location.InGame:
                if (adsInGame)
                {
					Chartboost.showInterstitial (CBLocation.Default);
                }
				break;
			}
		}
	}

	private void ShowThreeAdsType() {
		// Tries curAdsId's provider first, then falls back. For example, with curAdsId AdColony,
		// no AdColony video and Unity Ads ready, Unity Ads is shown and ResetAdsTimer moves
		// curAdsId to the next value.
		switch (curAdsId) {
		case Ads.AdColony:
            if (AdColony.IsVideoAvailable(adcolonyZone))
            {
                AdColony.ShowVideoAd(adcolonyZone);
                ResetAdsTimer();
			}
            else if (MarketUsingUnityAds() && Advertisement.IsReady())
            {
                Advertisement.Show();
                ResetAdsTimer();
			}
            else
            {
				// No timer reset happens here. The MainMenu location makes didDisplayInterstitial
				// rotate and restart the timer once the interstitial appears, or lets
				// didFailToLoadInterstitial count a failure.
				Chartboost.showInterstitial (CBLocation.MainMenu);
			}
			break;
		case Ads.UnityAds:
			if (MarketUsingUnityAds() && Advertisement.IsReady ()) {
				Advertisement.Show ();
				ResetAdsTimer ();
			} else if (AdColony.IsVideoAvailable(adcolonyZone)) {
				AdColony.ShowVideoAd(adcolonyZone);
				ResetAdsTimer();
			} else {
				Chartboost.showInterstitial (CBLocation.MainMenu);
			}
			break;
		case Ads.Chartboost:
			Chartboost.showInterstitial (CBLocation.MainMenu);
			break;
		}
	}

    /// <summary>
    /// On Google Play this opens the publisher page in a browser; other stores use the more-apps
    /// page cached in Start.
    /// </summary>
    public void ShowMoreGames()
    {
        if (market == Market.GooglePlay)
        {
            Application.OpenURL(pubLink);
        } else
        {
            Chartboost.showMoreApps(CBLocation.Default);
        }
    }

    /// <summary>
    /// Returns true when some provider started a rewarded video, and false when none had one ready.
    /// The reward arrives later through OnV4VCResult, HandleShowResult or didCompleteRewardedVideo.
    /// </summary>
    public bool ShowAdsReward() {
		bool success = false;

		switch (curAdsV4VCId) {
		case Ads.AdColony:
            if (AdColony.IsV4VCAvailable(adcolonyZoneV4VC))
            {
				success = true;
                AdColony.OfferV4VC(true, adcolonyZoneV4VC);
				// Keeps a Chartboost rewarded video cached, so it is available as the fallback on
				// a later call.
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
			}
            else if (MarketUsingUnityAds() && Advertisement.IsReady(unityadsZoneV4VC))
            {
				success = true;
                ShowOptions vcOptions = new ShowOptions ();
                vcOptions.resultCallback = HandleShowResult;
                Advertisement.Show (unityadsZoneV4VC, vcOptions);
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
			}
            else if (Chartboost.hasRewardedVideo(CBLocation.Default))
            {
				success = true;
				Chartboost.showRewardedVideo(CBLocation.Default);
			}
            else
            {
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
				success = false;
			}
			break;
		case Ads.UnityAds:
            if (MarketUsingUnityAds() && Advertisement.IsReady(unityadsZoneV4VC))
            {
				success = true;
                ShowOptions vcOptions = new ShowOptions ();
                vcOptions.resultCallback = HandleShowResult;
                Advertisement.Show (unityadsZoneV4VC, vcOptions);
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
			}
            else if (AdColony.IsV4VCAvailable(adcolonyZoneV4VC))
            {
				success = true;
                AdColony.OfferV4VC(true, adcolonyZoneV4VC);
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
			}
            else if (Chartboost.hasRewardedVideo(CBLocation.Default))
            {
				success = true;
				Chartboost.showRewardedVideo(CBLocation.Default);
			}
            else
            {
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
				success = false;
			}
			break;
		case Ads.Chartboost:
			if (Chartboost.hasRewardedVideo (CBLocation.Default)) {
				success = true;
				Chartboost.showRewardedVideo (CBLocation.Default);
			} else if (MarketUsingUnityAds() && Advertisement.IsReady(unityadsZoneV4VC)) {
				success = true;
                ShowOptions vcOptions = new ShowOptions ();
                vcOptions.resultCallback = HandleShowResult;
                Advertisement.Show (unityadsZoneV4VC, vcOptions);
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
			} else if (AdColony.IsV4VCAvailable(adcolonyZoneV4VC)) {
				success = true;
                AdColony.OfferV4VC(true, adcolonyZoneV4VC);
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
			} else {
				if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
					Chartboost.cacheRewardedVideo (CBLocation.Default);
				}
				success = false;
			}
			break;
		}

		// Rotation happens on every call, even a failed one; after Chartboost it wraps to
		// AdColony.
		curAdsV4VCId = curAdsV4VCId + 1;
		if (curAdsV4VCId > Ads.Chartboost) curAdsV4VCId = Ads.AdColony;

		return success;
	}

	private void RewardUser() {
		
	}

    /// <summary>
    /// The reward is granted only when AdColony reports success; name and amount are ignored.
    /// </summary>
    private void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
			RewardUser();
        }
    }

	// Called when an interstitial has been dismissed.
	void didCloseInterstitial(CBLocation location) {
		WaitAds (false);
	}
	
	// Called when an impression is recorded for an interstitial.
	void didDisplayInterstitial(CBLocation location) {
		// Interstitials from ShowThreeAdsType use MainMenu, so they rotate the provider and clear
		// the failure count; other locations only restart the delay.
		WaitAds (true);
        if (location == CBLocation.MainMenu)
        {
            ResetAdsTimer();
        } else
        {
            itsTimeToShowAds = false;
            timeToShowAdsDelay = delayBetweenAds;
        }
    }
	
	// Called when an interstitial has been clicked.
	void didClickInterstitial(CBLocation location) {
		WaitAds (false);
	}
	
	// Called when a rewarded video has been completed.
	void didCompleteRewardedVideo(CBLocation location, int reward) {
		RewardUser ();
	}

	// Called when an interstitial for the given location failed to load.
	void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
		// Only MainMenu failures count. Three of them move curAdsId to the next provider, as a
		// successful show would, but leave the timer alone.
		if (location == CBLocation.MainMenu) {
			fail++;
			if (fail == 3) {
				fail = 0;
				
				curAdsId = curAdsId + 1;
				if (curAdsId > Ads.Chartboost) curAdsId = Ads.AdColony;
			}
		}
    }
	
	void WaitAds(bool wait) {
	}

	/// <summary>
	/// Runs after an ad shown through rotation, or after a MainMenu interstitial appears. It
	/// advances curAdsId, blocks ShowAds for delayBetweenAds seconds and clears the failure count.
	/// </summary>
	void ResetAdsTimer() {
		curAdsId = curAdsId + 1;
		if (curAdsId > Ads.Chartboost) curAdsId = Ads.AdColony;
			
		itsTimeToShowAds = false;
		timeToShowAdsDelay = delayBetweenAds;
		fail = 0;
	}

    /// <summary>
    /// Amazon builds have no Unity Ads ids, so every Unity Ads branch checks this first.
    /// </summary>
    private bool MarketUsingUnityAds()
    {
        if (market == Market.GooglePlay || market == Market.AppStore)
            return true;

        return false;
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a fully watched Unity Ads video grants the reward; a skipped or failed show just
        // logs.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
				RewardUser ();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
