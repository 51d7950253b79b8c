using System;
using UnityEngine;

/// <summary>
/// Battle: the zombie flies in the direction it was launched.
/// </summary>
public class ZombieStateLaunch : FSMState
{
    public ZombieStateLaunch(Zombie _owner)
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
