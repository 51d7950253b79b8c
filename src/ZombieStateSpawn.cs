using System;
using UnityEngine;

/// <summary>
/// Battle: the zombie waits to be launched at the start of a stage.
/// </summary>
public class ZombieStateSpawn : FSMState
{
    public ZombieStateSpawn(Zombie _owner)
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
