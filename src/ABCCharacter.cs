using DG.Tweening;
using ELLEDEX;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays a chain of splines one after another, growing in at the start and shrinking out near the
/// end of the last one. It also blinks its eyes and mouth at random intervals.
/// </summary>
public class ABCCharacter : MonoBehaviour
{
    [Header("References")]
    public SkeletonAnimation skeletonAnimation;
    [SpineAnimation(dataField="skeletonAnimation")]
    public string animationName;
    public Transform[] wheels;
    public Transform[] eyes;
    public Transform mouth;
    public ParticleSystem particles;
    [HideInInspector] public SplineInterpolator[] interpolators;

    [Header("Params")]
    public float speed = 1f;
    public Vector2 eyesMinMaxTime = new Vector2(0.33f, 1.2f);
    public Vector2 mouthMinMaxTime = new Vector2(0.2f, 0.8f);

    [Header("Read Only")]
    public bool update;
    public UnityAction onFinishedCallback;

    private float position;
    private SplineInterpolator m_currentInterpolator;
    public int currentIndex;

    private Vector3 m_startScale;

    private float m_eyesTimer;
    private float m_eyesTargetTime = 1;
    private float m_mouthTimer;
    private float m_mouthTargetTime = 1;

    private void Start()
    {
        if (skeletonAnimation == null)
        {
            skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        }

        // The authored scale is stored before shrinking to zero, so that AnimateCharacter can grow
        // back to it.
        m_startScale = transform.localScale;
        transform.localScale = Constants.Vectors.Zero;
        if (wheels != null)
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                Vector3 eulers = wheels[i].localEulerAngles;
                // A full turn relative to the current angle, looped with FastBeyond360, gives
                // endless rotation once per second.
                eulers.z -= 360;
                wheels[i].DOLocalRotate(eulers, 1, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            }
        }

        m_eyesTargetTime = Random.Range(eyesMinMaxTime.x, eyesMinMaxTime.y);
        m_mouthTargetTime = Random.Range(mouthMinMaxTime.x, mouthMinMaxTime.y);
        if (particles)
        {
            particles.Stop();
        }
    }

    void Update()
    {
        if (update)
        {
            AnimateCharacter();
            update = false;
        }

        m_eyesTimer += Time.deltaTime;
        if (m_eyesTimer >= m_eyesTargetTime)
        {
            m_eyesTargetTime = Random.Range(eyesMinMaxTime.x, eyesMinMaxTime.y);
            m_eyesTimer = 0;

            if (eyes != null)
            {
                for (int i = 0; i < eyes.Length; i++)
                {
                    // A Yoyo with 2 loops squashes the eyes and then restores them, taking 0.2 s
                    // in total.
                    eyes[i].DOScaleY(0.05f, 0.1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear);
                }
            }
        }


        m_mouthTimer += Time.deltaTime;
        if (m_mouthTimer >= m_mouthTargetTime)
        {
            m_mouthTargetTime = Random.Range(mouthMinMaxTime.x, mouthMinMaxTime.y);
            m_mouthTimer = 0;

            if (mouth != null)
            {
                mouth.DOScaleY(0.03f, 0.1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear);
            }
        }
    }

    public void AnimateCharacter()
    {
        if (skeletonAnimation != null && !string.IsNullOrEmpty(animationName))
        {
            skeletonAnimation.AnimationState.SetAnimation(0, animationName, true);
        }

        currentIndex = 0;
        transform.DOScale(m_startScale, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.05f);
        // Requires at least one interpolator, otherwise the index throws.
        m_currentInterpolator = interpolators[0];
        bool started = m_currentInterpolator.StartInterpolation(transform, speed, true, OnInterpolationFinished, eWrapMode.ONCE, OnAlmostEndedCallback);
        // A false result is treated as finished at once, so the chain moves on to the next spline.
        if (!started)
        {
            OnInterpolationFinished();
        }
        if (particles)
        {
            particles.Play();
        }
    }

    private void OnAlmostEndedCallback()
    {
        // Only the last spline shrinks the character out, so it reaches zero scale at the end of
        // the chain.
        if (currentIndex >= interpolators.Length - 1)
        {
            transform.DOScale(0, 0.5f).SetEase(Ease.InOutSine);
        }
    }

    private void OnInterpolationFinished()
    {
        if(m_currentInterpolator != null) m_currentInterpolator.EndInterpolation();
        currentIndex++;
        // Past the last spline the chain stops and onFinishedCallback runs once. The index stays
        // beyond the end until AnimateCharacter resets it.
        if (currentIndex > interpolators.Length - 1)
        {
            if (onFinishedCallback != null) onFinishedCallback();
        }
        else
        {
            m_currentInterpolator = interpolators[currentIndex];
            // Any spline that also returns false is skipped at once through recursion.
            bool started = m_currentInterpolator.StartInterpolation(transform, speed, true, OnInterpolationFinished, eWrapMode.ONCE, OnAlmostEndedCallback);
            if (!started)
            {
                OnInterpolationFinished();
            }
        }
    }
}
