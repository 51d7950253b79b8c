/*
 * Defines a boss monster that builds its five pawn states once through createBossState and sets up
 * three summon phases at 0.9, 0.6 and 0.3 in setBossInfo. The private MIC is handed only to the
 * Death state, and OnBossDeath is subscribed once to the matching broadcaster. On the boss's
 * death, OnBossDeath sends every non-boss monster in CommonResources.CurrentMonsters into Death.
 * CreateSummonsMonster reads the summon count from the active phase. PlayFX is the shared helper
 * that instantiates an effect prefab and starts its FXDestroySelf.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossPhantomShip : Monster
{
	#region BossInfoMath
	public BossBasicPhaseManager PhaseManager { get; private set; }
	#endregion
	/// <summary>
	/// The MIC stays private and goes only to the Death state built in createBossState, while
	/// outside code can reach just its Broadcaster through OnEnterDeathState.
	/// </summary>
	private Broadcaster.MIC onEnterDeathStateMIC = new Broadcaster.MIC();
	public Broadcaster OnEnterDeathState { get { return onEnterDeathStateMIC.Broadcaster; } }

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
			// Each listed state is mapped to the instance createBossState builds for it; a state
			// missing from that switch would be stored as null.
			StateList.Add(startState, createBossState(startState));
		}
	}

	protected override void setHpBarPosition()
	{
		HPBar.transform.localPosition = new Vector3(0, -1.8f, 0);
	}

	protected override void setBossInfo()
	{
		PhaseManager = new BossBasicPhaseManager(new BossBasicPhase[]
		{
			new BossSummonsPhase(0.9f, 3),
			new BossSummonsPhase(0.6f, 5),
			new BossSummonsPhase(0.3f, 7)
		});

		// This writes a shared value in CommonResources rather than one held by this boss, so
		// every reader of bossAttackOrder sees Free.
		CommonResources.bossAttackOrder.AttackOrder = BossStageAttackOrder.eAttackOrder.Free;

		// OnBossDeath is bound to the same broadcaster whose MIC goes to the Death state, so
		// clearing the summons is tied to this boss's death.
		OnEnterDeathState.SubscribeOnce(OnBossDeath);
	}

	public override void bossStageAlertFinish()
	{
		// StateDuration is set before the switch so the Idle state entered next starts with 0.33.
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
				newState = new MonsterStateDeath(this, eMonsterDeathType.BossPhantomShip, onEnterDeathStateMIC);
				break;

			case ePawnState.Spawn:
				newState = new MonsterStateSpawn(this, eMonsterSpawnType.BossPhantomShip);
				break;

			case ePawnState.Move:
				newState = new MonsterStateMove(this, eMonsterMoveType.NoMove);
				break;

			case ePawnState.Getaway:
				newState = new MonsterStateGetaway(this, eMonsterGetawayType.BossPhantomShip);
				break;

			default:
				break;
		}

		return newState;
	}

	public void CreateSummonsMonster()
	{
		// The cast holds because every phase passed in setBossInfo is a BossSummonsPhase; the loop
		// makes one summon per unit of SummonsMonsterNum.
		var num = ((BossSummonsPhase)PhaseManager.ActivePhase).SummonsMonsterNum;
		for (int i = 0; i < num; i++)
		{
			PlaySummonsMonsterFX(transform.position);

			// Each summon is created under the boss's parent, placed on the boss and started in
			// Spawn, then added to CurrentMonsters so OnBossDeath can find it later.
			var newMonster = CommonResources.CreateSummonsMonster(3031, transform.parent);
			newMonster.transform.position = transform.position;
			newMonster.InitializeState(ePawnState.Spawn);
			CommonResources.CurrentMonsters.Add(newMonster);
		}
	}

	public void PushWholeZombieToBottom()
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

	public void OnBossDeath()
	{
		// Walking backwards means that if a state change removes the current entry from
		// CurrentMonsters, the lower indices still get visited.
		for (int i = CommonResources.CurrentMonsters.Count - 1; i >= 0; i--)
		{
			var monster = CommonResources.CurrentMonsters[i];
			// Boss IDs, this boss included, are skipped, and monsters already in Death are left
			// alone so none re-enters that state.
			if (CommonResources.IsBossID(monster.MonsterID))
			{
				continue;
			}
			else
			{
				if (monster.CurrentState != ePawnState.Death)
					monster.SetCurrentState(ePawnState.Death);
			}
		}
	}

	#region FXMethod
	public void PlayPushFX(Vector3 targetPos)
	{
		var fxObj = App.Instance.FXElements.BossPhantomShipPushToZombieFX;
		PlayFX(fxObj.gameObject, targetPos);
	}

	public void PlaySummonsMonsterFX(Vector3 effectPos)
	{
		var fxObj = App.Instance.FXElements.BossSummonsMonsterFX;
		PlayFX(fxObj.gameObject, effectPos);
	}

	private GameObject PlayFX(GameObject fxObj, Vector3 targetPos)
	{
		// Each call makes a new copy of the prefab, which needs an FXDestroySelf; without one,
		// GetComponent returns null and Play fails.
		GameObject tempPopFx = GameObject.Instantiate(fxObj);

		tempPopFx.transform.position = targetPos;
		var destroySelfComp = tempPopFx.GetComponent<FXDestroySelf>();
		destroySelfComp.Play();

		return tempPopFx;
	}
	#endregion
}
