using System;
using UnityEngine;

/// <summary>
/// Battle: the stage is over for the zombie.
/// </summary>
public class ZombieStateStageClose : FSMState
{
    public ZombieStateStageClose(Zombie _owner)
    {
        owner = _owner;
    }

    public override void Enter()
    {
        throw new NotImplementedException();
    }

    public override void Doing()
    {
        throw new NotImplementedException();
    }

    public override void Exit()
    {
        throw new NotImplementedException();
    }
}
