/*
 * Holds the UI parts of one monster slot; the write-only KillCount puts "x" plus App.Lang.Unit of
 * the count in the bottom text, and RemainCount hides the claim badge at 0 or shows e.g. "x3" for
 * 3.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 몬스터 도감 몬스터 아이템
/// </summary>
public class UILibraryMonsterItem : MonoBehaviour
{
    public Button Select;
    public Text BottomText;
    public RectTransform MonsterParent;
    public GameObject UnknownMask;
    public GameObject MonsterObj;
    public GameObject GoldAbleObj;
    public Text GoldAmount;
    public Text NameText;
    public Text RemainRewardCount;

    public int KillCount
    {
        set { this.BottomText.text = string.Format("x{0}", App.Instance.Lang.Unit(value)); }
    }
    public int RemainCount
    {
        set
        {
            if (value == 0)
            {
                this.RemainRewardCount.gameObject.SetActive(false);
            }
            else
            {
                this.RemainRewardCount.text = string.Format("x{0}", value);
                this.RemainRewardCount.gameObject.SetActive(true);
            }
        }
    }
}
