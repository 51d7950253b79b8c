using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The strikes a launched zombie has left, shown under it.
/// </summary>
public class UIAttackCount : MonoBehaviour
{
    public Text CountText;

    Zombie owner;

    /// <summary>
    /// Shows the full count of the zombie's strikes.
    /// </summary>
    public void SetAttackCount(int attackCount, Zombie zombie)
    {
        owner = zombie;
        CountText.text = attackCount.ToString();
    }

    /// <summary>
    /// Shows what is left after a strike is spent.
    /// </summary>
    public void Attacked()
    {
        CountText.text = owner.RemainAttCount.ToString();
    }
}
