/*
 * Getaway does nothing for this boss except hand control straight to the Move state.
 */
using UnityEngine;


public class MonsterGetawayPatternBossDrChicken : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        owner.SetCurrentState(ePawnState.Move);
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
