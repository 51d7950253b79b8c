/*
 * Defines a boss that leaves and returns to the field. SetMoveOutsideInfo plays a sound, disables
 * its circle collider and marks it invisibling. SetMoveInsideInfo plays smoke and sound, summons
 * six monsters with an effect on each, then restores visibility and the collider. setBossInfo must
 * run before these, since it caches the collider and sound system they use and builds five phases
 * from 0.9 down to 0.1. The pawn states are built once through createBossState, and playFx spawns
 * and starts an effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossPrince : Monster
{
	#region BossInfoMath
	/// <summary>
	/// None while visible, invisibling after SetMoveOutsideInfo; the public setter lets other code
	/// change it too.
	/// </summary>
	public PrinceVisibility CurVisibility { get; set; }

	public BossBasicPhaseManager PhaseMgr { get; private set; }
	#endregion

	private CircleCollider2D princeCollider;
	private SoundSystem soundSystem;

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

	/// <summary>
	/// This override has no body, so this boss does not reposition its HP bar.
	/// </summary>
	protected override void setHpBarPosition()
	{
	}

	protected override void setBossInfo()
	{
		PhaseMgr = new BossBasicPhaseManager(new BossBasicPhase[]
		{
			new BossBasicPhase(0.90f),
			new BossBasicPhase(0.7f),
			new BossBasicPhase(0.5f),
			new BossBasicPhase(0.3f),
			new BossBasicPhase(0.1f),
		});

		CurVisibility = PrinceVisibility.None;
		soundSystem = App.Instance.Sound;

		CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;

		// Cached for SetEnableCollider, which would hit a null field if called before this runs.
		princeCollider = this.gameObject.GetComponent<CircleCollider2D>();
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
				newState = new MonsterStateSpawn(this, eMonsterSpawnType.BossPrince);
				break;

			case ePawnState.Move:
				newState = new MonsterStateMove(this, eMonsterMoveType.BossPrince);
				break;

			case ePawnState.Getaway:
				newState = new MonsterStateGetaway(this, eMonsterGetawayType.BossPrince);
				break;

			default:
				break;
		}

		return newState;
	}

	public void SetMoveOutsideInfo()
	{
		PlayMoveOutsideSoundFX();
		// With the collider disabled, no 2D physics contacts or queries reach the prince while it
		// is away.
		SetEnableCollider(false);
		CurVisibility = PrinceVisibility.invisibling;
	}

	public void SetMoveInsideInfo()
	{
		PlaySmokeFX(transform.position);
		PlayMoveInsideSoundFX();

		// Summons are made before the collider comes back, with PlaySummonsMonsterFX passed as the
		// callback so each one gets an effect at its own position.
		CreateSummonsMonster(PlaySummonsMonsterFX);

		CurVisibility = PrinceVisibility.None;
		SetEnableCollider(true);
	}

	public void CreateSummonsMonster(Action<Monster> completeSummonsMonster = null)
	{
		int num = 6;

		// Reseeds Unity's global random generator from the clock ticks truncated to int, which
		// also changes the sequence for every other user of UnityEngine.Random.
		UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

		for (int i = 0; i < num; i++)
		{
			var newMonster = CommonResources
								.CreateSummonsMonster(1041, transform.parent);
			newMonster.InitializeState(ePawnState.Idle);

			float minXRandomPos = -0.8f;
			float maxXRandomPos = 0.8f;
			// Summons land below the prince: dir is (x, -1) with x in [-0.8, 0.8], scaled by a
			// distance in [2, 3]. For x = 0.5 and distance 2.0 the offset is (1.0, -2.0).
			float randomPosX = UnityEngine.Random.Range(minXRandomPos, maxXRandomPos);

			float minRandomDis = 2.0f;
			float maxRandomDis = 3.0f;
			float distance = UnityEngine.Random.Range(minRandomDis, maxRandomDis);

			Vector3 dir = new Vector3(randomPosX, -1.0f);
			newMonster.transform.position = transform.position + (dir * distance);

			CommonResources.CurrentMonsters.Add(newMonster);

			// The callback runs after the summon is registered; if it is null, summons appear
			// without effects.
			if (completeSummonsMonster != null)
			{
				completeSummonsMonster(newMonster);
			}
		}

		
	}

	#region FX
	public void PlaySummonsMonsterFX(Monster targetMonster)
	{
		var fxObj = App.Instance.FXElements.BossSummonsMonsterFX;
		playFx(fxObj, targetMonster.transform.position);
	}

	public void PlaySmokeFX(Vector3 targetFxPos)
	{
		var fxObj = App.Instance.FXElements.BossSmokeFX;
		playFx(fxObj, targetFxPos);
	}

	public void PlayTrampleSoundFX()
	{
		soundSystem.Fx.Play(eSFXType.Battle, "Battle_Boss_Trample");
	}

	public void PlayMoveOutsideSoundFX()
	{
		soundSystem.Fx.Play(eSFXType.Battle, "Battle_Boss_PrinceMoveOutside");
	}

	public void PlayMoveInsideSoundFX()
	{
		soundSystem.Fx.Play(eSFXType.Battle, "Battle_Boss_PrinceMoveInside");
	}
	#endregion

	#region Func
	public void SetEnableCollider(bool isEnable)
	{
		// princeCollider stays null until setBossInfo has run.
		princeCollider.enabled = isEnable;
	}

	private void playFx(FXDestroySelf fx, Vector3 targetFxPos)
	{
		// Every call instantiates a fresh copy and starts it; the copy is not returned to the
		// caller.
		GameObject tempFx = GameObject.Instantiate(fx.gameObject);

		tempFx.transform.position = targetFxPos;
		var destroySelfComp = tempFx.GetComponent<FXDestroySelf>();
		destroySelfComp.Play();
	}
	#endregion
}
