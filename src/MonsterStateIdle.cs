/*
 * Idle state that passes each hook to one idle pattern picked at construction. The two radiowave
 * boss types get their own patterns; every other type, like the one-argument constructor, gets the
 * normal idle. CacheValues runs before any hook, so the pattern has its owner and a zeroed timer.
 */
using UnityEngine;

public class MonsterStateIdle : FSMState
{
    private MonsterIdlePattern idlePattern;

    public MonsterStateIdle(Monster _owner)
    {
        owner = _owner;
        idlePattern = new MonsterIdlePatternNormal();
        idlePattern.CacheValues(_owner);
    }

    public MonsterStateIdle(Monster _owner, eMonsterIdleType _type)
    {
        owner = _owner;
        idlePattern = createIdlePattern(_type);
        idlePattern.CacheValues(_owner);
    }

    /// <summary>
    /// Unlisted types fall back to the normal idle.
    /// </summary>
    private MonsterIdlePattern createIdlePattern(eMonsterIdleType _type)
    {
        MonsterIdlePattern pattern = null;

        switch (_type)
        {
            case eMonsterIdleType.BossRadiowaveTV: pattern = new MonsterIdlePatternBossRadiowaveTV(); break;

            case eMonsterIdleType.BossRadiowaveSuperStar: pattern = new MonsterIdlePatternBossRadiowaveSuperStar(); break;

            default: pattern = new MonsterIdlePatternNormal();
                break;
        }

        return pattern;
    }

    public override void Enter()
    {
        idlePattern.EnterAction();
    }

    public override void Doing()
    {
        idlePattern.DoingAction();
    }

    public override void Exit()
    {
        idlePattern.ExitAction();
    }
}
