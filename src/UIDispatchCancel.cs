/*
 * Holds three button references for a yes/no popup; it has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDispatchCancel : MonoBehaviour
{
    public Button BackgroundBttn;

    public Button Yes;
    public Button No;
}
