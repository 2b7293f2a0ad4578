// Stand-in for UnityEngine.Events' UnityAction and UnityEvent (the Unity engine is not part of this project):
// listeners added at run time, called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// The listener list shared by the event forms. Listeners added at run time are not serialized in
    /// Unity, so a clone made by Instantiate starts without them.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        List<Delegate> m_Calls;

        List<Delegate> Calls
        {
            get
            {
                if (m_Calls == null)
                {
                    m_Calls = new List<Delegate>();
                }
                return m_Calls;
            }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            // Every registration of the same target and method goes, as in Unity.
            Calls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>The listeners at the moment of the call: ones added while invoking wait for the next Invoke.</summary>
        protected Delegate[] Snapshot()
        {
            return Calls.ToArray();
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
