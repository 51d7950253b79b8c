/*
 * Holds the yes, no and background buttons of a popup; it has no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Prilarix;

public class UIInventionSellPopup : MonoBehaviour
{
    public Button Yes;
    public Button No;
    public Button Background;
}
