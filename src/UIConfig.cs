using UnityEngine;

/// <summary>
/// The settings window that the config button opens.
/// </summary>
public class UIConfig : MonoBehaviour
{
}
