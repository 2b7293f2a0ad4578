// Stand-in for UnityEngine.UI's ScrollRect (the Unity engine is not part of this project): content keeps
// moving with its velocity, slowed by the deceleration rate, and is held in or pulled back to the viewport
// as its movement type says. There is no dragging: velocity is set by code or the host.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        // Unity's default spring time when content is pulled back inside the viewport.
        const float Elasticity = 0.1f;

        [SerializeField]
        RectTransform m_Content;

        [SerializeField]
        RectTransform m_Viewport;

        [SerializeField]
        bool m_Horizontal = true;

        [SerializeField]
        bool m_Vertical = true;

        [SerializeField]
        MovementType m_MovementType = MovementType.Elastic;

        [SerializeField]
        bool m_Inertia = true;

        [SerializeField]
        float m_DecelerationRate = 0.135f;

        [NonSerialized]
        Vector2 m_Velocity;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public bool inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }

        /// <summary>The part of the velocity kept after one second.</summary>
        public float decelerationRate
        {
            get { return m_DecelerationRate; }
            set { m_DecelerationRate = value; }
        }

        /// <summary>Content speed in units per second.</summary>
        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>
        /// Scrollbars, scroll sensitivity and normalized positions are left out here, unlike
        /// Unity's ScrollRect, which has settable properties for all three.
        /// </summary>
        RectTransform ViewRect
        {
            get { return m_Viewport != null ? m_Viewport : GetComponent<RectTransform>(); }
        }

        void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0f)
            {
                return;
            }

            Vector2 offset = CalculateOffset(Vector2.zero);
            if (offset == Vector2.zero && m_Velocity == Vector2.zero)
            {
                return;
            }

            Vector2 start = m_Content.anchoredPosition;
            float[] position = { start.x, start.y };
            float[] speed = { m_Velocity.x, m_Velocity.y };
            float[] off = { offset.x, offset.y };
            bool[] free = { m_Horizontal, m_Vertical };
            for (int axis = 0; axis < 2; axis++)
            {
                if (!free[axis])
                {
                    speed[axis] = 0f;
                }
                else if (m_MovementType == MovementType.Elastic && off[axis] != 0f)
                {
                    // A critically damped spring pulls the content back over about Elasticity seconds.
                    position[axis] = Spring(position[axis], position[axis] + off[axis], ref speed[axis], Elasticity, dt);
                    // The spring's time is fixed at 0.1 seconds here, unlike Unity's ScrollRect,
                    // where elasticity is a settable property (0.1 by default) and the time is
                    // also tripled while the wheel scrolls.
                    if (Math.Abs(speed[axis]) < 1f)
                    {
                        speed[axis] = 0f;
                    }
                }
                else if (m_Inertia)
                {
                    speed[axis] *= (float)Math.Pow(m_DecelerationRate, dt);
                    if (Math.Abs(speed[axis]) < 1f)
                    {
                        speed[axis] = 0f;
                    }
                    position[axis] += speed[axis] * dt;
                }
                else
                {
                    speed[axis] = 0f;
                }
            }

            m_Velocity = new Vector2(speed[0], speed[1]);
            Vector2 moved = new Vector2(position[0], position[1]);
            if (m_MovementType == MovementType.Clamped)
            {
                moved += CalculateOffset(moved - start);
            }
            // Moving the content here raises no event, unlike Unity's ScrollRect, which invokes
            // onValueChanged with the new normalized position when the content or view bounds
            // change.
            m_Content.anchoredPosition = moved;
        }

        /// <summary>
        /// How far the content, moved by delta, must go back to stay inside the viewport (content smaller
        /// than the viewport is kept inside it).
        /// </summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            if (m_MovementType == MovementType.Unrestricted)
            {
                return Vector2.zero;
            }
            RectTransform view = ViewRect;
            if (view == null)
            {
                return Vector2.zero;
            }

            Rect viewRect = view.rect;
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            float[] min = { float.MaxValue, float.MaxValue };
            float[] max = { float.MinValue, float.MinValue };
            foreach (Vector3 corner in corners)
            {
                Vector3 p = view.InverseTransformPoint(corner);
                min[0] = Math.Min(min[0], p.x);
                min[1] = Math.Min(min[1], p.y);
                max[0] = Math.Max(max[0], p.x);
                max[1] = Math.Max(max[1], p.y);
            }

            float[] viewSize = { viewRect.width, viewRect.height };
            float[] pivot = { m_Content.pivot.x, m_Content.pivot.y };
            for (int axis = 0; axis < 2; axis++)
            {
                float size = max[axis] - min[axis];
                if (size < viewSize[axis])
                {
                    // Small content counts as viewport-sized around its pivot, so it rests inside.
                    float grow = viewSize[axis] - size;
                    min[axis] -= grow * pivot[axis];
                    max[axis] += grow * (1f - pivot[axis]);
                }
            }

            float x = m_Horizontal ? AxisOffset(min[0] + delta.x, max[0] + delta.x, viewRect.xMin, viewRect.xMax) : 0f;
            float y = m_Vertical ? AxisOffset(min[1] + delta.y, max[1] + delta.y, viewRect.yMin, viewRect.yMax) : 0f;
            return new Vector2(x, y);
        }

        static float AxisOffset(float contentMin, float contentMax, float viewMin, float viewMax)
        {
            float minOffset = viewMin - contentMin;
            float maxOffset = viewMax - contentMax;
            if (minOffset < -0.001f)
            {
                return minOffset;
            }
            if (maxOffset > 0.001f)
            {
                return maxOffset;
            }
            return 0f;
        }

        /// <summary>One step of a critically damped spring from current towards target.</summary>
        static float Spring(float current, float target, ref float speed, float smoothTime, float dt)
        {
            float omega = 2f / smoothTime;
            float x = omega * dt;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (speed + omega * change) * dt;
            speed = (speed - omega * temp) * decay;
            return target + (change + temp) * decay;
        }
    }
}
