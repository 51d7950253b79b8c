/*
 * Base for getaway behaviour. CacheValues stores the monster; the protected speed, force and
 * target fields hold per-entry state for patterns that move.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public abstract class MonsterGetawayPattern
{
    protected Monster owner;

    protected float aniSpeed = 1f;
    protected float awayForce = 2f;
    protected Vector2 pushPos;

    public abstract void EnterAction();
    public abstract void DoingAction();
    public abstract void ExitAction();

    public void CacheValues(Monster _mon)
    {
        owner = _mon;
    }
}
