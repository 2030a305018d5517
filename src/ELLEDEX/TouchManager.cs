using System.Collections.Generic;
using ELLEDEX.Interfaces;
using UnityEngine;

namespace ELLEDEX
{
    /// <summary>
    /// Turns the first touch (or the mouse) into world points for the scene: long-touch listeners
    /// hear its start, moves and end; a touch that starts on an ITouchDraggable collider drags that
    /// object; a short touch that barely moves is a tap on the ITouchTapOnObject colliders under it.
    /// Colliders are skipped while UIManager does not allow scene colliders (a popup is open).
    /// </summary>
    public class TouchManager : Singleton<TouchManager>
    {
        /// <summary>
        /// A tap lasts at most this long and moves at most kTapMaxDistance screen pixels.
        /// </summary>
        public const float kTapMaxTime = 0.35f;
        public const float kTapMaxDistance = 20f;

        /// <summary>
        /// The list is static, so it outlives instances and scene loads. Listeners should remove
        /// themselves.
        /// </summary>
        private static readonly List<ITouchLong> m_longListeners = new List<ITouchLong>();

        private bool m_touching;
        private bool m_longTouchEnded;
        private float m_touchStartTime;
        private Vector2 m_startScreenPos;
        private Vector2 m_lastScreenPos;
        private Vector2 m_screenVelocity;
        private ITouchDraggable m_dragged;
        private Vector3 m_dragOffset;

        /// <summary>
        /// The listeners whose objects still exist (a destroyed one that never removed itself is dropped).
        /// </summary>
        private static ITouchLong[] LiveListeners()
        {
            // The cast uses Unity's check for destroyed objects. Listeners that are plain C#
            // objects are never dropped here.
            m_longListeners.RemoveAll(l => l is Object && !(Object)l);
            // The listeners are called on a copy, so a callback may add or remove listeners
            // without breaking the loop.
            return m_longListeners.ToArray();
        }

        public static void AddTouchListener(ITouchLong listener)
        {
            if (!m_longListeners.Contains(listener))
            {
                m_longListeners.Add(listener);
            }
        }

        public static void RemoveTouchListener(ITouchLong listener)
        {
            m_longListeners.Remove(listener);
        }

        /// <summary>
        /// Ends the current long touch now; the rest of that touch is ignored until it is lifted.
        /// </summary>
        public void ForceEndLongTouch()
        {
            // m_longTouchEnded makes OnTouchEnded fire only once for each touch.
            if (m_touching && !m_longTouchEnded)
            {
                m_longTouchEnded = true;
                Vector3 world = ScreenToWorld(m_lastScreenPos);
                foreach (ITouchLong listener in LiveListeners())
                {
                    listener.OnTouchEnded(world, m_screenVelocity.x, m_screenVelocity.y);
                }
            }
        }

        void Update()
        {
            Vector2 screenPos;
            TouchPhase phase;
            if (!ReadTouch(out screenPos, out phase))
            {
                return;
            }

            switch (phase)
            {
                case TouchPhase.Began:
                    TouchBegan(screenPos);
                    break;
                case TouchPhase.Moved:
                // A finger held still is handled like a move. Velocity drops to zero and the drag
                // keeps its position.
                case TouchPhase.Stationary:
                    if (m_touching)
                    {
                        TouchUpdated(screenPos);
                    }
                    break;
                // Ended and Canceled both end the touch.
                default:
                    if (m_touching)
                    {
                        TouchEnded(screenPos);
                    }
                    break;
            }
        }

        private bool ReadTouch(out Vector2 screenPos, out TouchPhase phase)
        {
            // Only the first touch counts. While any touch is down, the mouse is ignored.
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                screenPos = touch.position;
                phase = touch.phase;
                return true;
            }
            screenPos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                phase = TouchPhase.Began;
                return true;
            }
            if (Input.GetMouseButton(0))
            {
                phase = TouchPhase.Moved;
                return true;
            }
            if (Input.GetMouseButtonUp(0))
            {
                phase = TouchPhase.Ended;
                return true;
            }
            phase = TouchPhase.Canceled;
            return false;
        }

        private static Vector3 ScreenToWorld(Vector2 screenPos)
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                // With no main camera, screen pixels are returned as world points.
                return screenPos;
            }
            // The depth is the camera's distance to the z = 0 plane, so the point lands on that
            // plane. z is then forced to 0.
            Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, -cam.transform.position.z));
            world.z = 0f;
            return world;
        }

        private static bool SceneCollidersAllowed()
        {
            return UIManager.Instance == null || UIManager.Instance.allowSceneColliders;
        }

        private void TouchBegan(Vector2 screenPos)
        {
            m_touching = true;
            m_longTouchEnded = false;
            m_touchStartTime = Time.unscaledTime;
            m_startScreenPos = screenPos;
            m_lastScreenPos = screenPos;
            m_screenVelocity = Vector2.zero;
            Vector3 world = ScreenToWorld(screenPos);

            m_dragged = null;
            if (SceneCollidersAllowed())
            {
                // Only the first draggable under the point that allows a drag is taken, in the
                // order OverlapPointAll returns them.
                foreach (Collider2D hit in Physics2D.OverlapPointAll(world))
                {
                    ITouchDraggable draggable = hit.GetComponent<ITouchDraggable>();
                    if (draggable != null && draggable.AllowDrag())
                    {
                        m_dragged = draggable;
                        Vector3 objectPos = draggable.Transform().position;
                        // The offset keeps the grabbed point under the finger instead of snapping
                        // the object's centre to it.
                        m_dragOffset = new Vector3(objectPos.x - world.x, objectPos.y - world.y, 0f);
                        draggable.OnDragBegan();
                        break;
                    }
                }
            }

            // Listeners hear the start even when colliders are blocked or a drag has begun.
            foreach (ITouchLong listener in LiveListeners())
            {
                listener.OnTouchBegan(world);
            }
        }

        private void TouchUpdated(Vector2 screenPos)
        {
            // This guard avoids dividing by zero on a frame with no unscaled time.
            if (Time.unscaledDeltaTime > 0f)
            {
                m_screenVelocity = (screenPos - m_lastScreenPos) / Time.unscaledDeltaTime;
            }
            m_lastScreenPos = screenPos;
            Vector3 world = ScreenToWorld(screenPos);

            if (m_dragged != null && m_dragged.Transform() != null)
            {
                Transform dragged = m_dragged.Transform();
                Vector3 target = new Vector3(world.x + m_dragOffset.x, world.y + m_dragOffset.y, dragged.position.z);
                // With a body, the move goes through physics on the next step. Otherwise the
                // transform is set directly.
                Rigidbody2D body = m_dragged.UseRigidbody2D() ? dragged.GetComponent<Rigidbody2D>() : null;
                if (body != null)
                {
                    body.MovePosition(target);
                }
                else
                {
                    dragged.position = target;
                }
                m_dragged.OnDragUpdated();
            }

            if (!m_longTouchEnded)
            {
                foreach (ITouchLong listener in LiveListeners())
                {
                    listener.OnTouchUpdated(world);
                }
            }
        }

        private void TouchEnded(Vector2 screenPos)
        {
            // The lift point is processed first, so the drag position and the velocity include it.
            TouchUpdated(screenPos);
            m_touching = false;
            Vector3 world = ScreenToWorld(screenPos);

            if (m_dragged != null)
            {
                // The drag is cleared before the callback, so it ends even if OnDragEnded throws.
                ITouchDraggable dragged = m_dragged;
                m_dragged = null;
                dragged.OnDragEnded(m_screenVelocity.x, m_screenVelocity.y);
            }
            else if (Time.unscaledTime - m_touchStartTime <= kTapMaxTime && Vector2.Distance(screenPos, m_startScreenPos) <= kTapMaxDistance && SceneCollidersAllowed())
            {
                foreach (Collider2D hit in Physics2D.OverlapPointAll(world))
                {
                    // Every tap component on every collider under the point is told, not only the
                    // topmost one.
                    foreach (ITouchTapOnObject tapped in hit.GetComponents<ITouchTapOnObject>())
                    {
                        tapped.OnTapOnObject(world);
                    }
                }
            }

            // This is skipped if ForceEndLongTouch already ended the touch.
            if (!m_longTouchEnded)
            {
                m_longTouchEnded = true;
                foreach (ITouchLong listener in LiveListeners())
                {
                    listener.OnTouchEnded(world, m_screenVelocity.x, m_screenVelocity.y);
                }
            }
        }
    }
}
