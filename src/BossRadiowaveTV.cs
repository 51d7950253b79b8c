/*
 * Defines a boss that cannot be brought below 30% of its max HP and runs field-wide actions. These
 * include electric towers through ElectricTowerMaker, shocking, pushing or slowing every zombie,
 * and summoning a monster that BossTransformHelper records as the transform target. setBossInfo
 * must run first, because it creates the tower maker and helper, caches the effect and sound
 * system and builds four phases from 0.999 to 0.30. IsActiveWholeElectric changes how hits are
 * handled: while it is true, damage still lands, but the boss skips Getaway and the Damage
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossRadiowaveTV : Monster
{
	ElectricTowerMaker towerMaker;
	BossTransformHelper bossTransformHelper;
	FXDestroySelf electricToWholeZombieFX;
	SoundSystem soundSystem;

	#region BossInfoMath
	public BossBasicPhaseManager PhaseMgr { get; private set; }
	/// <summary>
	/// While true, SetDamage returns before the Getaway switch and the Damage trigger.
	/// </summary>
	public bool IsActiveWholeElectric { get; set; }
	#endregion

	protected override void createMonsterStates()
	{
		List<ePawnState> stateList = new List<ePawnState>
		{
			ePawnState.Spawn,
			ePawnState.Move,
			ePawnState.Idle,
			ePawnState.Getaway,
			ePawnState.Death
		};

		foreach (ePawnState startState in stateList)
		{
			StateList.Add(startState, createBossState(startState));
		}
	}

	protected override void setHpBarPosition()
	{
	}

	protected override void setBossInfo()
	{
		PhaseMgr = new BossBasicPhaseManager(new BossBasicPhase[]{
			new BossBasicPhase(0.999f),
			new BossBasicPhase(0.70f),
			new BossBasicPhase(0.50f),
			new BossBasicPhase(0.30f),
		});

		towerMaker = new ElectricTowerMaker(this);
		bossTransformHelper = new BossTransformHelper();
		CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
		electricToWholeZombieFX = App.Instance.FXElements.BossElectricWholeZombieFX;
		soundSystem = App.Instance.Sound;

		IsActiveWholeElectric = false;
	}

    public override void bossStageAlertFinish()
    {
        StateDuration = 0.33f;
        SetCurrentState(ePawnState.Idle);
    }

    public override void SetDamage(float damage, bool isCri, Vector3 hitPos, Zombie attackZombie = null, bool isTrait = false)
    {
        if (CurrentState == ePawnState.Death)
            return;

        AttackedZombie = attackZombie;

        // HP is clamped at 30% of max. With maxHP 1000, a hit that takes 350 to 200 is raised back
        // to 300, so HP stays positive while maxHP is positive, and this method never switches to
        // Death.
        currentHP -= damage;
		if (currentHP <= maxHP * 0.30f)
			currentHP = maxHP * 0.30f;

        // HPTic scales HP to the bar's value; the zero branch only applies when HP is not
        // positive.
        HPBar.Value = (currentHP > 0) ? currentHP * HPTic : 0.0f;

		// pushDir points from the hit toward the boss; a hit exactly at the boss's position yields
		// a zero vector.
		pushDir = (transform.position - hitPos).normalized;

        if (isCri)
        {
            var popColor = new Color(0.87f, 0.335f, 0.335f);
            // Critical hits pop a larger red number than normal hits; the damage is cast to long
            // for display, so fractions are dropped.
            App.Instance.ShowPopMsg(App.Instance.Lang.Unit((long)damage), 70, popColor, hitPos, UITextMeshShadow.eMoveType.Up, 0.85f, 0.6f);
        }
        else
        {
            App.Instance.ShowPopMsg(App.Instance.Lang.Unit((long)damage), 50, Color.white, hitPos, UITextMeshShadow.eMoveType.Up, 0.7f, 0.8f);
        }

        App.Instance.BattleDmgFX.PopBattleObj(hitPos);

        // Because of the clamp above, this branch is taken on every hit while maxHP is positive.
        if (currentHP > 0)
        {
			if (IsActiveWholeElectric)
				return;

			SetCurrentState(ePawnState.Getaway);
			Animator.SetTrigger("Damage");
        }
    }

	private FSMState createBossState(ePawnState state)
	{
		FSMState newState = null;
		switch (state)
		{
			case ePawnState.Spawn:
				newState = new MonsterStateSpawn(this, eMonsterSpawnType.BossRadiowaveTV);
				break;

			case ePawnState.Move:
				newState = new MonsterStateMove(this, eMonsterMoveType.NoMove);
				break;

			case ePawnState.Idle:
				newState = new MonsterStateIdle(this, eMonsterIdleType.BossRadiowaveTV);
				break;

			case ePawnState.Getaway:
				newState = new MonsterStateGetaway(this, eMonsterGetawayType.BossRadiowaveTV);
				break;

			case ePawnState.Death:
				newState = new MonsterStateDeath(this);
				break;

			default:
				break;
		}

		return newState;
	}

	public Monster CreateRadiowaveSuperStar()
	{
		var newMonster = CommonResources
							.CreateSummonsMonster(3061, transform.parent);
		newMonster.InitializeState(ePawnState.Spawn);
		CommonResources.CurrentMonsters.Add(newMonster);
		// Records the summon in bossTransformHelper, the same helper TransformToRadiowaveSuperStar
		// later calls with this boss.
		bossTransformHelper.SetTargetBoss(newMonster);

		return newMonster;
	}

	public void CreateElectricTower()
	{
		towerMaker.StartMakeTower();
	}

	public void SetZombieElectricState()
	{
		// Only fires the Damage trigger on each zombie on the field; HP and state are not changed
		// here.
		var zombieOnFieldList = CommonResources.GetZombieOnBattleField();
		for (int i = 0; i < zombieOnFieldList.Count; i++)
		{
			var zombie = zombieOnFieldList[i];
			zombie.Animator.SetTrigger("Damage");
		}
	}

	/// <summary>
	/// Coroutine: every Idle or Move zombie loses one attack count and dies instantly at zero or
	/// below, all on the first step; the one-second wait only delays completion.
	/// </summary>
	public IEnumerator AttackWholeZomibe()
	{
		var zombies = CommonResources.CurrentZombie;
		foreach (var zombie in zombies)
		{
			if (zombie.CurrentState == ePawnState.Idle ||
				zombie.CurrentState == ePawnState.Move)
			{
				zombie.decreaseAttackCount();
				if (zombie.RemainAttCount <= 0)
					zombie.InstantDeath();
			}
		}

		yield return new WaitForSeconds(1.0f);
	}

	public void PushWholeZombiesToBottomWall()
	{
		var zombieOnFieldList = CommonResources.GetZombieOnBattleField();
		foreach (var zombieOnField in zombieOnFieldList)
		{
			// A downward push of 30 carries zombies to the bottom edge.
			zombieOnField.pushZombieToScreenBottom(Vector3.down * 30);
		}
	}

	public void SetZombieMoveSpeed(float speed)
	{
		// Applies to every entry in CurrentZombie, not only the zombies returned by
		// GetZombieOnBattleField.
		var zombies = CommonResources.CurrentZombie;
		foreach (var zombie in zombies)
		{
			zombie.MoveSpeed = speed;
		}
	}

	public void ForceDestroyTowers()
	{
		towerMaker.ForceDestroyTowers();
	}

	public void TransformToRadiowaveSuperStar()
	{
		bossTransformHelper.TransformBoss(this);
	}

	#region FXMethod
	/// <summary>
	/// Returns the spawned instance so the caller can keep or remove it.
	/// </summary>
	public GameObject PlayWholeElectricFX(Vector3 targetFxPos)
	{
		return PlayFx(electricToWholeZombieFX, targetFxPos);
	}

	public void PlayElectricToZombieFx(Vector3 targetFxPos)
	{
		// Uses the shared battle hit effect at the given position rather than a dedicated prefab.
		App.Instance.BattleDmgFX.PopBattleObj(targetFxPos);
	}

	private GameObject PlayFx(FXDestroySelf targetFX, Vector3 targetFxPos)
	{
		var tempPopFx = GameObject.Instantiate(targetFX.gameObject);

		tempPopFx.transform.position = targetFxPos;
		var destroySelfComp = tempPopFx.GetComponent<FXDestroySelf>();
		destroySelfComp.Play();

		return tempPopFx;
	}

	public void PlayWholeElctricSoundFX()
    {
		soundSystem.Fx.Play(eSFXType.Battle, "Battle_Boss_ElectricToWholeZombie");
    }
    #endregion
}
