/*
 * Sets up a boss with five HP phases and a push that throws zombies toward the wall.
 * PushWholeZombiesToWall pushes only zombies in Idle or Move and reports whether any were pushed.
 * PlayPushZombieFX plays the battle effect at the boss's position. States are built through the
 * same five-state table as the other bosses.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossHeadhunter : Monster
{
    public BossBasicPhaseManager PhaseMgr { get; private set; }

    protected override void createMonsterStates()
    {
        var stateList = new List<ePawnState>() { ePawnState.Spawn
                                               , ePawnState.Move
                                               , ePawnState.Idle
                                               , ePawnState.Getaway
                                               , ePawnState.Death };

        foreach ( var state in stateList )
        {
            StateList.Add( state, createBossState( state ) );
        }
    }

    protected override void setHpBarPosition()
    {}

    protected override void setBossInfo()
    {
        // Phases trigger at 90, 70, 50, 30 and 10 percent HP. They are read by code outside this
        // class.
        PhaseMgr = new BossBasicPhaseManager( new BossBasicPhase( 0.9f )
                                            , new BossBasicPhase( 0.7f )
                                            , new BossBasicPhase( 0.5f )
                                            , new BossBasicPhase( 0.3f )
                                            , new BossBasicPhase( 0.1f ) );


        CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
    }

    public override void bossStageAlertFinish()
    {
        // The duration is set before Idle begins so the state picks it up.
        StateDuration = 0.33f;
        SetCurrentState( ePawnState.Idle );
    }

    private FSMState createBossState( ePawnState state )
    {
        FSMState retState = null;

        switch ( state )
        {
            case ePawnState.Idle:
            {
                retState = new MonsterStateIdle( this );
            }
                break;

            case ePawnState.Death:
            {
                retState = new MonsterStateDeath( this );
            }
                break;

            case ePawnState.Spawn:
            {
                retState = new MonsterStateSpawn( this, eMonsterSpawnType.BossHeadhunter );
            }
                break;
            
            case ePawnState.Move:
            {
                retState = new MonsterStateMove(this, eMonsterMoveType.BossHeadhunter);
            }
            break;
            
            case ePawnState.Getaway:
            {
                retState = new MonsterStateGetaway(this, eMonsterGetawayType.BossHeadhunter);
            }
            break;
        }

        return retState;
    }
    
    /// <summary>
    /// Returns false when no zombie was in Idle or Move, including when the zombie list is empty.
    /// </summary>
    public bool PushWholeZombiesToWall()
    {
        var isPushed = false;
        
        foreach ( var zombie in CommonResources.CurrentZombie )
        {
            if ( zombie.CurrentState == ePawnState.Death )
                continue;
            
            // Idle, Move만 밀 수 있기에 체크하여 나머지 상태의 경우에는 패스시킵니다.
            if (zombie.CurrentState != ePawnState.Idle
             && zombie.CurrentState != ePawnState.Move )
                continue;
            
            // Uses the inherited wall push with fixed arguments false and 25 for every zombie.
            PushZombieToWall(zombie, false, 25f);
            
            isPushed = true;
        }
        
        return isPushed;
    }
    
    public void PlayPushZombieFX()
    {
        // A single effect at the boss, independent of how many zombies were pushed.
        App.Instance.BattleDmgFX.PopBattleObj( transform.position );
    }
}
