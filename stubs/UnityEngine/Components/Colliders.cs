// Stand-in for UnityEngine's Collider, BoxCollider, Collider2D and BoxCollider2D (the Unity engine is not
// part of this project): shapes that hold their size and offset; there is no physics engine.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        Vector3 m_Size = Vector3.one;

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField]
        Vector2 m_Offset = Vector2.zero;

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField]
        Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
    }
}
