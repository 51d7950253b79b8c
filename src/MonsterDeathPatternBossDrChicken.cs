/*
 * When entering death, signals the broadcaster if one was given, then runs the shared default
 * death action.
 */
using UnityEngine;


public class MonsterDeathPatternBossDrChicken : MonsterDeathPattern
{
    public override void EnterAction()
    {
        if (onEnterDeathStateMIC != null)
            onEnterDeathStateMIC.Say();

        DefaultDeathAction();
    }

    public override void DoingAction()
    {

    }

    public override void ExitAction()
    {


    }

}
