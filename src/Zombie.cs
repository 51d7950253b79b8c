/*
 * Drives one zombie unit in two scenes: in the lobby it can be picked, dragged, lock-toggled and
 * dropped for compositing; in battle it is launched, hits monsters on collision, and dies when its
 * remaining attack count runs out. SetZombieStatus must run first; it sets stats and builds the
 * scene's state objects and effect children, and SetZombieFirmUpStatus then scales the battle
 * stats. Collisions route through AttackByCollisionEnter, which fires the trait hit effect and
 * then AttackMonster, and finally the current state's own handler. Pushes, freezes and trait
 * effects run as coroutines that share remainAttCount, Rb and the current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UniRx;


// =========================================================================================== //
// Zombie Pawn
/// <summary>
/// Zombie.
/// </summary>
public class Zombie : Pawn
{
	/// <summary>
	/// True between a freeze and its completion handler; while set, AttackByCollisionEnter ignores
	/// monster hits.
	/// </summary>
	private bool							isFreeze;
	/// <summary>
	/// Seconds counted by corUpdateFreezeTime toward the one-second freeze.
	/// </summary>
	private float							freezeElapsedTime;
	/// <summary>
	/// Subscription to the freeze coroutine; disposing it ends the freeze early without running the
	/// restore handler.
	/// </summary>
	private IDisposable						canceler;
	/// <summary>
	/// The running push coroutine, kept so that a new pushZombie or PushSlowZombie stops it before
	/// starting its own.
	/// </summary>
	private IEnumerator						pushRoutine;
	public bool IsFreeze{get{return isFreeze;}}


	/// <summary>
	/// Unless noDamage is set, each push costs one attack, so a zombie pushed at 1 remaining goes
	/// to 0 and dies when the push settles.
	/// </summary>
	public void pushZombie(Vector2 velocity, bool noDamage = false)
	{
		if(noDamage == false){
			decreaseAttackCount();
		}

		if(pushRoutine != null){
			StopCoroutine(pushRoutine);
		}
		pushRoutine = corPushZombie(velocity);
		StartCoroutine(pushRoutine);
	}

	IEnumerator corPushZombie(Vector2 velocity)
	{
		float breakSum		= 0.0f;
		float breakForce	= 1.1f;

		// The braking factor grows by 1.1 each frame, so the slowdown speeds up over time: at 60
		// fps frame 1 removes about 1.8% of speed, and frame 10 (breakSum 11) about 18%.
		Rb.velocity = velocity;

		while(Rb.velocity.magnitude >= 0.1f){
			if(CurrentState == ePawnState.Death){
				yield break;
			}

			breakSum += breakForce;
			Rb.velocity -= Rb.velocity * Time.deltaTime * breakSum;
			yield return null;
		}
		// Zeroing the velocity ends the residual drift below the 0.1 cutoff.
		Rb.velocity = Vector2.zero;

		if(CurrentState == ePawnState.Death){
			yield break;
		}

		// Death is deferred until the zombie stops, so a push that used up the last attack plays
		// out the slide first.
		if(remainAttCount <= 0){
			SetCurrentState(ePawnState.Death);
		}
	}

	/// <summary>
	/// One-shot wall reaction: OnCollisionEnter2D invokes it on a Wall hit and then resets it to an
	/// empty delegate.
	/// </summary>
	public Action				OnCollisionWall		= delegate{};
	public void PushSlowZombie(Vector2 velocity, float breakForce = 5, bool noDamage = false)
	{
		if(noDamage == false){
			decreaseAttackCount();
		}
		

		if(pushRoutine != null){
			StopCoroutine(pushRoutine);
		}

		// On the next wall hit the slide is cut to a tenth of its speed, so a slow push does not
		// carry on after striking a wall.
		OnCollisionWall = delegate{
			Rb.velocity *= 0.1f;
		};


		pushRoutine = corPushSlowZombie(velocity, breakForce);
		StartCoroutine(pushRoutine);
	}
	/// <summary>
	/// Same braking loop as corPushZombie, but with a caller-chosen breakForce (5 by default), so
	/// it stops much sooner.
	/// </summary>
	IEnumerator corPushSlowZombie(Vector2 velocity, float _breakForce)
	{
		float breakSum		= 0.0f;
		float breakForce	= _breakForce;

		Rb.velocity = velocity;

		while(Rb.velocity.magnitude >= 0.1f){
			if(CurrentState == ePawnState.Death){
				yield break;
			}

			breakSum += breakForce;
			Rb.velocity -= Rb.velocity * Time.deltaTime * breakSum;
			yield return null;
		}
		Rb.velocity = Vector2.zero;

		if(CurrentState == ePawnState.Death){
			yield break;
		}

		if(remainAttCount <= 0){
			SetCurrentState(ePawnState.Death);
		}
	}

	/// <summary>
	/// Deals no damage, and the routine is not kept in pushRoutine, so later pushes do not stop it.
	/// </summary>
	public void pushZombieToScreenBottom(Vector2 velocity)
	{
		StartCoroutine(corPushZombieScreenBottom(velocity));
	}
	IEnumerator corPushZombieScreenBottom(Vector2 velocity)
	{
		float breakSum		= 0.0f;
		float breakForce	= 1.1f;

		Rb.velocity = velocity;

		while(Rb.velocity.magnitude >= 0.1f){
			if(CurrentState == ePawnState.Death){
				yield break;
			}

			breakSum += breakForce;
			Rb.velocity -= Rb.velocity * Time.deltaTime * breakSum;
			yield return null;
		}
		Rb.velocity = Vector2.zero;

		if(CurrentState == ePawnState.Death){
			yield break;
		}

		if(remainAttCount <= 0){
			SetCurrentState(ePawnState.Death);
		}
	}

	/// <summary>
	/// Sets the count to zero and enters Death at once, with no slide or freeze delay.
	/// </summary>
	public void InstantDeath()
	{
		remainAttCount	= 0;
		if(remainAttCount == 0){
			SetCurrentState(ePawnState.Death);
		}
	}

	public void decreaseAttackCount()
	{
		// There is no floor here, so several pushes can drive the count below zero; the checks
		// elsewhere use <= 0.
		remainAttCount	-= 1;
		AttackCountIcon.Attacked();
	}

	/// <summary>
	/// Needs an Idle state in StateList, which createZombieStates registers only for the Battle
	/// scene.
	/// </summary>
	public void freeze()
	{
		// A freeze while frozen starts the running one's second again and keeps its backups.
		if(isFreeze){
			freezeElapsedTime		= 0f;
			return;
		}

		isFreeze					= true;
		SetCurrentState(ePawnState.Idle);

		ZombieStateIdle idleState	= StateList[ePawnState.Idle] as ZombieStateIdle;
		// Saved values are restored when the freeze coroutine completes.
		float backUpIdleTime		= idleState.IdleTime;
		float backUpMoveSpeed		= MoveSpeed;
		float backUpAnimatorSpeed	= Animator.speed;

		// Idle is held for 1.5 s, longer than the one-second freeze, and movement and animation
		// are zeroed.
		idleState.IdleTime			= 1.5f;
		MoveSpeed					= 0f;
		Animator.speed				= 0f;

		// Subscribe's handler runs when the coroutine ends normally; the early exit in
		// corUpdateFreezeTime disposes the subscription first, so restores are then skipped.
		canceler = Observable.FromCoroutine(corUpdateFreezeTime, false).Subscribe(_ => {
			freezeElapsedTime		= 0f;
			idleState.IdleTime		= backUpIdleTime;
			MoveSpeed				= backUpMoveSpeed;
			Animator.speed			= backUpAnimatorSpeed;
			isFreeze				= false;

			// A count used up during the freeze is settled here, once the zombie is restored.
			if(remainAttCount <= 0 && CurrentState != ePawnState.Death){
				SetCurrentState(ePawnState.Death);
			}
		});
	}

	IEnumerator corUpdateFreezeTime()
	{
		// freezeElapsedTime is reset in the completion handler and by a freeze while frozen; the
		// freeze lasts about one second of game time.
		while(freezeElapsedTime < 1.0f){
			freezeElapsedTime += Time.deltaTime;

			// Leaving as soon as the zombie is out of attacks or dead keeps the freeze from
			// overriding the Death state.
			if(remainAttCount <= 0 || CurrentState == ePawnState.Death){
				if(canceler != null){
					canceler.Dispose();
				}
				yield break;
			}

			yield return null;
		}
		yield break;
	}

	public int									ZombieID{get;set;}
	public int									TypeLevel{get;set;}
	public ZombieLobbyData						LobbyData{get;set;}
	public int[]								SpawnCoord{get;set;}
	public Rigidbody2D							Rb{get;set;}

	/// <summary>
	/// Gates all lobby mouse handlers; SetZombieStatus enables it for the lobby and SetIconMode
	/// turns it off.
	/// </summary>
	public bool									LobbyTouchEnable{get;set;}	//terminate mouse event during splash, compose, sacrifice

	Broadcaster.MIC					onFinishDeadTypeTraitMIC	= new Broadcaster.MIC();
	public Broadcaster				OnFinishDeadTypeTrait{get{return onFinishDeadTypeTraitMIC.Broadcaster;}}

	public FXDeactiveSelf		LaunchRocket{get;set;}
	public FXDeactiveSelf		LaunchDeriveRocket{get;set;}
	public GameObject			LockObj{get;set;}
	public FXDeactiveSelf		LockFX{get;set;}
	public FXDeactiveSelf		UnLockFX{get;set;}

	// effect
	public ZombieTraitAffect	TraitFX{get;set;}
	public UITextMeshShadow		ZombieInfoText{get;set;}
	public UIAttackCount		AttackCountIcon{get;set;}

	public eTraitType			TraitType{get; private set;}
	public float				TraitFactor{get; private set;}
	public Action<Vector2>		TraitHitAffect{get; private set;}
	public Action				TraitDeathAffect{get; private set;}
	public bool					HasTraitDeathAffect{get; private set;}
	public CircleCollider2D		ZomCollider{get; private set;}
	public int					RemainAttCount{get{return remainAttCount;}}
	/// <summary>
	/// Per-monster contact timer, used by OnCollisionStay2D to repeat hits on a monster that stays
	/// in contact.
	/// </summary>
	Dictionary<GameObject, float> contactTime = new Dictionary<GameObject, float>();

	float						CriticalChance;			//critical
	float						CriticalRatio;			//critical
	float						traitAtkPower;			//trait
	float						traitMoveSpeed;			//trait
	int							traitAtkCount;			//trait
	float						traitCriChance;			//trait
	float						traitCriRatio;			//trait

	Vector3						lastPos;
	Vector3						firstTouchPos				= Vector3.zero;
	Vector3						firstTouchZombiePos			= Vector3.zero;
	int							remainAttCount;
	bool						isDrag						= false;
	float						touchTime					= 0.0f;
	/// <summary>
	/// World units per screen pixel, set in Awake; it turns the mouse drag delta into a position
	/// offset.
	/// </summary>
	float						screenWorldRate				= 1;

	bool						firstTouched				= false;
	float						dragedDist					= 0.0f;
	/// <summary>
	/// Drag distance in pixels before a press becomes a drag; Initialize sets it from the screen
	/// DPI.
	/// </summary>
	float						lockDragThreshold			= 25;

	string						attackSoundName;


	// =========================================================================================== //
	private void Awake()
	{	
		// Example: 1920x1080 with orthographic size 5 gives a world width of 2 × 5 × 1.778 ≈
		// 17.78, so one pixel is about 0.00926 world units.
		float aspectRatio			= (float)Screen.width / (float)Screen.height;
		float cameraHeight			= App.Instance.MainCamera.orthographicSize;
		float cameraWidth			= cameraHeight * aspectRatio;
		float widthInWorldSpace		= cameraWidth * 2f;

		screenWorldRate				= widthInWorldSpace / Screen.width;
	}

	protected override void Initialize()
	{
		base.Initialize();

		ZomCollider				= GetComponent<CircleCollider2D>();
		// boundRange takes the radius here, before the lobby branch of SetZombieStatus enlarges
		// the collider, so IsInBoundSize uses the unenlarged size.
		boundRange				= ZomCollider.radius;

		// The zombie stays hidden until Launch activates it.
		this.gameObject.SetActive(false);

		Rb				= GetComponent<Rigidbody2D>();
		// Example: at 326 DPI the threshold is about 48.9 pixels.
		lockDragThreshold	= PhoneInfo.DPI * 0.15f;
	}

	/// <summary>
	/// Calls Initialize itself, so this is the single entry point for setting up a zombie.
	/// </summary>
	public void SetZombieStatus(ZombieStatus info, eScene scene)
	{
		Initialize();
		ZomCollider.enabled	= false;

		currentScene		= scene;

		ZombieID			= info.ID;

		if(currentScene == eScene.Lobby){
			LobbyData		= info.LobbyData;
		}
		TypeLevel			= info.Level;
		moveSpeed			= info.MoveSpeed;
		attackPower			= info.AttackPower;
		attackCount			= info.AttackCount;
		TraitType			= info.TraitType;
		TraitFactor			= info.TraitFactor;

		// A no-op default, so AttackByCollisionEnter can call TraitHitAffect for every trait type.
		TraitHitAffect		= delegate(Vector2 v2) {
			return;
		};
		HasTraitDeathAffect	= false;

		// Stat traits convert a percentage into a fraction that SetZombieFirmUpStatus adds on; for
		// example Faster with factor 20 gives 0.2, so moveSpeed is scaled by 1 + firm-up + 0.2.
		// AddAttCount is a whole count, so 2.6 rounds to 3.
		if(TraitType == eTraitType.AddAttCount){
			traitAtkCount	= Mathf.RoundToInt(TraitFactor);
		}
		else if(TraitType == eTraitType.Faster){
			traitMoveSpeed	= TraitFactor * 0.01f;
		}
		else if(TraitType == eTraitType.AddAttPower){
			traitAtkPower	= TraitFactor * 0.01f;
		}
		else if(TraitType == eTraitType.AddCriChance){
			traitCriChance	= TraitFactor * 0.01f;
		}
		else if(TraitType == eTraitType.AddCriPower){
			traitCriRatio	= TraitFactor * 0.01f;
		}
		else if(TraitType == eTraitType.Splash)
		{
			// Proc traits keep TraitFactor as a probability, so a factor of 30 becomes a 0.3
			// chance per hit.
			TraitFactor		*= 0.01f;
			TraitHitAffect	= traitAffectSplash;
		}
		else if(TraitType == eTraitType.CrossSplash)
		{
			TraitFactor		*= 0.01f;
			TraitHitAffect	= traitAffectCrossSplash;
		}
		else if(TraitType == eTraitType.Death)
		{
			TraitFactor		*= 0.01f;
			TraitHitAffect	= traitAffectDeath;
		}
		else if(TraitType == eTraitType.DotDamage)
		{
			TraitFactor		*= 0.01f;
			TraitHitAffect	= traitAffectDotDamage;
		}
		else if(TraitType == eTraitType.ExploDeath)
		{
			TraitFactor		*= 0.01f;
			TraitDeathAffect= traitAffectExploDeath;
			HasTraitDeathAffect= true;
		}

		var app		= App.Instance;

		if(currentScene == eScene.Lobby)
		{
			ZomCollider.enabled = true;
			// The lobby collider is enlarged to make the zombie easier to pick.
			ZomCollider.radius	+= 0.15f;
			LobbyTouchEnable	= true;

			LockObj			= Instantiate(app.FXElements.ZombieLockObject);
			LockObj.transform.parent			= transform;
			LockObj.transform.localPosition		= new Vector3(-0.3f, -0.45f, 0);
			LockObj.SetActive(false);

			GameObject lockFX	= Instantiate(app.FXElements.ZombieLockFX.gameObject);
			lockFX.transform.parent				= transform;
			lockFX.transform.localPosition		= Vector3.zero;
			LockFX				= lockFX.GetComponent<FXDeactiveSelf>();

			GameObject unlockFX = Instantiate(app.FXElements.ZombieUnLockFX.gameObject);
			unlockFX.transform.parent			= transform;
			unlockFX.transform.localPosition	= Vector3.zero;
			UnLockFX			= unlockFX.GetComponent<FXDeactiveSelf>();

			displayLockInfo();
		}
		else if(currentScene == eScene.Battle)
		{
			LobbyTouchEnable	= false;

			GameObject rocketFX	= Instantiate(app.FXElements.ZomRocketFX.gameObject);
			rocketFX.transform.parent			= transform;
			rocketFX.transform.rotation			= transform.rotation;
			rocketFX.transform.position			= transform.position;
			LaunchRocket		= rocketFX.GetComponent<FXDeactiveSelf>();

			// The derive rocket effect is built only when the DeriveChance battle status is
			// positive, so LaunchDeriveRocket can stay null.
			if(App.Instance.GameData.BattleStatusDic[eBattleStatus.DeriveChance] > 0){
				GameObject deriveRocketFX		= Instantiate(app.FXElements.ZomDeriveRocketFX.gameObject);
				deriveRocketFX.transform.parent			= transform;
				deriveRocketFX.transform.rotation		= transform.rotation;
				deriveRocketFX.transform.position		= transform.position;
				LaunchDeriveRocket	= deriveRocketFX.GetComponent<FXDeactiveSelf>();
			}

			GameObject attackCountObj			= Instantiate(app.FXElements.AttackCount.gameObject);
			attackCountObj.transform.parent		= transform;
			AttackCountIcon 					= attackCountObj.GetComponent<UIAttackCount>();

			Vector3 boottomPos					= BottomPos;
			// The attack count icon sits 0.33 units below the zombie's bottom point and is hidden
			// at first.
			boottomPos.y						-= 0.33f; 
			attackCountObj.transform.position	= boottomPos;
			AttackCountIcon.gameObject.SetActive(false);

			// Each trait effect is built once as a hidden template; the trait handlers clone
			// TraitFX on each proc rather than playing it.
			Func<GameObject, ZombieTraitAffect> makeTraitFX	= delegate(GameObject fxObj) {
				GameObject effectObj		= Instantiate(fxObj);
				effectObj.transform.parent			= transform;
				effectObj.transform.localPosition	= Vector3.zero;

				ZombieTraitAffect affect= effectObj.GetComponent<ZombieTraitAffect>();
				effectObj.SetActive(false);
				return affect;
			};

			if(TraitType == eTraitType.Splash)
			{
				TraitFX			= makeTraitFX(app.FXElements.ZombieSplashFX.gameObject);
			}
			else if(TraitType == eTraitType.CrossSplash)
			{
				TraitFX			= makeTraitFX(app.FXElements.ZombieCrossSplashFX.gameObject);
			}
			else if(TraitType == eTraitType.Death)
			{
				TraitFX			= makeTraitFX(app.FXElements.ZombieDeathTraitFX.gameObject);
			}
			else if(TraitType == eTraitType.DotDamage)
			{
				TraitFX				= makeTraitFX(app.FXElements.ZombieDotDamageFX.gameObject);
			}
			else if(TraitType == eTraitType.ExploDeath)
			{
				TraitFX			= makeTraitFX(app.FXElements.ZombieExploDeathFX.gameObject);
			}
		}

		// States are registered last so they can read the fields set above.
		createZombieStates();
	}

	public override void SetIconMode(bool addSortOrder)
	{
		base.SetIconMode(addSortOrder);
		currentScene		= eScene.Lobby;
		LobbyTouchEnable	= false;
	}


	/// <summary>
	/// Battle only, since it writes to AttackCountIcon; it multiplies attackPower and moveSpeed in
	/// place, so each call compounds.
	/// </summary>
	public void SetZombieFirmUpStatus(Dictionary<eBattleStatus, float> firmUpDic)
	{
		float _traitAtkPower		= firmUpDic[eBattleStatus.AtkPower]	+ traitAtkPower;
		int _traitAtkCount			= Mathf.RoundToInt(firmUpDic[eBattleStatus.AtkCount]) + traitAtkCount;
		float _traitMoveSpeed		= firmUpDic[eBattleStatus.MoveSpeed]+ traitMoveSpeed;
		CriticalChance				= firmUpDic[eBattleStatus.CriChance]+ traitCriChance;
		CriticalRatio				= firmUpDic[eBattleStatus.CriRatio]	+ traitCriRatio;

		attackPower					*= (1 + _traitAtkPower);
		attackCount					+= _traitAtkCount;
		AttackCountIcon.SetAttackCount(attackCount, this);

		if(TraitType == eTraitType.Death)
		{
			// The Death chance is split across up to 7 attacks: 0.35 with 5 attacks becomes 0.07
			// per hit, and with 10 attacks it becomes 0.05.
			TraitFactor			*= 1f / Mathf.Min(7, attackCount);
		}


		moveSpeed					*= (1 + _traitMoveSpeed);
	}

	protected virtual void createZombieStates()
	{
		var app		= App.Instance;

		if(currentScene == eScene.Lobby)
		{
			StateList.Add(ePawnState.Lobby_Stroll,	new ZombieStateLobby_Stroll(this));
			StateList.Add(ePawnState.Lobby_Sacrif,	new ZombieStateLobby_Sacrif(this));
			StateList.Add(ePawnState.Lobby_Picked,	new ZombieStateLobby_Picked(this));
			StateList.Add(ePawnState.Lobby_Create,	new ZombieStateLobby_Create(this));
		}
		else if(currentScene == eScene.Battle)
		{
			StateList.Add(ePawnState.Spawn,			new ZombieStateSpawn(this));
			StateList.Add(ePawnState.Launch,		new ZombieStateLaunch(this));
			StateList.Add(ePawnState.Roll,			new ZombieStateRoll(this));
			StateList.Add(ePawnState.Wakeup,		new ZombieStateWakeup(this));
			StateList.Add(ePawnState.Idle,			new ZombieStateIdle(this));
			StateList.Add(ePawnState.Move,			new ZombieStateMove(this));
			StateList.Add(ePawnState.Death,			new ZombieStateDeath(this));
			StateList.Add(ePawnState.StageClose,	new ZombieStateStageClose(this));
		}
	}

	public bool	 IsOnTouched							{get{return firstTouched;}}
	public float DragedDist								{get{return dragedDist;}}
	public float LockDragThreshold						{get{return lockDragThreshold;}}
	public float TouchTime								{get{return touchTime;}}

	// mouse events
	private void OnMouseDown()
	{
		// A press sets Lobby_Picked and records the mouse and zombie positions that OnMouseDrag
		// measures from.
		if(LobbyTouchEnable == false)	return;

		if(currentScene == eScene.Lobby)
		{
			SetCurrentState(ePawnState.Lobby_Picked);
			firstTouchPos			= Input.mousePosition;
			firstTouchZombiePos		= transform.position;

			isDrag					= false;
			touchTime				= 0f;
			firstTouched			= true;
		}
	}

	private void OnMouseDrag()
	{
		if(firstTouched == false)	return;

		if(LobbyTouchEnable == false)	return;
		if(currentScene == eScene.Lobby)
		{
			// The offset runs from the current mouse to the press point, so subtracting it below
			// moves the zombie with the finger.
			Vector3 calcPos			= firstTouchPos - Input.mousePosition;
			calcPos.z				= 0;

			if(isDrag)
			{
				Vector2 targetPos		= firstTouchZombiePos - calcPos * screenWorldRate;
				transform.position		= targetPos;
			}
			else
			{
				dragedDist				= calcPos.magnitude;

				// On pressure-sensitive screens a hard press near the start point toggles the
				// lock; the frame returns even when the toggle is refused.
				if(Input.touchPressureSupported) {
					if(Input.GetTouch(0).pressure > 1 &&  dragedDist <= lockDragThreshold * 1.75f){
						float maxPressure			= Input.GetTouch(0).maximumPossiblePressure;

						// Example: with a maximum pressure of 6.67, a press of 5.0 or more counts
						// as deep.
						float deepThreshold			= maxPressure * 0.75f;
						if(Input.GetTouch(0).pressure >= deepThreshold)
						{
							if(App.Instance.ChangeZombieLock(this)){
								displayLockInfo();
								isDrag				= true;
							}

							return;
						}
					}
				}

				if(dragedDist > lockDragThreshold){
					// The anchor resets to the current mouse so the zombie does not jump by the
					// threshold distance when dragging starts.
					firstTouchPos		= Input.mousePosition;
					isDrag				= true;
				}
				else{
					// A still hold builds up touchTime; after one second the lock is toggled and
					// the press becomes a drag. If ChangeZombieLock returns false, it is tried
					// again on every later frame.
					if(touchTime < 1){
						touchTime			+= Time.deltaTime;
					}
					else if(touchTime >= 1)
					{
						if(App.Instance.ChangeZombieLock(this)){
							displayLockInfo();
							isDrag				= true;
						}
					}
				}
			}
		}
	}

	private void OnMouseUp()
	{
		if(firstTouched == false)	return;

		if(LobbyTouchEnable == false)	return;
		if(currentScene == eScene.Lobby)
		{
			// Dropping hands the zombie to the app for compositing with nearby zombies, then
			// clears the touch so that later drag events are ignored.
			App.Instance.CompositeZombieInRange(this);
			firstTouched			= false;
			dragedDist				= 0f;
		}
	}

	/// <summary>
	/// Lobby only: it reads LobbyData and the lock objects that SetZombieStatus creates for that
	/// scene.
	/// </summary>
	void displayLockInfo()
	{
		if(LobbyData.IsLock)
		{
			LockObj.SetActive(true);
			LockFX.Play();
		}
		else{
			LockObj.SetActive(false);
			UnLockFX.Play();
		}
	}




	// =========================================================================================== //
	// TraitAffect

	//"Splash";
	void traitAffectSplash(Vector2 hitPos)
	{
		// The clone is parented next to the zombie, not under it, so the effect stays at the hit
		// point.
		bool isActive = UnityEngine.Random.value <= TraitFactor;
		if(isActive)
		{
			GameObject effectObject	= Instantiate(TraitFX.gameObject);
			effectObject.transform.SetParent(transform.parent);
			effectObject.transform.position		= hitPos;

			ZombieTraitAffect traitAffect = effectObject.GetComponent<ZombieTraitAffect>();
			traitAffect.Play(traitAffectHitSplashEvent(hitPos));


			App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Trait_Splash", 0, false);
		}
	}

	/// <summary>
	/// The wave radius grows 0.5 every 0.1 s while under 1.8, giving four waves (0.5, 1.0, 1.5,
	/// 2.0) over about 0.4 s; each monster takes 1.5× attack power once.
	/// </summary>
	IEnumerator traitAffectHitSplashEvent(Vector2 hitPos)
	{
		//-- setting --//
		Vector2	currPos			= hitPos;
		float guideRange		= 0.0f;

		float dmg				= attackPower * 1.5f;



		List<Monster> attackedList	= new List<Monster>();
		// The directly struck monster is excluded; AttackMonster already damages it.
		attackedList.Add(lastCrashedMonster);

		//-- movement --//
		while(guideRange < (0.6f * 3)){
			guideRange			+= 0.5f;
			yield return new WaitForSeconds(0.1f);

			List<Monster> inRange	= CommonResources.GetInRangeMonster(currPos, guideRange);

			foreach(Monster mon in inRange){
				if(attackedList.Contains(mon) == false){
					mon.SetDamage(dmg, false, mon.transform.position);
					attackedList.Add(mon);
				}
			}
		}
	}


	//"CrossSplash";
	void traitAffectCrossSplash(Vector2 hitPos)
	{
		bool isActive = UnityEngine.Random.value <= TraitFactor;
		if(isActive)
		{
			GameObject effectObject	= Instantiate(TraitFX.gameObject);
			effectObject.transform.SetParent(transform.parent);
			effectObject.transform.position		= hitPos;

			ZombieTraitAffect traitAffect = effectObject.GetComponent<ZombieTraitAffect>();
			traitAffect.Play(traitAffectHitCrossSplashEvent(hitPos));


			App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Trait_CrossSplash", 0, false);
		}
	}

	IEnumerator traitAffectHitCrossSplashEvent(Vector2 hitPos)
	{
		//-- setting --//
		float dmg				= attackPower * 4f;

		// The two boxes are a horizontal strip 1.5 units tall across the fence's x span and a
		// vertical strip 1.5 units wide across its other span, both through the hit point.
		Vector4 fence	= CommonResources.PlayFence;
		Vector3[] hitBox= {
			new Vector3(fence.x, hitPos.y - 0.75f, 0),		new Vector3(fence.y, hitPos.y + 0.75f, 0),
			new Vector3(hitPos.x - 0.75f, fence.z, 0),		new Vector3(hitPos.x + 0.75f, fence.w, 0)
		};

		List<Monster> attackedList	= new List<Monster>();
		attackedList.Add(lastCrashedMonster);

		//-- movement --//
		yield return new WaitForSeconds(0.1f);

		List<Monster> inWidthBox	= CommonResources.GetInBoxMonster(hitBox[0], hitBox[1]);
		List<Monster> inHeightBox	= CommonResources.GetInBoxMonster(hitBox[2], hitBox[3]);

		// A monster inside both strips is damaged only once, because attackedList is shared.
		foreach(Monster mon in inWidthBox){
			if(attackedList.Contains(mon) == false){
				mon.SetDamage(dmg, false, mon.transform.position);
				attackedList.Add(mon);
			}
		}
		foreach(Monster mon in inHeightBox){
			if(attackedList.Contains(mon) == false){
				mon.SetDamage(dmg, false, mon.transform.position);
				attackedList.Add(mon);
			}
		}
	}


	//"Death";
	void traitAffectDeath(Vector2 hitPos)
	{
		// adjust percentage by difficulty of the monster
		float percentage = TraitFactor;
		// IDs above 2000 get a zero chance.
		if(lastCrashedMonster.MonsterID > 2000){		// over 2000 is bosses
			percentage = 0;
		}else{
			// Example: with TraitFactor 0.07, monster 1006 gives a remainder of 1 and a 0.14
			// chance, and monster 1010 gives 0 and a 0.0525 chance.
			int lastDigit = lastCrashedMonster.MonsterID % 5;
			if(lastDigit == 1)		percentage *= 2;
			else if(lastDigit == 2)	percentage *= 1.5f;
			else if(lastDigit == 3)	percentage *= 1f;
			else if(lastDigit == 4)	percentage *= 0.9f;
			else if(lastDigit == 0)	percentage *= 0.75f;
		}

		// The strict comparison means a zero chance never triggers, even when Random.value returns
		// 0.
		bool isActive = UnityEngine.Random.value < percentage;
		if(isActive)
		{
			GameObject effectObject	= Instantiate(TraitFX.gameObject);
			effectObject.transform.SetParent(transform.parent);
			effectObject.transform.position		= hitPos;
			ZombieTraitAffect traitAffect = effectObject.GetComponent<ZombieTraitAffect>();
			traitAffect.Play();


			lastCrashedMonster.InstantDeath(true);


			App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Trait_InstantDeath", 0, false);
		}
	}


	//"DotDamage";
	void traitAffectDotDamage(Vector2 hitPos)
	{
		bool isActive = UnityEngine.Random.value <= TraitFactor;
		if(isActive)
		{
			GameObject effectObject		= Instantiate(TraitFX.gameObject);
			// Parenting to the monster makes the effect follow the infected target.
			effectObject.transform.parent= lastCrashedMonster.transform;
			effectObject.transform.localPosition = Vector3.zero;

			ZombieTraitAffect traitAffect = effectObject.GetComponent<ZombieTraitAffect>();
			traitAffect.Play(traitAffectDotDamageEvent(hitPos));
			

			App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Trait_DotDamage", 0, false);
		}
	}
	
	private IEnumerator traitAffectDotDamageEvent(Vector2 hitPos)
	{
		//-- setting --//
		Monster targetMonster	= lastCrashedMonster;
		float dmg				= attackPower * 0.8f;

		//-- event --//
		float elapsedTime		= 0.0f;
		// Ticks once a second, starting immediately, for ten seconds.
		while(elapsedTime < 10.1f){
			elapsedTime			+= 1f;

			targetMonster.InfectionDotDamage(dmg);

			if(targetMonster.CurrentState == ePawnState.Death)
				break;

			yield return new WaitForSeconds(1f);
		}
	}


	//"ExploDeath";
	void traitAffectExploDeath()
	{
		// Called through TraitDeathAffect, which is set only for ExploDeath; the blast is centred
		// on the zombie's position at that moment.
		GameObject effectObject	= Instantiate(TraitFX.gameObject);
		effectObject.transform.SetParent(transform.parent);
		effectObject.transform.position		= transform.position;

		ZombieTraitAffect traitAffect		= effectObject.GetComponent<ZombieTraitAffect>();
		traitAffect.Play(traitAffectDeathSplashEvent());


		App.Instance.Sound.Fx.Play(eSFXType.Battle, "Battle_Trait_ExploDeath", 0, false);
	}

	IEnumerator traitAffectDeathSplashEvent()
	{
		//-- setting --//
		Vector3	currPos			= transform.position;
		float guideRange		= 0.0f;
		// Example: TraitFactor 150 becomes 1.5 in SetZombieStatus, so an attack power of 10 deals
		// 15 before the buff.
		float dmg				= attackPower * TraitFactor;
		dmg						*= CommonResources.GetTotalAttackBuff();

		List<Monster> attackedList	= new List<Monster>();

		//-- movement --//
		while(guideRange < 2f){
			guideRange			+= 0.6f;
			yield return new WaitForSeconds(0.1f);

			List<Monster> inRange	= CommonResources.GetInRangeMonster(currPos, guideRange);

			foreach(Monster mon in inRange){
				if(attackedList.Contains(mon))
					continue;
				mon.SetDamage(dmg, false, mon.transform.position);
				attackedList.Add(mon);
			}
		}

		//-- Spiriting event trigger  //
		yield return new WaitForSeconds(0.1f);
		// Listeners of OnFinishDeadTypeTrait hear this only after every wave and a further 0.1 s
		// pause.
		onFinishDeadTypeTraitMIC.Say();
	}




	// =========================================================================================== //
	Transform						zombieParent;
	public void OnStageChange(eStageState _stageState)
	{
		switch(_stageState){
			case eStageState.Ready:		// spawn zombie
				// The parent is saved so that Launch can put the zombie back under it.
				zombieParent		= transform.parent;
				InitializeState(ePawnState.Spawn);

				// Example: ZombieID 103 uses clip 3; ZombieID 108 gives customizingID 8 and ((8 −
				// 1) / 5 + 1) × 5 = 10, so it uses Set_10.
				int customizingID	= ZombieID - 100;
				if(ZombieID <= 105){
					attackSoundName	= string.Format("Attack/Battle_ZombieAttack_{0}", customizingID);
				}
				else{
					int lastIndex	= ((customizingID -1) / 5 + 1) * 5;
					attackSoundName	= string.Format("Attack/Battle_ZombieAttack_Set_{0}", lastIndex);
				}
				break;

			case eStageState.Finish:
				// Clearing contact timers and the collider at stage end stops any further repeat
				// hits.
				ZomCollider.enabled	= false;
				contactTime.Clear();
				break;
		}
	}

	/// <summary>
	/// Example: CriticalChance 0.1 and CriticalRatio 0.5 give a 10% chance of 1.5× damage, before
	/// the shared attack buff.
	/// </summary>
	public void AttackMonster(Monster mon, Vector2 hitPos, float dmg, bool allowCri)
	{
		if(remainAttCount <= 0)
			return;

		if(CurrentState == ePawnState.Death)
			return;
		
		bool isCri				= false;
		if(allowCri && UnityEngine.Random.value < CriticalChance){
			isCri				= true;
			dmg					*= (1 + CriticalRatio);
		}

		// apply common resource
		dmg						*= CommonResources.GetTotalAttackBuff();

		// applying main process
		remainAttCount			-= 1;
		AttackCountIcon.Attacked();

		// The hit that uses the last attack still deals its damage, after the switch to Death.
		if(remainAttCount > 0){
			if(CurrentState == ePawnState.Idle || CurrentState == ePawnState.Move){
				Animator.SetTrigger("Attack");
				SetCurrentState(ePawnState.Idle);
			}
		}
		else{
			SetCurrentState(ePawnState.Death);
		}

		App.Instance.Sound.Fx.Play(eSFXType.Battle, attackSoundName, 0f, false);

		mon.SetDamage(dmg, isCri, hitPos, this, false);
	}

	public void Launch(Vector3 launchDir)
	{
		transform.parent		= zombieParent;
		// Each launch refills the attack budget from AttackCount.
		remainAttCount			= AttackCount;

		this.gameObject.SetActive(true);
		SetFaceDir(launchDir);

		SetCurrentState(ePawnState.Launch);
	}

	public bool IsInBoundSize(Vector3 pos)
	{
		// The z value is flattened so only the 2D distance is compared against boundRange.
		pos.z					= transform.position.z;
		if((transform.position - pos).magnitude <= boundRange) {
			return true;
		}
		return false;
	}


	// =========================================================================================== //
	void OnCollisionEnter2D(Collision2D coll)
	{
		if(CurrentState == ePawnState.Death)
			return;

		if(coll.gameObject.CompareTag("Monster"))
		{
			Monster hitMonster = coll.gameObject.GetComponent<Monster>();
			// In StaffFirst boss stages a boss is hit only from Launch, or once it is the last
			// active monster left. Otherwise the collision is ignored, including the state's own handler.
			if(CommonResources.IsBossID(hitMonster.MonsterID)){
				if(CommonResources.bossAttackOrder.AttackOrder == BossStageAttackOrder.eAttackOrder.StaffFirst)
				{
					if(CurrentState == ePawnState.Launch){
						AttackByCollisionEnter(coll, hitMonster);
					}
					else if(CommonResources.CurrentMonsters.FindAll(mon => mon.gameObject.activeSelf).Count <= 1){
						AttackByCollisionEnter(coll, hitMonster);
					}
					else{
						return;
					}
				}
				else if(CommonResources.bossAttackOrder.AttackOrder == BossStageAttackOrder.eAttackOrder.Free)
				{
					AttackByCollisionEnter(coll, hitMonster);
				}
			}
			else {
				AttackByCollisionEnter(coll, hitMonster);
			}
		}
		else if(coll.gameObject.CompareTag("Wall"))
		{
			// The one-shot delegate is cleared after it runs, so only the first wall hit after
			// PushSlowZombie slows the zombie.
			OnCollisionWall();
			OnCollisionWall		= delegate{};
		}
		else if(coll.gameObject.CompareTag("Wall_Bottom"))
		{
			// While moving upward, the bottom-wall contact is ignored and the state's handler is
			// skipped.
			if(Rb.velocity.y > 0){		// dont move back..
				return;
			}
		}

		StateList[CurrentState].OnCollisionEnter(coll);
	}

	void OnCollisionStay2D(Collision2D coll)
	{
		if(CurrentState == ePawnState.Death)
			return;

		if(coll.gameObject.CompareTag("Monster"))
		{
			// Once the timer passes StateDuration, or at any point in Move, the entry is dropped;
			// on the next stay frame the missing key sends the contact back through
			// OnCollisionEnter2D. Example: with StateDuration 0.5, a monster held in contact is
			// hit about every 0.5 s.
			if(contactTime.ContainsKey(coll.gameObject)){
				contactTime[coll.gameObject] += Time.deltaTime;

				if(CurrentState == ePawnState.Move || contactTime[coll.gameObject] > StateDuration){
					contactTime.Remove(coll.gameObject);
				}
			}else{
				OnCollisionEnter2D(coll);
			}
		}
	}

	void OnCollisionExit2D(Collision2D coll)
	{
		if(CurrentState == ePawnState.Death)
			return;

		if(coll.gameObject.CompareTag("Monster"))
		{
			contactTime.Remove(coll.gameObject);
		}
	}

	public override void SetFaceDir(Vector3 _faceDir)
	{
		base.SetFaceDir(_faceDir);

		// Only a visible battle icon is turned; x ≤ 0 turns it 180° about Y.
		if(currentScene != eScene.Battle || AttackCountIcon.gameObject.activeSelf == false)
			return;

		if(_faceDir.x > 0){
			AttackCountIcon.transform.localRotation	= Quaternion.Euler(Vector3.zero);
		}else{
			AttackCountIcon.transform.localRotation	= Quaternion.Euler(new Vector3(0, 180f, 0));
		}
	}

	Monster lastCrashedMonster;
	void AttackByCollisionEnter(Collision2D coll, Monster mon)
	{
		// While frozen, hits are ignored before any contact entry is made.
		if(isFreeze)
			return;

		// The trait handlers read lastCrashedMonster, so it must be set before TraitHitAffect
		// runs.
		lastCrashedMonster		= mon;
		if(contactTime.ContainsKey(coll.gameObject)){
			contactTime[coll.gameObject] = 0f;
		}else{
			contactTime.Add(coll.gameObject, 0f);
		}

		Vector2 hitPos				= coll.contacts[0].point;
		TraitHitAffect(coll.contacts[0].point);
		AttackMonster(mon, hitPos, attackPower, true);
	}

	void OnDrawGizmos() {
		Gizmos.color		= Color.blue;

		CircleCollider2D col= GetComponent<CircleCollider2D>();
		if(col != null)
		{
			// As a side effect, drawing gizmos also rewrites boundRange from the collider's
			// current radius.
			boundRange			= GetComponent<CircleCollider2D>().radius;
			Gizmos.DrawWireSphere(transform.position, boundRange);
		}
	}
} /// end of class : Zombie
