/*
 * Holds the widgets of one battle upgrade row. UIFirmingBattle's Awake sets Itemtype from the
 * row's index in its array.
 */
using UnityEngine;
using Prilarix;
using UnityEngine.UI;

public class UIFirmingBattleItem : MonoBehaviour
{

    public eBattleFirmType Itemtype;
    

    public Text Level;
    public Text ItemValue;
    public Button LevelUpBttn;
    public Text LevelUpCost;
    public Text LevelUpValue;
    public GameObject MaxLevelMask;
    public bool IsMaxLevel;

}
