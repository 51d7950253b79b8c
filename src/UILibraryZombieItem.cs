/*
 * Holds the UI parts of one zombie or set slot; Level writes e.g. "Lv.350" to the bottom text, and
 * RemainCount hides the claim badge at 0 or shows e.g. "x2" for 2.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 좀비 도감 좀비 아이템
/// </summary>
public class UILibraryZombieItem : MonoBehaviour
{
    public Button Select;
    public Text BottomText;
    public RectTransform ZombieParent;
    public GameObject UnknownMask;
    public GameObject ZombieObj;
    public GameObject CandyAbleObj;
    public Text CandyAmount;
    public Text Discript;
    public Text NameText;
    public Text GetText;
    public Text RemainRewardCount;

    public int Level
    {
        set { this.BottomText.text = string.Format("Lv.{0}", value); }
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
