using System;
using UnityEngine;

/// <summary>
/// How a monster enters the field; the type picks each boss's own entrance.
/// </summary>
public class MonsterStateSpawn : FSMState
{
    private eMonsterSpawnType spawnType;

    public MonsterStateSpawn(Monster _owner)
    {
        owner = _owner;
        spawnType = eMonsterSpawnType.Normal;
    }

    public MonsterStateSpawn(Monster _owner, eMonsterSpawnType _type)
    {
        owner = _owner;
        spawnType = _type;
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
