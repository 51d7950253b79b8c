using Ralridor;
using UnityEngine;

/// <summary>
/// Hands out battle gold coins made from its template, each placed where it drops.
/// </summary>
public class GoldCoinPool : MonoBehaviour
{
    public UIGoldCoin RefGoldCoin;

    ObjectPool<UIGoldCoin> coinPool;

    public UIGoldCoin PopBattleObj(Vector3 pos)
    {
        if (coinPool == null)
        {
            RefGoldCoin.gameObject.SetActive(false);
            coinPool = new ObjectPool<UIGoldCoin>(5, () =>
            {
                var clone = Instantiate(RefGoldCoin.gameObject);
                clone.transform.SetParent(transform);
                return clone.GetComponent<UIGoldCoin>();
            });
        }

        var coin = coinPool.Pop();
        coin.transform.position = pos;
        coin.gameObject.SetActive(true);
        return coin;
    }
}
