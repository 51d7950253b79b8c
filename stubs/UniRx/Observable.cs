// A small stand-in for UniRx written from the game's calls: the stream factories and operators (also callable as Observable.X(source, ...)).
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        // ----- factories -----

        /// <summary>A cold stream: SUBSCRIBE runs for each subscription, and what it returns is disposed when that ends.</summary>
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(subscribe);
        }

        /// <summary>Emits 0, 1, 2, ... once a frame, starting on the frame after the subscription.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Create<long>(o =>
            {
                bool stopped = false;
                long count = 0;
                RxDispatcher.Add(() =>
                {
                    if (!stopped) o.OnNext(count++);
                    return !stopped;
                });
                return Disposable.Create(() => stopped = true);
            });
        }

        /// <summary>Runs the coroutine on the engine's frames; emits one Unit (or one per yield) and completes when it ends.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return Create<Unit>(o => RxDispatcher.StartRoutine(run => Wrap(coroutine(), o, publishEveryYield, run)));
        }

        /// <summary>Like FromCoroutine, but every yield, whatever it yields, waits exactly one frame.</summary>
        public static IObservable<Unit> FromMicroCoroutine(Func<IEnumerator> coroutine)
        {
            return Create<Unit>(o =>
            {
                var run = new CoroutineRun();
                var routine = coroutine();
                if (MicroStep(routine, o, run)) RxDispatcher.Add(() => !run.Cancelled && MicroStep(routine, o, run));
                return run;
            });
        }

        public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
        {
            return FromCoroutine(() => coroutine, publishEveryYield);
        }

        static IEnumerator Wrap(IEnumerator body, IObserver<Unit> o, bool publishEveryYield, CoroutineRun run)
        {
            while (!run.Cancelled)
            {
                bool moved;
                try { moved = body.MoveNext(); }
                catch (Exception e) { if (!run.Cancelled) o.OnError(e); yield break; }
                if (run.Cancelled) yield break;
                if (!moved)
                {
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                    yield break;
                }
                if (publishEveryYield) o.OnNext(Unit.Default);
                yield return body.Current;
            }
        }

        /// <summary>One step of a micro coroutine; false once it has ended (or failed, or was stopped).</summary>
        static bool MicroStep(IEnumerator routine, IObserver<Unit> o, CoroutineRun run)
        {
            bool moved;
            try { moved = routine.MoveNext(); }
            catch (Exception e) { if (!run.Cancelled) o.OnError(e); return false; }
            if (run.Cancelled) return false;
            if (moved) return true;
            o.OnNext(Unit.Default);
            o.OnCompleted();
            return false;
        }

        // ----- operators -----

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(v =>
            {
                bool pass;
                try { pass = predicate(v); }
                catch (Exception e) { o.OnError(e); return; }
                if (pass) o.OnNext(v);
            }, o.OnError, o.OnCompleted)));
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return Create<TResult>(o => source.Subscribe(new AnonymousObserver<T>(v =>
            {
                TResult r;
                try { r = selector(v); }
                catch (Exception e) { o.OnError(e); return; }
                o.OnNext(r);
            }, o.OnError, o.OnCompleted)));
        }

        /// <summary>The first value, then completion (the source is disposed); an error if the source ends empty.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(v =>
            {
                o.OnNext(v);
                o.OnCompleted();
            }, o.OnError, () => o.OnError(new InvalidOperationException("sequence is empty")))));
        }

        /// <summary>
        /// Subscribes again whenever the source completes. A source that completes during its own
        /// Subscribe call is subscribed again on the next frame, not at once, so it cannot loop forever.
        /// </summary>
        public static IObservable<T> Repeat<T>(this IObservable<T> source)
        {
            return Create<T>(o =>
            {
                IDisposable current = null;
                bool disposed = false;
                Action subscribe = null;
                subscribe = () =>
                {
                    if (disposed) return;
                    var previous = current;
                    current = null;
                    if (previous != null) previous.Dispose();
                    bool subscribing = true, completedAtOnce = false;
                    var d = source.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, () =>
                    {
                        if (subscribing) completedAtOnce = true;
                        else subscribe();
                    }));
                    subscribing = false;
                    if (disposed) { d.Dispose(); return; }
                    current = d;
                    if (completedAtOnce) RxDispatcher.NextFrame(() => disposed, subscribe);
                };
                subscribe();
                return Disposable.Create(() =>
                {
                    disposed = true;
                    if (current != null) current.Dispose();
                    current = null;
                });
            });
        }

        /// <summary>Delays each value and the completion by DUETIME of game time; errors pass at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Create<T>(o =>
            {
                bool cancelled = false;
                double seconds = dueTime.TotalSeconds;
                var upstream = source.Subscribe(new AnonymousObserver<T>(
                    v => RxDispatcher.After(seconds, () => cancelled, () => o.OnNext(v)),
                    o.OnError,
                    () => RxDispatcher.After(seconds, () => cancelled, o.OnCompleted)));
                return Disposable.Create(() =>
                {
                    cancelled = true;
                    upstream.Dispose();
                });
            });
        }

        /// <summary>Subscribes to the source only after DUETIME of game time.</summary>
        public static IObservable<T> DelaySubscription<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Create<T>(o =>
            {
                bool cancelled = false;
                IDisposable inner = null;
                RxDispatcher.After(dueTime.TotalSeconds, () => cancelled, () =>
                {
                    var d = source.Subscribe(o);
                    if (cancelled) d.Dispose();
                    else inner = d;
                });
                return Disposable.Create(() =>
                {
                    cancelled = true;
                    if (inner != null) inner.Dispose();
                    inner = null;
                });
            });
        }

        /// <summary>Runs ONCOMPLETED, then passes the completion on.</summary>
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, () =>
            {
                try { onCompleted(); }
                catch (Exception e) { o.OnError(e); return; }
                o.OnCompleted();
            })));
        }
    }
}
