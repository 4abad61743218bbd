// Stand-in for the Unity engine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds (game time),
// WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation, resumed by the stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>
    /// Unity's AsyncOperation also has progress, allowSceneActivation and a completed event; this
    /// stub has only isDone, set through Complete.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        internal void Complete() => isDone = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        int frame;
        float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        // Whether what the routine waits for is over (in the frame's end-of-frame pass or in the main one).
        internal bool Ready(bool endOfFrame)
        {
            if (done || endOfFrame != (waitingFor is WaitForEndOfFrame)) return false;
            switch (waitingFor)
            {
                case WaitForEndOfFrame _: return true;
                case WaitForSeconds _: return Time.time >= resumeAt && Time.frameCount > frame;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return Time.frameCount > frame;
            }
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested, and its end resumes the caller.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingFor = y;
                frame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }
    }
}
