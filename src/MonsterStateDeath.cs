using UnityEngine;

public class MonsterStateDeath : FSMState
{
    private MonsterDeathPattern deathPattern;
    private bool isDeathAniFinished;


    /// <summary>
    /// Without a death type this always uses the normal death pattern, and nothing is announced on
    /// death.
    /// </summary>
    public MonsterStateDeath(Monster _owner)
    {
        owner = _owner;
        deathPattern = new MonsterDeathPatternNormal();
        deathPattern.CacheValues(_owner);
    }

    public MonsterStateDeath(Monster _owner, eMonsterDeathType _type, Broadcaster.MIC _onEnterDeathStateMIC = null)
    {
        owner = _owner;
        deathPattern = createDeathPattern(_type);
        deathPattern.CacheValues(_owner, _onEnterDeathStateMIC);
    }

    /// <summary>
    /// Unknown or non-boss types fall back to the normal pattern, which raises no death event.
    /// </summary>
    private MonsterDeathPattern createDeathPattern(eMonsterDeathType _type)
    {
        MonsterDeathPattern pattern = null;

        switch(_type)
        {
            case eMonsterDeathType.BossPhantomShip: pattern = new MonsterDeathPatternBossPhantomShip(); break;
            case eMonsterDeathType.BossStaffFence: pattern = new MonsterDeathPatternBossStaffFence(); break;
            case eMonsterDeathType.BossDrChicken: pattern = new MonsterDeathPatternBossDrChicken(); break;

            default: pattern = new MonsterDeathPatternNormal();
                break;
        }

        return pattern;
    }

    public override void Enter()
    {
        isDeathAniFinished = false;
        // A boss form that its transform has just hidden still plays its death, which drops its
        // reward.
        owner.gameObject.SetActive(true);
        deathPattern.EnterAction();
    }

    public override void Doing()
    {
        deathPattern.DoingAction();

        // The Death clip is empty here, so it has ended by the next frame; its end is reported as
        // the animator state's AniStateBehaviour reports it.
        if (!isDeathAniFinished)
        {
            isDeathAniFinished = true;
            owner.Animator.gameObject.SendMessage("OnFinishAniState", ePawnState.Death);
        }
    }

    public override void Exit()
    {
        deathPattern.ExitAction();
    }
}
