using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message shown over the screen while input is blocked.
/// </summary>
public class UIBlockMessage : MonoBehaviour
{
    public Text Message;
}
