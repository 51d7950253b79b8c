/*
 * Builds and updates the boss tab of the monster library. Initialize lays out rows of two boss
 * slots from ID 2001 up to the game-data maximum, stopping after the row that ends at 2010, and
 * spreads the work over frames. RefreshUI then shows each slot's kill count and how many kill
 * rewards are left to claim. Bosses above the highest boss killed when Initialize starts are only
 * registered in itemList, with no model, name or click handler. A click claims one 10-kill step:
 * it pays LibKillReward gold through ChangeGold, redraws and fires onGetReward. RefreshUI needs
 * Initialize to have finished, since it walks itemList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 몬스터 도감 > 보스몬스터
/// </summary>
public class UILibraryMonsterBoss : UILibraryMonsterTab
{
    /// <summary>
    /// Last boss ID that gets a row; rows starting above it are skipped, so the highest slot built
    /// is 2010 (row 2009–2010).
    /// </summary>
    const int allowMaxID = 2010;

    /// <summary>
    /// Kills per reward step: each claim accepts this many more kills, and the claimable limit is
    /// the kill count rounded down to a multiple of it.
    /// </summary>
    const int rewardRepeat = 10;

    /// <summary>
    /// Must be set before any reward is clicked, since the click handler invokes it directly; its
    /// bool result is ignored.
    /// </summary>
    public System.Func<long, bool, bool, bool> ChangeGold { private get; set; }

    public IEnumerator Initialize()
    {
        int maxMonsterID = this.gd.MaxBossMonsterID;
        // Read once, before any row is built; it decides which slots get a model and a click
        // handler.
        int knownMaxID = this.getKnownMaxMonsterID();
        //2001~maxBossMonsterID
        for (int i = 2001; i < maxMonsterID + 1; i += 2)
        {
            if (i > allowMaxID) continue;

            GameObject lineObj = GameObject.Instantiate<GameObject>(this.App.UIElements.LibraryMonBossLine.gameObject);  //스트라이프
            lineObj.transform.SetParent(this.ItemParent);
            lineObj.transform.localScale = Vector3.one;
            UILibraryMonsterLine line = lineObj.GetComponent<UILibraryMonsterLine>();
            // One yield per row and one per built slot, so the list is created across frames
            // instead of in a single one.
            yield return null;
            for (int j = 0; j < 2; j++)
            {
                UILibraryMonsterItem item = line.MonItem[j];
                // Slot j of row i holds boss i + j; e.g. row 2003 holds 2003 and 2004.
                int monID = i + j;
                // Unknown bosses are registered only so RefreshUI can mask them; they keep no
                // MonsterObj and get no click handler.
                if (monID > knownMaxID)
                {
                    item.RemainCount = 0;
                    this.itemList.Add(monID, item);
                    continue;
                }

                GameObject refMonObj = this.App.MonElements.GetBossPrefab(monID).gameObject;

                GameObject copyMonObj = GameObject.Instantiate<GameObject>(refMonObj);
                item.MonsterObj = copyMonObj;
                copyMonObj.transform.SetParent(item.MonsterParent);
                // Per-boss vertical offsets: 2001 stays centred, 2003, 2006 and 2009 drop by 1.9,
                // 1.95 and 3.6, and every other boss by 0.4.
                if (monID == 2001)
                {
                    copyMonObj.transform.localPosition = Vector3.zero;
                }
                else if (monID == 2003)
                {
                    Vector3 pos = Vector3.zero;
                    pos.y -= 1.9f;
                    copyMonObj.transform.localPosition = pos;
                }
                else if (monID == 2006)
                {
                    Vector3 pos = Vector3.zero;
                    pos.y -= 1.95f;
                    copyMonObj.transform.localPosition = pos;
                }
                else if (monID == 2009)
                {
                    Vector3 pos = Vector3.zero;
                    pos.y -= 3.6f;
                    copyMonObj.transform.localPosition = pos;
                }
                else
                {
                    Vector3 pos = Vector3.zero;
                    pos.y -= 0.4f;
                    copyMonObj.transform.localPosition = pos;
                }

                float monSize = this.getSize(copyMonObj);
                if (monID == 2001)
                {
                    monSize *= 0.6f;
                }
                else if (monID == 2006)
                {
                    monSize *= 2.2f;
                }
                else if (monID == 2010)
                {
                    monSize *= 1.3f;
                }

                // Scale is inverse to collider size, so bigger bosses shrink: radius 2 gives 17 /
                // 2 = 8.5, while boss 2001 with radius 2 uses 2 × 0.6 = 1.2 and gets about 14.2.
                // It multiplies the slot's existing scale.
                float viewSize = 17f / monSize;
                item.MonsterParent.localScale *= viewSize;

                Monster copyMon = copyMonObj.GetComponent<Monster>();
                copyMon.MonsterID = monID;
                copyMon.SetIconMode(false);

                // The name is written now and on every language change; the action returned by
                // Subscribe is kept in txtCanceler and called from the base tab's OnDestroy.
                System.Action applyWord = () => { item.NameText.text = this.App.Lang.Word(monID); };
                this.txtCanceler.Add(this.App.OnChangeLang.Subscribe(
                    (lang) =>
                    {
                        applyWord();
                    }));
                item.NameText.text = this.App.Lang.Word(monID);
                item.NameText.gameObject.SetActive(true);

                // RemainCount 0 hides the badge until RefreshUI computes the real count.
                item.RemainCount = 0;
                this.itemList.Add(monID, item);

                yield return null;
            }
        }

        //클릭에 대한 이벤트 등록
        foreach (int monID in this.itemList.Keys)
        {
            if (monID > knownMaxID) continue;
            System.IDisposable canceler = this.itemList[monID].Select.OnClickAsObservable().Subscribe(_ =>
            {
                // Claims one step and pays the same LibKillReward for every step; RefreshUI
                // disables the button once nothing is left, which stops further clicks.
                this.up.LibMonKillRewardAcceptDic[monID] += rewardRepeat;

                long reward = this.gd.MonsterDic[monID].LibKillReward;
                this.ChangeGold(reward, true, true);
                this.RefreshUI();
                this.onGetReward.Say();
            });
            // Disposed in the base tab's OnDestroy.
            this.cancelers.Add(canceler);
        }
    }

    public void RefreshUI()
    {
        foreach (int monID in this.itemList.Keys)
        {
            // A zero kill count masks the slot whatever knownMaxID is, so known IDs below the
            // highest kill that were never killed are masked too.
            if (this.up.MonsterKillCountDic[monID] == 0)
            {
                this.itemList[monID].UnknownMask.SetActive(true);
                this.itemList[monID].GoldAbleObj.SetActive(false);
                this.itemList[monID].BottomText.gameObject.SetActive(false);
                this.itemList[monID].NameText.gameObject.SetActive(false);
                this.itemList[monID].Select.image.color = this.disableColor;
                this.itemList[monID].Select.enabled = false;
            }
            else
            {
                this.itemList[monID].UnknownMask.SetActive(false);
                this.itemList[monID].MonsterObj.SetActive(true);
                this.itemList[monID].BottomText.gameObject.SetActive(true);
                this.itemList[monID].NameText.gameObject.SetActive(true);

                int killCount = this.up.MonsterKillCountDic[monID];

                //UI갱신
                this.itemList[monID].KillCount = killCount;

                //획득할 수 있는 보상이 남았나
                int limitLevel = (killCount / rewardRepeat) * rewardRepeat;
                // 37 kills give a limit of 30. With 10 accepted, the else branch shows (30 − 10) /
                // 10 = 2 claims left; with 30 accepted, nothing is left.
                if (this.up.LibMonKillRewardAcceptDic[monID] >= limitLevel)
                {
                    this.itemList[monID].RemainCount = 0;
                    this.itemList[monID].Select.image.color = this.disableColor;
                    this.itemList[monID].Select.enabled = false;
                    this.itemList[monID].GoldAbleObj.SetActive(false);
                }
                else
                {
                    this.itemList[monID].Select.image.color = this.enableColor;
                    this.itemList[monID].Select.enabled = true;

                    long getGoldAmount = this.gd.MonsterDic[monID].LibKillReward;
                    // The gold text shows one claim's reward, not the total of all remaining
                    // claims.
                    this.itemList[monID].GoldAmount.text = this.App.Lang.Gold(getGoldAmount, true);
                    this.itemList[monID].GoldAbleObj.SetActive(true);

                    int remainCount = (limitLevel - this.up.LibMonKillRewardAcceptDic[monID]) / rewardRepeat;
                    this.itemList[monID].RemainCount = remainCount;
                }
            }
        }
    }

    /// <summary>
    /// Looks only at the boss IDs that have rows (2000 to allowMaxID) and returns true at the first
    /// one with an unclaimed step.
    /// </summary>
    public bool IsExistLibMonBossReward()
    {
        // Reads the kill table rather than itemList, so it does not depend on the slots Initialize
        // builds.
        foreach (int monID in this.up.MonsterKillCountDic.Keys)
        {
            if (monID < 2000 || monID > allowMaxID) continue;

            // Zero kills give a limit of 0, which any accepted count already meets.
            if (this.up.MonsterKillCountDic[monID] == 0) continue;

            int killCount = this.up.MonsterKillCountDic[monID];
            int limitLevel = (killCount / rewardRepeat) * rewardRepeat;

            //획득할 수 있는 보상이 남았나
            if (this.up.LibMonKillRewardAcceptDic[monID] >= limitLevel)
            {
                continue;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the highest ID from 2000 to 3000 with at least one kill, or 0 when there is none,
    /// which makes every slot unknown.
    /// </summary>
    private int getKnownMaxMonsterID()
    {
        int maxID = 0;
        Dictionary<int, int> monKillCountDic = this.App.UserProperty.MonsterKillCountDic;
        foreach (int monID in monKillCountDic.Keys)
        {
            if (monID < 2000) continue;
            if (monID > 3000) continue;
            if (monKillCountDic[monID] > 0 && maxID < monID)
            {
                maxID = monID;
            }
        }
        return maxID;
    }

    /// <summary>
    /// Circle radius if present, else the larger box side (1.5 × 3 gives 3), else 1.
    /// </summary>
    private float getSize(GameObject mon)
    {
        CircleCollider2D cir = mon.GetComponent<CircleCollider2D>();
        if (cir != null)
        {
            return cir.radius;
        }

        BoxCollider2D box = mon.GetComponent<BoxCollider2D>();
        if (box != null)
        {
            float w = box.size.x;
            float h = box.size.y;
            return w > h ? w : h;
        }
        return 1f;
    }
}
