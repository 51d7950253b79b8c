using UnityEngine;

/// <summary>
/// Battle: the zombie gets back up after rolling, which takes half a second.
/// </summary>
public class ZombieStateWakeup : FSMState
{
    private Zombie zombie;
    private float elapsedTime;

    public ZombieStateWakeup(Zombie _owner)
    {
        owner = _owner;
        zombie = _owner;
    }

    public override void Enter()
    {
        elapsedTime = 0f;
    }

    public override void Doing()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime >= 0.5f)
        {
            zombie.SetCurrentState(ePawnState.Idle);
        }
    }

    public override void Exit()
    {
    }
}
