/*
 * Holds the widgets of one product upgrade row. UIFirmingProduct's Awake sets Itemtype from the
 * row's index in its array.
 */
using UnityEngine;
using Prilarix;
using UnityEngine.UI;

public class UIFirmingProductItem : MonoBehaviour
{

    public eProductFirmType Itemtype;
    public Text Title;
    public Text Level;
    public Text ItemValue;
    public Text Discript;

    public Button LevelUpBttn;
    public Text LevelUpCost;
    public Text LevelUpValue;

    public GameObject MaxLevelMask;
    public bool IsMaxLevel;

}
