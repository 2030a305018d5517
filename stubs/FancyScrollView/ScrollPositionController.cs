// Stand-in for FancyScrollView's ScrollPositionController (Unity UI Extensions): a scroll position in items, moved by
// dragging over the viewport, by inertia with snapping to the nearest item, or by ScrollTo (eased) and JumpTo. It
// reports the position (OnUpdatePosition), the selected item (OnItemSelected) and the drag start and end.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class ScrollPositionController : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum ScrollDirection
        {
            Vertical = 0,
            Horizontal = 1
        }

        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        [Serializable]
        public struct Snap
        {
            public bool Enable;
            public float VelocityThreshold;
            public float Duration;
        }

        [Serializable]
        public class UpdatePositionEvent : UnityEvent<float>
        {
        }

        [Serializable]
        public class ItemSelectedEvent : UnityEvent<int>
        {
        }

        [SerializeField] RectTransform viewport;
        [SerializeField] ScrollDirection directionOfRecognize = ScrollDirection.Horizontal;
        [SerializeField] MovementType movementType = MovementType.Elastic;
        [SerializeField] float elasticity = 0.1f;
        [SerializeField] float scrollSensitivity = 1f;
        [SerializeField] bool inertia = true;
        [SerializeField] float decelerationRate = 0.03f;
        [SerializeField] Snap snap = new Snap { Enable = true, VelocityThreshold = 0.5f, Duration = 0.3f };
        [SerializeField] int dataCount;

        public UpdatePositionEvent OnUpdatePosition = new UpdatePositionEvent();
        public ItemSelectedEvent OnItemSelected = new ItemSelectedEvent();
        public UnityEvent OnBeginDrag = new UnityEvent();
        public UnityEvent OnEndDrag = new UnityEvent();

        float m_CurrentPosition;
        float m_PrevPosition;
        float m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStartLocal;
        float m_DragStartPosition;
        bool m_AutoScrolling;
        float m_AutoScrollFrom;
        float m_AutoScrollTo;
        float m_AutoScrollStartTime;
        float m_AutoScrollDuration;

        RectTransform ViewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        public void SetDataCount(int count)
        {
            dataCount = count;
        }

        /// <summary>Eases to the item (the nearest copy of it when unrestricted/looping) and reports it selected.</summary>
        public void ScrollTo(int index, float duration)
        {
            m_Velocity = 0f;
            m_AutoScrollFrom = m_CurrentPosition;
            m_AutoScrollTo = movementType == MovementType.Unrestricted ? ClosestPosition(index) : index;
            m_AutoScrollStartTime = Time.unscaledTime;
            m_AutoScrollDuration = duration;
            m_AutoScrolling = duration > 0f;
            OnItemSelected.Invoke(LoopIndex(index));
            if (!m_AutoScrolling)
            {
                UpdatePosition(m_AutoScrollTo);
            }
        }

        int LoopIndex(int index)
        {
            if (dataCount <= 0)
            {
                return index;
            }
            int m = index % dataCount;
            return m < 0 ? m + dataCount : m;
        }

        float ClosestPosition(int index)
        {
            if (dataCount <= 0)
            {
                return index;
            }
            float cycles = Mathf.Round((m_CurrentPosition - index) / dataCount);
            return index + cycles * dataCount;
        }

        void UpdatePosition(float position)
        {
            m_CurrentPosition = position;
            OnUpdatePosition.Invoke(position);
        }

        float CalculateOffset(float position)
        {
            if (movementType == MovementType.Unrestricted || dataCount <= 0)
            {
                return 0f;
            }
            if (position < 0f)
            {
                return -position;
            }
            if (position > dataCount - 1)
            {
                return dataCount - 1 - position;
            }
            return 0f;
        }

        float ViewportSize()
        {
            Rect r = ViewRect.rect;
            float size = directionOfRecognize == ScrollDirection.Horizontal ? r.width : r.height;
            return size > 0f ? size : 1f;
        }

        bool LocalCursor(PointerEventData eventData, out Vector2 local)
        {
            return RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, eventData.position, eventData.pressEventCamera, out local);
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !LocalCursor(eventData, out m_PointerStartLocal))
            {
                return;
            }
            m_DragStartPosition = m_CurrentPosition;
            m_Dragging = true;
            m_AutoScrolling = false;
            OnBeginDrag.Invoke();
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            Vector2 local;
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !LocalCursor(eventData, out local))
            {
                return;
            }
            Vector2 delta = local - m_PointerStartLocal;
            float moved = directionOfRecognize == ScrollDirection.Horizontal ? -delta.x : delta.y;
            float position = m_DragStartPosition + moved / ViewportSize() * scrollSensitivity;
            float offset = CalculateOffset(position);
            position += offset;
            if (movementType == MovementType.Elastic && offset != 0f)
            {
                position -= (1f - 1f / (Mathf.Abs(offset) * 0.55f / scrollSensitivity + 1f)) * scrollSensitivity * Mathf.Sign(offset);
            }
            UpdatePosition(position);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !m_Dragging)
            {
                return;
            }
            m_Dragging = false;
            OnEndDrag.Invoke();
        }

        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (m_AutoScrolling)
            {
                float t = Mathf.Clamp01((Time.unscaledTime - m_AutoScrollStartTime) / m_AutoScrollDuration);
                float eased = t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                UpdatePosition(Mathf.Lerp(m_AutoScrollFrom, m_AutoScrollTo, eased));
                m_AutoScrolling = t < 1f;
            }
            else if (!m_Dragging && dt > 0f)
            {
                float offset = CalculateOffset(m_CurrentPosition);
                if (movementType == MovementType.Elastic && offset != 0f)
                {
                    float speed = m_Velocity;
                    float position = Mathf.SmoothDamp(m_CurrentPosition, m_CurrentPosition + offset, ref speed, elasticity, Mathf.Infinity, dt);
                    m_Velocity = speed;
                    UpdatePosition(Mathf.Abs(position - Mathf.Round(position)) < 0.001f ? Mathf.Round(position) : position);
                }
                else if (snap.Enable && Mathf.Abs(m_Velocity) < snap.VelocityThreshold)
                {
                    m_Velocity = 0f;
                    if (dataCount > 0 && m_CurrentPosition != Mathf.Round(m_CurrentPosition))
                    {
                        ScrollTo(Mathf.RoundToInt(m_CurrentPosition), snap.Duration);
                    }
                }
                else if (inertia && m_Velocity != 0f)
                {
                    m_Velocity *= Mathf.Pow(decelerationRate, dt);
                    if (Mathf.Abs(m_Velocity) < 0.001f)
                    {
                        m_Velocity = 0f;
                    }
                    float position = m_CurrentPosition + m_Velocity * dt;
                    if (movementType == MovementType.Clamped)
                    {
                        position += CalculateOffset(position);
                    }
                    UpdatePosition(position);
                }
                else
                {
                    m_Velocity = 0f;
                }
            }
            if (m_Dragging && inertia && dt > 0f)
            {
                m_Velocity = Mathf.Lerp(m_Velocity, (m_CurrentPosition - m_PrevPosition) / dt, dt * 10f);
            }
            m_PrevPosition = m_CurrentPosition;
        }
    }
}
