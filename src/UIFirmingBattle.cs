using UnityEngine;
using Prilarix;

/// <summary>
/// Battle upgrade list holding its item rows.
/// </summary>
public class UIFirmingBattle : UIScrollView {

    public UIFirmingBattleItem[] Item;
}
