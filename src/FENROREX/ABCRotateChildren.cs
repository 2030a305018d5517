/*
 * Animates every direct child each frame from values captured in Start. Each child either spins
 * its Z angle at a steady rate or, with rotateSin, sways around its start angle, and can also bob
 * its local Y and pulse its X/Y scale. Each wave is offset by child index, so children move out of
 * step.
 */
using UnityEngine;


namespace FENROREX
{
    public class ABCRotateChildren : MonoBehaviour
    {
        public float speed = 1f;
        public bool rotateSin;

        //scale change
        public bool changeScale = true;
        public float scaleSinAmplitude = 0.25f;
        public float scaleFrequency = 0.5f;

        //eulerZ change
        public float sinRotationAmplitude = 15f;

        //local positionY change
        public float sumY = 0.25f;
        public float sumYFrequency = 0.5f;
        public bool moveLocalY;

        private Transform[] children;
        private Vector3[] localPositions;
        private Vector3[] eulers;
        private Vector3[] scales;
        private Vector3[] startScales;
        private float[] startEulers;
        private float[] sins;
        private float[] startYs;

        /// <summary>
        /// Update subtracts this, so wave time counts from Start rather than from level load.
        /// </summary>
        private float creationTime;

        private void Start()
        {
            creationTime = Time.timeSinceLevelLoad;

            children = new Transform[transform.childCount];
            eulers = new Vector3[children.Length];

            // Flags are read only here; enabling one later leaves its arrays null for Update.
            if (rotateSin)
                startEulers = new float[children.Length];

            if (changeScale)
            {
                scales = new Vector3[children.Length];
                startScales = new Vector3[children.Length];
            }

            if (moveLocalY)
            {
                startYs = new float[children.Length];
                localPositions = new Vector3[children.Length];
            }

            // One scratch array shared by all waves; each enabled wave overwrites sins[i] before
            // using it.
            if (moveLocalY || rotateSin || changeScale)
                sins = new float[children.Length];

            for (int i = 0; i < children.Length; i++)
            {
                children[i] = transform.GetChild(i);

                // Only Z is ever changed; X and Y keep their start values, and free spin
                // accumulates in this stored copy rather than being read back from the transform.
                eulers[i] = children[i].eulerAngles;

                if (rotateSin)
                {
                    startEulers[i] = children[i].eulerAngles.z;
                }

                if (changeScale)
                {
                    scales[i] = children[i].localScale;
                    startScales[i] = children[i].localScale;
                }

                if (moveLocalY)
                {
                    localPositions[i] = children[i].localPosition;
                    startYs[i] = children[i].localPosition.y;
                }
            }
        }

        private void Update()
        {
            for (int i = 0; i < children.Length; i++)
            {
                if (rotateSin)
                {
                    // Phase offset is i radians: with amplitude 15, child 1 starts about 12.6
                    // degrees (15 × sin 1) past its start angle.
                    sins[i] = Mathf.Sin(Time.timeSinceLevelLoad - creationTime + i) * sinRotationAmplitude;
                    eulers[i].z = startEulers[i] + sins[i];
                    children[i].eulerAngles = eulers[i];
                }
                else
                {
                    // Degrees per second; speed 1 turns one degree each second.
                    eulers[i].z += Time.deltaTime * speed;
                    children[i].eulerAngles = eulers[i];
                }

                if (moveLocalY)
                {
                    // The i/1.5 offset is also scaled by frequency; at 0.5, neighbours sit a third
                    // of a radian apart and one bob takes about 12.6 s.
                    sins[i] = Mathf.Sin(((Time.timeSinceLevelLoad - creationTime) + i / 1.5f) * sumYFrequency) * sumY;
                    localPositions[i].y = startYs[i] + sins[i];
                    children[i].localPosition = localPositions[i];
                }


                if (changeScale)
                {
                    sins[i] = Mathf.Sin((Time.timeSinceLevelLoad - creationTime) * scaleFrequency + i) * scaleSinAmplitude;
                    // The same amount goes to X and Y, and Z stays authored; with amplitude 0.25 a
                    // scale of 1 ranges 0.75 to 1.25.
                    scales[i].x = startScales[i].x + sins[i];
                    scales[i].y = startScales[i].y + sins[i];

                    children[i].localScale = scales[i];
                }
            }
        }
    }
}
