using Ralridor;
using UnityEngine;

/// <summary>
/// Hands out battle objects made from its template, each placed where it appears.
/// </summary>
public class BattleObjPool<T> : MonoBehaviour where T : Component
{
    public T Ref;

    ObjectPool<T> pool;

    public T PopBattleObj(Vector3 pos)
    {
        if (pool == null)
        {
            Ref.gameObject.SetActive(false);
            pool = new ObjectPool<T>(5, () =>
            {
                var clone = Instantiate(Ref.gameObject);
                clone.transform.SetParent(transform);
                var obj = clone.GetComponent<T>();
                made(obj);
                return obj;
            });
        }

        var popped = pool.Pop();
        popped.transform.position = pos;
        show(popped);
        return popped;
    }

    protected virtual void made(T obj)
    {
    }

    protected virtual void show(T obj)
    {
        obj.gameObject.SetActive(true);
    }

    protected void push(T obj)
    {
        pool.Push(obj);
    }
}

/// <summary>
/// Plays an effect where it is asked for; each copy returns to the pool when it has finished.
/// </summary>
public class BattleFXPool : BattleObjPool<FXDeactiveSelf>
{
    protected override void made(FXDeactiveSelf fx)
    {
        fx.OnFinishFX.Subscribe(() => push(fx));
    }

    protected override void show(FXDeactiveSelf fx)
    {
        fx.Play();
    }
}
