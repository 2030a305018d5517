using UnityEngine;

namespace CR
{
    /// <summary>
    /// A vehicle driven by its wheels' motor: while the engine is on, the body keeps motorSpeed as
    /// its horizontal velocity (negative drives backwards).
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class WheelJointCarMovement : MonoBehaviour
    {
        public float motorSpeed = 5f;
        public bool engineOn = true;

        private Rigidbody2D m_body;

        void Awake()
        {
            m_body = GetComponent<Rigidbody2D>();
        }

        void FixedUpdate()
        {
            if (engineOn)
            {
                m_body.velocity = new Vector2(motorSpeed, m_body.velocity.y);
            }
        }
    }
}
