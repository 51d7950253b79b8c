/*
 * Default idle: the move animation is turned off and a timer runs from zero on entry.
 */
using UnityEngine;


public class MonsterIdlePatternNormal : MonsterIdlePattern
{
    public override void EnterAction()
    {
        elapsedTime = 0f;
        owner.Animator.SetBool("IsMove", false);
    }

    public override void DoingAction()
    {
        elapsedTime += Time.deltaTime;


        // With a StateDuration of 2, the first frame past 2 s makes a roll: a value over 0.5 goes
        // to Move, otherwise Idle.
        if (elapsedTime > owner.StateDuration)
        {
            float val = UnityEngine.Random.value;

            if (val > 0.5f)
            {
                owner.SetCurrentState(ePawnState.Move);
            }
            else
            {
                owner.SetCurrentState(ePawnState.Idle);
            }
        }
    }

    public override void ExitAction()
    {
    }
}
