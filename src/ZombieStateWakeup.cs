using System;
using UnityEngine;

/// <summary>
/// Battle: the zombie gets back up after rolling.
/// </summary>
public class ZombieStateWakeup : FSMState
{
    public ZombieStateWakeup(Zombie _owner)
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
