using UnityEngine;
using System.Collections;
using Prilarix;
using BitBenderGames;
using UnityEngine.UI;

/// <summary>
/// Monster library with normal and boss tabs.
/// </summary>
public class UILibraryMonster : UIScrollView 
{
    public UILibraryMonsterNormal NormalTab;
    public UILibraryMonsterBoss BossTab;

    public GameObject RewardNoticeIcon { get; set; }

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

    /// <summary>
    /// The monster whose information the library shows.
    /// </summary>
    public int CurrentMonIndex { get; set; }

    public void ChangeMonsterInfo(int monIndex)
    {
        throw new System.NotImplementedException();
    }

    public void SetExpressionByToggle()
    {
        throw new System.NotImplementedException();
    }
}
