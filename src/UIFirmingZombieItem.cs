/*
 * Holds the widgets of one zombie upgrade row, including a trait section whose lock state is drawn
 * by two methods. They change only colours and a mask; nothing here blocks a button.
 */
using UnityEngine;
using Prilarix;
using UnityEngine.UI;

public class UIFirmingZombieItem : MonoBehaviour
{
    public int ID { get; set; }
    public int NameID { get; set; }

    public Image Icon;
    public Text Name;
    public Text Level;
    public Text CurrentAttPower;
    public Text CurrentAttCount;
    public Button LevelUpBttn;
    public Text LevelUpGold;
    public Text LevelUpValue;
    public GameObject MaxLevelMask;
    public bool IsMaxLevel { get; set; }

    public GameObject TraitObj;
    public Text TraitName;
    public Text TraitDiscript;
    public Button TraitChangeButton;
    public Text TraitLevelUpGem;

    // 특성 잠금
    public Button TraitLockButton;
    public Image TraitLockIcon;
    public GameObject TraitLockedMask;


    /// <summary>
    /// Shows the locked look: the lock button takes its pressed colour, the icon turns white, the
    /// change button takes its disabled colour and the mask appears.
    /// </summary>
    public void LockTraitChange()
    {
        TraitLockButton.image.color = TraitLockButton.colors.pressedColor;
        TraitLockIcon.color = Color.white;
        TraitChangeButton.image.color = TraitChangeButton.colors.disabledColor;
        TraitLockedMask.SetActive(true);
    }

    public void UnlockTraitChange()
    {
        TraitLockButton.image.color = TraitLockButton.colors.disabledColor;
        // Twice the lock button's disabled colour in every channel, alpha included. Unity's Color
        // multiplication doesn't clamp, so a grey of 0.5 becomes 1.0.
        TraitLockIcon.color = TraitLockButton.image.color * 2f;
        TraitLockedMask.SetActive(false);
    }
}
