/*
 * Sets up the states of a boss that never moves. Each of five pawn states gets a state object
 * built for standing still and is added to StateList. The Death state also receives this boss's
 * broadcaster, so listeners on OnEnterDeathState are told when death begins. The HP bar is hidden
 * once the states are built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossStaffWireFence : Monster
{
    private Broadcaster.MIC onEnterDeathStateMIC = new Broadcaster.MIC();
    public Broadcaster OnEnterDeathState { get { return onEnterDeathStateMIC.Broadcaster; } }

    protected override void createMonsterStates()
    {
        List<ePawnState> allStates = new List<ePawnState>()
        { 
            ePawnState.Spawn,
            ePawnState.Move,
            ePawnState.Idle,
            ePawnState.Getaway,
            ePawnState.Death 
        };

        foreach (ePawnState state in allStates)
        {
            StateList.Add(state, createBossState(state));
        }

        HPBar.gameObject.SetActive(false);
    }

    private FSMState createBossState(ePawnState state)
    {
        FSMState bossState = null;

        switch (state)
        {
            case ePawnState.Idle: bossState = new MonsterStateIdle(this); break;
            case ePawnState.Spawn: bossState = new MonsterStateSpawn(this, eMonsterSpawnType.CenterSpawn_NoMove); break;
            case ePawnState.Move: bossState = new MonsterStateMove(this, eMonsterMoveType.NoMove); break;
            case ePawnState.Getaway: bossState = new MonsterStateGetaway(this, eMonsterGetawayType.Stand); break;

            // Only the death state gets the MIC. MonsterDeathPatternBossStaffFence calls Say on it
            // when entering death.
            case ePawnState.Death: bossState = new MonsterStateDeath(this, eMonsterDeathType.BossStaffFence, onEnterDeathStateMIC);
                break;

            default:
                break;
        }

        return bossState;
    }
}
