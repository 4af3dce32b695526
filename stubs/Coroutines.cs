// Stand-in of the Unity engine (see README.md, "The stand-ins"): coroutines and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        object waitingOn;
        float resumeAt;
        int yieldedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool AtEndOfFrame => !done && waitingOn is WaitForEndOfFrame;

        internal void Stop()
        {
            done = true;
            World.coroutines.Remove(this);
        }

        /// <summary>Runs the routine up to its next yield, and notes what it waits for.</summary>
        internal void Advance()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { Stop(); return; }
            waitingOn = routine.Current;
            yieldedFrame = Time.frameCount;
            if (waitingOn is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (waitingOn is WaitForSecondsRealtime r) resumeAt = Time.unscaledTime + r.seconds;
        }

        /// <summary>True when what the routine waits for (other than the end of the frame) has come.</summary>
        internal bool Ready()
        {
            if (done || Time.frameCount == yieldedFrame && !(waitingOn is Coroutine)) return false;
            switch (waitingOn)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= resumeAt;
                case WaitWhile w: return !w.predicate();
                case Coroutine c: return c.done;
                // Any other yielded value, null included, resumes the routine on the next frame; a
                // yielded IEnumerator is not run here, unlike Unity, which runs it as a nested
                // coroutine and waits for it.
                default: return true;
            }
        }
    }
}
