// Stand-in for UnityEngine's yield instructions and coroutines (the Unity engine is not part of this
// project): what a coroutine may wait on, resumed by the stand-in's player loop.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Yield instructions a coroutine may wait on, and the Coroutine that the player loop drives:
    /// Step runs the routine until its next yield, using a stack for nested enumerators, and Ready
    /// decides from the yielded value when the routine resumes.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true; like Unity's, it is an IEnumerator run as a nested routine.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public event System.Action<AsyncOperation> completed;
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly IEnumerator _routine;
        internal object _waitingOn;
        internal float _resumeAt;
        internal bool _done;
        internal int _lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner; _routine = routine; _methodName = methodName;
            _stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return _routine == routine; }

        /// <summary>Runs the routine until its next yield; false when it has finished.</summary>
        internal bool Step()
        {
            _waitingOn = null;
            while (_stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogException(e); _stack.Clear(); break; }
                if (_done) return false;
                if (!moved) { _stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                _waitingOn = y;
                if (y is WaitForSeconds w) _resumeAt = Time.time + w._seconds;
                return true;
            }
            _done = true;
            return false;
        }

        internal bool Ready(bool endOfFrame)
        {
            object w = _waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= _resumeAt;
            if (w is Coroutine c) return c._done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }
    }
}
