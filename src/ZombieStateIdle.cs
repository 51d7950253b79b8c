using System;
using UnityEngine;

/// <summary>
/// Battle: the zombie stands still for a while between its moves and strikes.
/// </summary>
public class ZombieStateIdle : FSMState
{
    /// <summary>
    /// How long the zombie stands still.
    /// </summary>
    public float IdiotTime { get; set; }

    public ZombieStateIdle(Zombie _owner)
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
