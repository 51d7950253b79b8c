/*
 * Defines a boss with three phases at 0.8, 0.5 and 0.2, a move type, and a shield whose logical
 * state is kept apart from its visual object. CreateShield instantiates the shield effect as a
 * child and caches its Animator. SetShieldOnState refills shield HP and its bar.
 * UpdateShieldHpState turns the shield off and destroys the object once shield HP is gone, and
 * hides the bar when all phases are finished. CreateSummonsMonster scatters four summons inside
 * random battlefield regions, and PushZombie knocks back the zombie recorded as the last attacker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossSeimei : Monster
{
	#region BossInfoMath
	public BossBasicPhaseManager PhaseMgr { get; private set; }
	public SeimeiMoveType CurrentMoveType { get; set; }
	public SeimeiShieldState CurrentShieldState { get; set; }
	#endregion

	/// <summary>
	/// Set only by CreateShield and cleared by DestroyShield; null whenever no shield is shown.
	/// </summary>
	private GameObject shieldObject;
	private Animator shieldAnimator;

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
		// The shield bar starts hidden; the null check covers a boss set up without one.
		if (ShHPBar != null)
			ShHPBar.gameObject.SetActive(false);
	}

	protected override void setBossInfo()
	{
		PhaseMgr = new BossBasicPhaseManager(new BossBasicPhase[]{
			new BossBasicPhase(0.8f),
			new BossBasicPhase(0.5f),
			new BossBasicPhase(0.2f),
		});

		CurrentMoveType = SeimeiMoveType.Normal;
		CurrentShieldState = SeimeiShieldState.ShieldOff;

		CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
	}

	public override void bossStageAlertFinish()
	{
		StateDuration = 0.33f;
		SetCurrentState(ePawnState.Idle);
	}

	private FSMState createBossState(ePawnState state)
	{
		FSMState newState = null;
		switch (state)
		{
			case ePawnState.Idle:
				newState = new MonsterStateIdle(this);
				break;

			case ePawnState.Death:
				newState = new MonsterStateDeath(this);
				break;

			case ePawnState.Spawn:
				newState = new MonsterStateSpawn(this, eMonsterSpawnType.BossSeimei);
				break;

			case ePawnState.Move:
				newState = new MonsterStateMove(this, eMonsterMoveType.BossSeimei);
				break;

			case ePawnState.Getaway:
				newState = new MonsterStateGetaway(this, eMonsterGetawayType.BossSeimei);
				break;

			default:
				break;
		}

		return newState;
	}

	public void PushZombie()
	{
		// AttackedZombie is set from elsewhere; only a non-null attacker in Idle or Move is
		// pushed.
		if (AttackedZombie != null)
		{
			var attackedZombie = AttackedZombie;
			if (attackedZombie.CurrentState == ePawnState.Idle || attackedZombie.CurrentState == ePawnState.Move)
			{
				Vector3 dir = attackedZombie.transform.position - this.transform.position;

				Vector3 normal = dir.normalized;
				// The push is the unit direction from boss to zombie times 6, so a zombie 3 units
				// straight below gets (0, -6). When both share a position, the direction and the
				// push are zero.
				float power = 6.0f;

				dir = normal * power;
				AttackedZombie.pushZombie(dir);
			}
		}
	}

	public void UpdateShieldHpState()
	{
		// Does nothing while shield HP is above zero; at zero or below it switches the state off
		// and removes the shield object.
		if (CurrentShHP <= 0)
		{
			CurrentShieldState = SeimeiShieldState.ShieldOff;
			DestroyShield();

			if (PhaseMgr.IsFinishWholePhase())
				ShHPBar.gameObject.SetActive(false);
		}
	}

	public void CreateSummonsMonster(List<BattleFieldRegion> battleFieldRegions)
	{
		int num = 4;

		// Reseeds Unity's global random generator from the truncated clock ticks, which affects
		// every other user of UnityEngine.Random.
		UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

		for (int i = 0; i < num; i++)
		{
			var newMonster = CommonResources
								.CreateSummonsMonster(1036, transform.parent);
			newMonster.InitializeState(ePawnState.Idle);

			// The summon prefab must carry a CircleCollider2D; its radius insets the region so the
			// circle fits. For MinX 0, MaxX 4 and radius 0.5, x is drawn from [0.5, 3.5].
			var radius = newMonster.gameObject.GetComponent<CircleCollider2D>().radius;

			// The int overload of Range excludes its maximum, so any list index can come up; an
			// empty list makes the index access fail.
			var regionIdx = UnityEngine.Random.Range(0, battleFieldRegions.Count);
			var region = battleFieldRegions[regionIdx];

			float randomPosX = UnityEngine.Random.Range(region.MinX + radius, region.MaxX - radius);
			float randomPosY = UnityEngine.Random.Range(region.MinY + radius, region.MaxY - radius);
			Vector3 monsterPos = new Vector3(randomPosX, randomPosY);

			newMonster.transform.position = monsterPos;

			PlaySummonMonsterFX(monsterPos);

			CommonResources.CurrentMonsters.Add(newMonster);
		}
	}

	public void CreateShield()
	{
		var fxObj = App.Instance.FXElements.BossShieldFX;
		shieldObject = GameObject.Instantiate(fxObj);
		// Parenting to the boss and placing it on the boss keeps the shield following it; the
		// scale is set back to one.
		shieldObject.transform.parent = transform;
		shieldObject.transform.position = transform.position;
		shieldObject.transform.localScale = Vector3.one;

		// Cached for PlayShieldAnim, which fails if it is called before CreateShield or after
		// DestroyShield clears this field.
		shieldAnimator = shieldObject.GetComponentInChildren<Animator>();
	}

	public void SetShieldOnState()
	{
		CurrentMoveType = SeimeiMoveType.Normal;
		CurrentShieldState = SeimeiShieldState.ShieldOn;
		// Refills shield HP to MaxShHp, syncs the bar to it and also forces the move type back to
		// Normal.
		CurrentShHP = MaxShHp;

		ShHPBar.Value = CurrentShHP * SHHPTic;
	}

	public void PlayShieldAnim()
	{
		shieldAnimator.SetTrigger("Damage");
	}

	public void DestroyShield()
	{
		// Clearing both references after Destroy stops later code from reaching the destroyed
		// object through these fields.
		GameObject.Destroy(shieldObject);
		shieldObject = null;
		shieldAnimator = null;
	}

	#region FXMethod
	public void PlayShieldFX(Vector3 targetFxPos)
	{
		var fxObj = App.Instance.FXElements.BossShieldFX;
	}

	public void PlayWarpFX(Vector3 targetFxPos)
	{
		var fxObj = App.Instance.FXElements.BossWarpFX;
		playFx(fxObj, targetFxPos);
	}

	public void PlaySummonMonsterFX(Vector3 targetFxPos)
	{
		var fxObj = App.Instance.FXElements.BossSummonsMonsterFX;
		playFx(fxObj, targetFxPos);
	}

	private void playFx(FXDestroySelf fx, Vector3 targetFxPos)
	{
		GameObject tempFx = GameObject.Instantiate(fx.gameObject);

		tempFx.transform.position = targetFxPos;
		var destroySelfComp = tempFx.GetComponent<FXDestroySelf>();
		destroySelfComp.Play();
	}

	public void PlayShieldSoundFX()
	{
		App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_ShiledOn");
	}

	public void PlayWarpSoundFX()
	{
		App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Boss_Warp");
	}

	public void PlaySummonMonsterSoundFX()
	{
		App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Monster_Summons_Spawn");
	}
	#endregion
}
