/*
 * Holds one invention row's widgets, plus plain properties for its type, NameID and max-level
 * flag; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Prilarix;

public class UIInventionItem : MonoBehaviour
{
    public eInvention Type { get; set; }
    public int NameID { get; set; }

    public bool IsMaxLevel { get; set; }

    public Image Icon;
    public Text Name;
    public Text Level;
    public Text InventionDiscript;

    public Button SellButton;
    public Text SellPrice;
}
