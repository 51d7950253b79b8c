using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// The challenge mission popup: one toggle per game mode, in the order of eGameMode. Beating the
/// boss of a toggle's stage unlocks it, which lets the next toggle be chosen.
/// </summary>
public class UINationalTitle : MonoBehaviour
{
    public List<Toggle> Toggles = new List<Toggle> { null, null, null };
    public Text LocakStackText;
    /// <summary>
    /// The boss monster ID that unlocks each toggle, by toggle index.
    /// </summary>
    public int[] NationalTitleStage = { 2001, 2005, 2010 };
    public Image WaveCup;
    public Button CloseButton;

    /// <summary>
    /// How far the effect index is from the object index.
    /// </summary>
    public int EffectOffset { get; set; }

    void Awake()
    {
        CloseButton.onClick.AddListener(() => App.Instance.FadeOutWindow(gameObject).Subscribe());

        // A boss counts as cleared once it has been killed.
        var up = App.Instance.UserProperty;
        for (int i = 0; i < NationalTitleStage.Length; i++)
            up.NationalTitleToggleUnlock[i] = up.MonsterKillCountDic[NationalTitleStage[i]] > 0;

        // Choosing a toggle sets its mode and turns the others off.
        for (int i = 0; i < Toggles.Count; i++)
        {
            Toggle toggle = Toggles[i];
            eGameMode mode = (eGameMode)i;
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (!isOn)
                    return;

                App.Instance.UserProperty.CurrentGameMode = mode;
                foreach (var other in Toggles)
                    if (other != toggle)
                        other.isOn = false;
            });
        }
    }
}
