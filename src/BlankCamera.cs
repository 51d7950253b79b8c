/*
 * Holds references to a camera, a canvas rect, its scaler and two blank rects, with no behaviour
 * of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlankCamera : MonoBehaviour
{
    public Camera       Camera;
    public RectTransform    CanvasRect;
    public CanvasScaler     UIScaler;
    public RectTransform    TopBlank;
    public RectTransform    BottomBlank;
}
