/*
 * Shows short text messages in three stacked slots above a reference position, reusing pooled
 * elements. Each message fades in, stays for a time scaled by its length, fades out, and is then
 * returned through PushSplash. Start must run before ShowSplash so the pool and base position
 * exist.
 */
using System.Collections.Generic;
using Ralridor;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class UISplash : MonoBehaviour
{
    public UISplashElement RefSplashObj;

    Vector3 basePos;

    ObjectPool<UISplashElement> splashPool;
    /// <summary>
    /// Static, so every UISplash instance shares the slot counter; Start resets it.
    /// </summary>
    private static int showIndex = 0;

    Dictionary<UISplashElement, string> activeList = new Dictionary<UISplashElement, string>();

    void Start()
    {
        // New elements are hidden clones placed under this transform at the reference's local
        // position.
        splashPool = new ObjectPool<UISplashElement>(5, () =>
        {
            var clone = Instantiate(RefSplashObj.gameObject);
            clone.transform.SetParent(this.transform);
            clone.transform.localScale = Vector3.one;
            clone.transform.localPosition = RefSplashObj.transform.localPosition;

            var c = clone.GetComponent<UISplashElement>();
            clone.SetActive(false);
            return c;
        });
        // The reference element is itself pooled as one of the reusable elements.
        splashPool.Push(RefSplashObj);

        basePos = RefSplashObj.transform.localPosition;
        showIndex = 0;
        RefSplashObj.gameObject.SetActive(false);
    }

    public void ShowSplash(string spText)
    {
        var content = splashPool.Pop();
        content.Text.text = spText;

        var rect = content.GetComponent<RectTransform>();
        var tmpPos = basePos;
        // Slots sit 30 units apart, so index 2 lifts the message 60 units above the base.
        tmpPos.y += 30f*showIndex;
        rect.localPosition = tmpPos;
        showIndex++;

        if (showIndex == 3)
        {
            showIndex = 0;
        }

        // A 20-character message stays 1 second in Korean (20 × 0.05) and 0.4 seconds otherwise.
        float delayUnit = (App.Instance.Lang.Current == eLang.KR) ? 0.05f : 0.02f;

        App.Instance.FadeInWindow(content.gameObject, 12,false).Delay(System.TimeSpan.FromSeconds(delayUnit*spText.Length)).Subscribe(_ =>
        {
            App.Instance.FadeOutWindow(content.gameObject, 20,false).Subscribe(end => { PushSplash(content); });
        });

        activeList.Add(content, spText);
    }


    public void PushSplash(UISplashElement target)
    {
        target.gameObject.SetActive(false);
        splashPool.Push(target);
        activeList.Remove(target); 

        // Slot numbering restarts from the bottom only once every shown message has been returned.
        if(activeList.Count == 0)
        {
            showIndex = 0;
        }
    }
}
