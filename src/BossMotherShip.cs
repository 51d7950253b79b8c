/*
 * Configures a stationary boss: its Move state uses NoMove and its Getaway state uses Stand. It
 * has no phase manager and keeps the inherited bossStageAlertFinish. The HP bar is moved below the
 * boss, and the attack order is reset to Free.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossMotherShip : Monster
{
    public BossMotherShip() {

    }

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
    {
        // Local offset, so the bar follows the boss 2.8 units below its pivot.
        HPBar.transform.localPosition = new Vector3( 0, -2.8f, 0 );
    }

    protected override void setBossInfo()
    {
        CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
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
                retState = new MonsterStateSpawn( this, eMonsterSpawnType.BossMotherShip );
            }
                break;
            
            case ePawnState.Move:
            {
                // Move is still registered but uses NoMove, and Getaway on damage uses Stand.
                retState = new MonsterStateMove(this, eMonsterMoveType.NoMove);
            }
            break;
            
            case ePawnState.Getaway:
            {
                retState = new MonsterStateGetaway(this, eMonsterGetawayType.Stand);
            }
            break;
        }

        return retState;
    }
}
