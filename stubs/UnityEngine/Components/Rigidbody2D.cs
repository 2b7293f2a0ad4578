// Stand-in for UnityEngine's Rigidbody2D (the Unity engine is not part of this project): no physics engine;
// the body turns at its angular velocity, integrated over the fixed-step clock, and its transform follows.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();

        [SerializeField]
        float m_AngularVelocity;

        // Degrees, not wrapped (several turns add up), as in Unity.
        [NonSerialized]
        float m_Rotation;

        [NonSerialized]
        bool m_HasPose;

        // Time.fixedTime the rotation was integrated up to.
        [NonSerialized]
        float m_SimulatedUntil;

        public Rigidbody2D()
        {
            s_Bodies.Add(this);
        }

        /// <summary>Degrees per second (positive turns anticlockwise).</summary>
        public float angularVelocity
        {
            get
            {
                Simulate();
                return m_AngularVelocity;
            }
            set
            {
                Simulate();
                m_AngularVelocity = value;
            }
        }

        /// <summary>The body's angle in degrees around Z.</summary>
        public float rotation
        {
            get
            {
                Simulate();
                return m_Rotation;
            }
            set
            {
                Simulate();
                m_Rotation = value;
                ApplyPose();
            }
        }

        /// <summary>
        /// Brings the body up to the fixed-step clock: rotation += angularVelocity * elapsed fixed time.
        /// Bodies catch up whenever they are read or set, and all live ones on SimulateAll.
        /// </summary>
        void Simulate()
        {
            float now = Time.fixedTime;
            if (!m_HasPose)
            {
                m_HasPose = true;
                m_Rotation = transform != null ? transform.eulerAngles.z : 0f;
                m_SimulatedUntil = now;
                return;
            }
            float dt = now - m_SimulatedUntil;
            m_SimulatedUntil = now;
            if (dt <= 0f || m_AngularVelocity == 0f || !Physics2D.autoSimulation)
            {
                return;
            }
            m_Rotation += m_AngularVelocity * dt;
            ApplyPose();
        }

        void ApplyPose()
        {
            if (transform == null)
            {
                return;
            }
            Vector3 euler = transform.eulerAngles;
            transform.rotation = Quaternion.Euler(euler.x, euler.y, m_Rotation);
        }

        /// <summary>
        /// A physics step for every body in an active object; the player loop may call it after each
        /// FixedUpdate so that transforms turn even when no script reads the body.
        /// </summary>
        internal static void SimulateAll()
        {
            s_Bodies.RemoveAll(b => b == null);
            foreach (Rigidbody2D body in s_Bodies.ToArray())
            {
                if (body.gameObject != null && body.gameObject.activeInHierarchy)
                {
                    body.Simulate();
                }
                else
                {
                    // Bodies in inactive objects do not move meanwhile.
                    body.m_SimulatedUntil = Time.fixedTime;
                }
            }
        }
    }
}
