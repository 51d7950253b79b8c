using System;
using System.Collections;
using UnityEngine;
using UniRx;

/// <summary>
/// Shows a window and fades it in through its CanvasGroup.
/// </summary>
public class FadeInWindow
{
    readonly GameObject window;
    readonly float speed;

    public FadeInWindow(GameObject window, float speed)
    {
        this.window = window;
        this.speed = speed;
        FadeWindowExtensions.Started(window, false);
    }

    public IEnumerator UIPlayFadeIn()
    {
        var group = FadeWindowExtensions.Group(window);
        group.alpha = 0f;
        window.SetActive(true);
        while (group.alpha < 1f)
        {
            group.alpha = Mathf.Min(1f, group.alpha + Time.deltaTime * speed);
            yield return null;
        }
    }
}

/// <summary>
/// Fades a window out through its CanvasGroup and hides it; the lobby's zombies, which a window
/// takes touch from, can be touched again.
/// </summary>
public class FadeOutWindow
{
    readonly GameObject window;
    readonly float speed;

    public FadeOutWindow(GameObject window, float speed)
    {
        this.window = window;
        this.speed = speed;
        FadeWindowExtensions.Started(window, true);
    }

    public IEnumerator UIPlayFadeOut()
    {
        var group = FadeWindowExtensions.Group(window);
        while (group.alpha > 0f)
        {
            group.alpha = Mathf.Max(0f, group.alpha - Time.deltaTime * speed);
            yield return null;
        }
        window.SetActive(false);
        group.alpha = 1f;
        App.Instance.SetZombieEnableTouch();
    }
}

/// <summary>
/// Starts a window's fade at once and tells when the window has finished showing, or when it is
/// next hidden: at the end of a fade-out, or when a faded-in window is closed later.
/// </summary>
public static class FadeWindowExtensions
{
    static GameObject lastWindow;
    static bool lastIsFadeOut;

    internal static void Started(GameObject window, bool isFadeOut)
    {
        lastWindow = window;
        lastIsFadeOut = isFadeOut;
    }

    internal static CanvasGroup Group(GameObject window)
    {
        return window.GetComponent<CanvasGroup>() ?? window.AddComponent<CanvasGroup>();
    }

    public static UniRx.IObservable<Unit> OnFinishedShowAsObservable(this UniRx.IObservable<Unit> fade)
    {
        var shown = new Broadcaster<Unit>.MIC();
        fade.Subscribe(_ => shown.Say(Unit.Default));
        return listen(shown.Broadcaster);
    }

    public static UniRx.IObservable<Unit> OnFinishedHideAsObservable(this UniRx.IObservable<Unit> fade)
    {
        var hidden = new Broadcaster<Unit>.MIC();
        bool isFadeOut = false;
        fade.Subscribe(_ => { if (isFadeOut) hidden.Say(Unit.Default); });
        isFadeOut = lastIsFadeOut;

        if (!isFadeOut)
        {
            var window = lastWindow;
            bool wasShown = false;
            Observable.EveryUpdate().Where(_ =>
            {
                bool active = window != null && window.activeSelf;
                bool closed = wasShown && !active;
                wasShown |= active;
                return closed;
            }).First().Subscribe(_ => hidden.Say(Unit.Default));
        }
        return listen(hidden.Broadcaster);
    }

    static UniRx.IObservable<Unit> listen(Broadcaster<Unit> broadcaster)
    {
        return Observable.Create<Unit>(observer => Disposable.Create(broadcaster.Subscribe(observer.OnNext)));
    }
}
