// A small stand-in for UniRx written from the game's calls: the observer interfaces, Unit, Disposable, Subscribe and AddTo.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
    public interface IObservable<out T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public interface IObserver<in T>
    {
        void OnNext(T value);
        void OnError(Exception error);
        void OnCompleted();
    }

    /// <summary>The value of a stream that only signals that something happened.</summary>
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
        public static bool operator ==(Unit a, Unit b) { return true; }
        public static bool operator !=(Unit a, Unit b) { return false; }
    }

    public static class Disposable
    {
        /// <summary>
        /// UniRx makes Disposable.Empty public; this stub makes it internal.
        /// </summary>
        internal static readonly IDisposable Empty = new ActionDisposable(null);

        /// <summary>A disposable that runs the action on its first Dispose only.</summary>
        public static IDisposable Create(Action dispose) { return new ActionDisposable(dispose); }

        sealed class ActionDisposable : IDisposable
        {
            Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose()
            {
                var a = action;
                action = null;
                if (a != null) a();
            }
        }
    }

    public static class ObservableExtensions
    {
        static readonly Action<Exception> rethrow = e => ExceptionDispatchInfo.Capture(e).Throw();
        static readonly Action nothing = () => { };

        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new AnonymousObserver<T>(_ => { }, rethrow, nothing));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, rethrow, nothing));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, nothing));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, rethrow, onCompleted));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (!gameObject)
            {
                disposable.Dispose();
                return disposable;
            }
            ObservableDestroyTrigger.Of(gameObject).Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (!component)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, component.gameObject);
        }
    }

    /// <summary>
    /// Unlike the observer that UniRx's Subscribe builds, this one keeps no stopped flag, so it
    /// still forwards OnNext after OnError or OnCompleted.
    /// </summary>
    sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) { onNext(value); }
        public void OnError(Exception error) { onError(error); }
        public void OnCompleted() { onCompleted(); }
    }

    /// <summary>A cold observable: the function runs once per subscription.</summary>
    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var sink = new Sink<T>(observer);
            sink.SetResource(subscribe(sink));
            return sink;
        }
    }

    /// <summary>
    /// Stands between a subscription function and its observer: nothing passes after OnError,
    /// OnCompleted or Dispose, and the end of the stream disposes what the function returned.
    /// </summary>
    sealed class Sink<T> : IObserver<T>, IDisposable
    {
        readonly IObserver<T> observer;
        IDisposable resource;
        bool stopped, disposed;

        public Sink(IObserver<T> observer) { this.observer = observer; }

        public void SetResource(IDisposable d)
        {
            if (disposed) { if (d != null) d.Dispose(); }
            else resource = d;
        }

        public void OnNext(T value) { if (!stopped) observer.OnNext(value); }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            try { observer.OnError(error); }
            finally { Dispose(); }
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            try { observer.OnCompleted(); }
            finally { Dispose(); }
        }

        public void Dispose()
        {
            stopped = true;
            if (disposed) return;
            disposed = true;
            var r = resource;
            resource = null;
            if (r != null) r.Dispose();
        }
    }

    /// <summary>A list of observers that can be notified while they come and go.</summary>
    sealed class ObserverList<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool completed;

        public IDisposable Add(IObserver<T> observer)
        {
            if (completed) { observer.OnCompleted(); return Disposable.Empty; }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }

        public void OnNext(T value)
        {
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public void OnCompleted()
        {
            if (completed) return;
            completed = true;
            var all = observers.ToArray();
            observers.Clear();
            foreach (var o in all) o.OnCompleted();
        }
    }
}
