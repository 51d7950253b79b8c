/*
 * Idles with the move animation off. Once the timer passes StateDuration, a roll of Random.value
 * over 0.5 sends the boss to Move; otherwise Idle is set again.
 */
using UnityEngine;


public class MonsterIdlePatternBossRadiowaveSuperStar : MonsterIdlePattern
{
    public override void EnterAction()
    {
        elapsedTime = 0f;
        owner.Animator.SetBool("IsMove", false);
    }

    public override void DoingAction()
    {
        elapsedTime += Time.deltaTime;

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
