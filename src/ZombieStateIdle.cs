using UnityEngine;

/// <summary>
/// Battle: the zombie stands still for a while between its moves and strikes.
/// </summary>
public class ZombieStateIdle : FSMState
{
    private Zombie zombie;
    private float elapsedTime;

    /// <summary>
    /// How long the zombie stands still.
    /// </summary>
    public float IdleTime { get; set; }

    public ZombieStateIdle(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
        IdleTime = 1f;
    }

    public override void Enter()
    {
        elapsedTime = 0f;
        zombie.Animator.SetBool("IsMove", false);
    }

    /// <summary>
    /// IdleTime is read each frame, so a freeze that changes it right after entering still
    /// counts.
    /// </summary>
    public override void Doing()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime >= IdleTime)
        {
            zombie.SetCurrentState(ePawnState.Move);
        }
    }

    public override void Exit()
    {
    }
}
