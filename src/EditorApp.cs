using UnityEngine;

/// <summary>
/// The editor's host object: placed in a scene under development, it starts the App scene beside
/// it, and App then runs its editor main instead of the title.
/// </summary>
public class EditorApp : MonoBehaviour
{
    void Awake()
    {
        App.EditorMain(this);
    }
}
