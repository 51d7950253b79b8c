/*
 * Boots the game and holds the shared services, player data and UI helpers that the rest of the
 * game reaches through App.Instance. Awake prepares the screen and subscribes to the scene change,
 * and the static activated handler then runs the operateSystem coroutine. That coroutine loads
 * asset elements, waits for the Korean agreement where needed and parses the tables, retrying
 * through a popup until they load, before main or editorMain runs. Lobby state is split between
 * UserProperty (saved data) and GameData (tables). Upgrade, merge and currency methods check the
 * next table row or the balance before changing the saved values. Popups pass through a queue and
 * are shown one at a time, with back-key handlers on a stack that the Escape handler in main pops,
 * while fades raise RequestWaitBackkey to mute the back key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;

public partial class App : MonoBehaviour
{                     
    // ----- 상수 -----
    const string sceneName = "App";

    /// <summary>
    /// Moment an interstitial is asked for: RequestInterstitialAD adds a bonus for EndBattle and
    /// EnterResearch and never shows an ad for DO_NOT_SHOW_AD.
    /// </summary>
    public enum Intermezzo { EndBattle, DO_NOT_SHOW_AD, EnterResearch}

    // ----- 기본 변수 ------
    private RectTransform cachedUIADRect;

    // ----- 프로퍼티 ------
    public EditorApp Editor { get; private set; }
    public GoldCoinPool BattleGoldCoin { get; set; }
    public DamageFXPool BattleDmgFX { get; set; }
    public CandyPool BattleCandy { get; set; }
    public DeathFXPool BattleDeathFX { get; set; }
    public Transform NewbieStartTransform { get; set; }
    public Transform NewbieBlockTransform { get; set; }

    public bool IsLoadedCrossPromotion { get; set; }
    /// <summary>
    /// Read by the Escape handler in main, which closes the cross-promotion window before any other
    /// back-key handling.
    /// </summary>
    public bool IsShowingCrossPromotion { get; set; }

    #region Callback Variables                  // 각종 상황때 호출하는 함수들 저장용

    /// <summary>
    /// UTC time from CurrentTime, set by InitializeRecordTime; the minutes elapsed since it raise
    /// the interstitial chance in RequestInterstitialAD.
    /// </summary>
    public DateTime LastSeenInterstitialADTime;

    /// <summary>
    /// Minutes after the last interstitial during which RequestInterstitialAD subtracts a shrinking
    /// penalty from the chance.
    /// </summary>
    const int protectMin = 5;

    /// <summary>
    /// Starts as a delegate returning false, so calling it before it is reassigned reports false
    /// instead of throwing on null.
    /// </summary>
    public Func<bool> RequestInterstitialADReserve = () => false;         // 광고가 로드되면 재생하는 함수

    #endregion

    #region System Control part

    /// <summary>
    /// Loads the banner and shrinks the UI guide from the top by the banner height in canvas units,
    /// or removes the banner when the user has turned it off. The guide is cached so RemoveBannerAD
    /// can reset it later.
    /// </summary>
    public void TopBannerControl( Canvas canvas, RectTransform guide )
    {
        // Cached before the early return so RemoveBannerAD, reached just below when banners are
        // off, has a rect to reset.
        cachedUIADRect = guide;

        if( false == Instance.UserProperty.AllowTopADBanner )
        {
            RemoveBannerAD();
            return;
        }

        StartCoroutine(ADs.InitializeBannerAd());

        // Despite its name this holds the screen height in pixels; the ratio below is banner
        // pixels over screen pixels.
        float canvasScale = Screen.height;      //캔버스 스케일

        Vector2 canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;

        int height = CalculateBannerHeight();   // 광고의 픽셀단위 크기는 실제 화면의 해상도와 비례한다.

        // Both operands are converted to float here, so the division is not truncated to an
        // integer.
        float ratio = height / canvasScale;

        // Example: a 150-pixel banner on a 2400-pixel screen gives a ratio of 0.0625, and on a
        // canvas 1920 units tall that is 120 canvas units.
        float rect = canvasSize.y * ratio * 1f;

        // In the editor the measured ratio is replaced by a fixed value per screen type, and rect
        // is recomputed from that value.
        if (Application.isEditor)
        {
            if(PhoneInfo.ScreenType == eScreenType.Wide18_9)
            {
                 ratio = 0.067567565f;
            }
            else
            {
                ratio = 0.078125f;
            }

            rect = canvasSize.y * ratio;
        }
        
        // offsetMax is the guide's top-right offset; a negative y lowers its top edge by rect,
        // which leaves the banner's strip clear.
        guide.offsetMax = new Vector2( 0, -rect);

        // 전투 직업 배너 위치
        CommonResources.BannerSpace = ratio;
    }

    /// <summary>
    /// Banner height in pixels is 50 density-independent units times PhoneInfo.ScaledDensity,
    /// rounded; a density of 2.5 gives 125.
    /// </summary>
    int CalculateBannerHeight()
    {
        var scaledDensity = PhoneInfo.ScaledDensity;
        return Mathf.RoundToInt(50 * scaledDensity);
    }

    /// <summary>
    /// Undoes TopBannerControl: the guide's top offset and BannerSpace return to zero. It expects
    /// cachedUIADRect to have been set by an earlier TopBannerControl call.
    /// </summary>
    public void RemoveBannerAD()
    {
        cachedUIADRect.offsetMax = Vector2.zero;
        CommonResources.BannerSpace = 0f;
        // The banner is hidden and then destroyed, and only when a banner object exists.
        if (ADs.Banner != null)
        {
            ADs.Banner.Hide();
            ADs.Banner.Destroy();
        }
    }

    /// <summary>
    /// Tiers A, B and C of one achievement count the same events separately, so one merge adds
    /// count to all three.
    /// </summary>
    public void AddAchieveValueCompositeCount(int count = 1)
    {
        UserProperty.AchievementStatusDic[eAchieveItem.Composite_A] += count;
        UserProperty.AchievementStatusDic[eAchieveItem.Composite_B] += count;
        UserProperty.AchievementStatusDic[eAchieveItem.Composite_C] += count;
        // CompositeCount goes up by one whatever count is passed.
        ++UserProperty.CompositeCount;
    }

    /// <summary>
    /// One kill event adds count to all three kill tiers.
    /// </summary>
    public void AddAchieveValueKillCount(int count = 1)
    {
        UserProperty.AchievementStatusDic[eAchieveItem.Kill_A] += count;
        UserProperty.AchievementStatusDic[eAchieveItem.Kill_B] += count;
        UserProperty.AchievementStatusDic[eAchieveItem.Kill_C] += count;
    }
    /// <summary>
    /// One launch event adds count to all three launch tiers.
    /// </summary>
    public void AddAchieveValueLaunchCount(int count = 1)
    {
        UserProperty.AchievementStatusDic[eAchieveItem.Launch_A] += count;
        UserProperty.AchievementStatusDic[eAchieveItem.Launch_B] += count;
        UserProperty.AchievementStatusDic[eAchieveItem.Launch_C] += count;
    }

    /// <summary>
    /// Value of realtimeSinceStartup, in seconds, at the last play-time record;
    /// InitializeRecordTime resets it to 0.
    /// </summary>
    float lastRecordTime;
    public void AddAchieveValuePlayTime()
    {
        // Seconds since the last record, converted to minutes next; 150 s becomes 2.5 min, and the
        // long cast below stores 2.
        float delta = Time.realtimeSinceStartup - lastRecordTime;
        delta *= 0.01666666f; // 초를 분 단위로 변경

        UserProperty.AchievementStatusDic[eAchieveItem.PlayTime_A] += (long)delta;
        UserProperty.AchievementStatusDic[eAchieveItem.PlayTime_B] += (long)delta;
        UserProperty.AchievementStatusDic[eAchieveItem.PlayTime_C] += (long)delta;

        // The mark moves to the current time, so the fraction the cast dropped is not carried into
        // the next call.
        lastRecordTime = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// True once the tracked value reaches the table's Count for the achievement, e.g. 120 against
    /// a goal of 100.
    /// </summary>
    public bool IsOverAchieveGoal(eAchieveItem _type)
    {
        long val = UserProperty.AchievementStatusDic[_type];
        long goal = GameData.AchieveDic[_type].Count;

        if(val >= goal)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Pairs with IsOverAchieveGoal: subtracting one goal's worth keeps the excess, so 120 against
    /// a goal of 100 leaves 20 toward the next claim.
    /// </summary>
    public void SubtractAchieveValueByGoal(eAchieveItem _type)
    {
        long goal = GameData.AchieveDic[_type].Count;
        UserProperty.AchievementStatusDic[_type] -= goal;
    }

    /// <summary>
    /// The cast means this may only be called while a LobbyPage is current; any other page makes it
    /// throw InvalidCastException.
    /// </summary>
    public void RecoveryPurchase(string key)
    {
        LobbyPage lobby = (LobbyPage)CurrentPage;
        lobby.RecoveryPurchase(key);
    }

    #endregion

    #region 네트워크 관련 함수
    /// <summary>
    /// Returns true and marks TimeErrorCode as Passed when the device clock is past the last save.
    /// Otherwise it shows a warning and returns false, and the code changes only when the user
    /// dismisses the warning.
    /// </summary>
    public bool CheckTime()
    {
        bool safe = IsSafeTime();

        if (false == safe)
        {
            var warning = new UIWindowInfo();
            warning.Title = Lang.Word(90000001);
            warning.Content = Lang.Word(90000002);

            // The quit button on the left appears only on Android; other platforms get the
            // right-hand button alone.
            if (Application.platform == RuntimePlatform.Android)
            {
                warning.LBttnText = Lang.Word(90000003);
                warning.LBActive = true;
                warning.LBttnAction = () =>
                {
                    Application.Quit();
                };
            }

            else
            {
                warning.LBActive = false;
            }

            warning.RBActive = true;
            warning.RBttnText = Lang.Word(90000004);
            // Dismissing the warning with the right button or the back key marks the time error as
            // Ignored.
            warning.RBttnAction = () => { TimeErrorCode = eErrorTime.Ignored; };
            warning.BackAction = () => { TimeErrorCode = eErrorTime.Ignored; };
            ShowPopupWindow(warning);

            return false;
        }

        else
        {
            TimeErrorCode = eErrorTime.Passed;
        }
        return true;
    }

    /// <summary>
    /// The default retry blocks input, waits one second and runs this same check again, so the
    /// warning returns after each retry while the device stays offline.
    /// </summary>
    public bool CheckNetwork()
    {
        return CheckNetwork(() =>
        {
            Blocker.SetActive(true);
            // The temporary GameObject gives UpdateAsObservable something to live on.
            // DelaySubscription holds the first frame back for one second, and destroying the
            // object ends the stream after that frame's retry.
            GameObject waitObj = new GameObject("Wait");
            waitObj
                .UpdateAsObservable()
                .DelaySubscription(TimeSpan.FromSeconds(1))
                .Subscribe(_ => // Action
                 {
                     Blocker.SetActive(false);
                     CheckNetwork();
                     UnityEngine.Object.Destroy(waitObj);
                 });
        });
    }

    /// <summary>
    /// Only NotReachable counts as offline; any reachable kind returns true without showing a
    /// warning.
    /// </summary>
    public bool CheckNetwork(System.Action onRetry)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowNetworkWarning(onRetry);
            return false;
        }

        return true;
    }

    /// <summary>
    /// The middle button runs onRetry; the right button and the back key mark the time error as
    /// Ignored, as CheckTime's warning does.
    /// </summary>
    public void ShowNetworkWarning(System.Action onRetry)
    {
        var warning = new UIWindowInfo();
        warning.Title = Lang.Word(90000001);
        warning.Content = Lang.Word(90000012);

        warning.LBActive = false;

        warning.MBActive = true;
        warning.MBttnText = Lang.Word(90000005);
        warning.MBttnAction = () =>
        {
            onRetry();
        };

        warning.RBActive = true;
        warning.RBttnText = Lang.Word(90000004);
        warning.RBttnAction = () => { TimeErrorCode = eErrorTime.Ignored; };

        warning.BackAction = () => { TimeErrorCode = eErrorTime.Ignored; };

        warning.WidthSize = 155;
        warning.HeightSize = 100;
        ShowPopupWindow(warning);
    }
    #endregion

    #region UI setter

    /// <summary>
    /// Opens a fixed store page through Application.OpenURL.
    /// </summary>
    public void OpenVelrovoMoreGames()
    {
        Application.OpenURL("http://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }

    /// <summary>
    /// Rolls whether to show a loaded interstitial and returns true only when it is shown. Every
    /// path that returns false calls onClosed directly; the path that returns true hands onClosed
    /// to ShowInterstitialAd instead.
    /// </summary>
    public bool RequestInterstitialAD(int adjustValue, Intermezzo when, Action onClosed)
    {
        double adProb = 0.0;

        if(when != Intermezzo.DO_NOT_SHOW_AD && ADs.IsInterstitialADLoaded)
        {
            // Accounts at level 11 or lower, or whose best zombie ID is below 106, are never shown
            // an interstitial.
            if (UserProperty.AccountLevel <= 11 || UserProperty.MaxGradeZombieID < 106) { onClosed(); return false; }

            if (ADs.IsTestDevice() && PhoneInfo.IsInDeveloperZone()) { onClosed(); return false; }   // 개발자 권한이 있는 사람은 광고가 노출되지 않는다.

            // Minutes since the last interstitial drive the chance; a penalty applies before
            // protectMin, and a growth term applies at all times.
            var timeFromLastAD = CurrentTime - LastSeenInterstitialADTime;
            
            // 광고를 보는 주기는 최대 5분이며 5분이 지나면 선형으로 감소한다. 
            if(timeFromLastAD.TotalMinutes < protectMin)
            {
                // Inside the protect window a penalty shrinks toward zero: at 2 minutes it is (5 -
                // 2) * 0.1 = 0.3.
                adProb -= ( protectMin - timeFromLastAD.TotalMinutes ) * 0.1;
            }

            // The chance grows by 0.175 per minute. At 2 minutes that is 0.35, or 0.05 after the
            // penalty. After about 5.7 minutes the sum exceeds 1 and the roll always passes.
            adProb += timeFromLastAD.TotalMinutes * 0.175;

            
            // EndBattle adds 0.0075 per unit of adjustValue, so an adjustValue of 40 adds 0.3.
            if(when == Intermezzo.EndBattle)
            {
                //추가로 방어력에 따른 임시 추가 확률
                adProb +=  adjustValue * 0.0075;   
            }

            else if(when == Intermezzo.EnterResearch)
            {
                // Entering research adds a flat 0.3.
                adProb += 0.3;
            }


            // Reseeds UnityEngine.Random from the UTC tick count, cast to int, before the single
            // draw below.
            UnityEngine.Random.InitState((int)DateTime.UtcNow.Ticks);
            if(UnityEngine.Random.value < adProb)
            {
                // The play event is reported, then the ad is shown with onClosed as its close
                // callback.
                Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.ADInterstitial);
                ADs.ShowInterstitialAd(onClosed);

                return true;
            }
        }

        onClosed();
        return false;
    }

    #endregion

    #region 업글패키지 관련 메서드
    /// <summary>
    /// Each LevelUp method follows one pattern: read the stored level, refuse when the table has no
    /// row for level + 1, else increment the level and report the event. None of them spends
    /// currency here.
    /// </summary>
    public bool LevelUpMaxZombieInvenCount()
    {
        eProductFirmType firm = eProductFirmType.MaxZombieInven;        // 최대 좀비 보유 수
        int myFirmLevel = UserProperty.ProductLevelDic[firm];           // 이것의 업그레이드 레벨

        // Product upgrades other than the auto ones check GameData.ProductDic for the next row.
        if (false == allowLevelUp(myFirmLevel, GameData.ProductDic))
            return false;

        ++UserProperty.ProductLevelDic[firm];           // 업글 레벨 증가
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.WaitingRoomUpgrade);
        return true;
    }
    public bool LevelUpMaxNewbieStackCount()
    {
        eProductFirmType firm = eProductFirmType.MaxNewbieStack;
        int myFirmLevel = UserProperty.ProductLevelDic[firm];


        if (false == allowLevelUp(myFirmLevel, GameData.ProductDic))
            return false;

        ++UserProperty.ProductLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.DeadlyMachineCapacityUpgrade);
        return true;
    }
    public bool LevelUpNewbieReduceProductTime()
    {
        eProductFirmType firm = eProductFirmType.NewbieReduceProductTime;
        int myFirmLevel = UserProperty.ProductLevelDic[firm];


        if (false == allowLevelUp(myFirmLevel, GameData.ProductDic))
            return false;

        ++UserProperty.ProductLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.DeadlyMachineSpeedUpgrade);
        return true;
    }
    public bool LevelUpAutoCompositeTime()
    {
        eProductFirmType firm = eProductFirmType.AutoCompositeTime;
        int myFirmLevel = UserProperty.ProductLevelDic[firm];


        // The auto upgrades look up their next row in ProductAutoDic, not ProductDic.
        if (false == allowLevelUp(myFirmLevel, GameData.ProductAutoDic))
            return false;

        ++UserProperty.ProductLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.AutoMergeRetraining);
        return true;
    }
    public bool LevelUpAutoProductTime()
    {
        eProductFirmType firm = eProductFirmType.AutoProductTime;
        int myFirmLevel = UserProperty.ProductLevelDic[firm];


        if (false == allowLevelUp(myFirmLevel, GameData.ProductAutoDic))
            return false;

        ++UserProperty.ProductLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.AutoAddProduction);
        return true;
    }
    #endregion

    #region 전투 강화 관련 메서드
    //대기실 강화 (금화)
    public bool LevelUpAddAttackPowerRatio()
    {
        eBattleFirmType firm = eBattleFirmType.AttackPowerGold;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];


        // Gold-bought battle upgrades check BattleFactorDic for the next row.
        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.AttackIncreaseFromGold);
        return true;
    }
    public bool LevelUpCriticalChance()
    {
        eBattleFirmType firm = eBattleFirmType.CriticalChanceGold;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];


        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.CriticalPerIncreaseFromGold);
        return true;
    }
    public bool LevelUpCriticalRatio()
    {
        eBattleFirmType firm = eBattleFirmType.CriticalRatioGold;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];


        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.CriticalDamageIncreaseFromGold);
        return true;
    }
    public bool LevelUpAddMoney()
    {
        eBattleFirmType firm = eBattleFirmType.AddGoldGold;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];


        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.AcquireGoldIncreaseFromGold);
        return true;
    }

    //대기실 강화 (캔디)
    public bool LevelUpAddAttackPowerRatioGem()
    {
        eBattleFirmType firm = eBattleFirmType.AttackPowerGem;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];

        // Candy-bought battle upgrades check BattleFactorGemDic, a separate table from the gold
        // one.
        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorGemDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.AttackIncreaseFromCandy);
        return true;
    }
    public bool LevelUpCriticalChanceGem()
    {
        eBattleFirmType firm = eBattleFirmType.CriticalChanceGem;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];

        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorGemDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.CriticalPerIncreaseFromCandy);
        return true;
    }
    public bool LevelUpCriticalRatioGem()
    {
        eBattleFirmType firm = eBattleFirmType.CriticalRatioGem;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];

        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorGemDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.CriticalDamageIncreaseFromCandy);
        return true;
    }
    public bool LevelUpAddMoneyGem()
    {
        eBattleFirmType firm = eBattleFirmType.AddGoldGem;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];


        if (false == allowLevelUp(myFirmLevel, GameData.BattleFactorGemDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.AcquiredGoldBonusCandy);
        return true;
    }
    //자동활성화 시간 감소 캔디 강화 
    public bool LevelUpAutoAttackReduceRatio()
    {
        eBattleFirmType firm = eBattleFirmType.ReduceAutoAttackGem;
        int myFirmLevel = UserProperty.BattleLevelDic[firm];


        // The auto-attack time reduction has its own table, AutoAttackTimeDic.
        if (false == allowLevelUp(myFirmLevel, GameData.AutoAttackTimeDic))
            return false;

        ++UserProperty.BattleLevelDic[firm];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.AutoLaunchTimeDecreasedFromCandy);
        return true;
    }
    /// <summary>
    /// A level can go up while the table holds a row for the next one.
    /// </summary>
    bool allowLevelUp<T>(int level, Dictionary<int, T> table)
    {
        // With rows for levels 1 to 10, level 9 may rise and level 10 may not.
        return table.ContainsKey(level + 1);
    }

    //좀비선물의 등급상승 확률증가율 패키지
    public bool LevelUpUpgradeChance()
    {
        eProductFirmType type = eProductFirmType.UpgradeChance;
        int curLevel = UserProperty.ProductLevelDic[type];


        // The chance-upgrade level is stored with the product levels but limited by
        // UpgradeChanceDic.
        if (false == allowLevelUp(curLevel, GameData.UpgradeChanceDic))
            return false;

        ++UserProperty.ProductLevelDic[type];
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.Jackpot);
        return true;
    } 
    #endregion

    #region Objects, Components, Elements

    /// <summary>
    /// Scene references assigned in the inspector; Awake uses several of them at once, so they must
    /// be set before play starts.
    /// </summary>
    public SoundSystem Sound;
    public Camera MainCamera;
    public AndroidPermssionManager PermssionMgr;
    public ADsManager ADs;
    public InAppPurchaseManager InAppMgr;
    public GameServiceManager GameServiceMgr;
    public CloudSaveManager CloudSaveMgr;
    public LocalPushManager LocalPushMgr;
    public AdbricksManager AdbricksMgr;
    public LoadingCurtain LoadingCurtain;
    public UISplash UISplash;
    public UIPopMsg UIPopMsg;
    public UIWindowElement UIPopupWindow;
    public UIWindowForCloud SelectDataWindow;
    public UIBlockMessage BlockMsg;

    public eScene CurrentScene { get; set; }

    /// <summary>
    /// Created on first read from the UIElements prefab, parented under App and given MainCamera,
    /// so UIElements must already be loaded.
    /// </summary>
    public UITutorial Tutorial
    {
        get
        {
            if (null == tutorial)
            {
                var go = Instantiate( UIElements.Tutorial );
                go.transform.SetParent(transform);
                tutorial = go.GetComponent<UITutorial>();
                tutorial.Canvas.worldCamera = MainCamera;
            }

            return tutorial;
        }
    }
    private UITutorial tutorial;

    /// <summary>
    /// Unknown after Awake, Passed after a successful CheckTime, and Ignored once the user
    /// dismisses a time or network warning.
    /// </summary>
    public eErrorTime TimeErrorCode { get; set; }

    public bool TouchBlockInBattle { get; set; }
    /// <summary>
    /// While this is true, ChangeZombieLock does nothing and returns false; main resets it to
    /// false.
    /// </summary>
    public bool RequestDontLockZombie { get; set; }

    /// <summary>
    /// Input blocker; the Escape handler in main ignores presses while it is active.
    /// </summary>
    public GameObject Blocker;
    public GameObject BlockerNoIndicator;
    public GameObject BlackMask;
    public UICrossPromotion CrossPromotionWindow;

    #endregion

    // --------------------------------
    //
    //  저장 용 변수들
    //
    // --------------------------------

    public bool NewGamePreserved { get; set; }

    #region Zombie, Monster Broadcaster

    // Broadcaster
    Broadcaster<App.ZomCompInfo>.MIC onZombieCompositeMIC = new Broadcaster<App.ZomCompInfo>.MIC();
    /// <summary>
    /// Each event pairs a private MIC, which raises it through Say, with a public Broadcaster that
    /// listeners subscribe to.
    /// </summary>
    public Broadcaster<App.ZomCompInfo> OnZombieComposite { get { return onZombieCompositeMIC.Broadcaster; } }

    Broadcaster<int>.MIC onNewZombieArrivedMIC = new Broadcaster<int>.MIC();
    public Broadcaster<int> OnNewZombieArrived { get { return onNewZombieArrivedMIC.Broadcaster; } }

    Broadcaster<int>.MIC onUserLevelUpMIC = new Broadcaster<int>.MIC();
    public Broadcaster<int> OnUserLevelUp { get { return onUserLevelUpMIC.Broadcaster; } }

    Broadcaster<double>.MIC onUpdateUserRankMIC = new Broadcaster<double>.MIC();
    public Broadcaster<double> OnUpdateUserRank { get { return onUpdateUserRankMIC.Broadcaster; } }

    /// <summary>
    /// Back-key handlers, run newest first: ShowPopupWindow pushes one per shown popup, and each
    /// Escape in main pops and runs one.
    /// </summary>
    public Stack<Action> BackKeyExecute = new Stack<Action>();
    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public Action OnLobbyPageStarted = () => { };

    #endregion

    #region Environments

    public UserProperty UserProperty { get; private set; }
    public MonsterElements MonElements { get; private set; }
    public ZombieElements ZomElements { get; private set; }
    public FXElements FXElements { get; private set; }
    public UIElements UIElements { get; private set; }
    public StageElements StageElements { get; private set; }
    public GameData GameData { get; private set; }
    #endregion

    #region Lobby values

    public GameObject ZombieParent { get; private set; }

    #endregion

    // --------------------------------
    //
    //  Wait BackKey
    //
    // --------------------------------
    public int RequestWaitBackkey { get; set; }

    /// ------- 저장 안함
    /// 
    List<Zombie> currentZombies = new List<Zombie>();
    TimeSpan lastBattlePlayTime = TimeSpan.Zero;

    private LogHandler logHandler;
    /// <summary>
    /// Set by loadGameData once the tables parse; operateSystem loops until it is true.
    /// </summary>
    private bool isCorrectTable;

    #region Get, Set, Checker

    /// <summary>
    /// Runs once after operateSystem completes, unless an editor was set. It wires the back key and
    /// builds the title page.
    /// </summary>
    void main()
    {
        RequestDontLockZombie = false;

        //백키 처리
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            // Repeat over First subscribes again after each Escape release, so presses are handled
            // one at a time. Each is ignored while RequestWaitBackkey is positive, closes a
            // cross-promotion window if one shows, or is ignored under the Blocker. Otherwise it
            // pops the newest back handler or, with none, offers the exit window in the lobby or
            // title.
            Observable
                .Repeat( Observable.First( Observable.EveryUpdate().Where(x => Input.GetKeyUp(KeyCode.Escape)) ) )
                .Subscribe(_ =>
                 {
                     if (RequestWaitBackkey > 0) return;

                // 교차 프로모션
                if (IsShowingCrossPromotion)
                     {
                         CrossPromotionWindow.SelfDestroy();
                         return;
                     }

                 // 블로커가 활성화 되었으면
                if (Blocker.activeSelf) return;

                     if (BackKeyExecute.Count == 0)
                     {
                         if (CurrentScene == eScene.Lobby || CurrentScene == eScene.Title)
                             ShowGameExitWindow(() => { }, true);
                     }

                     else BackKeyExecute.Pop()();
                 });
        }

        // Building a page makes it CurrentPage through the Page constructor; Application.isEditor
        // picks the mobile or editor title.
        if (!Application.isEditor)
            new TitlePage_Mobile(this);
        else
            new TitlePage_Unity(this);
    }

    /// <summary>
    /// Play time counts from zero seconds since startup, and the current moment is taken as the
    /// last interstitial, so the first request falls inside the protect window.
    /// </summary>
    public void InitializeRecordTime()
    {
        lastRecordTime = 0f;
        LastSeenInterstitialADTime = CurrentTime;
    }

    /// 경험치 증가시 경험치 테이블 계산.
    /// 계산시 레벨업 에프웨임..
    public void AddExp(double expUp, Action<int> updateLvText)
    {
        // 계정 레벨이 최대 레벨일시 처리하지 않기
        if (UserProperty.AccountLevel == 999)
            return;

        // The bonus is a fraction from the lobby status table: expUp 100 with a factor of 0.2 adds
        // 20, so both totals grow by 120.
        double addValue = expUp * GameData.LobbyStatusDic[eLobbyStatus.AddAccountLvExp];

        UserProperty.EXP += expUp + addValue;
        UserProperty.StackedEXP += expUp + addValue;
        // AccountDic[level].EXP is the experience needed to leave that level.
        double nextNeedExp = GameData.AccountDic[UserProperty.AccountLevel].EXP;

        // 계정 레벨이 998 이면 다음 레벨은 마지막 레벨인 999이므로 999레벨 경험치 무시
        if (UserProperty.AccountLevel == 998)
            nextNeedExp = double.MaxValue;

        // Example: at level 5 needing 100, with EXP 250 and level 6 needing 120, the loop reaches
        // level 7 with 30 left and calls updateLvText twice. At 998 the threshold becomes
        // double.MaxValue, so the loop stops there.
        while (UserProperty.EXP >= nextNeedExp)
        {
            ++UserProperty.AccountLevel;
            UserProperty.EXP -= nextNeedExp;
            // nextNeedExp is re-read after each increment, with the same 998 rule as above.
            nextNeedExp = GameData.AccountDic[UserProperty.AccountLevel].EXP;
            if (UserProperty.AccountLevel == 998)
                nextNeedExp = double.MaxValue;
            // Called once per level gained, with the new level.
            updateLvText(UserProperty.AccountLevel);
        }
    }

    /// <summary>
    /// Level and stacked EXP go out as two separate broadcasts; AddExp does not call this, so the
    /// caller does after applying experience.
    /// </summary>
    public void RequestLevelUpBroadcast()
    {
        onUserLevelUpMIC.Say(UserProperty.AccountLevel);
        onUpdateUserRankMIC.Say(UserProperty.StackedEXP);
    }
    
    /// <summary>
    /// Stores the caller's list itself, so later adds, removes and sorts here act on that same
    /// list.
    /// </summary>
    public void SetCurrentZombies(List<Zombie> zoms)
    {
        currentZombies = zoms;
    }

    public List<Zombie> GetCurrentZombies()
    {
        return currentZombies;
    }

    public GameObject SetZombieParent(GameObject go)
    {
        ZombieParent = go;
        return ZombieParent;
    }

    /// <summary>
    /// Combines the table status for the zombie's saved level with its saved trait, if it has one.
    /// </summary>
    public ZombieStatus GetZombieStatus(int zombieID)
    {
        // 유저 레벨의 좀비 레벨을 가져온다.
        int curLevel = UserProperty.ZombieLevelDic[zombieID];
        // 레벨에 맞는 좀비 스테이터스를 넘긴다.
        var status = GameData.GetZombieStatus(zombieID, curLevel);
        
        //특성 정보가 있다면 추가.
        eTraitType traitType = UserProperty.ZombieTraitDic[zombieID];
        if (traitType != eTraitType.TraitType_NONE)
        {
            status.TraitType = traitType;
            // The trait factor index steps every 100 levels: level 250 gives 2.5, truncated to
            // index 2.
            int factorIndex = (int)(curLevel * 0.01);  //100레벨단위
            status.TraitFactor = GameData.TraitDic[traitType].LevelFactor[factorIndex];
        }

        return status;
    }

    public ZombieStatus GetNewbie()
    {
        int newbieID = GameData.NewbieID;

        return GetZombieStatus(newbieID);
    }

    /// <summary>
    /// The zombie is registered in UserProperty first so its lobby data exists, attached to the
    /// status before SetZombieStatus, then both lists are re-sorted.
    /// </summary>
    public void AddUserZombies(Zombie zom, ZombieStatus status)
    {
        var lobbyData = UserProperty.AddZombie(status.ID);          // 유저 좀비 리스트
        status.LobbyData = lobbyData;
        zom.SetZombieStatus(status, eScene.Lobby);

        currentZombies.Add(zom);
        SortUserZombies();
    }
    /// <summary>
    /// Both lists sort by zombie ID; List.Sort is not stable, so zombies with equal IDs may swap
    /// places.
    /// </summary>
    public void SortUserZombies()
    {
        UserProperty.ZombieList.Sort((zom1, zom2) => zom1.ID.CompareTo(zom2.ID));    // 유저 리스트
        currentZombies.Sort((zom1, zom2) => zom1.ZombieID.CompareTo(zom2.ZombieID));
    }
    /// <summary>
    /// Removes the zombie by serial from saved data and from currentZombies, then destroys its
    /// GameObject at the end of the frame.
    /// </summary>
    public void RemoveUserZombies(Zombie delZom)
    {
        UserProperty.RemoveZombie(delZom.LobbyData.Serial);    // UserProperty에서 삭제
        currentZombies.Remove(delZom);
        Destroy(delZom.gameObject);
    }

    /// <summary>
    /// For a dropped zombie: it merges with the first unlocked, undispatched zombie of the same ID
    /// within reach. A locked target, or one with no partner in reach, goes back to strolling.
    /// </summary>
    public void CompositeZombieInRange(Zombie target)
    {
        if (target.LobbyData.IsLock)
        {
            target.SetCurrentState(ePawnState.Lobby_Stroll);
            return;
        }

        foreach (var zom in currentZombies)
        {
            if (target.ZombieID != zom.ZombieID) continue;
            if (zom.LobbyData.IsLock) continue;
            if (zom.LobbyData.IsDispatched) continue;
            if (zom == target) continue;

            // Reach is the other zombie's BoundRange plus 0.25, so a range of 1.0 merges within
            // 1.25 units.
            var interval = Mathf.Abs((zom.transform.position - target.transform.position).magnitude);
            if (interval <= zom.BoundRange + 0.25f)
            {
                // The target goes first, so it is the one that strolls again if the merge is
                // refused, and the partner becomes the sacrifice.
                CompositeZombie(new Zombie[] { target, zom }, false);
                return;
            }
        }

        target.SetCurrentState(ePawnState.Lobby_Stroll);
    }

    /// <summary>
    /// Sets state to 0 after a merge, 1 when no pair exists and 2 when gold falls short. After
    /// sorting, the lowest ID with a pair is tried first, and the scan stops at that first same-ID
    /// pair, so a shortage there returns 2 without trying other pairs.
    /// </summary>
    public void AutoCompositeZombie(out int state)
    {
        Zombie autoZom1 = null;
        Zombie autoZom2 = null;
        currentZombies.Sort((zomS1, zomS2) => zomS1.ZombieID.CompareTo(zomS2.ZombieID));

        for (int i = 0; i < currentZombies.Count; i++)
        {
            autoZom1 = currentZombies[i];
            if (autoZom1.LobbyData.IsLock) continue;
            if (autoZom1.LobbyData.IsDispatched) continue;
            // The last zombie in the table has no next ID, so it is never chosen as the first of a
            // pair.
            if (!GameData.ZombieDic.ContainsKey(autoZom1.ZombieID + 1)) continue;
            for (int j = i + 1; j < currentZombies.Count; j++)
            {
                autoZom2 = currentZombies[j];
                if (autoZom1 == autoZom2) continue;
                if (autoZom2.LobbyData.IsLock) continue;
                if (autoZom2.LobbyData.IsDispatched) continue;
                if (autoZom1.ZombieID == autoZom2.ZombieID)
                {
                    var cost = GameData.ZombieDic[autoZom1.ZombieID].CompositeCost;
                    if (UserProperty.Gold.Value < cost)
                    {
                        state = 2;  // 골드부족.
                        return;
                    }
                    else
                    {
                        state = 0;  // 합성 성공
                        CompositeZombie(new[] { autoZom1, autoZom2 }, true);
                        return;
                    }
                }
            }
        }

        state = 1;  // 합성 가능한 좀비가 없음.
    }
    
    /// <summary>
    /// Merges two zombies of the same ID into one of the next ID, placed at zoms[1] or, for auto
    /// merges, at the midpoint. It compares gold with the cost, spawns effects, updates saved data
    /// and records, and raises the merge events.
    /// </summary>
    public void CompositeZombie( Zombie[] zoms, bool isAuto )
    {
        int firstID = zoms[0].ZombieID;
        int secondID = zoms[1].ZombieID;

        // Zombies with different IDs return at once, and both are left as they are.
        if (firstID != secondID) return;

        // The table's last zombie has no next one: the pair is not merged.
        if (!GameData.ZombieDic.ContainsKey(firstID + 1))
        {
            zoms[0].SetCurrentState(ePawnState.Lobby_Stroll);
            return;
        }

        // 서브 좀비의 금화
        var cost = GameData.ZombieDic[firstID].CompositeCost;
        // Only the balance is compared with the table cost at this point.
        if (UserProperty.Gold.Value < cost)
        {            
            ShowSplash(Lang.Word(40000));
            // The dropped zombie strolls again instead of standing picked.
            zoms[0].SetCurrentState(ePawnState.Lobby_Stroll);
            return;
        }

        // zoms[1] enters the sacrifice state before the effect plays at its position.
        zoms[1].SetCurrentState( ePawnState.Lobby_Sacrif );
        Vector3 compositePos = zoms[1].transform.position;
        if (isAuto)
        {
            Vector2 p1 = zoms[0].transform.position;
            Vector2 p2 = zoms[1].transform.position;
            // Auto merges meet at the midpoint with z set to 0: (0, 0) and (2, 4) merge at (1, 2).
            compositePos             = new Vector3((p1.x + p2.x) * 0.5f, (p1.y + p2.y) * 0.5f, 0f);
            GameObject fxObj         = Instantiate(FXElements.AutoCompositeFX.gameObject);
            fxObj.transform.position = compositePos;
            FXLobbyAutoComposite fx  = fxObj.GetComponent<FXLobbyAutoComposite>();
            fx.Play( p1, p2, compositePos );
        }
        else
        {
            GameObject fxObj = Instantiate(FXElements.CompositeFX.gameObject);
            fxObj.transform.position = compositePos;
            FXDestroySelf fx         = fxObj.GetComponent<FXDestroySelf>();
            fx.Play();
        }

        // 결과 좀비는 "합성된 좀비" + 1
        int id = firstID + 1;

        // 신규좀비 놀라운발견페이지 등록여부
        bool showPopUp = false;

        // 최대 획득 가능한 좀비를 합성시
        if (id > UserProperty.MaxGradeZombieID)
        {
            // Reaching a new best ID records it and marks the arrival to be announced after the
            // merge.
            UserProperty.MaxGradeZombieID = id;
            showPopUp = true;
        }
        // 합성 성공 업그레이드 2단계 패키지 확률증가확률로 더 고등급 좀비로 합성된다.
        else if (id < UserProperty.MaxGradeZombieID && UnityEngine.Random.value < GameData.UpgradeChance)
        {
            // The bonus step applies only below the best ID, so it never passes MaxGradeZombieID:
            // with a best of 110, a merge to 108 may become 109.
            id++;
            GameObject fxObj = Instantiate(FXElements.UpgradeCompositeFX.gameObject);
            fxObj.transform.position = compositePos;
            FXDestroySelf fx = fxObj.GetComponent<FXDestroySelf>();
            fx.Play();

            Sound.Fx.Play(eSFXType.UI, "Composite/UI_UpgradeBonus");
        }

        ZombieStatus newlyStatus = GetZombieStatus(id);
        // The result is parented under ZombieParent, so SetZombieParent must have run before any
        // merge.
        GameObject zomGo = Instantiate(newlyStatus.Prefab);
        zomGo.transform.parent =  ZombieParent.transform;
        zomGo.transform.position = compositePos;
        Zombie zom = zomGo.GetComponent<Zombie>();
        AddUserZombies( zom, newlyStatus );

        // 파괴
        foreach (var z in zoms)
        {
            // The sources are removed only after the result is added; removing them also destroys
            // their GameObjects.
            RemoveUserZombies(z);
        }
        zom.gameObject.SetActive( true );
        zom.InitializeState( ePawnState.Lobby_Stroll );

        // 도전 과제 좀비 조합 수 증가.
        AddAchieveValueCompositeCount();

        // 합성된 좀비 수 저장.
        UserProperty.ZombieMakeCountDic[id] += 1;
        // 합성 성공 후 제보 팝업 창 활성화 처리
        onZombieCompositeMIC.Say(new App.ZomCompInfo { ZomID = firstID, Pos = compositePos });
        // ZomCompInfo carries the source pair's ID, while the arrival event carries the result's
        // ID.
        if(showPopUp) onNewZombieArrivedMIC.Say(id);
        // The sound name uses id - 100, so result 105 plays variant 5.
        Sound.Fx.Play(eSFXType.UI, string.Format("Composite/UI_ZombieComposite_{0}", id - 100));
        Instance.AdbricksMgr.SendPlayInfo(eAdbricksType.ZombieCombine);
    }

    /// <summary>
    /// Payload of OnZombieComposite: the ID of the merged pair and the position where the result
    /// appeared.
    /// </summary>
    public class ZomCompInfo
    {
        public int ZomID;
        public Vector3 Pos;
    }

    /// <summary>
    /// Flips the lock on the saved entry whose serial matches and on the zombie's own lobby data.
    /// It returns true even when no serial matches.
    /// </summary>
    public bool ChangeZombieLock(Zombie zom)
    {
        if (RequestDontLockZombie)
            return false;

        for (int i = 0; i < UserProperty.ZombieList.Count; i++)
        {
            if (zom.LobbyData.Serial == UserProperty.ZombieList[i].Serial)
            {
                bool check = !UserProperty.ZombieList[i].IsLock;
                UserProperty.ZombieList[i].IsLock = check;
                zom.LobbyData.IsLock = check;

                if (check) 
                {
                    Sound.Fx.Play(eSFXType.UI, "UI_ZombieLock");
                }
                else 
                {
                    Sound.Fx.Play(eSFXType.UI, "UI_ZombieUnlock");
                }
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// ShowPopupWindow calls this while popups show, and SetZombieEnableTouch once the queue
    /// empties.
    /// </summary>
    public void SetZombieDisableTouch()
    {
        foreach( Zombie z in currentZombies )
            z.LobbyTouchEnable = false;
    }

    public void SetZombieEnableTouch()
    {
        foreach( Zombie z in currentZombies )
            z.LobbyTouchEnable = true;
    }

    /// <summary>
    /// Negative amounts spend and positive ones grant. Spending more than the balance returns false
    /// and changes nothing: with a balance of 50, -80 is refused and -50 leaves 0. Zero takes the
    /// grant branch.
    /// </summary>
    public bool ChangeGold( Int64 _gold, bool _playSound = true, bool _splash = true )
    {
        if (_gold < 0 && UserProperty.Gold.Value < -_gold) return false;
        UserProperty.Gold.Value += _gold;
        if (_gold < 0)
        {
            if(_playSound) Sound.Fx.Play( eSFXType.UI, "UI_SpendGold" );
        }            
        else
        {
            if(_playSound) Sound.Fx.Play( eSFXType.UI, "Battle_BonusItem_Gold" );
            // The splash uses the long gold form (toShort false), so amounts below a million
            // appear as comma-grouped numbers.
            if(_splash) ShowSplash( string.Format(Lang.Word(1000002), Lang.Gold(_gold, false)) );
        }

        return true;
    }
    /// <summary>
    /// Same rules as ChangeGold for the gem balance; the splash shows the raw amount.
    /// </summary>
    public bool ChangeGem( Int64 _gem, bool _playSound = true, bool _splash = true )
    {
        if (_gem < 0 && UserProperty.Gem.Value < -_gem) return false;

        UserProperty.Gem.Value += _gem;
        if (_gem < 0)
        {
            if (_playSound)
                Sound.Fx.Play( eSFXType.UI, "UI_SpendGem" );
        }
        else
        {
            if (_playSound)
                Sound.Fx.Play( eSFXType.UI, "UI_GetCandy" );
            if (_splash)
                ShowSplash( string.Format(Lang.Word(1000001), _gem) );
        }

        return true;
    }

    #region Getter System

    /// <summary>
    /// Builds new statuses from the saved entries in list order, one per owned zombie, each
    /// carrying its own saved entry.
    /// </summary>
    public List<ZombieStatus> GetUserZombies()
    {
        List<ZombieStatus> zomStatuses = new List<ZombieStatus>();
        List<ZombieLobbyData> lobbyDatas = UserProperty.ZombieList;
        for ( int i=0; i<lobbyDatas.Count; ++i )
        {
            int zomID = lobbyDatas[i].ID;
            ZombieStatus tempStatus = GetZombieStatus(zomID);
            tempStatus.LobbyData = lobbyDatas[i];
            zomStatuses.Add(tempStatus);
        }
        return zomStatuses;
    }

    /// <summary>
    /// Monster statuses in the stage table's order; an ID listed twice appears twice.
    /// </summary>
    public List<MonsterStatus> GetStageMonsters(int _stage)
    {
        var ret = new List<MonsterStatus>();
        var stageInfo = GameData.StageDic[_stage];
        foreach (var monID in stageInfo.MonsterList)
        {
            var mon = GameData.GetMonsterStatus( monID );
            ret.Add(mon);
        }
        return ret;
    }

    /// <summary>
    /// Same as GetStageMonsters, read from the showdown table.
    /// </summary>
    public List<MonsterStatus> GetShowdownMonsters(int _stage)
    {
        var ret = new List<MonsterStatus>();
        var stageInfo = GameData.ShowdownDic[_stage];
        foreach (var monID in stageInfo.MonsterList)
        {
            var mon = GameData.GetMonsterStatus( monID );
            ret.Add(mon);
        }
        return ret;
    }

    /// <summary>
    /// All time checks here use UTC, not local time.
    /// </summary>
    public DateTime CurrentTime { get { return DateTime.UtcNow; } }

    
    public TimeSpan LastBattlePlayTime { get { return lastBattlePlayTime; } }

    public void SetBattlePlayTime(TimeSpan _time)
    {
        lastBattlePlayTime = _time;
    }

    /// <summary>
    /// True only when the saved timestamp is strictly earlier than now; an equal or later one, as
    /// after the clock is set back, is treated as unsafe.
    /// </summary>
    public bool IsSafeTime()
    {
        if (UserProperty.LastSavedTime < CurrentTime)
        {
            return true;
        }
        return false;
    }

    #endregion

    #endregion

    /// <summary>
    /// On first use it searches the loaded objects for the single App and caches it. Two or more
    /// throw, and none throws on every access until one exists.
    /// </summary>
    public static App Instance
    {
        get
        {
            // 정적 변수(메모리 주솩)가 참조값이 없다면 (또는)
            // 호출한 객체에게 포인터를 받았지만, (즉, 인자로 받은 객체가 활성화되지 않았지만)
            if (null == instance)
            {
                // 어씜블리에서 App 타입을 가진 게 있는지 확인하여
                var apps = FindObjectsOfType<App>();

                //  하나만 찾았다면, 정적변수에 참조값을 대입합니다.
                if (apps.Count() == 1)
                {
                    instance = apps.First();
                }

                else if (apps.Count() > 1) // 2개 이상인 경우의 수는 있을 수 없음.
                {
                    throw new UnityException("App 은 하나만 구동 될 수 있습니다.");
                }
            }

            // 참조 주소가 마침내 null인 경우만 
            if (null == instance)
            {
                throw new UnityException("App이 구동되지 않음.");
            }

            return instance;
        }
    }

    private static App instance;

    public bool IsAgreed { get; set; }

    /// <summary>
    /// Hides the popup windows, shows the black mask, raises the back-key wait so Escape is ignored
    /// during loading, and subscribes to activeSceneChanged.
    /// </summary>
    void Awake()
    {
        UIPopupWindow.gameObject.SetActive(false);
        SelectDataWindow.gameObject.SetActive(false);
        
        BlackMask.SetActive(true);                  // 로딩중
        Input.multiTouchEnabled = false;

        RequestWaitBackkey += 1;

        //로그 핸들러 정의
        logHandler = new LogHandler();

        CurrentScene = eScene.Initialize;
        TimeErrorCode = eErrorTime.Unknown;

        // 스크린 정보를 초기화한다.
        PhoneInfo.InitializeScreenInfo(MainCamera);

        // 화면비율에 따라 UI Ratio 조정
        SetUIRatio();

        // Stays at 60 until ApplyEnergyOptions applies the user's choice.
        Application.targetFrameRate = 60;

        SceneManager.activeSceneChanged += activated;

        Blocker.SetActive(false);
        BlockerNoIndicator.SetActive(false);

        BlockMsg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Static so it can remove itself on the first scene change and reach App through Instance. It
    /// then runs operateSystem as an observable and, on completion, calls editorMain when
    /// EditorMain set an editor, else main.
    /// </summary>
    private static void activated( Scene previous, Scene current )
    {
        SceneManager.activeSceneChanged -= activated;


        // ----- 여기서부터는 코루틴 -------
        var self = App.Instance;

        self
            .operateSystem().ToObservable()
            .Subscribe(_ =>
             {
                 if (self.Editor != null)
                 {
                     self.editorMain();
                     return;
                 }

                 self.main();
             });

    }

    /// <summary>
    /// Boot sequence with a frame between stages: sound, asset elements, ID checks, agreement,
    /// table load, optional consent splash, then a wait until the tables parse.
    /// </summary>
    private IEnumerator operateSystem()
    {
        Sound.Creation(this);

        yield return null;
        // 1. 엘리먼트(리소스) 로드~.
        MonElements = Assets.GetElement<MonsterElements>("MonsterElements");
        ZomElements = Assets.GetElement<ZombieElements>("ZombieElements");
        FXElements  = Assets.GetElement<FXElements>("FXElements");
        UIElements = Assets.GetElement<UIElements>("UIElements");
        StageElements = Assets.GetElement<StageElements>("StageElements");

        yield return null;

        // The ID checks need both element sets loaded in the step above.
        Instance.MonElements.CheckIDValid();
        Instance.ZomElements.CheckIDValid();

        yield return null;

        bool needToWaitSplash = false;
        // Only a Korean system language needs the agreement; until it is accepted, the agreement
        // UI is shown and the loop below waits for IsAgreed.
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            if (PhoneInfo.IsKRAgreementAccepted)
            {
                IsAgreed = true;
            }
            else
            {
                IsAgreed = false;
                needToWaitSplash = true;
                GameObject agreeUIObj = GameObject.Instantiate(UIElements.Agreement.gameObject);
                agreeUIObj.transform.SetParent(this.transform);
                agreeUIObj.transform.localScale = Vector3.one;
                agreeUIObj.transform.localPosition = Vector3.zero;
                agreeUIObj.SetActive(true);
                // Run again so the canvas created just above also gets the screen match value.
                SetUIRatio();

                yield return null;

                BlackMask.SetActive(false);
            }
        }
        else
        {
            IsAgreed = true;
        }
        while (!IsAgreed)
        {
            yield return null;
        }

        yield return null;

        loadGameData();

        yield return null;

        // After an agreement, the push-consent splash is forced to the accepted wording and given
        // 3 seconds.
        if (needToWaitSplash)
        {
            yield return null;
            this.ShowPushConsentResult(true);
            yield return new WaitForSeconds(3f);
        }

        // The coroutine stays here while the table-error popup from loadGameData offers retries.
        while (!isCorrectTable)
        {
            yield return null;
        }

        // Mask and blocker are both left on when the coroutine ends, and main or editorMain runs
        // next.
        BlackMask.SetActive(true);
        Blocker.SetActive(true);

        yield return null;

        yield return null;
    }
    /// <summary>
    /// Replaces GameData with a fresh parse and rebuilds Lang from it, even when parsing fails. On
    /// failure a popup offers a retry, which blocks input for one second and calls this again.
    /// </summary>
    private void loadGameData()
    {
        GameData = new GameData();
        // 테이블 로드
        bool success = GameData.ParseTables();

        // 유저가 선택한 언어로 강제된다.
        eLang userLang = PhoneInfo.Language;
        // Localize reads the new GameData's LocalizeDic, so this must follow the assignment above.
        ChangeLanguage(userLang);

        if (success)
        {
            isCorrectTable = true;
            return;
        }

        showCheckDataPopup( () =>
        {
            Blocker.SetActive(true);
            GameObject waitObj = new GameObject("Wait");
            waitObj
                .UpdateAsObservable()
                .DelaySubscription(TimeSpan.FromSeconds(1))
                .Subscribe(_ => { // Action
                    Blocker.SetActive(false);
                    loadGameData();
                    UnityEngine.Object.Destroy(waitObj);
                });
        } );
    }

    /// <summary>
    /// On pause, data is saved only on a device, outside the new-game state, with a page past
    /// initialization and a tutorial step above 30; local notifications are registered on a device.
    /// On resume, time and network are checked before the page hears of the wake-up.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (!Application.isEditor && !App.Instance.NewGamePreserved
                && null != CurrentPage && CurrentScene != eScene.Initialize
                && null != UserProperty && App.Instance.UserProperty.Tutorial > 30)
            {
                UserProperty.SaveAllData();
            }

            if (!Application.isEditor && null != LocalPushMgr
                && null != CurrentPage && CurrentScene != eScene.Initialize)
            {
                LocalPushMgr.RegisterNotification();
            }
        }
        else
        {
            if (null == CurrentPage || CurrentScene == eScene.Initialize)
            {
                return;
            }

            // 서버 시간 체크 서버 장애시 체크 본다.
            CheckEnvironment();

            CurrentPage.OnApplicationWakeUp();
        }
    }

    public void CheckEnvironment()
    {
        CheckTime();  // 서버 시간 에러
        CheckNetwork();
    }

    /// <summary>
    /// Saves under the same device, new-game and page conditions as a pause but without the
    /// tutorial test, then flushes PlayerPrefs and registers notifications.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!Application.isEditor && !App.Instance.NewGamePreserved
            && null != CurrentPage && CurrentScene != eScene.Initialize)
        {
            UserProperty.SaveAllData();
        }

        PlayerPrefs.Save();

        LocalPushMgr.RegisterNotification();
    }

    #region User
    /// <summary>
    /// Loads the saved data, then refreshes the GameData status values and applies the energy
    /// options, in that order.
    /// </summary>
    public void InitializeUserProperty()
    {
        UserProperty = new UserProperty();
        UserProperty.LoadUserProperty();
        GameData.RefreshStatusValues();
        ApplyEnergyOptions();
    }

    /// <summary>
    /// The frame rate and the screen's sleep follow the user's options.
    /// </summary>
    public void ApplyEnergyOptions()
    {
        // 절전모드 
        if (UserProperty.EnergySave == 3)
            Application.targetFrameRate = 60;
        else if (UserProperty.EnergySave == 2)
            Application.targetFrameRate = 30;
        else if (UserProperty.EnergySave == 1)
            Application.targetFrameRate = 15;

        // An EnergySave value outside 1 to 3 above leaves the frame rate as it was; the sleep
        // setting is applied on every call.
        if (UserProperty.PreventSleep)
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        else
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
    #endregion User

    #region UI Methods
    #region 페이지
    /// <summary>
    /// Base of every page: building one signals the current page to dispose through OnDisposed,
    /// then takes its place as CurrentPage.
    /// </summary>
    public abstract class Page
    {
        public readonly App App; // 자신이 사용되는 앱
        public readonly Broadcaster OnDisposed;
        protected Broadcaster.MIC onDisposedMIC = new Broadcaster.MIC();
        public abstract void OnApplicationWakeUp();

        public Page(App app)
        {
            App = app;
            OnDisposed = onDisposedMIC.Broadcaster;

            // 이전 page 리소스 정리
            if (app.CurrentPage != null)
                app.CurrentPage.onDisposedMIC.Say();

            app.CurrentPage = this;
        }
    }

    /// <summary>
    /// Set only by the Page constructor.
    /// </summary>
    public Page CurrentPage { get; private set; }

    /// <summary>
    /// Opens a part of a page: for the lobby, its research group, after the interstitial that
    /// entering research may show.
    /// </summary>
    public void SwitchPage(PageType page, bool reload, PageLobby_Function function)
    {
        // Requires the lobby to be current; OpenResearch runs when the interstitial closes, or at
        // once when none is shown.
        var lobby = (LobbyPage)CurrentPage;
        RequestInterstitialAD(0, Intermezzo.EnterResearch, lobby.OpenResearch);
    }

    /// <summary>
    /// Leaves the lobby for the battle of the given stage (or showdown stage): the lobby's scene is
    /// unloaded first, as the title's is before the lobby comes.
    /// </summary>
    public void GotoBattle(int stage, bool isShowdown = false)
    {
        // The flag is set before the lobby scene unloads; the battle page is built only once the
        // unload completes.
        CommonResources.IsMoveToBattle = true;
        new SceneAsset<Scene_Lobby>("Scene_Lobby").GetUnloadObservable().DoOnCompleted(() =>
        {
            new BattlePage(this, stage, isShowdown);
        }).Subscribe();
    }

    /// <summary>
    /// The research report of the player's progress.
    /// </summary>
    public ResearchReport Report
    {
        // Built on first read and reused after that.
        get
        {
            if (report == null)
                report = new ResearchReport();
            return report;
        }
    }
    private ResearchReport report;
    #endregion 

    #region 언어

    /// <summary>
    /// Snapshot of every word in one language, copied from GameData.LocalizeDic when built, so a
    /// language change creates a new instance.
    /// </summary>
    public class Localize
    {
        eLang lang; // 현재 참조중인 언어
        Dictionary<int, string> words = new Dictionary<int, string>(); // 동적으로 바꿀 수 있는 컨테이너를 만듭니다.

        #region Tools
        public Localize(eLang _lang)
        {
            lang = _lang;
            words.Clear();

            foreach (var pair in Instance.GameData.LocalizeDic)
            {
                words.Add(pair.Key, pair.Value.Word[lang]);
            }
        }
        #endregion

        #region Properties
        public eLang Current { get { return lang; } }
        #endregion

        #region Functions

        #region 단어 및 문구의 번역

        public string Word(int stringID)
        {
            // An unknown ID throws KeyNotFoundException from the dictionary.
            return words[stringID];
        }

        public string Boss(int nameID)
        {
            return Word(nameID);
        }

        /// <summary>
        /// Abbreviates with localized unit words: thousands from 10,000, millions from a million,
        /// billions from a billion, with one decimal below 100 of the unit. For example 12,345
        /// gives 12.3 plus the thousands word, and 9,999 gives 9,999. Zero formats as an empty
        /// string under #,###.
        /// </summary>
        public string Unit(Int64 digit)
        {
            if (digit >= bill)
            {
                double f = digit / bill;
                if (digit >= bill100)
                    return string.Format("{0:#,###}{1}", f, Word(2000003));
                else
                    return string.Format("{0:#,###.#}{1}", f, Word(2000003));
            }
            else if (digit >= mill)
            {
                double f = digit / mill;
                if (digit >= mill100)
                    return string.Format("{0:#,###}{1}", f, Word(2000002));
                else
                    return string.Format("{0:#,###.#}{1}", f, Word(2000002));
            }
            else if (digit >= kilo10)
            {
                double f = digit / kilo;
                if (digit >= kilo100)
                    return string.Format("{0:#,###}{1}", f, Word(2000001));
                else
                    return string.Format("{0:#,###.#}{1}", f, Word(2000001));
            }
            else
            {
                return string.Format("{0:#,###}", digit);
            }
        }

        /// <summary>
        /// Same thresholds as Unit with a space before the unit word, and thousands only when
        /// toShort is true. Below that, #,##0 shows 0 for zero; with toShort false, 250,000 prints
        /// in full.
        /// </summary>
        public string Gold(Int64 digit, bool toShort = true)
        {
            // 요구 프로토 타입... 조금 황당함.
            if (digit >= bill)
            {
                double f = digit / bill;
                if (digit >= bill100)
                    return string.Format("{0:#,###} {1}", f, Word(2000003));
                else
                    return string.Format("{0:#,###.#} {1}", f, Word(2000003));
            }
            else if (digit >= mill)
            {
                double f = digit / mill;
                if (digit >= mill100)
                    return string.Format("{0:#,###} {1}", f, Word(2000002));
                else
                    return string.Format("{0:#,###.#} {1}", f, Word(2000002));
            }
            else if (toShort && digit >= kilo10)
            {
                double f = digit / kilo;
                if (digit >= kilo100)
                    return string.Format("{0:#,###} {1}", f, Word(2000001));
                else
                    return string.Format("{0:#,###.#} {1}", f, Word(2000001));
            }
            else
            {
                return string.Format("{0:#,##0}", digit);
            }
        }

        /// <summary>
        /// Whole hours, the days counted in. Example: 90 min shows 1 hour; under an hour the raw
        /// minutes are shown.
        /// </summary>
        public string TimeMinToHH(int digit)
        {
            TimeSpan ts = TimeSpan.FromMinutes(digit);
            // TotalHours is truncated, so 150 minutes gives 2, and 59 minutes gives 0 and falls to
            // the minutes text.
            int tsHour = (int)ts.TotalHours;
            
            // 시 단위 이상임.
            if(tsHour != 0)
            {
                return string.Format(Word(30001), tsHour);
            }
            // 시 단위 까지만 사용이므로 나머지는 출력하지 않음.
            else
            {
                return string.Format(Word(30002), digit);
            }
            
        }

        /// <summary>
        /// Hours appear only from one hour up and count total hours, so days fold in: 3725 s gives
        /// 01:02:05, 90000 s gives 25:00:00 and 65 s gives 01:05.
        /// </summary>
        public string TimeSecToHHMMSS(int digit)
        {
            string HH = string.Empty;
            string MM = string.Empty;
            string SS = string.Empty;

            TimeSpan ts = TimeSpan.FromSeconds(digit);

            if(ts.TotalHours >= 1)
            {
                HH = string.Format("{0:00}:", (int)ts.TotalHours );
            }

            MM = string.Format("{0:00}:", ts.Minutes );
            SS = string.Format("{0:00}", ts.Seconds );

            return string.Format("{0}{1}{2}", HH, MM, SS);
        }

        public string TimeMinToHHMM(int digit)
        {
            TimeSpan ts = TimeSpan.FromMinutes(digit);

            string HHMM = string.Empty;
            int hour  = (int)ts.TotalHours;
            int min   = ts.Minutes;

            if(hour != 0 && min != 0)
            {
                // The minute template's {0} is renumbered to {1}, so one Format call fills both
                // parts: 125 minutes yields the hour text for 2 and the minute text for 5.
                HHMM = string.Format("{0} {1}", Word(30001), Word(30002).Replace("{0}", "{1}") );
                return string.Format(HHMM, hour, min);
            }
            else if(hour != 0 && min == 0)
            {
                return string.Format(Word(30001), hour);
            }
            else if(hour == 0 && min != 0)
            {
                // Exact hours skip the minutes, and under an hour only the minutes show.
                return string.Format(Word(30002), min);
            }
            else
            {
                return string.Format(Word(30002), min);
            }
        }

        /// <summary>
        /// The thresholds are doubles, so the divisions above are floating point: 1,234,567 / mill
        /// gives 1.234567.
        /// </summary>
        const double kilo = 1000;
        const double kilo10 = 10000;
        const double kilo100 = 100000;

        const double mill = 1000000;
        const double mill100 = 100000000;

        const double bill = 1000000000;
        const double bill100 = 100000000000;
        #endregion

        #endregion
    }


    /// <summary>
    /// Each language's name written in that language.
    /// </summary>
    public Dictionary<eLang, string> LanguageWord = new Dictionary<eLang, string>()
    {
        {eLang.EN, "English"},
        {eLang.JP, "日本語"},
        {eLang.ZhHant, "繁體中文"},
        {eLang.KR, "한국어"},
        {eLang.DE, "Deutsch"},
        {eLang.FR, "Français"},
    };

    public Localize Lang { get; private set; }
    Broadcaster<eLang>.MIC onChangeLang = new Broadcaster<eLang>.MIC();
    public Broadcaster<eLang> OnChangeLang { get { return onChangeLang.Broadcaster; } }

    /// <summary>
    /// Builds a new Localize, tells listeners, then stores the language in PhoneInfo. It must run
    /// after GameData exists, because the constructor reads its LocalizeDic.
    /// </summary>
    public void ChangeLanguage(eLang _lang)
    {
        Lang = new Localize(_lang);
        onChangeLang.Say(_lang);

        // 언어에 따른 폰트 변경.
        PhoneInfo.Language = _lang;
    }




    #endregion

    #region 팝업메세지는 어떻게 보여줄까?
    /// <summary>
    /// Takes a message from the UIPopMsg pool and shows it. After its text event it fades out at
    /// speed 24 and goes back to the pool.
    /// </summary>
    public void ShowPopMsg(string msgText, int fontSize, Color fontColor, Vector2 popPos, UITextMeshShadow.eMoveType moveType, float lifeTime = 1f, float moveSpeed = 1f)
    {
        var pop = UIPopMsg.ShowPopMsg(msgText);
        pop.FontSize = fontSize;
        pop.FontColor = fontColor;
        pop.transform.position = popPos;
        pop.MoveSpeed = moveSpeed;
        pop.LifeTime = lifeTime;
        pop.gameObject.SetActive(true);
        pop.TextShowEvent(moveType).Subscribe(_ => {
            // The fade disables every GraphicRaycaster and the back key until it completes.
            FadeOutWindow(pop.gameObject, 24f).Subscribe( end => {
                UIPopMsg.PushPopMsg(pop);
            });
        });
    }
    #endregion

    #region 잠깐 나타나는 문구
    public void ShowSplash(string spText)
    {
        UISplash.ShowSplash( spText );
    }
    #endregion

    #region 팝업 창은 어떻게 보여줄지

    /// <summary>
    /// The head is the popup on screen; the others wait in order.
    /// </summary>
    Queue<UIWindowInfo> popupWindowQueue = new Queue<UIWindowInfo>();          // 팝업 윈도우 정보 생성
    /// <summary>
    /// Shows the popup at once when none is showing, else queues it. While it shows, its buttons
    /// and one back-key entry can each close it once. Closing dequeues the head and shows the next
    /// popup, re-enabling zombie touch when the queue is empty.
    /// </summary>
    public void ShowPopupWindow(UIWindowInfo popupInfo)
    {
        // 만약 지금 팝업 보여지는 중이 아니면.
        if (popupWindowQueue.Count == 0 || (popupWindowQueue.Count > 0 && !UIPopupWindow.gameObject.activeSelf))
        {
            // A queued popup that is shown next is already the head.
            if (popupWindowQueue.Count == 0 || popupWindowQueue.Peek() != popupInfo)
                popupWindowQueue.Enqueue(popupInfo);

            //팝업창에서 뒷 레이어의 좀비 터치 무시
            SetZombieDisableTouch();

            //팝업창에 들어갈 텍스트들
            UIPopupWindow.SetText(popupInfo);

            // 두번 눌림 방지
            List<IDisposable> disposer = new List<IDisposable>();

            // 창 닫기 버튼 그자체가 리턴시키기도 하고, BackAction 설정시 호출되기도 한다.
            Action<bool> close = backKey =>
            {
                // A button close pops this popup's own back handler; a back-key close skips that,
                // since main has already popped it.
                if (!backKey)
                    BackKeyExecute.Pop();             // 닫기 버튼 눌림으로 닫히는 경우 스택에서 팝업

                UIPopupWindow.gameObject.SetActive(false);   // 팝업창 닫기

                Sound.Fx.Play( eSFXType.UI, "UI_ListClose" );
                popupWindowQueue.Dequeue();                 // 현재 보이는 팝업 정보 삭제
                if (popupWindowQueue.Count > 0)             // 팝업 대기 리스트에 팝업 창이 있으면
                {
                    // The next entry, now the head, is shown; the window is already inactive.
                    ShowPopupWindow(popupWindowQueue.Peek());  // 다시 창 보여주기
                }
                else
                    SetZombieEnableTouch();

                // Disposing every button subscription keeps the other buttons from closing a
                // window that is already closed.
                for (int i = 0; i < disposer.Count; i++)
                {
                    disposer[i].Dispose(); // 더 이상 안 눌리게 처리
                }
            };

            // The actions are read from UIPopupWindow after SetText, so whatever state the window
            // holds decides which buttons get wired.
            if (UIPopupWindow.LBttnAction != null)
            {
                // First() takes a single click, so a double tap closes the window only once.
                var buttonDisposer = UIPopupWindow.LButton.OnClickAsObservable()
                   .First()
                   .Subscribe(x => {
                       UIPopupWindow.LBttnAction();
                       close(false);
                   });
                disposer.Add(buttonDisposer);
            }

            // 중간버튼 설치되어 있으면.
            if (UIPopupWindow.MBttnAction != null)
            {
                var buttonDisposer = UIPopupWindow.MButton.OnClickAsObservable()
                   .First()
                   .Subscribe(x => {
                       UIPopupWindow.MBttnAction();
                       close(false);
                   });
                disposer.Add(buttonDisposer);
            }

            // 오른쪽버튼 설치되어 있으면.
            if (UIPopupWindow.RBttnAction != null)
            {
                var buttonDisposer = UIPopupWindow.RButton.OnClickAsObservable()
                   .First()
                   .Subscribe(x => {
                       UIPopupWindow.RBttnAction();
                       close(false);
                   });
                disposer.Add(buttonDisposer);
            }

            // The back key plays a sound, runs BackAction, then closes with backKey true; a null
            // BackAction throws NullReferenceException here.
            BackKeyExecute.Push(() => {
                Sound.Fx.Play( eSFXType.UI, "UI_TurnOn" );
                popupInfo.BackAction();
                close(true);
                }); // 팝업 창이 닫혀질 때 백키를 눌러야만 빠져나가기 처리


            Sound.Fx.Play( eSFXType.UI, "UI_ListOpen" );
            UIPopupWindow.gameObject.SetActive(true);         // 마침내 창 띄우기
        }
        // 넣기만 하기
        else
        {
            // A queued popup is shown later, from close, in queue order.
            popupWindowQueue.Enqueue(popupInfo);
        }

    }

    // 게임 종료창
    public void ShowGameExitWindow( Action backAction, bool showMoreGames=false){
        // No exit window is shown on iPhone.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return;

        var langSystem = Application.systemLanguage;
        // Unsupported system languages fall back to English. Once Lang exists, the chosen entry's
        // strings are overwritten with localized words, which later calls also read.
        var supports = gameExitText.ContainsKey( langSystem ) ? langSystem : SystemLanguage.English;
        if( Lang != null )
        {
            gameExitText[supports][0] = Lang.Word( 90000003 );
            gameExitText[supports][1] = Lang.Word( 90000022 );
            gameExitText[supports][2] = Lang.Word( 90002 );
        }

        UIWindowInfo exitWindow = new UIWindowInfo();
        exitWindow.Title        = gameExitText[supports][0];
        exitWindow.Content      = gameExitText[supports][1];
        exitWindow.IsQuitGameWindow = true;
        
        exitWindow.LBttnText   = gameExitText[supports][0];

        exitWindow.LBActive     = true;
        // Quitting from the lobby saves the data first.
        exitWindow.LBttnAction  = ()
                =>{ 
                    if (CurrentScene == eScene.Lobby)
                    {
                        if (null != UserProperty)
                            UserProperty.SaveAllData();
                    }

                    Application.Quit();
                };

        if( showMoreGames )
        {
            exitWindow.UseMargin = true;
            exitWindow.MBttnText = "More\nGames";
            exitWindow.MBActive  = true;
            exitWindow.MBttnAction = () => OpenVelrovoMoreGames();
        }

        //정말 나가시겠습니까 창 NO버튼 
        exitWindow.RBActive    = true;
        exitWindow.RBttnText   = gameExitText[supports][2];
        // Cancel and the back key both run backAction.
        exitWindow.RBttnAction = backAction;

        //외부 백키 대신 내부 백키눌림 
        exitWindow.BackAction  = backAction;

        exitWindow.WidthSize   = showMoreGames ? 140 : 120;
        exitWindow.HeightSize  = 80;
        ShowPopupWindow(exitWindow);
    }

    /// <summary>
    /// Built-in texts for use before Lang exists.
    /// </summary>
    Dictionary<SystemLanguage, string[]> gameExitText = new Dictionary<SystemLanguage, string[]>()
    {    //Title, Content,    Cancel
      {SystemLanguage.Korean,  new[] { "게임 종료", "게임을 종료하시겠습니까?", "취소" } },
      {SystemLanguage.English, new[] {"Exit Game", "Do you want to exit game?", "Cancel"} }
    };

    /// <summary>
    /// Closes the exit window through its right button, which runs the cancel action and the normal
    /// close path; other popups are left as they are.
    /// </summary>
    public void CloseQuitGameWindow()
    {
        if(popupWindowQueue.Count > 0)
        {
            var current = popupWindowQueue.Peek();
            if(UIPopupWindow.gameObject.activeSelf && current.IsQuitGameWindow){
                UIPopupWindow.RButton.onClick.Invoke();
            }
        }
    }
    
    // 단순히 확인만 누르는 1버튼 팝업을 띄운다.
    public void ShowOneButtonPopup(string title, string content, string button, System.Action onClose, bool isShowButtonOnlyForAndroid, int _height = 120)
    {
        // BlockerNoIndicator stays on until the button or the back key runs onClose.
        BlockerNoIndicator.SetActive(true);

        UIWindowInfo errorWindow = new UIWindowInfo();
        errorWindow.Title = title;
        errorWindow.Content = content;
        errorWindow.UseMargin = false;

        errorWindow.MBActive = false;
        errorWindow.RBActive = false;

        // Both branches wire the same button: the first applies off iPhone even with empty text,
        // and the second needs text.
        if (isShowButtonOnlyForAndroid && Application.platform != RuntimePlatform.IPhonePlayer )
        {
            errorWindow.LBActive = true;
            errorWindow.LBttnText = button;

            errorWindow.LBttnAction = () =>
            {
                BlockerNoIndicator.SetActive(false);
                onClose();
            };
        }
        else if(false == string.IsNullOrEmpty(button) )
        {
            errorWindow.LBActive = true;
            errorWindow.LBttnText = button;

            errorWindow.LBttnAction = () =>
            {
                BlockerNoIndicator.SetActive(false);
                onClose();
            };
        }
        else
        {
            // With no button, only the back key closes this popup.
            errorWindow.LBActive = false;
        }

        errorWindow.WidthSize = 135;
        errorWindow.HeightSize = _height;
        
        errorWindow.BackAction = () => { BlockerNoIndicator.SetActive(false); onClose(); };
        
        ShowPopupWindow(errorWindow);
    }

    /// <summary>
    /// Korean only: splashes today's local date and whether push consent was given, forced to given
    /// when forceAgree is true.
    /// </summary>
    public void ShowPushConsentResult(bool forceAgree = false)
    {
        if(PhoneInfo.Language == eLang.KR)
        {
            string appText = "{0}년 {1}월 {2}일\n [전국좀비자랑] 푸시 알림 수신 동의";
            string condition = " {0}되었습니다.";
            var now = DateTime.Now;

            appText = string.Format(appText, now.Year, now.Month, now.Day);
            if(forceAgree || UserProperty.PushNotice)
            {
                condition = string.Format(condition, "처리");
            }
            else
            {
                condition = string.Format(condition, "거부");
            }

            string splashText = appText + condition;
            ShowSplash(splashText);
        }
    }

    // 별점 처리 창.
    public void ShowRatePopup()
    {
        // Once the player has rated or declined, this popup is never shown again.
        if(UserProperty.DidRating){
            return;
        }

        BlockerNoIndicator.SetActive(true);

        // Remind later closes without saving, so the popup can come back.
        Action onRemind  = () =>
        {
            BlockerNoIndicator.SetActive(false);
        };

        Action onDeclined  = () =>
        {
            UserProperty.DidRating = true;
            UserProperty.SaveAllData();
            BlockerNoIndicator.SetActive(false);
        };

        Action onRated  = () =>
        {
            UserProperty.DidRating = true;
            UserProperty.SaveAllData();
            BlockerNoIndicator.SetActive(false);
        };

        // 스토어 앱 이동 Url.
        string androidAppUrl = "market://details?id=APP_PACKAGE_ID";

        // 맨 처음 창
        UIWindowInfo rateWindow    = new UIWindowInfo();
        rateWindow.Title           = Lang.Word( 80000001 );
        rateWindow.Content         = Lang.Word( 80000002 );
        
        rateWindow.UseMargin       = true;
        
        rateWindow.LBActive        = true;
        rateWindow.LBttnText       = Lang.Word( 80000003 );
        rateWindow.LBttnAction     = onRemind;
        
        rateWindow.MBActive        = true;
        rateWindow.MBttnText       = Lang.Word( 80000004 );
        rateWindow.MBttnAction     = onDeclined;
        
        rateWindow.RBActive        = true;
        rateWindow.RBttnText       = Lang.Word( 80000005 );
        rateWindow.RBttnAction     = () => {
            onRated();
            Application.OpenURL(androidAppUrl);
        };
        
        rateWindow.WidthSize       = 150;
        rateWindow.HeightSize      = 90;

        // The back key acts like remind later.
        rateWindow.BackAction      = () => { rateWindow.LBttnAction(); };

        ShowPopupWindow(rateWindow);                                                       
    }

    /// <summary>
    /// Table-error popup with built-in texts, since Lang may not exist yet. Quit asks through the
    /// exit window, whose cancel reopens this popup; retry runs onRetry; support opens a help page
    /// and leaves Blocker on.
    /// </summary>
    private void showCheckDataPopup( Action onRetry )
    {
        // Lowers the Blocker raised by a previous retry so the popup can take input.
        Blocker.SetActive( false );

        Dictionary<SystemLanguage, string[]> memoText = new Dictionary<SystemLanguage, string[]>()
        {    //Title, Content,                                 Exit,    Retry,  Support
          {SystemLanguage.Korean,  new[] { "게임 데이터 오류", "게임 데이터에 문제가 있습니다.", "게임종료", "다시시도", "문의하기" } },
          {SystemLanguage.English, new[] { "Invalid Game Data", "Something wrong to load game data.", "Quit", "Try Again", "Ask"} }
        };
        
        var sys  = Application.systemLanguage;
        if (!memoText.ContainsKey(sys))  sys = SystemLanguage.English;

        UIWindowInfo memoWindow      = new UIWindowInfo();
        memoWindow.Title             = memoText[sys][0];
        memoWindow.Content           = memoText[sys][1];

        if( Application.platform != RuntimePlatform.IPhonePlayer )
        {
            memoWindow.LBttnText         = memoText[sys][2];
            memoWindow.LBActive          = true;
            memoWindow.LBttnAction       = () => { 
                ShowGameExitWindow( () => { showCheckDataPopup( onRetry ); } );
            };
            memoWindow.UseMargin = true;
            memoWindow.MarginPos = 1;
        }
        else
        {
            memoWindow.LBActive          = false;
        }

        memoWindow.MBActive          = true;
        memoWindow.MBttnText         = memoText[sys][3];
        // onRetry is the one-second delayed reload passed in by loadGameData.
        memoWindow.MBttnAction       = () => { onRetry(); };
        
        memoWindow.RBActive          = true;
        memoWindow.RBttnText         = memoText[sys][4];
        memoWindow.RBttnAction       = () => {
            Blocker.SetActive( true );
            if(Application.systemLanguage == SystemLanguage.Korean)
            {
                Application.OpenURL( "https://support.example/hc/ko" );    
            }else{
                Application.OpenURL( "https://support.example/hc/en-us" );    
            }
            
        };

        memoWindow.BackAction = () => { 
            ShowGameExitWindow( () => { showCheckDataPopup( onRetry ); } );
        };

        memoWindow.WidthSize       = 155;
        memoWindow.HeightSize      = 100;

        // Resets the back-key wait to zero so Escape reaches this popup's back action even during
        // boot.
        RequestWaitBackkey = 0;
        ShowPopupWindow(memoWindow);
    }


    #endregion

    #region Cross Promotion
    /// <summary>
    /// Does nothing until the cross-promotion has loaded.
    /// </summary>
    public void RequestCrossPromotionAD()
    {
        if (IsLoadedCrossPromotion) CrossPromotionWindow.ShowAD();
    }

    /// <summary>
    /// Cold observable: each subscription disables every raycaster, raises RequestWaitBackkey and
    /// plays the fade. When the fade ends, it re-enables the raycasters still alive, lowers the
    /// wait and emits once before completing.
    /// </summary>
    public UniRx.IObservable<Unit> FadeInWindow( GameObject window, float speed = 16f, bool needBlock = true )
    {
        var ret = UniRx.Observable.Create<Unit>( observer =>
        {
            UnityEngine.UI.GraphicRaycaster[] AllRaycasters = null;
            if( needBlock )
            {
                AllRaycasters = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.GraphicRaycaster>();
                // 모든 창 터치 막아~
                for(int i=0; i<AllRaycasters.Length; ++i)
                {
                    AllRaycasters[i].enabled = false;
                }
            }
            
            RequestWaitBackkey += 1;
            var fadeIn      = new FadeInWindow(window, 8f);
            var fadeInCancel = Observable.FromMicroCoroutine( () =>  fadeIn.UIPlayFadeIn() )
                            .Subscribe( _ => {
                                if( needBlock )
                                {
                                    for(int i=0; i<AllRaycasters.Length; ++i)
                                    {
                                        // Raycasters destroyed during the fade are skipped.
                                        if(null != AllRaycasters[i])
                                            AllRaycasters[i].enabled = true;
                                    }
                                }
                                    
                                RequestWaitBackkey -= 1;
                                observer.OnNext( Unit.Default );
                                observer.OnCompleted();
                            }
                            );
            return UniRx.Disposable.Create( () => { 
                fadeInCancel.Dispose();
                }
                );
        });
        
        return ret;
    }

    /// <summary>
    /// Works like FadeInWindow but plays the fade-out at the given speed.
    /// </summary>
    public UniRx.IObservable<Unit> FadeOutWindow( GameObject window, float speed = 24f, bool needBlock = true)
    {
        var ret = UniRx.Observable.Create<Unit>( observer =>
        {
            UnityEngine.UI.GraphicRaycaster[] AllRaycasters = null;
            if( needBlock )
            {
                AllRaycasters = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.GraphicRaycaster>();
                // 모든 창 터치 막아~
                for(int i=0; i<AllRaycasters.Length; ++i)
                {
                    AllRaycasters[i].enabled = false;
                }
            }

            RequestWaitBackkey += 1;
            var fadeOut = new FadeOutWindow(window, speed);
            var fadeOutCancel = Observable.FromMicroCoroutine( () =>  fadeOut.UIPlayFadeOut() )
                            .Subscribe( _ => {
                                if( needBlock )
                                {
                                    for(int i=0; i<AllRaycasters.Length; ++i)
                                    {
                                        if(null != AllRaycasters[i])
                                            AllRaycasters[i].enabled = true;
                                    }
                                }

                                RequestWaitBackkey -= 1;
                                observer.OnNext( Unit.Default );
                                observer.OnCompleted();
                            }
                                );
            return UniRx.Disposable.Create( () => { 
                fadeOutCancel.Dispose();
                }
                );
        });
        
        return ret;
    }
    #endregion

    #region 패키지별 UI 조정용 짐벌

    /// <summary>
    /// Applies PhoneInfo.ScreenMatchValue to every CanvasScaler that exists now; canvases created
    /// later need another call, as operateSystem makes for the agreement UI.
    /// </summary>
    public void SetUIRatio()
    {
        // 0일 경우 조정하지 않는다.
        if (PhoneInfo.ScreenMatchValue == 0f)
            return;

        // width : height 비율
        float num = PhoneInfo.ScreenMatchValue;

        var scaler = FindObjectsOfType<UnityEngine.UI.CanvasScaler>();

        for(int i=0; i<scaler.Length; i++)
        {
            scaler[i].matchWidthOrHeight = num;
        }
    }
    #endregion

    #endregion

    #region Editor Main
    /// <summary>
    /// In play mode it loads the App scene additively, sets Editor and makes that scene active. The
    /// scene change then triggers activated, which runs editorMain instead of main. Outside play
    /// mode it does nothing.
    /// </summary>
    public static void EditorMain(EditorApp editor)
    {
        if (Application.isPlaying)
        {
            Assets.LoadLevelAdditive( sceneName, () =>
            {
                var app = App.Instance;
                app.Editor = editor;
                SceneManager.SetActiveScene( SceneManager.GetSceneByName( sceneName ) );
            });
            return;
        }
    }

    void editorMain()
    {
    }
    #endregion
}
