using UnityEngine;

/// <summary>
/// One row of the zombie library: five zombie slots, filled from index 0 in ID order, and the
/// set reward button of the row.
/// </summary>
public class UILibraryZombieLine : MonoBehaviour
{
    public UILibraryZombieItem[] ZomItem = new UILibraryZombieItem[5];
    public UILibraryZombieItem SetBttn;
}
