using UnityEngine;

/// <summary>
/// Battle: the zombie walks toward the closest monster; with none left it stands idle.
/// </summary>
public class ZombieStateMove : FSMState
{
    private Zombie zombie;

    public ZombieStateMove(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.Animator.SetBool("IsMove", true);
    }

    public override void Doing()
    {
        Monster target = CommonResources.GetClosestMonster(zombie.transform.position);
        if (target == null)
        {
            zombie.SetCurrentState(ePawnState.Idle);
            return;
        }

        Vector3 toTarget = target.transform.position - zombie.transform.position;
        toTarget.z = 0f;

        zombie.SetFaceDir(toTarget);
        zombie.transform.position += toTarget.normalized * zombie.MoveSpeed * CommonResources.GetTotalSpeedBuff() * Time.deltaTime;
    }

    public override void Exit()
    {
        zombie.Animator.SetBool("IsMove", false);
    }
}
