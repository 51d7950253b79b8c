/*
 * With an active phase the boss burns and uses up the phase, and no state change is made here.
 * Otherwise it goes to Move.
 */
using UnityEngine;


public class MonsterGetawayPatternBossNightmareBurnOut : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        BossNightmareBurnOut burnOut = this.owner as BossNightmareBurnOut;

        bool isActivePhase = burnOut.PhaseMgr.IsActivePhase(burnOut);

        if (isActivePhase)
        {
            burnOut.Burn();

            // Update Pattern Num
            burnOut.PhaseMgr.UpdateUsedPhase();
        }
        else
        {
            burnOut.SetCurrentState(ePawnState.Move);
        }
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
