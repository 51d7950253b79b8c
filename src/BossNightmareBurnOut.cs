/*
 * Runs the second form of the nightmare boss, with two HP phases and a HP floor in SetDamage.
 * Unlike BossNightmareBurn, its SetDamage enters Death when HP reaches zero.
 * NightmareTranformManager is created in setBossInfo and targeted at the original boss by
 * BossNightmareBurn.CreateNightmareBurnout, and Burn hands this boss to it. SetEnabledCollider
 * toggles the circle collider cached in setBossInfo.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossNightmareBurnOut : Monster
{
    /// <summary>
    /// Created here but targeted by BossNightmareBurn. Burn needs that link to be set first.
    /// </summary>
    public BossTransformHelper NightmareTranformManager { get; private set; }
    public BossBasicPhaseManager        PhaseMgr { get; private set; }

    private CircleCollider2D circleCollider2D;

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
        circleCollider2D         = GetComponent<CircleCollider2D>();
        NightmareTranformManager = new BossTransformHelper();
        
        // Thresholds are 75 and 35 percent of maxHP.
        PhaseMgr = new BossBasicPhaseManager( new BossBasicPhase( 0.75f ), new BossBasicPhase( 0.35f ) );
        CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
    }

    public override void bossStageAlertFinish()
    {
        StateDuration = 0.33f;
        SetCurrentState( ePawnState.Idle );
    }

    private FSMState createBossState( ePawnState state )
    {
        FSMState retState = null;

        switch ( state )
        {
            case ePawnState.Spawn:
            {
                retState = new MonsterStateSpawn( this, eMonsterSpawnType.BossNightmareBurnOut );
            }
                break;
            
            case ePawnState.Move:
            {
                retState = new MonsterStateMove(this, eMonsterMoveType.BossNightmareBurnOut);
            }
            break;
            
            case ePawnState.Idle:
            {
                retState = new MonsterStateIdle(this);
            }
            break;
            
            case ePawnState.Getaway:
            {
                retState = new MonsterStateGetaway(this, eMonsterGetawayType.BossNightmareBurnOut);
            }
            break;
            
            case ePawnState.Death:
            {
                retState = new MonsterStateDeath(this);
            }
            break;
        }

        return retState;
    }

    /// <summary>
    /// Takes the damage and pins HP at the first unused phase threshold. For example, with maxHP
    /// 2000 and the 0.75 phase unused, HP cannot go below 1500. It then chooses Getaway or Death
    /// from what remains.
    /// </summary>
    public override void SetDamage(float damage, bool isCri, Vector3 hitPos, Zombie attackZombie = null
                                  , bool  isTrait = false )
    {
        if ( CurrentState == ePawnState.Death )
            return;
        
        if (!gameObject.activeSelf)
            return;
        
        AttackedZombie = attackZombie;

        currentHP -= damage;

        float hpFloorRatio = 0;

        foreach ( var phase in PhaseMgr.phaseList )
        {
            if ( phase.IsUsed == false )
            {
                hpFloorRatio = phase.HpCondition;
                break;
            }
        }

        // 해골 체력 확인하여 체력 고정하기 ( 사용 시점보다 나중에 체력이 다닳았을경우 페이스를 변경하지 않기 위해 강제 보정)
        if ( hpFloorRatio != 0 )
        {
            // While any phase is unused the floor is above zero, so the Death branch below can
            // only be reached after every phase is used.
            if ( currentHP <= maxHP * hpFloorRatio )
            {
                currentHP = maxHP * hpFloorRatio;
            }
        }

        HPBar.Value = currentHP > 0 ? currentHP * HPTic : 0;

        pushDir = ( this.transform.position - hitPos ).normalized;

        if ( isCri )
        {
            var color = new Color( 0.87f, 0.335f, 0.335f );

            App.Instance.ShowPopMsg( App.Instance.Lang.Unit( (long)damage ), 70, color, hitPos, UITextMeshShadow.eMoveType.Up, 0.85f, 0.6f );
        } else
        {
            App.Instance.ShowPopMsg( App.Instance.Lang.Unit( (long)damage ), 50, Color.white, hitPos, UITextMeshShadow.eMoveType.Up, 0.7f, 0.8f );
        }

        App.Instance.BattleDmgFX.PopBattleObj( hitPos );

        // Any remaining HP starts Getaway and the Damage animation. Zero or less ends in Death.
        if ( currentHP > 0 )
        {
            SetCurrentState( ePawnState.Getaway );
            Animator.SetTrigger( "Damage" );
        } else if ( currentHP <= 0 )
        {
            SetCurrentState( ePawnState.Death );
        }
    }

    public void Burn()
    {
        // Passes this boss to the helper whose target is the BossNightmareBurn that spawned it.
        NightmareTranformManager.TransformBoss( this );
    }

    public void SetEnabledCollider(bool isEnable)
    {
        // Uses the collider cached in setBossInfo, so it needs that method to have run.
        circleCollider2D.enabled = isEnable;
    }
}
