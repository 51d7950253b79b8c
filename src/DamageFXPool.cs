using Ralridor;
using UnityEngine;

/// <summary>
/// Plays the hit effect where a monster is struck, from a pool of copies of its template; a
/// copy returns to the pool when it has finished.
/// </summary>
public class DamageFXPool : MonoBehaviour
{
    public FXDeactiveSelf RefDamageFX;

    ObjectPool<FXDeactiveSelf> fxPool;

    public FXDeactiveSelf PopBattleObj(Vector3 pos)
    {
        if (fxPool == null)
        {
            RefDamageFX.gameObject.SetActive(false);
            fxPool = new ObjectPool<FXDeactiveSelf>(5, () =>
            {
                var clone = Instantiate(RefDamageFX.gameObject);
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
