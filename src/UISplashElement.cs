/*
 * Holds the Text component that the splash code writes each message string into.
 */
using Ralridor;
using UnityEngine;
using UnityEngine.UI;

public class UISplashElement : MonoBehaviour
{
    public int CurrentYIndex { get; set; }

    public Text Text;
}
