// Part of the stand-in for the Unity engine: coroutines and what they wait for (null, WaitForSeconds, WaitForEndOfFrame, WWW, nested ones).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        int frame;
        float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool AtEndOfFrame => wait is WaitForEndOfFrame;

        internal bool Ready => !done && Time.frameCount > frame && wait switch
        {
            WaitForSeconds _ => Time.time >= until - 1e-4f,
            WWW w => w.isDone,
            Coroutine c => c.done,
            _ => true
        };

        // Runs the routine to its next yield; a yielded IEnumerator runs nested.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = top.Current;
                frame = Time.frameCount;
                if (wait is WaitForSeconds s) until = Time.time + s.seconds;
                return;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }
}
