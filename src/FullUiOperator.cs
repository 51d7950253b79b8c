using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One product button of the candy shop list, with the parts that the list scales and colours.
/// </summary>
public class FullUiOperator : MonoBehaviour
{
    public Button ButtonSelf;
    public Image ButtonColor;
    public Image Image;
}
