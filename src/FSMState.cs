/*
 * Base for pawn states with Enter, Doing and Exit hooks. Collisions do nothing unless a subclass
 * overrides them.
 */
using UnityEngine;

public abstract class FSMState
{
    public abstract void Enter();
    public abstract void Doing();
    public abstract void Exit();

    protected Pawn owner;

    public virtual void OnCollisionEnter(Collision2D col)
    {

    }
}
