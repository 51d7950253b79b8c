using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of zombies and monsters: a state machine over ePawnState whose current state runs every
/// frame, with the stats both kinds share.
/// </summary>
public class Pawn : MonoBehaviour
{
    protected Dictionary<ePawnState, FSMState> StateList = new Dictionary<ePawnState, FSMState>();

    public ePawnState CurrentState { get; private set; }
    public Animator Animator { get; private set; }

    Broadcaster<ePawnState>.MIC onFinishAnimeStateMIC = new Broadcaster<ePawnState>.MIC();
    /// <summary>
    /// Says which animation state just ended, as the animator reports it.
    /// </summary>
    public Broadcaster<ePawnState> OnFinishAnimeState { get { return onFinishAnimeStateMIC.Broadcaster; } }

    [SerializeField]
    protected float moveSpeed;
    public float MoveSpeed
    {
        get { return moveSpeed; }
        set { moveSpeed = value; }
    }

    [SerializeField]
    float stateDuration;
    public float StateDuration
    {
        get { return stateDuration; }
        set { stateDuration = value; }
    }

    protected float attackPower;
    protected int attackCount;
    public int AttackCount { get { return attackCount; } }

    protected float boundRange;
    public float BoundRange { get { return boundRange; } }

    protected eScene currentScene;

    bool isStateStarted;

    /// <summary>
    /// The lowest point of the pawn's bound circle.
    /// </summary>
    public Vector3 BottomPos { get { return transform.position + Vector3.down * boundRange; } }

    protected virtual void Initialize()
    {
        Animator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Starts the state machine in the given state; no state is exited.
    /// </summary>
    public void InitializeState(ePawnState state)
    {
        isStateStarted = true;
        CurrentState = state;
        StateList[state].Enter();
    }

    public void SetCurrentState(ePawnState state)
    {
        SetCurrentState(state, true);
    }

    /// <summary>
    /// Exits the current state (unless exitCurrent is false) and enters the new one. The new state
    /// is current before its Enter runs, so an Enter may pass straight on to another state.
    /// </summary>
    public void SetCurrentState(ePawnState state, bool exitCurrent)
    {
        if (exitCurrent)
        {
            StateList[CurrentState].Exit();
        }

        CurrentState = state;
        StateList[state].Enter();
    }

    void Update()
    {
        // Icon copies and pawns whose state machine has not started have nothing to run.
        if (isStateStarted)
        {
            StateList[CurrentState].Doing();
        }
    }

    /// <summary>
    /// Icon copies shown in the UI take no touches and no collisions.
    /// </summary>
    public virtual void SetIconMode(bool addSortOrder)
    {
        foreach (var col in GetComponents<Collider2D>())
        {
            col.enabled = false;
        }
    }

    /// <summary>
    /// Turns the pawn to the right when the direction points right, otherwise to the left.
    /// </summary>
    public virtual void SetFaceDir(Vector3 faceDir)
    {
        Animator.SetBool("IsRight", faceDir.x > 0);
    }

    // Sent by AniStateBehaviour when an animation state ends.
    void OnFinishAniState(ePawnState aniState)
    {
        onFinishAnimeStateMIC.Say(aniState);
    }
}
