using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A monster on the battle field: HP and shield with their bars, the reward for killing it, and the
/// hooks that each boss fills in.
/// </summary>
public class Monster : Pawn
{
    public UIHPBar HPBar;
    public UIHPBar ShHPBar;

    [SerializeField]
    float pushDist;

    public int MonsterID { get; set; }
    public long KillReward { get; private set; }
    public Zombie AttackedZombie { get; set; }

    protected float currentHP;
    protected float maxHP;
    public float CurrentHP
    {
        get { return currentHP; }
        set { currentHP = value; }
    }
    public float MaxHP { get { return maxHP; } }
    /// <summary>
    /// HP times this is the bar's fill, from 0 to 1.
    /// </summary>
    public float HPTic { get; private set; }

    public float CurrentShHP { get; set; }
    public float MaxShHp { get; private set; }
    public float SHHPTic { get; private set; }

    protected Vector3 pushDir;
    public Vector3 PushDir { get { return pushDir; } }
    public float PushDist { get { return pushDist; } }

    /// <summary>
    /// Sets the monster up from its table row: full HP and shield, the reward, its states, and its
    /// boss set-up.
    /// </summary>
    public void SetMonsterStatus(MonsterStatus status)
    {
        Initialize();
        currentScene    = eScene.Battle;

        MonsterID       = status.ID;
        KillReward      = status.Reward;
        moveSpeed       = status.MoveSpeed;
        StateDuration   = status.StateDuration;
        pushDist        = status.PushDist;

        maxHP           = status.MaxHP;
        currentHP       = maxHP;
        HPTic           = 1f / maxHP;
        HPBar.Value     = currentHP * HPTic;

        MaxShHp         = status.MaxShield;
        CurrentShHP     = MaxShHp;
        SHHPTic         = MaxShHp > 0 ? 1f / MaxShHp : 0f;
        if (ShHPBar != null)
        {
            ShHPBar.Value = CurrentShHP * SHHPTic;
        }

        createMonsterStates();
        setHpBarPosition();
        setBossInfo();
    }

    /// <summary>
    /// The user's battle firming (attack, strikes, speed, critical hits, gold and candy) is all on
    /// the zombies' side; none of it changes a monster.
    /// </summary>
    public void SetMonsterFirmUpStatue(Dictionary<eBattleStatus, float> firmUpDic)
    {
    }

    /// <summary>
    /// The monster's bound is its circle collider, as the zombie's is.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        boundRange = GetComponent<CircleCollider2D>().radius;
    }

    /// <summary>
    /// A plain monster: normal spawn, move, idle, getaway and death.
    /// </summary>
    protected virtual void createMonsterStates()
    {
        StateList.Add(ePawnState.Spawn,     new MonsterStateSpawn(this));
        StateList.Add(ePawnState.Move,      new MonsterStateMove(this));
        StateList.Add(ePawnState.Idle,      new MonsterStateIdle(this));
        StateList.Add(ePawnState.Getaway,   new MonsterStateGetaway(this));
        StateList.Add(ePawnState.Death,     new MonsterStateDeath(this));
    }

    protected virtual void setHpBarPosition()
    {
    }

    protected virtual void setBossInfo()
    {
    }

    public virtual void bossStageAlertFinish()
    {
    }

    /// <summary>
    /// The library's copies show no HP bars.
    /// </summary>
    public override void SetIconMode(bool addSortOrder)
    {
        base.SetIconMode(addSortOrder);
        HPBar.gameObject.SetActive(false);
        if (ShHPBar != null)
        {
            ShHPBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The shield takes the whole hit while it lasts, otherwise HP does. A monster that survives is
    /// pushed away from the hit point; one at 0 HP dies.
    /// </summary>
    public virtual void SetDamage(float damage, bool isCri, Vector3 hitPos, Zombie attackZombie = null, bool isTrait = false)
    {
        if (CurrentState == ePawnState.Death)
            return;

        AttackedZombie = attackZombie;

        if (CurrentShHP > 0)
        {
            CurrentShHP -= damage;
            ShHPBar.Value = CurrentShHP > 0 ? CurrentShHP * SHHPTic : 0;
        }
        else
        {
            currentHP -= damage;
            HPBar.Value = currentHP > 0 ? currentHP * HPTic : 0;
        }

        pushDir = (transform.position - hitPos).normalized;

        if (isCri)
        {
            var color = new Color(0.87f, 0.335f, 0.335f);
            App.Instance.ShowPopMsg(App.Instance.Lang.Unit((long)damage), 70, color, hitPos, UITextMeshShadow.eMoveType.Up, 0.4f, 0.7f);
        }
        else
        {
            App.Instance.ShowPopMsg(App.Instance.Lang.Unit((long)damage), 50, Color.white, hitPos, UITextMeshShadow.eMoveType.Up, 0.4f, 0.9f);
        }

        App.Instance.BattleDmgFX.PopBattleObj(hitPos);

        if (currentHP > 0)
        {
            SetCurrentState(ePawnState.Getaway);
            Animator.SetTrigger("Damage");
        }
        else
        {
            SetCurrentState(ePawnState.Death);
        }
    }

    /// <summary>
    /// Kills the monster at once, past its shield and any HP floor.
    /// </summary>
    public void InstantDeath(bool isTrait)
    {
        if (CurrentState == ePawnState.Death)
            return;

        currentHP = 0;
        HPBar.Value = 0;
        SetCurrentState(ePawnState.Death);
    }

    /// <summary>
    /// One tick of an infection: a trait hit at the monster itself, so it is not pushed anywhere.
    /// </summary>
    public void InfectionDotDamage(float damage)
    {
        SetDamage(damage, false, transform.position, null, true);
    }

    /// <summary>
    /// Throws the zombie away from the monster with the given force; it slows down, and the next
    /// wall it meets stops it.
    /// </summary>
    public void PushZombieToWall(Zombie zombie, bool noDamage, float power)
    {
        Vector2 awayDir = (zombie.transform.position - transform.position).normalized;
        zombie.PushSlowZombie(awayDir * power, 5, noDamage);
    }

    public void RedhoodPushZombieToWall(Zombie zombie)
    {
        PushZombieToWall(zombie, false, 25f);
    }
}
