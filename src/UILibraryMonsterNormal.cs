/*
 * Builds and updates the normal-monster tab of the library. Initialize lays out rows of five
 * slots, one row per block of five IDs from 1001 up to the game-data maximum, stopping at the row
 * that ends at 1050. RefreshUI then shows kill counts and claimable rewards. Monsters above the
 * highest normal ID killed when Initialize starts are registered without a model or click handler.
 * A click claims one 100-kill step, pays LibKillReward gold through ChangeGold, redraws and fires
 * onGetReward. RefreshUI needs Initialize to have finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 몬스터 도감 > 일반몬스터
/// </summary>
public class UILibraryMonsterNormal : UILibraryMonsterTab
{
    /// <summary>
    /// Last row-end ID built; rows ending above it are skipped, and IsExistLibMonNormalReward
    /// ignores IDs past it.
    /// </summary>
    const int allowMaxID = 1050;

    /// <summary>
    /// Kills per reward step, ten times the boss tab's step; each claim accepts this many kills.
    /// </summary>
    const int rewardCount = 100;

    /// <summary>
    /// Must be set before any reward is clicked, since the click handler invokes it directly.
    /// </summary>
    public System.Func<long, bool, bool, bool> ChangeGold { private get; set; }

    public IEnumerator Initialize()
    {
        int maxMonsterID = this.gd.MaxNormalMonsterID;
        int knownMaxID = this.getKnownMaxMonsterID();
        // i is the last ID of each row: 1005, 1010, and so on.
        for (int i = 1005; i < maxMonsterID + 1; i += 5)
        {
            if (i > allowMaxID) continue;

            GameObject lineObj = GameObject.Instantiate<GameObject>(this.App.UIElements.LibraryMonNormalLine.gameObject);  //스트라이프
            lineObj.transform.SetParent(this.ItemParent);
            lineObj.transform.localScale = Vector3.one;
            UILibraryMonsterLine line = lineObj.GetComponent<UILibraryMonsterLine>();
            // One yield per row and one per built slot spreads the build across frames.
            yield return null;
            for (int j = 4; j > -1; j--)
            {
                // j runs from 4 down to 0, so slot 4 − j holds monster i − j: row 1005 fills slots
                // 0–4 with 1001–1005 in ascending order.
                UILibraryMonsterItem item = line.MonItem[4 - j];
                int monID = i - j;
                // Unseen monsters get only an itemList entry so RefreshUI can mask them; they have
                // no MonsterObj and no click handler.
                if (monID > knownMaxID)
                {
                    item.RemainCount = 0;
                    this.itemList.Add(monID, item);
                    continue;
                }

                GameObject refMonObj = this.App.MonElements.GetPrefab(monID).gameObject;

                GameObject copyMonObj = GameObject.Instantiate<GameObject>(refMonObj);
                item.MonsterObj = copyMonObj;
                copyMonObj.transform.SetParent(item.MonsterParent);
                // Horizontal nudges for six monsters; every other monster sits at the slot's
                // origin.
                if (monID == 1016)
                {
                    copyMonObj.transform.localPosition = new Vector3(-0.2f, 0f, 0);
                }
                else if (monID == 1017)
                {
                    copyMonObj.transform.localPosition = new Vector3(-0.075f, 0, 0);
                }
                else if (monID == 1018)
                {
                    copyMonObj.transform.localPosition = new Vector3(-0.3f, 0, 0);
                }
                else if (monID == 1019)
                {
                    copyMonObj.transform.localPosition = new Vector3(-0.35f, 0, 0);
                }
                else if (monID == 1020)
                {
                    copyMonObj.transform.localPosition = new Vector3(0.15f, 0, 0);
                }
                else if (monID == 1026)
                {
                    copyMonObj.transform.localPosition = new Vector3(-0.225f, 0, 0);
                }
                else
                {
                    copyMonObj.transform.localPosition = Vector3.zero;
                }

                // Only the seven listed monsters keep a size based on their collider; for every
                // other monster the size is reset to 1.
                float monSize = this.getSize(copyMonObj);

                if (monID == 1029)
                {
                    monSize *= 0.8f;
                }
                else if (monID == 1041)
                {
                    monSize *= 0.85f;
                }
                else if (monID == 1042)
                {
                    monSize *= 0.85f;
                }
                else if (monID == 1043)
                {
                    monSize *= 1.15f;
                }
                else if (monID == 1044)
                {
                    monSize *= 0.85f;
                }
                else if (monID == 1045)
                {
                    monSize *= 1f;
                }
                else if (monID == 1049)
                {
                    monSize *= 0.85f;
                }
                else
                {
                    monSize = 1f;
                }

                // Unlike the boss tab, scale grows with size: the default is 20, and monster 1043
                // with a 1 × 0.5 box gets 20 × 1 × 1.15 = 23. The result multiplies the slot's
                // existing scale.
                item.MonsterParent.localScale *= (20f * monSize);


                Monster copyMon = copyMonObj.GetComponent<Monster>();

                copyMon.MonsterID = monID;
                copyMon.SetIconMode(false);

                // The name is refreshed on each language change; the returned action goes to
                // txtCanceler and is called in the base tab's OnDestroy.
                System.Action applyWord = () => { item.NameText.text = this.App.Lang.Word(monID); };
                this.txtCanceler.Add(this.App.OnChangeLang.Subscribe(
                    (lang) =>
                    {
                        applyWord();
                    }));
                item.NameText.text = this.App.Lang.Word(monID);
                item.NameText.gameObject.SetActive(true);

                item.RemainCount = 0;
                this.itemList.Add(monID, item);

                yield return null;
            }
        }

        //클릭에 대한 이벤트 등록
        foreach (int monID in this.itemList.Keys)
        {
            // Slots above knownMaxID get no click handler.
            if (monID > knownMaxID) continue;

            System.IDisposable canceler = this.itemList[monID].Select.OnClickAsObservable().Subscribe(_ =>
            {
                // One claim accepts 100 more kills and pays one LibKillReward; RefreshUI disables
                // the button when no step remains, so clicks stop at the limit.
                this.up.LibMonKillRewardAcceptDic[monID] += rewardCount;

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
            // Zero kills mask the slot and disable its button, both for unseen monsters and for
            // known ones never killed.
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
                int limitLevel = (killCount / rewardCount) * rewardCount;
                // 250 kills give a limit of 200. With 100 accepted, (200 − 100) / 100 = 1 claim is
                // left and the button is enabled; with 200 accepted, it is disabled.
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
                    // Shows the gold for a single claim.
                    this.itemList[monID].GoldAmount.text = this.App.Lang.Gold(getGoldAmount, true);
                    this.itemList[monID].GoldAbleObj.SetActive(true);

                    int remainCount = (limitLevel - this.up.LibMonKillRewardAcceptDic[monID]) / rewardCount;
                    this.itemList[monID].RemainCount = remainCount;
                }
            }
        }
    }

    /// <summary>
    /// Looks only at the IDs that have rows (up to allowMaxID) and returns at the first unclaimed
    /// step.
    /// </summary>
    public bool IsExistLibMonNormalReward()
    {
        // Reads the kill table, not itemList, and returns at the first monster with an open step.
        foreach (int monID in this.up.MonsterKillCountDic.Keys)
        {
            // Only the upper bound is checked, so any ID up to 1050 in the kill table counts.
            if (monID > allowMaxID) continue;

            // Zero kills give a limit of 0, which is already met.
            if (this.up.MonsterKillCountDic[monID] == 0) continue;

            int killCount = this.up.MonsterKillCountDic[monID];
            int limitLevel = (killCount / rewardCount) * rewardCount;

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
    /// Highest ID up to 2000 with a kill, or 0 if there is none, which marks every slot unknown.
    /// </summary>
    private int getKnownMaxMonsterID()
    {
        int maxID = 0;
        Dictionary<int, int> monKillCountDic = this.App.UserProperty.MonsterKillCountDic;
        foreach (int monID in monKillCountDic.Keys)
        {
            if (monID > 2000) continue;
            if (monKillCountDic[monID] > 0 && maxID < monID)
            {
                maxID = monID;
            }
        }

        return maxID;
    }

    /// <summary>
    /// Circle radius, else the larger box side, else 1; Initialize keeps the result only for the
    /// seven listed monsters.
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
