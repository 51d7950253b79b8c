/*
 * Drives the lobby's research panel end to end with host clicks, then checks the saved user state
 * against the game-data tables. Every test starts with openResearch, which loads the lobby, adds
 * gold and candy, runs an optional setup and waits for the panel. The row helpers turn a UI
 * component into the slash-joined path that Host.Click finds buttons by. The static accessors
 * re-read App.Instance and the lobby scene on each use, so they still work after a restart inside
 * a test. Costs are checked by reading the balances before a click and subtracting the table entry
 * for the level being left.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Research: the firming of battle, production and zombies, and the inventions, through the
/// lobby's research button.
/// </summary>
public class ResearchTests
{
    /// <summary>
    /// Each accessor resolves again on every read, so after Host.Quit and a new start the tests
    /// reach the new App and save, not the old ones.
    /// </summary>
    static App app { get { return App.Instance; } }
    static UserProperty up { get { return App.Instance.UserProperty; } }
    static GameData gd { get { return App.Instance.GameData; } }
    /// <summary>
    /// FindObjectOfType searches the loaded scenes on every call, so it returns null until the
    /// lobby has loaded.
    /// </summary>
    static Scene_Lobby bind { get { return UnityEngine.Object.FindObjectOfType<Scene_Lobby>(); } }

    /// <summary>Runs to the lobby (from a save set up as given), gives it the gold and candy, sets it up and opens research.</summary>
    static void openResearch(long gold = 0, long gem = 0, Action setUp = null, string dir = null, Action<UserProperty> saved = null)
    {
        // A saved callback edits the save before the lobby loads, so the lobby builds its UI from
        // it; setUp instead runs after the lobby is up.
        if (saved != null)
            GameRun.ToLobby(saved, dir);
        else
            GameRun.ToLobby(dir);
        // Gold and candy are added after the lobby loads and before research opens, so the buttons
        // are drawn with the balance already in place; the defaults of 0 add nothing.
        app.ChangeGold(gold, false, false);
        app.ChangeGem(gem, false, false);
        setUp?.Invoke();
        Assert.True(Host.Click("ResearchButton"));
        // Opening is asynchronous, so no row is clicked until the research group is active and
        // RequestWaitBackkey has dropped back to 0.
        Assert.True(GameRun.RunUntil(() => bind.FirmingUIGroup.activeSelf && app.RequestWaitBackkey == 0), "research did not open");
    }

    /// <summary>The path of the object from its root, which the host clicks by.</summary>
    static string path(Component c)
    {
        // Walks from the component up to the root, putting each parent's name in front; for
        // example LevelUpBttn under Item under FirmingBattleUI under Canvas gives
        // Canvas/FirmingBattleUI/Item/LevelUpBttn.
        string p = c.name;
        for (var t = c.transform.parent; t != null; t = t.parent)
            p = t.name + "/" + p;
        return p;
    }

    /// <summary>
    /// Rows are indexed by the enum's integer value, so the Item arrays must stay in the enums'
    /// order.
    /// </summary>
    static string battleRow(eBattleFirmType type) { return path(bind.FirmingBattleUI.Item[(int)type].LevelUpBttn); }

    static string productRow(eProductFirmType type) { return path(bind.FirmingProductUI.Item[(int)type].LevelUpBttn); }

    static void click(string path)
    {
        // Fails the test if the button is missing or inactive, then runs one frame so the click's
        // effects are applied before the caller reads any state.
        Assert.True(Host.Click(path), "no active button " + path);
        Host.Frame();
    }

    static UIInventionItem[] shownInventions()
    {
        // Searches under the parent of InventionUI.Item, inactive objects included, keeps only the
        // active rows and orders them by sibling index, which is the order the list shows them in.
        return bind.InventionUI.Item.transform.parent.GetComponentsInChildren<UIInventionItem>(true)
            .Where(i => i.gameObject.activeSelf).OrderBy(i => i.transform.GetSiblingIndex()).ToArray();
    }

    static void sellInvention(UIInventionItem row, string answer)
    {
        // The path is the row's own name plus the child button's name, so row names must differ
        // among active objects; answer names a popup button, Yes or No.
        click(row.name + "/SellButton");
        Assert.True(GameRun.RunUntil(() => bind.InventionUI.SellPopup.gameObject.activeSelf && app.RequestWaitBackkey == 0));
        click("SellPopup/" + answer);
        // Waiting for the popup to close makes sure the answer has been handled before the caller
        // reads any levels.
        Assert.True(GameRun.RunUntil(() => !bind.InventionUI.SellPopup.gameObject.activeSelf));
    }

    [Fact]
    public void EachBattleUpgradeRaisesItsLevelForItsTableCost()
    {
        // 2000 gold and 200 candy must cover one level of every battle row.
        openResearch(gold: 2000, gem: 200);

        foreach (eBattleFirmType type in Enum.GetValues(typeof(eBattleFirmType)))
        {
            // Balances are read again for each row, so each check subtracts only that row's cost;
            // every row starts at level 0, so index 0 of its table is the price of reaching level
            // 1.
            long gold = up.Gold.Value, gem = up.Gem.Value;
            click(battleRow(type));

            Assert.Equal(1, up.BattleLevelDic[type]);
            Assert.Equal("1", bind.FirmingBattleUI.Item[(int)type].Level.text);
            // The enum is split by its order: every type up to AddGoldGold costs gold from
            // BattleFactorDic, ReduceAutoAttackGem costs candy from AutoAttackTimeDic, and the
            // rest cost candy from BattleFactorGemDic. Reordering the enum changes which branch a
            // type takes.
            if (type <= eBattleFirmType.AddGoldGold)
                Assert.Equal(gold - gd.BattleFactorDic[0].Cost, up.Gold.Value);
            else if (type == eBattleFirmType.ReduceAutoAttackGem)
                Assert.Equal(gem - gd.AutoAttackTimeDic[0].GemCost, up.Gem.Value);
            else
                Assert.Equal(gem - gd.BattleFactorGemDic[0].GemCost, up.Gem.Value);
        }
        // With the gold and candy attack rows both at level 1, the attack status is the sum of
        // their level-1 ratios; for example 0.05 and 0.1 give 0.15.
        Assert.Equal(gd.BattleFactorDic[1].AddAttackPowerRatio + gd.BattleFactorGemDic[1].AddAttackPowerRatio, gd.BattleStatusDic[eBattleStatus.AtkPower]);
    }

    [Fact]
    public void EachProductUpgradeRaisesItsLevelForItsTableCost()
    {
        openResearch(gem: 200);

        // Costs are listed in eProductFirmType order, indices 0 to 5; two consecutive types share
        // ProductAutoDic's price, and the last is taken from UpgradeChanceDic.
        var costs = new[] { gd.ProductDic[0].MZCGemCost, gd.ProductDic[0].MSCGemCost, gd.ProductDic[0].RPTGemCost,
            gd.ProductAutoDic[0].GemCost, gd.ProductAutoDic[0].GemCost, gd.UpgradeChanceDic[0].GemCost };
        for (int i = 0; i < costs.Length; i++)
        {
            long gem = up.Gem.Value;
            click(productRow((eProductFirmType)i));

            Assert.Equal(1, up.ProductLevelDic[(eProductFirmType)i]);
            Assert.Equal(gem - costs[i], up.Gem.Value);
        }

        // At level 1 the labels show the level-1 table values; the stack label's text ends with a
        // closing parenthesis.
        Assert.Equal("/" + gd.ProductDic[1].MaxZombieCount, GameRun.Text("MaxZombieCountText"));
        Assert.Equal("/" + gd.ProductDic[1].MaxStackCount + ")", GameRun.Text("MaxStackText"));
        // The derived values at level 1 are checked as exact numbers, and the chance row shows the
        // current 2 % and the 2 % that one more level adds.
        Assert.Equal(57, gd.NewbieProductTime);
        Assert.Equal(0.02f, gd.UpgradeChance);
        var chanceRow = bind.FirmingProductUI.Item[(int)eProductFirmType.UpgradeChance];
        Assert.Equal("2 % / + 2 %", chanceRow.ItemValue.text + " / " + chanceRow.LevelUpValue.text);
        // Levelling the two auto rows turns on both the lobby's auto composite object and its auto
        // product object.
        Assert.True(bind.AutoCompositeObj.activeSelf && bind.AutoProductObj.activeSelf);
        // Overload opens at account level 35.
        Assert.False(bind.FirmingProductUI.Item[(int)eProductFirmType.Overload].gameObject.activeSelf);
    }

    [Fact]
    public void AZombieLevelsUpForGoldAndItsTraitChangesForCandyUnlessLocked()
    {
        openResearch(gold: 10000, gem: 100);
        // Zombie 101 is the first card, so the fixed path FirmingZombieUI/Item addresses it.
        Assert.Equal(101, bind.FirmingZombieUI.Item.ID);

        long gold = up.Gold.Value;
        click("FirmingZombieUI/Item/LevelUpBttn");
        // A zombie starts at level 1, and LevelProperty is indexed by the current level, so going
        // from 1 to 2 costs LevelProperty[1].
        Assert.Equal(2, up.ZombieLevelDic[101]);
        Assert.Equal(gold - gd.ZombieDic[101].LevelProperty[1].LevelUpCost, up.Gold.Value);

        // Past level 100 the zombie has a trait, which candy changes for another one.
        up.ZombieLevelDic[101] = 100;
        // Setting the level in the save skips 99 purchases; the click then charges
        // LevelProperty[100] to go from 100 to 101.
        gold = up.Gold.Value;
        click("FirmingZombieUI/Item/LevelUpBttn");
        Assert.Equal(gold - gd.ZombieDic[101].LevelProperty[100].LevelUpCost, up.Gold.Value);
        var trait = up.ZombieTraitDic[101];
        Assert.NotEqual(eTraitType.NoTrait, trait);
        Assert.True(bind.FirmingZombieUI.Item.TraitObj.activeSelf);

        // The first change costs TraitGemCostDic[1], taken from the 100 candy given at open, so
        // the check subtracts it from a literal 100.
        click("FirmingZombieUI/Item/TraitChangeButton");
        Assert.NotEqual(trait, up.ZombieTraitDic[101]);
        Assert.Equal(100 - gd.TraitGemCostDic[1].GemCost, up.Gem.Value);

        click("FirmingZombieUI/Item/TraitLockButton");
        Assert.True(up.ZombieTraitLockDic[101]);
        trait = up.ZombieTraitDic[101];
        // While locked, the change is expected to do nothing, so the click itself is not asserted;
        // only the unchanged trait and candy are checked.
        Host.Click("FirmingZombieUI/Item/TraitChangeButton");
        Host.Frame();
        Assert.Equal(trait, up.ZombieTraitDic[101]);
        Assert.Equal(100 - gd.TraitGemCostDic[1].GemCost, up.Gem.Value);

        // The lock button toggles, so a second press clears the lock.
        click("FirmingZombieUI/Item/TraitLockButton");
        Assert.False(up.ZombieTraitLockDic[101]);
    }

    [Fact]
    public void TheZombieCardsStandInIDOrderAndShowOnlyTheZombiesReached()
    {
        // With 103 as the highest grade reached, only zombies 101 to 103 are shown, though there
        // is a card for every ID in ZombieDic.
        openResearch(setUp: () => up.MaxGradeZombieID = 103);

        // Inactive cards are included so that the ID order of the whole list can be checked.
        var cards = bind.FirmingZombieUI.Item.transform.parent.GetComponentsInChildren<UIFirmingZombieItem>(true)
            .OrderBy(c => c.transform.GetSiblingIndex()).ToArray();
        Assert.Equal(gd.ZombieDic.Keys.OrderBy(id => id), cards.Select(c => c.ID));
        Assert.Equal(new[] { 101, 102, 103 }, cards.Where(c => c.gameObject.activeSelf).Select(c => c.ID));

        // Each card stands a card's height below the one before; a zombie past level 100 shows its
        // trait area, which pushes the cards below it further down.
        Func<int, float> gap = i => cards[i].transform.localPosition.y - cards[i + 1].transform.localPosition.y;
        // A positive gap means each card sits lower in local y than the one before; the first two
        // gaps match while no card shows its trait area.
        float step = gap(0);
        Assert.True(step > 0);
        Assert.Equal(step, gap(1));
        // Level 100 plus one paid click takes zombie 101 past 100; the gold for that single step
        // is added because this test opens research with none.
        up.ZombieLevelDic[101] = 100;
        app.ChangeGold(gd.ZombieDic[101].LevelProperty[100].LevelUpCost, false, false);
        click("FirmingZombieUI/Item/LevelUpBttn");
        // Only the gap under the first card grows, by exactly the trait area's height; the next
        // gap stays one step.
        Assert.Equal(step + bind.FirmingZombieUI.Item.TraitObj.GetComponent<RectTransform>().rect.height, gap(0));
        Assert.Equal(step, gap(1));
    }

    [Fact]
    public void APickRaisesAnInventionForCandyAndSellingOneAsksFirst()
    {
        // Two inventions are seeded with levels and dates, MoveSpeed's older than DeathCandy's,
        // which fixes their order in the list.
        openResearch(gem: 300, setUp: () =>
        {
            up.InventionLevelDic[eInvention.MoveSpeed] = 2;
            up.InventionDateDic[eInvention.MoveSpeed] = DateTime.UtcNow.AddHours(-2);
            up.InventionLevelDic[eInvention.DeathCandy] = 1;
            up.InventionDateDic[eInvention.DeathCandy] = DateTime.UtcNow.AddHours(-1);
        });
        // The most recent date comes first: DeathCandy, dated an hour ago, stands above MoveSpeed,
        // dated two hours ago.
        Assert.Equal(new[] { eInvention.DeathCandy, eInvention.MoveSpeed }, shownInventions().Select(i => i.Type));

        var before = up.InventionLevelDic.ToDictionary(p => p.Key, p => p.Value);
        // A pick raises exactly one invention by one level and here takes candy from 300 down to
        // 200; the picked invention moves to the top of the list.
        click("InventionUI/AddInvention");
        Assert.Equal(200, up.Gem.Value);
        // Comparing against the copy taken before the click finds the single changed entry,
        // whichever invention the pick chose.
        var picked = Assert.Single(up.InventionLevelDic, p => p.Value != before[p.Key]).Key;
        Assert.Equal(before[picked] + 1, up.InventionLevelDic[picked]);
        Assert.Equal(picked, shownInventions()[0].Type);
        Assert.Equal("Inventions: " + up.GetActiveInventionCount(), GameRun.Text("SlotCount"));

        var row = shownInventions().First(i => i.Type == eInvention.MoveSpeed);
        int lv = up.InventionLevelDic[eInvention.MoveSpeed];
        // Answering No leaves both the level and the candy as they were.
        sellInvention(row, "No");
        Assert.Equal(lv, up.InventionLevelDic[eInvention.MoveSpeed]);
        Assert.Equal(200, up.Gem.Value);

        sellInvention(row, "Yes");
        Assert.Equal(0, up.InventionLevelDic[eInvention.MoveSpeed]);
        // Selling pays half the pick cost times the sold level, with integer division; for example
        // a cost of 100 at level 3 gives 150 back, and the row leaves the list.
        Assert.Equal(200 + gd.InventionPickGemCost * lv / 2, up.Gem.Value);
        Assert.DoesNotContain(shownInventions(), i => i.Type == eInvention.MoveSpeed);
    }

    [Fact]
    public void LevelsAndInventionsComeBackAfterARestart()
    {
        // One fresh data directory serves both runs, so the second start reads what the first one
        // saved.
        var dir = GameRun.NewDataDir();
        openResearch(gold: 1000, gem: 200, dir: dir);
        click(battleRow(eBattleFirmType.AttackPowerGold));
        click(battleRow(eBattleFirmType.ReduceAutoAttackGem));
        click(productRow(eProductFirmType.MaxZombieInven));
        click("FirmingZombieUI/Item/LevelUpBttn");
        click("FirmingZombieUI/Item/TraitLockButton");
        // On a fresh save the pick can only land on one invention, found afterwards as the only
        // level above 0.
        click("InventionUI/AddInvention");
        var inventions = up.InventionLevelDic.ToDictionary(p => p.Key, p => p.Value);
        var invented = inventions.First(p => p.Value > 0).Key;
        var date = up.InventionDateDic[invented];
        // Quitting saves, and the restart then loads from the same directory.
        Host.Quit();

        openResearch(dir: dir);
        Assert.Equal(1, up.BattleLevelDic[eBattleFirmType.AttackPowerGold]);
        Assert.Equal(1, up.BattleLevelDic[eBattleFirmType.ReduceAutoAttackGem]);
        Assert.Equal(1, up.ProductLevelDic[eProductFirmType.MaxZombieInven]);
        Assert.Equal(2, up.ZombieLevelDic[101]);
        Assert.True(up.ZombieTraitLockDic[101]);
        Assert.Equal(inventions, up.InventionLevelDic);
        // The reloaded date only has to be within one second of the saved one, not equal to it.
        Assert.True(Math.Abs((date - up.InventionDateDic[invented]).TotalSeconds) < 1);
        Assert.Equal("1", bind.FirmingBattleUI.Item[0].Level.text);
        Assert.Equal(invented, Assert.Single(shownInventions()).Type);
    }

    [Fact]
    public void ResearchOpensAfterTheInterstitialThatEnteringItShows()
    {
        // Account level 12, grade 106 and an ad an hour back make entering research show an
        // interstitial first; openResearch returns only once the panel is up after it.
        openResearch(setUp: () =>
        {
            up.AccountLevel = 12;
            up.MaxGradeZombieID = 106;
            app.LastSeenInterstitialADTime = DateTime.UtcNow.AddHours(-1);
        });

        // The last-seen time falling within the last minute shows that an ad played on the way in.
        Assert.True(app.LastSeenInterstitialADTime > DateTime.UtcNow.AddMinutes(-1), "no interstitial was shown");
    }

    [Fact]
    public void TheBackButtonClosesResearchAndGivesTheZombiesTheirTouchBack()
    {
        openResearch(gem: 100);
        // Levelling AutoProductTime starts automatic production, and up to 60 seconds are run
        // until the lobby holds a zombie.
        click(productRow(eProductFirmType.AutoProductTime));
        Assert.True(GameRun.RunUntil(() => app.GetCurrentZombies().Count > 0, 60f), "auto product made no zombie");

        click("FirmingBackButton");
        // After closing, one more frame lets the lobby give touch back to its zombies, and no move
        // to battle may be pending.
        Assert.True(GameRun.RunUntil(() => !bind.FirmingUIGroup.activeSelf && app.RequestWaitBackkey == 0));
        Host.Frame();
        Assert.All(app.GetCurrentZombies(), z => Assert.True(z.LobbyTouchEnable));
        Assert.False(CommonResources.IsMoveToBattle);
    }

    [Fact]
    public void TooLittleGoldOrCandyRefusesEveryUpgradeAndChangesNothing()
    {
        // No gold or candy is added, so every paid button must refuse, and Host.Click returns
        // false for each one.
        openResearch();
        long gold = up.Gold.Value;

        foreach (eBattleFirmType type in Enum.GetValues(typeof(eBattleFirmType)))
            Assert.False(Host.Click(battleRow(type)));
        // Only product rows 0 to 5 are tried, the same six the product test levels.
        for (int i = 0; i < 6; i++)
            Assert.False(Host.Click(productRow((eProductFirmType)i)));
        Assert.False(Host.Click("InventionUI/AddInvention"));
        Host.Frame();

        Assert.All(up.BattleLevelDic.Values, lv => Assert.Equal(0, lv));
        Assert.All(up.ProductLevelDic.Values, lv => Assert.Equal(0, lv));
        Assert.All(up.InventionLevelDic.Values, lv => Assert.Equal(0, lv));
        Assert.Equal(gold, up.Gold.Value);
        // An unaffordable row's button is tinted gray, and with no inventions the empty text
        // shows.
        Assert.Equal(Color.gray, bind.FirmingBattleUI.Item[0].LevelUpBttn.image.color);
        Assert.True(bind.InventionUI.EmptyText.activeSelf);
    }

    [Fact]
    public void AtTheTablesLastLevelTheUpgradeShowsMaxAndGoesNoFurther()
    {
        // Each row is set to its table's last index, so it is at its cap, with gold to spare for
        // one more level.
        openResearch(gold: 100000, setUp: () =>
        {
            up.BattleLevelDic[eBattleFirmType.AttackPowerGold] = gd.BattleFactorDic.Count - 1;
            up.BattleLevelDic[eBattleFirmType.ReduceAutoAttackGem] = gd.AutoAttackTimeDic.Count - 1;
            up.ProductLevelDic[eProductFirmType.AutoProductTime] = gd.ProductAutoDic.Count - 1;
        });
        var row = bind.FirmingBattleUI.Item[0];
        Assert.Equal("MAX", row.Level.text);
        Assert.True(row.MaxLevelMask.activeSelf);
        Assert.Equal("MAX", bind.FirmingProductUI.Item[(int)eProductFirmType.AutoProductTime].Level.text);

        long gold = up.Gold.Value;
        // The click at the cap is not asserted; the test only requires that the level and the gold
        // stay unchanged.
        Host.Click(battleRow(eBattleFirmType.AttackPowerGold));
        Host.Frame();
        Assert.Equal(gd.BattleFactorDic.Count - 1, up.BattleLevelDic[eBattleFirmType.AttackPowerGold]);
        Assert.Equal(gold, up.Gold.Value);

        // The level-up methods return false at the cap; UpgradeChance, set one below its last
        // level, rises once and then refuses.
        Assert.False(app.LevelUpAutoAttackReduceRatio());
        Assert.False(app.LevelUpAutoProductTime());
        up.ProductLevelDic[eProductFirmType.UpgradeChance] = gd.UpgradeChanceDic.Count - 2;
        Assert.True(app.LevelUpUpgradeChance());
        Assert.False(app.LevelUpUpgradeChance());
        Assert.Equal(gd.UpgradeChanceDic.Count - 1, up.ProductLevelDic[eProductFirmType.UpgradeChance]);
    }

    [Fact]
    public void ThePickSkipsMaxedInventionsAndStopsWhenAllAreMax()
    {
        // Every invention is set to its maximum, the count of its Value list, except DeathCandy at
        // 0, so every pick must go to DeathCandy.
        openResearch(gem: 1000, setUp: () =>
        {
            foreach (eInvention type in Enum.GetValues(typeof(eInvention)))
                up.InventionLevelDic[type] = gd.InventionDic[type].Value.Count;
            up.InventionLevelDic[eInvention.DeathCandy] = 0;
        });

        for (int i = 0; i < 3; i++)
            click("InventionUI/AddInvention");
        // Three picks put DeathCandy at level 3, and the max mask stays off while any invention
        // can still rise.
        Assert.Equal(3, up.InventionLevelDic[eInvention.DeathCandy]);
        Assert.False(bind.InventionUI.InventionMaxLevelMask.activeSelf);

        // One below its cap, DeathCandy reaches its maximum with the next pick, and the mask turns
        // on.
        up.InventionLevelDic[eInvention.DeathCandy] = gd.InventionDic[eInvention.DeathCandy].Value.Count - 1;
        click("InventionUI/AddInvention");
        Assert.True(bind.InventionUI.InventionMaxLevelMask.activeSelf);
    }

    [Fact]
    public void WithEveryInventionAtItsMaxAPickTakesNothingAndGivesNothing()
    {
        // The levels are written into the save before the lobby loads, so the panel opens already
        // showing the max mask.
        openResearch(gem: 200, saved: u =>
        {
            foreach (eInvention type in Enum.GetValues(typeof(eInvention)))
                u.InventionLevelDic[type] = gd.InventionDic[type].Value.Count;
        });
        Assert.True(bind.InventionUI.InventionMaxLevelMask.activeSelf);
        var levels = up.InventionLevelDic.ToDictionary(p => p.Key, p => p.Value);
        // The host's error count is read before the click; the pick must add no error and leave
        // the candy and the levels untouched.
        int errors = Host.Errors.Count;

        click("InventionUI/AddInvention");
        Assert.Equal(200, up.Gem.Value);
        Assert.Equal(levels, up.InventionLevelDic);
        Assert.Equal(errors, Host.Errors.Count);
    }
}
