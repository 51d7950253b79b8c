// A small stand-in for UniRx written from the game's calls: the Update trigger behind UpdateAsObservable, and the destroy trigger behind AddTo.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>A Unit on each Update of the object; completes when the object is destroyed.</summary>
        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject)
        {
            if (!gameObject) return Observable.Create<Unit>(o => { o.OnCompleted(); return Disposable.Empty; });
            return ObservableUpdateTrigger.Of(gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (!component) return Observable.Create<Unit>(o => { o.OnCompleted(); return Disposable.Empty; });
            return UpdateAsObservable(component.gameObject);
        }
    }

    /// <summary>The common part of the triggers: found or added once per object, and ended once when it is destroyed.</summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        bool ended;

        internal static T Of<T>(GameObject gameObject) where T : ObservableTriggerBase
        {
            foreach (var t in gameObject.GetComponents<T>()) if (t) return t;
            var trigger = gameObject.AddComponent<T>();
            // An object that was never active gets no OnDestroy, so the dispatcher watches for its end.
            if (!gameObject.activeInHierarchy)
                RxDispatcher.Add(() =>
                {
                    if (trigger) return !trigger.ended;
                    trigger.End();
                    return false;
                });
            return trigger;
        }

        void OnDestroy() { End(); }

        void End()
        {
            if (ended) return;
            ended = true;
            OnEnd();
        }

        protected abstract void OnEnd();
    }

    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        readonly ObserverList<Unit> observers = new ObserverList<Unit>();

        internal static ObservableUpdateTrigger Of(GameObject gameObject) { return Of<ObservableUpdateTrigger>(gameObject); }

        public IObservable<Unit> UpdateAsObservable()
        {
            return Observable.Create<Unit>(o => observers.Add(o));
        }

        void Update() { observers.OnNext(Unit.Default); }

        protected override void OnEnd() { observers.OnCompleted(); }
    }

    public class ObservableDestroyTrigger : ObservableTriggerBase
    {
        readonly List<IDisposable> disposables = new List<IDisposable>();
        bool disposed;

        internal static ObservableDestroyTrigger Of(GameObject gameObject) { return Of<ObservableDestroyTrigger>(gameObject); }

        internal void Add(IDisposable disposable)
        {
            if (disposed) disposable.Dispose();
            else disposables.Add(disposable);
        }

        protected override void OnEnd()
        {
            disposed = true;
            var all = disposables.ToArray();
            disposables.Clear();
            foreach (var d in all) d.Dispose();
        }
    }
}
