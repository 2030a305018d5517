/*
 * At random intervals, picks one child of this object and plays a short back-and-forth rotation on
 * it around Z. If there are no children, the component removes itself.
 */
using DG.Tweening;
using UnityEngine;

namespace CU
{
    public class RotateUIChildren : MonoBehaviour
    {
        private RectTransform[] m_children;
        [SerializeField] private Vector2 m_minMaxTimeToRotate = new Vector2(1f, 5f);
        [SerializeField] private Vector2 m_targetAngleAndTime = new Vector2(5f, 0.05f);
        [SerializeField] private int m_numberOfRepetitions = 5;
        private float m_timer = 0;
        private float m_timeMax;

        void Start()
        {
            // Children are collected once, taking the RectTransform of each direct child.
            if (m_children == null)
            {
                m_children = new RectTransform[transform.childCount];
                for (int i = 0; i < m_children.Length; i++)
                {
                    m_children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                }
            }

            // Destroy(this) removes only this component, not the GameObject.
            if(m_children == null || m_children.Length <= 0)
                Destroy(this);
            
            // The wait is drawn anew after each wobble; with the defaults it falls between 1 and 5
            // seconds.
            m_timeMax = Random.Range(m_minMaxTimeToRotate.x, m_minMaxTimeToRotate.y);
        }

        void Update()
        {
            m_timer += Time.deltaTime;

            if (m_timer > m_timeMax)
            {
                // The integer Random.Range excludes its upper bound, so the index always falls
                // inside the array.
                int index = Random.Range(0, m_children.Length);
                // x is used as the angle and y as the tween time. The defaults give 5 and 0.05,
                // ping-ponged 5 times.
                ELLEDEX.Tween.LaunchRotationZ(m_children[index].gameObject, m_targetAngleAndTime.x, m_targetAngleAndTime.y)
                    .setLoopPingPong(m_numberOfRepetitions)
                    .setEaseInOutSine();
                
                m_timer = 0;
                m_timeMax = Random.Range(m_minMaxTimeToRotate.x, m_minMaxTimeToRotate.y);
            }
        }
    }
}
