using UnityEngine;

/// <summary>
/// Battle: the stage is over for the zombie; it stops where it is.
/// </summary>
public class ZombieStateStageClose : FSMState
{
    private Zombie zombie;

    public ZombieStateStageClose(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.Rb.velocity = Vector2.zero;
        zombie.Animator.SetBool("IsMove", false);
    }

    public override void Doing()
    {
    }

    public override void Exit()
    {
    }
}
