// Stand-in for Unity's EventSystem and its event data (BaseEventData, PointerEventData). No input module:
// the host or a test sends events with ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        GameObject m_CurrentSelected;
        bool m_Selecting;

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null; }
            set
            {
                s_Systems.Remove(value);
                if (value != null)
                {
                    s_Systems.Add(value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        protected override void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made while a selection is already under way is dropped silently here. Unity
            // logs an error for it instead.
            if (m_Selecting || selected == m_CurrentSelected)
            {
                return;
            }
            m_Selecting = true;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        GameObject m_Selected;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : m_Selected; }
            set
            {
                m_Selected = value;
                if (m_EventSystem != null)
                {
                    m_EventSystem.SetSelectedGameObject(value, this);
                }
            }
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
            pointerId = -1;
        }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}
