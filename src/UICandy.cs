using UnityEngine;

/// <summary>
/// A candy dropped on the battle field, carrying its share of the gem reward.
/// </summary>
public class UICandy : MonoBehaviour
{
    public int Gem { get; set; }
}
