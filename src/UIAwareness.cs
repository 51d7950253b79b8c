using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The account panel of the lobby.
/// </summary>
public class UIAwareness : MonoBehaviour
{
    public Text AccountLevel;
}
