using UnityEngine;
using Prilarix;

/// <summary>
/// Battle upgrade list holding its item rows.
/// </summary>
public class UIFirmingBattle : UIScrollView {

    /// <summary>
    /// One row per battle upgrade, in the order of eBattleFirmType.
    /// </summary>
    public UIFirmingBattleItem[] Item = new UIFirmingBattleItem[9];

    void Awake()
    {
        for (int i = 0; i < Item.Length; i++)
            Item[i].Itemtype = (eBattleFirmType)i;
    }
}
