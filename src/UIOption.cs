using UnityEngine;

/// <summary>
/// The options panel of the lobby.
/// </summary>
public class UIOption : MonoBehaviour
{
}
