using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// The battle page: binds the battle scene, brings in the stage's monsters and the user's zombies,
/// launches a zombie at each touch (or straight up by itself when none came in the auto-launch
/// time), and when the stage is cleared or no zombie is left pays the reward and goes back to the
/// lobby. A boss stage opens with the boss's alert and music; a showdown runs the stages of its
/// series one after another with the showdown reward rule.
/// </summary>
public class BattlePage : App.Page
{
    const float launchSpeed = 10f;

    private SceneAsset<Scene_Battle> mainAsset = new SceneAsset<Scene_Battle>("Scene_Battle");
    private Scene_Battle bind;

    private int stage;
    private readonly bool isShowdown;
    private List<Zombie> zombies = new List<Zombie>();
    private Vector3 launchPos;
    private Vector3 lobbyCameraPos;

    private StageBonusItem bonusItem;
    private BossJosajang josajang;
    private bool isTouchOnObject;

    /// <summary>
    /// Deaths and trait effects still playing; the stage closes only when they are done. A set,
    /// because an effect may leave it more than once.
    /// </summary>
    private HashSet<object> waitQueue = new HashSet<object>();
    private bool isFinished;
    private float playTime;
    /// <summary>
    /// Time since the last launch; at the auto-launch time the waiting zombie goes straight up.
    /// </summary>
    private float idleTime;

    public BattlePage(App app, int stage, bool isShowdown = false)
        : base(app)
    {
        this.stage = stage;
        this.isShowdown = isShowdown;
        App.CurrentScene = eScene.Battle;

        mainAsset.GetLoadObservable().DoOnCompleted(initializeBattle).Subscribe();
    }

    public override void OnApplicationWakeUp()
    {
    }

    private void initializeBattle()
    {
        bind = mainAsset.Bind;
        bind.UICanvas.worldCamera = App.MainCamera;
        App.SetUIRatio();
        App.TopBannerControl(bind.UICanvas, bind.TopBannerGuide);

        CommonResources.IsMoveToBattle = false;
        App.TouchBlockInBattle = false;

        // The field is seen from a camera whose bottom edge is at y = 0; the lobby gets its own
        // camera place back when the battle ends.
        var camTransform = App.MainCamera.transform;
        lobbyCameraPos = camTransform.position;
        camTransform.position = new Vector3(lobbyCameraPos.x, App.MainCamera.orthographicSize, lobbyCameraPos.z);

        var stageInfo = isShowdown ? App.GameData.ShowdownDic[stage] : App.GameData.StageDic[stage];
        bind.StageMover.MoveSpeed = stageInfo.StageSpeed;
        bind.StageMover.CurrentMapID = stage;
        bind.StageMover.CreateStageObj(App.StageElements.GetStage(stage));
        bind.StageMover.DoSomethingSpecialToMap(0);

        CommonResources.Initialize();
        CommonResources.IsShowdownStage = isShowdown;
        placeWalls();

        App.BattleGoldCoin = bind.GoldCoinPool;
        App.BattleDmgFX = bind.DamageFXPool;
        App.BattleCandy = bind.CandyPool;
        App.BattleDeathFX = bind.DeathFXPool;

        var cancels = new List<Action>
        {
            CommonResources.OnWaitEnqueue.Subscribe(o => waitQueue.Add(o)),
            CommonResources.OnWaitDequeue.Subscribe(o => waitQueue.Remove(o)),
            CommonResources.OnStageClear.Subscribe(onStageClear),
            CommonResources.OnGameOver.SubscribeOnce(() => finishBattle(false)),
        };
        OnDisposed.SubscribeOnce(() => cancels.ForEach(cancel => cancel()));

        // The stage's own bosses; the forms they turn into wait hidden.
        var bosses = createMonsters().FindAll(mon => CommonResources.IsBossID(mon.MonsterID) && mon.gameObject.activeSelf);

        launchPos = new Vector3(0f, CommonResources.ZombieSpawnHeightCenter, 0f);
        bind.TouchPad.transform.position = launchPos;
        createZombies();

        createBonusItem();
        createJosajang();

        showStageText();
        bind.ResultUI.SetActive(false);
        bind.BossAlertText.gameObject.SetActive(false);

        bind.UpdateAsObservable().Subscribe(_ => updateBattle());
        IDisposable opening;
        if (bosses.Count > 0)
        {
            App.Sound.Bgm.Change(CommonResources.GetBossBgmName(bosses[0].MonsterID), 0.5f, true);
            opening = Observable.FromCoroutine(() => bossStageOpening(bosses)).Subscribe();
        }
        else
        {
            App.Sound.Bgm.Change("Battle", 0.5f, true);
            opening = Observable.FromCoroutine(bind.Curtain.StageOpening).Subscribe();
        }
        OnDisposed.SubscribeOnce(opening.Dispose);

        if (zombies.Count == 0)
        {
            finishBattle(false);
        }
    }

    /// <summary>
    /// Walls of one unit around the fence: the bottom one lets launched zombies through upward.
    /// </summary>
    private void placeWalls()
    {
        Vector4 fence = CommonResources.PlayFence;
        float width = fence.y - fence.x;
        float height = fence.w - fence.z;
        float centerY = (fence.z + fence.w) * 0.5f;

        setWall(bind.WallLeft, "Wall", new Vector2(fence.x - 0.5f, centerY), new Vector2(1f, height + 2f));
        setWall(bind.WallRight, "Wall", new Vector2(fence.y + 0.5f, centerY), new Vector2(1f, height + 2f));
        setWall(bind.WallTop, "Wall", new Vector2(0f, fence.w + 0.5f), new Vector2(width + 2f, 1f));
        setWall(bind.WallBottom, "Wall_Bottom", new Vector2(0f, fence.z - 0.5f), new Vector2(width + 2f, 1f));
    }

    private void setWall(BoxCollider2D wall, string tag, Vector2 pos, Vector2 size)
    {
        wall.tag = tag;
        wall.transform.position = pos;
        wall.size = size;
    }

    /// <summary>
    /// The stage's name, or the showdown's number and its stage in the series.
    /// </summary>
    private void showStageText()
    {
        if (isShowdown)
            bind.StageText.text = string.Format(App.Lang.Word(5500501), stage / 10 - 9, stage % 10);
        else
            bind.StageText.text = string.Format(App.Lang.Word(5500000), stage);
    }

    /// <summary>
    /// The boss's alert over the closed curtain, then the field opens and the bosses start; no
    /// zombie can be launched until then.
    /// </summary>
    private IEnumerator bossStageOpening(List<Monster> bosses)
    {
        App.TouchBlockInBattle = true;
        bind.BossAlertText.text = string.Format(App.Lang.Word(5500500), App.Lang.Word(App.GameData.MonsterDic[bosses[0].MonsterID].NameID));
        bind.BossAlertText.gameObject.SetActive(true);

        yield return new WaitForSeconds(2f);
        bind.BossAlertText.gameObject.SetActive(false);
        yield return bind.Curtain.BossStageOpening();

        foreach (var boss in bosses)
            boss.bossStageAlertFinish();
        App.TouchBlockInBattle = false;
    }

    /// <summary>
    /// A showdown goes on with the next stage of its series; otherwise the battle is won.
    /// </summary>
    private void onStageClear()
    {
        if (isShowdown && App.GameData.ShowdownDic.ContainsKey(stage + 1))
        {
            stage++;
            showStageText();
            createMonsters();
        }
        else
        {
            finishBattle(true);
        }
    }

    /// <summary>
    /// The stage's monsters from the stage table (or the showdown table), each at a random spot in
    /// the upper half of the field. They are the current monsters before they spawn, since a boss's
    /// spawn adds the monsters it sets up.
    /// </summary>
    private List<Monster> createMonsters()
    {
        var monsters = new List<Monster>();
        Vector4 fence = CommonResources.PlayFence;
        CommonResources.SetNewMonsters(monsters);

        var statuses = isShowdown ? App.GetShowdownMonsters(stage) : App.GetStageMonsters(stage);
        CommonResources.isBossStage = statuses.Exists(status => CommonResources.IsBossID(status.ID));

        foreach (var status in statuses)
        {
            GameObject monObj = UnityEngine.Object.Instantiate(status.Prefab);
            monObj.transform.SetParent(bind.MonsterParent);
            monObj.transform.position = new Vector3(UnityEngine.Random.Range(fence.x + 0.5f, fence.y - 0.5f), UnityEngine.Random.Range(CommonResources.PlayCenter.y, fence.w - 0.5f), 0f);

            Monster monster = monObj.GetComponent<Monster>();
            monster.SetMonsterStatus(status);
            monster.SetMonsterFirmUpStatue(App.GameData.BattleStatusDic);

            monsters.Add(monster);
            monster.InitializeState(ePawnState.Spawn);
        }

        return monsters;
    }

    /// <summary>
    /// The user's zombies that are not away on a dispatch, with their levels, traits and the
    /// battle firming, waiting at the launch point in the lobby's order.
    /// </summary>
    private void createZombies()
    {
        foreach (var status in App.GetUserZombies())
        {
            if (status.LobbyData.IsDispatched)
                continue;

            GameObject zomObj = UnityEngine.Object.Instantiate(status.Prefab);
            zomObj.transform.SetParent(bind.ZombieParent);
            zomObj.transform.position = launchPos;

            Zombie zombie = zomObj.GetComponent<Zombie>();
            zombie.SetZombieStatus(status, eScene.Battle);
            zombie.SetZombieFirmUpStatus(App.GameData.BattleStatusDic);
            zombie.OnStageChange(eStageState.Ready);

            zombies.Add(zombie);
        }

        CommonResources.SetZombies(zombies);
    }

    /// <summary>
    /// A bonus item crosses the field; picking it kills every monster.
    /// </summary>
    private void createBonusItem()
    {
        bonusItem = bind.BonusItem;
        bonusItem.MoveSpeedRatio = 1f;
        bonusItem.Initialize(bind.BonusItemFX, CommonResources.MonsterAllKill, eStageBonus.MonsterAllDead);
        bonusItem.IsEnable = true;
    }

    /// <summary>
    /// The bonus character walks in from the right near the top; its taps pay by the stage number
    /// (in a showdown, whose table keys are no stage numbers, at its own rate).
    /// </summary>
    private void createJosajang()
    {
        Vector4 fence = CommonResources.PlayFence;

        josajang = BossJosajang.Spawn(new Vector2(fence.y + 1f, fence.w - 1f), bind.transform);
        josajang.Init(isShowdown ? 1 : stage);
        josajang.StageMoveSpeed = CommonResources.StageSpeed;
        josajang.WannaGo = new Vector2(fence.y - 1f, fence.w - 1f);
        josajang.IsWalk = true;
        josajang.IsStroll = true;
    }

    private void updateBattle()
    {
        bind.GoldText.text = App.Lang.Gold(CommonResources.PopupGoldReward.Value, false);
        bind.GemText.text = string.Format("{0:#,##0}", CommonResources.PopupGemReward.Value);

        if (isFinished)
            return;

        playTime += Time.deltaTime;
        readTouch();
    }

    /// <summary>
    /// A press on the bonus item picks it, one on the bonus character is its own; otherwise the
    /// release launches the next zombie toward where it was. No launch in the auto-launch time
    /// launches it straight up.
    /// </summary>
    private void readTouch()
    {
        if (App.TouchBlockInBattle)
            return;

        Vector3 touchPos = App.MainCamera.ScreenToWorldPoint(Input.mousePosition);
        touchPos.z = 0f;

        if (Input.GetMouseButtonDown(0))
        {
            isTouchOnObject = false;

            if (bonusItem.IsEnable && bonusItem.IsInBoundSize(touchPos))
            {
                isTouchOnObject = true;
                bonusItem.IsEnable = false;
                IDisposable pick = bonusItem.OnPickedBox().Subscribe();
                OnDisposed.SubscribeOnce(pick.Dispose);
            }
            else if (josajang != null && josajang.IsInBound(touchPos))
            {
                isTouchOnObject = true;
            }
        }

        if (Input.GetMouseButtonUp(0) && !isTouchOnObject)
        {
            launchZombie(touchPos - launchPos);
        }

        idleTime += Time.deltaTime;
        if (idleTime >= App.GameData.AutoLaunchTime)
            launchZombie(Vector3.up);
    }

    /// <summary>
    /// Only upward into the field; a touch below the launch point launches nothing.
    /// </summary>
    private void launchZombie(Vector3 launchDir)
    {
        Zombie zombie = zombies.Find(zom => zom.CurrentState == ePawnState.Spawn);
        if (zombie == null || launchDir.y <= 0f)
            return;

        zombie.transform.position = launchPos;
        zombie.Rb.velocity = launchDir.normalized * launchSpeed;
        zombie.Launch(launchDir);
        idleTime = 0f;

        App.AddAchieveValueLaunchCount();
    }

    private void finishBattle(bool isClear)
    {
        if (isFinished)
            return;
        isFinished = true;

        IDisposable closing = Observable.FromCoroutine(() => closeStage(isClear)).Subscribe();
        OnDisposed.SubscribeOnce(closing.Dispose);
    }

    /// <summary>
    /// Waits for the last deaths and effects (their drops are part of the reward), stops the
    /// zombies, pays the reward and shows the result, then closes the curtain and leaves after the
    /// end-of-battle interstitial.
    /// </summary>
    private IEnumerator closeStage(bool isClear)
    {
        while (waitQueue.Count > 0)
            yield return null;

        foreach (var zombie in zombies)
        {
            if (zombie.CurrentState == ePawnState.Death)
                continue;
            zombie.OnStageChange(eStageState.Finish);
            zombie.SetCurrentState(ePawnState.StageClose);
        }
        bind.StageMover.DoSomethingSpecialToMap(2);

        var up = App.UserProperty;
        long gold = CommonResources.PopupGoldReward.Value;
        long gem = CommonResources.PopupGemReward.Value;

        if (isClear && isShowdown)
            up.ShowdownClearDateDic[stage / 10 * 10 + 1] = App.CurrentTime;
        else if (isClear)
            up.MaxClearedStage = Mathf.Max(up.MaxClearedStage, stage + 1);
        if (gold > up.HighestBattleReward)
            up.HighestBattleReward = gold;
        App.SetBattlePlayTime(TimeSpan.FromSeconds(playTime));

        if (gold > 0)
            App.ChangeGold(gold);
        if (gem > 0)
            App.ChangeGem(gem);

        bind.ResultText.text = App.Lang.Word(isClear ? 5500001 : 5500002);
        bind.ResultUI.SetActive(true);

        yield return new WaitForSeconds(2f);
        yield return bind.Curtain.StageClosing();

        App.RequestInterstitialAD((int)playTime, App.Intermezzo.EndBattle, gotoLobby);
    }

    private void gotoLobby()
    {
        mainAsset.GetUnloadObservable().DoOnCompleted(() =>
        {
            App.MainCamera.transform.position = lobbyCameraPos;
            CommonResources.CalcLobbyFence();
            new LobbyPage(App);
        }).Subscribe();
    }
}
