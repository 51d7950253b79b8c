using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle scene's objects: the scrolling stage, the walls around the field, the touch pad
/// that launches zombies, the pools of coins, candies and effects, the bonus item, and the texts.
/// </summary>
public class Scene_Battle : MonoBehaviour
{
    public Canvas UICanvas;
    public RectTransform TopBannerGuide;
    public CurtainFX Curtain;

    [Header("Field")]
    public StageMover StageMover;
    public Transform ZombieParent;
    public Transform MonsterParent;
    /// <summary>
    /// Touched to launch the next zombie; it sits on the launch point.
    /// </summary>
    public GameObject TouchPad;
    public BoxCollider2D WallLeft;
    public BoxCollider2D WallRight;
    public BoxCollider2D WallTop;
    public BoxCollider2D WallBottom;

    [Header("Pools and bonus")]
    public GoldCoinPool GoldCoinPool;
    public DamageFXPool DamageFXPool;
    public CandyPool CandyPool;
    public DeathFXPool DeathFXPool;
    public StageBonusItem BonusItem;
    public FXDestroySelf BonusItemFX;

    [Header("Texts")]
    public Text StageText;
    public Text GoldText;
    public Text GemText;
    public GameObject ResultUI;
    public Text ResultText;
    /// <summary>
    /// Names the boss while its stage opens.
    /// </summary>
    public Text BossAlertText;
}
