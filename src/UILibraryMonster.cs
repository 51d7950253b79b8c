using UnityEngine;
using System.Collections;
using Prilarix;
using BitBenderGames;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Monster library with normal and boss tabs.
/// </summary>
public class UILibraryMonster : UIScrollView 
{
    public UILibraryMonsterNormal NormalTab;
    public UILibraryMonsterBoss BossTab;

    public GameObject RewardNoticeIcon { get; set; }

    public Button CloseButton;

    void Start()
    {
        CloseButton.onClick.AddListener(() => App.Instance.FadeOutWindow(gameObject).Subscribe());
    }

    private bool initialized;
    public bool Initialized { get { return initialized; } }

    /// <summary>
    /// Write-only; passes the same gold callback to both tabs.
    /// </summary>
    public System.Func<long, bool, bool, bool> ChangeGold 
    {
        set
        {
            NormalTab.ChangeGold = value;
            BossTab.ChangeGold = value;
        }
    }

    /// <summary>
    /// Both tabs finish initializing before their click handlers are attached.
    /// </summary>
    public IEnumerator Initialize()
    {
        yield return NormalTab.Initialize();
        yield return BossTab.Initialize();

        NormalTab.TabBttn.onClick.AddListener(() => 
        {
            NormalTab.RefreshUI();
            App.Instance.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
        });

        BossTab.TabBttn.onClick.AddListener(() => 
        {
            BossTab.RefreshUI();
            App.Instance.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
        });

        initialized = true;
    }

    /// <summary>
    /// Simulates a normal tab click, which also plays the open sound.
    /// </summary>
    public void RefreshUI()
    {
        NormalTab.TabBttn.onClick.Invoke();
    }

    /// <summary>
    /// RewardNoticeIcon must be assigned first; the icon is hidden, then shown if either tab has a
    /// reward.
    /// </summary>
    public bool IsExistLibMonReward()
    {
        RewardNoticeIcon.SetActive(false);
        if (NormalTab.IsExistLibMonNormalReward() || BossTab.IsExistLibMonBossReward())
        {
            RewardNoticeIcon.SetActive(true);
            return true;
        }
        else
            return false;
    }

    private bool inInitProgress;

    /// <summary>
    /// The tab that the library shows: 0 the normal monsters, 1 the bosses.
    /// </summary>
    public int CurrentMonIndex { get; set; }

    /// <summary>
    /// Shows tab MONINDEX. The first call builds both tabs over the next frames, then shows it.
    /// </summary>
    public void ChangeMonsterInfo(int monIndex)
    {
        CurrentMonIndex = monIndex;
        if (!initialized && !inInitProgress)
        {
            inInitProgress = true;
            StartCoroutine(initializeAndShow());
        }
    }

    private IEnumerator initializeAndShow()
    {
        yield return Initialize();
        inInitProgress = false;
        SetExpressionByToggle();
    }

    /// <summary>
    /// Shows the tab that CurrentMonIndex names, as a tap on its tab button does (the buttons answer
    /// once the tabs are built), and brings the other tab's kill counts and rewards up to date too.
    /// </summary>
    public void SetExpressionByToggle()
    {
        if (CurrentMonIndex == 0)
        {
            BossTab.RefreshUI();
            NormalTab.TabBttn.onClick.Invoke();
        }
        else
        {
            NormalTab.RefreshUI();
            BossTab.TabBttn.onClick.Invoke();
        }
    }
}
