using UnityEngine;
using Prilarix;

/// <summary>
/// Product upgrade list holding its item rows.
/// </summary>
public class UIFirmingProduct : UIScrollView {

    /// <summary>
    /// One row per product upgrade from MaxZombieInven to Overload, in the order of
    /// eProductFirmType.
    /// </summary>
    public UIFirmingProductItem[] Item = new UIFirmingProductItem[7];

    void Awake()
    {
        for (int i = 0; i < Item.Length; i++)
            Item[i].Itemtype = (eProductFirmType)i;
    }
}
