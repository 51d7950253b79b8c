/*
 * Pushes a monster back. EnterAction picks a target along its push direction, kept inside the
 * fence, faces it and speeds up the move animation. Each frame DoingAction eases toward that
 * target while the speed decays, and ExitAction restores the animator speed saved on entry.
 */
using System.Linq;
using UnityEngine;


public class MonsterGetawayPatternNormal : MonsterGetawayPattern
{
    public override void EnterAction()
    {
        pushPos = owner.transform.position + owner.PushDir * owner.PushDist;
        
        var fencePoint = CommonResources.PlayFence;
        float MAPCORRECTION = .5f;

        // Out Pad Check
        pushPos.x = Mathf.Max(pushPos.x, fencePoint.x + MAPCORRECTION);
        // x is kept within fence.x to fence.y and y within fence.z to fence.w, each limit inset by
        // 0.5.
        pushPos.x = Mathf.Min(pushPos.x, fencePoint.y - MAPCORRECTION);
        pushPos.y = Mathf.Max(pushPos.y, fencePoint.z + MAPCORRECTION);
        pushPos.y = Mathf.Min(pushPos.y, fencePoint.w - MAPCORRECTION);

        Vector2 selfPos = owner.transform.position;
        var setDir = (pushPos - selfPos).normalized;
        owner.SetFaceDir(setDir);

        awayForce = 3f;

        aniSpeed = owner.Animator.speed;

        owner.Animator.SetBool("IsMove", true);

        owner.Animator.speed = awayForce;
    }

    public override void DoingAction()
    {
        // Lerp covers a fraction of the remaining distance, so motion slows near the target; Idle
        // follows once it is within 0.1. awayForce starts at 3 and eases toward 1, slowing both
        // the step and the animation.
        owner.transform.position = Vector2.Lerp (owner.transform.position, pushPos, Time.deltaTime * owner.MoveSpeed * awayForce);

        Vector2 selfPos = owner.transform.position;

        if ((pushPos - selfPos).magnitude < .1f)
        {
            owner.SetCurrentState(ePawnState.Idle);
        }

        awayForce = Mathf.Lerp(awayForce, 1, Time.deltaTime);

        owner.Animator.speed = awayForce;
    }

    public override void ExitAction()
    {
        owner.Animator.speed = aniSpeed;
    }

}
