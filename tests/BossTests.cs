/*
 * Exercises each boss stage and the showdown through the real lobby, battle and title pages of the
 * test host. enterBoss opens a boss stage with two zombies 105 and waits out the alert, while
 * TouchBlockInBattle is set. It records the alert text and spawn position in static fields the
 * tests read afterwards. Tests then move the boss down to chosen shares of its HP with hitTo, kill
 * or breakShield, and check summons, pushes, forms and phase use, and clears checks the final
 * popup rewards. The showdown tests start from the title page through lobbyPastStage50 and drive
 * the cool-time dictionary directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The boss stages as the lobby's stage select opens them (each boss spawned, set up and driven by
/// the battle), and the showdown as its lobby button opens it.
/// </summary>
public class BossTests
{
    // ----- helpers -----

    static string alertText;
    /// <summary>
    /// Written by enterBoss before the boss can move, so it holds where the boss appeared;
    /// alertText is likewise only valid after enterBoss.
    /// </summary>
    static Vector3 spawnPos;

    /// <summary>Enters the boss stage with two zombies and runs through its alert; the boss is returned, held in place unless told.</summary>
    static T enterBoss<T>(int stage, bool hold = true) where T : Monster
    {
        GameRun.ToLobby();
        var up = App.Instance.UserProperty;
        up.AddZombie(105);
        up.AddZombie(105);
        // Setting MaxClearedStage to the stage itself makes its button appear in stage select.
        up.MaxClearedStage = stage;
        Assert.True(Host.Click("ToBattleButton"));
        Assert.True(GameRun.RunUntil(() => Host.FindButton("StageButtons" + (stage - 1)) != null));
        Assert.True(Host.Click("StageButtons" + (stage - 1)));
        // Waiting on BossAlertText, not StageText, lets the alert be read while it is still
        // showing.
        Assert.True(GameRun.RunUntil(() => App.Instance.CurrentPage is BattlePage && !string.IsNullOrEmpty(GameRun.Text("BossAlertText"))));
        alertText = GameRun.Text("BossAlertText");
        var boss = monsters<T>().First();
        spawnPos = boss.transform.position;
        // Touch is blocked while the alert plays; the helper waits up to 5 s for it to be given
        // back before any zombie can be launched.
        Assert.True(App.Instance.TouchBlockInBattle);
        UnityEngine.Object.FindObjectOfType<StageBonusItem>().IsEnable = false;
        Assert.True(GameRun.RunUntil(() => !App.Instance.TouchBlockInBattle, 5f));
        if (hold)
            boss.MoveSpeed = 0f;
        return boss;
    }

    static T[] monsters<T>(int id = 0) where T : Monster
    {
        // An id of 0 keeps every monster of type T; any other id also keeps only that MonsterID.
        return CommonResources.CurrentMonsters.OfType<T>().Where(m => id == 0 || m.MonsterID == id).ToArray();
    }

    /// <summary>Launches the next zombie to the upper left and holds it there once it stands on the field.</summary>
    static Zombie zombieOnField()
    {
        // Takes the first zombie still waiting in Spawn, so a second call sends the other of the
        // two zombies.
        var zombie = CommonResources.CurrentZombie.First(z => z.CurrentState == ePawnState.Spawn);
        Assert.True(Host.Drag("TouchPad", -2f, 2f));
        Assert.True(GameRun.RunUntil(() => zombie.CurrentState == ePawnState.Idle || zombie.CurrentState == ePawnState.Move, 10f));
        zombie.MoveSpeed = 0f;
        return zombie;
    }

    /// <summary>A hit from below that leaves the monster the given share of its HP (the shield takes a hit whole).</summary>
    static void hitTo(Monster mon, float share, Zombie by = null)
    {
        // The damage is the HP above the target share; for example, with MaxHP 10000 and CurrentHP
        // 10000, a share of 0.85 deals 1500 and leaves 8500. A hit from just below the monster
        // sets the push direction.
        mon.SetDamage(mon.CurrentHP - mon.MaxHP * share, false, mon.transform.position + Vector3.down, by);
    }

    static void kill(Monster mon)
    {
        // A million damage is more than any of these bosses' HP, but bosses that stop at a phase
        // or hide behind fences keep HP, as the tests below show.
        mon.SetDamage(1000000f, false, mon.transform.position + Vector3.down);
    }

    static void clears(long gold, long gems)
    {
        // Besides the result text, this checks the battle's popup totals, which are the whole
        // battle's gold and gem rewards.
        Assert.True(GameRun.RunUntil(() => GameRun.Text("ResultText") == "Stage clear!", 10f), "the stage was not cleared");
        Assert.Equal(gold, CommonResources.PopupGoldReward.Value);
        Assert.Equal(gems, CommonResources.PopupGemReward.Value);
    }

    static void breakShield(Monster mon)
    {
        // Deals exactly the shield's remaining HP, so the shield breaks without any damage
        // spilling over.
        mon.SetDamage(mon.CurrentShHP, false, mon.transform.position + Vector3.down);
    }

    static int towers()
    {
        // Counts every Transform in the scene whose name contains ElectricTower, whether it is a
        // tower or a child of one.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name.Contains("ElectricTower"));
    }

    static int used(BossBasicPhaseManager mgr)
    {
        // Counts the boss's phases marked used, which is how the tests see that a phase fired.
        return mgr.phaseList.Count(p => p.IsUsed);
    }

    // ----- the bosses -----

    [Fact]
    public void HeadhunterOpensWithItsAlertAndMusicPushesTheZombiesAtItsPhasesAndPaysItsReward()
    {
        var boss = enterBoss<BossHeadhunter>(4);
        Assert.Equal("Warning! Headhunter approaches!", alertText);
        Assert.Equal("BossBattle_02", App.Instance.Sound.Bgm.Track);
        Assert.Equal(CommonResources.PlayCenter, (Vector2)spawnPos);
        // The boss and, in the Dust Flower test, its seeds use a StateDuration of 0.33.
        Assert.Equal(0.33f, boss.StateDuration);
        var zombie = zombieOnField();
        int strikes = zombie.RemainAttCount;

        hitTo(boss, 0.85f);
        // The phase push costs the standing zombie one strike and throws it with a speed above 10.
        Assert.Equal(strikes - 1, zombie.RemainAttCount);
        Assert.True(zombie.Rb.velocity.magnitude > 10f, "the zombie was not pushed");
        Assert.Equal(1, used(boss.PhaseMgr));

        kill(boss);
        clears(2000, 10);
        Assert.True(GameRun.RunUntil(() => App.Instance.CurrentPage is LobbyPage, 10f));
        // Beating stage 4 unlocks stage 5, and the kill is counted under MonsterID 2001.
        Assert.Equal(5, App.Instance.UserProperty.MaxClearedStage);
        Assert.Equal(1, App.Instance.UserProperty.MonsterKillCountDic[2001]);
    }

    [Fact]
    public void PhantomShipSummonsAtItsPhasesAndTakesItsSummonsWithItWhenItDies()
    {
        var boss = enterBoss<BossPhantomShip>(5);
        var zombie = zombieOnField();

        hitTo(boss, 0.85f);
        // Dropping to 85% summons three 3031 monsters, still in Spawn; at 25% seven more come.
        Assert.Equal(3, monsters<Monster>(3031).Length);
        Assert.Equal(ePawnState.Spawn, monsters<Monster>(3031)[0].CurrentState);
        Assert.True(zombie.Rb.velocity.magnitude > 10f, "the zombie was not pushed");
        hitTo(boss, 0.25f);
        Assert.Equal(3 + 7, monsters<Monster>(3031).Length);

        kill(boss);
        // 4000 gold is the boss's reward and 10 × 20 pays the ten summons, which die with the
        // boss.
        clears(4000 + 10 * 20, 20);
    }

    [Fact]
    public void DrChickenHidesBehindItsFencesUntilOneFallsThenRunsAmongSmallFences()
    {
        var boss = enterBoss<BossDrChicken>(6);
        // The boss comes first, then the five fence IDs 3041 to 3045; the last four of them appear
        // twice each.
        Assert.Equal(new[] { 2003, 3041, 3042, 3042, 3043, 3043, 3044, 3044, 3045, 3045 }, CommonResources.CurrentMonsters.Select(m => m.MonsterID));
        var zombie = zombieOnField();
        kill(boss);
        // While the fences stand, even a million damage leaves the boss at 9000 HP.
        Assert.Equal(9000f, boss.CurrentHP);

        kill(monsters<BossStaffWireFence>(3044)[0]);
        // Losing one big fence removes all of them, and the zombie is thrown straight down at a
        // speed above 30.
        Assert.DoesNotContain(CommonResources.CurrentMonsters, m => m.MonsterID > 3040 && m.MonsterID < 3046);
        // Straight down to the launch area, wherever it stood.
        Assert.Equal(0f, zombie.Rb.velocity.x);
        Assert.True(zombie.Rb.velocity.y < -30f);
        Host.Run(1.1f);
        // About a second later, 18 small fences of ID 3046 stand, and the boss, given speed again,
        // moves up the field.
        Assert.Equal(18, monsters<BossStaffWireFence>(3046).Length);
        Assert.Equal(ePawnState.Move, boss.CurrentState);
        boss.MoveSpeed = 1f;
        float y = boss.transform.position.y;
        Host.Run(0.5f);
        Assert.True(boss.transform.position.y > y, "it did not run to the top");

        hitTo(boss, 0.9f);
        // After the fences fall, the hit to 90% leaves CurrentHP at 9000 and the shield at 900.
        Assert.Equal(9000f, boss.CurrentHP);
        Assert.Equal(900f, boss.CurrentShHP);
    }

    [Fact]
    public void DustFlowerFillsTheFieldWithSeedsAtTheStartAndAtEachPhase()
    {
        var boss = enterBoss<BossDustFlower>(7);
        var seeds = monsters<Monster>(3101);
        // 44 seeds come at the start; 75% brings 44 more, and 70% crosses no further phase, so the
        // count stays 88.
        Assert.Equal(44, seeds.Length);
        Assert.All(seeds, seed => Assert.Equal(0.33f, seed.StateDuration));

        hitTo(boss, 0.75f);
        Assert.Equal(88, monsters<Monster>(3101).Length);
        hitTo(boss, 0.7f);
        Assert.Equal(88, monsters<Monster>(3101).Length);
    }

    [Fact]
    public void RedHoodThrowsTheZombiesAtItsPhaseAndKillsTheMarkedOnesWhenTheyStop()
    {
        var boss = enterBoss<BossRedHood>(8);
        // The shield is broken first so hitTo's damage reaches the boss's HP.
        breakShield(boss);
        hitTo(boss, 0.45f);

        // With no zombie standing, a getaway at its phase gives the phase back for a later one.
        for (int i = 0; i < 100; i++)
            boss.SetDamage(1f, false, boss.transform.position);
        Assert.Null(boss.PhaseManager.ActivePhase);
        var zombie = zombieOnField();

        // A hit sends it away one time in seven or so; while its magic plays it only flinches.
        for (int i = 0; i < 300 && !boss.IsActiveMagic; i++)
            boss.SetDamage(1f, false, boss.transform.position);
        Assert.True(boss.IsActiveMagic);
        // The marked zombie is expected to die within a second of the magic starting; a second
        // after that the magic has ended and one phase is used.
        Assert.True(GameRun.RunUntil(() => zombie.CurrentState == ePawnState.Death, 1f), "the marked zombie lived");
        Host.Run(1f);
        Assert.Equal(1, used(boss.PhaseManager));
        Assert.False(boss.IsActiveMagic);
    }

    [Fact]
    public void RadiowaveTVBuildsTowersShocksTheFieldAtItsPhasesThenTurnsIntoSuperStar()
    {
        var boss = enterBoss<BossRadiowaveTV>(9);
        var superStar = monsters<BossRadiowaveSuperStar>().Single();
        // The SuperStar form is already in the monster list, inactive, from the start of the
        // stage.
        Assert.False(superStar.gameObject.activeSelf);
        Host.Run(4f);
        Assert.Equal(4, towers());
        var zombie = zombieOnField();
        int strikes = zombie.RemainAttCount;

        hitTo(boss, 0.95f);
        // At the phase the shock blocks touch and throws the zombie straight down at a speed above
        // 25, costing one strike; 1.2 s later touch is back.
        Assert.True(App.Instance.TouchBlockInBattle);
        Assert.Equal(0f, zombie.Rb.velocity.x);
        Assert.True(zombie.Rb.velocity.y < -25f);
        Assert.Equal(strikes - 1, zombie.RemainAttCount);
        Host.Run(1.2f);
        Assert.False(App.Instance.TouchBlockInBattle);
        Assert.Equal(1, used(boss.PhaseMgr));
        zombie.MoveSpeed = 0f;

        // Its HP stops at 30%, its last phase.
        kill(boss);
        // The kill stops at 30% of MaxHP. 1.2 s later the towers are gone and SuperStar takes over
        // with that same HP, while the TV leaves the monster list.
        Assert.Equal(boss.MaxHP * 0.3f, boss.CurrentHP);
        Host.Run(1.2f);
        Assert.Equal(0, towers());
        Assert.True(superStar.gameObject.activeSelf);
        Assert.Equal(boss.MaxHP * 0.3f, superStar.CurrentHP);
        Assert.DoesNotContain(boss, CommonResources.CurrentMonsters);

        kill(superStar);
        // 12000 gold and 60 gems are the boss rewards, plus 900 gold from what else died during
        // the fight.
        clears(12000 + 900, 60);
    }

    [Fact]
    public void RadiowaveTVDyingInItsShockGivesBackTouchAndTheZombiesSpeed()
    {
        var boss = enterBoss<BossRadiowaveTV>(9);
        var zombie = zombieOnField();
        hitTo(boss, 0.95f);
        Host.Run(0.5f);
        Assert.True(App.Instance.TouchBlockInBattle);

        // The boss dies with the shock still running; one frame later touch should be free again.
        boss.InstantDeath(false);
        Host.Frame();
        Assert.False(App.Instance.TouchBlockInBattle);
        // zombieOnField had held this zombie at 0, yet after the boss's death it has 1.65, so the
        // death sets the speed rather than leaving the held value.
        Assert.Equal(1.65f, zombie.MoveSpeed);
    }

    [Fact]
    public void NightmareBurnAndBurnOutTurnIntoEachOtherKeepingTheirHPUntilBurnsPhasesAreSpent()
    {
        var burn = enterBoss<BossNightmareBurn>(10);
        var burnOut = monsters<BossNightmareBurnOut>().Single();
        Assert.False(burnOut.gameObject.activeSelf);

        // Each form's HP stops at its next phase, where it turns into the other with that HP: it
        // only falls, the two forms sharing one MaxHP.
        var hps = new System.Collections.Generic.List<float>();
        // The loop is capped at ten kills, in case the forms never finish.
        for (int i = 0; i < 10 && burn.CurrentState != ePawnState.Death; i++)
        {
            var form = burn.gameObject.activeSelf ? (Monster)burn : burnOut;
            kill(form);
            // After each kill, the HP of the form now standing is recorded, rounded; the falls
            // between entries are 3150, then 4200 each time.
            hps.Add(Mathf.Round((form == burn ? (Monster)burnOut : burn).CurrentHP));
        }
        Assert.Equal(new[] { 18900f, 15750f, 11550f, 7350f, 3150f }, hps);
        Assert.Equal(ePawnState.Death, burn.CurrentState);
        Assert.True(burnOut.gameObject.activeSelf);

        foreach (var mon in CommonResources.CurrentMonsters.ToArray())
            kill(mon);
        Assert.True(GameRun.RunUntil(() => GameRun.Text("ResultText") == "Stage clear!", 10f));
        // When the remaining monsters are killed too, the stage clears with 70 gems.
        Assert.Equal(70, CommonResources.PopupGemReward.Value);
    }

    [Fact]
    public void SeimeiShieldsItselfPushesItsAttackerAndWarpsAtItsPhasesWithItsMen()
    {
        var boss = enterBoss<BossSeimei>(11);
        // Seimei starts with its shield on and its shield bar shown.
        Assert.Equal(SeimeiShieldState.ShieldOn, boss.CurrentShieldState);
        Assert.True(boss.ShHPBar.gameObject.activeSelf);
        var zombie = zombieOnField();
        int strikes = zombie.RemainAttCount;

        boss.SetDamage(1000f, false, boss.transform.position + Vector3.down, zombie);
        // While the shield is up, the 1000 damage comes off the shield only, and the attacker
        // named in SetDamage loses a strike and is pushed.
        Assert.Equal(boss.MaxShHp - 1000f, boss.CurrentShHP);
        Assert.Equal(strikes - 1, zombie.RemainAttCount);
        Assert.True(zombie.Rb.velocity.magnitude > 5f, "the attacker was not pushed");
        breakShield(boss);
        Assert.Equal(SeimeiShieldState.ShieldOff, boss.CurrentShieldState);

        var before = boss.transform.position;
        hitTo(boss, 0.75f);
        // At 75% the boss has warped away from where it stood. It has brought four 1036 men and a
        // full shield again, and one phase is used.
        Assert.NotEqual(before, boss.transform.position);
        Assert.Equal(4, monsters<Monster>(1036).Length);
        Assert.Equal(SeimeiShieldState.ShieldOn, boss.CurrentShieldState);
        Assert.Equal(boss.MaxShHp, boss.CurrentShHP);
        Assert.Equal(1, used(boss.PhaseMgr));
    }

    [Fact]
    public void PrinceLeavesTheFieldUnseenAtItsPhasesAndComesBackWithItsMen()
    {
        // The boss is not held, because the test waits for it to walk off the top of the field.
        var boss = enterBoss<BossPrince>(12, false);
        var collider = boss.GetComponent<CircleCollider2D>();

        hitTo(boss, 0.85f);
        // The phase disables its collider, so zombies cannot hit it while it turns invisible.
        Assert.False(collider.enabled);
        Assert.Equal(PrinceVisibility.invisibling, boss.CurVisibility);
        // The wait ends when the boss passes ScreenTopPos or turns visible; the next assert
        // requires the first, while it is still invisibling.
        Assert.True(GameRun.RunUntil(() => boss.transform.position.y > CommonResources.ScreenTopPos || boss.CurVisibility == PrinceVisibility.None, 30f));
        Assert.Equal(PrinceVisibility.invisibling, boss.CurVisibility);
        Assert.True(GameRun.RunUntil(() => boss.CurVisibility == PrinceVisibility.None, 5f));
        // It returns hittable, inside the fence, with six 1041 men.
        Assert.True(collider.enabled);
        Assert.True(CommonResources.IsPositionInFence(boss.transform.position));
        Assert.Equal(6, monsters<Monster>(1041).Length);
    }

    [Fact]
    public void MotherShipStandsWhereItCameAndDiesPayingItsReward()
    {
        var boss = enterBoss<BossMotherShip>(13);
        Assert.Equal(new Vector3(0f, -2.8f, 0f), boss.HPBar.transform.localPosition);
        boss.SetCurrentState(ePawnState.Move);
        // Asking MotherShip to move is refused; it stays Idle, even after a hit to half its HP, at
        // PlayCenter.
        Assert.Equal(ePawnState.Idle, boss.CurrentState);
        hitTo(boss, 0.5f);
        Assert.Equal(ePawnState.Idle, boss.CurrentState);
        Assert.Equal(CommonResources.PlayCenter, (Vector2)boss.transform.position);

        kill(boss);
        clears(20000, 100);
    }

    // ----- the showdown -----

    /// <summary>The lobby of a player past stage 50 who has beaten the first boss.</summary>
    static App lobbyPastStage50()
    {
        // Starts from the title page, so these stage and kill values are in place before the lobby
        // reads them on start.
        var app = GameRun.ToTitle();
        var up = app.UserProperty;
        up.MaxClearedStage = 51;
        up.MonsterKillCountDic[2001] = 1;
        up.AddZombie(105);
        Assert.True(Host.Click("StartButton"));
        // The lobby also needs RequestWaitBackkey at 0, besides the curtain, before its buttons
        // can be clicked.
        Assert.True(GameRun.RunUntil(() => app.CurrentPage is LobbyPage && app.LoadingCurtain.Process >= 1f && app.RequestWaitBackkey == 0));
        return app;
    }

    [Fact]
    public void TheShowdownRunsItsSeriesWithItsRewardRuleOncePerOpening()
    {
        var app = lobbyPastStage50();
        var up = app.UserProperty;
        Assert.True(GameRun.RunUntil(() => GameRun.Text("CoolTimeText") != "", 2f));
        // The showdown has just opened for an hour; the text is one of two values, depending on
        // whether a second has passed.
        Assert.Contains(GameRun.Text("CoolTimeText"), new[] { "59:59", "01:00:00" });
        Assert.True(Host.Click("ShowdownButton/Button"));
        // Only the first series button exists at this point, so the player can open only the first
        // series.
        Assert.Null(Host.FindButton("ShowdownButtons1"));
        Host.Run(2f);
        Assert.True(Host.Click("ShowdownButtons0"));
        Assert.True(GameRun.RunUntil(() => GameRun.Text("StageText") == "Showdown 1-1", 10f));
        Assert.True(CommonResources.IsShowdownStage);

        // Each normal monster pays its reward times three quarters of its level past 1000, at least once.
        foreach (int wave in new[] { 1, 2 })
        {
            // Each wave's monsters come in the order of ShowdownDic's MonsterList for 101 and 102.
            Assert.Equal(app.GameData.ShowdownDic[100 + wave].MonsterList, CommonResources.CurrentMonsters.Select(m => m.MonsterID));
            foreach (var mon in CommonResources.CurrentMonsters.ToArray())
                kill(mon);
        }
        // The rewards add up to 2860 gold and no gems.
        clears(20 + 40 + 60 * 2 + 80 * 3 + 100 * 3 + 120 * 4 + 140 * 5 + 160 * 6, 0);
        Assert.True(GameRun.RunUntil(() => app.CurrentPage is LobbyPage && app.LoadingCurtain.Process >= 1f && app.RequestWaitBackkey == 0, 20f));
        Assert.Equal(51, up.MaxClearedStage);
        // Clearing a showdown leaves MaxClearedStage at 51 but stamps series 101's clear date with
        // the current time.
        Assert.True(up.ShowdownClearDateDic[101] > app.CurrentTime.AddMinutes(-1));

        Host.Run(1f);
        Assert.True(Host.Click("ShowdownButton/Button"));
        Host.Run(1f);
        // Reopened in the same opening, the cleared series' button no longer takes a touch.
        Assert.False(Host.FindButton("ShowdownButtons0").interactable);
    }

    [Fact]
    public void TheShowdownClosesAfterItsOpenDurationAndOpensAgainAfterItsCoolTime()
    {
        var app = lobbyPastStage50();
        var dic = app.UserProperty.CoolTimeDic;

        // Closed a minute ago: it opens again after its cool time, and its button takes no touch.
        dic[eCoolTime.ShowdownClose] = app.CurrentTime - TimeSpan.FromMinutes(1);
        Host.Run(1.1f);
        // Closed a minute ago, the remaining time reads 7:58 or 7:59 hours, and the button refuses
        // the click.
        Assert.Matches("^07:5[89]:", GameRun.Text("CoolTimeText"));
        Assert.False(Host.Click("ShowdownButton/Button"));

        // Dating the close one whole cool time back makes it open on this refresh.
        dic[eCoolTime.ShowdownClose] = app.CurrentTime - app.GameData.ShowdownCoolTime;
        Host.Run(1.1f);
        Assert.Matches("^(59:5|01:00:00)", GameRun.Text("CoolTimeText"));
        Assert.True(Host.Click("ShowdownButton/Button"));
        // The click sets the next close to now plus ShowdownOpenDuration, to within 2 seconds.
        Assert.Equal(app.CurrentTime + app.GameData.ShowdownOpenDuration, dic[eCoolTime.ShowdownClose], TimeSpan.FromSeconds(2));
    }

    // ----- the rules -----

    [Fact]
    public void APhaseFiresOnceAtTheLowestThresholdReachedUsingTheOnesAboveItAndWaitsWhenItsActionCannotRun()
    {
        var boss = enterBoss<BossHeadhunter>(4);
        // No zombie stands on the field to push: the phase waits for the next getaway.
        hitTo(boss, 0.85f);
        // At 85% the phase cannot push anyone, so none is used and none stays active.
        Assert.Equal(0, used(boss.PhaseMgr));
        Assert.Null(boss.PhaseMgr.ActivePhase);

        var zombie = zombieOnField();
        int strikes = zombie.RemainAttCount;
        hitTo(boss, 0.8f);
        hitTo(boss, 0.75f);
        Assert.Equal(strikes - 1, zombie.RemainAttCount);
        // The hits to 80% and 75% cost the zombie a single strike, so only one phase fired.
        Assert.Equal(1, used(boss.PhaseMgr));

        hitTo(boss, 0.25f);
        // Dropping to 25% marks every phase above it as used in one go; only the last, lower phase
        // is left.
        Assert.Equal(new[] { true, true, true, true, false }, boss.PhaseMgr.phaseList.Select(p => p.IsUsed));
    }

    [Fact]
    public void StaffFirstSendsTheZombiesAtTheBossOnceItIsTheLastActiveMonster()
    {
        // RadiowaveTV's SuperStar waits in the list, inactive.
        var boss = enterBoss<BossRadiowaveTV>(9);
        var zombie = zombieOnField();
        // The other zombie stays home: only this one's walk can strike the boss.
        App.Instance.GameData.AutoLaunchTime = float.MaxValue;
        // The attack order is a static setting, put back to Free in the finally so other stage
        // tests are not affected.
        CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.StaffFirst;
        try
        {
            // With SuperStar inactive, the boss is the closest monster the zombie can be sent at.
            Assert.Same(boss, CommonResources.GetClosestMonster(zombie.transform.position));
            float hp = boss.CurrentHP;
            zombie.MoveSpeed = 3f;
            // Given speed, the held zombie walks to the boss and must lower its HP within 10
            // seconds.
            Assert.True(GameRun.RunUntil(() => boss.CurrentHP < hp, 10f), "the zombie did not strike the boss");
        }
        finally
        {
            CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
        }
    }
}
