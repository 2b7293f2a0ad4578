// Stand-in for UnityEngine.UI's Selectable, ColorBlock, Button, Toggle and Slider (the Unity engine is not
// part of this project): interactable controls that raise their events on a click or a value change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Imitates Unity's UI controls: left presses select, left clicks raise a Button's onClick or
    /// flip a Toggle, and a Slider clamps its value and reports changes.
    /// </summary>
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField]
        Color m_NormalColor;

        [SerializeField]
        Color m_DisabledColor;

        public Color normalColor
        {
            get { return m_NormalColor; }
            set { m_NormalColor = value; }
        }

        public Color disabledColor
        {
            get { return m_DisabledColor; }
            set { m_DisabledColor = value; }
        }

        /// <summary>Unity's defaults: white when normal, light grey at half alpha when disabled.</summary>
        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock block = new ColorBlock();
                block.m_NormalColor = new Color(1f, 1f, 1f, 1f);
                block.m_DisabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f);
                return block;
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        /// <summary>
        /// The transition and colours are only stored: nothing in this stub tints targetGraphic,
        /// unlike Unity, which applies the colour tint on state changes.
        /// </summary>
        [SerializeField]
        Transition m_Transition = Transition.ColorTint;

        [SerializeField]
        ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        [SerializeField]
        bool m_Interactable = true;

        [SerializeField]
        Graphic m_TargetGraphic;

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        protected virtual void Awake()
        {
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        /// <summary>Interactable itself and not blocked by a non-interactable CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            // Every enabled CanvasGroup up to the root is checked; Unity stops climbing after a
            // group with ignoreParentGroups set, which this stub never does.
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>A press with the left button selects the control in the event system.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // A null eventData passes as a left press here, where Unity reads its button and
            // throws.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsActive() && IsInteractable())
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>A left click on an active, interactable button raises onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value raises onValueChanged with it.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>A left click on an active, interactable toggle flips it.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float m_MinValue;

        [SerializeField]
        float m_MaxValue = 1f;

        [SerializeField]
        float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        /// <summary>Kept between minValue and maxValue; a change raises onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            // Bounds are swapped when minValue exceeds maxValue, where Unity clamps with them as
            // given.
            float low = Math.Min(m_MinValue, m_MaxValue);
            float high = Math.Max(m_MinValue, m_MaxValue);
            float clamped = Mathf.Clamp(input, low, high);
            if (m_Value == clamped)
            {
                return;
            }
            m_Value = clamped;
            onValueChanged.Invoke(m_Value);
        }
    }
}
