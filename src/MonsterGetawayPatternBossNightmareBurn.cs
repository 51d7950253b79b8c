using UnityEngine;


/// <summary>
/// A summon is tried every time. In an active phase it burns out, and if the special check passes
/// it skips both the burn attack and the state change.
/// </summary>
public class MonsterGetawayPatternBossNightmareBurn : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossNightmareBurn enigma = this.owner as BossNightmareBurn;

        bool isSpecialPush = false;

        if (enigma.IsPossibleSummonsMonster())
        {
            var summons = enigma.CreateStaffMonster();
            enigma.PlaySummonsMonsterSpawnFX(summons.transform.position);
            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Monster_Summons_Spawn");
        }

        bool isActivePhase = enigma.PhaseMgr.IsActivePhase(enigma);

        if (isActivePhase)
        {
            enigma.BurnOut();

            // Update Pattern Num
            enigma.PhaseMgr.UpdateUsedPhase();

            isSpecialPush = enigma.IsPassibleDeathNightmareBurn();
        }

        if (enigma.AttackedZombie != null && isSpecialPush == false)
        {
            enigma.PlayBurnToZombieFX(enigma.AttackedZombie.transform.position);
            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_BurnToZombie");
            enigma.BurnAttack();
        }

        // With the special push, the state is left as it is, so whatever set it during this call
        // stays.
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
