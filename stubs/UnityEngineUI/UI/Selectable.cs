// Stand-in for Unity UI's Selectable, Button, Slider and Scrollbar: interactable state (with the parents' CanvasGroups),
// sprite swap of the disabled sprite, Button.onClick through IPointerClickHandler, clamped values with their events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1,
            SpriteSwap = 2,
            Animation = 3
        }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] SpriteState m_SpriteState;
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                UpdateSpriteSwap();
            }
        }

        public SpriteState spriteState
        {
            get { return m_SpriteState; }
            set
            {
                m_SpriteState = value;
                UpdateSpriteSwap();
            }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        protected override void OnEnable()
        {
            UpdateSpriteSwap();
        }

        /// <summary>Interactable itself and not blocked by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                    {
                        return false;
                    }
                    if (g.enabled && g.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        void UpdateSpriteSwap()
        {
            Image img = image;
            if (transition == Transition.SpriteSwap && img != null)
            {
                img.overrideSprite = m_Interactable ? null : m_SpriteState.disabledSprite;
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }
        [SerializeField] float m_Size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();
    }
}
