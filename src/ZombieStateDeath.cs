using System;
using UnityEngine;

/// <summary>
/// Battle: the zombie has spent its strikes and dies.
/// </summary>
public class ZombieStateDeath : FSMState
{
    public ZombieStateDeath(Zombie _owner)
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
