using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One goods row of the candy shop: name, description, icon, price and its buy button.
/// </summary>
public class UICandyShopItem : MonoBehaviour
{
    public Text GoodsName;
    public Text GoodsDiscript;
    public Image Icon;
    public Text Price;
    public Button BuyButton;
}
