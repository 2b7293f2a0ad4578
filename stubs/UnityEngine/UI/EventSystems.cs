// Stand-in for UnityEngine.EventSystems (the Unity engine is not part of this project): the event system
// that keeps the selected object, the pointer event data and the handler interfaces a tap is delivered to.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: a MonoBehaviour that is active when enabled in an active object.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();
        static EventSystem s_Created;

        [System.NonSerialized]
        GameObject m_CurrentSelected;

        /// <summary>The first enabled event system; one is made on first use when the scene has none.</summary>
        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                if (s_EventSystems.Count > 0)
                {
                    return s_EventSystems[0];
                }
                if (s_Created == null)
                {
                    s_Created = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Created;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        protected virtual void OnEnable()
        {
            if (!s_EventSystems.Contains(this))
            {
                s_EventSystems.Add(this);
            }
        }

        protected virtual void OnDisable()
        {
            s_EventSystems.Remove(this);
        }
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
