using UnityEngine;

/// <summary>
/// The achievements window.
/// </summary>
public class UIAchieve : MonoBehaviour
{
    public void ChangeComposite()
    {
        throw new System.NotImplementedException();
    }
}
