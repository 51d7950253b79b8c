/*
 * Cycles the attached string controller through HelpMessageIDs, moving to the next ID every 7
 * seconds. The timer starts only when the controller raises OnInitialized.
 */
using UnityEngine;
using Prilarix;
using Stateless.Graph;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using System;

[RequireComponent(typeof(UIStringController))]
public class UIHelpMessage : MonoBehaviour
{
    public int[] HelpMessageIDs = { 5400011, 5400012, 5400013 };

    UIStringController selfString;
    readonly float refreshTime = 7f;

    void Awake()
    {
        selfString = GetComponent<UIStringController>();

        // Starts at -1, so the first switch shows the first ID; after the last ID it wraps back to
        // 0.
        int index = -1;

        int maxIndex = HelpMessageIDs.Length - 1;

        selfString.OnInitialized += () =>
        {
            float elapsedTime = 0f;
            // Frame time is added each frame and reset after every switch, so the first change
            // comes 7 seconds after initialization.
            this.UpdateAsObservable().Select(_ => elapsedTime += Time.deltaTime).Where(_ => elapsedTime > refreshTime).Subscribe(_ =>
            {
                index++;
                index = index > maxIndex ? 0 : index;
                this.selfString.ChangeStringID(HelpMessageIDs[index]);
                elapsedTime = 0f;
            });
        };
    }
}
