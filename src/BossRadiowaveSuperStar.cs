/*
 * Defines a boss whose setBossInfo only sets the shared attack order to Free, with no phases. Its
 * five pawn states are built once through createBossState and use the BossRadiowaveSuperStar
 * spawn, idle and getaway types and a Normal move type.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossRadiowaveSuperStar : Monster
{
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
	/// This override has no body, so the HP bar is not repositioned.
	/// </summary>
	protected override void setHpBarPosition()
	{
	}

	protected override void setBossInfo()
	{
		CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;
	}

	private FSMState createBossState(ePawnState state)
	{
		FSMState newState = null;
		switch (state)
		{
			case ePawnState.Spawn:
				newState = new MonsterStateSpawn(this, eMonsterSpawnType.BossRadiowaveSuperStar);
				break;

			case ePawnState.Move:
				newState = new MonsterStateMove(this, eMonsterMoveType.Normal);
				break;

			case ePawnState.Idle:
				newState = new MonsterStateIdle(this, eMonsterIdleType.BossRadiowaveSuperStar);
				break;

			case ePawnState.Getaway:
				newState = new MonsterStateGetaway(this, eMonsterGetawayType.BossRadiowaveSuperStar);
				break;

			case ePawnState.Death:
				newState = new MonsterStateDeath(this);
				break;

			default:
				break;
		}

		return newState;
	}
}
