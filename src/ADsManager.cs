/*
 * Drives the Google Mobile Ads rewarded video, interstitial and top banner for the game, turning
 * ad callbacks into flags that coroutines poll each frame. Start calls Initialize, which hooks the
 * rewarded events and requests a rewarded and an interstitial ad; both are requested again after
 * they close or fail to load. ShowRewardAD and ShowInterstitialAd reset their flags and start a
 * coroutine that shows the ad, waits for the open and close events, then calls the caller back.
 * InitializeBannerAd separately builds a banner and waits up to ten seconds for it to load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

public class ADsManager : MonoBehaviour
{
    public const string test_banner_id = "ca-app-pub-3940256099942544/6300978111";
    public const string test_rewardbased_id = "ca-app-pub-3940256099942544/5224354917";
    public const string test_interstitial_id = "ca-app-pub-3940256099942544/1033173712";

    public const string android_banner_id = "ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_UNIT_ID";
    public const string android_interstitial_id = "ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_UNIT_ID";
    public const string android_rewardbased_id = "ca-app-pub-XXXXXXXXXXXXXXXX/REWARDED_UNIT_ID";

    /// <summary>
    /// Set by the current banner's loaded handler; once true, InitializeBannerAd returns at once
    /// without building another banner.
    /// </summary>
    public bool IsBannerLoaded;

    private Broadcaster.MIC onLoadBanner = new Broadcaster.MIC();
    private static float minADPrepareTime = 4f;
    /// <summary>
    /// Set by the banner's failed-load handler to end InitializeBannerAd's wait early; cleared
    /// before each new banner request.
    /// </summary>
    public bool IsBannerFailedtoLoad;

    public bool IsRegistedCallBack;

    private List<string> TestDeviceList = new List<string>();

    private DateTime lastRequestedTimeRewardAD;
    /// <summary>
    /// RequestInterstitialAd compares against this to keep interstitial requests at least 7 seconds
    /// apart.
    /// </summary>
    private DateTime lastRequestedTimeInterstitialAD;
    private RewardBasedVideoAd rewardBasedAd;
    private InterstitialAd interstitialAd;

    private BannerView banner;

    public BannerView Banner { get { return banner; } }

    public Broadcaster OnLoadBanner { get { return onLoadBanner.Broadcaster; } }

    /// <summary>
    /// Static count of rewarded-ad load failures, kept between 0 and 12: each failure adds one and
    /// each successful load takes one off. ShowRewardBasedAd reads it to choose between waiting,
    /// code 2 and code 4.
    /// </summary>
    private static int loadFailCount = 0;

    private bool bannerADInitialized = false;
    private bool ADInitialized = false;

    private bool isInTest = false;

    public bool IsBannerInitialized
    {
        get { return this.bannerADInitialized; }
    }

    /// <summary>
    /// Reads whichever InterstitialAd RequestInterstitialAd created last; that object is replaced
    /// after each close or failed load.
    /// </summary>
    public bool IsInterstitialADLoaded
    {
        get { return interstitialAd.IsLoaded(); }
    }

    public ADsManager()
    {
        TestDeviceList.Add("758c76d17888003c");
        TestDeviceList.Add("601132299e80bca6");
        TestDeviceList.Add("cd51105bcc2e192b");
        TestDeviceList.Add("4b8bdfb997151a1f");
        TestDeviceList.Add("a2d919d8dbd985c3");
    }

    /// <summary>
    /// The ADInitialized guard keeps these handlers from being added twice to the shared
    /// RewardBasedVideoAd instance, which would run each handler twice per event.
    /// </summary>
    public void Initialize()
    {
        if (ADInitialized)
            return;

        rewardBasedAd = RewardBasedVideoAd.Instance;
        rewardBasedAd.OnAdRewarded += HandleRewardBasedAdRewarded;
        rewardBasedAd.OnAdClosed += HandleRewardBasedAdClosed;
        rewardBasedAd.OnAdLoaded += OnLoadedRewardAD;
        rewardBasedAd.OnAdOpening += OnOpenRewardAD;
        rewardBasedAd.OnAdStarted += OnStartRewardAD;
        rewardBasedAd.OnAdFailedToLoad += OnLoadFailRewardAD;

        RequestRewardBasedAd();
        RequestInterstitialAd();

        ADInitialized = true;
    }

    /// <summary>
    /// Coroutine that builds a new top banner and waits for it; it ends straight away if a banner
    /// has already loaded.
    /// </summary>
    public IEnumerator InitializeBannerAd()
    {
        if (bannerADInitialized)
            yield break;
        if (IsBannerLoaded)
            yield break;

        string adUnitId = string.Empty;

        adUnitId = android_banner_id;
        if (isInTest)
        {
            adUnitId = test_banner_id;
        }

        // A banner that failed or timed out earlier is taken down; the new one starts with its
        // own handlers and a cleared failure flag.
        if (banner != null)
            banner.Destroy();
        banner = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
        IsRegistedCallBack = false;
        IsBannerFailedtoLoad = false;
        AdRequest request = new AdRequest.Builder().Build();
        banner.LoadAd(request);

        if (!IsRegistedCallBack)
        {
            banner.OnAdLoaded += (sender, args) =>
            {
                IsBannerLoaded = true;
                this.onLoadBanner.Say();

            };
            banner.OnAdFailedToLoad += (sender, args) =>
            {
                IsBannerFailedtoLoad = true;
            };

            IsRegistedCallBack = true;
        }
        // Polls once per frame and gives up after 10 seconds of summed frame time, about 600
        // frames at 60 fps. On timeout neither flag is set, bannerADInitialized stays false, and
        // the next call destroys this banner and builds another.
        float elapsed = 0;
        while (!IsBannerLoaded && !IsBannerFailedtoLoad)
        {
            yield return null;
            elapsed += Time.deltaTime;

            if (elapsed >= 10)
                break;
        }

        if (IsBannerLoaded)
        {
            bannerADInitialized = true;
        }
    }

    /// <summary>
    /// Reserved covers the gap between Show and the opening event; open covers opening until close.
    /// The show coroutine waits on each in turn.
    /// </summary>
    bool isInterADOpen = false;
    bool isInterADReserved = false;
    public bool IsInInterstitialProcess = false;
    public void ShowInterstitialAd(Action onClosed)
    {
        IsInInterstitialProcess = true;
        isInterADOpen = false;
        isInterADReserved = false;

        StartCoroutine(ShowInterstitialAdEvent(onClosed));
    }
    /// <summary>
    /// Waits for HandleInterstitialAdOpen to clear the reserved flag, then for
    /// HandleInterstitialAdClosed to clear the open flag; only then does it hide the mask, record
    /// when this ad was seen and call onClosed.
    /// </summary>
    public IEnumerator ShowInterstitialAdEvent(Action onClosed)
    {
        isInterADReserved = true;
        App.Instance.BlackMask.SetActive(true);
        interstitialAd.Show();
        while (isInterADReserved)
            yield return null;
        while (isInterADOpen)
            yield return null;
        App.Instance.BlackMask.SetActive(false);
        App.Instance.LastSeenInterstitialADTime = App.Instance.CurrentTime;

        IsInInterstitialProcess = false;

        onClosed();
    }

    public void HandleInterstitialAdLoaded(object sender, EventArgs args)
    {

    }

    public void HandleInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        interstitialAd.Destroy();

        RequestInterstitialAd();
    }

    public void HandleInterstitialAdOpen(object sender, EventArgs args)
    {
        isInterADReserved = false;
        isInterADOpen = true;
    }

    /// <summary>
    /// Clearing the open flag ends the show coroutine's second wait; a fresh interstitial is then
    /// requested for the next show.
    /// </summary>
    public void HandleInterstitialAdClosed(object sender, EventArgs args)
    {
        isInterADOpen = false;
        interstitialAd.Destroy();

        RequestInterstitialAd();
    }

    /// <summary>
    /// Resets every per-show flag so results from an earlier show don't carry over; errorCode
    /// starts at 2.
    /// </summary>
    public void ShowRewardAD(Action<int> onError)
    {
        isFailed = false;
        isOpenAD = false;
        isReserved = false;
        errorCode = 2;
        receiveRewardEvent = false;

        StartCoroutine(ShowRewardBasedAd(onError));
    }

    /// <summary>
    /// Calls next with one code: 0 rewarded, 1 closed without reward, 2 not loaded, 3 a load
    /// failure arrived during the show, 4 not loaded after 10 or more counted failures. If the ad
    /// isn't ready, it waits only while no failure is counted; with loadFailCount at 3 the wait is
    /// skipped and code 2 comes back at once.
    /// </summary>
    public System.Collections.IEnumerator ShowRewardBasedAd(Action<int> next)
    {
        yield return new WaitForSeconds(0.5f);

        if (!rewardBasedAd.IsLoaded())
        {
            while (loadFailCount == 0 && !rewardBasedAd.IsLoaded())
                yield return null;

            if (!rewardBasedAd.IsLoaded())
            {
                if (loadFailCount >= 10)
                {
                    yield return new WaitForSeconds(0.25f);

                    errorCode = 4;
                    next(errorCode);
                    yield break;
                }
                else
                {
                    errorCode = 2;
                    next(errorCode);
                    yield break;
                }
            }
        }

        PlayRewardAD();

        // The first loop lasts until the ad opens and the second until it closes;
        // OnLoadFailRewardAD setting isFailed ends either one.
        while (isReserved && !isFailed)
            yield return null;

        while (isOpenAD && !isFailed)
            yield return null;

        if (isFailed)
        {
            errorCode = 3;
            next(errorCode);
            yield break;
        }

        yield return new WaitForSeconds(0.25f);

        errorCode = (receiveRewardEvent) ? 0 : 1;
        next(errorCode);
    }

    /// <summary>
    /// Each success removes one counted failure, never going below 0; from the cap of 12 it takes
    /// 12 loads with no failures between them to reach 0.
    /// </summary>
    private void OnLoadedRewardAD(object sender, EventArgs args)
    {
        loadFailCount--;
        loadFailCount = (loadFailCount < 0) ? 0 : loadFailCount;
    }

    /// <summary>
    /// Music is paused before Show; isReserved stays true until OnOpenRewardAD runs.
    /// </summary>
    private void PlayRewardAD()
    {
        isReserved = true;

        App.Instance.Sound.Bgm.Pause();
        rewardBasedAd.Show();
    }

    private void OnOpenRewardAD(object sender, EventArgs args)
    {
        isOpenAD = true;
        isReserved = false;
    }

    private void OnStartRewardAD(object sender, EventArgs args)
    {

    }

    /// <summary>
    /// Marks the current show as failed, counts the failure with a cap of 12, so a 13th failure
    /// still leaves 12, and asks for a new ad straight away.
    /// </summary>
    private void OnLoadFailRewardAD(object sender, AdFailedToLoadEventArgs args)
    {
        isFailed = true;
        loadFailCount++;
        loadFailCount = (loadFailCount > 12) ? 12 : loadFailCount;
        RequestRewardBasedAd();
    }

    #region GoogleAD.Client

    public void HandleRewardBasedAdRewarded(object sender, EventArgs args)
    {
        receiveRewardEvent = true;
    }


    /// <summary>
    /// Clearing isOpenAD ends ShowRewardBasedAd's second wait; the next ad is requested at once.
    /// </summary>
    public void HandleRewardBasedAdClosed(object sender, EventArgs args)
    {
        isOpenAD = false;

        RequestRewardBasedAd();
    }


    #endregion

    private bool isFailed = false;
    private bool isOpenAD = false;
    private bool isReserved = false;
    private int errorCode = 2;
    private bool receiveRewardEvent = false;


    private void RequestRewardBasedAd()
    {
        string adUnitId = string.Empty;

        adUnitId = android_rewardbased_id;
        if (isInTest)
        {
            adUnitId = test_rewardbased_id;
        }

        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedAd.LoadAd(request, adUnitId);

        lastRequestedTimeRewardAD = App.Instance.CurrentTime;
    }

    private void RequestInterstitialAd()
    {
        // A request 2 seconds after the previous one is put off by 7 seconds, to 9 seconds after
        // it, and then passes. Invoke finds the method by its name string, so renaming the method
        // breaks the retry. On the first call the stored time is DateTime's default, so the check
        // passes.
        if ((App.Instance.CurrentTime - lastRequestedTimeInterstitialAD).TotalSeconds < 7)
        {
            Invoke("RequestInterstitialAd", 7.0f);
            return;
        }

        string adUnitId = string.Empty;

        adUnitId = android_interstitial_id;
        if (isInTest) 
        {
            adUnitId = test_interstitial_id;
        }

        interstitialAd = new InterstitialAd(adUnitId);
        interstitialAd.OnAdClosed += HandleInterstitialAdClosed;
        interstitialAd.OnAdLoaded += HandleInterstitialAdLoaded;
        interstitialAd.OnAdFailedToLoad += HandleInterstitialAdFailedToLoad;
        interstitialAd.OnAdOpening += HandleInterstitialAdOpen;

        AdRequest request = new AdRequest.Builder().Build();

        interstitialAd.LoadAd(request);

        lastRequestedTimeInterstitialAD = App.Instance.CurrentTime;

    }


    public bool IsTestDevice()
    {
        return TestDeviceList.Contains(PhoneInfo.UID);

    }

    /// <summary>
    /// The rewarded and interstitial ads are requested as soon as the app starts.
    /// </summary>
    void Start()
    {
        Initialize();
    }
}
