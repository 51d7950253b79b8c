using UnityEngine;

/// <summary>
/// A gold coin dropped on the battle field, carrying its share of the reward.
/// </summary>
public class UIGoldCoin : MonoBehaviour
{
    public long Gold { get; set; }
}
