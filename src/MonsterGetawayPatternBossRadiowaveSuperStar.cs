/*
 * This form has no getaway action of its own; entering it goes straight back to Idle.
 */
using UnityEngine;


public class MonsterGetawayPatternBossRadiowaveSuperStar : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        owner.SetCurrentState(ePawnState.Idle);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }
}
