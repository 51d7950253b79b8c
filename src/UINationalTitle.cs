using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge mission popup: one toggle per title, each unlocked by beating the boss of its
/// stage.
/// </summary>
public class UINationalTitle : MonoBehaviour
{
    public List<Toggle> Toggles;
    public Text LocakStackText;
    /// <summary>
    /// The boss monster ID that unlocks each toggle, by toggle index.
    /// </summary>
    public int[] NationalTitleStage;
    public Image WaveCup;

    /// <summary>
    /// How far the effect index is from the object index.
    /// </summary>
    public int EffectOffset { get; set; }
}
