/*
 * Wraps the Google Mobile Ads plugin for interstitial, banner and rewarded video ads, and survives
 * scene loads with the last-awoken instance exposed through Instance. Start initializes the SDK
 * and preloads an interstitial; the ShowInterstitial overloads show it if it is loaded and
 * otherwise report completion immediately. On close, completion is reported through the
 * KEY_GOOGLE_AD_FINISHED event and, for the callback overload, a one-shot callback. Banners are
 * created once and afterwards only shown or destroyed, gated by GameManager flags. Most handlers
 * only log.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using ValmeVia.Framework;

public class GoogleAdsManager : MonoBehaviour
{
    private RewardBasedVideoAd rewardBasedVideo;
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private static GoogleAdsManager _instance;
    /// <summary>
    /// One-shot callback stored by ShowInterstitial(Action) and cleared once it has been invoked.
    /// </summary>
    private Action onFinished;


	void Awake()
	{
		_instance = this;
		// Keeps the ad objects and their handlers alive across scene changes.
		DontDestroyOnLoad (gameObject);
	}
	public static GoogleAdsManager Instance
	{
		get
		{
			return _instance;
		}
	}

    public void Start()
    {
        string appId = "YOUR_ADMOB_APP_ID";
        appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);
        // Keeps the plugin's shared rewarded video object for RequestRewardedVideo and showAds.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Preloading here gives the first ShowInterstitial call a chance to find an ad already
        // loaded.
        RequestInterstitial();
    }

    public void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        // The previous interstitial is destroyed before being replaced, and handlers are attached
        // only to the new one.
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();            
        }
        this.interstitial = new InterstitialAd(adUnitId);
        this.interstitial.OnAdLoaded += HandleInterstitialLoaded;
        this.interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        this.interstitial.OnAdOpening += HandleInterstitialOpened;
        this.interstitial.OnAdClosed += HandleInterstitialClosed;
        this.interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        this.interstitial.LoadAd(this.CreateAdRequest());
    }

    public void ShowInterstitial()
    {
       
        // Must run after Start, since the interstitial field is null until RequestInterstitial has
        // run.
        print("ShowInterstitial  IsLoaded " + this.interstitial.IsLoaded());
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
        else
        {
            print("Interstitial is not ready yet");            
            // When nothing is loaded the finish event is sent at once, so listeners continue just
            // as they would after a closed ad.
            EventManager.S.dispatchEvent(ConstantSet.KEY_GOOGLE_AD_FINISHED,null);
        }
    }
    public void ShowInterstitial(Action _onFinished)
    {
       
        print("ShowInterstitial  IsLoaded " + this.interstitial.IsLoaded());
        // The callback must not be null: it is stored for HandleInterstitialClosed and is called
        // without a check in the not-loaded branch.
        onFinished = _onFinished;
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
        else
        {
            print("Interstitial is not ready yet");
            // This branch calls the callback but does not dispatch KEY_GOOGLE_AD_FINISHED, unlike
            // the overload without a callback.
            onFinished();
            onFinished = null;
        }
    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");        
        // The event is dispatched for both overloads; the stored callback runs at most once
        // because it is cleared right after.
        EventManager.S.dispatchEvent(ConstantSet.KEY_GOOGLE_AD_FINISHED, null);
        if (onFinished != null)
        {
            onFinished();
            onFinished = null;
        }
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }

   

    public void RemoveBanner()
    {
        // Nulling the field after destroying it lets the next RequestBanner build a fresh banner.
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
            bannerView = null;
        }
    }

    public void RequestBanner(int ad_page)
    {
        // No banner while the guide is active or after ads have been turned off, such as by the
        // no-ads purchase.
        if (GameManager.S.needGuide)
        {
            return;
        }

        if (!GameManager.S.needShowAds)
        {
            return;
        }

        string banner_id = string.Empty;
        // ad_page 0 selects the first unit id; any other value selects the second.
        if (ad_page == 0)
        {
            banner_id = "YOUR_BANNER_AD_UNIT_ID_0";
        }
        else
        {
            banner_id = "YOUR_BANNER_AD_UNIT_ID_1";
        }

        // The banner is built only once; later calls just show it and ignore ad_page until
        // RemoveBanner clears it.
        if (bannerView == null)
        {
            bannerView = new BannerView(banner_id, AdSize.Banner, AdPosition.Bottom);
            bannerView.OnAdLoaded += this.HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            bannerView.OnAdOpening += this.HandleOnAdOpened;
            bannerView.OnAdClosed += this.HandleOnAdClosed;
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }
        else
            bannerView.Show();
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleOnAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }

    public void RequestRewardedVideo()
    {
        string adUnitId = "--";
        AdRequest request = new AdRequest.Builder().Build();
        // When loading completes, HandleRewardBasedVideoLoaded shows the video immediately through
        // showAds.
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
        showAds();
    }

    void showAds()
    {
        // Show is only called on a loaded video; otherwise nothing happens.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }
    
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Only logs the reward type and amount; no reward is granted here.
        string type = args.Type;
        double amount = args.Amount;
        print("HandleRewardBasedVideoRewarded event received for "
                                      + amount.ToString() +
                                     " " + type);
    }


    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }
}
