using UnityEngine;
using Prilarix;

/// <summary>
/// Product upgrade list holding its item rows.
/// </summary>
public class UIFirmingProduct : UIScrollView {

    public UIFirmingProductItem[] Item;
}
