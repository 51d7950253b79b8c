/*
 * A scroll view that keeps a reference to one zombie upgrade row.
 */
using UnityEngine;
using Prilarix;

public class UIFirmingZombie : UIScrollView
{
    public UIFirmingZombieItem Item;
}
