// A small stand-in for UniRx written from the game's calls: UI events as streams, and ObservableWWW.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        /// <summary>One Unit per click.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Observable.Create<Unit>(o =>
            {
                UnityAction listener = () => o.OnNext(Unit.Default);
                button.onClick.AddListener(listener);
                return Disposable.Create(() => button.onClick.RemoveListener(listener));
            });
        }

        /// <summary>The current value on subscribe, then each change.</summary>
        public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
        {
            return Observable.Create<float>(o =>
            {
                o.OnNext(slider.value);
                return Listen(slider.onValueChanged, o);
            });
        }

        /// <summary>Each change of the normalized scroll position.</summary>
        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect)
        {
            return Observable.Create<Vector2>(o => Listen(scrollRect.onValueChanged, o));
        }

        static IDisposable Listen<T>(UnityEvent<T> unityEvent, IObserver<T> o)
        {
            UnityAction<T> listener = o.OnNext;
            unityEvent.AddListener(listener);
            return Disposable.Create(() => unityEvent.RemoveListener(listener));
        }
    }

    public static class ObservableWWW
    {
        /// <summary>The body text of a GET of URL; OnError when the request fails.</summary>
        public static IObservable<string> Get(string url)
        {
            return Fetch(url, www => www.text);
        }

        /// <summary>The finished WWW of a GET of URL; OnError when the request fails.</summary>
        public static IObservable<WWW> GetWWW(string url)
        {
            return Fetch(url, www => www);
        }

        static IObservable<T> Fetch<T>(string url, Func<WWW, T> result)
        {
            return Observable.Create<T>(o =>
            {
                WWW www;
                try { www = new WWW(url); }
                catch (Exception e) { o.OnError(e); return Disposable.Empty; }
                bool cancelled = false;
                RxDispatcher.Add(() =>
                {
                    if (cancelled) return false;
                    if (!www.isDone) return true;
                    if (!string.IsNullOrEmpty(www.error)) o.OnError(new Exception("WWW error (" + url + "): " + www.error));
                    else
                    {
                        o.OnNext(result(www));
                        o.OnCompleted();
                    }
                    return false;
                });
                return Disposable.Create(() =>
                {
                    cancelled = true;
                    www.Dispose();
                });
            });
        }
    }
}
