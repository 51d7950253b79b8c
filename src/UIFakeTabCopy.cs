/*
 * On each enable, copies the colour, sprite, text, font and font size from one image-and-text pair
 * to another. The copy is a snapshot; later changes to the source aren't followed.
 */
using UnityEngine;
using Prilarix;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIFakeTabCopy : MonoBehaviour {

    public Image OriginalImage;
    public Text OriginalText;

    public Image TargetImage;
    public Text TargetText;

    void OnEnable()
    {
        TargetImage.color = OriginalImage.color;
        TargetImage.sprite = OriginalImage.sprite;
        TargetText.text = OriginalText.text;
        TargetText.font = OriginalText.font;
        TargetText.fontSize = OriginalText.fontSize;
    }
}
