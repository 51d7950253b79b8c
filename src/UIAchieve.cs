using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The achievements window: a tab for each kind of goal (composite, kill, launch, play time), each
/// listing its three goals with the count that App keeps. A reached goal pays its gem reward, and
/// the goal is taken off the count so that it goes on towards the goal again.
/// </summary>
public class UIAchieve : MonoBehaviour
{
    public Button CompositeTab;
    public Button KillTab;
    public Button LaunchTab;
    public Button PlayTimeTab;

    /// <summary>
    /// The three goals of the tab shown, tier A first.
    /// </summary>
    public Text[] GoalTexts = new Text[3];
    public Text[] CountTexts = new Text[3];
    public Text[] RewardTexts = new Text[3];
    public Button[] RewardButtons = new Button[3];

    public Button CloseButton;

    public Func<long, bool, bool, bool> ChangeGem { private get; set; }

    eAchieveItem firstItem = eAchieveItem.Composite_A;

    void Awake()
    {
        CompositeTab.onClick.AddListener(ChangeComposite);
        KillTab.onClick.AddListener(() => show(eAchieveItem.Kill_A));
        LaunchTab.onClick.AddListener(() => show(eAchieveItem.Launch_A));
        PlayTimeTab.onClick.AddListener(() => show(eAchieveItem.PlayTime_A));
        // The window is the group that holds this list.
        CloseButton.onClick.AddListener(() => App.Instance.FadeOutWindow(transform.parent.gameObject).Subscribe());

        for (int i = 0; i < RewardButtons.Length; i++)
        {
            int tier = i;
            RewardButtons[i].onClick.AddListener(() => getReward(firstItem + tier));
        }
    }

    public void ChangeComposite()
    {
        show(eAchieveItem.Composite_A);
    }

    void show(eAchieveItem first)
    {
        firstItem = first;

        var app = App.Instance;
        for (int i = 0; i < GoalTexts.Length; i++)
        {
            eAchieveItem item = first + i;
            AchievementDB db = app.GameData.AchieveDic[item];
            bool reached = app.IsOverAchieveGoal(item);

            GoalTexts[i].text = string.Format(app.Lang.Word(db.DiscriptStringID), db.Count);
            CountTexts[i].text = string.Format("{0:#,##0} / {1:#,##0}", app.UserProperty.AchievementStatusDic[item], db.Count);
            RewardTexts[i].text = db.GemReward.ToString();
            RewardButtons[i].enabled = reached;
            RewardButtons[i].image.color = reached ? Color.white : Color.gray;
        }
    }

    void getReward(eAchieveItem item)
    {
        var app = App.Instance;
        if (!app.IsOverAchieveGoal(item))
            return;

        app.SubtractAchieveValueByGoal(item);
        ChangeGem(app.GameData.AchieveDic[item].GemReward, true, true);
        app.UserProperty.SaveAllData();

        show(firstItem);
    }
}
