using UnityEngine;

/// <summary>
/// How a monster enters the field; the type picks each boss's own entrance. A monster appears
/// where it was placed, stands for its state duration and then idles.
/// </summary>
public class MonsterStateSpawn : FSMState
{
    private eMonsterSpawnType spawnType;
    private float elapsedTime;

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
        elapsedTime = 0f;
        owner.Animator.SetBool("IsMove", false);
    }

    public override void Doing()
    {
        elapsedTime += Time.deltaTime;

        if (elapsedTime > owner.StateDuration)
        {
            owner.SetCurrentState(ePawnState.Idle);
        }
    }

    public override void Exit()
    {
    }
}
