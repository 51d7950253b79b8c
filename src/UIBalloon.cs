using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech balloon that shows a message at the tail it is given.
/// </summary>
public class UIBalloon : MonoBehaviour
{
    public Text BodyText;
    public Image Fill;
    public Image BodyBackground;
    public Image BodyBackgroundOutline;
    public Image Anchor;

    public void Play(Transform tail, BalloonOption option)
    {
        transform.position = tail.position;

        BodyText.text = option.BodyText;
        BodyText.color = option.BodyMsgColor;
        Fill.color = option.FillColor;
        BodyBackground.color = option.BodyBackgroundColor;
        BodyBackgroundOutline.color = option.BodyBackgroundOutlineColor;
        Anchor.color = option.AnchorColor;

        gameObject.SetActive(true);
    }
}
