/*
 * Builds and updates the zombie library window. ChangeZomList starts a one-time build in a
 * coroutine, and Initialize lays out rows of five zombies from 101 up to MaxZombieID, plus one
 * set-reward slot per row, yielding between items. RefreshUI shows each zombie's level, the level
 * rewards left in 100-level steps and each row's set reward, then updates RewardNoticeIcon through
 * IsExistLibZomReward. Clicks claim one level step or a row's set reward, pay it through ChangeGem
 * and redraw. initialized and InInitProgress stop the build from starting twice and keep redraws
 * from running before the lists are filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 좀비 도감
/// </summary>
public class UILibraryZombie : UIScrollView
{
    public Transform ItemParent;
    public bool Initialized { get { return this.initialized; } }
    /// <summary>
    /// Must be assigned before RefreshUI or IsExistLibZomReward runs, as both switch it on or off.
    /// </summary>
    public GameObject RewardNoticeIcon { get; set; }


    /// <summary>
    /// Level step per zombie reward.
    /// </summary>
    const int rewardRepeat = 100;

    private bool initialized = false;
    private UserProperty up;
    private GameData gd;
    private App App;
    /// <summary>
    /// True while Initialize runs; ChangeZomList checks it so a second build does not start.
    /// </summary>
    public bool InInitProgress;

    /// <summary>
    /// Zombie slots are keyed by zombie ID; setItemList holds each row's set slot, keyed by the
    /// row's last ID (105, 110, and so on).
    /// </summary>
    private Dictionary<int, UILibraryZombieItem> itemList = new Dictionary<int, UILibraryZombieItem>();
    private Dictionary<int, UILibraryZombieItem> setItemList = new Dictionary<int, UILibraryZombieItem>();
    private List<System.IDisposable> cancelers = new List<System.IDisposable>();
    protected List<System.Action> txtCanceler = new List<System.Action>();
    private readonly Color enableColor = new Color(61f / 255f, 136f / 255f, 189f / 255f, 102f / 255f);
    private readonly Color setEnableColor = new Color(61f / 255f, 136f / 255f, 189f / 255f, 1f);
    private readonly Color disableColor = new Color(51f / 255f, 51f / 255f, 51f / 255f, 51f / 255f);

    public Button CloseButton;

    private void Awake()
    {
        this.up = App.Instance.UserProperty;
        this.gd = App.Instance.GameData;
        this.App = App.Instance;
        // Close fades this window out through App.FadeOutWindow, subscribing to the result with no
        // handlers.
        CloseButton.onClick.AddListener(() => this.App.FadeOutWindow(gameObject).Subscribe());
    }

    /// <summary>
    /// Must be set before any reward is clicked; both click handlers call it directly with the
    /// reward and two true flags.
    /// </summary>
    public System.Func<long, bool, bool, bool> ChangeGem { private get; set; }

    public IEnumerator Initialize()
    {
        this.InInitProgress = true;
        int MaxGradeID = this.gd.MaxZombieID;

        // Every zombie up to the maximum gets a full slot, known or not; RefreshUI masks the
        // unknown ones.
        for (int i = 105; i < MaxGradeID + 1; i += 5)
        {
            GameObject lineObj = GameObject.Instantiate<GameObject>(this.App.UIElements.LibraryZomLine.gameObject);  //스트라이프
            lineObj.transform.SetParent(this.ItemParent);
            lineObj.transform.localScale = Vector3.one;
            UILibraryZombieLine line = lineObj.GetComponent<UILibraryZombieLine>();
            yield return null;
            for (int j = 4; j > -1; j--)
            {
                // Slot 4 − j holds zombie i − j, so row 105 holds 101–105 from left to right.
                UILibraryZombieItem item = line.ZomItem[4 - j];
                int zomID = i - j;

                GameObject refZomObj = this.App.ZomElements.GetPrefab(zomID).gameObject;

                GameObject copyZomObj = GameObject.Instantiate<GameObject>(refZomObj);
                item.ZombieObj = copyZomObj;
                copyZomObj.transform.SetParent(item.ZombieParent);
                copyZomObj.transform.localPosition = Vector3.zero;
                // Scale 20, cut to 20 × 0.88 = 17.6 from zombie 136 on; both steps multiply the
                // slot's existing scale.
                item.ZombieParent.localScale *= 20f;    // 좀비확대
                if (zomID >= 136)
                {
                    item.ZombieParent.localScale *= 0.88f;   //큰 좀비 때문에 축소
                }

                Zombie copyZom = copyZomObj.GetComponent<Zombie>();
                copyZom.ZombieID = zomID;
                copyZom.SetIconMode(false);

                // The name is refreshed on each language change; the returned action is called in
                // OnDestroy.
                System.Action applyWord = () => { item.NameText.text = this.App.Lang.Word(zomID); };
                this.txtCanceler.Add(this.App.OnChangeLang.Subscribe(
                    (lang) =>
                    {
                        applyWord();
                    }));
                item.NameText.text = this.App.Lang.Word(zomID);
                item.NameText.gameObject.SetActive(true);

                item.RemainCount = 0;
                this.itemList.Add(zomID, item);

                yield return null;
            }
            this.setItemList.Add(i, line.SetBttn);    //마지막 아이템

        }

        //클릭에 대한 이벤트 등록
        foreach (int zomID in this.itemList.Keys)
        {
            System.IDisposable canceler = this.itemList[zomID].Select.OnClickAsObservable().Subscribe(_ =>
            {
                // Accepts one 100-level step, then pays the reward stored for the newly accepted
                // level: with 100 accepted, a click moves it to 200 and pays
                // LibraryLvRewardDic[200], the amount RefreshUI showed.
                this.up.LibZomLvRewardAcceptDic[zomID] += rewardRepeat;

                int acceptLevel = this.up.LibZomLvRewardAcceptDic[zomID];

                int reward = this.gd.ZombieDic[zomID].LibraryLvRewardDic[acceptLevel];
                this.ChangeGem(reward, true, true);
                this.RefreshUI();
            });
            this.cancelers.Add(canceler);

            // Only row-end IDs own a set slot, and a set already claimed when Initialize runs gets
            // no handler; a set claimed later is blocked because RefreshUI disables its button.
            if ((zomID - 100) % 5 == 0 && !this.up.LibZomSetRewardAcceptDic[zomID])
            {
                System.IDisposable canceler2 = this.setItemList[zomID].Select.OnClickAsObservable().Subscribe(_ =>
                {
                    int reward = this.gd.ZombieSetReward[zomID];
                    this.ChangeGem(reward, true, true);
                    // Marked as claimed before the redraw so RefreshUI greys the set out.
                    this.up.LibZomSetRewardAcceptDic[zomID] = true;
                    this.RefreshUI();
                });
                this.cancelers.Add(canceler2);
            }
        }
        // initialized is set before InInitProgress is cleared, so ChangeZomList never sees both as
        // false once the build is done.
        this.initialized = true;
        this.InInitProgress = false;
    }

    public void RefreshUI()
    {
        //일반좀비
        int maxAllowableZomID = this.gd.MaxZombieID;
        // Zombies above the highest grade owned are shown as unknown; the same bound decides which
        // sets can be claimed.
        int knownMaxID = this.up.MaxGradeZombieID;
        // Needs a slot for every ID from 101 to MaxZombieID, so it only runs after Initialize.
        for (int zomID = 101; zomID < maxAllowableZomID + 1; zomID++)
        {
            //알려지지 않은 좀비
            if (zomID > knownMaxID)
            {
                this.itemList[zomID].UnknownMask.SetActive(true);
                this.itemList[zomID].ZombieObj.SetActive(false);
                this.itemList[zomID].CandyAbleObj.SetActive(false);
                this.itemList[zomID].BottomText.gameObject.SetActive(false);
                this.itemList[zomID].NameText.gameObject.SetActive(false);
                this.itemList[zomID].Select.image.color = this.disableColor;
                this.itemList[zomID].Select.enabled = false;
                continue;
            }

            this.itemList[zomID].UnknownMask.SetActive(false);
            this.itemList[zomID].ZombieObj.SetActive(true);
            this.itemList[zomID].BottomText.gameObject.SetActive(true);
            this.itemList[zomID].NameText.gameObject.SetActive(true);

            int zomLevel = this.up.ZombieLevelDic[zomID];

            //UI갱신
            this.itemList[zomID].Level = zomLevel;

            //획득할 수 있는 보상이 남았나
            int limitLevel = (zomLevel / rewardRepeat) * rewardRepeat;
            // Level 350 gives a limit of 300. With 100 accepted, the button shows the reward for
            // level 200 and (300 − 100) / 100 = 2 claims left; with 300 accepted, it is disabled.
            if (this.up.LibZomLvRewardAcceptDic[zomID] >= limitLevel)
            {
                this.itemList[zomID].RemainCount = 0;
                this.itemList[zomID].Select.image.color = this.disableColor;
                this.itemList[zomID].Select.enabled = false;
                this.itemList[zomID].CandyAbleObj.SetActive(false);
            }
            else
            {
                this.itemList[zomID].Select.image.color = this.enableColor;
                this.itemList[zomID].Select.enabled = true;

                // Shows what the next click pays: the reward one step above the accepted level.
                int getLevel = this.up.LibZomLvRewardAcceptDic[zomID] + rewardRepeat;
                int getCandyAmount = this.gd.ZombieDic[zomID].LibraryLvRewardDic[getLevel];
                // The format groups thousands, so 12500 shows as 12,500.
                this.itemList[zomID].CandyAmount.text = string.Format("{0:#,###}", getCandyAmount);
                this.itemList[zomID].CandyAbleObj.SetActive(true);

                int remainCount = (limitLevel - this.up.LibZomLvRewardAcceptDic[zomID]) / rewardRepeat;
                this.itemList[zomID].RemainCount = remainCount;
            }
        }

        //세트아이템
        for (int zomSetID = 105; zomSetID < maxAllowableZomID + 1; zomSetID += 5)
        {
            // Every part is hidden first; each case below turns on only what it needs.
            this.setItemList[zomSetID].CandyAbleObj.SetActive(false);
            this.setItemList[zomSetID].UnknownMask.SetActive(false);
            this.setItemList[zomSetID].ZombieParent.gameObject.SetActive(false);
            this.setItemList[zomSetID].BottomText.gameObject.SetActive(false);
            this.setItemList[zomSetID].Discript.gameObject.SetActive(false);
            this.setItemList[zomSetID].NameText.gameObject.SetActive(false);
            this.setItemList[zomSetID].GetText.gameObject.SetActive(false);

            // The set name uses word ID zomSetID + 900000, e.g. 900105 for the set ending at 105.
            int wordID = zomSetID + 900000;
            this.setItemList[zomSetID].NameText.text = this.App.Lang.Word(wordID);

            // Unknown sets show the mask, and claimed ones show their description and name; both
            // end greyed out and disabled.
            if ((zomSetID > knownMaxID) || (this.up.LibZomSetRewardAcceptDic[zomSetID]))
            {
                if (zomSetID > knownMaxID)
                {
                    this.setItemList[zomSetID].UnknownMask.SetActive(true);
                }
                else
                {
                    this.setItemList[zomSetID].Discript.gameObject.SetActive(true);
                    this.setItemList[zomSetID].NameText.gameObject.SetActive(true);
                }
                this.setItemList[zomSetID].CandyAbleObj.SetActive(false);
                this.setItemList[zomSetID].GetText.gameObject.SetActive(false);
                this.setItemList[zomSetID].Select.image.color = Color.gray;
                this.setItemList[zomSetID].Select.enabled = false;
                continue;
            }

            // A known, unclaimed set is fully opaque and clickable, with its gem amount and
            // GetText shown.
            this.setItemList[zomSetID].Select.image.color = this.setEnableColor;
            this.setItemList[zomSetID].Select.enabled = true;

            int getCandyAmount = this.gd.ZombieSetReward[zomSetID];
            this.setItemList[zomSetID].CandyAbleObj.SetActive(true);
            this.setItemList[zomSetID].CandyAmount.text = string.Format("{0:#,###}", getCandyAmount);
            this.setItemList[zomSetID].NameText.gameObject.SetActive(true);
            this.setItemList[zomSetID].GetText.gameObject.SetActive(true);
        }

        // Refreshes RewardNoticeIcon after every redraw.
        this.IsExistLibZomReward();
    }

    /// <summary>
    /// Clears the icon, then turns it on and returns true at the first known zombie with an open
    /// level step or the first known, unclaimed set. It reads only user data, so it does not need
    /// Initialize.
    /// </summary>
    public bool IsExistLibZomReward()
    {
        this.RewardNoticeIcon.SetActive(false);
        int knownMaxID = this.up.MaxGradeZombieID;
        foreach (int zomID in this.up.ZombieLevelDic.Keys)
        {
            if (zomID > knownMaxID) continue;

            int zomLevel = this.up.ZombieLevelDic[zomID];
            int limitLevel = (zomLevel / rewardRepeat) * rewardRepeat;
            //획득할 수 있는 보상이 남았나
            if (this.up.LibZomLvRewardAcceptDic[zomID] >= limitLevel)
            {
                continue;
            }
            else
            {
                this.RewardNoticeIcon.SetActive(true);
                return true;
            }
        }

        // Checks every key in the set table, counting a set as known when its ID is at or below
        // MaxGradeZombieID.
        foreach (int zomSetID in this.up.LibZomSetRewardAcceptDic.Keys)
        {
            if (zomSetID > knownMaxID || this.up.LibZomSetRewardAcceptDic[zomSetID]) continue;

            this.RewardNoticeIcon.SetActive(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Disposes the click subscriptions and calls each action returned by the language
    /// subscriptions.
    /// </summary>
    private void OnDestroy()
    {
        foreach (System.IDisposable d in this.cancelers)
        {
            d.Dispose();
        }

        for (int i = 0; i < this.txtCanceler.Count; i++)
        {
            this.txtCanceler[i]();
        }
    }

    /// <summary>
    /// The list that the library shows (it has the one, 0: the zombies by grade) and the zombie
    /// whose level and rewards were asked for last.
    /// </summary>
    public int CurrentZombieTypeIndex { get; set; }
    public int CurrentZombieIndex { get; set; }

    /// <summary>
    /// Shows list TYPEINDEX. The first call builds it over the next frames, then shows the levels
    /// and rewards; later calls show them again when REFRESH says so.
    /// </summary>
    public void ChangeZomList(int typeIndex, bool refresh)
    {
        CurrentZombieTypeIndex = typeIndex;
        // A call made while the build is still running does nothing: neither branch passes until
        // initialized is set at the end of Initialize.
        if (!this.initialized && !this.InInitProgress)
            StartCoroutine(initializeAndShow());
        else if (refresh && this.initialized)
            RefreshUI();
    }

    /// <summary>
    /// Runs Initialize to completion as a nested coroutine, then draws the list once.
    /// </summary>
    private IEnumerator initializeAndShow()
    {
        yield return Initialize();
        RefreshUI();
    }

    /// <summary>
    /// Keeps ZOMBIEINDEX as the zombie asked for and, once the list is built, shows every zombie's
    /// level and the rewards left to claim.
    /// </summary>
    public void ChangeZomInfo(int zombieIndex)
    {
        // The index is only stored; the redraw covers all zombies.
        CurrentZombieIndex = zombieIndex;
        if (this.initialized)
            RefreshUI();
    }
}
