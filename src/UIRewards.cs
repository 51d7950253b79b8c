using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rewards window. The rank reward pays the candy of each account level reached, once per
/// level; the hour reward pays the gold of the player's level once an hour; the ad-free reward
/// shows while the top banner is removed. The red dots tell whether a rank or hour reward waits.
/// </summary>
public class UIRewards : MonoBehaviour
{
    public Text RankRewardText;
    public Button RankRewardButton;
    public Text HourRewardText;
    public Button HourRewardButton;
    public GameObject AdFreeReward;

    public bool ShowRewardRedDot { get; set; }
    public bool ShowHourRedDot { get; set; }

    public Func<long, bool, bool, bool> ChangeGold { private get; set; }
    public Func<long, bool, bool, bool> ChangeGem { private get; set; }

    // The levels whose rank reward was paid and the time of the last hour reward are kept on the
    // phone.
    const string rankRewardKey = "RankRewardLevel";
    const string hourRewardKey = "HourRewardTime";
    static readonly TimeSpan hourRewardTime = TimeSpan.FromHours(1);

    void Awake()
    {
        RankRewardButton.onClick.AddListener(() =>
        {
            var app = App.Instance;
            int level = PlayerPrefs.GetInt(rankRewardKey, 0) + 1;
            ChangeGem(app.GameData.AccountDic[level].Gem, true, true);
            PlayerPrefs.SetInt(rankRewardKey, level);
            PlayerPrefs.Save();
            GetRankReward();
        });

        HourRewardButton.onClick.AddListener(() =>
        {
            var app = App.Instance;
            ChangeGold(app.GameData.AccountDic[app.UserProperty.AccountLevel].Gold, true, true);
            PlayerPrefs.SetString(hourRewardKey, app.CurrentTime.Ticks.ToString());
            PlayerPrefs.Save();
            GetHourReward();
        });
    }

    public void GetRankReward()
    {
        var app = App.Instance;
        int level = PlayerPrefs.GetInt(rankRewardKey, 0) + 1;

        // Past the last level of the table there is nothing more to pay.
        bool inTable = app.GameData.AccountDic.ContainsKey(level);
        ShowRewardRedDot = inTable && level <= app.UserProperty.AccountLevel;
        RankRewardText.text = inTable ? string.Format(app.Lang.Word(5400020), level, app.GameData.AccountDic[level].Gem) : string.Empty;
        setButton(RankRewardButton, ShowRewardRedDot);
    }

    public void GetHourReward()
    {
        var app = App.Instance;
        var lastTime = new DateTime(long.Parse(PlayerPrefs.GetString(hourRewardKey, "0")));
        TimeSpan remain = lastTime + hourRewardTime - app.CurrentTime;

        ShowHourRedDot = remain <= TimeSpan.Zero;
        HourRewardText.text = ShowHourRedDot
            ? string.Format(app.Lang.Word(5400021), app.Lang.Gold(app.GameData.AccountDic[app.UserProperty.AccountLevel].Gold, false))
            : app.Lang.TimeSecToHHMMSS((int)remain.TotalSeconds);
        setButton(HourRewardButton, ShowHourRedDot);
    }

    public void ControlAdFreeReward()
    {
        AdFreeReward.SetActive(!App.Instance.UserProperty.AllowTopADBanner);
    }

    void setButton(Button button, bool enable)
    {
        button.enabled = enable;
        button.image.color = enable ? Color.white : Color.gray;
    }
}
