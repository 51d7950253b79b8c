/*
 * With an active phase the boss uses it up, turns invisible and goes to Move; otherwise it only
 * returns to Idle. The phase is marked used before visibility or state changes.
 */
using UnityEngine;


public class MonsterGetawayPatternBossPrince : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossPrince prince = this.owner as BossPrince;
        BossBasicPhaseManager phaseMgr = prince.PhaseMgr;

        if(phaseMgr.IsActivePhase(prince))
        {
            // Update Pattern Num
            phaseMgr.UpdateUsedPhase();

            prince.CurVisibility = PrinceVisibility.InVisible;

            prince.SetCurrentState(ePawnState.Move);
        }
        else
        {
            // 어떤 패턴도 발생하지 않을 경우 우선 Idle로만 우선 돌리도록 한다..
            prince.SetCurrentState(ePawnState.Idle);
        }
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
