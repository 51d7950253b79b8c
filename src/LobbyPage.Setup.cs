/*
 * Builds the lobby screen in two parts. lobbyLoading is a coroutine that moves the loading curtain
 * forward while it prepares the research, shop, showdown and dispatch windows and creates the
 * user's zombies. It then fills the counters, restores the dispatch, overload, ad buff and auto
 * production timers, and hooks game-wide events. bindMainGUI wires the lobby buttons to their
 * windows, mostly through UniRx click streams. Both share the bind references, the user data in
 * up, the dispatchZombies list and popupBttnCancelers, whose subscriptions are cleared when a
 * popup hides. Many long-lived subscriptions are handed to OnDisposed so that they end with the
 * page.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;

public partial class LobbyPage : App.Page
{
    #region res변수
    /// <summary>
    /// Static, so a single value is shared by every LobbyPage instance and is not reset when a new
    /// page is built; it starts as true.
    /// </summary>
    private static bool isInventionAllMax = true;
    #endregion

    /// <summary>
    /// Static queue of deferred actions, so one queue is shared by every LobbyPage instance rather
    /// than belonging to one page.
    /// </summary>
    private static Queue<Action> accountLevelUpQueue = new Queue<Action>();

    /// <summary>
    /// Runs as a coroutine. Each yield return null gives up one frame, so the loading curtain can
    /// draw its new Process value before the next block of setup runs. The order matters: windows
    /// are switched on, initialised, filled and switched off again, then CommonResources.Initialize
    /// runs, then timers and event handlers are attached. The curtain reaches 1 only after the
    /// optional interstitial ad and the tutorial start.
    /// </summary>
    private IEnumerator lobbyLoading()
    {
        // Raised for the whole load and lowered again by the last line, so the two must stay
        // paired; any early exit added to this coroutine needs its own decrement.
        ++App.RequestWaitBackkey;
        App.LoadingCurtain.Process = 0.1f;
        yield return null;

        // Places the top banner in the page canvas before any window is built, and the reward
        // notice starts hidden.
        App.TopBannerControl(bind.UICanvas, bind.TopBannerGuide);
        bind.RewardNoticeIcon.SetActive(false);

        initializeSelectBattleStage();

        // 초기 비활성화되어 있었던 UI들을 모두 활성/초기화 한다.
        bind.SubResearchButtonParent.SetActive(true);
        // Activating these objects before their initialize calls lets the setup below run on
        // active objects; each of them is switched off again once the data is filled in.
        bind.DispatchUI.gameObject.SetActive(true);
        bind.RewardsParent.SetActive(true);
        bind.ReportUI.gameObject.SetActive(true);
        bind.OptionUI.gameObject.SetActive(true);
        bind.ShowdownWindow.gameObject.SetActive(true);
        bind.CandyShopUI.gameObject.SetActive(true);

        App.LoadingCurtain.Process = 0.2f;
        yield return null;

        // 좀비 파견 연구
        initializeResearchZombieUI();
        App.LoadingCurtain.Process = 0.3f;
        yield return null;
        // 전투력 강화 연구
        initializeResearchBattleUI();
        // 한정 상품 보기
        initializeResearchProductUI();
        // 기술 연구
        initializeInventionUI();
        // 캔디 샵
        initializeCandyShopGoods(false);
        App.LoadingCurtain.Process = 0.6f;
        yield return null;

        // 쇼다운 UI 초기화
        bind.ShowdownButton.ShowdownButtonInitialize();
        // The showdown button and the items of the showdown window are prepared before the zombies
        // are created.
        bind.ShowdownWindow.InitShowdownItems();

        // 좀비 생성
        yield return createUserZombies();        
        // The yield on createUserZombies above waits for that coroutine to finish before the
        // curtain moves to 0.8 and the counters are filled.
        App.LoadingCurtain.Process = 0.8f;
        yield return null;

        // 좀비 정보
        bind.CurrentZomCountText.text = up.ZombieList.Count.ToString();
        // The four texts together read like 12/40 (3/10): the current and maximum zombie count,
        // then the stored newbie stack and its cap, with each text carrying its own slash or
        // bracket.
        bind.MaxZombieCountText.text = string.Format("/{0}", App.GameData.MaxZombieInvenCount);
        bind.CurrentStackText.text = string.Format("({0}", up.NewbieStackCount);
        bind.MaxStackText.text = string.Format("/{0})", App.GameData.MaxZombieStackCount);
        // 화폐
        bind.GoldText.text = App.Lang.Gold(up.Gold.Value, false);
        // The format #,##0 groups thousands, so 1234567 gems show as 1,234,567; gold goes through
        // App.Lang.Gold instead.
        bind.GemText.text = string.Format("{0:#,##0}", up.Gem.Value);
        // 어카운트
        bind.AwarenessUI.AccountLevel.text = up.AccountLevel.ToString();

        // UI를 로드하며 월드 컨버스에 생성된 UI들을 모두 닫는다.
        firmingUIClear();
        // Every window switched on before initialisation is switched off again here. A new window
        // that needs setup while active belongs in both lists.
        bind.AutoCompositeMsg.gameObject.SetActive(false);
        bind.AutoProductMsg.gameObject.SetActive(false);
        bind.OptionUI.gameObject.SetActive(false);
        bind.AccountLevelUpUI.gameObject.SetActive(false);
        bind.SubResearchButtonParent.SetActive(false);
        bind.DispatchCompleteUI.gameObject.SetActive(false);
        bind.DispatchCancelUI.gameObject.SetActive(false);
        bind.DispatchUI.gameObject.SetActive(false);
        bind.RewardsParent.SetActive(false);
        bind.ReportUI.gameObject.SetActive(false);
        bind.ShowdownWindow.gameObject.SetActive(false);
        bind.CandyShopUI.gameObject.SetActive(false);

        // 파견 UI에 스프라이트들 설정 :: 에셋 로딩이 완료된 후에 파견 UI가 로딩되야 함
        CommonResources.Initialize();

        // 어카운트 레벨별 해금되는 기능들
        funcByAccountLevel();

        // 만약 파견중이라면 파견 타이머 돌림
        if (up.Dispatch.IsDispatched)
        {
            // 파견 데이터 갱신
            if (up.Dispatch.ScheduledFinishTime <= App.CurrentTime)
                finishDispatch();
            // 아직 파견 시간이 남은 경우
            else
            {
                // 이미 파견 완료한 좀비는 제외하고 좀비 리스트를 만든다.
                List<Zombie> currentZombie = App.GetCurrentZombies();
                // dispatchZombies is rebuilt only from zombies flagged as dispatched. The battle
                // button compares its count with the current zombies, and the dispatch window
                // lists its entries.
                foreach (Zombie zom in currentZombie)
                    if (zom.LobbyData.IsDispatched)
                        dispatchZombies.Add(zom);

                // The timer coroutine is tied to the page: when the page is disposed the
                // subscription is disposed and dispatchTimeCount stops. Each coroutine started
                // through Observable in this method follows this pattern.
                IDisposable cancel = Observable.FromCoroutine(dispatchTimeCount).Subscribe();
                OnDisposed.SubscribeOnce(() => cancel.Dispose());
            }
        }
        // 초강화 이펙트 관련
        if (up.OverloadRemainTime > TimeSpan.Zero)
        {
            // While overload time remains, two routines run side by side: executeOverload as a
            // regular coroutine and overloadComposite as a micro coroutine. Both stop with the
            // page.
            IDisposable cancel = Observable.FromCoroutine(executeOverload).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel.Dispose());
            IDisposable cancel2 = Observable.FromMicroCoroutine(overloadComposite).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel2.Dispose());
        }
        // 초강화 광고 버프 체크
        if (up.CoolTimeDic[eCoolTime.ADGoldBuff] > App.CurrentTime)
        {
            // Reached when the gold ad buff's end time is still later than now. The flag set here
            // is what the OnFinishAD handler below checks to extend this buff. The attack and
            // speed checks that follow use the same rule with their own cool-time keys.
            CommonResources.IsUnderBuffGold = true;
            bind.BuffIconGold.gameObject.SetActive(true);
        }
        else
        {
            bind.BuffIconGold.gameObject.SetActive(false);
        }
        if (up.CoolTimeDic[eCoolTime.ADAttBuff] > App.CurrentTime)
        {
            CommonResources.IsUnderBuffAttack = true;
            bind.BuffIconAttack.gameObject.SetActive(true);
        }
        else
        {
            bind.BuffIconAttack.gameObject.SetActive(false);
        }
        if (up.CoolTimeDic[eCoolTime.ADSpeedBuff] > App.CurrentTime)
        {
            CommonResources.IsUnderBuffSpeed = true;
            bind.BuffIconSpeed.gameObject.SetActive(true);
        }
        else
        {
            bind.BuffIconSpeed.gameObject.SetActive(false);
        }

        // 좀비 컴포지트 이펙트 계산
        Color goldColor = new Color(246f / 255f, 237f / 255f, 79f / 255f, 1);
        // Runs on each zombie merge reported through App.OnZombieComposite. The Action it returns
        // unsubscribes, and it is handed to OnDisposed so the handler ends with the page.
        Action zomCompCancel = App.OnZombieComposite.Subscribe((compInfo) =>
        {
            // Raises the point where the cost popup appears by 0.6 units.
            compInfo.Pos.y += 0.6f;

            long cost = App.GameData.ZombieDic[compInfo.ZomID].CompositeCost;
            // 컴포지트 매니아 특성에 따른 할인
            cost = (long)(cost * App.GameData.LobbyStatusDic[eLobbyStatus.DiscountComposite]);
            // The cast truncates toward zero: 999 × 0.9 = 899.1 is charged as 899. The negative
            // amount goes through changeGold so the shown gold follows the deduction.
            changeGold(-cost, false, true);
            // The gold that a merge costs counts as account EXP.
            App.AddExp(cost, changeAccountLevel);

            // The zombie count is read again here because the merge has just changed it.
            bind.CurrentZomCountText.text = up.ZombieList.Count.ToString();
            // 백키로 팝업이 닫히는 연출중이라면 연출하지 않음
            if (App.BackKeyExecute.Count == 0)
                App.ShowPopMsg("-" + App.Lang.Gold(cost, true), 50, goldColor, compInfo.Pos, UITextMeshShadow.eMoveType.Down, 0.3f, 0.33f);
        });
        OnDisposed.SubscribeOnce(zomCompCancel);

        // 새로운 좀비 보상 연출
        Action newZomCompCancel = App.OnNewZombieArrived.Subscribe((zomID) =>
        {
            // 새로운 좀비가 도착하는 사운드가 끝날 때까지 대략 0.66초 기다린 다음 보상 텍스트를 갱신한다.
            // 그 시간 동안 입장 버튼을 막아준다.
            bind.ToBattleButton.enabled = false;
            // A temporary GameObject serves as the timer. Its per-frame Update stream starts
            // delivering 0.66 seconds after the event, and the first of those frames grants the
            // reward. As a child of the page object, it also goes away if the page is destroyed
            // first.
            GameObject waitObj = new GameObject("Wait For New Zombie Sound End");
            waitObj.transform.SetParent(bind.transform);
            // The Destroy at the end of this handler removes the object after the frame and ends
            // its Update stream, so the reward logic runs once per arrival.
            waitObj.UpdateAsObservable().DelaySubscription(TimeSpan.FromSeconds(0.66f)).Subscribe((_) =>
            {
                // The gem amount comes from the zombie's FirstCompositeReward. changeGem is not
                // called here but wrapped in grantReward and passed to NewZombieArriveUI, so the
                // gems are paid only when that UI invokes the action.
                int reward = App.GameData.ZombieDic[zomID].FirstCompositeReward;
                Action grantReward = new Action(() => changeGem(reward, false, false));
                // NewZombieArrived를 열었다는 것은 좀비가 도착한 사운드가 나왔다는 것을 의미
                // 좀비가 도착하는 사운드가 나왔으면 게임에 입장할 수 없어야 하기에 버튼을 막는다.
                bind.NewZombieArriveUI.NewZombieArrived(reward, grantReward);
                // The battle button comes back only now, 0.66 seconds after the arrival event,
                // which closes the window opened by the disable at the top of this handler.
                bind.ToBattleButton.enabled = true;
                // 특정 좀비를 획득하면 레이팅 팝업 표기
                if (zomID == 106)
                    App.ShowRatePopup();
                // 끝나면 이 오브젝트는 파괴한다.
                Destroy(waitObj);
            });            
        });
        OnDisposed.SubscribeOnce(newZomCompCancel);

        // The basic production timer starts in every lobby. The two auto timers below start only
        // when their firm level is above zero.
        IDisposable basicProduct = Observable.FromMicroCoroutine(productTimeUpdate).Subscribe();
        OnDisposed.SubscribeOnce(() => basicProduct.Dispose());

        // 시간 측정 개시
        if (up.ProductLevelDic[eProductFirmType.AutoProductTime] > 0)
        {
            // Level 0 means the auto feature is not owned: its object stays hidden and no timer
            // runs. Any higher level shows the object and starts autoProductTimeUpdate.
            bind.AutoProductObj.SetActive(true);
            IDisposable cancel2 = Observable.FromMicroCoroutine(autoProductTimeUpdate).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel2.Dispose());
        }
        else
            bind.AutoProductObj.gameObject.SetActive(false);
        
        if (up.ProductLevelDic[eProductFirmType.AutoCompositeTime] > 0)
        {
            // Same rule for auto composite: the object is shown and autoCompositeTimeUpdate starts
            // only when the AutoCompositeTime level is above zero.
            bind.AutoCompositeObj.gameObject.SetActive(true);
            IDisposable cancel3 = Observable.FromMicroCoroutine(autoCompositeTimeUpdate).Subscribe();
            OnDisposed.SubscribeOnce(() => cancel3.Dispose());
        }
        else
            bind.AutoCompositeObj.gameObject.SetActive(false);

        // 쿨타임 텍스트 갱신
        IDisposable textRefreshCancel = refreshCoolTimeText().ToObservable().Subscribe();
        // refreshCoolTimeText is an IEnumerator turned into an observable with ToObservable. It
        // runs like a coroutine until the page disposes the subscription, and the showdown refresh
        // below does the same.
        OnDisposed.SubscribeOnce(() => textRefreshCancel.Dispose());
        // 쇼다운 쿨타임 텍스트 갱신
        IDisposable showdownRefreshCancel = refreshShowdownCoolTimeText().ToObservable().Subscribe();
        OnDisposed.SubscribeOnce(() => showdownRefreshCancel.Dispose());

        // 초강화 광고 : 보상받은 시간을 넘겨 받는다
        Action adTimeCheck = OnFinishAD.Subscribe((duration) =>
        {
            // 초강화 보상 시간 증가
            if(CommonResources.IsUnderBuffGold)
                up.CoolTimeDic[eCoolTime.ADGoldBuff] += duration;
            // Each buff whose flag is set has the ad's duration added to its end time. A buff that
            // is not active is not started by this handler.
            if (CommonResources.IsUnderBuffAttack)
                up.CoolTimeDic[eCoolTime.ADAttBuff] += duration;
            if (CommonResources.IsUnderBuffSpeed)
                up.CoolTimeDic[eCoolTime.ADSpeedBuff] += duration;

            // 재화 생산 보상 시간 증가
            float productTime = App.GameData.NewbieProductTime;
            // The ad time also counts as production time. With a NewbieProductTime of 5 seconds, a
            // 32-second ad adds (int)(32 / 5) = 6 newbies. The stack is then cut back to
            // MaxZombieStackCount, so 8 stored plus 6 added against a cap of 10 ends at 10.
            int maxStack = App.GameData.MaxZombieStackCount;
            // 광고 본 시간 동안 생산된 개수
            int getProductCount = (int)(duration.TotalSeconds / productTime);
            // 생산 개수 가산
            up.NewbieStackCount += getProductCount;
            // 최대치 넘으면 줄여주기
            up.NewbieStackCount = up.NewbieStackCount > maxStack ? maxStack : up.NewbieStackCount;

        });
        OnDisposed.SubscribeOnce(adTimeCheck);

        // 도감 보상 알림
        bind.LibraryMonsterUI.RewardNoticeIcon = bind.NoticeRewardLibMon;
        bind.LibraryZombieUI.RewardNoticeIcon = bind.NoticeRewardLibZom;
        // The libraries pay their rewards through the lobby, which shows the new amounts.
        bind.LibraryMonsterUI.ChangeGold = changeGold;
        bind.LibraryZombieUI.ChangeGem = changeGem;
        // Runs only after the notice icons and pay callbacks above are in place.
        checkRewardNotice();
        // 보상을 받으면 도감 보상 알림이 갱신되야 함
        Action normalRewardCancel = bind.LibraryMonsterUI.NormalTab.OnGetReward
            .Subscribe(() =>
            {
                // Each reward taken from the normal tab or the boss tab runs IsExistLibMonReward
                // again.
                bind.LibraryMonsterUI.IsExistLibMonReward();
            });
        Action bossRewardCancel = bind.LibraryMonsterUI.BossTab.OnGetReward
            .Subscribe(() =>
            {
                bind.LibraryMonsterUI.IsExistLibMonReward();
            });
        OnDisposed.SubscribeOnce(normalRewardCancel);
        OnDisposed.SubscribeOnce(bossRewardCancel);

        // When an interstitial ad is reserved, loading pauses here until App.ADs reports that the
        // interstitial process is over, then waits one more frame before going on.
        if (App.RequestInterstitialADReserve())
        {
            while (App.ADs.IsInInterstitialProcess)
                yield return null;
            yield return null;
        }

        // Grants no EXP itself; it only hands changeAccountLevel to AddExp once the ad wait is
        // over.
        App.AddExp(0, changeAccountLevel);
        App.AddAchieveValuePlayTime();

        // A Tutorial value below 200 starts the tutorial; 200 or more skips it.
        if (App.UserProperty.Tutorial < 200)
            App.Tutorial.RunTutorial();
        // The blocker is lifted before the last two frames, during which the curtain reaches 1.
        App.Blocker.SetActive(false);
        yield return null;
        App.LoadingCurtain.Process = 1;
        yield return null;
        --App.RequestWaitBackkey;
    }
    /// <summary>
    /// 각종 이벤트 리스너 등록
    /// </summary>
    private void bindMainGUI()
    {
        #region Debug
        // Editor-only debug keys, none of which are registered outside the editor. Each uses
        // Repeat(First(Where(EveryUpdate, key))): First completes on the first frame the key test
        // holds, and Repeat subscribes again, so the handler runs once for every frame on which
        // the test is true.
        if (Application.isEditor)
        {
            // editor debug key
            // 경험치 지급(Unity Editor only)
            {
                IDisposable cancel = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKeyUp(KeyCode.L)))).Subscribe((_) =>
                {
                    // Grants exactly the EXP listed for the current account level in AccountDic.
                    App.AddExp(App.GameData.AccountDic[up.AccountLevel].EXP, changeAccountLevel);
                });
                OnDisposed.SubscribeOnce(() => cancel.Dispose());
            }

            // 재화 지급(Unity Editor only)
            {
                // GetKey is true on every frame the key is held, so holding 1 adds 50,000,000 gold
                // each frame. The other keys use GetKeyUp and fire once per release.
                IDisposable cancel = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKey(KeyCode.Alpha1)))).Subscribe((_) =>
                {
                    // 골드
                    changeGold(50000000L, true, true);
                });
                OnDisposed.SubscribeOnce(() => cancel.Dispose());

                IDisposable cancel2 = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKeyUp(KeyCode.Alpha2)))).Subscribe((_) =>
                {
                    // 젬
                    changeGem(10000L, true, true);
                });
                OnDisposed.SubscribeOnce(() => cancel2.Dispose());
            }
            // 버그 팝업창 띄우기
            {
                // a
                IDisposable cancel = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKeyUp(KeyCode.A)))).Subscribe((_) =>
                {
                    // 스플래시만 감지
                    App.ShowSplash("Splash 버그 테스트");
                });
                OnDisposed.SubscribeOnce(() => cancel.Dispose());
            }
            // 쇼다운
            {
                // s
                IDisposable cancel = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKeyUp(KeyCode.S)))).Subscribe((_) =>
                {
                    App.ShowSplash("쇼다운 기록 리셋\n모든 쇼다운 가능");

                    // Reopens showdown by moving its close time to now plus ShowdownOpenDuration.
                    App.UserProperty.CoolTimeDic[eCoolTime.ShowdownClose] = App.CurrentTime + App.GameData.ShowdownOpenDuration;
                    // 101 ~ 191 스테이지의 쇼다운 클리어 기록을 10 단위로 초기화한다.
                    for (int i = 101; i < 192; i += 10)
                    {
                        // The loop visits 101, 111 and so on up to 191, ten entries in all.
                        App.UserProperty.ShowdownClearDateDic[i] = DateTime.MinValue;
                    }

                    // 모든 2천번대 킬 카운트 채우기
                    foreach (int key in App.Instance.GameData.MonsterDic.Keys)
                    {
                        // Key 0 is skipped, and only keys strictly between 2000 and 3000 get one
                        // extra kill.
                        if (key == 0)
                            continue;
                        if (key > 2000 && key < 3000)
                            App.UserProperty.MonsterKillCountDic[key]++;

                    }
                    // 50 스테이지 이후로 진입할 수 있도록 설정한다.
                    if (App.UserProperty.MaxClearedStage <= 50)
                    {
                        // The stage record is raised to 51 only when it was 50 or lower, and only
                        // then is another showdown cool-time refresh started and tied to the page.
                        App.UserProperty.MaxClearedStage = 51;
                        IDisposable showdownRefreshCancel = refreshShowdownCoolTimeText().ToObservable().Subscribe();
                        OnDisposed.SubscribeOnce(() => showdownRefreshCancel.Dispose());
                    }
                });
                OnDisposed.SubscribeOnce(() => cancel.Dispose());
            }
            // 광고 구매 초기화
            {
                // r
                IDisposable cancel = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKeyUp(KeyCode.R)))).Subscribe((_) =>
                {
                    // Deleting this PlayerPrefs key removes the saved purchase record in the
                    // editor; the splash appears only when the key was present.
                    string bought = "UM_InAppPurchaseManagerproductID_RemoveAD";
                    if (PlayerPrefs.HasKey(bought))
                    {
                        App.ShowSplash("에디터 구매 기록 리셋");
                        PlayerPrefs.DeleteKey(bought);
                    }
                });
                OnDisposed.SubscribeOnce(() => cancel.Dispose());
            }
            // 오버로드 쿨타임 초기화
            {
                // o
                IDisposable cancel = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKeyUp(KeyCode.O)))).Subscribe((_) =>
                {
                    // Setting the overload end time to now makes its cool time count as already
                    // over.
                    up.CoolTimeDic[eCoolTime.Overload] = App.CurrentTime;
                    App.ShowSplash("오버로드 쿨타임 초기화");
                });
                OnDisposed.SubscribeOnce(() => cancel.Dispose());
            }
            // 앱 레이팅 기능 체크
            {
                // p
                IDisposable cancel = Observable.Repeat(Observable.First(Observable.Where(Observable.EveryUpdate(), (_) => Input.GetKeyUp(KeyCode.P)))).Subscribe((_) =>
                {
                    App.ShowRatePopup();
                });
                OnDisposed.SubscribeOnce(() => cancel.Dispose());
            }
        }

        #endregion

        // Disposes every subscription collected in popupBttnCancelers and empties the list. Popups
        // call it when they finish hiding, so the one-shot listeners added on one open do not pile
        // up on the next.
        void clearPopupBttnCanceler()
        {
            foreach (var cancel in popupBttnCancelers)
                cancel.Dispose();
            popupBttnCancelers.Clear();
        }


        // 전투 입장 버튼
        Observable.Repeat(Observable.First(bind.ToBattleButton.OnClickAsObservable())).Subscribe((_) =>
        {
            // 파견이 되어 있는데 파견 별 갯수와 좀비들의 갯수가 같다면
            if (up.Dispatch.IsDispatched && App.GetCurrentZombies().Count == dispatchZombies.Count)
            {
                // Entry is refused when every current zombie is away on dispatch. Five zombies
                // with five in dispatchZombies show the splash and return; five with three away
                // let the player through.
                App.ShowSplash(App.Lang.Word(1000901));
                return;
            }

            // From here the zombies and the battle button are disabled. The back key entry pushed
            // below restores both when the stage window closes.
            SetZombieDisableTouch();
            // 전투 시작 버튼을 비활성화한다.
            bind.ToBattleButton.enabled = false;
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");

            #region 스테이지 선택창 열기 및 진입 버튼 리스너 연결
            // The keys are copied first so the loop indexes a fixed list. Stages above
            // MaxClearedStage show their lock icon and get no listener. Each open stage gets a
            // one-shot click that pops this window's back key entry and starts the battle with
            // that stage number.
            List<Button> buttons = new List<Button>(stageBttnDic.Keys);
            for (int i = 0; i < buttons.Count; i++)
            {
                Button curButton = buttons[i];
                int stageNumber = stageBttnDic[curButton];
                // 선택할 수 없는 경우
                if (stageNumber > App.UserProperty.MaxClearedStage)
                {
                    // 자물쇠 아이콘을 할성화한다.
                    stageBttnLockIconDic[curButton].SetActive(true);
                }
                // 선택할 수 있는 경우
                else
                {
                    stageBttnLockIconDic[curButton].SetActive(false);
                    IDisposable cancel = Observable.First(curButton.OnClickAsObservable()).Subscribe((_) =>
                    {
                        App.BackKeyExecute.Pop();
                        App.GotoBattle(stageNumber);
                    });
                    // 팝업 버튼에서 일어난 일이라서 팝업 버튼의 카테고리로 등록
                    popupBttnCancelers.Add(cancel);
                }
            }
            // The back key closes the window and gives the battle button and the zombies back; a
            // stage button takes this entry off as it leaves for the battle.
            App.BackKeyExecute.Push(() =>
            {
                App.FadeOutWindow(bind.StageSelectUI.gameObject, 24).Subscribe((__) =>
                {
                    bind.ToBattleButton.enabled = true;
                    SetZombieEnableTouch();
                });
            });
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.StageSelectUI.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) =>
            {
            });
            #endregion
            // When the stage window finishes hiding, the stage listeners added on this open are
            // disposed, so the next open attaches fresh ones rather than adding to them.
            Observable.First(App.FadeInWindow(bind.StageSelectUI.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) =>
            {
                clearPopupBttnCanceler();
            });
        });

        Observable.Repeat(Observable.First(bind.ShowdownButton.Button.OnClickAsObservable())).Subscribe((_) =>
        {
            // What happens on a showdown press is left to ShowdownWindow.GoToShowdown.
            bind.ShowdownWindow.GoToShowdown();
        });

        // 새로운 좀비 대기열 연결
        App.NewbieStartTransform = bind.NewbieStartDummy;
        // The spawn and boundary dummies are published on App before the machine's click is bound.
        App.NewbieBlockTransform = bind.NewbieBoundDummy;
        // A touch on the machine takes one newbie out of the stack.
        Observable.Repeat(Observable.First(bind.NewbieMachine.OnClickAsObservable())).Subscribe((_) => releaseNewbie());

        #region 우측 사이드 버틀 리스너 연결
        // 도전 미션 팝업 열기
        Observable.Repeat(Observable.First(bind.NewbieButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            List<Toggle> toggles = bind.NationalTitleUI.Toggles;
            // lockCur marks the first reachable toggle that is still locked, and each toggle after
            // it is disabled. With unlocks [true, true, false, false], toggles 0 to 2 are
            // interactable, toggle 2 sets lockCur and its boss name fills the lock message, and
            // toggle 3 is disabled.
            bool lockCur = false;
            for (int i = 0; i < toggles.Count; i++)
            {
                Toggle curT = toggles[i];
                // 그 전까지만 활성화 시킨다.
                // 일반 보스 몬스터의 경우 이전 Toggle Index에 도달할 수 있는지 확인
                int curIndex = toggles.IndexOf(curT);
                // The first toggle has no predecessor and counts as reachable. IndexOf returns the
                // same value as i as long as the list holds no duplicates.
                bool isPreToggleAlreadyClear = curIndex > 0 ? App.UserProperty.NationalTitleToggleUnlock[curIndex - 1] : true;
                curT.interactable = !lockCur && isPreToggleAlreadyClear;

                lockCur = curT.interactable && !App.UserProperty.NationalTitleToggleUnlock[curIndex];
                if (lockCur)
                {
                    // The '|' in the lock message is replaced by the boss name of this toggle's
                    // stage in NationalTitleStage.
                    bind.NationalTitleUI.LocakStackText.text = App.Lang.Word(ElanIndex.NATIONAL_TITLE_LOCK_MESSAGE).Replace("|", $"{App.Lang.Boss(App.GameData.MonsterDic[bind.NationalTitleUI.NationalTitleStage[i]].NameID)}");
                }
            }
            // Mode m가 아닌 이상 항상 이펙트의 가장 마지막 항목과 오브젝트의 index가 1 차이남
            if (App.UserProperty.CurrentGameMode == eGameMode.M || App.UserProperty.CurrentGameMode == eGameMode.G)
            {
                // Modes M and G hide the wave cup and use offset 0; every other mode shows it and
                // uses 1.
                bind.NationalTitleUI.EffectOffset = 0;
                bind.NationalTitleUI.WaveCup.gameObject.SetActive(false);
            }
            else
            {
                bind.NationalTitleUI.EffectOffset = 1;
                bind.NationalTitleUI.WaveCup.gameObject.SetActive(true);
            }
            // 1번만 쓴다.
            changeGameMode(App.UserProperty.CurrentGameMode);
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.NationalTitleUI.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) =>
            {
            });
            Observable.First(App.FadeInWindow(bind.NationalTitleUI.gameObject, 24).OnFinishedHideAsObservable())
            .Subscribe((_) =>
            {
            });
        });
        // 리워드 팝업 열기
        Observable.Repeat(Observable.First(bind.RewardsButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");

            // The rank, hourly and ad-free reward checks run once the window has finished showing.
            // fwCancel keeps that subscription so the hide handler can end it.
            IDisposable fwCancel = Observable.First(App.FadeInWindow(bind.RewardsParent.gameObject, 12).OnFinishedShowAsObservable()).Subscribe((_) =>
            {
                bind.RewardsUI.GetRankReward();
                bind.RewardsUI.GetHourReward();
                bind.RewardsUI.ControlAdFreeReward();
            });
            App.FadeInWindow(bind.RewardsParent.gameObject, 12);

            // cancel2 is declared as null first so that the hide handler can dispose its own
            // subscription; by the time the handler runs, the variable already holds it.
            IDisposable cancel2 = null;
            cancel2 = Observable.First(App.FadeInWindow(bind.RewardsParent.gameObject, 12).OnFinishedHideAsObservable()).Subscribe((_) =>
            {
                // The lobby notice icon stays lit while either the reward red dot or the hourly
                // red dot is set.
                bind.RewardNoticeIcon.SetActive(bind.RewardsUI.ShowRewardRedDot || bind.RewardsUI.ShowHourRedDot);
                disposeIfSet(fwCancel);
                disposeIfSet(cancel2);
            });
        });
        // 업적 팝업 열기
        Observable.Repeat(Observable.First(bind.AchieveButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.AchievesParent.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) =>
            {
                // On every show, the all-achievements toggle is turned off before ChangeComposite
                // is called.
                bind.ToggleAllAchievements.isOn = false;
                bind.AchieveUI.ChangeComposite();
            });
            Observable.First(App.FadeInWindow(bind.AchievesParent.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) =>
            {
            });

            // 업적 버튼에는 보상받기 관련 알림을 표시하지 않음
            bool exists = false;
            bind.AchieveRedDot.SetActive(exists);
        });

        // 좀비 도감 팝업
        Observable.Repeat(Observable.First(bind.LibraryZombieButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.LibraryZombieUI.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) =>
            {
                // Shows again the zombie type and the zombie that were last viewed in this
                // library.
                bind.LibraryZombieUI.ChangeZomList(bind.LibraryZombieUI.CurrentZombieTypeIndex, false);
                bind.LibraryZombieUI.ChangeZomInfo(bind.LibraryZombieUI.CurrentZombieIndex);
            });
            Observable.First(App.FadeInWindow(bind.LibraryZombieUI.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) => { });
        });
        // 몬스터 도감 팝업
        Observable.Repeat(Observable.First(bind.LibraryMonsterButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.LibraryMonsterUI.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) =>
            {
                // Shows again the last viewed monster and applies the current toggle's expression.
                bind.LibraryMonsterUI.ChangeMonsterInfo(bind.LibraryMonsterUI.CurrentMonIndex);
                bind.LibraryMonsterUI.SetExpressionByToggle();
            });
            Observable.First(App.FadeInWindow(bind.LibraryMonsterUI.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) => { });
        });
        // 캔디 샵 팝업
        Observable.Repeat(Observable.First(bind.CandyShopButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            // Opening the shop tries the store again if it was not connected at load.
            initializeCandyShopGoods(true);
            candyShopInfoRefresh();
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.CandyShopUI.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) =>
            {
                // Any scroll listener left from an earlier open is disposed before a new one is
                // attached; the hide handler disposes it again.
                disposeIfSet(onChangeShopListCanceller);
                onChangeShopListCanceller = bind.ShopListGroup.OnValueChangedAsObservable().Subscribe((position) =>
                {
                    // sort by alphabet
                    Color buttonColor;
                    Transform content = bind.ShopListGroup.content;
                    IList<Transform> children = new List<Transform>();

                    for (int i = 0; i < content.childCount; i++)
                        children.Add(content.GetChild(i));

                    // Children are sorted by name and reordered with SetSiblingIndex, so on each
                    // scroll event the list order follows the object names.
                    children = new List<Transform>(children.OrderBy(b => b.name));

                    for (int i = 0; i < children.Count; i++)
                    {
                        Transform button = children[i];
                        // -90도에 가까울 수록 2로 수렴
                        float processByAngle = 3 - Mathf.Abs(position.y - 0.25f) * 6;
                        button.localScale = new Vector3(0.8f, processByAngle);
                        button.SetSiblingIndex(i);
                        // The button of the product that the shop currently shows is orange; all
                        // other buttons are dark blue.
                        if (button.GetComponent<FullUiOperator>().ButtonSelf == bind.CandyShopUI.CurrentProduct)
                            buttonColor = new Color(1, 174f / 255f, 0);
                        else
                            buttonColor = new Color(0, 48f / 255f, 97f / 255f);

                        button.GetComponent<FullUiOperator>().ButtonColor.color = buttonColor;

                        FullUiOperator fuo = button.GetComponent<FullUiOperator>();
                        fuo.Image.rectTransform.sizeDelta = new Vector2(fuo.Image.rectTransform.sizeDelta.x, 400 * processByAngle / 2f);
                    }
                });
            });
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.CandyShopUI.gameObject, 24).OnFinishedHideAsObservable()))
            .Subscribe((_) =>
            {
                bind.CandyShopUI.ProductViewer.SetActive(false);
                bind.CandyShopUI.DisposeDescCanceller();
                disposeIfSet(onChangeShopListCanceller);
            });

            // The shop shows the same candy text as the lobby's CandyText.
            bind.CandyShopUI.CandyText.text = bind.CandyText.text;
        });

        // 게임 서비스
        {
            // 초기 상태로, Upclose, Open
            bool gpgsBttnOpen = false;
            // The game service group starts hidden, with its content moved to y 100.
            bind.GPGSGroup.gameObject.SetActive(false);
            Vector3 gpgsViewportOffset = bind.GPGSGroup.content.localPosition;
            gpgsViewportOffset.y = 100;
            bind.GPGSGroup.content.localPosition = gpgsViewportOffset;

            Button gsBttn = bind.GameServiceButton;
            // 초기 색상 설정
            gsBttn.image.color = gsBttn.colors.normalColor;
            Observable.Repeat(Observable.First(gsBttn.OnClickAsObservable())).Subscribe((_) =>
            {
                SetZombieDisableTouch();
                App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");

                // 초기 상태에서 Group 오픈        
                if (!gpgsBttnOpen)
                {
                    // The first press only activates the group. The second press clears the flag
                    // and gives touch back, but leaves the group active.
                    gpgsBttnOpen = true;
                    bind.GPGSGroup.gameObject.SetActive(true);
                }
                // 닫아줄때는 애니매이션이 실행 중이므로 비활성화 하지 않음.
                else
                {
                    gpgsBttnOpen = false;
                    SetZombieEnableTouch();
                }
            });
        }
        // 리더보드 팝업           
        Observable.Repeat(Observable.First(bind.LeaderboardButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            // Zombie touch is switched off before the Social leaderboard call and switched on
            // again right after it; the achievements and more-games buttons below do the same.
            Social.ShowLeaderboardUI();
            SetZombieEnableTouch();
        });
        // 업적 팝업           
        Observable.Repeat(Observable.First(bind.AchivementButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Social.ShowAchievementsUI();
            SetZombieEnableTouch();
        });
        // 더 많은 게임 팝업
        Observable.Repeat(Observable.First(bind.MoreGames.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            App.OpenVelrovoMoreGames();
            SetZombieEnableTouch();
        });
        #endregion

        #region 우측 하단 설정 버튼 리스너 연결
        // 설정 버튼 팝업 열기
        Observable.Repeat(Observable.First(bind.ConfigButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Observable.Repeat(Observable.First(App.FadeInWindow(bind.ConfigUI.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) =>
            {
            });
            Observable.First(App.FadeInWindow(bind.ConfigUI.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) =>
            {
            });
        });
        #endregion

        #region 버튼 그룹 리스너 연결
        // 자동 생산 버튼 스프라이트 갱신
        Action refreshAutoProductSprite = () => bind.AutoProductBttn.image.sprite =
            up.CoolTimeDic[eCoolTime.ADAutoProduct] > App.CurrentTime ? bind.AutoProductSprite[0] : bind.AutoProductSprite[1];
        // Sprite 0 marks an auto production ad whose end time is still ahead of now; sprite 1
        // covers every other case. It is set once, when the buttons are bound.
        refreshAutoProductSprite.Invoke();
        Observable.Repeat(Observable.First(bind.AutoProductBttn.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");

            // "#1473BC"
            Color baseIconColor = new Color(20f / 255f, 115f / 255f, 188f / 255f, 1);

            // 광고 시청 가능 여부 체크
            // 1. 생산이 이미 되고 있는 경우
            // 2. 무료 생산 기회가 없는 경우
            if (!(up.CoolTimeDic[eCoolTime.ADAutoProduct] < App.CurrentTime && up.ProductLevelDic[eProductFirmType.AutoProductTime] == 0))
            {
                // This branch is taken unless the ad end time has passed and AutoProductTime is at
                // level 0. A running ad, or any owned level, lands here; only an expired ad at
                // level 0 reaches the else branch.
                bind.AutoProductMsg.gameObject.SetActive(true);
                Observable.Repeat(Observable.First(bind.AutoProductMsg.FadeInWindow(24).OnFinishedShowAsObservable())).Subscribe((_) =>
                {
                    bind.AutoProductMsgText.text = App.Lang.Word(ElanIndex.ADS_ALREADY_COMPLETE);
                    // OK closes this message, though the no-ad message may have disabled and greyed it before.
                    bind.AutoProductOKBttn.enabled = true;
                    ((Image)bind.AutoProductOKBttn.targetGraphic).color = Color.white;
                    // OK closes the message once through bind.OnOkClick, and the icon flips the
                    // card on every touch. Both subscriptions go into popupBttnCancelers and are
                    // cleared when the message hides.
                    IDisposable cancel = Observable.First(bind.AutoProductOKBttn.OnClickAsObservable()).Subscribe(bind.OnOkClick);
                    IDisposable cancel2 = Observable.Repeat(Observable.First(bind.AutoProductIcon.OnClickAsObservable())).Subscribe(bind.Card.Flip);
                    popupBttnCancelers.Add(cancel);
                    popupBttnCancelers.Add(cancel2);
                    // 말풍선 연출
                    BalloonOption bo = createBalloonOption(baseIconColor, Color.white,
        new Color(1, 174f / 255f, 0), new Color(1, 174f / 255f, 0),
        new Color(1, 174f / 255f, 0));
                    bo.BodyText = App.Lang.Word(ElanIndex.ADS_ALREADY_COMPLETE);
                    bo.BodyMsgColor = baseIconColor;
                    bo.FillColor = Color.white;
                    bo.BodyBackgroundColor = Color.white;
                    bo.BodyBackgroundOutlineColor = bo.AnchorColor = new Color(1, 174f / 255f, 0);
                    bind.MyBalloon.Play(bind.AutoProductMessageTail, bo);
                });

                Observable.First(bind.AutoProductMsg.FadeInWindow(24).OnFinishedHideAsObservable()).Subscribe((_) =>
                {
                    clearPopupBttnCanceler();
                });
            }
            // 광고 시청 가능 한 경우
            else
            {
                bind.AutoProductMsg.gameObject.SetActive(true);
                Observable.Repeat(Observable.First(bind.AutoProductMsg.FadeInWindow(24).OnFinishedShowAsObservable())).Subscribe((_) =>
                {
                    // 'In Test' is replaced a few lines below by the ADS_UNAVAILABLE text, and the
                    // balloon copies that field, so the balloon shows the unavailable text as
                    // well.
                    bind.AutoProductMsgText.text = "In Test";
                    IDisposable cancel = Observable.First(bind.AutoProductOKBttn.OnClickAsObservable()).Subscribe((u) =>
                    {
                        SetZombieDisableTouch();
                        bind.OnAutoProductOkClick(u);
                    });
                    IDisposable cancel2 = Observable.Repeat(Observable.First(bind.AutoProductIcon.OnClickAsObservable())).Subscribe(bind.Card.Flip);
                    popupBttnCancelers.Add(cancel);
                    popupBttnCancelers.Add(cancel2);
                    // OK is disabled here, so a touch on the background closes the message.
                    popupBttnCancelers.Add(Observable.First(bind.AutoProductMsg.BackgroundBttn.OnClickAsObservable()).Subscribe(bind.OnOkClick));
                    {
                        bind.AutoProductMsgText.text = App.Lang.Word(ElanIndex.ADS_UNAVAILABLE);
                        bind.AutoProductOKBttn.enabled = false;
                        ((Image)bind.AutoProductOKBttn.targetGraphic).color = new Color(0.4f, 0.4f, 0.4f);
                    }
                    // OK was disabled just above, so each colour choice here resolves to grey
                    // (0.4, 0.4, 0.4); the orange side of each ternary is used only while OK is
                    // enabled.
                    BalloonOption bo = createBalloonOption(baseIconColor, Color.white,
bind.AutoProductOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f),
bind.AutoProductOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f),
bind.AutoProductOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f));
                    bo.BodyText = bind.AutoProductMsgText.text;
                    bo.BodyMsgColor = baseIconColor;
                    bo.FillColor = Color.white;
                    bo.BodyBackgroundColor = Color.white;
                    bo.BodyBackgroundOutlineColor = bo.AnchorColor =
                        bind.AutoProductOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f);
                    bind.MyBalloon.Play(bind.AutoProductMessageTail, bo);
                });

                Observable.First(bind.AutoProductMsg.FadeInWindow(24).OnFinishedHideAsObservable()).Subscribe((_) =>
                {
                    // Clearing on hide removes the OK, icon and background listeners added when
                    // this message opened.
                    clearPopupBttnCanceler();
                });
            }
        });

        // 자동 합성 버튼 스프라이트 갱신
        Action refreshAutoCompositeSprite = () => bind.AutoCompositeBttn.image.sprite =
            up.CoolTimeDic[eCoolTime.ADAutoComposite] > App.CurrentTime ? bind.AutoCompositeSprite[0] : bind.AutoCompositeSprite[1];
        // Sprite 0 marks an auto composite ad whose end time is still ahead of now; sprite 1
        // covers every other case. It is set once, when the buttons are bound.
        refreshAutoCompositeSprite.Invoke();
        Observable.Repeat(Observable.First(bind.AutoCompositeBttn.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            // 이미 작동중
            // 무료 생산 기회가 없는 경우
            if (!(up.CoolTimeDic[eCoolTime.ADAutoComposite] < App.CurrentTime && up.ProductLevelDic[eProductFirmType.AutoCompositeTime] == 0))
            {
                // Same test as for auto production, using ADAutoComposite and AutoCompositeTime.
                // This branch also plays the new-message sound once the message is shown.
                bind.AutoCompositeMsg.gameObject.SetActive(true);
                Observable.Repeat(Observable.First(bind.AutoCompositeMsg.FadeInWindow(24).OnFinishedShowAsObservable())).Subscribe((_) =>
                {
                    bind.AutoCompositeMsgText.text = App.Lang.Word(ElanIndex.ADS_ALREADY_COMPLETE);
                    // OK closes this message, though the no-ad message may have disabled and greyed it before.
                    bind.AutoCompositeOKBttn.enabled = true;
                    ((Image)bind.AutoCompositeOKBttn.targetGraphic).color = Color.white;
                    IDisposable cancel = Observable.First(bind.AutoCompositeOKBttn.OnClickAsObservable()).Subscribe(bind.OnOkClick);
                    IDisposable cancel2 = Observable.Repeat(Observable.First(bind.AutoCompositeIcon.OnClickAsObservable())).Subscribe(bind.Card.Flip);
                    popupBttnCancelers.Add(cancel);
                    popupBttnCancelers.Add(cancel2);
                    App.Sound.Fx.Play(eSFXType.UI, "UI_Print_NewMessage");
                    // 말풍선 연출
                    // "#1473BC"
                    Color baseIconColor = new Color(20f / 255f, 115f / 255f, 188f / 255f, 1);
                    BalloonOption bo = createBalloonOption(baseIconColor, Color.white,
        new Color(1, 174f / 255f, 0), new Color(1, 174f / 255f, 0),
        new Color(1, 174f / 255f, 0));
                    bo.BodyText = App.Lang.Word(ElanIndex.ADS_ALREADY_COMPLETE);
                    bo.BodyMsgColor = baseIconColor;
                    bo.FillColor = Color.white;
                    bo.BodyBackgroundColor = Color.white;
                    bo.BodyBackgroundOutlineColor = bo.AnchorColor = new Color(1, 174f / 255f, 0);
                    bind.MyBalloon.Play(bind.AutoCompositeMessageTail, bo);
                });

                Observable.First(bind.AutoCompositeMsg.FadeInWindow(24).OnFinishedHideAsObservable()).Subscribe((_) =>
                {
                    clearPopupBttnCanceler();
                });
            }
            else
            {
                bind.AutoCompositeMsg.gameObject.SetActive(true);
                Observable.Repeat(Observable.First(bind.AutoCompositeMsg.FadeInWindow(24).OnFinishedShowAsObservable())).Subscribe((_) =>
                {
                    bind.AutoCompositeMsgText.text = "In Test";
                    IDisposable cancel = Observable.First(bind.AutoCompositeOKBttn.OnClickAsObservable()).Subscribe((u) =>
                    {
                        SetZombieDisableTouch();

                        bind.OnAutoCompositeOkClick(u);
                    });
                    IDisposable cancel2 = Observable.Repeat(Observable.First(bind.AutoCompositeIcon.OnClickAsObservable())).Subscribe(bind.Card.Flip);
                    popupBttnCancelers.Add(cancel);
                    popupBttnCancelers.Add(cancel2);
                    // OK is disabled here, so a touch on the background closes the message.
                    popupBttnCancelers.Add(Observable.First(bind.AutoCompositeMsg.BackgroundBttn.OnClickAsObservable()).Subscribe(bind.OnOkClick));
                    // The message ends as ADS_UNAVAILABLE with OK disabled and grey, so the
                    // balloon below takes the grey colours as well.
                    bind.AutoCompositeMsgText.text = App.Lang.Word(ElanIndex.ADS_UNAVAILABLE);
                    bind.AutoCompositeOKBttn.enabled = false;
                    ((Image)bind.AutoCompositeOKBttn.targetGraphic).color = new Color(0.4f, 0.4f, 0.4f);
                    // "#1473BC"
                    Color baseIconColor = new Color(20f / 255f, 115f / 255f, 188f / 255f, 1);
                    BalloonOption bo = createBalloonOption(baseIconColor, Color.white,
        bind.AutoCompositeOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f),
        bind.AutoCompositeOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f),
        bind.AutoCompositeOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f));
                    bo.BodyText = bind.AutoCompositeMsgText.text;
                    bo.BodyMsgColor = baseIconColor;
                    bo.FillColor = Color.white;
                    bo.BodyBackgroundColor = Color.white;
                    bo.BodyBackgroundOutlineColor = bo.AnchorColor =
                        bind.AutoCompositeOKBttn.enabled ? new Color(1, 174f / 255f, 0) : new Color(0.4f, 0.4f, 0.4f);
                    bind.MyBalloon.Play(bind.AutoCompositeMessageTail, bo);
                });

                Observable.First(bind.AutoCompositeMsg.FadeInWindow(24).OnFinishedHideAsObservable()).Subscribe((_) =>
                {
                    clearPopupBttnCanceler();
                });
            }
        });

        Observable.Repeat(Observable.First(bind.ResearchButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            // Research opens as a lobby page function through SwitchPage, not as a window inside
            // this page.
            App.SwitchPage(PageType.Lobby, false, PageLobby_Function.Research);
        });
        #endregion

        #region 연구소 관련 리스너
        // Shared close step for the firming group, run after its fade-out ends: it hides the
        // group, clears IsMoveToBattle and calls gachaProceed(false).
        Action backButton = () =>
        {
            bind.FirmingUIGroup.gameObject.SetActive(false);
            CommonResources.IsMoveToBattle = false;
            gachaProceed(false);
        };
        Observable.Repeat(Observable.First(bind.FirmingBackButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Observable.First(App.FadeOutWindow(bind.FirmingUIGroup.gameObject).OnFinishedHideAsObservable())
            .Subscribe((_) => backButton());
        });
        Observable.Repeat(Observable.First(bind.RewardsBackButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Observable.First(App.FadeOutWindow(bind.RewardsParent.gameObject).OnFinishedHideAsObservable()).Subscribe((_) =>
            {
                // Recomputes the lobby notice from both reward red dots once the rewards window
                // has hidden.
                bind.RewardNoticeIcon.SetActive(bind.RewardsUI.ShowRewardRedDot || bind.RewardsUI.ShowHourRedDot);
            });
        });
        Observable.Repeat(Observable.First(bind.CandyBackButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            Observable.First(App.FadeOutWindow(bind.CandyShopUI.gameObject).OnFinishedHideAsObservable()).Subscribe((_) => { });
        });

        #region 파견 관련 함수 처리
        Observable.Repeat(Observable.First(bind.DispatchButton.OnClickAsObservable())).Subscribe((_) =>
        {
            // The dispatch button has three states: not dispatched, dispatch time already over,
            // and still running. Each state fills DispatchUI when it has shown and deactivates it
            // when it has hidden.
            if (!up.Dispatch.IsDispatched)
            {
                SetZombieDisableTouch();
                App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
                dispatchUIRefresh();
                Observable.Repeat(Observable.First(App.FadeInWindow(bind.DispatchUI.gameObject, 24, false).OnFinishedShowAsObservable()))
                .Subscribe((_) =>
                {
                    bind.DispatchUI.SetZombieInfoByZombieIndex(0, false);
                });
                Observable.First(App.FadeInWindow(bind.DispatchUI.gameObject, 24).OnFinishedHideAsObservable())
                .Subscribe((_) =>
                {
                    bind.DispatchUI.gameObject.SetActive(false);
                });
            }
            // 이미 끝난 파견에 대해서는 캐릭터 정보를 표시한다.
            else if (up.Dispatch.ScheduledFinishTime <= App.CurrentTime)
            {
                SetZombieDisableTouch();
                App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
                dispatchUIRefresh();
                Observable.Repeat(Observable.First(App.FadeInWindow(bind.DispatchUI.gameObject, 24, false).OnFinishedShowAsObservable())).Subscribe((_) =>
                {
                    // 종료된 파견이면 0번 파견에 대한 정보를 보여준다.
                    bind.DispatchUI.SetZombieInfoByZombieIndex(0, false);
                    // 파견 완료 정보를 파견 종료 팝업에 표시한다.
                    bind.DispatchCompleteUI.DispatchCompleteReportUpdate();
                    // Fills the completion report with one slot per dispatched zombie, in
                    // dispatchZombies order.
                    for (int i = 0; i < this.dispatchZombies.Count; i++)
                    {
                        bind.DispatchCompleteUI.SetZombieInformationInDispatchCompleteUIIndex(this.dispatchZombies[i], i);
                    }
                });
                Observable.First(App.FadeInWindow(bind.DispatchUI.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) =>
                {
                    bind.DispatchUI.gameObject.SetActive(false);
                });
            }
            // 파견 진행중
            else
            {
                SetZombieDisableTouch();
                App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
                Observable.Repeat(Observable.First(App.FadeInWindow(bind.DispatchUI.gameObject, 24, false).OnFinishedShowAsObservable())).Subscribe((_) =>
                {
                    // A running dispatch shows zombie 0 with the flag true, while the other two
                    // states pass false, and it lists each dispatched zombie in its own slot.
                    bind.DispatchUI.SetZombieInfoByZombieIndex(0, true);
                    for (int i = 0; i < this.dispatchZombies.Count; i++)
                    {
                        bind.DispatchUI.SetZombieInfoInDispatchUIIndex(this.dispatchZombies[i], i);
                    }
                });
                Observable.First(App.FadeInWindow(bind.DispatchUI.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) =>
                {
                    bind.DispatchUI.gameObject.SetActive(false);
                });
            }
        });
        Observable.Repeat(Observable.First(bind.DispatchBackButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
            Observable.First(App.FadeOutWindow(bind.DispatchUI.gameObject, 24).OnFinishedHideAsObservable()).Subscribe((_) =>
            {
                bind.DispatchUI.gameObject.SetActive(false);
            });
        });
        // Go sends the picked zombies; while a dispatch is away it asks to call it back.
        Observable.Repeat(Observable.First(bind.DispatchUI.GoButton.OnClickAsObservable())).Subscribe((_) =>
        {
            if (up.Dispatch.IsDispatched)
            {
                // While a dispatch is running, Go opens the call-back question and starts nothing.
                App.FadeInWindow(bind.DispatchCancelUI.gameObject, 24).Subscribe();
                return;
            }

            if (bind.DispatchUI.CandidZombie.Count == 0)
            {
                // With no candidates picked, a splash appears and the window stays open.
                App.ShowSplash(App.Lang.Word(5300000));
                return;
            }

            // Starts the dispatch with the chosen minutes and candidates, then closes the window.
            startDispatch(bind.DispatchUI.CurrentSetMinute, bind.DispatchUI.CandidZombie);
            App.FadeOutWindow(bind.DispatchUI.gameObject, 24).Subscribe();
        });
        // The call-back question: yes brings the zombies back without a reward.
        Observable.Repeat(Observable.First(bind.DispatchCancelUI.Yes.OnClickAsObservable())).Subscribe((_) =>
        {
            // cancelDispatch runs before the question window and the dispatch window fade out.
            cancelDispatch();
            App.FadeOutWindow(bind.DispatchCancelUI.gameObject, 24).Subscribe();
            App.FadeOutWindow(bind.DispatchUI.gameObject, 24).Subscribe();
        });
        Observable.Repeat(Observable.First(bind.DispatchCancelUI.No.OnClickAsObservable())).Subscribe((_) =>
        {
            App.FadeOutWindow(bind.DispatchCancelUI.gameObject, 24).Subscribe();
        });
        Observable.Repeat(Observable.First(bind.DispatchCancelUI.BackgroundBttn.OnClickAsObservable())).Subscribe((_) =>
        {
            App.FadeOutWindow(bind.DispatchCancelUI.gameObject, 24).Subscribe();
        });
        // 리포트 팝업           
        Observable.Repeat(Observable.First(bind.ReportButton.OnClickAsObservable())).Subscribe((_) =>
        {
            SetZombieDisableTouch();
            App.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");



            LinkedList<ReportData> reportDataList = App.Report.GetReportList();

            // A null or empty list ends the handler here. Otherwise, when a previous research
            // report exists, the degree string is built from current levels minus one: in mode C,
            // CopyProduct 3 and HellBlaze 2 save '11001,2;11003,1', while other modes save only
            // '11003,1'.
            if (reportDataList == null || reportDataList.Count == 0)
                return;

            // 없데이트 전 제작을 했었어도 보고서에 체크할 수 있도록 처리
            // 없데이트 전에 제작을 하고 몇몇 보고서 작성 전 이 분기를 타게 되는 경우가 있다.
            if (CommonResources.IsExistPrevResearchReport)
            {
                // C
                if (App.UserProperty.CurrentGameMode == eGameMode.C)
                    App.Report.SaveCompositeReportDegree($"11001,{up.ProductLevelDic[eProductFirmType.CopyProduct] - 1};11003,{up.ProductLevelDic[eProductFirmType.HellBlaze] - 1}");
                else
                    App.Report.SaveCompositeReportDegree($"11003,{up.ProductLevelDic[eProductFirmType.HellBlaze] - 1}");
            }

            // 보고서 열기 전에 모든 axItem을 중지시킨다.
            for (int i = 0; i < bind.ReportUI.ReportScrollView.content.childCount; i++)
            {
                // StopRoutine is called on each child of the scroll content before the report is
                // rebuilt, so each child must carry an AxItemReport.
                bind.ReportUI.ReportScrollView.content.GetChild(i).GetComponent<AxItemReport>().StopRoutine();
            }
            // 보고서와 싱크된 UI로 교체한다.
            // 업데이트 날짜
            bind.ReportUI.SetThisWeek(GameInformation.ReportUpdateDate);
            // The top padding is reset to 0 and the current ReportState is applied again, so the
            // window reopens in the state it last had.
            bind.ReportUI.ReportGroupLayout.padding.top = 0;

            bind.ReportUI.ChangeReportState((int)bind.ReportUI.ReportState);

            Observable.Repeat(Observable.First(App.FadeInWindow(bind.ReportUI.gameObject, 24).OnFinishedShowAsObservable())).Subscribe((_) => { });
            Observable.First(App.FadeInWindow(bind.ReportUI.gameObject, 24).OnFinishedHideAsObservable())
                .Subscribe((_) =>
                {
                    // GetReportData(true) runs once the report window has finished hiding.
                    bind.ReportUI.GetReportData(true);
                });
        });
        #endregion
        #endregion
    }
}
