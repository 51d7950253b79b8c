/*
 * Sets up a boss with four HP phases and a way to fill the play area with a grid of summoned
 * monsters. setBossInfo caches the summon effect and the sound system that
 * createMonsterInGridLayout uses when effects are requested. bossStageAlertFinish puts every
 * current monster into Idle, not only the boss. The grid is sized from the boss's own collider
 * radius and centered on PlayCenter.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossDustFlower : Monster
{
    /// <summary>
    /// Phases trigger at 80, 60, 40 and 20 percent HP. They are read by code outside this class.
    /// </summary>
    public BossBasicPhaseManager PhaseMgr { get; private set; }

    private FXDestroySelf summonsMonsterFX;
    private SoundSystem   soundSystem;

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
        PhaseMgr = new BossBasicPhaseManager( new BossBasicPhase( 0.8f )
                                            , new BossBasicPhase( 0.6f )
                                            , new BossBasicPhase( 0.4f )
                                            , new BossBasicPhase( 0.2f ) );

        // Cached once, so PlaySummonsFX and PlaySummonsMonsterSoundFX need setBossInfo to have run
        // first.
        summonsMonsterFX =  App.Instance.FXElements.BossSummonsMonsterFX;
        soundSystem      =  App.Instance.Sound;
        
        CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
    }

    public override void bossStageAlertFinish()
    {
        // Applies to every monster in CurrentMonsters, including any grid monsters already
        // spawned.
        foreach ( var monster in CommonResources.CurrentMonsters )
        {
            monster.StateDuration = 0.33f;
            monster.SetCurrentState( ePawnState.Idle );
        }
    }

    /// <summary>
    /// Move uses the Normal move type, while Spawn and Getaway use this boss's own variants.
    /// </summary>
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
                retState = new MonsterStateSpawn( this, eMonsterSpawnType.DustFlower );
            }
                break;
            
            case ePawnState.Move:
            {
                retState = new MonsterStateMove(this, eMonsterMoveType.Normal);
            }
            break;
            
            case ePawnState.Getaway:
            {
                retState = new MonsterStateGetaway(this, eMonsterGetawayType.BossDustFlower);
            }
            break;
        }

        return retState;
    }

    /// <summary>
    /// Spawns 44 monsters of type 3101 in Idle: a 9-by-5 grid with the middle cell left empty.
    /// stateDuration is applied to each monster, and the sound plays once while the effect plays
    /// per monster.
    /// </summary>
    public void createMonsterInGridLayout( float stateDuration, bool enableFX = false )
    {
        if (enableFX)
        {
            PlaySummonsMonsterSoundFX();
        }

        var circleColl = gameObject.GetComponent<CircleCollider2D>();
        var radius     = circleColl.radius;
        var pos        = CommonResources.PlayCenter;
        // Starts four radii left of and below PlayCenter. Columns step by one radius and rows by
        // two, so the grid spans eight radii each way. With radius 0.5 and center (0,5), x runs
        // from -2 to 2 and y from 3 to 7.
        var startX     = pos.x - radius * 2 * 2;
        var startY     = pos.y - radius * 2 * 2;

        var offset = radius;

        var spawnStartX = startX;
        var spawnY      = startY;

        for ( var yCount = 0; yCount < 5; yCount++ )
        {
            for ( var xCount = 0; xCount < 9; xCount++ )
            {
                // 중간 위치는 스킵 기입...
                if ( yCount == 2 && xCount == 4 )
                {
                    // The skipped cell falls exactly on PlayCenter. x still advances so the later
                    // columns stay aligned.
                    spawnStartX += offset;
                    continue;
                }

                var monster = CommonResources.CreateSummonsMonster( 3101, transform.parent );

                monster.InitializeState( ePawnState.Idle );
                var setMonsterPos = new Vector3( spawnStartX, spawnY );
                monster.transform.position = setMonsterPos;
                monster.StateDuration      = stateDuration;

                if (enableFX)
                {
                    PlaySummonsFX(setMonsterPos);
                }

                CommonResources.CurrentMonsters.Add( monster );
                spawnStartX += offset;
            }

            // Each row restarts at the left edge and moves up by two radii.
            spawnStartX =  startX;
            spawnY      += offset * 2;
        }
    }
 
    public void PlaySummonsFX(Vector3 targetFxPos)
    {
        GameObject clone = GameObject.Instantiate(summonsMonsterFX.gameObject);
        clone.transform.position = targetFxPos;

        FXDestroySelf fxDestory = clone.GetComponent<FXDestroySelf>();
        fxDestory.Play();
    }

    private void PlaySummonsMonsterSoundFX()
    {
        soundSystem.Fx.Play(eSFXType.Battle, "Battle_Boss_FreezeToZombie");
    }
}
