/*
 * Base for idle behaviour. CacheValues stores the monster and zeroes the timer that subclasses use
 * to time the idle.
 */
using UnityEngine;

public abstract class MonsterIdlePattern
{
    protected Monster owner;
    protected float elapsedTime;

    public abstract void EnterAction();
    public abstract void DoingAction();
    public abstract void ExitAction();

    public void CacheValues(Monster _owner)
    {
        owner = _owner;
        elapsedTime = 0;
    }
}
