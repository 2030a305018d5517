using System.Collections.Generic;
using UnityEngine;
using System;
using ELLEDEX;
using ELLEDEX.Interfaces;
using UnityEngine.Events;


namespace FENROREX
{
    /// <summary>
    /// Handles tracing one letter or number: the user draws each connector in order, strays off the
    /// path reset the stroke, and finishing the last connector plays the ending.
    /// </summary>
    public class ABCShape : MonoBehaviour, ITouchLong
    {
        public string code = "[Add Letter Or Number Code]";

        [Tooltip("the order of the letter or number. A = 0, B = 1, etc.")]
        public int index;

        public ShapeType shapeType = ShapeType.LineRenderer;

        public float minDistanceToDrawPoint = 0.2f;

        public int addNodeEveryXPoints = 4;

        public int numberOfPointsBetweenSplineNodes = 2;

        public float distanceToInstantiateInstantiationObject = 1f;

        [Range(0, .5f)]
        public float timeToCheckCollisions = .1f;

        [Range(1, 5)]
        public int numberOfNodesToInstantiateNextObject = 1;
        public float shapePathDuration = 10f;
        public Vector2 shapeMaxMinScale = new Vector2(1f, 1f);


        public Transform tutorialFinger;

        public SVGImporter.SVGRenderer letterReference;
        public bool doubleLineRenderer;

        public ABCConnector[] connectors;

        public ABCConnector currentConnector;

        public bool settingPositions;
        public int currentConnectorIndex;
        public int numberOfPathPoints = 0;
        public bool shapeFinished;
        public bool useLetterColorForFeedbackGradient;

        public Gradient feedbackGradient;

        public bool drawSplineSpoints = true;

        public bool drawTouchPositions = true;

        float m_collisionTimer;
        Vector3 m_lastInstantiationPoint;
        GameObject m_lastInstance;
        ABCEnvironmentSettings m_currentSettings;
        ParticleSystem m_followParticles;
        Rigidbody m_particlesRb;
        bool m_setInstantiationObjectSortingOrderSameAsLineRenderer;
        SpriteRenderer[] m_instantiationObjectSpriteRends;
        float m_nextConnectionTimer;

        const float kDistanceFromPointToStartNext = .8f;

        const string kVictorySound = "SFX/abc_sfx_jingle_victory_one_shot.ogg";
        const string kOnClickSound = "SFX/abc_sfx_select_color_one_shot.ogg";
        const string kOnConnectedSound = "SFX/abc_sfx_select_color_one_shot_v2.ogg";
        const string kOnTouchReleased = "SFX/abc_sfx_ui_back_one_shot.ogg";
        const string kOnOutsideLineSound = "SFX/abc_sfx_paint_surface_one_shot.ogg";

        /// <summary>
        /// Rebuilds line renderers, particles and feedback for the given environment and starts on
        /// connector 0; connectors must hold at least one entry.
        /// </summary>
        public void Initialize(ABCEnvironmentSettings settings)
        {
            GameManagerAppABC.Instance.SelectedSymbolIndex = index;

            currentConnectorIndex = 0;
            shapeFinished = false;
            numberOfPathPoints = 0;
            m_lastInstantiationPoint = ELLEDEX.Constants.Vectors.Zero;

            m_lastInstance = null;
            m_followParticles = null;
            m_particlesRb = null;

            if (splinePoints != null)
            {
                splinePoints.Clear();
            }

            m_currentSettings = settings;

            letterReference.color = settings.letterColor;
            Camera.main.backgroundColor = settings.backgroundColor;
            SetLetterColor(settings.letterColor);
            shapeType = settings.environmentShape;
            distanceToInstantiateInstantiationObject = settings.instantiationSeparations;
            // The same separation setting is truncated to an int here, so a value of 1.5 becomes 1
            // node.
            numberOfNodesToInstantiateNextObject = settings.instantiationSeparations;
            doubleLineRenderer = settings.useSecondaryLineRenderer;
            useLetterColorForFeedbackGradient = settings.useLetterColorForFeedbackGradient;
            feedbackGradient = settings.feedbacksGradient;
            shapeMaxMinScale = settings.instantiationMinMaxScales;

            m_setInstantiationObjectSortingOrderSameAsLineRenderer = settings.setInstantiationObjectSortingOrderSameAsLineRenderer;

            if (settings.fingerParticles)
            {
                m_followParticles = GameObject.Instantiate(settings.fingerParticles);
                m_followParticles.transform.SetParent(transform);
                m_followParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

                m_particlesRb = m_followParticles.GetComponent<Rigidbody>();

                if (m_particlesRb == null)
                {
                    m_particlesRb = m_followParticles.gameObject.AddComponent<Rigidbody>();
                }

                m_particlesRb.useGravity = false;
            }

            LineRenderer lineRenderer = null;

            if (settings.character != null)
            {
                // One interpolator slot per connector so the character can follow every drawn
                // path.
                settings.character.interpolators = new SplineInterpolator[connectors.Length];
            }
            else
            {
                Debug.Log("no character for environment!");
            }

            //iterates through the number of connectors in ABCShape, a letter can have multiple connectors, but they still belong to the same parent
            for (int i = 0; i < connectors.Length; i++)
            {
                //if the current shape is a line
                if (shapeType == ShapeType.LineRenderer)
                {
                    // Re-initializing destroys the old line so connectors do not collect
                    // duplicates.
                    if (connectors[i].lineRenderer != null)
                    {
                        Destroy(connectors[i].lineRenderer.gameObject);
                    }

                    //new line renderer instance
                    lineRenderer = new GameObject("lineRend_" + i).AddComponent<LineRenderer>();
                    lineRenderer.transform.SetParent(connectors[i].pathParent);
                    lineRenderer.textureMode = settings.lineTextureMode;
                    lineRenderer.numCapVertices = settings.lineRendererEndCapVertices;
                    lineRenderer.sortingLayerName = JALRITO.Constants.SortingLayer.Foreground.ToString();
                    // Each connector gets a band of 4 sorting orders, e.g. connector 1 draws at 8
                    // and its second line at 7, keeping later strokes above earlier ones.
                    lineRenderer.sortingOrder = ((i * 4) + 4);

                    lineRenderer.colorGradient = settings.lineRendererGradient;
                    lineRenderer.widthCurve = settings.widthCurve;

                    lineRenderer.positionCount = 0;

                    //if theres no secondary material, use the primary
                    if (settings.secondaryMaterial == null)
                    {
                        // This writes into the shared settings object, so later shapes using it
                        // see the primary material as secondary.
                        settings.secondaryMaterial = settings.primaryMaterial;
                    }

                    //assign material
                    if (doubleLineRenderer)
                    {
                        lineRenderer.material = settings.primaryMaterial;
                    }
                    else
                    {
                        //if is first line renderer of multiple line renderers array || or is the connector that needs reset
                        //connector needs reset means, if the next connector is to be connected to the current connector, but the user needs to release the touch to be able to move to the next one
                        //if needsReset is true, then the connection can't be blindly consecutive
                        if (i == 0 || connectors[i].needsReset)
                        {
                            lineRenderer.material = settings.secondaryMaterial;
                        }
                        else
                        {
                            lineRenderer.material = settings.primaryMaterial;
                        }
                    }

                    connectors[i].lineRenderer = lineRenderer;


                    if (doubleLineRenderer)
                    {
                        // --- second line renderer setup ---

                        if (connectors[i].secondLineRenderer != null)
                        {
                            lineRenderer = connectors[i].secondLineRenderer;
                        }
                        else
                        {
                            lineRenderer = GameObject.Instantiate(connectors[i].lineRenderer);
                        }

                        lineRenderer.transform.SetParent(connectors[i].pathParent);
                        lineRenderer.name = "secondLineRend_" + i;

                        if (settings.secondLineEndCapVertices >= 0)
                            lineRenderer.numCapVertices = settings.secondLineEndCapVertices;

                        // Behind mode puts the outline at i+3 on the default layer; otherwise it
                        // sits one order under its main line.
                        lineRenderer.sortingOrder = settings.secondLineGoesBack ? i + 3 : (i * 4) + 3;

                        if (settings.secondLineGoesBack)
                        {
                            lineRenderer.sortingLayerID = Constants.SortingLayers.Default;
                        }

                        //add the offset to the width
                        var curve = lineRenderer.widthCurve;

                        // MoveKey returns a changed curve copy; the widened curve must be assigned
                        // back, which is done below.
                        for (int j = 0; j < curve.keys.Length; j++)
                        {
                            Keyframe key = curve.keys[j];
                            key.value += settings.secondLineWidthSum;
                            curve.MoveKey(j, key);
                        }

                        //fix color
                        lineRenderer.colorGradient = settings.secondaryLineRendererGradient;
                        lineRenderer.widthCurve = curve;
                        lineRenderer.material = settings.secondaryMaterial;

                        lineRenderer.positionCount = 0;

                        connectors[i].secondLineRenderer = lineRenderer;
                    }
                }

                // Only the first connector starts active.
                connectors[i].Init(this, i == 0);

                if (settings.character)
                {
                    settings.character.interpolators[i] = connectors[i].splineController.Interpolator;
                }
                else
                {
                    Debug.Log("no character for environment!");
                }

                connectors[i].feedbackController.gradientColor = feedbackGradient;
                connectors[i].feedbackController.SetFeedbackColors(this);
            }

            currentConnectorIndex = 0;
            currentConnector = connectors[0];

            currentConnector.feedbackController.StartFeedback();
            currentConnector.feedbackController.Activate();
            currentConnector.feedbackController.BumpStartPoint();

            TouchManager.AddTouchListener(this);
        }

        //list used to hold data generated by the spline and not confuse the points generated by the player
        static List<Vector3> splinePoints = new List<Vector3>();

        //for debug at scene viewer
        void OnDrawGizmos()
        {
            if (!Application.isPlaying) return;

            if (drawTouchPositions && shapeType == ShapeType.LineRenderer)
            {
                Gizmos.color = Color.red;

                for (int k = 0; k < connectors.Length; k++)
                {
                    int positionCount = connectors[k].GetLineRendererPositionCount();

                    if (positionCount >= 2)
                    {
                        for (int i = 0; i < positionCount; i++)
                        {
                            Gizmos.DrawWireSphere(connectors[k].lineRenderer.GetPosition(i), 0.05f);
                        }
                    }
                }

                Gizmos.color = Color.yellow;

                int count = splinePoints.Count;

                for (int i = 0; i < count; i++)
                {
                    Gizmos.DrawWireSphere(splinePoints[i], 0.075f);
                }
            }

            if (drawSplineSpoints && currentConnector != null && currentConnector.splineController != null)
            {
                Gizmos.color = Color.blue;

                for (int k = 0; k < connectors.Length; k++)
                {
                    for (int i = 0; i < connectors[k].GetSplineNodesCount(); i++)
                    {
                        Gizmos.DrawWireSphere(connectors[k].GetNodeTransform(i).position, 0.15f);
                    }
                }
            }

            if (Application.isPlaying && splinePoints != null && splinePoints.Count >= 2)
            {
                Gizmos.color = Color.white;

                if (splinePoints != null)
                {
                    int count = splinePoints.Count;

                    for (int i = 0; i < count; i++)
                    {
                        Gizmos.DrawSphere(splinePoints[i], 0.03f);
                    }
                }
            }
        }


        void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
        }

        /// <summary>
        /// called from touchmanager
        /// This will be used when the user starts to touch
        /// Use this method to set line renderer position and first point.
        /// we apply a distance check to verify if the next point of the current connector (line renderer) is close to be connected to the touch position
        /// if touch position is far away from it, we only play the touch animation of the props
        /// </summary>
        /// <param name="worldPos"></param>
        public void OnTouchBegan(Vector3 worldPos)
        {
            if (shapeFinished)
                return;

            worldPos.z = 0;
            m_collisionTimer = 0;

            // A touch starts drawing only within 0.9 units of the next point to connect; farther
            // touches only animate props.
            if (Vector2.Distance(worldPos, currentConnector.GetNextPosition()) < 0.9f)
            {
                SoundManager.PlaySound(kOnClickSound, false);

                PlayConnectedParticles(worldPos);

                if (m_followParticles)
                {
                    m_followParticles.Play();
                    // Clear right after Play drops particles left from a previous stroke position.
                    m_followParticles.Clear();
                }

                settingPositions = true;
                currentConnector.StartLine();

                if (shapeType == ShapeType.Object)
                    InstantiateShape(worldPos);
                else if (m_currentSettings.instantiateAtStartAndEnd)
                    InstantiateForLineRenderer(worldPos);

                currentConnector.feedbackController.SetDrawingLine(true);
                currentConnector.feedbackController.BumpEndPoint();
                m_lastInstantiationPoint = worldPos;
            }
            else if (m_currentSettings)
            {
                m_currentSettings.PlayPropsTouchAnimationIfTouched(worldPos);
            }
        }


        /// <summary>
        /// Called by TouchManager.cs this will be used when the user is pressing and updating the touch held
        /// We compare if the user starts touching and there will compare the touch position to the closest point to the point that we have its position already
        /// if is close to start the touch connection, we make the touch feedbacks and updates, in this situation one method makes it all
        /// if its not close to the point we dont need to connect, we have the point exhaustive control, we dont want all touch positions to arrrive in spline
        /// so there will be a distance check to add the position touch to the connector (line renderer)
        /// </summary>
        public void OnTouchUpdated(Vector3 worldPos)
        {
            // Only touches that began on the start point draw; settingPositions is cleared by
            // every reset.
            if (shapeFinished || !settingPositions)
                return;

            worldPos.z = 0;
            // Counts time on this connector so the backward check below ignores the first 0.75
            // seconds.
            m_nextConnectionTimer += Time.deltaTime;

            if (m_followParticles != null && m_particlesRb != null)
            {
                m_particlesRb.MovePosition(worldPos);
            }

            m_collisionTimer += Time.deltaTime;

            //if is close to connect the next node
            if (Vector2.Distance(worldPos, currentConnector.GetNextPosition()) < kDistanceFromPointToStartNext)
            {
                //called connection false path positions are also added in this check
                if (currentConnector.PointConnectedToNextPoint(worldPos))
                {
                    SoundManager.PlaySound(kOnConnectedSound, false);

                    //reset the connector and select the next if theres any
                    //also instantiate if the connector has must draw to first position to close the drawing gap
                    StartNextConnection(worldPos);
                    numberOfPathPoints = 0;

                    return;
                }
            }

            //if current touch position is not close to the next point to connect we check if is inside the collider
            //we do that based on a time interval in case of a character or something that is inside colliders and overlapping, the gameplay will not be impacted with the false collision damage
            else if (m_collisionTimer >= timeToCheckCollisions)
            {
                //draw under control | //is not inside collider, so reset drawing
                if (!currentConnector.IsInsideCollider(worldPos))
                {
                    SoundManager.PlaySound(kOnOutsideLineSound, false);

                    Debug.Log("Not inside collider");
                    ResetSegment();
                }

                m_collisionTimer = 0f;
            }
            else
            {
                bool newPointAdded = currentConnector.UpdatePoints(worldPos);

                if (!newPointAdded)
                {
                    return;
                }

                numberOfPathPoints++;
                worldPos.z = 0;

                if (shapeType == ShapeType.Object)
                {
                    if (Vector2.Distance(m_lastInstantiationPoint, worldPos) >= distanceToInstantiateInstantiationObject)
                    {
                        InstantiateShape(worldPos);
                    }
                }

                //if the player draw more connector points than X and doesnt check if the current drawing is inside of the collider
                if (numberOfPathPoints % addNodeEveryXPoints == 0)
                {
                    //if the player method didnt already add node to the spline to compare distance
                    if (!currentConnector.addedSplineNode)
                    {
                        currentConnector.AddSplineNode(worldPos);

                        //instantiate after adding the node so the object can be rotated using the orientation
                        if (shapeType == ShapeType.LineRenderer && currentConnector.GetSplineNodesCount() % numberOfNodesToInstantiateNextObject == 0)
                        {
                            InstantiateForLineRenderer(worldPos);
                        }
                        //just update the spline positions after adding X nodes because the spline calc points x time is heavy
                        UpdateSplineLine(worldPos);

                        // Once a node exists, drawing that bends back toward earlier nodes resets
                        // the stroke.
                        if (m_nextConnectionTimer > .75f && !IsGoingForward())
                        {
                            ResetSegment();
                            return;
                        }
                    }
                }
                else
                {
                    currentConnector.addedSplineNode = false;
                }
            }
        }

        /// <summary>
        /// called from touch manager, resets the current connection segment at the end of the touch
        /// </summary>
        /// <param name="worldPos"></param>
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            // Touches that never started a stroke are ignored; a finished shape still turns off
            // the drawing feedback.
            if (!settingPositions)
                return;

            currentConnector.feedbackController.SetDrawingLine(false);

            if (shapeFinished)
                return;

            // Passes false because the touch has already ended.
            ResetSegment(false);

            SoundManager.PlaySound(kOnTouchReleased, false);
        }

        public void SetLetterColor(Color color)
        {
            ConsoleProDebug.LogToFilter("letter still has no color", "NotImplemented");
        }

        /// <summary>
        /// called in update, we see if this method should instantiate the next object for the next char concept the same as the for the first on
        /// </summary>
        public void StartNextConnection(Vector3 worldPos)
        {
            worldPos.z = 0;
            currentConnector.feedbackController.Desactivate();
            currentConnector.feedbackController.EndFeedback();

            m_nextConnectionTimer = 0f;

            currentConnectorIndex++;

            //instantiate object because its the final point of the drawing sequence
            Vector3 lastConnectorLastPoint = currentConnector.connectingPointsInOrder[currentConnector.connectingPointsInOrder.Length - 1].position;
            lastConnectorLastPoint.z = 0;
            if (shapeType == ShapeType.Object)
                InstantiateShape(lastConnectorLastPoint);
            else if (m_currentSettings.instantiateAtStartAndEnd)
                InstantiateForLineRenderer(lastConnectorLastPoint);

            if (currentConnectorIndex < connectors.Length)
            {
                PlayConnectedParticles(worldPos);

                currentConnector = connectors[currentConnectorIndex];
                currentConnector.feedbackController.StartFeedback();
                currentConnector.feedbackController.Activate();

                //cant set 2 points to the same position, so theres a connector called "needsreset"
                //if the drawing position need to be reset, the player cant move forward without releasing the
                //touch to select the next segment, cant make blindly on connection
                if (currentConnector.needsReset)
                {
                    settingPositions = false;
                    currentConnector.feedbackController.BumpStartPoint();

                    ResetSegment();

                    TouchManager.Instance.ForceEndLongTouch();

                    if (m_followParticles)
                        m_followParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
                else
                {
                    currentConnector.feedbackController.BumpEndPoint();

                    currentConnector.StartLine();
                    currentConnector.feedbackController.SetDrawingLine(true);
                }

                currentConnector.collider.gameObject.SetActive(true);
            }
            else
            {
                if (m_followParticles)
                {
                    m_followParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }

                shapeFinished = true;

                PlayEndingAnimation();
            }
        }

        void PlayConnectedParticles(Vector3 worldPos)
        {
            if (Singleton<ABCGameController>.Instance.connectedParticles != null)
            {
                Singleton<ABCGameController>.Instance.connectedParticles.transform.position = worldPos;
                Singleton<ABCGameController>.Instance.connectedParticles.Play();
            }
        }

        private void PlayEndingAnimation()
        {
            SetPathDuration();

            Debug.Log("playing ending animation");
            SoundManager.PlaySoundWithDelay(kVictorySound, .4f, true, false);

            m_currentSettings.AnimateEnding();
        }

        void InstantiateForLineRenderer(Vector3 worldPos)
        {
            if (m_currentSettings.HasObjectToInstantiate())
            {
                // Rotation uses the second-to-last node, so it needs at least two nodes.
                if (m_currentSettings.rotateAlongCurve && currentConnector.GetSplineNodesCount() < 2)
                {
                    return;
                }

                GameObject obj = Instantiate(m_currentSettings.GetObjectToInstantiate());

                obj.transform.position = worldPos;

                //from spline node orientation
                if (m_currentSettings.rotateAlongCurve)
                {
                    // The rotation comes from the node before the last one.
                    obj.transform.rotation = currentConnector.splineController.Interpolator.Nodes[currentConnector.GetSplineNodesCount() - 2].Rot;

                    var eulers = obj.transform.eulerAngles;
                    // A node rotation with X near 90 or 270 is replaced by a fixed set of angles.
                    if (Mathf.Approximately(eulers.x, 90) || Mathf.Approximately(eulers.x, 270))
                    {
                        eulers.x = -270;
                        eulers.y = -90;
                        eulers.z = 180;
                        obj.transform.eulerAngles = eulers;
                    }
                }

                if (m_setInstantiationObjectSortingOrderSameAsLineRenderer)
                {
                    m_instantiationObjectSpriteRends = obj.GetComponentsInChildren<SpriteRenderer>();
                    for (int i = 0; i < m_instantiationObjectSpriteRends.Length; i++)
                    {
                        m_instantiationObjectSpriteRends[i].sortingLayerID = currentConnector.lineRenderer.sortingLayerID;
                        // One order above the line so the object draws on top of it.
                        m_instantiationObjectSpriteRends[i].sortingOrder = currentConnector.lineRenderer.sortingOrder + 1;
                    }
                    m_instantiationObjectSpriteRends = null;
                }

                obj.transform.SetParent(currentConnector.instantiationParent);
            }
        }

        void InstantiateShape(Vector3 worldPos)
        {
            m_lastInstance = GameObject.Instantiate(m_currentSettings.GetObjectToInstantiate());
            m_lastInstance.transform.position = worldPos;
            m_lastInstance.transform.eulerAngles = new Vector3(0, 0, DataManager.GetRandomRange(0, 360));
            // Scale picks a whole percent between the min and max, e.g. 0.8 to 1.2 picks from 80
            // to 120 and divides by 100.
            m_lastInstance.transform.localScale = ELLEDEX.Constants.Vectors.One * (DataManager.GetRandomRange((int)(100 * shapeMaxMinScale.x), (int)(100 * shapeMaxMinScale.y)) / 100f);
            m_lastInstance.transform.SetParent(currentConnector.instantiationParent);

            m_lastInstantiationPoint = worldPos;
        }
        /// <summary>
        /// we set a check for proper connect between drawn points, because if the user is doing a "8" (eight),
        /// after he draws circle, the last drawing position (usually down to up) need to be a "line" and not a "circle"
        /// so, if the user is going up, but the last positions are coming down (into the middle) we know that the user was doing a mistake in his last drawing, so we need to fix this wrong angle
        /// if the user keep going up, so the up path drew by the user is continuous, with the same angle
        /// </summary>
        private bool IsGoingForward()
        {
            if (currentConnector.GetSplineNodesCount() >= 3)
            {
                int lastIndex = currentConnector.GetSplineNodesCount();

                //get last node
                Vector3 lastNode = currentConnector.GetNodeTransform(lastIndex - 1).position;

                //previous
                Vector3 previousNode = currentConnector.GetNodeTransform(lastIndex - 2).position;

                //before previous
                Vector3 nodeBeforePrevious = currentConnector.GetNodeTransform(lastIndex - 3).position;

                float distanceToPrevious = Vector2.Distance(lastNode, previousNode); //get the distance between the first and the second point to verify if its increasing
                float distanceToNodeBeforePrevious = Vector2.Distance(lastNode, nodeBeforePrevious); //get the distance between the first and the thirth point to verify if its decresing

                bool forward = distanceToPrevious <= distanceToNodeBeforePrevious;

                if (!forward)
                {
                    Debug.Log("Going Forward = false");
                }

                return forward;
            }

            return true;
        }

        /// <summary>
        /// resets the segment drawing for the current connector
        /// </summary>
        void ResetSegment(bool forceEndTouch = true)
        {
            currentConnector.ResetSegment();
            m_nextConnectionTimer = 0f;

            // Iterates backwards so destroying children does not disturb the indices still to
            // visit.
            for (int i = currentConnector.instantiationParent.childCount - 1; i >= 0; i--)
            {
                ConsoleProDebug.LogToFilter("Add to pooler?", "NotImplemented");
                Destroy(currentConnector.instantiationParent.GetChild(i).gameObject);
            }


            currentConnector.feedbackController.BumpStartPoint();

            numberOfPathPoints = 0;
            m_collisionTimer = 0;
            //false because the player is not touching the string
            settingPositions = false;

            if (splinePoints != null)
            {
                splinePoints.Clear();
            }

            if (m_followParticles)
            {
                m_followParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }

            if (forceEndTouch)
            {
                TouchManager.Instance.ForceEndLongTouch();
            }
        }

        /// <summary>
        /// we update the intensity of the duration of the dotween animation of the spline movements, so its not too fast or too slow
        /// if the drawn line is too big, we need a longer path duration, so its well proportioned
        /// </summary>
        void SetPathDuration()
        {
            float totalPositions = 0f;

            for (int i = 0; i < connectors.Length; i++)
            {
                totalPositions += connectors[i].GetLineRendererPositionCount();
            }

            //lineRenderers path time execution proportional... if duration is 2, num connectors is 2 then each will have 1
            for (int i = 0; i < connectors.Length; i++)
            {
                float proportionalDuration = totalPositions > 0f ? (connectors[i].GetLineRendererPositionCount() / totalPositions) : (1f / connectors.Length);
                float durationForConnector = proportionalDuration * shapePathDuration;
                connectors[i].splineController.Duration = durationForConnector;
            }
        }

        /// <summary>
        /// after the spline node num chosen by the designer is reached,
        /// we nee to get all the spline points from nodes and update the position of line renderer drawing
        /// if the interpolation is done using "cubic hermite", the points can be too close and the character movement outside the drawing can be afected.
        /// </summary>
        void UpdateSplineLine(Vector3 worldPos)
        {
            int splineCount = currentConnector.GetSplineNodesCount();

            if (splinePoints == null)
            {
                splinePoints = new List<Vector3>();
            }

            //clear the spline points of the debug spline pints if application is testing using the editor playmode
            splinePoints.Clear();
            //inits the interpolation by recalculting the nodes positions to adjust it
            currentConnector.splineController.Interpolator.InitInterpolation(true);

            //if the spline controller has valid points
            if (splineCount >= 2)
            {
                //set same duration for all the connectors
                currentConnector.splineController.Duration = shapePathDuration / connectors.Length;
                //draw if its a straight line
                if (shapeType == ShapeType.LineRenderer)
                {
                    //we get the number of line renderer points that will represent the drawing for all the nodes

                    int splineNodeCount = currentConnector.splineController.Interpolator.Nodes.Count;

                    // Samples two points per node, e.g. 5 nodes give 10 line positions.
                    splinePoints = currentConnector.splineController.Interpolator.GetPositions(2 * splineNodeCount);

                    int pointCount = splinePoints.Count;

                    currentConnector.numberOfPoints = pointCount;

                    ConsoleProDebug.LogToFilter("set num of points same as splinepoints: " + pointCount, "Debug");

                    //pointCount, positioncount and spline points are the same
                    currentConnector.lineRenderer.positionCount = pointCount;

                    if (currentConnector.secondLineRenderer != null)
                    {
                        currentConnector.secondLineRenderer.positionCount = pointCount;
                    }

                    for (int i = 0; i < pointCount; i++)
                    {
                        currentConnector.lineRenderer.SetPosition(i, splinePoints[i]);

                        if (currentConnector.secondLineRenderer != null)
                        {
                            currentConnector.secondLineRenderer.SetPosition(i, splinePoints[i]);
                        }
                    }
                }
                //if is a image prefab
                else if (shapeType == ShapeType.Object)
                {
                    //handled by the logic
                }
            }
        }
    }
}
