/*
 * Drives the lobby as a player would, through the host's named clicks, drags and timed frame runs,
 * to check the dispatch of zombies for gold and the claiming of monster and zombie library
 * rewards. Each test seeds the UserProperty in the callback of GameRun.ToLobby before the lobby is
 * built. It then opens a window with a helper that waits until the window is ready, and asserts on
 * both the widgets and the saved values. Time is moved by rewriting ScheduledFinishTime rather
 * than by waiting. The restart helper reloads the same data folder, which shows whether a state
 * was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Dispatch of zombies for gold, and the monster and zombie libraries with their rewards, as the
/// lobby's buttons open them.
/// </summary>
public class DispatchLibraryTests
{
    /// <summary>
    /// These are looked up on every use rather than cached, so after restart they reach the App,
    /// UserProperty and Scene_Lobby that are loaded then.
    /// </summary>
    static App app { get { return App.Instance; } }
    static UserProperty up { get { return App.Instance.UserProperty; } }
    static Scene_Lobby bind { get { return UnityEngine.Object.FindObjectOfType<Scene_Lobby>(); } }


    /// <summary>Quits (the app saves) and starts again in the same data folder.</summary>
    static void restart(string dir)
    {
        // The empty setup callback seeds nothing, so after the restart everything comes from what
        // was saved in dir.
        Host.Quit();
        GameRun.ToLobby(u => { }, dir);
    }

    /// <summary>
    /// AddZombie runs once per listed ID, so a repeated ID gives several zombies of that kind, for
    /// example 101, 101 gives two.
    /// </summary>
    static void zombies(UserProperty u, params int[] ids)
    {
        foreach (var id in ids)
            u.AddZombie(id);
    }

    static bool shown(string text)
    {
        // The match is on the exact whole text of any text the host reports on screen, which is
        // how the tests spot splash messages.
        return Host.ScreenTexts().Any(t => t.Value == text);
    }

    static void click(UnityEngine.UI.Button button)
    {
        // onClick.Invoke runs the listeners whatever the button's state, so this check keeps a
        // test from clicking a hidden or disabled button that no player could press.
        Assert.True(button.isActiveAndEnabled && button.interactable, button.name + " cannot be clicked");
        Host.Frame(() => button.onClick.Invoke());
    }

    static void openDispatch()
    {
        Assert.True(Host.Click("DispatchButton"));
        // The test goes on only once the window is active and RequestWaitBackkey is back at 0.
        Assert.True(GameRun.RunUntil(() => bind.DispatchUI.gameObject.activeSelf && app.RequestWaitBackkey == 0), "the dispatch window did not open");
    }

    /// <summary>The dispatch window's list items, by the ID of the zombie each shows.</summary>
    static Dictionary<int, UIDispatchItem> dispatchItems()
    {
        // ToDictionary throws on a repeated key, so this also checks that each zombie kind has a
        // single list item; two 101s show as one item with a count of "x 2".
        return bind.DispatchUI.ItemParent.GetComponentsInChildren<UIDispatchItem>()
            .ToDictionary(item => item.ZombieObj.GetComponent<Zombie>().ZombieID);
    }

    [Fact]
    public void ADispatchTakesThePickedZombiesAwayAndPaysItsGoldWithTheBonusWhenTheyComeBack()
    {
        GameRun.ToLobby(u =>
        {
            zombies(u, 101, 101, 102, 103);
            u.InventionLevelDic[eInvention.AddDispatchReward] = 1;
        });
        openDispatch();

        // Account level 0: 30 minutes, zombies up to 102, two of them.
        var items = dispatchItems();
        // 103 is left out because the level-0 row lets only IDs up to 102 be sent.
        Assert.Equal(new[] { 101, 102 }, items.Keys.OrderBy(id => id));
        Assert.Equal("x 2", items[101].RemainText.text);
        click(items[102].Select);
        click(items[101].Select);
        // The second click on 101 adds nothing because both of the level's two slots are already
        // full, so the count stays at 2 and one 101 remains.
        click(items[101].Select);
        Assert.Equal(2, bind.DispatchUI.CandidZombie.Count);
        Assert.Equal("x 1", items[101].RemainText.text);

        // At level 0 the slider has three steps from the row's 30 minutes, so dragging back a
        // third of its width moves it one step to 20 minutes.
        Assert.True(Host.Drag("TimeSlider", -1f / 3, 0));
        Assert.Equal(app.Lang.TimeMinToHHMM(20), bind.DispatchUI.TimeText.text);
        // (4 + 2) gold a minute for 20 minutes.
        Assert.Equal(app.Lang.Gold(120), bind.DispatchUI.ExpectGoldText.text);

        long gold = up.Gold.Value;
        click(bind.DispatchUI.GoButton);
        Assert.True(shown("The dispatch has left."));
        Host.Run(1f);
        Assert.True(up.Dispatch.IsDispatched);
        Assert.False(bind.DispatchUI.gameObject.activeSelf);
        Assert.Equal(2, app.GetCurrentZombies().Count(z => !z.gameObject.activeSelf));
        Assert.True(bind.DispatchRemainTime.gameObject.activeSelf);
        // One second after leaving, the countdown reads 19:5x out of 20:00.
        Assert.StartsWith("19:5", bind.DispatchRemainTime.text);
        // Five minutes of the clock go by.
        up.Dispatch.ScheduledFinishTime = up.Dispatch.ScheduledFinishTime.AddMinutes(-5);
        Host.Run(1f);
        Assert.StartsWith("14:5", bind.DispatchRemainTime.text);

        // The clock reaches the finish time.
        up.Dispatch.ScheduledFinishTime = app.CurrentTime.AddSeconds(-1);
        Assert.True(GameRun.RunUntil(() => bind.DispatchCompleteUI.gameObject.activeSelf && app.RequestWaitBackkey == 0));
        Assert.Equal(app.Lang.Gold(120), bind.DispatchCompleteUI.Gold.text);
        // The bonus of 12 is a tenth of the 120 gold, with AddDispatchReward at level 1.
        Assert.Equal(app.Lang.Gold(12), bind.DispatchCompleteUI.BonusGold.text);
        // Reaching the report does not pay yet; gold changes only when the report is closed.
        Assert.Equal(gold, up.Gold.Value);
        // The gem part of the reward is optional: it counts only when its text object is shown,
        // and is otherwise taken as 0.
        long candy = bind.DispatchCompleteUI.GemTextObj.activeSelf ? long.Parse(bind.DispatchCompleteUI.Gem.text) : 0;
        long gem = up.Gem.Value;

        click(bind.DispatchCompleteUI.BackgroundBttn);
        // Closing the report pays 120 + 12 = 132, returns both hidden zombies to the lobby and
        // hides the countdown.
        Assert.Equal(gold + 132, up.Gold.Value);
        Assert.Equal(gem + candy, up.Gem.Value);
        Assert.False(up.Dispatch.IsDispatched);
        Assert.True(app.GetCurrentZombies().All(z => z.gameObject.activeSelf));
        Assert.False(bind.DispatchRemainTime.gameObject.activeSelf);
    }

    [Fact]
    public void ADispatchSurvivesARestartAndFinishesByItsSavedTime()
    {
        string dir = GameRun.NewDataDir();
        GameRun.ToLobby(u => zombies(u, 101, 102), dir);
        openDispatch();
        // AutoPutBttn fills the slots without picking, here with the 101 and the 102, and the
        // slider keeps its default of 30 minutes.
        click(bind.DispatchUI.AutoPutBttn);
        click(bind.DispatchUI.GoButton);
        Host.Run(1f);
        // (2 + 4) gold a minute for the row's 30 minutes.
        Assert.Equal(180, up.Dispatch.GoldReward);

        // After a restart while away, the dispatch, its two hidden zombies and the running
        // countdown all come back from the save, and no report is shown.
        restart(dir);
        Assert.True(up.Dispatch.IsDispatched);
        Assert.Equal(2, app.GetCurrentZombies().Count(z => !z.gameObject.activeSelf));
        Assert.True(bind.DispatchRemainTime.gameObject.activeSelf);
        Assert.False(bind.DispatchCompleteUI.gameObject.activeSelf);

        // The saved finish time has gone by when the game starts again.
        up.Dispatch.ScheduledFinishTime = app.CurrentTime.AddMinutes(-1);
        long gold = up.Gold.Value;
        restart(dir);
        Assert.True(GameRun.RunUntil(() => bind.DispatchCompleteUI.gameObject.activeSelf && app.RequestWaitBackkey == 0));
        Assert.Equal(app.Lang.Gold(180), bind.DispatchCompleteUI.Gold.text);
        // No AddDispatchReward invention was seeded, so the report shows no bonus and pays exactly
        // 180.
        Assert.False(bind.DispatchCompleteUI.BonusObj.activeSelf);
        click(bind.DispatchCompleteUI.BackgroundBttn);
        Assert.Equal(gold + 180, up.Gold.Value);
        Assert.True(app.GetCurrentZombies().All(z => z.gameObject.activeSelf));
    }

    [Fact]
    public void OpenedAfterTheFinishTimeTheWindowPreparesTheReportWithTheZombiesComingBack()
    {
        GameRun.ToLobby(u => zombies(u, 101, 102));
        openDispatch();
        click(bind.DispatchUI.AutoPutBttn);
        click(bind.DispatchUI.GoButton);
        Host.Run(0.5f);

        // The countdown has not looked at the clock again yet.
        up.Dispatch.ScheduledFinishTime = app.CurrentTime.AddSeconds(-1);
        Assert.True(Host.Click("DispatchButton"));
        Host.Run(0.3f);
        var report = bind.DispatchCompleteUI;
        Assert.True(up.Dispatch.IsDispatched);
        // Opening the window after the finish time shows the report at once with the saved 180
        // gold and both zombies' icons, while IsDispatched is still true.
        Assert.Equal(app.Lang.Gold(180), report.Gold.text);
        Assert.Equal(2, report.ZombieIcons.Count(icon => icon.gameObject.activeSelf));
        // Picking is unlocked again before the report is closed, and IsDispatched turns false
        // shortly after.
        Assert.True(bind.DispatchUI.AutoPutBttn.interactable);
        Assert.True(GameRun.RunUntil(() => report.gameObject.activeSelf && !up.Dispatch.IsDispatched));
    }

    [Fact]
    public void GoWithNoZombiePickedAndBattleWithEveryZombieAwayAreRefusedWithTheCodesMessage()
    {
        GameRun.ToLobby(u => zombies(u, 101, 101));
        openDispatch();
        // Go with empty slots only shows the message and starts nothing.
        click(bind.DispatchUI.GoButton);
        Assert.True(shown("Pick the zombies to send first."));
        Assert.False(up.Dispatch.IsDispatched);

        click(bind.DispatchUI.AutoPutBttn);
        click(bind.DispatchUI.GoButton);
        Host.Run(1f);
        Assert.True(up.Dispatch.IsDispatched);
        // With both zombies away, the battle button refuses and stays enabled, so it can be
        // pressed again later.
        Assert.True(Host.Click("ToBattleButton"));
        Assert.True(shown("Every zombie is away on a dispatch."));
        Assert.True(bind.ToBattleButton.enabled);
    }

    [Fact]
    public void CancellingADispatchAsksAndYesBringsTheZombiesBackWithoutGold()
    {
        GameRun.ToLobby(u => zombies(u, 101, 102, 103));
        openDispatch();
        click(bind.DispatchUI.AutoPutBttn);
        click(bind.DispatchUI.GoButton);
        Host.Run(1f);
        long gold = up.Gold.Value;

        // While it is away the window shows its zombies and locks the picking.
        openDispatch();
        // While away, the slots list the sent zombies as AutoPutBttn placed them, the 102 before
        // the 101, and keep showing the expected 180 gold.
        Assert.Equal(new[] { 102, 101 }, bind.DispatchUI.Slots.Where(s => s.ZomInSlot != null).Select(s => s.ZomInSlot.ZombieID));
        Assert.False(bind.DispatchUI.AutoPutBttn.interactable);
        Assert.Equal(app.Lang.Gold(180), bind.DispatchUI.ExpectGoldText.text);

        // During a dispatch the Go button asks whether to cancel instead of starting one.
        click(bind.DispatchUI.GoButton);
        Assert.True(GameRun.RunUntil(() => bind.DispatchCancelUI.gameObject.activeSelf && app.RequestWaitBackkey == 0));
        // No only closes the question and the dispatch goes on.
        click(bind.DispatchCancelUI.No);
        Assert.True(GameRun.RunUntil(() => !bind.DispatchCancelUI.gameObject.activeSelf));
        Assert.True(up.Dispatch.IsDispatched);

        click(bind.DispatchUI.GoButton);
        Assert.True(GameRun.RunUntil(() => bind.DispatchCancelUI.gameObject.activeSelf && app.RequestWaitBackkey == 0));
        click(bind.DispatchCancelUI.Yes);
        Assert.True(shown("The dispatch was called back."));
        Assert.False(up.Dispatch.IsDispatched);
        Assert.True(app.GetCurrentZombies().All(z => z.gameObject.activeSelf));
        // The extra two seconds show that a called-back dispatch never opens the report and pays
        // no gold.
        Host.Run(2f);
        Assert.False(bind.DispatchCompleteUI.gameObject.activeSelf);
        Assert.Equal(gold, up.Gold.Value);
    }

    [Theory]
    [InlineData(0, 3, 102, 2)]
    [InlineData(12, 9, 106, 4)]
    [InlineData(50, 5, 110, 10)]
    public void TheAccountLevelsRowSetsTheHighestZombieTheCountAndTheSliderSteps(int level, int steps, int maxID, int count)
    {
        GameRun.ToLobby(u =>
        {
            u.AccountLevel = level;
            // Six 101s with the other kinds leave enough zombies to fill every slot of each row,
            // up to the ten of level 50.
            zombies(u, 101, 101, 101, 101, 101, 101, 102, 103, 106, 107, 110);
        });
        openDispatch();

        Assert.Equal(new[] { 101, 102, 103, 106, 107, 110 }.Where(id => id <= maxID), dispatchItems().Keys.OrderBy(id => id));
        // A slot counts as open when its button's parent object is active.
        Assert.Equal(count, bind.DispatchUI.Slots.Count(s => s.Button.transform.parent.gameObject.activeSelf));
        Assert.Equal(steps, bind.DispatchUI.TimeSlider.maxValue);
        click(bind.DispatchUI.AutoPutBttn);
        Assert.Equal(count, bind.DispatchUI.CandidZombie.Count);
        // When every slot is full, clicking another item leaves the count unchanged.
        click(dispatchItems()[101].Select);
        Assert.Equal(count, bind.DispatchUI.CandidZombie.Count);
    }

    static void openMonsterLibrary()
    {
        Assert.True(Host.Click("LibraryMonsterButton"));
        Assert.True(GameRun.RunUntil(() => bind.LibraryMonsterUI.Initialized && app.RequestWaitBackkey == 0), "the monster library was not built");
        // One more frame runs after the library reports Initialized, before the items are read.
        Host.Frame();
    }

    static void openZombieLibrary()
    {
        Assert.True(Host.Click("LibraryZombieButton"));
        Assert.True(GameRun.RunUntil(() => bind.LibraryZombieUI.Initialized && app.RequestWaitBackkey == 0), "the zombie library was not built");
        Host.Frame();
    }

    static UILibraryMonsterItem monsterItem(int id)
    {
        // Single throws unless exactly one library item shows that monster; items without a
        // MonsterObj are skipped.
        return UnityEngine.Object.FindObjectsOfType<UILibraryMonsterItem>().Single(i => i.MonsterObj != null && i.MonsterObj.GetComponent<Monster>().MonsterID == id);
    }

    static UILibraryZombieItem zombieItem(int id)
    {
        return UnityEngine.Object.FindObjectsOfType<UILibraryZombieItem>().Single(i => i.ZombieObj != null && i.ZombieObj.GetComponent<Zombie>().ZombieID == id);
    }

    /// <summary>The set reward button of the row that ends with zombie ID.</summary>
    static UILibraryZombieItem zombieSet(int id)
    {
        // Each row of the zombie set list holds five zombies and ends at a multiple of five from
        // 105, so 105 finds row 0 and 110 finds row 1.
        return bind.LibraryZombieUI.ItemParent.GetComponentsInChildren<UILibraryZombieLine>()[(id - 105) / 5].SetBttn;
    }

    [Fact]
    public void TheMonsterLibraryShowsKillCountsAndPaysEachKillStepOnce()
    {
        GameRun.ToLobby(u =>
        {
            u.MonsterKillCountDic[1001] = 250;
            u.MonsterKillCountDic[1007] = 40;
            u.MonsterKillCountDic[2001] = 10;
        });
        // The lobby's notice is lit before the library is opened, because unclaimed kill steps are
        // present from the start.
        Assert.True(bind.NoticeRewardLibMon.activeSelf);
        openMonsterLibrary();

        var item = monsterItem(1001);
        Assert.Equal("x" + app.Lang.Unit(250), item.BottomText.text);
        // 250 kills leave two steps to claim, each paying 500 gold, while 1007's 40 kills reach
        // none, so its item cannot be selected.
        Assert.Equal("x2", item.RemainRewardCount.text);
        Assert.Equal(app.Lang.Gold(500, true), item.GoldAmount.text);
        Assert.False(monsterItem(1007).Select.enabled);
        Assert.True(UnityEngine.Object.FindObjectsOfType<UILibraryMonsterItem>().Count(i => i.UnknownMask.activeSelf) > 0);

        long gold = up.Gold.Value;
        click(item.Select);
        click(item.Select);
        // Two clicks pay both steps, 2 × 500 = 1000, after which the item is spent.
        Assert.Equal(gold + 1000, up.Gold.Value);
        Assert.False(item.Select.enabled);
        // The notice stays lit because the boss tab still has a claim.
        Assert.True(bind.NoticeRewardLibMon.activeSelf);

        Assert.True(Host.Click("BossTab/TabBttn"));
        var boss = monsterItem(2001);
        Assert.Equal("x1", boss.RemainRewardCount.text);
        click(boss.Select);
        // The boss step is paid at LibKillReward from the game data, and once it is claimed no
        // claim is left, so the notice goes off.
        Assert.Equal(gold + 1000 + app.GameData.MonsterDic[2001].LibKillReward, up.Gold.Value);
        Assert.False(boss.Select.enabled);
        Assert.False(bind.NoticeRewardLibMon.activeSelf);
    }

    [Fact]
    public void TheZombieLibraryPaysEachLevelStepAndTheFullSetOnce()
    {
        GameRun.ToLobby(u =>
        {
            zombies(u, 105);
            // MaxGradeZombieID at 105 keeps 106 and higher under the unknown mask.
            u.MaxGradeZombieID = 105;
            u.ZombieLevelDic[101] = 250;
            u.ZombieTraitDic[101] = eTraitType.Faster;
            u.ZombieLevelDic[102] = 100;
            // 102 has its level-100 step already marked as accepted, so it has nothing left to
            // claim.
            u.LibZomLvRewardAcceptDic[102] = 100;
        });
        Assert.True(bind.NoticeRewardLibZom.activeSelf);
        openZombieLibrary();

        var item = zombieItem(101);
        Assert.Equal("Lv.250", item.BottomText.text);
        // Level 250 leaves two steps to claim, at 100 and at 200.
        Assert.Equal("x2", item.RemainRewardCount.text);
        Assert.False(zombieItem(102).Select.enabled);
        Assert.True(zombieItem(106).UnknownMask.activeSelf);

        long gem = up.Gem.Value;
        click(item.Select);
        click(item.Select);
        // Seed 5 at level 100, twice that at 200.
        Assert.Equal(gem + 15, up.Gem.Value);
        Assert.False(item.Select.enabled);

        var set = zombieSet(105);
        // The set ending at 105 pays 250 gems, so the total rises from 15 to 265; the set ending
        // at 110 cannot be claimed.
        Assert.Equal("250", set.CandyAmount.text);
        Assert.False(zombieSet(110).Select.enabled);
        click(set.Select);
        Assert.Equal(gem + 265, up.Gem.Value);
        Assert.False(set.Select.enabled);
        // With every step and set claimed, the lobby's notice goes off.
        Assert.False(bind.NoticeRewardLibZom.activeSelf);
    }

    [Fact]
    public void LibraryClaimsAreSavedAndStayClaimedAfterARestart()
    {
        string dir = GameRun.NewDataDir();
        GameRun.ToLobby(u =>
        {
            u.MonsterKillCountDic[1001] = 100;
            u.MonsterKillCountDic[2001] = 10;
            zombies(u, 105);
            u.MaxGradeZombieID = 105;
            u.ZombieLevelDic[101] = 100;
            u.ZombieTraitDic[101] = eTraitType.Faster;
        }, dir);
        openMonsterLibrary();
        click(monsterItem(1001).Select);
        click(monsterItem(2001).Select);
        openZombieLibrary();
        click(zombieItem(101).Select);
        click(zombieSet(105).Select);
        long gold = up.Gold.Value, gem = up.Gem.Value;

        // After the restart, each accepted dictionary holds the step that was claimed, and nothing
        // is paid a second time on reopening.
        restart(dir);
        Assert.Equal(100, up.LibMonKillRewardAcceptDic[1001]);
        Assert.Equal(10, up.LibMonKillRewardAcceptDic[2001]);
        Assert.Equal(100, up.LibZomLvRewardAcceptDic[101]);
        Assert.True(up.LibZomSetRewardAcceptDic[105]);
        Assert.False(bind.NoticeRewardLibMon.activeSelf);
        Assert.False(bind.NoticeRewardLibZom.activeSelf);
        openMonsterLibrary();
        openZombieLibrary();
        Assert.False(monsterItem(1001).Select.enabled);
        Assert.False(monsterItem(2001).Select.enabled);
        Assert.False(zombieItem(101).Select.enabled);
        Assert.False(zombieSet(105).Select.enabled);
        Assert.Equal(gold, up.Gold.Value);
        Assert.Equal(gem, up.Gem.Value);
    }
}
