using UnityEngine;

/// <summary>
/// The showdown window: its stage items and the way into a showdown battle.
/// </summary>
public class UIShowdownWindow : MonoBehaviour
{
    public void InitShowdownItems()
    {
    }

    public void GoToShowdown()
    {
        throw new System.NotImplementedException();
    }
}
