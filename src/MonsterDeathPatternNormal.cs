/*
 * Death without any broadcaster: entering only runs the shared default death action.
 */
using UnityEngine;


public class MonsterDeathPatternNormal : MonsterDeathPattern
{
    public override void EnterAction()
    {
        DefaultDeathAction();
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {
    


    }

}
