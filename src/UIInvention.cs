/*
 * Holds scene references for the invention panel, grouped in the Inspector by Space attributes; it
 * runs no code itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Prilarix;
using UniRx.Triggers;
using UniRx;

public class UIInvention : MonoBehaviour
{
    [Header("↓ 다른 애랑 Component 붙는 위치가 달라서 필요함")]
    public GameObject ScrollView;

    [Space(10f)]

    public Text SlotCount;

    [Space(10f)]
    public Button AddInvention;
    public Text InventionCost;
    public GameObject InventionMaxLevelMask;

    [Space(10f)]
    [Space(10f)]
    public UIInventionItem Item;
    public GameObject EmptyText;

    // 투자 판매
    [Space(10f)]
    public UIInventionSellPopup SellPopup;

}
