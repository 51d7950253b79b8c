/*
 * Getaway does nothing for a standing monster; entering it goes straight back to Idle.
 */
using UnityEngine;


public class MonsterGetawayPatternStand : MonsterGetawayPattern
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
