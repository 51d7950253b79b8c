using System;
using UnityEngine;

/// <summary>
/// Battle: the zombie tumbles after its flight.
/// </summary>
public class ZombieStateRoll : FSMState
{
    public ZombieStateRoll(Zombie _owner)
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
