/*
 * Runs a boss whose HP is pinned at each phase threshold until the phase is used. It dies only
 * through IsPassibleDeathNightmareBurn once every phase is used. CreateNightmareBurnout spawns a
 * BossNightmareBurnOut and points each boss's BossTransformHelper at the other, and BurnOut hands
 * this boss to its helper. BurnAttack drains the recorded attacker's attack count,
 * IsPossibleSummonsMonster gives a 5% roll, and CreateStaffMonster places a helper monster below
 * the boss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossNightmareBurn : Monster
{
    public BossBasicPhaseManager PhaseMgr { get; private set; }

    /// <summary>
    /// Targeted at the spawned BossNightmareBurnOut by CreateNightmareBurnout and used by BurnOut.
    /// </summary>
    private BossTransformHelper nightmareTranformMgr;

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
        nightmareTranformMgr = new BossTransformHelper();

        // Thresholds are 90, 55 and 15 percent of maxHP.
        PhaseMgr = new BossBasicPhaseManager( new BossBasicPhase( 0.9f )
                                            , new BossBasicPhase( 0.55f )
                                            , new BossBasicPhase( 0.15f ) );
                                       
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
                retState = new MonsterStateSpawn( this, eMonsterSpawnType.BossNightmareBurn );
            }
                break;
            
            case ePawnState.Move:
            {
                retState = new MonsterStateMove(this, eMonsterMoveType.BossNightmareBurn);
            }
            break;
            
            case ePawnState.Getaway:
            {
                retState = new MonsterStateGetaway(this, eMonsterGetawayType.BossNightmareBurn);
            }
            break;
        }

        return retState;
    }

    /// <summary>
    /// Spawns monster 3071 in Spawn state and registers it. Its helper targets this boss while this
    /// boss's helper targets it, so it must be a BossNightmareBurnOut.
    /// </summary>
    public Monster CreateNightmareBurnout()
    {
        var nightmareBurnOut = CommonResources.CreateSummonsMonster( 3071, transform.parent );

        nightmareBurnOut.InitializeState( ePawnState.Spawn );
        CommonResources.CurrentMonsters.Add( nightmareBurnOut );

        nightmareTranformMgr.SetTargetBoss( nightmareBurnOut );

        BossNightmareBurnOut monster = nightmareBurnOut as BossNightmareBurnOut;
        monster.NightmareTranformManager.SetTargetBoss( this );

        return nightmareBurnOut;
    }

    /// <summary>
    /// Hidden or dead bosses take no damage. There is no Death branch here, so HP can fall only to
    /// the current phase floor until every phase is used.
    /// </summary>
    public override void SetDamage( float   damage, bool isCri, Vector3 hitPos, Zombie attackZombie = null
                                  , bool    isTrait = false )
    {
        if ( CurrentState == ePawnState.Death )
            return;
        
        if (!gameObject.activeSelf)
            return;
        
        AttackedZombie = attackZombie;

        currentHP -= damage;

        float hpFloorRatio = 0;

        // Phases are checked in list order, so the first one not yet used sets the floor.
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
            // With maxHP 1000 and the 0.9 phase unused, a hit taking HP from 1000 to 850 is pinned
            // back to 900. Once every phase is used the ratio stays 0 and no floor applies.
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
        }
        else
        {
            App.Instance.ShowPopMsg( App.Instance.Lang.Unit( (long)damage ), 50, Color.white, hitPos, UITextMeshShadow.eMoveType.Up, 0.7f, 0.8f );
        }

        App.Instance.BattleDmgFX.PopBattleObj( hitPos );

        // When HP reaches zero or below, nothing switches state here. The bar simply shows 0.
        if ( currentHP > 0 )
        {
            SetCurrentState( ePawnState.Getaway );
            Animator.SetTrigger( "Damage" );
        }
    }

    // 데미지를 입을시 재생되는 애니메이션 이벤트로 처리.
    public void BurnAttack()
    {
        // Does nothing without a recorded attacker. When the attacker's remaining count reaches
        // zero it is killed and forgotten, so later calls return early.
        if ( AttackedZombie == null )
            return;
        
        var zombie = AttackedZombie;
        
        if ( zombie != null && zombie.CurrentState != ePawnState.Death )
        {
            zombie.decreaseAttackCount();

            if ( zombie.RemainAttCount <= 0 )
            {
                zombie.SetCurrentState( ePawnState.Death );
                AttackedZombie = null;
            }
        }
    }

    // 5% 확률로 출력
    public bool IsPossibleSummonsMonster()
    {
        // Reseeds UnityEngine.Random's shared generator from the tick count truncated to int. The
        // roll then succeeds when value is 0.05 or less.
        UnityEngine.Random.InitState( (int)DateTime.Now.Ticks );
        var ranValue = UnityEngine.Random.value;

        if ( ranValue <= 0.05f )
            return true;

        return false;
    }

    public void BurnOut()
    {
        // Hands this boss to the helper whose target was set in CreateNightmareBurnout.
        nightmareTranformMgr.TransformBoss( this );
    }

    public Monster CreateStaffMonster()
    {
        var staffMonster = CommonResources.CreateSummonsMonster( 1035, transform.parent );

        staffMonster.InitializeState(ePawnState.Idle);
        
        UnityEngine.Random.InitState( (int)DateTime.Now.Ticks );

        // The offset (r, -1) with r in [-0.8, 0.8] is scaled by a distance in [1, 2]. For r = 0.5
        // and distance 2 the monster lands 1 right and 2 below the boss.
        var ranValue = UnityEngine.Random.Range( -0.8f, 0.8f );
        var distance = UnityEngine.Random.Range( 1.0f, 2.0f );

        var shortVertical = new Vector3( ranValue, -1 );

        staffMonster.transform.position = transform.position + shortVertical * distance;
        CommonResources.CurrentMonsters.Add( staffMonster );
        
        return staffMonster;
    }

    /// <summary>
    /// Returns false while any phase is unused. Otherwise it zeroes HP, enters Death and returns
    /// true.
    /// </summary>
    public bool IsPassibleDeathNightmareBurn()
    {
        var isDeath = true;

        for ( var index = 0; index < PhaseMgr.phaseList.Count; index++ )
        {
            var curBossPhase = PhaseMgr.phaseList[index];

            if ( !curBossPhase.IsUsed )
            {
                isDeath = false;
                break;
            }
        }

        // 죽음 판정.
        if ( isDeath )
        {
            currentHP = 0;
            SetCurrentState( ePawnState.Death );
            
            return true;
        }

        return false;
    }

    public void PlayBurnToZombieFX( Vector3 targetFxPos )
    {
        var fxPrefab = App.Instance.FXElements.BossBurnToZombieFX;
        playFx( fxPrefab, targetFxPos );
    }

    public void PlaySummonsMonsterSpawnFX( Vector3 targetFxPos )
    {
        var fxPrefab = App.Instance.FXElements.BossSummonsMonsterFX;
        playFx( fxPrefab, targetFxPos );
    }

    /// <summary>
    /// Shared by both effect methods: it spawns a copy of the prefab at the point and plays it
    /// without keeping a reference.
    /// </summary>
    private void playFx( FXDestroySelf fx, Vector3 targetFxPos )
    {
        GameObject clone = GameObject.Instantiate( fx.gameObject );
        clone.transform.position = targetFxPos;

        FXDestroySelf fxDestory = clone.GetComponent<FXDestroySelf>();
        fxDestory.Play();
    }
}
