using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The lobby scene's objects, and the handlers of its auto product and auto composite messages.
/// </summary>
public class Scene_Lobby : MonoBehaviour
{
    public Canvas UICanvas;
    public RectTransform TopBannerGuide;

    [Header("Currency and zombies")]
    public Text GoldText;
    public Text GemText;
    /// <summary>The candy count: in the scene it is the one text that GemText names.</summary>
    public Text CandyText { get { return GemText; } }
    public Text CurrentZomCountText;
    public Text MaxZombieCountText;
    public Text CurrentStackText;
    public Text MaxStackText;
    public UIAwareness AwarenessUI;
    public GameObject AccountLevelUpUI;

    [Header("Stage select")]
    public Button ToBattleButton;
    public GameObject StageSelectUI;
    /// <summary>
    /// One button per stage of the stage table, stage 1 first, each with its lock icon.
    /// </summary>
    public Button[] StageButtons = new Button[13];
    public GameObject[] StageLockIcons = new GameObject[13];

    [Header("Side buttons")]
    public Button NewbieButton;
    /// <summary>The machine: a touch takes one newbie out of the stack into the lobby.</summary>
    public Button NewbieMachine;
    public Animator NewbieButtonAni;
    public Transform NewbieStartDummy;
    public Transform NewbieBoundDummy;
    public UINationalTitle NationalTitleUI;
    public Button RewardsButton;
    public Button RewardsBackButton;
    public GameObject RewardsParent;
    public GameObject RewardNoticeIcon;
    public UIRewards RewardsUI;
    public Button AchieveButton;
    public GameObject AchievesParent;
    public GameObject AchieveRedDot;
    public Toggle ToggleAllAchievements;
    public UIAchieve AchieveUI;
    public Button GameServiceButton;
    public ScrollRect GPGSGroup;
    public Button LeaderboardButton;
    public Button AchivementButton;
    public Button MoreGames;
    public Button ConfigButton;
    public UIConfig ConfigUI;
    public UIOption OptionUI;
    public UIShowdownButton ShowdownButton;
    public UIShowdownWindow ShowdownWindow;
    public UINewZombieArrive NewZombieArriveUI;
    public UIHelpMessage HelpMessage;

    [Header("Library")]
    public Button LibraryZombieButton;
    public UILibraryZombie LibraryZombieUI;
    public GameObject NoticeRewardLibZom;
    public Button LibraryMonsterButton;
    public UILibraryMonster LibraryMonsterUI;
    public GameObject NoticeRewardLibMon;

    [Header("Candy shop")]
    public Button CandyShopButton;
    public Button CandyBackButton;
    public UICandyShop CandyShopUI;
    public ScrollRect ShopListGroup;
    public UIBuyCandyCompletePopup CandyReceivePopup;
    public Image BuffIconGold;
    public Image BuffIconAttack;
    public Image BuffIconSpeed;

    [Header("Research")]
    public Button ResearchButton;
    public Button FirmingBackButton;
    public GameObject FirmingUIGroup;
    public GameObject SubResearchButtonParent;
    public UIFirmingZombie FirmingZombieUI;
    public UIFirmingBattle FirmingBattleUI;
    public UIFirmingProduct FirmingProductUI;
    public UIInvention InventionUI;

    [Header("Dispatch and report")]
    public Button DispatchButton;
    public Button DispatchBackButton;
    public UIDispatch DispatchUI;
    public UIDispatchComplete DispatchCompleteUI;
    public UIDispatchCancel DispatchCancelUI;
    public Text DispatchRemainTime;
    public Button ReportButton;
    public UIReport ReportUI;

    [Header("Auto product and auto composite")]
    public Button AutoProductBttn;
    public Sprite[] AutoProductSprite = new Sprite[2];
    public GameObject AutoProductObj;
    public UIAutoMessage AutoProductMsg;
    public Text AutoProductMsgText;
    public Button AutoProductOKBttn;
    public Button AutoProductIcon;
    public Transform AutoProductMessageTail;
    public Button AutoCompositeBttn;
    public Sprite[] AutoCompositeSprite = new Sprite[2];
    public GameObject AutoCompositeObj;
    public UIAutoMessage AutoCompositeMsg;
    public Text AutoCompositeMsgText;
    public Button AutoCompositeOKBttn;
    public Button AutoCompositeIcon;
    public Transform AutoCompositeMessageTail;
    public UIBalloon MyBalloon;
    public UICard Card;

    /// <summary>
    /// Lays out what the scene holds: the research panels inside the research group, and the
    /// windows that the lobby opens itself closed at first.
    /// </summary>
    void Awake()
    {
        foreach (var panel in new Component[] { FirmingZombieUI, FirmingBattleUI, FirmingProductUI, InventionUI })
            panel.transform.SetParent(FirmingUIGroup.transform, false);
        RewardsUI.transform.SetParent(RewardsParent.transform, false);
        AchieveUI.transform.SetParent(AchievesParent.transform, false);
        AutoProductMsgText.transform.SetParent(AutoProductMsg.transform, false);
        AutoCompositeMsgText.transform.SetParent(AutoCompositeMsg.transform, false);

        foreach (var window in new GameObject[] { FirmingUIGroup, StageSelectUI, NationalTitleUI.gameObject, AchievesParent, ConfigUI.gameObject,
            LibraryZombieUI.gameObject, LibraryMonsterUI.gameObject, CandyReceivePopup.gameObject, NewZombieArriveUI.gameObject,
            MyBalloon.gameObject, DispatchRemainTime.gameObject })
            window.SetActive(false);
    }

    /// <summary>
    /// Closes whichever auto message is open, and its balloon.
    /// </summary>
    public void OnOkClick(Unit u)
    {
        MyBalloon.gameObject.SetActive(false);
        if (AutoProductMsg.gameObject.activeSelf)
            App.Instance.FadeOutWindow(AutoProductMsg.gameObject).Subscribe();
        if (AutoCompositeMsg.gameObject.activeSelf)
            App.Instance.FadeOutWindow(AutoCompositeMsg.gameObject).Subscribe();
    }

    /// <summary>
    /// No ad is offered for auto product (the message says so), so OK only closes the message.
    /// </summary>
    public void OnAutoProductOkClick(Unit u)
    {
        OnOkClick(u);
    }

    /// <summary>
    /// No ad is offered for auto composite (the message says so), so OK only closes the message.
    /// </summary>
    public void OnAutoCompositeOkClick(Unit u)
    {
        OnOkClick(u);
    }
}
