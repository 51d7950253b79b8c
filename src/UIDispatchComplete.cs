using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result popup for a finished dispatch, with optional gem and bonus rows.
/// </summary>
public class UIDispatchComplete : MonoBehaviour {

    public Button BackgroundBttn;
    public Text Gold;
    public Text Gem;
    public GameObject GemTextObj;
    public GameObject BonusObj;
    public Text BonusGold;
    /// <summary>
    /// The icons of the zombies that come back, one for each zombie that the largest dispatch row
    /// allows.
    /// </summary>
    public Image[] ZombieIcons = new Image[10];

    /// <summary>
    /// Shows the saved dispatch's gold and its bonus, and clears the zombie icons; the candy is drawn
    /// only when the dispatch finishes.
    /// </summary>
    public void DispatchCompleteReportUpdate()
    {
        App app = App.Instance;
        long reward = app.UserProperty.Dispatch.GoldReward;
        long addGold = Mathf.RoundToInt(reward * app.GameData.LobbyStatusDic[eLobbyStatus.AddDispatchReward]);

        Gold.text = app.Lang.Gold(reward);
        BonusObj.SetActive(addGold > 0);
        BonusGold.text = app.Lang.Gold(addGold);
        GemTextObj.SetActive(false);

        foreach (Image icon in ZombieIcons)
        {
            icon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the icon of a zombie that comes back in place INDEX.
    /// </summary>
    public void SetZombieInformationInDispatchCompleteUIIndex(Zombie zombie, int index)
    {
        ZombieIcons[index].sprite = App.Instance.ZomElements.GetIcon(zombie.ZombieID);
        ZombieIcons[index].gameObject.SetActive(true);
    }
}
