using Ralridor;
using UnityEngine;

/// <summary>
/// Plays the death effect where a monster dies, from a pool of copies of its template; a copy
/// returns to the pool when it has finished.
/// </summary>
public class DeathFXPool : MonoBehaviour
{
    public FXDeactiveSelf RefDeathFX;

    ObjectPool<FXDeactiveSelf> fxPool;

    public FXDeactiveSelf PopBattleObj(Vector3 pos)
    {
        if (fxPool == null)
        {
            RefDeathFX.gameObject.SetActive(false);
            fxPool = new ObjectPool<FXDeactiveSelf>(5, () =>
            {
                var clone = Instantiate(RefDeathFX.gameObject);
                clone.transform.SetParent(transform);
                var fx = clone.GetComponent<FXDeactiveSelf>();
                fx.OnFinishFX.Subscribe(() => fxPool.Push(fx));
                return fx;
            });
        }

        var popFX = fxPool.Pop();
        popFX.transform.position = pos;
        popFX.Play();
        return popFX;
    }
}
