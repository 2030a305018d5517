using System.Collections;
using ELLEDEX;
using ELLEDEX.Interfaces;
using UnityEngine;

namespace DORVEVO
{
    /// <summary>
    /// One connect-the-dots shape. Its numbered points are joined in order by dragging from the last
    /// joined point (at first the number 1) to the next one, the line following the finger. Starting
    /// on, or dragging onto, any other point plays the error sound and joins nothing. Joining the last
    /// point ends the round: the background fades in, reward coins pop and, after a pause, the
    /// controller loads the next shape and this one goes away.
    /// </summary>
    public class ConnectPointsCreator : MonoBehaviour, ITouchLong
    {
        public Transform[] points;
        public LineRenderer lineRenderer;
        public float pointRadius = 1f;
        public float timeToShowReward = 1f;
        public float timeToNextShape = 3f;

        [Header("Read Only")]
        public int currentPointIndex = -1;
        public Transform selectedPoint;
        public bool movingLine;
        public bool inEndingConnected;
        public bool inEndingAnimation;

        private MinigameConnectionsController m_controller;
        private Transform m_wrongPoint;
        private Vector3 m_startPosition;

        private void Awake()
        {
            // The controller parks a new shape far away until Init brings it back here.
            m_startPosition = transform.position;
            if (lineRenderer == null)
            {
                lineRenderer = GetComponentInChildren<LineRenderer>();
            }
        }

        /// <summary>
        /// Starts the round with nothing joined and the outline on the first number.
        /// </summary>
        public void Init()
        {
            m_controller = FindObjectOfType<MinigameConnectionsController>();
            transform.position = m_startPosition;
            currentPointIndex = -1;
            selectedPoint = null;
            m_wrongPoint = null;
            movingLine = false;
            inEndingConnected = false;
            inEndingAnimation = false;
            lineRenderer.positionCount = 0;
            lineRenderer.enabled = true;

            m_controller.ResumeParticles();
            HighlightPoint(GetCurrentPoint(), false);
        }

        public Transform GetCurrentPoint()
        {
            return points[Mathf.Max(currentPointIndex, 0)];
        }

        public Transform GetNextPoint()
        {
            return points[Mathf.Min(currentPointIndex + 1, points.Length - 1)];
        }

        public void OnTouchBegan(Vector3 worldPos)
        {
            Transform touched = PointAt(worldPos);
            if (inEndingConnected || touched == null)
            {
                return;
            }

            if (touched != GetCurrentPoint())
            {
                WrongPoint(touched);
                return;
            }

            m_controller.StopTutorial();
            if (currentPointIndex == -1)
            {
                JoinPoint(0);
            }
            selectedPoint = touched;
            movingLine = true;
            lineRenderer.positionCount = currentPointIndex + 2;
            lineRenderer.SetPosition(currentPointIndex + 1, worldPos);
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (!movingLine)
            {
                return;
            }

            Transform touched = PointAt(worldPos);
            int touchedIndex = System.Array.IndexOf(points, touched);
            if (touchedIndex == currentPointIndex + 1)
            {
                JoinPoint(touchedIndex);
                selectedPoint = touched;
                if (currentPointIndex == points.Length - 1)
                {
                    StartCoroutine(EndingCR());
                    return;
                }
                lineRenderer.positionCount = currentPointIndex + 2;
            }
            else if (touchedIndex > currentPointIndex + 1)
            {
                WrongPoint(touched);
            }
            else if (touched == null)
            {
                m_wrongPoint = null;
            }

            lineRenderer.SetPosition(currentPointIndex + 1, worldPos);
        }

        /// <summary>
        /// Lifting the finger drops the loose end of the line; what is joined stays joined.
        /// </summary>
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (!movingLine)
            {
                return;
            }
            movingLine = false;
            selectedPoint = null;
            m_wrongPoint = null;
            lineRenderer.positionCount = currentPointIndex + 1;
        }

        private Transform PointAt(Vector3 worldPos)
        {
            Transform found = null;
            float nearest = pointRadius;
            for (int i = 0; i < points.Length; i++)
            {
                float distance = Vector2.Distance(points[i].position, worldPos);
                if (distance <= nearest)
                {
                    nearest = distance;
                    found = points[i];
                }
            }
            return found;
        }

        private void JoinPoint(int index)
        {
            currentPointIndex = index;
            lineRenderer.positionCount = index + 1;
            lineRenderer.SetPosition(index, points[index].position);
            SoundManager.PlaySound(m_controller.soundCorrect);
            HighlightPoint(points[index], true);
        }

        /// <summary>
        /// The error sounds once each time the finger comes onto a wrong point.
        /// </summary>
        private void WrongPoint(Transform point)
        {
            if (point == m_wrongPoint)
            {
                return;
            }
            m_wrongPoint = point;
            SoundManager.PlaySound(m_controller.soundIncorrect);
        }

        private void HighlightPoint(Transform point, bool animate)
        {
            m_controller.SetOutlinePosition(point.position);
            SpriteRenderer number = point.GetComponentInChildren<SpriteRenderer>();
            m_controller.SetOutlineColor(number != null ? number.color : Color.white, animate);
        }

        private IEnumerator EndingCR()
        {
            movingLine = false;
            selectedPoint = null;
            inEndingConnected = true;
            inEndingAnimation = true;
            lineRenderer.positionCount = points.Length;

            m_controller.StopTutorial();
            m_controller.ClearAndPauseParticles();
            SoundManager.PlaySound(m_controller.soundEnding);
            m_controller.TweenBackground(true);

            yield return new WaitForSeconds(timeToShowReward);

            SoundManager.PlaySound(m_controller.soundFinalTween);
            Tween.LaunchScale(gameObject, 1.1f, 0.25f).setLoopPingPong(1).setEaseInOutSine();
            m_controller.SpawnRewardCoins();

            yield return new WaitForSeconds(timeToNextShape);

            m_controller.ResetGame();
            Destroy(gameObject);
        }
    }
}
