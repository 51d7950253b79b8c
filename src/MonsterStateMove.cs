using System;
using UnityEngine;

/// <summary>
/// How a monster walks the field; the type picks each boss's own way of moving.
/// </summary>
public class MonsterStateMove : FSMState
{
    private eMonsterMoveType moveType;

    public MonsterStateMove(Monster _owner)
    {
        owner = _owner;
        moveType = eMonsterMoveType.Normal;
    }

    public MonsterStateMove(Monster _owner, eMonsterMoveType _type)
    {
        owner = _owner;
        moveType = _type;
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
