/*
 * Opens each lobby window through named button clicks, then checks the shown text, the button
 * states and the UserProperty values the window changes. lobbyWith hands the loaded user to a
 * set-up action before the lobby opens, so each test seeds only the counts, cooldowns or zombies
 * it needs. Tests that take the network away rely on Dispose to put it back.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's other windows: candy shop and ad buffs, achievements, rewards, challenge titles,
/// research report, options, help messages, tutorial, new-zombie arrival and the rate popup.
/// </summary>
public class WindowsTests : IDisposable
{
    public void Dispose()
    {
        // xUnit builds a new instance for each test and calls Dispose after it, so a test that
        // drops the network cannot leave the next one offline.
        Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>Runs to the title, lets the test set the loaded user up, then opens the lobby.</summary>
    static Scene_Lobby lobbyWith(Action<UserProperty> setUp, string dir = null)
    {
        GameRun.ToLobby(setUp, dir);
        // The lobby scene component found after opening gives the tests its icons and sub-windows.
        return UnityEngine.Object.FindObjectOfType<Scene_Lobby>();
    }

    static void click(string name)
    {
        Assert.True(Host.Click(name), "no active button " + name);
        // Running one second after each click lets the pressed window finish opening or updating
        // before the next assertion.
        Host.Run(1f);
    }

    /// <summary>
    /// Read through App.Instance on every use, so after a restart it gives the newly loaded user.
    /// </summary>
    static UserProperty up { get { return App.Instance.UserProperty; } }

    [Fact]
    public void CandyShopListsTheStoreProductsByCountAndAnUnpaidPurchaseGivesNothing()
    {
        var bind = lobbyWith(u => { });
        click("CandyShopButton");

        var names = Enumerable.Range(0, 6).Select(i => GameObject.Find("Goods Item " + i).GetComponent<UICandyShopItem>()).ToList();
        // Products come in count order; the third, 500 candy, is priced at ₩10,000.
        Assert.Equal(new[] { "100 candy", "250 candy", "500 candy", "1500 candy", "2500 candy", "5000 candy" }, names.Select(n => n.GoodsName.text));
        Assert.Equal("₩10,000", names[2].Price.text);

        // The store does not pay for this purchase, so no gem arrives, the button stays usable and
        // no blocker is left up.
        click("Goods Item 2/BuyButton");

        Assert.Equal(0, up.Gem.Value);
        Assert.True(names[2].BuyButton.enabled);
        Assert.False(App.Instance.Blocker.activeSelf);
    }

    [Fact]
    public void CandyShopWithoutTheStoreShowsNoGoodsAndConnectsWhenOpenedOnline()
    {
        // With no network the title shows a retry popup, and RButton carries on offline.
        Host.Reachability = NetworkReachability.NotReachable;
        var app = GameRun.Start();
        Assert.True(GameRun.RunUntil(() => Host.FindButton("RButton") != null), "no retry popup at the title");
        Assert.True(Host.Click("RButton"));
        Assert.True(GameRun.RunUntil(() => Host.FindButton("StartButton") != null));
        Assert.True(Host.Click("StartButton"));
        // Waits until the lobby page is current, the loading curtain has finished and no request
        // holds the back key.
        Assert.True(GameRun.RunUntil(() => app.CurrentPage is LobbyPage && app.LoadingCurtain.Process >= 1f && app.RequestWaitBackkey == 0));
        click("CandyShopButton");

        // Offline, the shop creates no goods rows.
        Assert.Null(GameObject.Find("Goods Item 0"));
        Assert.Null(Host.FindButton("Item0/BuyButton"));

        // Back online, closing and reopening the shop connects the store and fills all six rows,
        // the last being 5000 candy.
        Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        click("CandyBackButton");
        click("CandyShopButton");

        Assert.True(app.InAppMgr.IsConnected);
        Assert.Equal("5000 candy", GameObject.Find("Goods Item 5").GetComponent<UICandyShopItem>().GoodsName.text);
    }

    [Fact]
    public void EachAdBuffButtonTurnsItsBuffOnAndTheCandyButtonGivesCandy()
    {
        var bind = lobbyWith(u => { });
        click("CandyShopButton");

        // Item0 to Item2 each turn on one buff and show its lobby icon, and the gold buff's
        // cooldown ends more than 29 minutes from now. Item3 gives 100 candy, which is the Gem
        // value shown in GemText.
        click("Item0/BuyButton");
        Assert.True(GameRun.RunUntil(() => CommonResources.IsUnderBuffGold, 5));
        Assert.True(bind.BuffIconGold.gameObject.activeSelf);
        Assert.True(up.CoolTimeDic[eCoolTime.ADGoldBuff] > App.Instance.CurrentTime.AddMinutes(29));

        click("Item1/BuyButton");
        Assert.True(GameRun.RunUntil(() => CommonResources.IsUnderBuffAttack, 5));
        Assert.True(bind.BuffIconAttack.gameObject.activeSelf);

        click("Item2/BuyButton");
        Assert.True(GameRun.RunUntil(() => CommonResources.IsUnderBuffSpeed, 5));
        Assert.True(bind.BuffIconSpeed.gameObject.activeSelf);

        click("Item3/BuyButton");
        Assert.True(GameRun.RunUntil(() => up.Gem.Value == 100, 5));
        Assert.Equal("100", GameRun.Text("GemText"));
    }

    [Fact]
    public void AdButtonsAreGreyWhileCoolingDownOrOfflineAndAFailedAdGivesNothing()
    {
        // The gold ad cooldown, seeded 10 minutes ahead, greys out Item0, while the candy ad Item3
        // stays usable.
        var bind = lobbyWith(u => u.CoolTimeDic[eCoolTime.ADGoldBuff] = App.Instance.CurrentTime.AddMinutes(10));
        var items = bind.CandyShopUI.Item;
        click("CandyShopButton");

        Assert.False(items[0].BuyButton.enabled);
        Assert.True(items[3].BuyButton.enabled);

        // The network drops as the candy button is pressed: the ad fails and gives nothing.
        Host.Reachability = NetworkReachability.NotReachable;
        // Besides giving nothing, the failed ad leaves no blocker up, and offline the other ad
        // buttons turn gray and disabled, as Item1 shows.
        Assert.True(Host.Click("Item3/BuyButton"));
        Host.Run(1.1f);
        Assert.Equal(0, up.Gem.Value);
        Assert.False(App.Instance.Blocker.activeSelf);
        Assert.False(items[1].BuyButton.enabled);
        Assert.Equal(Color.gray, items[1].BuyButton.image.color);

        Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Once the cooldown lies in the past and the network is back, another 1.1 seconds of
        // running re-enables both buttons.
        up.CoolTimeDic[eCoolTime.ADGoldBuff] = App.Instance.CurrentTime.AddSeconds(-1);
        Host.Run(1.1f);
        Assert.True(items[0].BuyButton.enabled);
        Assert.True(items[3].BuyButton.enabled);
    }

    [Fact]
    public void AchievementsListTheCountsAndPayAReachedGoalOnce()
    {
        var bind = lobbyWith(u =>
        {
            // 55 of 50 merges are reached, while the kill count of 7 stays short of its goal.
            u.AchievementStatusDic[eAchieveItem.Composite_A] = 55;
            u.AchievementStatusDic[eAchieveItem.Kill_B] = 7;
        });
        click("AchieveButton");

        Assert.Equal("Merge 50 zombies", GameRun.Text("GoalTexts0"));
        Assert.Equal("55 / 50", GameRun.Text("CountTexts0"));

        // Paying takes 50 off the count, so 55 - 50 = 5 shows, and adds 10 gems. At 5 of 50 the
        // button takes no click, so gems stay at 10.
        click("RewardButtons0");
        Assert.Equal(10, up.Gem.Value);
        Assert.Equal("5 / 50", GameRun.Text("CountTexts0"));
        Assert.False(Host.Click("RewardButtons0"));
        Assert.Equal(10, up.Gem.Value);

        click("KillTab");
        Assert.Equal("Defeat 1000 monsters", GameRun.Text("GoalTexts1"));
        // Goals of 1000 and more show with a thousands comma.
        Assert.Equal("7 / 1,000", GameRun.Text("CountTexts1"));
    }

    [Fact]
    public void RewardsPayTheRankAndHourRewardsAndTheNoticeFollowsOnClosing()
    {
        // At account level 2 two rank rewards wait, 6 candy for level 1 and then 7, so two clicks
        // give 13 and a third finds no active button.
        var bind = lobbyWith(u => u.AccountLevel = 2);
        click("RewardsButton");

        Assert.Equal("Level 1 reward: 6 candy", GameRun.Text("RankRewardText"));
        click("RankRewardButton");
        click("RankRewardButton");
        Assert.Equal(6 + 7, up.Gem.Value);
        Assert.False(Host.Click("RankRewardButton"));

        // The hour reward adds 3000 to the starting 100 gold, then counts down from 59:59.
        click("HourRewardButton");
        Assert.Equal(100 + 3000, up.Gold.Value);
        Assert.False(Host.Click("HourRewardButton"));
        Assert.Equal("59:59", GameRun.Text("HourRewardText"));

        click("RewardsBackButton");
        Assert.False(bind.RewardNoticeIcon.activeSelf);

        // Moving the saved claim time an hour back, stored as ticks in PlayerPrefs, makes the
        // reward due again, and closing the window brings the notice icon back.
        PlayerPrefs.SetString("HourRewardTime", App.Instance.CurrentTime.AddHours(-1).Ticks.ToString());
        click("RewardsButton");
        click("RewardsBackButton");
        Assert.True(bind.RewardNoticeIcon.activeSelf);
    }

    [Fact]
    public void ChallengeTitlesUnlockInOrderAsTheirBossesAreBeaten()
    {
        // One kill of monster 2001 opens the second title only, and the lock text names the boss
        // that guards the third.
        var bind = lobbyWith(u => u.MonsterKillCountDic[2001] = 1);
        var toggles = bind.NationalTitleUI.Toggles;
        click("NewbieButton");

        Assert.True(toggles[0].interactable);
        Assert.True(toggles[1].interactable);
        Assert.False(toggles[2].interactable);
        Assert.Equal("Beat Red Hood to unlock.", GameRun.Text("LocakStackText"));
        Assert.True(toggles[0].isOn);

        // The toggles act as one group: turning toggle 1 on sets the game mode to M and turns
        // toggle 0 off.
        toggles[1].isOn = true;
        Assert.Equal(eGameMode.M, up.CurrentGameMode);
        Assert.False(toggles[0].isOn);
    }

    [Fact]
    public void NoBossBeatenLeavesOnlyTheFirstTitleAndNamesItsBoss()
    {
        var bind = lobbyWith(u => { });
        click("NewbieButton");

        // With no kills only the first title can be picked.
        Assert.Equal(new[] { true, false, false }, bind.NationalTitleUI.Toggles.Select(t => t.interactable));
        Assert.Equal("Beat Headhunter to unlock.", GameRun.Text("LocakStackText"));
    }

    [Fact]
    public void ResearchReportOpensOnlyWithReportsAndTypesThemOut()
    {
        var bind = lobbyWith(u => { });
        click("ReportButton");
        // With no report saved, the button opens nothing.
        Assert.False(bind.ReportUI.gameObject.activeSelf);

        // Two entries, each written as id,degree and split by ';'; the text shows the first entry,
        // and the list holds one row for each entry.
        App.Instance.Report.SaveCompositeReportDegree("11001,2;11003,0");
        click("ReportButton");

        Assert.True(bind.ReportUI.gameObject.activeSelf);
        Assert.StartsWith("Week ", GameRun.Text("WeekText"));
        Assert.Equal("Report 11001: degree 2", GameRun.Text("ReportText"));
        Assert.Equal(2, bind.ReportUI.ReportScrollView.content.childCount);

        click("ReportUI/CloseButton");
        Assert.False(bind.ReportUI.gameObject.activeSelf);
    }

    [Fact]
    public void OptionsAreSavedAndComeBackAfterARestart()
    {
        var dir = GameRun.NewDataDir();
        lobbyWith(u => { }, dir);
        click("ConfigButton");
        // One click each turns BGM, SFX and push notices off and energy save and sleep prevention
        // on, so the frame rate becomes 30 and the screen never sleeps.
        click("BGMButton");
        click("SFXButton");
        click("EnergySaveButton");
        click("SleepButton");
        click("PushNoticeButton");

        Assert.Equal("Off", GameRun.Text("BGMText"));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

        // Starting again from the same folder shows that each option was saved, with energy save
        // read back as 2.
        var app = GameRun.ToTitle(dir);
        Assert.False(app.UserProperty.BGM);
        Assert.False(app.UserProperty.SFX);
        Assert.Equal(2, app.UserProperty.EnergySave);
        Assert.True(app.UserProperty.PreventSleep);
        Assert.False(app.UserProperty.PushNotice);
    }

    [Fact]
    public void TheOptionsLanguageTurnsTheLobbyKoreanAndStays()
    {
        var dir = GameRun.NewDataDir();
        lobbyWith(u => { }, dir);
        // The candy shop is opened first so its rows can be checked to change language too.
        click("CandyShopButton");
        click("ConfigButton");
        Assert.Equal("English", GameRun.Text("LanguageText"));

        // Three presses step from English to Korean; the lobby texts, the help tip and the shop
        // rows follow at once, and the choice survives a restart.
        click("LanguageButton");
        click("LanguageButton");
        click("LanguageButton");

        Assert.Equal("한국어", GameRun.Text("LanguageText"));
        Assert.Equal("켜짐", GameRun.Text("BGMText"));
        Assert.StartsWith("팁:", GameRun.Text("HelpMessage"));
        Assert.Equal("캔디 100개", GameObject.Find("Goods Item 0").GetComponent<UICandyShopItem>().GoodsName.text);
        Assert.Equal(eLang.KR, GameRun.ToTitle(dir).Lang.Current);
    }

    [Fact]
    public void HelpMessagesTurnEverySevenSeconds()
    {
        lobbyWith(u => { });
        string first = GameRun.Text("HelpMessage");
        // Each 7.5-second run crosses one seven-second turn, so each reading must differ from the
        // one before.
        Host.Run(7.5f);
        string second = GameRun.Text("HelpMessage");
        Host.Run(7.5f);

        Assert.NotEqual(first, second);
        Assert.NotEqual(second, GameRun.Text("HelpMessage"));
    }

    [Fact]
    public void TheTutorialRunsForANewPlayerAndEndsDone()
    {
        var dir = GameRun.NewDataDir();
        GameRun.ToLobby(dir);
        // A new player's lobby opens on word 430001 as the tutorial message; three Next clicks end
        // it, and the saved Tutorial reads Done after a restart.
        Assert.Equal(App.Instance.Lang.Word(430001), GameRun.Text("Message"));

        click("NextButton");
        click("NextButton");
        click("NextButton");

        Assert.Null(GameRun.Text("Message"));
        Assert.Equal(UITutorial.Done, GameRun.ToTitle(dir).UserProperty.Tutorial);
    }

    [Fact]
    public void ANewZombiePaysItsRewardAndTheSixthAsksForARating()
    {
        // Two zombies of 105, which is also the highest grade reached, plus gold to spare; the
        // reward checked after merging them is zombie 106's first-merge reward.
        lobbyWith(u => { u.MaxGradeZombieID = 105; u.AddZombie(105); u.AddZombie(105); u.Gold.Value = 100000; });
        var zombies = App.Instance.GetCurrentZombies();
        App.Instance.CompositeZombie(new[] { zombies[0], zombies[1] }, false);
        Host.Run(1f);

        int reward = App.Instance.GameData.ZombieDic[106].FirstCompositeReward;
        // The reward shows with thousands commas under a Rate us title, and GetButton pays it in
        // gems.
        Assert.Equal(reward.ToString("#,##0"), GameRun.Text("RewardText"));
        Assert.Equal("Rate us", GameRun.Text("Title"));

        click("GetButton");
        Assert.Equal(reward, up.Gem.Value);
    }
}
