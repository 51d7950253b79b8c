using System;
using UnityEngine;

/// <summary>
/// Battle: the zombie walks toward a monster.
/// </summary>
public class ZombieStateMove : FSMState
{
    public ZombieStateMove(Zombie _owner)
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
