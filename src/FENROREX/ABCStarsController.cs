/*
 * Animates the child transforms of this object as a group of stars using DOTween. In Start, each
 * child can fly in from startPosition, grow from zero scale, or both, staggered by
 * delayBetweenElements, and can spin in endless 360-degree turns. When the last child's intro
 * tween completes, or at once if no intro is enabled, OnFirstTweensFinished adds endless yoyo
 * loops that grow the x and y scale and bob the local y position.
 */
using DG.Tweening;
using static ELLEDEX.Constants;
using UnityEngine;

namespace FENROREX {

    public class ABCStarsController : MonoBehaviour {

        public Vector2 startPosition = Vector2.zero;

        public float startTweensTime = 0.5f;
        public float delayBetweenElements = 0.1f;

        [Header("Start Tweens")]
        public bool moveAtStart;
        public float moveTime = 1f;

        public bool scaleAtStart;

        [Header("Constant Tweens")]
        public bool moveLocalY;
        public float moveYSumTargetvalue = 0.1f;

        public bool rotate;
        public float rotationTweenTime = 5;

        public bool scale;
        public float scaleTime = 2f;
        public float scaleSumTargetValue = 0.25f;

        private Transform[] children;
        private Vector3[] startPositions;

        /// <summary>
        /// Each child's current position and scale are read as tween targets before being
        /// overwritten, so the stars end up at the layout set in the scene.
        /// </summary>
        void Start()
        {
            children = new Transform[transform.childCount];

            Vector3 step = new Vector3();
            float delayMove = 0;
            float delayScale = 0;
            float delayRotate = 0;

            for (int i = 0; i < children.Length; i++)
            {
                children[i] = transform.GetChild(i);

                if (moveAtStart)
                {
                    step = children[i].position;
                    children[i].position = startPosition;

                    // Only the last child's tween calls OnFirstTweensFinished. It has the largest
                    // delay and the same duration, so every earlier intro is done by then; three
                    // children with 0.1 s spacing and 0.5 s tweens finish at 0.5, 0.6 and 0.7 s.
                    if (i < children.Length - 1)
                    {
                        children[i].DOMove(step, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayMove);
                    }
                    else
                    {
                        children[i].DOMove(step, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayMove).OnComplete(OnFirstTweensFinished);
                    }

                    delayMove += delayBetweenElements;
                }

                if (scaleAtStart)
                {
                    step = children[i].localScale;
                    children[i].localScale = Vectors.Zero;

                    if (i < children.Length - 1)
                    {
                        children[i].DOScale(step, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayScale);
                    }
                    else
                    {
                        children[i].DOScale(step, startTweensTime).SetEase(Ease.InOutSine).SetDelay(delayScale).OnComplete(OnFirstTweensFinished);
                    }

                    delayScale += delayBetweenElements;
                }

                if (rotate)
                {
                    step = children[i].eulerAngles;
                    step.z += 360;
                    // Adding 360 to z with FastBeyond360 makes one full turn per
                    // rotationTweenTime, restarted forever at constant speed.
                    children[i].DORotate(step, rotationTweenTime, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetDelay(delayRotate).SetEase(Ease.Linear);

                    delayRotate += delayBetweenElements;
                }
            }

            if (!moveAtStart && !scaleAtStart)
            {
                OnFirstTweensFinished();
            }
        }

        /// <summary>
        /// Loop targets are taken from the scale and local y at call time, after the intros have
        /// ended; a scaleSumTargetValue of 0.25 loops a scale of 1 between 1 and 1.25.
        /// </summary>
        private void OnFirstTweensFinished()
        {
            if (children == null) return;

            Vector3 step = new Vector3();
            float delay = 0;

            for (int i = 0; i < children.Length; i++)
            {
                if (scale)
                {
                    step = children[i].localScale;
                    step.x += scaleSumTargetValue;
                    step.y += scaleSumTargetValue;

                    // Scale loops are staggered by delayBetweenElements, while the y bob below
                    // starts with no delay and reuses scaleTime as its duration.
                    children[i].DOScale(step, scaleTime).SetEase(Ease.InOutSine).SetDelay(delay).SetLoops(-1, LoopType.Yoyo);
                    delay += delayBetweenElements;
                }

                if (moveLocalY)
                {
                    float newY = children[i].localPosition.y;
                    newY += moveYSumTargetvalue;
                    children[i].DOLocalMoveY(newY, scaleTime).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
                }
            }

            // The array is only needed to set up tweens, so it is released afterwards. When both
            // move and scale run, this callback fires twice, and the second call finds the array
            // null and returns early.
            children = null;
        }
    }
}
