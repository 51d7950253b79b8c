using UnityEngine;

/// <summary>
/// Battle: the zombie waits, hidden, to be launched at the start of a stage.
/// </summary>
public class ZombieStateSpawn : FSMState
{
    private Zombie zombie;

    public ZombieStateSpawn(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        zombie.Rb.velocity = Vector2.zero;
        zombie.ZomCollider.enabled = false;

        // A monster still touching the zombie is struck again after this long.
        zombie.StateDuration = 0.5f;
    }

    public override void Doing()
    {
    }

    public override void Exit()
    {
    }
}
