/*
 * Idle for this boss matches the normal idle. The move flag is cleared on entry, and once the
 * timer exceeds StateDuration a roll over 0.5 picks Move and anything else picks Idle. The freeze
 * constant is not read by these methods.
 */
using UnityEngine;


public class MonsterIdlePatternBossRadiowaveTV : MonsterIdlePattern
{
    private const float FREEZE_ATTACK_PER = .1f;

    public override void EnterAction()
    {
        BossRadiowaveTV bossRadiowaveTV = this.owner as BossRadiowaveTV;

        elapsedTime = 0f;
        bossRadiowaveTV.Animator.SetBool("IsMove", false);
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
