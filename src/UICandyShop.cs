using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The candy shop window: the goods template, the four reward-ad items (gold buff, attack buff,
/// speed buff, free candy) and the product viewer.
/// </summary>
public class UICandyShop : MonoBehaviour
{
    public UICandyShopItem BuyBaseItem;
    public UICandyShopItem[] Item = new UICandyShopItem[4];
    public Text CandyText;
    public GameObject ProductViewer;

    /// <summary>
    /// The product button shown in the viewer.
    /// </summary>
    public Button CurrentProduct { get; set; }

    /// <summary>
    /// The viewer is closed with the shop, so no product is shown in it any more.
    /// </summary>
    public void DisposeDescCanceller()
    {
        CurrentProduct = null;
    }
}
