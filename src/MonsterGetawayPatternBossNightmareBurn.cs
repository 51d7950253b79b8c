/*
 * On getaway, this boss summons a monster when allowed. With an active phase it also burns out and
 * uses up that phase. Unless the special push is then possible, it burns the zombie it attacked,
 * if any, and goes to Move.
 */
using UnityEngine;


public class MonsterGetawayPatternBossNightmareBurn : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossNightmareBurn nightmareBurn = this.owner as BossNightmareBurn;

        bool isSpecialPush = false;

        if (nightmareBurn.IsPossibleSummonsMonster())
        {
            var summons = nightmareBurn.CreateStaffMonster();
            nightmareBurn.PlaySummonsMonsterSpawnFX(summons.transform.position);
            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Monster_Summons_Spawn");
        }

        bool isActivePhase = nightmareBurn.PhaseMgr.IsActivePhase(nightmareBurn);

        if (isActivePhase)
        {
            nightmareBurn.BurnOut();

            // Update Pattern Num
            nightmareBurn.PhaseMgr.UpdateUsedPhase();

            // The special push is checked only right after a burn-out. When it holds, both the
            // burn attack and the change to Move are skipped here.
            isSpecialPush = nightmareBurn.IsPassibleDeathNightmareBurn();
        }

        if (nightmareBurn.AttackedZombie != null && isSpecialPush == false)
        {
            nightmareBurn.PlayBurnToZombieFX(nightmareBurn.AttackedZombie.transform.position);
            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_BurnToZombie");
            nightmareBurn.BurnAttack();
        }

        if(isSpecialPush == false)
            owner.SetCurrentState(ePawnState.Move);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
