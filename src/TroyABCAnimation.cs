/*
 * Gives a character idle life and a tap reaction using DOTween. Update runs three independent
 * timers for the eyes, mouth and eyebrows; each fires after a random interval drawn from its
 * min/max range and draws a new interval every time. A tap makes up to seven children of the jump
 * parent hop one after another, optionally squashes and jumps troyToJumpTransform, and plays a
 * sound. Meanwhile m_playingAnimation blocks new taps until the last hop ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TroyABCAnimation : MonoBehaviour
{
    public Transform touchJumpParent;
    public Transform[] eyes;
    public Transform mouth;
    public Transform eyebrows;
    public string troyClickedSound;
    public Button button;
    public bool makeTroyJump;
    public Transform troyToJumpTransform;

    private float m_eyesTimer;
    private float m_eyebrowsTimer;
    private float m_mouthTimer;
    private bool m_playingAnimation;

    public Vector2 eyesMinMaxTime = new Vector2(0.33f, 1.2f);
    public Vector2 mouthMinMaxTime = new Vector2(0.2f, 0.8f);
    public Vector2 eyebrowsMinMaxTime = new Vector2(0.33f, 1.2f);
    public float troyJumpForce = 100f;

    /// <summary>
    /// Start redraws all three values from their ranges; 1 s applies only before Start runs.
    /// </summary>
    private float m_eyesTargetTime = 1f;
    private float m_mouthTargetTime = 1f;
    private float m_eyebrowsTargetTime = 1f;

    void Start()
    {
        if(button == null)
        {
            button = GetComponent<Button>();
        }

        if(button)
        {
            button.onClick.AddListener(OnTroyClicked);
        }

        m_eyesTargetTime = Random.Range(eyesMinMaxTime.x, eyesMinMaxTime.y);
        m_mouthTargetTime = Random.Range(mouthMinMaxTime.x, mouthMinMaxTime.y);
        m_eyebrowsTargetTime = Random.Range(eyebrowsMinMaxTime.x, eyebrowsMinMaxTime.y);
    }

    void Update()
    {
        m_eyesTimer += Time.deltaTime;
        if(m_eyesTimer >= m_eyesTargetTime)
        {
            m_eyesTargetTime = Random.Range(eyesMinMaxTime.x, eyesMinMaxTime.y);
            m_eyesTimer = 0f;

            if(eyes != null)
            {
                for(int i = 0; i < eyes.Length; i++)
                {
                    // A blink: the Y scale goes to 0.05 in 0.1 s and yoyos back, taking 0.2 s in
                    // all.
                    eyes[i].DOScaleY(0.05f, 0.1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear);
                }
            }
        }

        m_mouthTimer += Time.deltaTime;
        if(m_mouthTimer >= m_mouthTargetTime)
        {
            m_mouthTargetTime = Random.Range(mouthMinMaxTime.x, mouthMinMaxTime.y);
            m_mouthTimer = 0f;

            if(mouth != null)
            {
                // Completing the previous tweens first returns the mouth to its rest scale, so a
                // new random squash never starts from a half-finished one and drifts.
                mouth.DOKill(true);
                mouth.DOScaleX(Random.Range(0.5f, 1.5f), Random.Range(0.08f, 0.2f))
                    .SetDelay(Random.Range(0.05f, 0.1f))
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine);
                mouth.DOScaleY(Random.Range(0.02f, 0.1f), Random.Range(0.08f, 0.2f))
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine);
            }
        }

        m_eyebrowsTimer += Time.deltaTime;
        if(m_eyebrowsTimer >= m_eyebrowsTargetTime)
        {
            m_eyebrowsTargetTime = Random.Range(eyebrowsMinMaxTime.x, eyebrowsMinMaxTime.y);
            m_eyebrowsTimer = 0f;

            if(eyebrows != null)
            {
                // Same completion step as for the mouth; the brows then tween to a Y scale between
                // 1.25 and 1.5 and back.
                eyebrows.DOKill(true);
                eyebrows.DOScaleY(Random.Range(1.25f, 1.5f), 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.InOutSine);
            }
        }
    }

    void OnTroyClicked()
    {
        if(m_playingAnimation)
        {
            return;
        }

        m_playingAnimation = true;

        Transform jumpParent = touchJumpParent != null ? touchJumpParent : transform.parent;
        float delay = makeTroyJump ? 0.33f : 0.15f;
        // With makeTroyJump on and 3 children, hops start at 0.33, 0.53 and 0.73 s and each lasts
        // 0.33 s, so the last one ends and clears the flag at 1.06 s.
        int numChildren = Mathf.Min(7, jumpParent.childCount);

        for(int i = 0; i < numChildren; i++)
        {
            Transform child = jumpParent.GetChild(i);
            // Jumping to its own local position makes each child rise by troyJumpForce and land
            // where it started.
            Sequence jump = child.DOLocalJump(child.localPosition, troyJumpForce, 1, 0.33f).SetDelay(delay);

            if(i == numChildren - 1)
            {
                jump.OnComplete(OnAnimFinished);
            }

            delay += 0.2f;
        }

        if(makeTroyJump)
        {
            DOTroySequence();
        }

        if(!string.IsNullOrEmpty(troyClickedSound))
        {
            ELLEDEX.SoundManager.PlaySound(troyClickedSound, false);
        }
    }

    void DOTroySequence()
    {
        if(troyToJumpTransform == null)
        {
            return;
        }

        // Target scales are multiplied by the starting X scale, so a uniformly scaled object keeps
        // its size; the five steps take 0.21, 0.28, 0.308, 0.196 and 0.14 s, about 1.13 s in
        // total.
        float startScale = troyToJumpTransform.localScale.x;
        float duration = 0.28f;

        Sequence sequence = DOTween.Sequence();
        // The jump is inserted at 0.196 s and lasts 0.56 s, rising 1 world unit and landing on its
        // start position, so it overlaps the middle squash steps.
        sequence.Append(troyToJumpTransform.DOScale(new Vector3(1.14f, 0.7f, 1f) * startScale, duration * 0.75f).SetEase(Ease.InSine))
            .Append(troyToJumpTransform.DOScale(new Vector3(0.8f, 1.23f, 1f) * startScale, duration).SetEase(Ease.InOutSine))
            .Append(troyToJumpTransform.DOScale(new Vector3(1.2f, 0.8f, 1f) * startScale, duration * 1.1f).SetEase(Ease.InSine))
            .Append(troyToJumpTransform.DOScale(new Vector3(0.9f, 1.1f, 1f) * startScale, duration * 0.7f).SetEase(Ease.InOutSine))
            .Append(troyToJumpTransform.DOScale(ELLEDEX.Constants.Vectors.One * startScale, duration / 2f).SetEase(Ease.OutSine))
            .Insert(duration * 0.7f, troyToJumpTransform.DOJump(troyToJumpTransform.position, 1f, 1, duration * 2f).SetEase(Ease.InOutSine));
    }

    void OnAnimFinished()
    {
        m_playingAnimation = false;
    }
}
