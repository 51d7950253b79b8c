/*
 * Runs a monster's death for the concrete death patterns. CacheValues stores the monster and an
 * optional broadcaster. DefaultDeathAction turns off the collider, works out the gold reward,
 * rolls for candy and starts the Death animation. Rewards are not dropped at once: a subscription
 * waits for the Death animation to finish. It then spawns coin and candy pickups at the position
 * saved at death, hides the monster and removes it from the wait queue.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

public abstract class MonsterDeathPattern
{
    protected Monster ownerMon;
    protected Broadcaster.MIC onEnterDeathStateMIC;

    public abstract void EnterAction();
    public abstract void DoingAction();
    public abstract void ExitAction();

    /// <summary>
    /// Must run before any action. The broadcaster stays null for monsters that have none, and
    /// subclasses check it before use.
    /// </summary>
    public void CacheValues(Monster _owner, Broadcaster.MIC _onEnterDeathStateMIC = null)
    {
        ownerMon = _owner;
        onEnterDeathStateMIC = _onEnterDeathStateMIC;
    }

    public void DefaultDeathAction()
    {
        // Dead Collision Off
        ownerMon.gameObject.GetComponent<Collider2D>().enabled = false;

        // Calc Monster Reward
        var killReward = ownerMon.KillReward;

        if (CommonResources.IsShowdownStage)
        {
            if (ownerMon.MonsterID > 2000) // Boss Monster
            {
                killReward = killReward;
            }
            else
            {
                // Showdown only: a non-boss reward is multiplied by (ID − 1000) × 0.75, truncated
                // to int and at least 1. ID 1004 gives 3 ×, 1003 gives 2 × (from 2.25), and 1001
                // gives 1 ×.
                var hardLevel = ownerMon.MonsterID - 1000;
                killReward = killReward * (int)Mathf.Max(1f, hardLevel * .75f);
            }
        }

        // Candy Reward
        float deathCandyTrait = App.Instance.GameData.BattleStatusDic[eBattleStatus.DeathCandy];
        // Rolled at death, not when the animation ends. A DeathCandy value of 0.2 drops candy
        // about one time in five.
        bool isDropCandyByTrait = UnityEngine.Random.value < deathCandyTrait;
        bool isDropCandyByBoss = ownerMon.MonsterID > 2000;

        // Monster Count_Minus
        CommonResources.AddWaitQueue(ownerMon);
        // The reward passed out here replaces killReward, and that value is what the coins below
        // carry.
        CommonResources.DeadMonster(ownerMon, killReward, out killReward);

        var battleCoin = App.Instance.BattleGoldCoin;
        var battleCandy = App.Instance.BattleCandy;

        var selfPosition = this.ownerMon.transform.position;

        // Play Death Animation
        Action canceler = null;
        // canceler is declared before this assignment so the lambda can call it. The handler
        // returns at once for every finished state except Death.
        canceler = ownerMon.OnFinishAnimeState.Subscribe((state) =>
        {
            if (state != ePawnState.Death)
                return;

            // Reward
            if (killReward > 0)
            {
                // Splits gold into 2, 3 or 4 coins, and the last coin takes the remainder so the
                // total is kept. 50 gives 25 and 25, 500 gives 165, 165 and 170, and 2000 gives
                // four coins of 500.
                int count = 2;
                long cutReward = (long)(killReward * .5);

                if (killReward > 1000)
                {
                    count = 4;
                    cutReward = (long)(killReward * .25);
                }
                else if (killReward > 100)
                {
                    count = 3;
                    cutReward = (long)(killReward * .33);

                }

                var remainReward = killReward;

                for (int i = 0; i < count; i++)
                {
                    var battleObj = battleCoin.PopBattleObj(selfPosition);
                    var reward = ((i + 1 == count) ? remainReward : cutReward);
                    battleObj.Gold = reward;
                    remainReward -= reward;
                }

                App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_CoinDrop");
            }

            // Candy
            if (isDropCandyByTrait)
            {
                var candyReward = UnityEngine.Random.Range(1, 6);
                CommonResources.PopupGemReward.Value += candyReward;
                var battleCandyObj = battleCandy.PopBattleObj(selfPosition);
                battleCandyObj.Gem = candyReward;
            }

            if (isDropCandyByBoss)
            {
                var candyReward = App.Instance.GameData.MonsterDic[ownerMon.MonsterID].GemReward;

                if (candyReward > 0)
                {
                    CommonResources.PopupGemReward.Value += candyReward;

                    var remainCandyReward = candyReward;

                    var cutCount = 10;

                    // Ten pickups: the first nine get a truncated tenth and the last gets the
                    // rest. 25 gives nine pickups of 2 and one of 7; below 10 the last pickup
                    // carries the whole amount.
                    var partCandyReward = (int)(candyReward * (.1f));

                    for (int i = 0; i < cutCount; i++)
                    {
                        var battleCandyObj = battleCandy.PopBattleObj(selfPosition);
                        var reward = ((i + 1 == cutCount) ? remainCandyReward : partCandyReward);

                        battleCandyObj.Gem = reward;

                        remainCandyReward -= partCandyReward;
                    }
                }
            }

            // Hiding the monster and leaving the wait queue wait until the Death clip ends, so the
            // monster stays visible while the clip plays.
            ownerMon.gameObject.SetActive(false);
            CommonResources.DelWaitQueue(ownerMon);
            canceler();
        });

        // Animation
        var ani = ownerMon.Animator;
        ani.speed = 1f;
        ani.SetTrigger("Death");

        App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_MonsterDeath");

        // death fx
        App.Instance.BattleDeathFX.PopBattleObj(selfPosition);
    }
}
