// Stand-in for UnityEngine's Animator (the Unity engine is not part of this project): no state machine runs;
// the animator records the parameters set on it, triggers included.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Parameters are run-time state, not copied by Instantiate.
        [NonSerialized]
        Dictionary<string, bool> m_Bools;

        Dictionary<string, bool> Bools
        {
            get
            {
                if (m_Bools == null)
                {
                    m_Bools = new Dictionary<string, bool>();
                }
                return m_Bools;
            }
        }

        /// <summary>Sets a trigger; with no state machine to consume it, it stays set.</summary>
        public void SetTrigger(string name)
        {
            Bools[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return Bools.TryGetValue(name, out value) && value;
        }

        public void ResetTrigger(string name)
        {
            Bools[name] = false;
        }
    }
}
