/*
 * Defines a boss with two phases at 0.50 and 0.05 and a shield pool that absorbs hits before HP
 * does. Each hit it survives picks Getaway, Idle or Move at random. IncreasedHurtCount grows with
 * every surviving hit and slowly widens the chance of Move until a Move resets it. While
 * IsActiveMagic is set, the random choice is skipped and only the Damage animation plays.
 * PushWholeZombiesToWall pushes each idle or moving zombie through RedhoodPushZombieToWall, and
 * playFx is the shared effect spawner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossRedHood : Monster
{
	#region BossInfoMath
	/// <summary>
	/// Counts hits survived since the last Move; each one adds 0.001 to the Move chance in
	/// SetDamage.
	/// </summary>
	public int IncreasedHurtCount;
	public BossBasicPhaseManager PhaseManager { get; private set; }
	public bool IsActiveMagic { get; set; }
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
		PhaseManager = new BossBasicPhaseManager(new BossBasicPhase[]
		{
			new BossBasicPhase(0.50f),
			new BossBasicPhase(0.05f),
		});

		IsActiveMagic = false;
		IncreasedHurtCount = 0;
		CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
	}

	public override void bossStageAlertFinish()
	{
		StateDuration = 1.0f;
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
				newState = new MonsterStateSpawn(this, eMonsterSpawnType.BossRedHood);
				break;

			case ePawnState.Move:
				newState = new MonsterStateMove(this, eMonsterMoveType.BossRedHood);
				break;

			case ePawnState.Getaway:
				newState = new MonsterStateGetaway(this, eMonsterGetawayType.BossRedHood);
				break;

			default:
				break;
		}

		return newState;
	}

	public override void SetDamage(float damage, bool isCri, Vector3 hitPos, Zombie attackZombie = null, bool isTrait = false)
	{
		if (CurrentState == ePawnState.Death)
			return;

		AttackedZombie = attackZombie;

		// While any shield HP remains, the whole hit goes to the shield, even past what is left.
		// With 30 shield HP, a 100 hit leaves the shield at -70 and HP untouched.
		if (CurrentShHP > 0)
		{
			CurrentShHP -= damage;
			ShHPBar.Value       = (CurrentShHP > 0) ? CurrentShHP * SHHPTic : 0.0f;
		}
		else
		{
			currentHP -= damage;
			HPBar.Value = (currentHP > 0) ? currentHP * HPTic : 0.0f;
		}

		pushDir = (transform.position - hitPos).normalized;

		if (isCri)
		{
			var popColor = new Color(0.87f, 0.335f, 0.335f);
			App.Instance.ShowPopMsg(App.Instance.Lang.Unit((long)damage), 70, popColor, hitPos, UITextMeshShadow.eMoveType.Up, 0.4f, 0.7f);
		}
		else
		{
			App.Instance.ShowPopMsg(App.Instance.Lang.Unit((long)damage), 50, Color.white, hitPos, UITextMeshShadow.eMoveType.Up, 0.4f, 0.9f);
		}

		App.Instance.BattleDmgFX.PopBattleObj(hitPos);


		// Hits absorbed by the shield also reach this branch, since currentHP is unchanged and
		// still positive.
		if (currentHP > 0)
		{
			IncreasedHurtCount++;
			if (IsActiveMagic)
			{
				Animator.SetTrigger("Damage");
				return;
			}

			// Random.value lies in [0, 1]. Up to 0.15 gives Getaway, from there to below 0.985
			// minus the bonus gives Idle, and the rest gives Move. After 50 hurts the bonus is
			// 0.05, so values from 0.935 up, about 6.5%, give Move.
			var randomValue = UnityEngine.Random.value;
			float inCreaseValue = 0.0f;
			inCreaseValue += (IncreasedHurtCount * 0.001f);
			if (randomValue <= 0.15f)
			{
				SetCurrentState(ePawnState.Getaway);
				Animator.SetTrigger("Damage");
			}
			else if (randomValue > 0.15f && randomValue < 0.985f - inCreaseValue)
			{
				SetCurrentState(ePawnState.Idle);
			}
			else
			{
				// Resetting drops the Move chance back to about 1.5% for the following hits.
				IncreasedHurtCount = 0;
				SetCurrentState(ePawnState.Move);
			}
		}
		else if (currentHP <= 0)
		{
			// Only HP at or below zero leads to Death; shield damage alone does not.
			SetCurrentState(ePawnState.Death);
		}
	}

	public void PushWholeZombiesToWall()
	{
		foreach (var zombie in CommonResources.CurrentZombie)
		{
			if (zombie.CurrentState == ePawnState.Death)
				continue;

			if (zombie.CurrentState != ePawnState.Idle && zombie.CurrentState != ePawnState.Move)
				continue;

			this.RedhoodPushZombieToWall(zombie);
		}
	}

	#region FX
	public GameObject PlayPushToZombieFx(Vector3 targetFxPos)
	{
		var fxObj = App.Instance.FXElements.BossRedHoodPushToZombieFX;
		// Returns the spawned effect so the caller can hold on to it.
		return playFx(fxObj.gameObject, targetFxPos);
	}

	public void PlayMoveFx(Vector3 targetFxPos)
	{
		var fxObj = App.Instance.FXElements.BossRedHoddMoveFX;
		playFx(fxObj.gameObject, targetFxPos);
	}

	public void PlayInstantDeathFx(Vector3 targetFxPos)
	{
		var fxObj = App.Instance.FXElements.BossInstantDeathFX;
		playFx(fxObj.gameObject, targetFxPos);
	}

	private GameObject playFx(GameObject fxObj, Vector3 targetFxPos)
	{
		GameObject tempFx = GameObject.Instantiate(fxObj);

		tempFx.transform.position = targetFxPos;
		var destroySelfComp = tempFx.GetComponent<FXDestroySelf>();
		destroySelfComp.Play();

		return tempFx;
	}
    #endregion
}
