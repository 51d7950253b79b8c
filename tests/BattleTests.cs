/*
 * Drives the real battle through the test host. Each test builds a lobby through GameRun.ToLobby
 * and App.Instance.UserProperty, then opens a stage by clicking the stage-select buttons. It then
 * steers monsters and zombies by setting their fields and dragging the touch pad, and moves time
 * on with Host.Run, Host.Frame or GameRun.RunUntil. The helpers must run in order: lobbyWith
 * before enterStage, and holdMonsters, launchAt or standingZombie only once the battle page is up,
 * since monsters and firstZombie read CommonResources' current lists. Game data and the static
 * CommonResources buff flags are changed in place, so tests that set a static flag put it back in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle as the lobby's stage select opens it: monsters from the stage table, the user's
/// zombies launched by touches, traits, the bonus item and character, and the way back.
/// </summary>
public class BattleTests
{
    // ----- helpers -----

    /// <summary>The lobby of a new player who owns the given zombies (ID, level, trait).</summary>
    static App lobbyWith(int zombieID, int level, eTraitType trait, int count = 1)
    {
        // Starts from a fresh lobby, so each test's user begins with the same stock: the gold
        // asserts below count 100 from the start. The level and trait are then set once for the
        // ID, which covers every copy added.
        GameRun.ToLobby();
        var up = App.Instance.UserProperty;
        for (int i = 0; i < count; i++)
            up.AddZombie(zombieID);
        up.ZombieLevelDic[zombieID] = level;
        up.ZombieTraitDic[zombieID] = trait;
        return App.Instance;
    }

    /// <summary>Opens stage select, enters the stage and runs until the field is set; the bonus item is put away unless kept.</summary>
    static void enterStage(int stage, bool keepBonusItem = false)
    {
        // The stage button only appears after the stage-select page has opened, so the click is
        // followed by a wait for its button rather than a second click at once.
        Assert.True(Host.Click("ToBattleButton"));
        Assert.True(GameRun.RunUntil(() => Host.FindButton("StageButtons" + (stage - 1)) != null));
        Assert.True(Host.Click("StageButtons" + (stage - 1)));
        // StageText being filled is taken as the sign that the battle has finished setting up its
        // monsters and zombies; reading the lists before that could see them empty.
        Assert.True(GameRun.RunUntil(() => App.Instance.CurrentPage is BattlePage && !string.IsNullOrEmpty(GameRun.Text("StageText"))), "the battle did not open");
        if (!keepBonusItem)
            UnityEngine.Object.FindObjectOfType<StageBonusItem>().IsEnable = false;
    }

    /// <summary>
    /// Both are read afresh on each use, so after a kill or a launch they show the battle's current
    /// lists, not a snapshot.
    /// </summary>
    static List<Monster> monsters { get { return CommonResources.CurrentMonsters; } }
    static Zombie firstZombie { get { return CommonResources.CurrentZombie[0]; } }

    /// <summary>A touch on the pad dragged to the target, which launches the next zombie toward it.</summary>
    static void launchAt(Vector3 target)
    {
        var pad = GameObject.Find("TouchPad").transform.position;
        // Host.Drag takes an offset from the named object, so the target is turned into a vector
        // from the pad; for example, a monster at (-1.5, 5) with the pad at (0, -4) becomes a drag
        // of (-1.5, 9).
        Assert.True(Host.Drag("TouchPad", target.x - pad.x, target.y - pad.y));
    }

    /// <summary>Monsters that stand where the test puts them.</summary>
    static void holdMonsters(params Vector3[] places)
    {
        // places needs at least as many entries as the stage has monsters, or the indexing throws:
        // three for stage 1, five for stage 3.
        for (int i = 0; i < monsters.Count; i++)
        {
            monsters[i].MoveSpeed = 0f;
            monsters[i].transform.position = places[i];
        }
    }

    /// <summary>The user's zombie launched to the empty lower left of stage 1, held once it stands on the field.</summary>
    static Zombie standingZombie()
    {
        lobbyWith(103, 1, eTraitType.NoTrait);
        enterStage(1);
        // The three stage-1 monsters are parked in the upper right, so the drag of (-2, 2) from
        // the pad sends the zombie to a spot no monster stands in.
        holdMonsters(new Vector3(2f, 8f, 0f), new Vector3(1f, 8f, 0f), new Vector3(2.5f, 7f, 0f));
        var zombie = firstZombie;
        launchAt(GameObject.Find("TouchPad").transform.position + new Vector3(-2f, 2f, 0f));
        // Idle or Move means the zombie has finished flying and stands on the field; setting its
        // speed to 0 afterwards keeps it where it landed for the push and freeze tests.
        Assert.True(GameRun.RunUntil(() => zombie.CurrentState == ePawnState.Idle || zombie.CurrentState == ePawnState.Move, 10f));
        zombie.MoveSpeed = 0f;
        return zombie;
    }

    /// <summary>
    /// One place for the rule tests to choose between the slow push and the plain one, passing the
    /// same velocity and damage flag to either.
    /// </summary>
    static void push(Zombie zombie, Vector2 velocity, bool slow, bool noDamage)
    {
        if (slow)
            zombie.PushSlowZombie(velocity, 5, noDamage);
        else
            zombie.pushZombie(velocity, noDamage);
    }

    static bool backInLobby()
    {
        // The page alone switches before the curtain finishes, so the curtain's Process must also
        // reach 1 before the lobby counts as back.
        return App.Instance.CurrentPage is LobbyPage && App.Instance.LoadingCurtain.Process >= 1f;
    }

    // ----- the jobs -----

    [Fact]
    public void EnteringAStageBringsItsMonstersAndTheUsersZombiesWithTheirBonuses()
    {
        // Two copies of zombie 103 at level 150 with the AddAttCount trait; one is then
        // dispatched, so only the other should reach the battle.
        var app = lobbyWith(103, 150, eTraitType.AddAttCount, 2);
        var up = app.UserProperty;
        up.ZombieList[1].IsDispatched = true;
        up.MaxClearedStage = 2;
        app.GameData.BattleStatusDic[eBattleStatus.AtkCount] = 2;
        enterStage(2);

        Assert.Equal(new[] { 1002, 1003, 1004, 1005 }, monsters.Select(m => m.MonsterID));
        Assert.Equal(new[] { 120f, 180f, 240f, 300f }, monsters.Select(m => m.MaxHP));
        // The dispatched zombie stays home; the other has its level's strikes, its trait's and the firming's.
        Assert.Single(CommonResources.CurrentZombie);
        // The expected strikes add up as the level table's AttackCount, plus 1 from the trait,
        // plus the 2 set in BattleStatusDic for AtkCount.
        Assert.Equal(app.GameData.ZombieDic[103].LevelProperty[150].AttackCount + 1 + 2, firstZombie.AttackCount);
        Assert.Equal("Stage 2", GameRun.Text("StageText"));

        Assert.Equal(app.GameData.StageDic[2].StageSpeed, CommonResources.StageSpeed);
        var background = UnityEngine.Object.FindObjectOfType<StageMover>().transform.GetChild(0);
        float y = background.position.y;
        Host.Run(1f);
        // One second of running should move the first child of StageMover down by exactly
        // StageSpeed, checked to two decimal places.
        Assert.Equal(y - CommonResources.StageSpeed, background.position.y, 2);
    }

    [Fact]
    public void ATouchLaunchesTheNextZombieWhoseHitCostsAStrikeAndPushesTheMonsterBack()
    {
        lobbyWith(103, 1, eTraitType.NoTrait, 2);
        enterStage(1);
        holdMonsters(new Vector3(-1.5f, 5f, 0f), new Vector3(1.5f, 7f, 0f), new Vector3(2f, 4f, 0f));
        // Only the target is allowed to move again, so that the push-back measured later is the
        // monster's own motion.
        monsters[0].MoveSpeed = 1f;
        var zombie = firstZombie;
        var target = monsters[0];

        launchAt(target.transform.position);
        Assert.Equal(ePawnState.Launch, zombie.CurrentState);
        Assert.True(zombie.Rb.velocity.x < 0f && zombie.Rb.velocity.y > 0f, "the zombie did not fly toward the touch");
        // Launching the first zombie brings the second into the Spawn state, ready for the next
        // touch.
        Assert.Equal(ePawnState.Spawn, CommonResources.CurrentZombie[1].CurrentState);

        Assert.True(GameRun.RunUntil(() => target.CurrentHP < target.MaxHP, 3f));
        // 30 is the strike of zombie 103 at level 1 with no critical and no buff, the same value
        // as the first row of the critical test.
        Assert.Equal(target.MaxHP - 30f, target.CurrentHP);
        Assert.Equal(zombie.AttackCount - 1, zombie.RemainAttCount);
        Assert.Equal(ePawnState.Getaway, target.CurrentState);
        // Struck from below, it is pushed up, away from the hit.
        float y = target.transform.position.y;
        Host.Run(0.5f);
        Assert.True(target.transform.position.y > y + 0.1f, "the monster was not pushed back");
    }

    [Theory]
    [InlineData(eTraitType.Splash)]
    [InlineData(eTraitType.CrossSplash)]
    [InlineData(eTraitType.Death)]
    [InlineData(eTraitType.DotDamage)]
    [InlineData(eTraitType.ExploDeath)]
    public void TraitsActAsTheirCodeSays(eTraitType trait)
    {
        var app = lobbyWith(101, 100, trait);
        // Level 100 uses the trait's second factor; this one makes its chance a sure thing.
        app.GameData.TraitDic[trait].LevelFactor[1] = trait == eTraitType.Death ? 1000f : 100f;
        enterStage(1);
        holdMonsters(new Vector3(0f, 5f, 0f), new Vector3(1.3f, 4.6f, 0f), new Vector3(-2f, 7.5f, 0f));
        var hit = monsters[0];
        var near = monsters[1];
        // Both monsters get a million HP, so no hit kills them and every trait's damage stays
        // visible in CurrentHP.
        hit.CurrentHP = near.CurrentHP = 1000000f;
        var zombie = firstZombie;
        // atk is the damage assumed for zombie 101 at level 100; the numbers below are all
        // multiples of it.
        float atk = 1000f;

        launchAt(hit.transform.position);
        // The wait ends on the first damage, or on death for the Death trait, whose hit may kill
        // the monster outright.
        Assert.True(GameRun.RunUntil(() => hit.CurrentHP < 1000000f || hit.CurrentState == ePawnState.Death, 3f));
        zombie.MoveSpeed = 0f;

        switch (trait)
        {
            case eTraitType.Splash:
                Host.Run(0.5f);
                Assert.Equal(1000000f - atk, hit.CurrentHP);
                // The neighbour at (1.3, 4.6) stands close enough to take the splash, which the
                // test expects to be 1.5 times the strike.
                Assert.Equal(1000000f - 1.5f * atk, near.CurrentHP);
                break;
            case eTraitType.CrossSplash:
                Host.Run(0.5f);
                // With CrossSplash the neighbour is expected to lose four times the strike.
                Assert.Equal(1000000f - 4f * atk, near.CurrentHP);
                break;
            case eTraitType.Death:
                Assert.Equal(ePawnState.Death, hit.CurrentState);
                break;
            case eTraitType.DotDamage:
                // A tick at once and one a second after it, for ten seconds.
                Assert.Equal(1000000f - 1.8f * atk, hit.CurrentHP);
                Host.Run(1f);
                Assert.Equal(1000000f - 2.6f * atk, hit.CurrentHP);
                Host.Run(14f);
                // After fifteen seconds in all, the ticks have stopped at eleven, the first plus
                // one a second for ten seconds, so the total is atk + 11 × 0.8 atk = 9800 for atk
                // 1000, checked to whole units.
                Assert.Equal(1000000f - atk - 11 * 0.8f * atk, hit.CurrentHP, 0);
                break;
            case eTraitType.ExploDeath:
                Host.Run(2f);
                zombie.InstantDeath();
                Host.Frame();
                // Right after InstantDeath the zombie is still listed, so its death explosion has
                // not happened yet. It then leaves the list within two seconds, and the monster's
                // total loss should be twice the strike.
                Assert.Contains(zombie, CommonResources.CurrentZombie);
                Assert.True(GameRun.RunUntil(() => !CommonResources.CurrentZombie.Contains(zombie), 2f));
                Assert.Equal(1000000f - 2f * atk, hit.CurrentHP);
                break;
        }
    }

    [Fact]
    public void WithoutATouchInTheAutoLaunchTimeLessItsResearchTheNextZombieLaunchesStraightUp()
    {
        var app = lobbyWith(103, 1, eTraitType.NoTrait, 3);
        // The last index of AutoAttackTimeDic is the highest research level the table holds.
        int last = app.GameData.AutoAttackTimeDic.Count - 1;
        app.UserProperty.BattleLevelDic[eBattleFirmType.ReduceAutoAttackGem] = last;
        // Raising the level alone does not change the launch time; RefreshStatusValues recomputes
        // the derived values before the battle reads them.
        app.GameData.RefreshStatusValues();
        // The Index table's 10 s, less the research's ratio.
        float interval = 10f * (1f - app.GameData.AutoAttackTimeDic[last].ReduceRatio);
        enterStage(1);
        var zombies = CommonResources.CurrentZombie.ToList();

        // A touch launches the first and starts the time again, as each launch by itself does.
        Host.Run(3f);
        // Vector3.up from the pad launches the first zombie by touch, which should also restart
        // the auto-launch timer.
        launchAt(GameObject.Find("TouchPad").transform.position + Vector3.up);
        for (int i = 1; i < 3; i++)
        {
            float start = Time.time;
            Assert.True(GameRun.RunUntil(() => zombies[i].CurrentState != ePawnState.Spawn, 20f), "no zombie launched by itself");
            // A tolerance of 0.05 s is allowed on either side of the interval, to cover the step
            // between frames.
            Assert.InRange(Time.time - start, interval - 0.05f, interval + 0.05f);
            // A zombie that launches by itself should fly straight up: no sideways speed and
            // upward speed only.
            Assert.Equal(0f, zombies[i].Rb.velocity.x);
            Assert.True(zombies[i].Rb.velocity.y > 0f);
        }
    }

    [Fact]
    public void ClearingTheStageUnlocksTheNextPaysAndCountsThenShowsTheInterstitial()
    {
        var app = lobbyWith(103, 100, eTraitType.NoTrait);
        var up = app.UserProperty;
        up.AccountLevel = 12;
        up.MaxGradeZombieID = 106;
        // The last interstitial is dated an hour back, so the clear may show a new one; the loss
        // test checks that it does not.
        app.LastSeenInterstitialADTime = app.CurrentTime - TimeSpan.FromHours(1);
        long kills = up.AchievementStatusDic[eAchieveItem.Kill_A];
        long launches = up.AchievementStatusDic[eAchieveItem.Launch_A];
        enterStage(1);

        launchAt(monsters[0].transform.position);
        // A single launch is expected to clear the stage within 60 seconds; zombie 103 at level
        // 100 is relied on to finish all three monsters.
        Assert.True(GameRun.RunUntil(() => GameRun.Text("ResultText") == "Stage clear!", 60f), "the stage was not cleared");
        Assert.True(GameRun.RunUntil(backInLobby, 10f));

        Assert.Equal(2, up.MaxClearedStage);
        // 100 starting gold plus 20, 40 and 60 for the three stage-1 monsters; their sum of 120 is
        // also the new highest battle reward.
        Assert.Equal(100 + 20 + 40 + 60, up.Gold.Value);
        Assert.Equal(120, up.HighestBattleReward);
        Assert.All(new[] { 1001, 1002, 1003 }, id => Assert.Equal(1, up.MonsterKillCountDic[id]));
        Assert.Equal(kills + 3, up.AchievementStatusDic[eAchieveItem.Kill_A]);
        Assert.Equal(launches + 1, up.AchievementStatusDic[eAchieveItem.Launch_A]);
        Assert.Contains("play ADInterstitial", app.AdbricksMgr.SentEvents);
    }

    [Fact]
    public void WhenTheLastZombieSpendsItsStrikesTheBattleIsLostAndWhatWasEarnedIsPaid()
    {
        var app = lobbyWith(101, 1, eTraitType.NoTrait);
        var up = app.UserProperty;
        up.MaxClearedStage = 3;
        enterStage(3);
        holdMonsters(new Vector3(0f, 5f, 0f), new Vector3(2f, 7.5f, 0f), new Vector3(-2f, 7.5f, 0f), new Vector3(2f, 6f, 0f), new Vector3(-2f, 6f, 0f));
        // The first monster is left with 10 HP so the opening strike kills it and every later
        // strike lands on the four survivors.
        monsters[0].CurrentHP = 10f;
        var survivors = monsters.Skip(1).ToList();
        var zombie = firstZombie;

        launchAt(monsters[0].transform.position);
        Assert.True(GameRun.RunUntil(() => !zombie.gameObject.activeSelf, 60f), "the zombie did not die");
        // The first strike killed the weak monster; each other strike cost the zombie one.
        Assert.Equal(0, zombie.RemainAttCount);
        // Each survivor strike is expected to deal 10, so the survivors' total loss is 10 times
        // the strikes left after the kill; for example, 4 strikes give 30.
        Assert.Equal((zombie.AttackCount - 1) * 10f, survivors.Sum(m => m.MaxHP - m.CurrentHP));
        Assert.Equal("Game over", GameRun.Text("ResultText"));
        Assert.True(GameRun.RunUntil(backInLobby, 10f));

        Assert.Equal(3, up.MaxClearedStage);
        // After a loss the gold still rises from the starting 100 by 80, the reward of the one
        // kill.
        Assert.Equal(100 + 80, up.Gold.Value);
        Assert.DoesNotContain("play ADInterstitial", app.AdbricksMgr.SentEvents);
    }

    [Fact]
    public void APickedBonusItemKillsEveryMonster()
    {
        lobbyWith(101, 1, eTraitType.NoTrait);
        enterStage(1, true);

        // A drag with no offset acts as a tap on the bonus item.
        Assert.True(Host.Drag("BonusItem", 0f, 0f));
        Assert.Empty(monsters);
        Assert.True(GameRun.RunUntil(() => GameRun.Text("ResultText") == "Stage clear!", 5f));
    }

    [Fact]
    public void TheBonusCharacterPaysForEachTapAndRunsAwayWhenItsTapsAreSpent()
    {
        var app = lobbyWith(101, 1, eTraitType.NoTrait);
        enterStage(1);
        // No zombie launches by itself while the character is tapped.
        app.GameData.AutoLaunchTime = float.MaxValue;

        // Each tap pays until its taps (1 to 6) are spent; running away, it pays no more.
        long reward = 0;
        int paid = 0;
        bool spent = false;
        // Host.Drag returns false once the character's object is gone, which ends the tapping
        // loop.
        while (Host.Drag("BossJo(Clone)", 0f, 0f))
        {
            long now = CommonResources.PopupGoldReward.Value + CommonResources.PopupGemReward.Value;
            // A tap counts as paid when the gold and gem popups together have grown since the
            // previous tap.
            if (now > reward)
            {
                Assert.False(spent, "a tap paid after one that paid nothing");
                paid++;
            }
            else
                spent = true;
            reward = now;
        }
        Assert.InRange(paid, 1, 6);
        Assert.Null(UnityEngine.Object.FindObjectOfType<BossJosajang>());
        // Tapping the character never launched a zombie, since the first one is still in Spawn.
        Assert.Equal(ePawnState.Spawn, firstZombie.CurrentState);
    }

    // ----- the rules -----

    [Theory]
    [InlineData(false, false, 30f)]
    [InlineData(true, false, 45f)]
    [InlineData(true, true, 67.5f)]
    public void AStrikeDealsTheAttackTimesTheCriticalRatioOnACriticalAndTheAttackBuff(bool critical, bool attackBuff, float damage)
    {
        var app = lobbyWith(103, 1, eTraitType.NoTrait);
        // A chance of 1 makes every strike critical and 0 rules criticals out. With a ratio of 0.5
        // the 30 strike becomes 45, and the buff's extra half turns that into 67.5.
        app.GameData.BattleStatusDic[eBattleStatus.CriChance] = critical ? 1f : 0f;
        app.GameData.BattleStatusDic[eBattleStatus.CriRatio] = 0.5f;
        app.UserProperty.CoolTimeDic[eCoolTime.ADAttBuff] = app.CurrentTime + TimeSpan.FromMinutes(10);
        // The buff needs both a running ADAttBuff cool time and this static flag; the finally
        // clears the flag so later tests do not inherit it.
        CommonResources.IsUnderBuffAttack = attackBuff;
        try
        {
            enterStage(1);
            holdMonsters(new Vector3(0f, 5f, 0f), new Vector3(2f, 7f, 0f), new Vector3(-2f, 7f, 0f));
            var target = monsters[0];
            target.CurrentHP = 1000f;

            launchAt(target.transform.position);
            Assert.True(GameRun.RunUntil(() => target.CurrentHP < 1000f, 3f));
            Assert.Equal(1000f - damage, target.CurrentHP);
        }
        finally
        {
            CommonResources.IsUnderBuffAttack = false;
        }
    }

    [Fact]
    public void AKillPaysTheRewardWithTheGoldBonusAndTheGoldBuffAndCandyByTheCandyInvention()
    {
        var app = lobbyWith(103, 100, eTraitType.NoTrait);
        app.GameData.BattleStatusDic[eBattleStatus.GoldReward] = 0.2f;
        app.GameData.BattleStatusDic[eBattleStatus.DeathCandy] = 1f;
        app.UserProperty.CoolTimeDic[eCoolTime.ADGoldBuff] = app.CurrentTime + TimeSpan.FromMinutes(10);
        // Like the attack buff, the gold buff needs both the ADGoldBuff cool time and the static
        // flag, which the finally resets.
        CommonResources.IsUnderBuffGold = true;
        try
        {
            enterStage(1);
            launchAt(monsters[0].transform.position);
            Assert.True(GameRun.RunUntil(() => GameRun.Text("ResultText") == "Stage clear!", 60f));

            // 20, 40 and 60 gold, each with 20% more, doubled by the buff; 1 to 5 candy each.
            Assert.Equal(28 + 56 + 84, CommonResources.PopupGoldReward.Value);
            // With DeathCandy at 1, each of the three kills gives between 1 and 5 candy, so the
            // total lies between 3 and 15.
            Assert.InRange(CommonResources.PopupGemReward.Value, 3, 15);
            Assert.True(GameRun.RunUntil(backInLobby, 10f));
            Assert.Equal(100 + 168, app.UserProperty.Gold.Value);
            Assert.Equal(CommonResources.PopupGemReward.Value, app.UserProperty.Gem.Value);
        }
        finally
        {
            CommonResources.IsUnderBuffGold = false;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void APushWhileAnotherBrakesTakesItsPlace(bool slow)
    {
        var zombie = standingZombie();
        push(zombie, Vector2.right * 4f, slow, true);
        Host.Run(0.1f);
        float once = zombie.Rb.velocity.x;

        push(zombie, Vector2.left * 4f, slow, true);
        Host.Run(0.1f);
        // The second push gives exactly the opposite velocity of the first after the same 0.1 s,
        // to four places, so it replaced the first rather than being added to it.
        Assert.Equal(-once, zombie.Rb.velocity.x, 4);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AZombieWhosePushesCostMoreThanItsStrikesDiesWhenItStops(bool slow)
    {
        var zombie = standingZombie();
        // The loop runs RemainAttCount + 1 times; for example, 3 strikes mean 4 damaging pushes,
        // leaving -1.
        for (int i = zombie.RemainAttCount; i >= 0; i--)
            push(zombie, Vector2.right * 2f, slow, false);
        Assert.Equal(-1, zombie.RemainAttCount);
        Assert.True(GameRun.RunUntil(() => zombie.CurrentState == ePawnState.Death, 3f), "the zombie lived");
    }

    [Fact]
    public void AFreezeWhileFrozenGivesTheZombieItsSpeedBackWhenItEnds()
    {
        var zombie = standingZombie();
        zombie.MoveSpeed = 1.5f;
        zombie.freeze();
        // Frozen again halfway through.
        for (int i = 0; i < 31; i++)
            Host.Frame();
        // The second freeze comes 31 frames into the first; while frozen, the zombie's speed reads
        // 0.
        zombie.freeze();
        Assert.Equal(0f, zombie.MoveSpeed);

        Host.Run(2f);
        Assert.False(zombie.IsFreeze);
        // Two seconds on, the zombie is no longer frozen and has its 1.5 back. It does not keep
        // the 0 it had when the second freeze began, and its animator runs at full speed again.
        Assert.Equal(1.5f, zombie.MoveSpeed);
        Assert.Equal(1f, zombie.Animator.speed);
    }

    [Fact]
    public void WithoutAZombieToSendTheBattleIsLostAtOnce()
    {
        // The lobby here gets no AddZombie, so the battle has no zombie to send and should end in
        // Game over within a second.
        GameRun.ToLobby();
        enterStage(1);
        Assert.True(GameRun.RunUntil(() => GameRun.Text("ResultText") == "Game over", 1f));
        Assert.True(GameRun.RunUntil(backInLobby, 10f));
    }
}
