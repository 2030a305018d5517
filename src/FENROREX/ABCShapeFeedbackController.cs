/*
 * Shows hint visuals for tracing a path between a start circle and an end circle. When
 * playingFeedback turns on, a set of follower sprites is spread along either a Bezier curve, by
 * curve parameter, or the straight line between the circles. Each frame they move toward the end,
 * wrap back to the start and take colors from gradientColor. After a stretch of idle time a finger
 * sprite follows the same route until SetDrawingLine(true) hides it. Update detects on and off
 * changes by comparing playingFeedback with m_lastPlayingFeedback, and it does nothing until Awake
 * has cached the children and set m_init.
 */
using BezierCurves;
using SortingLayer = JALRITO.Constants.SortingLayer;
using DG.Tweening;
using static ELLEDEX.Constants;
using UnityEngine;

namespace FENROREX {

    public class ABCShapeFeedbackController : MonoBehaviour {

        [Header("Params")]
        public float tickSpeed = 1f;
        public Vector3 worldUpVector = Vector3.up;
        /// <summary>
        /// Seconds of idle time, with no line being drawn, before the finger hint starts.
        /// </summary>
        public float timeToShowFeedbackFinger = 4f;
        public float tickFingerSpeed = 2.5f;
        public bool active = true;

        [Header("References")]
        public Transform feedbackParent; //feedback root transform
        public Transform followersParent;
        public SpriteRenderer feedbackFinger;
        public SpriteRenderer startCircle, endCircle;
        public bool useBezier;
        public BezierCurve3D bezierCurve;
        public Gradient gradientColor;
        public Gradient fingerGradient;

        [Header("Read only")]
        public bool playingFeedback;

        private FollowBezierCurveBasic[] followers;
        private Transform[] transforms;
        private SpriteRenderer[] renderers;
        /// <summary>
        /// Previous value of playingFeedback; a mismatch in Update triggers StartFollowers or
        /// EndFollowers once.
        /// </summary>
        private bool m_lastPlayingFeedback;
        private float m_tPos;
        private float m_distance;
        private float m_startCircleStartingScale, m_endCircleStartingScale;
        /// <summary>
        /// Shared by both circles, so an alpha set for one circle also applies the next time the
        /// other circle's color is written.
        /// </summary>
        private Color m_circlesColor;
        private Vector3 m_pos = new Vector3();

        // intro finger feedback
        private bool m_init;
        /// <summary>
        /// Counts idle seconds toward timeToShowFeedbackFinger and is reset to 0 while a line is
        /// being drawn.
        /// </summary>
        private float m_feedbackTimer;
        private bool m_playingFingerFeedback;
        [SerializeField]
        private float m_fingerT;
        private Vector3 m_fingerPos;
        private FollowBezierCurveBasic m_fingerBezierFollower;
        private bool m_drawingLine;
        /// <summary>
        /// Seconds the straight-line finger has waited, hidden, at the end circle.
        /// </summary>
        private float m_waitingFingerTime;

        /// <summary>
        /// Renderers are gathered with GetComponentsInChildren while transforms are the direct
        /// children, and later loops index both arrays by the same i, so their lengths are compared
        /// below.
        /// </summary>
        private void Awake()
        {
            renderers = followersParent.GetComponentsInChildren<SpriteRenderer>();

            transforms = new Transform[followersParent.childCount];
            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i] = followersParent.GetChild(i);
            }

            if (useBezier && bezierCurve != null)
            {
                followers = followersParent.GetComponentsInChildren<FollowBezierCurveBasic>();
                // If the existing follower components do not line up one to one with the children,
                // the array is rebuilt per child, adding a follower where one is missing. Only the
                // followers added here get bezierCurve assigned.
                if (followers.Length != transforms.Length)
                {
                    followers = new FollowBezierCurveBasic[transforms.Length];
                    for (int i = 0; i < transforms.Length; i++)
                    {
                        followers[i] = transforms[i].GetComponent<FollowBezierCurveBasic>();
                        if(followers[i] == null)
                        {
                            followers[i] = transforms[i].gameObject.AddComponent<FollowBezierCurveBasic>();
                            followers[i].bezier = bezierCurve;
                        }
                    }
                }
            }

            //set feedback colors and sorting layers
            startCircle.sortingLayerName = SortingLayer.Foreground.ToString();
            endCircle.sortingLayerName = SortingLayer.Foreground.ToString();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingLayerName = SortingLayer.Effects.ToString();
                // Followers start invisible and take their color from the gradient once
                // UpdateFollowers runs.
                renderers[i].color = Colors.Invisible;
            }

            if(transforms.Length != renderers.Length)
            {
                Debug.LogError("make sure all followers have a sprite renderer");
            }

            //ensure start feedback 
            m_lastPlayingFeedback = !playingFeedback;

            // Only the x scale is stored; the Stop methods later restore it to all three axes.
            m_startCircleStartingScale = startCircle.transform.localScale.x;
            m_endCircleStartingScale = endCircle.transform.localScale.x;

            m_drawingLine = false;
            m_init = true;
        }

        /// <summary>
        /// On the frame the flag changes, this runs StartFollowers or EndFollowers. Followers and
        /// finger advance only on later frames while the flag stays on, so the first frame after a
        /// start only places the followers.
        /// </summary>
        void Update()
        {
            if (!m_init)
            {
                return;
            }

            if (m_lastPlayingFeedback != playingFeedback)
            {
                if (playingFeedback)
                {
                    StartFollowers();
                }
                else
                {
                    EndFollowers();
                }
                m_lastPlayingFeedback = playingFeedback;
            }
            else if (playingFeedback)
            {
                UpdateFollowers();
                UpdateFingerFeedback();
            }
        }

        /// <summary>
        /// Starting to draw cancels a running finger hint. While drawing stays true,
        /// UpdateFingerFeedback keeps the finger hidden at the start and its timer at 0.
        /// </summary>
        public void SetDrawingLine(bool drawing)
        {
            m_drawingLine = drawing;

            if (drawing) m_playingFingerFeedback = false;
        }

        /// <summary>
        /// Needs at least two connecting points; with fewer, the circles stay where they are.
        /// </summary>
        public void SetStartAndEndCirclesPosition(ABCConnector connector)
        {
            if(connector.connectingPointsInOrder.Length >= 2)
            {
                startCircle.transform.position = connector.connectingPointsInOrder[0].position;
                endCircle.transform.position = connector.connectingPointsInOrder[connector.connectingPointsInOrder.Length -1].position;
            }
        }

        /// <summary>
        /// When the shape asks for its letter color, every color key of gradientColor gets that
        /// color while the key times and alpha keys stay, so the gradient then varies only in
        /// alpha. Both circles take the first key's color at full opacity.
        /// </summary>
        public void SetFeedbackColors(ABCShape shape)
        {
            if (shape && shape.letterReference)
            {
                if (shape.useLetterColorForFeedbackGradient)
                {
                    GradientColorKey[] newColorKeys = new GradientColorKey[gradientColor.colorKeys.Length];
                    for (int i = 0; i < newColorKeys.Length; i++)
                    {
                        newColorKeys[i] = gradientColor.colorKeys[i];
                        newColorKeys[i].color = shape.letterReference.color;
                    }

                    gradientColor.SetKeys(newColorKeys, gradientColor.alphaKeys);
                }

                m_circlesColor = gradientColor.colorKeys[0].color;
                m_circlesColor.a = 1f;
                startCircle.color = m_circlesColor;
                endCircle.color = m_circlesColor;
            }
        }

        /// <summary>
        /// Stops the end circle's pulse first, so only the start circle pulses. The scale loops
        /// between the current x scale and 1.15 times it, 0.5 s each way, for example 1 to 1.15 and
        /// back. The circle moves to the Effects layer at order -1 and shows its first child.
        /// </summary>
        public void BumpStartPoint()
        {
            StopEndPointBump();

            m_circlesColor.a = 1;
            startCircle.color = m_circlesColor;

            if (startCircle.transform.childCount >= 1)
            {
                startCircle.transform.GetChild(0).gameObject.SetActive(true);
            }

            startCircle.transform.DOScale(startCircle.transform.localScale.x * 1.15f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

            startCircle.sortingLayerName = SortingLayer.Effects.ToString();
            startCircle.sortingOrder = -1;
        }

        /// <summary>
        /// DOKill stops the pulse on this transform, and the scale saved in Awake is restored when
        /// it is positive. The circle drops to NearBackground at order 50, hides its first child
        /// and dims to alpha 0.66.
        /// </summary>
        public void StopStartPointBump()
        {
            startCircle.transform.DOKill();

            if (m_startCircleStartingScale > 0)
            {
                startCircle.transform.localScale = m_startCircleStartingScale * Vectors.One;
            }

            startCircle.sortingLayerName = SortingLayer.NearBackground.ToString();
            startCircle.sortingOrder = 50;

            if (startCircle.transform.childCount >= 1)
            {
                startCircle.transform.GetChild(0).gameObject.SetActive(false);
            }

            m_circlesColor.a = 0.66f;
            startCircle.color = m_circlesColor;
        }

        /// <summary>
        /// Mirrors BumpStartPoint for the end circle and stops the start circle's pulse first; the
        /// end circle has no child to toggle.
        /// </summary>
        public void BumpEndPoint()
        {
            StopStartPointBump();

            m_circlesColor.a = 1;
            endCircle.color = m_circlesColor;

            endCircle.transform.DOScale(endCircle.transform.localScale.x * 1.15f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

            endCircle.sortingLayerName = SortingLayer.Effects.ToString();
            endCircle.sortingOrder = -1;
        }

        public void StopEndPointBump()
        {
            endCircle.transform.DOKill();

            if (m_endCircleStartingScale > 0)
            {
                endCircle.transform.localScale = m_endCircleStartingScale * Vectors.One;
            }

            endCircle.sortingLayerName = SortingLayer.NearBackground.ToString();
            endCircle.sortingOrder = 50;

            m_circlesColor.a = 0.66f;
            endCircle.color = m_circlesColor;
        }

        
            /// <summary>
            ///  Feedback active for current connector!
            /// </summary> Follows from start to end point of current active connector
            public void StartFeedback()
        {
            // Forcing the previous value to false makes the next Update run StartFollowers even if
            // feedback was already playing, which spreads the followers again and restarts the
            // finger delay.
            playingFeedback = true;        
            m_lastPlayingFeedback = false;
        }

        /// <summary>
        ///  Feedback active for current connector!
        /// </summary> Follows from start to end point of current active connector
        public void EndFeedback()
        {
            // On the next Update the change stops the per-frame follower and finger updates.
            playingFeedback = false;

            StopEndPointBump();
            StopStartPointBump();          
        }

        public void Activate()
        {
            active = true;

            feedbackParent.gameObject.SetActive(true);            
        }

        public void Desactivate()
        {
            active = false;
            playingFeedback = false;

            feedbackParent.gameObject.SetActive(false);
        }

        private void StartFollowers()
        {
            //intro feedback
            if (feedbackFinger)
            {
                feedbackFinger.color = Colors.Invisible;
                // The timer starts 1.5 s short of the threshold, so the first finger hint appears
                // after 1.5 s of idle time; with the default of 4 s the timer starts at 2.5 and
                // passes 4 after 1.5 s.
                m_feedbackTimer = timeToShowFeedbackFinger - 1.5f;
                m_fingerT = 0;
                m_waitingFingerTime = 0;
            }            

            if (useBezier)
            {
                if(feedbackFinger != null)
                {
                    // A finger follower from an earlier start is reused and enabled again.
                    // Otherwise one is fetched or added, set not to rotate, and pointed at the
                    // curve.
                    if(m_fingerBezierFollower != null)
                    {
                        m_fingerBezierFollower.bezier = bezierCurve;
                        m_fingerBezierFollower.enabled = true;
                    }
                    else
                    {
                        m_fingerBezierFollower = feedbackFinger.GetComponent<FollowBezierCurveBasic>();
                        if (m_fingerBezierFollower == null)
                        {
                            m_fingerBezierFollower = feedbackFinger.gameObject.AddComponent<FollowBezierCurveBasic>();
                        }

                        m_fingerBezierFollower.rotateAlongCurve = false;
                        m_fingerBezierFollower.bezier = bezierCurve;
                    }
                }

                for (int i = 0; i < followers.Length; i++)
                {
                    // Spaces the followers evenly over the curve parameter; with 4 followers t is
                    // about 0, 0.25, 0.5 and 0.75. The small offset keeps the first follower just
                    // past 0, and the clamp holds t within 0 to 1.
                    float t = (i + 0.0001f) / followers.Length;
                    t = Mathf.Clamp(t, 0f, 1f);
                    followers[i].position = t;
                }
            }
            else
            {
                if(startCircle == null || endCircle == null)
                {
                    Debug.LogError("please assign start and end point for feedback path", this.gameObject);
                    return;
                }

                if (feedbackFinger)
                {
                    feedbackFinger.transform.position = startCircle.transform.position;
                    
                    if(m_fingerBezierFollower)
                    {
                        m_fingerBezierFollower.enabled = false;
                    }
                }

                //make a step from to start to end and save it
                Vector3 pos = Vectors.Zero;
                Vector3 step = new Vector3();

                step.x = endCircle.transform.position.x - startCircle.transform.position.x;
                step.y = endCircle.transform.position.y - startCircle.transform.position.y;
                step.z = endCircle.transform.position.z - startCircle.transform.position.z;

                // Places each follower at the same fractions along the straight line from the
                // start circle to the end circle, with 4 followers at about 0, 25, 50 and 75
                // percent, each facing the end circle.
                for (int i = 0; i < transforms.Length; i++)
                {
                    float t = (i + 0.0001f) / transforms.Length;
                    t = Mathf.Clamp(t, 0f, 1f);
                    pos = startCircle.transform.position;

                    pos.x += step.x * t;
                    pos.y += step.y * t;
                    pos.z += step.z * t;
                    transforms[i].position = pos;
                    transforms[i].LookAt(endCircle.transform, worldUpVector.normalized);
                }
            }
        }

        private void EndFollowers()
        {
        }

        private void UpdateFollowers()
        {
            if (useBezier)
            {
                for (int i = 0; i < followers.Length; i++)
                {
                    m_tPos = followers[i].position;
                    // tickSpeed 1 adds 0.1 per second, so one trip along the curve takes 10 s
                    // before t wraps to 0.
                    m_tPos += Time.deltaTime * tickSpeed / 10f;

                    if (m_tPos >= 1f)
                    {
                        m_tPos = 0f;
                    }

                    followers[i].position = m_tPos;
                    // Renderers are indexed by the follower index, so the two arrays are expected
                    // to be in the same order.
                    renderers[i].color = gradientColor.Evaluate(m_tPos);
                }
            }
            else
            {
                if (startCircle == null || endCircle == null)
                {
                    Debug.LogError("please assign start and end point for feedback path", this.gameObject);
                    return;
                }

                for (int i = 0; i < transforms.Length; i++)
                {
                    m_pos = transforms[i].position;
                    // Moves tickSpeed units per second toward the end circle; within 0.1 of it in
                    // x and y, the follower jumps back to the start circle.
                    m_pos = Vector3.MoveTowards(m_pos, endCircle.transform.position, tickSpeed * Time.deltaTime);

                    m_distance = Vector2.Distance(m_pos, endCircle.transform.position);
                    if (m_distance < 0.1f)
                    {
                        m_pos = startCircle.transform.position;
                    }
                    // The gradient position comes from NormalizeRange applied to the follower's
                    // x+y against the x+y of the start and end circles.
                    m_tPos = ELLEDEX.Functions.Math.NormalizeRange(m_pos.x + m_pos.y, startCircle.transform.position.x + startCircle.transform.position.y, endCircle.transform.position.x + endCircle.transform.position.y);

                    transforms[i].position = m_pos;
                    renderers[i].color = gradientColor.Evaluate(m_tPos);
                }
            }
        }
        
        /// <summary>
        /// Runs one of three states: playing the finger hint, holding it reset while a line is
        /// drawn, or counting idle time until the hint starts. Once the hint is playing it keeps
        /// looping until SetDrawingLine(true) stops it.
        /// </summary>
        private void UpdateFingerFeedback()
        {
            if (m_playingFingerFeedback) //intro feedback
            {
                if (useBezier)
                {
                    m_fingerT = m_fingerBezierFollower.position;
                    // tickFingerSpeed 2.5 adds 0.25 per second. The parameter runs on to 1.2
                    // before wrapping, so the stretch past 1 takes another 0.8 s at that speed.
                    m_fingerT += Time.deltaTime * tickFingerSpeed / 10;

                    if (m_fingerT >= 1.2f)
                    {
                        m_fingerT = 0f;
                    }

                    m_fingerBezierFollower.position = m_fingerT;
                    feedbackFinger.color = fingerGradient.Evaluate(m_fingerT);

                    ConsoleProDebug.Watch("finger T: ", m_fingerT.ToString() );
                }
                else
                {
                    if (startCircle == null || endCircle == null)
                    {
                        Debug.LogError("please assign start and end point for feedback path", this.gameObject);
                        return;
                    }

                    m_fingerPos = feedbackFinger.transform.position;
                    m_fingerPos = Vector3.MoveTowards(m_fingerPos, endCircle.transform.position, tickFingerSpeed * Time.deltaTime);

                    m_distance = Vector2.Distance(m_fingerPos, endCircle.transform.position);
                    // Within 0.05 of the end circle the finger is hidden and waits. The early
                    // return skips moving it until more than 0.45 s have built up, and then the
                    // finger restarts from the start circle.
                    if (m_distance < 0.05f)
                    {
                        feedbackFinger.color = Colors.Invisible;

                        m_waitingFingerTime += Time.deltaTime;
                        if(m_waitingFingerTime > 0.45f)
                        {
                            m_waitingFingerTime = 0;
                            m_fingerPos = startCircle.transform.position;
                        }
                        else
                        {
                            return;
                        }
                    }

                    // Same x+y mapping as the followers, but the result samples fingerGradient.
                    m_fingerT = ELLEDEX.Functions.Math.NormalizeRange(m_fingerPos.x + m_fingerPos.y, startCircle.transform.position.x + startCircle.transform.position.y, endCircle.transform.position.x + endCircle.transform.position.y);

                    feedbackFinger.transform.position = m_fingerPos;
                    feedbackFinger.color = fingerGradient.Evaluate(m_fingerT);
                }
            }
            else if (m_drawingLine)
            {
                // While drawing, the finger stays hidden at the start with every counter at 0, so
                // the idle delay starts over once drawing ends.
                m_feedbackTimer = 0;
                feedbackFinger.color = Colors.Invisible;
                m_fingerPos = startCircle.transform.position;
                feedbackFinger.transform.position = m_fingerPos;
                m_fingerT = 0;

                if (m_fingerBezierFollower)
                {
                    m_fingerBezierFollower.position = 0;
                }
            }
            else
            {
                m_feedbackTimer += Time.deltaTime;
                if (m_feedbackTimer > timeToShowFeedbackFinger)
                {
                    m_feedbackTimer = 0;
                    m_playingFingerFeedback = true;
                }
            }
        }
    }
}
