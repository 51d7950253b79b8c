/*
 * Runs a boss that starts invincible inside a set of wire fences. It becomes damageable only after
 * one of its four outer fences dies. CreateWireFenceFromFirstPhase builds the fences and
 * subscribes DestroyPhase1LastFence to each outer fence's death broadcast. The first fence death
 * cancels the other three subscriptions, kills every non-boss monster and pushes zombies down. One
 * second later it spawns small fences, lifts invincibility and sends the boss into Move with
 * MovePhase set to RunTop. SetDamage drains the shield before HP, and onBossDeath, subscribed once
 * in setBossInfo, kills the non-boss monsters again when OnEnterDeathState fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class BossDrChicken : Monster
{
    /// <summary>
    /// Movement pattern exposed through MovePhase. setBossInfo starts it at NoMoveFaceDirChange,
    /// and the delayed step in DestroyPhase1LastFence switches it to RunTop.
    /// </summary>
    public enum MoveType
    {
        NoMoveFaceDirChange,
        RunTop,
        RunLeft,
        RunRight
    }

    /// <summary>
    /// Cached in setBossInfo. Its radius sets how far the four outer fences sit from PlayCenter,
    /// and it is switched off during the one-second transition between phases.
    /// </summary>
    private CircleCollider2D bossCollider;

    /// <summary>
    /// Cancel actions returned by SubscribeOnce for the four outer fences. A non-empty list means
    /// phase one is still waiting for a fence to die, and DestroyPhase1LastFence empties it.
    /// </summary>
    private List<Action> fenceCanclerList;
    /// <summary>
    /// Stays true until the delayed step in DestroyPhase1LastFence. While it is true, SetDamage
    /// records the attacker but applies no damage and shows no popup.
    /// </summary>
    private bool isInvincibleState           = true;
    /// <summary>
    /// Publishing side of OnEnterDeathState. It is handed to the Death state built in
    /// createBossState, while outside code only gets the Broadcaster.
    /// </summary>
    private Broadcaster.MIC onEnterDeathStateMIC = new Broadcaster.MIC();

    public MoveType MovePhase { get; set; }
    public Broadcaster OnEnterDeathState { get { return onEnterDeathStateMIC.Broadcaster; } }

    /// <summary>
    /// Registers five states. createBossState returns null for any value it has no case for, so a
    /// state added here also needs a case there.
    /// </summary>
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

    /// <summary>
    /// Left empty, so the HP bar keeps whatever position it already has.
    /// </summary>
    protected override void setHpBarPosition()
    {}

    protected override void setBossInfo()
    {
        // Capacity four, one slot for the cancel action of each outer fence.
        fenceCanclerList = new List<Action>( 4 );

        bossCollider = gameObject.GetComponent<CircleCollider2D>();

        MovePhase                                      = MoveType.NoMoveFaceDirChange;
        CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;

        // SubscribeOnce means onBossDeath runs at most once for this subscription.
        OnEnterDeathState.SubscribeOnce( onBossDeath );
    }

    public override void bossStageAlertFinish()
    {
        // The duration is set before the switch so that it is in place when Idle begins.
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
                retState = new MonsterStateSpawn( this, eMonsterSpawnType.BossDrChicken );
            }
            break;

            case ePawnState.Move:
            {
                retState = new MonsterStateMove( this, eMonsterMoveType.BossDrChicken );
            }
            break;

            case ePawnState.Idle:
            {
                retState = new MonsterStateIdle( this );
            }
            break;

            case ePawnState.Getaway:
            {
                retState = new MonsterStateGetaway( this, eMonsterGetawayType.BossDrChicken );
            }
            break;

            case ePawnState.Death:
            {
                retState = new MonsterStateDeath( this, eMonsterDeathType.BossDrChicken, onEnterDeathStateMIC );
            }
            break;
        }

        return retState;
    }

    /// <summary>
    /// Ignores hits once in Death. Otherwise it records the attacker and, unless invincible, takes
    /// the damage from the shield first and from HP only when the shield is empty.
    /// </summary>
    public override void SetDamage( float damage, bool isCri, Vector3 hitPos, Zombie attackZombie = null
                                  , bool     isTrait = false )
    {
        if ( CurrentState == ePawnState.Death )
            return;

        AttackedZombie = attackZombie;

        // Returning after AttackedZombie is set means the attacker is still recorded during phase
        // one.
        if ( isInvincibleState )
            return;

        if ( CurrentShHP > 0 )
        {
            // The shield takes the whole hit and any excess is not carried over. With 10 shield
            // and 30 damage, the shield drops to -20, its bar shows 0, and HP stays unchanged
            // until the next hit.
            CurrentShHP -= damage;
            ShHPBar.Value       = CurrentShHP > 0 ? CurrentShHP * SHHPTic : 0;
        } else
        {
            currentHP -= damage;
            HPBar.Value = currentHP > 0 ? currentHP * HPTic : 0;
        }

        // Unit vector pointing from the hit point toward the boss.
        pushDir = ( this.transform.position - hitPos ).normalized;

        if ( isCri )
        {
            var color = new Color( 0.87f, 0.335f, 0.335f );

            // Critical hits get a larger reddish popup. The damage is cast to long, so 12.7 is
            // passed as 12.
            App.Instance.ShowPopMsg( App.Instance.Lang.Unit( (long)damage ), 70, color, hitPos
                                   , UITextMeshShadow.eMoveType.Up, 0.4f, 0.7f );
        } else
        {
            App.Instance.ShowPopMsg( App.Instance.Lang.Unit( (long)damage ), 50, Color.white, hitPos
                                   , UITextMeshShadow.eMoveType.Up, 0.4f, 0.9f );
        }

        App.Instance.BattleDmgFX.PopBattleObj( hitPos );

        // A hit absorbed by the shield still leads here with HP above zero, so it also triggers
        // Getaway and the Damage animation.
        if ( currentHP > 0 )
        {
            SetCurrentState( ePawnState.Getaway );
            Animator.SetTrigger( "Damage" );
        } else if ( currentHP <= 0 )
        {
            SetCurrentState( ePawnState.Death );
        }
    }

    /// <summary>
    /// Places one 3041 pillar at PlayCenter and pairs of 3042 and 3043 pieces a quarter of the
    /// pillar's box width away. It then places four real fences at the boss collider radius.
    /// </summary>
    public void CreateWireFenceFromFirstPhase()
    {
        var pos    = CommonResources.PlayCenter;
        var radius = bossCollider.radius;

        // 기둥 생성.
        var pillarFence = createWireFence( 3041, pos, transform.parent );

        var wireFenceSize     = pillarFence.gameObject.GetComponent<BoxCollider2D>().size;
        // Half of half the box width. For a width of 4 the pieces sit 1 unit from the center.
        // Horizontal pieces use x = 0 rather than pos.x.
        var minusWireFenceVtX = wireFenceSize.x * 0.5f * 0.5f;

        // 양 옆 가로 지붕
        createWireFence( 3042, new Vector3( 0.0f, pos.y - minusWireFenceVtX, 0.0f ), transform.parent );
        createWireFence( 3042, new Vector3( 0.0f, pos.y + minusWireFenceVtX, 0.0f ), transform.parent );

        // 좌 우 세로 지붕
        createWireFence( 3043, new Vector3( pos.x - minusWireFenceVtX, pos.y, 0.0f ), transform.parent );
        createWireFence( 3043, new Vector3( pos.x + minusWireFenceVtX, pos.y, 0.0f ), transform.parent );

        // 가로 진짜 울타리
        var fenceBottom = createWireFence( 3044, new Vector3( 0.0f, pos.y - radius, 0.0f )
                                         , transform.parent );

        // The outer fences sit exactly one collider radius away. With PlayCenter y = 5 and radius
        // 1.5, the bottom and top fences go to y = 3.5 and y = 6.5.
        var fenceTop = createWireFence( 3044, new Vector3( 0.0f, pos.y + radius, 0.0f )
                                      , transform.parent );

        // 세로 진짜 울타리
        var fenceLeft = createWireFence( 3045, new Vector3( pos.x - radius, pos.y, 0.0f )
                                       , transform.parent );

        var fenceRight = createWireFence( 3045, new Vector3( pos.x + radius, pos.y, 0.0f )
                                        , transform.parent );

        // Only these four fences can end phase one. The pillar and the 3042 and 3043 pieces get no
        // subscription.
        var cancelA = fenceBottom.OnEnterDeathState.SubscribeOnce( DestroyPhase1LastFence );
        var cancelB = fenceTop.OnEnterDeathState.SubscribeOnce( DestroyPhase1LastFence );
        var cancelC = fenceLeft.OnEnterDeathState.SubscribeOnce( DestroyPhase1LastFence );
        var cancelD = fenceRight.OnEnterDeathState.SubscribeOnce( DestroyPhase1LastFence );

        fenceCanclerList.Add( cancelA );
        fenceCanclerList.Add( cancelB );
        fenceCanclerList.Add( cancelC );
        fenceCanclerList.Add( cancelD );
    }

    public void SetEnabledCollider( bool isEnable )
    {
        bossCollider.enabled = isEnable;
    }

    /// <summary>
    /// Ends phase one on the first outer fence death. A fence death that arrives after the list is
    /// empty hits the guard and does nothing.
    /// </summary>
    public void DestroyPhase1LastFence()
    {
        // 이미 등록한 이벤트가 없다면 해당 이벤트를 재실행 하지 않는다.
        if ( fenceCanclerList.Count == 0 )
            return;

        // 이벤트 구독 해지.
        foreach ( var action in fenceCanclerList )
        {
            // Each action cancels one fence's subscription, so the remaining fences' deaths no
            // longer call this method.
            action();
        }

        // The list is cleared before DestroyToExistsWireFence kills the other fences, so any
        // re-entry from their deaths returns at the guard.
        fenceCanclerList.Clear();

        // Stays true for the one-second gap and is reset inside the delayed callback.
        CommonResources.isBossActing = true;

        SetEnabledCollider( false );
        DestroyToExistsWireFence();
        PushAllZombiesToLaunchArea();

        PlayPushZombieFX();

        App.Instance.Sound.Fx.Play( eSFXType.Battle, "Battle_Boss_PushZombie" );

        // FromCoroutine emits once when justSpendTime finishes, so the callback runs a second
        // after this call.
        var waitObservable = Observable.FromCoroutine( justSpendTime );
        waitObservable.Subscribe( _ =>
                                  {
                                      CreateSmallFences();

                                      App.Instance.Sound.Fx.Play( eSFXType.Battle, "Battle_Monster_Summons_Spawn" );

                                      MovePhase      = MoveType.RunTop;
                                      // Invincibility ends only after the small fences exist and
                                      // the collider is back on.
                                      isInvincibleState = false;

                                      SetEnabledCollider( true );

                                      CommonResources.isBossActing = false;
                                      CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder
                                             .Free;
                                      SetCurrentState( ePawnState.Move );
                                  } );
    }

    private void onBossDeath()
    {
        DestroyToExistsWireFence();
    }

    // 몬스터들을 뒤로 밀때에 이펙트
    public void PlayPushZombieFX()
    {
        App.Instance.BattleDmgFX.PopBattleObj( transform.position );
    }

    public void DestroyToExistsWireFence()
    {
        // Walks backwards because putting a monster into Death removes it from CurrentMonsters,
        // and removal behind the index does not skip any entry.
        for ( var index = CommonResources.CurrentMonsters.Count - 1; index >= 0; index-- )
        {
            var monster = CommonResources.CurrentMonsters[index];

            // 보스는 걸러낸다.
            if ( CommonResources.IsBossID( monster.MonsterID ) )
                continue;

            // 파괴하면 해당 몬스터도 리스트에서 제거하기에 이런 식으로 진행.
            if ( monster.CurrentState != ePawnState.Death )
                monster.SetCurrentState( ePawnState.Death );
        }
    }

    public void PushAllZombiesToLaunchArea()
    {
        for ( var i = 0; i < CommonResources.CurrentZombie.Count; i++ )
        {
            var zombie = CommonResources.CurrentZombie[i];

            // Launching zombies are first turned to Roll. They are then pushed like the others,
            // because Roll passes the next check.
            if ( zombie.CurrentState == ePawnState.Launch )
                zombie.SetCurrentState( ePawnState.Roll );

            // Dead and still-spawning zombies are left in place.
            if ( zombie.CurrentState == ePawnState.Death || zombie.CurrentState == ePawnState.Spawn )
                continue;

            // 좀비가 대기상태일 경우에는 플레이 스크린 바깥 하단에 처리해준다.
            zombie.pushZombieToScreenBottom( Vector3.down * 35.0f );
        }
    }

    /// <summary>
    /// Spawns a summons monster in Idle at targetPos and registers it in CurrentMonsters. It
    /// returns the monster as BossStaffWireFence, which is null if the spawned type differs,
    /// although the monster stays registered either way.
    /// </summary>
    private BossStaffWireFence createWireFence( int fenceId, Vector3 targetPos, Transform parent )
    {
        var monsterFence = CommonResources.CreateSummonsMonster( fenceId, parent );

        monsterFence.InitializeState( ePawnState.Idle );
        monsterFence.transform.position = targetPos;

        CommonResources.CurrentMonsters.Add( monsterFence );

        BossStaffWireFence fence = monsterFence as BossStaffWireFence;

        return fence;
    }

    public void CreateSmallFences()
    {
        // Eighteen fixed world positions, not offsets from PlayCenter. Each Vector2 becomes a
        // Vector3 with z = 0 when assigned.
        var pos = new List<Vector2>( 18 )
                  {
                      new Vector2( -2.8f, 9.3f )
                      , new Vector2( -1f, 9.3f )
                      , new Vector2( 1f, 9.3f )
                      , new Vector2( 2.8f, 9.3f )

                      , new Vector2( -1.9f, 8 )
                      , new Vector2( 0, 8f )
                      , new Vector2( 1.9f, 8 )

                      , new Vector2( -3.20f, 6.95f )
                      , new Vector2( -1.20f, 6.95f )
                      , new Vector2( 1.20f, 6.95f )
                      , new Vector2( 3.20f, 6.95f )

                      , new Vector2( -1.72f, 6.05f )
                      , new Vector2( 1.72f, 6.05f )

                      , new Vector2( -0f, 5.4f )

                      , new Vector2( -2.80f, 5.08f )
                      , new Vector2( 2.08f, 5.08f )

                      , new Vector2( -0.9f, 4.31f )
                      , new Vector2( 0.9f, 4.31f )
                  };

        foreach ( var vtSpawnPos in pos )
        {
            var monsterFence = CommonResources.CreateSummonsMonster( 3046, transform.parent );

            monsterFence.InitializeState( ePawnState.Idle );
            monsterFence.transform.position = vtSpawnPos;

            // One effect is played per fence at the same spot.
            PlayCreateSmallFenceFX( vtSpawnPos );
            CommonResources.CurrentMonsters.Add( monsterFence );
        }
    }

    public void PlayCreateSmallFenceFX( Vector3 effectPos )
    {
        var fxPrefab = App.Instance.FXElements.BossSummonsMonsterFX;
        // Each call spawns a fresh copy of the shared effect prefab. No reference to the copy is
        // kept after Play.
        var clone    = GameObject.Instantiate( fxPrefab.gameObject );
        clone.transform.position = effectPos;

        FXDestroySelf fxDestory = clone.GetComponent<FXDestroySelf>();
        fxDestory.Play();
    }

    private IEnumerator justSpendTime()
    {
        // WaitForSeconds counts scaled time, so the gap stretches or shrinks with Time.timeScale.
        yield return new WaitForSeconds( 1.0f );
    }
}
