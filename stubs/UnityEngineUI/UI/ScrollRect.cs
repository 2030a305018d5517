// Stand-in for Unity UI's ScrollRect: dragging moves the content (rubber band when elastic, stopped at the edges when
// clamped), inertia and elastic return run each LateUpdate on the loop's clock, normalized positions are computed from
// the content's and the viewport's rectangles, and onValueChanged fires whenever the content has moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStartLocalCursor;
        Vector2 m_ContentStartMin;
        Vector2 m_PrevPosition;

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        protected RectTransform viewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        protected override void OnEnable()
        {
            if (content != null)
            {
                m_PrevPosition = ContentBounds().min;
            }
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        // ---- rectangles, in the view's local space ----

        Bounds ViewBounds()
        {
            Rect r = viewRect.rect;
            return new Bounds(r.center, r.size);
        }

        /// <summary>The content's rectangle in view space, grown to the view's size when it is smaller (around its pivot).</summary>
        Bounds ContentBounds()
        {
            Vector3[] corners = new Vector3[4];
            content.GetWorldCorners(corners);
            RectTransform view = viewRect;
            Vector3 min = view.InverseTransformPoint(corners[0]);
            Vector3 max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector3 p = view.InverseTransformPoint(corners[i]);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            Vector3 size = max - min;
            Vector3 viewSize = ViewBounds().size;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = viewSize[axis] - size[axis];
                if (excess > 0f)
                {
                    float pivot = axis == 0 ? content.pivot.x : content.pivot.y;
                    min[axis] -= excess * pivot;
                    max[axis] += excess * (1f - pivot);
                }
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }

        float GetNormalizedPosition(int axis)
        {
            if (content == null)
            {
                return 0f;
            }
            Bounds c = ContentBounds();
            Bounds v = ViewBounds();
            float hidden = c.size[axis] - v.size[axis];
            if (hidden <= 0f)
            {
                return v.min[axis] > c.min[axis] ? 1f : 0f;
            }
            return (v.min[axis] - c.min[axis]) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (content == null)
            {
                return;
            }
            Bounds c = ContentBounds();
            Bounds v = ViewBounds();
            float hidden = c.size[axis] - v.size[axis];
            float newMin = v.min[axis] - value * hidden;
            Vector2 delta = Vector2.zero;
            delta[axis] = newMin - c.min[axis];
            MoveContent(delta, false);
        }

        /// <summary>How far the content must move (view units) to be back inside the view after moving by delta.</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Bounds c = ContentBounds();
            Bounds v = ViewBounds();
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !horizontal : !vertical)
                {
                    continue;
                }
                float min = c.min[axis] + delta[axis];
                float max = c.max[axis] + delta[axis];
                if (min > v.min[axis])
                {
                    offset[axis] = v.min[axis] - min;
                }
                else if (max < v.max[axis])
                {
                    offset[axis] = v.max[axis] - max;
                }
            }
            return offset;
        }

        /// <summary>Moves the content by a delta given in view units, on the enabled axes.</summary>
        void MoveContent(Vector2 viewDelta, bool onlyEnabledAxes)
        {
            if (onlyEnabledAxes)
            {
                viewDelta = new Vector2(horizontal ? viewDelta.x : 0f, vertical ? viewDelta.y : 0f);
            }
            if (viewDelta == Vector2.zero)
            {
                return;
            }
            Vector3 world = viewRect.TransformVector(viewDelta);
            Vector3 local = content.parent != null ? content.parent.InverseTransformVector(world) : world;
            content.anchoredPosition += new Vector2(local.x, local.y);
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        // ---- drag handlers ----

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Velocity = Vector2.zero;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null)
            {
                return;
            }
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartMin = ContentBounds().min;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            Vector2 cursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out cursor))
            {
                return;
            }
            Vector2 target = m_ContentStartMin + (cursor - m_PointerStartLocalCursor);
            Vector2 delta = target - (Vector2)ContentBounds().min;
            Vector2 offset = CalculateOffset(delta);
            delta += offset;
            if (movementType == MovementType.Elastic)
            {
                Vector2 viewSize = ViewBounds().size;
                if (offset.x != 0f)
                {
                    delta.x -= RubberDelta(offset.x, viewSize.x);
                }
                if (offset.y != 0f)
                {
                    delta.y -= RubberDelta(offset.y, viewSize.y);
                }
            }
            MoveContent(delta, true);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Dragging = false;
            }
        }

        // ---- inertia, elastic return and the value event ----

        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && dt > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 move = Vector2.zero;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (movementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        move[axis] = Mathf.SmoothDamp(0f, offset[axis], ref speed, elasticity, Mathf.Infinity, dt);
                        m_Velocity[axis] = Mathf.Abs(speed) < 1f ? 0f : speed;
                    }
                    else if (inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f)
                        {
                            m_Velocity[axis] = 0f;
                        }
                        move[axis] = m_Velocity[axis] * dt;
                    }
                    else
                    {
                        m_Velocity[axis] = 0f;
                    }
                }
                if (movementType == MovementType.Clamped)
                {
                    move += CalculateOffset(move);
                }
                MoveContent(move, true);
            }
            Vector2 position = ContentBounds().min;
            if (m_Dragging && inertia && dt > 0f)
            {
                Vector2 newVelocity = (position - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10f);
            }
            if (position != m_PrevPosition)
            {
                m_PrevPosition = position;
                onValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
