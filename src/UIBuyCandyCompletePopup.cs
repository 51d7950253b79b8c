using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup that tells how much candy a purchase gave.
/// </summary>
public class UIBuyCandyCompletePopup : MonoBehaviour
{
    public Text Gem;
    public Text RemoveADText;
    public Button Okay;
}
