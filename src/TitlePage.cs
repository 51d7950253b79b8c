/*
 * Runs the title screen: once the Scene_Title asset loads it binds the UI, then works through
 * startup checks, user-data loading, a time check and the intro animation before the start button
 * leads to the lobby. The network, purchase and game-service steps are left to subclasses through
 * InitializeByPlatform and CheckNetworkDependedService, which report back by setting the protected
 * flags. Per-frame watcher objects wait on those flags, first for allProcessPassed and then for
 * the data load and time result. Subscriptions are tied to OnDisposed so they end with the page.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class TitlePage : App.Page
{
    /// <summary>
    /// Null until the Scene_Title asset finishes loading; everything that uses it starts from
    /// bindMainGUI.
    /// </summary>
    protected Scene_Title bind;

    /// <summary>
    /// Set by the platform subclasses; allProcessPassed requires both.
    /// </summary>
    protected bool isIAPInitializePassed;
    protected bool isGSInitializePassed;
    protected bool isGSProcessComplete;

    /// <summary>
    /// Set by the popup's Skip button; on its own it satisfies allProcessPassed.
    /// </summary>
    protected bool ignoreIAPInit;

    #region Unload Concern

    private SceneAsset<Scene_Title> mainAsset = new SceneAsset<Scene_Title>("Scene_Title");
    #endregion

    public TitlePage(App app) : base(app)
    {
        // bindMainGUI runs only once the scene asset has loaded.
        this.mainAsset.GetLoadObservable().DoOnCompleted(bindMainGUI).Subscribe();
    }

    private void bindMainGUI()
    {
        this.bind = mainAsset.Bind;
        this.bind.UICanvas.worldCamera = App.MainCamera;

        App.SetUIRatio();

        // The start button stays hidden until StartIntroAnimation shows it.
        this.bind.StartButton.gameObject.SetActive(false);
        this.bind.InitGO.SetActive(true);

        this.bind.BlackMask.color = Color.black;
        this.bind.BlackMask.gameObject.SetActive(true);
        this.App.BlackMask.SetActive(false);

        // First keeps only the first click; the lobby page is created after the title asset has
        // unloaded.
        var startClick = this.bind.StartButton.OnClickAsObservable().First().Subscribe(_ =>
        {
            this.App.Sound.Bgm.Pause(0);
            this.App.Sound.Fx.Play(eSFXType.UI, "UI_TitleTouched");
            this.mainAsset.GetUnloadObservable().DoOnCompleted(() =>
            {
                CommonResources.CalcLobbyFence();
                this.App.InitializeRecordTime();
                var nextPage = new LobbyPage(this.App);
            }).Subscribe();
        });
        // Both subscriptions end when the page is disposed.
        OnDisposed.SubscribeOnce(startClick.Dispose);
        var gameInit = Observable.FromCoroutine(this.gameInfoInit).Subscribe();
        OnDisposed.SubscribeOnce(gameInit.Dispose);
        this.App.AdbricksMgr.SendPlayInfo(eAdbricksType.GameTitle);
    }

    #region GameInit

    private IEnumerator gameInfoInit()
    {
        // Waits one frame before platform initialization starts.
        yield return null;

        InitializeByPlatform();

        var networkCheck = Observable.FromCoroutine(CheckNetworkDependedService).Subscribe();
        OnDisposed.SubscribeOnce(networkCheck.Dispose);

        var waitForGSObj = new GameObject("Wait For Game Service");
        waitForGSObj.transform.SetParent(this.bind.transform);
        
        // Checked every frame until allProcessPassed is true, then runs once and destroys its own
        // watcher object.
        waitForGSObj.UpdateAsObservable().Where(x => allProcessPassed()).First().Subscribe(_ =>
        {
            App.InitializeUserProperty();

            // 로드 체크 포인트
            if (App.CheckTime())
            {
                // 뉴비 체크 
                TimeSpan timeFromLastLogin = App.CurrentTime - App.UserProperty.LastSavedTime;
                App.UserProperty.AddNewbieStack(timeFromLastLogin);
            }

            var waitForTimeObj = new GameObject("Wait For TimeCheck");
            waitForTimeObj.transform.SetParent(this.bind.transform);
            // Waits for the user data load to finish and for the time check to report anything but
            // Unknown.
            waitForTimeObj.UpdateAsObservable().Where(x => this.App.UserProperty.IsLoadProcessFinished)
                .Where(y => this.App.TimeErrorCode != eErrorTime.Unknown).First().Subscribe(t =>
                {
                    this.App.CurrentScene = eScene.Title;
                    this.App.Blocker.SetActive(false);
                    this.App.RequestWaitBackkey = 0;
                    this.App.LoadingCurtain.Process = 1f;

                    this.App.GameServiceMgr.LoadAcheivementList();
                    var introAnimation = Observable.FromCoroutine(StartIntroAnimation).Subscribe();
                    OnDisposed.SubscribeOnce(introAnimation.Dispose);

                    // To a signed-in player, a cloud copy other than this phone's last save is
                    // offered against the local data.
                    var cloud = this.App.CloudSaveMgr;
                    cloud.SynchroniseManually();
                    if (this.App.GameServiceMgr.IsConnected && !string.IsNullOrEmpty(cloud.CloudString) && cloud.CloudString != "Empty"
                        && cloud.CloudString != this.App.UserProperty.GetSaveDataForCloud())
                        this.App.UserProperty.LoadUserPropertyFromCloud(cloud.CloudString);

                    UnityEngine.Object.Destroy(waitForTimeObj);
                });

                UnityEngine.Object.Destroy(waitForGSObj);
            });
    }

    protected virtual void InitializeByPlatform()
    {
    }

    protected virtual IEnumerator CheckNetworkDependedService()
    {
        yield return null;
    }

    /// <summary>
    /// With the network on and IAP passed but the game service not yet passed, this is false; after
    /// Skip it is true even with the network off.
    /// </summary>
    private bool allProcessPassed()
    {
        return (PhoneInfo.IsEnableNetwork && isIAPInitializePassed && isGSInitializePassed) || ignoreIAPInit;
    }

    /// <summary>
    /// Retry turns the blocker back on and calls onRetry, and Skip sets ignoreIAPInit. Exit and the
    /// back key open the exit window, whose callback reopens this popup with the same onRetry.
    /// </summary>
    protected void showRetryConnectPopup(Action onRetry)
    {
        this.App.Blocker.SetActive(false);
        var uiInfo = new UIWindowInfo();
        uiInfo.Title = this.App.Lang.Word(90000001); // Initialize Error
        uiInfo.Content = this.App.Lang.Word(90000012); // Fail Initialize

        // No exit button on iPhone, where the popup has only Retry and Skip.
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            uiInfo.LBttnText = this.App.Lang.Word(90000003); // Exit
            uiInfo.LBActive = true;
            uiInfo.LBttnAction = () =>
            {
                this.App.ShowGameExitWindow(() =>
                { 
                    this.showRetryConnectPopup(onRetry);
                });
            };

            uiInfo.UseMargin = true;
            uiInfo.MarginPos = 1;
        }
        else
            uiInfo.LBActive = false;

        uiInfo.MBActive = true;
        uiInfo.MBttnText = this.App.Lang.Word(90000005); // Retry
        uiInfo.MBttnAction = () =>
        {
            this.App.Blocker.SetActive(true);
            onRetry();
        };

        uiInfo.RBActive = true;
        uiInfo.RBttnText = this.App.Lang.Word(90000004); // Skip
        uiInfo.RBttnAction = () => 
        {
            this.App.Blocker.SetActive(true);
            ignoreIAPInit = true;
        };

        uiInfo.BackAction = () =>
        {
            this.App.ShowGameExitWindow(() =>
            { 
                this.showRetryConnectPopup(onRetry); 
            });
        };

        uiInfo.WidthSize = 155;
        uiInfo.HeightSize = 100;
        this.App.RequestWaitBackkey = 0;


        this.App.ShowPopupWindow(uiInfo);
    }

    /// <summary>
    /// Players with Tutorial above 0 get the start button immediately and, above 200, a
    /// cross-promotion after the loading effect. Everyone else waits through the 3.8 second intro
    /// and the 0.75 second logo delay.
    /// </summary>
    private IEnumerator StartIntroAnimation()
    {
        bind.InitGO.SetActive(false);

        yield return new WaitForSeconds(0.33f);

        // Check User Status
        if(App.UserProperty.Tutorial > 0)
        {
            bind.StartButton.gameObject.SetActive(true);
            App.LoadingCurtain.OnLoadFXComplete += () =>
            {
                if (App.UserProperty.Tutorial > 200)
                {
                    App.RequestCrossPromotionAD();
                }
            };
        }

        bind.BlackMask.gameObject.SetActive(false);
        bind.IntroAni.SetBool("StartIntro", true);
        App.Sound.Bgm.Change("Title");

        float elapsed = 0f;
        while (elapsed < 3.8f)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }
        bind.LogoAni.SetBool("StartLogoIntro", true);

        yield return new WaitForSeconds(0.75f);
        bind.StartButton.gameObject.SetActive(true);
    }

    #endregion

    public override void OnApplicationWakeUp() 
    {
    }
}
