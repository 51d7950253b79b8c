using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The showdown window: one item per showdown series (showdown stages 101, 111, ... 191, whose
/// clear dates are kept), each shown once its boss (2001, 2002, ...) has fallen and played once
/// per opening of the showdown. The showdown stays open for its open duration, then is closed for
/// its cool time, then opens again.
/// </summary>
public class UIShowdownWindow : MonoBehaviour
{
    public Button[] ShowdownButtons = new Button[10];
    public Button CloseButton;

    public void InitShowdownItems()
    {
        for (int i = 0; i < ShowdownButtons.Length; i++)
        {
            int stage = 101 + i * 10;
            ShowdownButtons[i].onClick.AddListener(() => App.Instance.GotoBattle(stage, true));
        }

        CloseButton.onClick.AddListener(() => App.Instance.FadeOutWindow(gameObject).Subscribe());
    }

    /// <summary>
    /// Whether the showdown is open now; once its cool time has passed it opens again from now.
    /// </summary>
    public static bool IsShowdownOpen()
    {
        var app = App.Instance;
        var coolTimeDic = app.UserProperty.CoolTimeDic;

        if (app.CurrentTime >= coolTimeDic[eCoolTime.ShowdownClose] + app.GameData.ShowdownCoolTime)
            coolTimeDic[eCoolTime.ShowdownClose] = app.CurrentTime + app.GameData.ShowdownOpenDuration;

        return app.CurrentTime < coolTimeDic[eCoolTime.ShowdownClose];
    }

    /// <summary>
    /// Opens the window while the showdown is open, with the series whose boss has fallen; one
    /// cleared in this opening waits for the next.
    /// </summary>
    public void GoToShowdown()
    {
        if (!IsShowdownOpen())
            return;

        var app = App.Instance;
        var up = app.UserProperty;
        DateTime openTime = up.CoolTimeDic[eCoolTime.ShowdownClose] - app.GameData.ShowdownOpenDuration;

        for (int i = 0; i < ShowdownButtons.Length; i++)
        {
            int stage = 101 + i * 10;
            ShowdownButtons[i].gameObject.SetActive(up.ShowdownClearDateDic.ContainsKey(stage) && up.MonsterKillCountDic[2001 + i] > 0);
            ShowdownButtons[i].interactable = ShowdownButtons[i].gameObject.activeSelf && up.ShowdownClearDateDic[stage] < openTime;
        }

        app.Sound.Fx.Play(eSFXType.UI, "UI_ListOpen");
        app.FadeInWindow(gameObject, 24).Subscribe();
    }
}
