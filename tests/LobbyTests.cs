/*
 * Drives the lobby through the host's clicks, drags, key presses and timed frame runs to check its
 * zombies, the newbie machine and its stack, merging, locking, the auto timers, the overload,
 * account levels, stage select, the back key and pause/resume. Each test seeds the UserProperty in
 * the setup callback of GameRun.ToLobby. It then acts on the lobby and checks both the saved
 * UserProperty and the texts the host reads by name. The drag helpers rely on the host addressing
 * a lobby zombie by the name "Zombies/ID(Clone)", so they first assert that the intended zombie is
 * the one the host will find. The timer tests advance the host's clock by whole periods taken from
 * the game data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby: its zombies, the newbie machine, merging, locking, the automation and the overload,
/// the account level, stage select, the back key and pause/resume, as the title's start button
/// opens it.
/// </summary>
public class LobbyTests
{
    static App app { get { return App.Instance; } }
    static UserProperty up { get { return App.Instance.UserProperty; } }
    static Scene_Lobby bind { get { return UnityEngine.Object.FindObjectOfType<Scene_Lobby>(); } }


    static void zombies(UserProperty u, params int[] ids)
    {
        foreach (var id in ids)
            u.AddZombie(id);
    }

    /// <summary>The lobby's zombies in the order the host finds them by name.</summary>
    static List<Zombie> lobbyZombies(int id)
    {
        // Only zombies under the "Zombies" parent count, which leaves out any other object that
        // carries a Zombie component.
        return UnityEngine.Object.FindObjectsOfType<Zombie>().Where(z => z.transform.parent.name == "Zombies" && z.ZombieID == id).ToList();
    }

    static int[] savedIDs()
    {
        // The saved IDs are sorted, so the assertions do not depend on the order of the list.
        return up.ZombieList.Select(z => z.ID).OrderBy(id => id).ToArray();
    }

    /// <summary>
    /// Drags the first lobby zombie of its kind (the one "Zombies/ID(Clone)" names) onto the other,
    /// which is set 1.5 units to its right and kept still. The zombie starts to follow the touch
    /// only once it has gone past the lock threshold, so the drag goes that much further.
    /// </summary>
    static void dragOnto(Zombie from, Zombie onto)
    {
        // The host drags whichever zombie the name finds first, so the drag would move a different
        // zombie if from were not first.
        Assert.Same(from, lobbyZombies(from.ZombieID)[0]);
        // The target is stopped so that it is still where it was put when the drag ends on it.
        onto.MoveSpeed = 0f;
        onto.transform.position = from.transform.position + new Vector3(1.5f, 0f, 0f);
        // orthographicSize × 2 is the screen height in world units, so dividing by Screen.height
        // gives units per pixel, and this turns the threshold from pixels into world units; a
        // threshold of 20 px at size 5 on a 1000 px screen is 0.2 units.
        float lost = from.LockDragThreshold * Camera.main.orthographicSize * 2f / Screen.height;
        Assert.True(Host.Drag("Zombies/" + from.ZombieID + "(Clone)", 1.5f + lost, 0f));
        // Half a second runs so the merge and its state changes settle before the caller checks
        // them.
        Host.Run(0.5f);
    }

    static void hold(Zombie zombie)
    {
        Assert.Same(zombie, lobbyZombies(zombie.ZombieID)[0]);
        // A drag of zero distance is a press and release in place, which below toggles the
        // zombie's lock.
        Assert.True(Host.Drag("Zombies/" + zombie.ZombieID + "(Clone)", 0f, 0f));
        Host.Frame();
    }

    static void openResearch()
    {
        Assert.True(Host.Click("ResearchButton"));
        Assert.True(GameRun.RunUntil(() => bind.FirmingUIGroup.activeSelf && app.RequestWaitBackkey == 0), "research did not open");
    }

    /// <summary>Clicks a research row's level-up button through the host, by its full path.</summary>
    static bool clickLevelUp(eProductFirmType type)
    {
        var path = new List<string>();
        // Walking up from the button to the root builds its full path, so Host.Click reaches this
        // row's button and not another row's button of the same name.
        for (var t = bind.FirmingProductUI.Item[(int)type].LevelUpBttn.transform; t != null; t = t.parent)
            path.Insert(0, t.name);
        return Host.Click(string.Join("/", path));
    }

    static bool splashShown(string text)
    {
        return Host.ScreenTexts().Any(t => t.Value == text);
    }

    [Fact]
    public void TheLobbyShowsTheSavedValuesAndTheZombiesStroll()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(u => { u.Gold.Value = 1234; u.Gem.Value = 56; u.NewbieStackCount = 4; zombies(u, 101, 101, 102); }, dir);
        // Quitting saves, and the second start with an empty setup reads every value back from the
        // folder.
        Host.Quit();

        GameRun.ToLobby(u => { }, dir);

        Assert.Equal("1,234", GameRun.Text("GoldText"));
        Assert.Equal("56", GameRun.Text("GemText"));
        Assert.Equal("3", GameRun.Text("CurrentZomCountText"));
        // The stack is shown as two texts, the current count "(4" and the cap "/5)".
        Assert.Equal("(4", GameRun.Text("CurrentStackText"));
        Assert.Equal("/5)", GameRun.Text("MaxStackText"));
        var zoms = app.GetCurrentZombies();
        Assert.Equal(new[] { 101, 101, 102 }, zoms.Select(z => z.ZombieID).OrderBy(id => id));
        var before = zoms.Select(z => z.transform.position).ToArray();
        Host.Run(3);
        Assert.All(zoms, z => Assert.Equal(ePawnState.Lobby_Stroll, z.CurrentState));
        Assert.All(zoms, z => Assert.True(z.transform.position.x >= -2.75f && z.transform.position.x <= 2.75f));
        Assert.NotEqual(before, zoms.Select(z => z.transform.position).ToArray());
        // Errors that contain "WWW" are allowed; any other logged error fails the test.
        Assert.DoesNotContain(Host.Errors, e => !e.Contains("WWW"));
    }

    [Fact]
    public void TheMachineFillsTheStackOverTimeAndForTheTimeAway()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(u =>
        {
            u.NewbieStackCount = 4;
            u.ProductLevelDic[eProductFirmType.NewbieReduceProductTime] = 7;
            app.GameData.RefreshStatusValues();
        }, dir);
        // With NewbieReduceProductTime at level 7, one newbie takes 39 seconds to make.
        Assert.Equal(39, app.GameData.NewbieProductTime);

        Host.Run(app.GameData.NewbieProductTime - 1);
        Assert.Equal("(4", GameRun.Text("CurrentStackText"));
        Host.Run(1.5f);
        // Half a second past the 39 seconds the stack reaches 5, its cap, and a whole further
        // period adds nothing.
        Assert.Equal("(5", GameRun.Text("CurrentStackText"));
        Host.Run(app.GameData.NewbieProductTime);
        Assert.Equal(5, up.NewbieStackCount);
        Assert.Equal("(5", GameRun.Text("CurrentStackText"));

        // Saved 80 s ago with two in the stack: the start adds the two made in that time.
        up.NewbieStackCount = 2;
        // The save file for times is written after Quit, so the app's own save on quitting does
        // not overwrite it.
        Host.Quit();
        var coolTimes = Enum.GetNames(typeof(eCoolTime)).ToDictionary(n => n, n => (object)"2017-10-01 00:00:00");
        File.WriteAllText(PhoneInfo.GetSavePath(eFile.Time), Json.Serialize(new Dictionary<string, object>
        {
            { "CoolTime", coolTimes }, { "OverloadRemainTime", "00:00:00" }, { "NewbieTimer", 0 }, { "AutoCompositeTimer", 0 },
            { "AutoProductNewbieTimer", 0 }, { "ShowdownClearTime", new Dictionary<string, object>() },
            { "SavedTime", DateTime.UtcNow.AddSeconds(-80).ToString("yyyy-MM-dd HH:mm:ss") },
        }));
        // 80 seconds away at 39 seconds each makes two newbies, so the stack of 2 is shown as 4.
        GameRun.ToLobby(u => { }, dir);
        Assert.Equal("(4", GameRun.Text("CurrentStackText"));
    }

    [Fact]
    public void DraggingAZombieOntoAnotherOfItsKindMergesThemForTheCompositeGold()
    {
        GameRun.ToLobby(u => { u.Gold.Value = 1000; zombies(u, 101, 101, 101); });
        var pair = lobbyZombies(101);

        dragOnto(pair[0], pair[1]);

        Assert.Equal(new[] { 101, 102 }, savedIDs());
        Assert.Equal(new[] { 101, 102 }, app.GetCurrentZombies().Select(z => z.ZombieID).OrderBy(id => id));
        // The 101 merge costs 50, taking 1000 to the shown 950.
        Assert.Equal(1000 - app.GameData.ZombieDic[101].CompositeCost, up.Gold.Value);
        Assert.Equal("950", GameRun.Text("GoldText"));
        Assert.Equal("2", GameRun.Text("CurrentZomCountText"));
        Assert.Equal(ePawnState.Lobby_Stroll, lobbyZombies(102)[0].CurrentState);
    }

    [Fact]
    public void AMergeNeedsTheGoldAndTwoOfTheSameKind()
    {
        GameRun.ToLobby(u => { u.Gold.Value = 49; zombies(u, 101, 101, 102); });
        var pair = lobbyZombies(101);

        dragOnto(pair[0], pair[1]);
        // 49 gold is under the cost of 50, so the merge is refused with that word's message and
        // nothing is changed.
        Assert.True(splashShown(app.Lang.Word(40000)));
        Assert.Equal(new[] { 101, 101, 102 }, savedIDs());
        Assert.Equal(49, up.Gold.Value);
        Assert.Equal(ePawnState.Lobby_Stroll, pair[0].CurrentState);

        app.ChangeGold(1000, false, false);
        // The matching partner is moved away so that only the 102 is under the drop, and a drop on
        // a different kind does not merge even with enough gold.
        pair[1].transform.position = new Vector3(-10f, -10f, 0f);
        dragOnto(pair[0], lobbyZombies(102)[0]);
        Assert.Equal(new[] { 101, 101, 102 }, savedIDs());
        Assert.Equal(1049, up.Gold.Value);
        Assert.Equal(ePawnState.Lobby_Stroll, pair[0].CurrentState);
    }

    [Fact]
    public void TheUpgradeChanceSometimesMakesTheZombieAfterTheNext()
    {
        GameRun.ToLobby(u => { u.Gold.Value = 1000; u.MaxGradeZombieID = 105; zombies(u, 101, 101); });
        // An UpgradeChance of 1 makes every merge take the upgrade, so two 101s give a 103 at the
        // usual 101 cost; MaxGradeZombieID at 105 allows that result.
        app.GameData.UpgradeChance = 1f;
        var pair = lobbyZombies(101);

        dragOnto(pair[0], pair[1]);

        Assert.Equal(new[] { 103 }, savedIDs());
        Assert.Equal(1000 - app.GameData.ZombieDic[101].CompositeCost, up.Gold.Value);
    }

    [Fact]
    public void HoldingAZombieLocksItAndALockedZombieIsNotMerged()
    {
        GameRun.ToLobby(u => { u.Gold.Value = 1000; zombies(u, 101, 101); });
        var pair = lobbyZombies(101);

        hold(pair[0]);
        Assert.True(pair[0].LobbyData.IsLock);
        // The lock is set both on the lobby zombie and on its saved entry, found by Serial.
        Assert.True(up.ZombieList.Single(z => z.Serial == pair[0].LobbyData.Serial).IsLock);
        Assert.True(pair[0].LockObj.activeSelf);
        dragOnto(pair[0], pair[1]);
        Assert.Equal(new[] { 101, 101 }, savedIDs());
        Assert.Equal(ePawnState.Lobby_Stroll, pair[0].CurrentState);

        // The partner is moved away before the second hold, so that releasing the hold lands on no
        // zombie.
        pair[1].transform.position = new Vector3(-10f, -10f, 0f);
        hold(pair[0]);
        Assert.False(pair[0].LobbyData.IsLock);
        Assert.False(pair[0].LockObj.activeSelf);

        // A locked partner is passed over too.
        app.ChangeZombieLock(pair[1]);
        dragOnto(pair[0], pair[1]);
        Assert.Equal(new[] { 101, 101 }, savedIDs());

        app.ChangeZombieLock(pair[1]);
        dragOnto(pair[0], pair[1]);
        Assert.Equal(new[] { 102 }, savedIDs());
    }

    [Fact]
    public void AutoProductAndAutoCompositeRunOnTheirTimersOnceBought()
    {
        GameRun.ToLobby(u => { u.Gold.Value = 1000; u.Gem.Value = 100; u.NewbieStackCount = 5; zombies(u, 101, 101); });
        Assert.False(bind.AutoProductObj.activeSelf);
        openResearch();

        Assert.True(clickLevelUp(eProductFirmType.AutoProductTime));
        Assert.True(clickLevelUp(eProductFirmType.AutoCompositeTime));
        // Buying both auto levels spends all 100 gems and shows both auto objects.
        Assert.Equal(0, up.Gem.Value);
        Assert.True(bind.AutoProductObj.activeSelf);
        Assert.True(bind.AutoCompositeObj.activeSelf);

        float compositeTime = app.GameData.ProductAutoDic[1].AutoCompositeTime;
        float productTime = app.GameData.ProductAutoDic[1].AutoProductTime;
        // The composite timer fires first: one second before it nothing has changed, and half a
        // second past it the pair has become a 102 for 50 gold.
        Host.Run(compositeTime - 1);
        Assert.Equal(new[] { 101, 101 }, savedIDs());
        Host.Run(1.5f);
        Assert.Equal(new[] { 102 }, savedIDs());
        Assert.Equal(950, up.Gold.Value);

        // By the product period, one newbie has left the stack of 5 as a 101 that first plays
        // Lobby_Create and then strolls.
        Host.Run(productTime - compositeTime);
        Assert.Equal(new[] { 101, 102 }, savedIDs());
        Assert.Equal(4, up.NewbieStackCount);
        Assert.Equal("(4", GameRun.Text("CurrentStackText"));
        Assert.Equal("2", GameRun.Text("CurrentZomCountText"));
        var newbie = lobbyZombies(101).Single();
        Assert.Equal(ePawnState.Lobby_Create, newbie.CurrentState);
        Assert.True(GameRun.RunUntil(() => newbie.CurrentState == ePawnState.Lobby_Stroll, 10));
    }

    [Fact]
    public void ATouchOnTheMachineTakesANewbieOutOfTheStack()
    {
        GameRun.ToLobby(u => { });
        // A fresh lobby starts with three newbies in the stack.
        Assert.Equal(3, up.NewbieStackCount);

        for (int i = 0; i < 3; i++)
            Assert.True(Host.Click("NewbieMachine"));
        Assert.Equal("3", GameRun.Text("CurrentZomCountText"));
        Assert.Equal("(0", GameRun.Text("CurrentStackText"));
        var newbies = lobbyZombies(101);
        Assert.All(newbies, z => Assert.Equal(ePawnState.Lobby_Create, z.CurrentState));
        Assert.True(GameRun.RunUntil(() => newbies.All(z => z.CurrentState == ePawnState.Lobby_Stroll), 10));

        dragOnto(newbies[0], newbies[1]);
        Assert.Equal(new[] { 101, 102 }, savedIDs());
        // Merging the first two newbies costs 50 of the starting gold.
        Assert.Equal(50, up.Gold.Value);

        // An empty stack gives nothing.
        Assert.True(Host.Click("NewbieMachine"));
        Assert.Equal(new[] { 101, 102 }, savedIDs());
    }

    [Fact]
    public void TheTopZombieIsNotMergedByDragNorByAutoComposite()
    {
        GameRun.ToLobby(u =>
        {
            u.Gold.Value = 100000; u.MaxGradeZombieID = 110; zombies(u, 110, 110, 101, 101);
            u.ProductLevelDic[eProductFirmType.AutoCompositeTime] = 1;
        });
        var pair = lobbyZombies(110);

        dragOnto(pair[0], pair[1]);
        Assert.Equal(new[] { 101, 101, 110, 110 }, savedIDs());
        Assert.Equal(100000, up.Gold.Value);
        Assert.All(pair, z => Assert.Equal(ePawnState.Lobby_Stroll, z.CurrentState));

        // Auto composite merges the 101 pair and passes over the 110 pair.
        Host.Run(app.GameData.ProductAutoDic[1].AutoCompositeTime * 2 + 1);
        Assert.Equal(new[] { 102, 110, 110 }, savedIDs());
        Assert.DoesNotContain(Host.Errors, e => !e.Contains("WWW"));
    }

    [Fact]
    public void TheAutoMessagesIconFlipsOnceATouchAtEachOpeningAndAWorkingOKIsNotGrey()
    {
        GameRun.ToLobby(u => { });
        var grey = new Color(0.4f, 0.4f, 0.4f);
        foreach (var name in new[] { "AutoProduct", "AutoComposite" })
        {
            for (int i = 0; i < 3; i++)
            {
                Assert.True(Host.Click(name + "Bttn"));
                Host.Run(1f);
                Assert.True(Host.Click(name + "Icon"));
                // Each touch on the icon flips the card's x scale between -1 and 1, and each
                // reopening starts at 1, which the three rounds check.
                Assert.Equal(-1f, bind.Card.transform.localScale.x);
                Assert.True(Host.Click(name + "Icon"));
                Assert.Equal(1f, bind.Card.transform.localScale.x);
                Assert.True(Host.Click(name + "Msg/BackgroundBttn"));
                Host.Run(1f);
            }
        }

        // Once bought, the message's OK closes it and is drawn in its plain tint.
        up.ProductLevelDic[eProductFirmType.AutoProductTime] = 1;
        up.ProductLevelDic[eProductFirmType.AutoCompositeTime] = 1;
        foreach (var ok in new[] { bind.AutoProductOKBttn, bind.AutoCompositeOKBttn })
        {
            // While not bought, the OK button is tinted grey at 0.4.
            Assert.Equal(grey, ((UnityEngine.UI.Image)ok.targetGraphic).color);
            Assert.True(Host.Click(ok == bind.AutoProductOKBttn ? "AutoProductBttn" : "AutoCompositeBttn"));
            Host.Run(1f);
            Assert.NotEqual(grey, ((UnityEngine.UI.Image)ok.targetGraphic).color);
            // Clicking OK by its own name closes the message.
            Assert.True(Host.Click(ok.name));
            Host.Run(1f);
        }
    }

    [Fact]
    public void ClosingTheGameServiceGroupGivesTheZombiesTheirTouchBack()
    {
        GameRun.ToLobby(u => { u.Gold.Value = 1000; zombies(u, 101, 101); });
        Assert.True(Host.Click("GameServiceButton"));
        Host.Run(1f);
        // The second click closes the group, and the drag after it shows that the zombies take
        // touches again.
        Assert.True(Host.Click("GameServiceButton"));
        Host.Run(1f);

        var pair = lobbyZombies(101);
        dragOnto(pair[0], pair[1]);
        Assert.Equal(new[] { 102 }, savedIDs());
    }

    [Fact]
    public void OverloadOpensAtLevel35AndMergesUntilItEnds()
    {
        GameRun.ToLobby(u =>
        {
            u.Gold.Value = 1000; u.Gem.Value = 100; u.MaxGradeZombieID = 110;
            // Level 34 is left 50 EXP short of its next level, so the 50 EXP from one 101 merge
            // reaches level 35 and the overload row appears.
            u.AccountLevel = 34; u.EXP = app.GameData.AccountDic[34].EXP - 50;
            zombies(u, 101, 101, 101, 101, 101, 101);
        });
        var overload = bind.FirmingProductUI.Item[(int)eProductFirmType.Overload];
        Assert.False(overload.gameObject.activeSelf);

        var pair = lobbyZombies(101);
        dragOnto(pair[0], pair[1]);
        Assert.Equal(35, up.AccountLevel);
        Assert.True(overload.gameObject.activeSelf);

        openResearch();
        Assert.True(clickLevelUp(eProductFirmType.Overload));
        Assert.Equal(0, up.Gem.Value);
        // Buying starts the overload for its whole duration, allowing one second already gone, and
        // sets a cooldown of more than 23 hours.
        Assert.InRange(up.OverloadRemainTime, app.GameData.OverloadDuration - TimeSpan.FromSeconds(1), app.GameData.OverloadDuration);
        Assert.True(up.CoolTimeDic[eCoolTime.Overload] > app.CurrentTime + TimeSpan.FromHours(23));
        Assert.True(CommonResources.IsInOverloadProcess);
        Assert.True(bind.NewbieButtonAni.GetBool("Overclock"));

        // 101 x4 and 102: a pair is merged every second.
        Host.Run(3.5f);
        Assert.Equal(new[] { 102, 103 }, savedIDs());
        // Starting from four 101s and a 102, the pairs merge as 101s into two more 102s, then one
        // 102 pair into a 103; this costs 50 + 50 for the 101s and 100 for the 102, after the
        // first drag's 50.
        Assert.Equal(1000 - 50 - 50 - 50 - 100, up.Gold.Value);

        // Cutting the remaining time to half a second ends the overload within the next second,
        // which stops the Overclock animation and shows that word's message.
        up.OverloadRemainTime = TimeSpan.FromSeconds(0.5);
        Host.Run(1);
        Assert.False(CommonResources.IsInOverloadProcess);
        Assert.False(bind.NewbieButtonAni.GetBool("Overclock"));
        Assert.True(splashShown(app.Lang.Word(300078)));

        // Cooling down, it cannot be bought again.
        app.ChangeGem(100, false, false);
        // Even with gems again, the cooldown refuses the purchase.
        Assert.False(clickLevelUp(eProductFirmType.Overload));
    }

    [Fact]
    public void MergesAndTheMachineGiveAccountExp()
    {
        GameRun.ToLobby(u =>
        {
            u.Gold.Value = 1000; u.NewbieStackCount = 0; u.EXP = 60; zombies(u, 101, 101);
            u.ProductLevelDic[eProductFirmType.NewbieReduceProductTime] = 7;
            app.GameData.RefreshStatusValues();
        });
        var heard = new List<int>();
        app.OnUserLevelUp.Subscribe(heard.Add);
        var pair = lobbyZombies(101);

        dragOnto(pair[0], pair[1]);
        Assert.Equal(1, up.AccountLevel);
        // The 101 merge gives 50 EXP; 60 + 50 passes the level-0 requirement, so the level becomes
        // 1 and the excess is kept, and OnUserLevelUp reports 1.
        Assert.Equal(60 + 50 - app.GameData.AccountDic[0].EXP, up.EXP);
        Assert.Equal("1", GameRun.Text("AccountLevel"));
        Assert.Equal(new[] { 1 }, heard);

        Host.Run(app.GameData.NewbieProductTime + 0.5f);
        Assert.Equal(1, up.NewbieStackCount);
        // The newbie made by the machine adds ProductExp to the 10 EXP left over from the
        // level-up.
        Assert.Equal(10 + app.GameData.ProductExp, up.EXP);
    }

    [Fact]
    public void OneLargeGainRaisesSeveralLevels()
    {
        GameRun.ToLobby(u => { u.Gold.Value = 10000; u.MaxGradeZombieID = 110; zombies(u, 108, 108); });
        var heard = new List<int>();
        app.OnUserLevelUp.Subscribe(heard.Add);
        var pair = lobbyZombies(108);

        // 6400 EXP: 100 + 400 + 900 + 1600 + 2500 passes five levels, with 900 over.
        dragOnto(pair[0], pair[1]);

        Assert.Equal(5, up.AccountLevel);
        Assert.Equal(900, up.EXP);
        Assert.Equal("5", GameRun.Text("AccountLevel"));
        // OnUserLevelUp fires once for every level passed, in order.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, heard);
    }

    [Fact]
    public void TheBattleButtonOpensStageSelectWithTheClearedStagesOpen()
    {
        GameRun.ToLobby(u => { u.MaxClearedStage = 3; zombies(u, 101); });

        Assert.True(Host.Click("ToBattleButton"));
        Assert.True(GameRun.RunUntil(() => bind.StageSelectUI.activeSelf && app.RequestWaitBackkey == 0));
        Assert.Equal(13, bind.StageLockIcons.Length);
        for (int i = 0; i < bind.StageLockIcons.Length; i++)
            Assert.Equal(i >= 3, bind.StageLockIcons[i].activeSelf);

        // A locked stage does nothing; the back key closes the window and the battle button works again.
        Assert.True(Host.Click("StageButtons3"));
        Host.Run(0.5f);
        Assert.IsType<LobbyPage>(app.CurrentPage);
        Host.Key(KeyCode.Escape);
        Assert.True(GameRun.RunUntil(() => !bind.StageSelectUI.activeSelf && app.RequestWaitBackkey == 0));
        // Closing by the back key leaves no back-key action behind.
        Assert.Empty(app.BackKeyExecute);

        Assert.True(Host.Click("ToBattleButton"));
        Assert.True(GameRun.RunUntil(() => bind.StageSelectUI.activeSelf && app.RequestWaitBackkey == 0));
        // StageButtons2 is the third stage, which is open, and it starts a battle.
        Assert.True(Host.Click("StageButtons2"));
        Assert.True(GameRun.RunUntil(() => app.CurrentPage is BattlePage), "stage 3 did not start");
        Assert.Empty(app.BackKeyExecute);
    }

    [Fact]
    public void TheBackKeyInTheLobbyOpensTheExitWindow()
    {
        GameRun.ToLobby(u => { });

        Host.Key(KeyCode.Escape);
        Assert.True(app.UIPopupWindow.gameObject.activeSelf);
        // The exit window shows that word's text, and a second Escape closes it without leaving
        // the lobby.
        Assert.Equal(app.Lang.Word(90000022), GameRun.Text("Content"));

        Host.Key(KeyCode.Escape);
        Assert.False(app.UIPopupWindow.gameObject.activeSelf);
        Assert.IsType<LobbyPage>(app.CurrentPage);
    }

    [Fact]
    public void AfterAPauseTheStackHasTheNewbiesMadeWhileAway()
    {
        GameRun.ToLobby(u => u.NewbieStackCount = 1);

        Host.SendToAll("OnApplicationPause", true);
        // Moving the saved time 2.1 minutes back while paused makes the resume count that time as
        // spent away, which adds two newbies to the stack of 1.
        up.LastSavedTime = up.LastSavedTime.AddMinutes(-2.1);
        Host.SendToAll("OnApplicationPause", false);

        Assert.Equal(3, up.NewbieStackCount);
        Assert.Equal("(3", GameRun.Text("CurrentStackText"));
    }
}
