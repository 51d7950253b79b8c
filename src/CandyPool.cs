using Ralridor;
using UnityEngine;

/// <summary>
/// Hands out battle candies made from its template, each placed where it drops.
/// </summary>
public class CandyPool : MonoBehaviour
{
    public UICandy RefCandy;

    ObjectPool<UICandy> candyPool;

    public UICandy PopBattleObj(Vector3 pos)
    {
        if (candyPool == null)
        {
            RefCandy.gameObject.SetActive(false);
            candyPool = new ObjectPool<UICandy>(5, () =>
            {
                var clone = Instantiate(RefCandy.gameObject);
                clone.transform.SetParent(transform);
                return clone.GetComponent<UICandy>();
            });
        }

        var candy = candyPool.Pop();
        candy.transform.position = pos;
        candy.gameObject.SetActive(true);
        return candy;
    }
}
