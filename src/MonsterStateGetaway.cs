/*
 * Getaway state that passes its Enter, Doing and Exit to one pattern object chosen when the state
 * is built. The one-argument constructor always uses the normal push-back pattern. The typed
 * constructor maps each listed boss getaway type to its own pattern. In both cases the pattern
 * gets the owner through CacheValues before any hook runs, because the patterns read it on entry.
 */
using UnityEngine;

public class MonsterStateGetaway : FSMState
{
    private MonsterGetawayPattern getawayPattern;

    public MonsterStateGetaway(Monster _owner)
    {
        owner = _owner;
        getawayPattern = new MonsterGetawayPatternNormal();
        getawayPattern.CacheValues(_owner);
    }

    /// <summary>
    /// BossStaffWireFence uses this with Stand, which sends the boss straight back to Idle.
    /// </summary>
    public MonsterStateGetaway(Monster _owner, eMonsterGetawayType _type)
    {
        owner = _owner;
        getawayPattern = createGetawayPattern(_type);
        getawayPattern.CacheValues(_owner);
    }

    /// <summary>
    /// Types outside the listed cases, including any new enum value, get the push-back pattern, so
    /// a new boss getaway pattern needs its own case here.
    /// </summary>
    private MonsterGetawayPattern createGetawayPattern(eMonsterGetawayType _type)
    {
        MonsterGetawayPattern pattern = null; ;

        switch (_type)
        {
            case eMonsterGetawayType.Stand: pattern = new MonsterGetawayPatternStand(); break;
            case eMonsterGetawayType.BossHeadhunter: pattern = new MonsterGetawayPatternBossHeadhunter(); break;
            case eMonsterGetawayType.BossPhantomShip: pattern = new MonsterGetawayPatternBossPhantomShip(); break;
            case eMonsterGetawayType.BossDrChicken: pattern = new MonsterGetawayPatternBossDrChicken(); break;
            case eMonsterGetawayType.BossRedHood: pattern = new MonsterGetawayPatternBossRedHood(); break;
            case eMonsterGetawayType.BossRadiowaveTV: pattern = new MonsterGetawayPatternBossRadiowaveTV(); break;
            case eMonsterGetawayType.BossRadiowaveSuperStar: pattern = new MonsterGetawayPatternBossRadiowaveSuperStar(); break;
            case eMonsterGetawayType.BossNightmareBurn: pattern = new MonsterGetawayPatternBossNightmareBurn(); break;
            case eMonsterGetawayType.BossNightmareBurnOut: pattern = new MonsterGetawayPatternBossNightmareBurnOut(); break;
            case eMonsterGetawayType.BossSeimei: pattern = new MonsterGetawayPatternBossSeimei(); break;
            case eMonsterGetawayType.BossPrince: pattern = new MonsterGetawayPatternBossPrince(); break;
            case eMonsterGetawayType.BossDustFlower: pattern = new MonsterGetawayPatternBossDustFlower(); break;

            default: pattern = new MonsterGetawayPatternNormal();
                break;
        }

        return pattern;
    }

    public override void Enter()
    {
        getawayPattern.EnterAction();
    }

    public override void Doing()
    {
        getawayPattern.DoingAction();
    }

    public override void Exit()
    {
        getawayPattern.ExitAction();
    }
}
