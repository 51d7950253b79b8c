// A small stand-in for UniRx written from the game's calls: the hidden object that runs streams on the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// A hidden MonoBehaviour kept across scenes. Each Update it runs the registered ticks (a tick
    /// returns false when it is finished), never in the frame it was registered; it also owns the
    /// coroutines of FromCoroutine. It is made again when it was destroyed (e.g. by Host.Reset).
    /// </summary>
    sealed class RxDispatcher : MonoBehaviour
    {
        struct Tick { public int Frame; public Func<bool> Run; }

        static RxDispatcher instance;
        List<Tick> ticks = new List<Tick>();

        static RxDispatcher Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("UniRx Dispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<RxDispatcher>();
                }
                return instance;
            }
        }

        /// <summary>Runs TICK on every frame after this one until it returns false.</summary>
        internal static void Add(Func<bool> tick)
        {
            Instance.ticks.Add(new Tick { Frame = Time.frameCount, Run = tick });
        }

        /// <summary>Runs ACTION on the next frame unless CANCELLED says otherwise by then.</summary>
        internal static void NextFrame(Func<bool> cancelled, Action action)
        {
            Add(() => { if (!cancelled()) action(); return false; });
        }

        /// <summary>Runs ACTION once SECONDS of game time have passed, unless CANCELLED says otherwise by then.</summary>
        internal static void After(double seconds, Func<bool> cancelled, Action action)
        {
            double due = Time.time + seconds;
            Add(() =>
            {
                if (cancelled()) return false;
                if (Time.time < due - 1e-4) return true;
                action();
                return false;
            });
        }

        /// <summary>Starts a coroutine on the dispatcher; disposing the result stops it.</summary>
        internal static CoroutineRun StartRoutine(Func<CoroutineRun, IEnumerator> routine)
        {
            var run = new CoroutineRun { Owner = Instance };
            var co = run.Owner.StartCoroutine(routine(run));
            if (run.Cancelled) { if (co != null) run.Owner.StopCoroutine(co); }
            else run.Coroutine = co;
            return run;
        }

        void Update()
        {
            int frame = Time.frameCount;
            var current = ticks;
            ticks = new List<Tick>();
            var kept = new List<Tick>();
            foreach (var t in current)
            {
                bool keep = true;
                if (t.Frame < frame)
                {
                    try { keep = t.Run(); }
                    catch (Exception e) { Debug.LogException(e); keep = false; }
                }
                if (keep) kept.Add(t);
            }
            kept.AddRange(ticks);
            ticks = kept;
        }
    }

    /// <summary>A coroutine or micro coroutine that a subscription runs; Dispose stops it.</summary>
    sealed class CoroutineRun : IDisposable
    {
        internal RxDispatcher Owner;
        internal Coroutine Coroutine;
        internal bool Cancelled;

        public void Dispose()
        {
            Cancelled = true;
            if (Coroutine != null && Owner) Owner.StopCoroutine(Coroutine);
            Coroutine = null;
        }
    }
}
