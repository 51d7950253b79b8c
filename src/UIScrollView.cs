using UnityEngine;

/// <summary>
/// The base of the lobby's scrolling lists: the research lists and the libraries.
/// </summary>
public class UIScrollView : MonoBehaviour
{
}
