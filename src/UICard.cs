using UnityEngine;
using UniRx;

/// <summary>
/// The card icon of the auto messages, which turns over when touched.
/// </summary>
public class UICard : MonoBehaviour
{
    public void Flip(Unit u)
    {
        Vector3 scale = transform.localScale;
        scale.x = -scale.x;
        transform.localScale = scale;
    }
}
