/*
 * While the shield is on, getaway plays the shield animation, pushes zombies, updates the shield
 * HP state and returns to Idle without touching the phase. With the shield off, an active phase is
 * used up to warp through Move; otherwise the boss goes to Idle.
 */
using UnityEngine;


public class MonsterGetawayPatternBossSeimei : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossSeimei seimei = this.owner as BossSeimei; // Seimei owner

        SeimeiShieldState currShieldState = seimei.CurrentShieldState;

        if (currShieldState == SeimeiShieldState.ShieldOn)
        {
            // 방어막 Anim(동그라미)
            seimei.PlayShieldAnim();
            // 밀어내고
            seimei.PushZombie();
            seimei.UpdateShieldHpState();
            seimei.SetCurrentState(ePawnState.Idle);
        }
        else if (seimei.PhaseMgr.IsActivePhase(seimei)) 
        {
            seimei.CurrentMoveType = SeimeiMoveType.Warp;
            seimei.PhaseMgr.UpdateUsedPhase();
            seimei.SetCurrentState(ePawnState.Move);
        }
        else 
        {
            owner.SetCurrentState(ePawnState.Idle);
        }
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
