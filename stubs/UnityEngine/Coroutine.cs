// Stand-in for Unity's coroutine types; the Host steps them on its frames.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int readyFrame;
        internal double readyTime;
        internal bool endOfFrame, done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here; Unity reports fractional progress along the way.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
    }
}
