using CU.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace CU
{
    /// <summary>
    /// The map camera: follows the player, or a point given for a creature's animation, and eases its
    /// orthographic size. Screens narrower than smallRatio (width / height) report usingSmallRatio.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraMapUnderwater : Singleton<CameraMapUnderwater>
    {
        public Transform target;
        public CinematicBars WidescreenEffect;
        public float followSmoothTime = 0.3f;
        public float smallRatio = 1.5f;
        public bool usingSmallRatio;

        private Camera m_camera;
        private float m_startSize;
        private Vector3 m_velocity;
        private Transform m_customTarget;
        private UnityAction m_onInPosition;
        private bool m_inPosition;

        protected override void OnAwake()
        {
            m_camera = GetComponent<Camera>();
            m_startSize = m_camera.orthographicSize;
            usingSmallRatio = m_camera.aspect < smallRatio;
        }

        private void LateUpdate()
        {
            if (target == null)
            {
                target = PlayerControllerUnderwater.Transform;
            }

            Transform followed = m_customTarget != null ? m_customTarget : target;
            if (followed == null)
            {
                return;
            }

            Vector3 goal = new Vector3(followed.position.x, followed.position.y, transform.position.z);
            transform.position = Vector3.SmoothDamp(transform.position, goal, ref m_velocity, followSmoothTime);

            if (m_customTarget != null && !m_inPosition && Vector2.Distance(transform.position, goal) < 0.1f)
            {
                m_inPosition = true;
                UnityAction onInPosition = m_onInPosition;
                m_onInPosition = null;
                onInPosition?.Invoke();
            }
        }

        /// <summary>
        /// Leaves the player and goes to the point; onInPosition runs once on arrival.
        /// </summary>
        public void GoToPosition(Transform position, UnityAction onInPosition)
        {
            m_customTarget = position;
            m_onInPosition = onInPosition;
            m_inPosition = false;
        }

        public void FollowPlayer()
        {
            m_customTarget = null;
            m_onInPosition = null;
        }

        public void SetNotInPosition()
        {
            m_inPosition = false;
            m_onInPosition = null;
        }

        /// <summary>
        /// Eases the size over time when useCustomSize is set; otherwise the size stays and onEnded runs at once.
        /// </summary>
        public void SetOrtographicSize(bool useCustomSize, float size, float time, UnityAction onEnded)
        {
            LeanTween.cancel(gameObject);
            if (!useCustomSize)
            {
                onEnded?.Invoke();
                return;
            }

            LTDescr tween = LeanTween.value(gameObject, m_camera.orthographicSize, size, time).setEaseInOutSine().setOnUpdate((float value) => m_camera.orthographicSize = value);
            if (onEnded != null)
            {
                tween.setOnComplete(() => onEnded());
            }
        }

        public void SetToStartingOrtographicSize()
        {
            SetOrtographicSize(true, m_startSize, 1f, null);
        }
    }
}
