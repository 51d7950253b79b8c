/*
 * During an active phase the boss plays the summon sound and creates a summoned monster. It then
 * pushes all zombies toward the bottom with its sound and effect and uses up the phase. In every
 * case it then returns to Idle, and nothing is done per frame or on exit.
 */
using UnityEngine;


public class MonsterGetawayPatternBossPhantomShip : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossPhantomShip bossPhantomShip = this.owner as BossPhantomShip;
        BossBasicPhaseManager phaseManager = bossPhantomShip.PhaseManager;
        bool isActivePhase = phaseManager.IsActivePhase(bossPhantomShip);

        if (isActivePhase)
        {
            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Monster_Summons_Spawn");
            bossPhantomShip.CreateSummonsMonster();
            bossPhantomShip.PushWholeZombieToBottom();
            App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_PhantomShip_PushZombie");

            bossPhantomShip.PlayPushFX(bossPhantomShip.transform.position);

            bossPhantomShip.PhaseManager.UpdateUsedPhase();
        }

        owner.SetCurrentState(ePawnState.Idle);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
