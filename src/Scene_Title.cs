using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title scene's objects.
/// </summary>
public class Scene_Title : MonoBehaviour
{
    public Canvas UICanvas;
    public Button StartButton;
    public GameObject InitGO;
    public Image BlackMask;
    public Animator IntroAni;
    public Animator LogoAni;
}
