/*
 * Animates a bird popup with DOTween. ResetAnimation puts every part back in its start pose. Play
 * then starts a looping hover with flapping wings while the bird glides in to targetPosition. When
 * the glide ends, the speech box and heart scale in, and only after that does a click fly the bird
 * off and restart it. Play does not kill tweens itself, so a reset must come first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static ELLEDEX.Constants;

public class BirdPopupAnimation : PopupBaseAnimation
{
    public RectTransform targetPosition = null;

    public Button birdButton = null;

    public RectTransform birdParent = null;

    public RectTransform birdBody = null;

    public RectTransform rightWing = null;

    public RectTransform leftWing = null;

    public RectTransform talkingBox = null;

    public RectTransform heart = null;

    public bool testPlay = false;

    /// <summary>
    /// Set only once the glide finishes, so clicks during the entrance or the fly-away are ignored.
    /// </summary>
    private bool m_animationFinished = false;

    private Vector3 m_startAnchoredPos = new Vector3(380, -200, 0);

    #region MonoBehaviour Functions

    private void Start()
    {
        birdButton.onClick.AddListener(OnBirdClicked);
    }

    #endregion

    #region Animation

    private void OnEnable()
    {
        RestartAndPlay();
    }

    private void Update()
    {
        if(testPlay)
        {
            RestartAndPlay();
            testPlay = false;
        }
    }

    public override void ResetAnimation()
    {
        m_animationFinished = false;

        // Killing tweens first matters because Play adds infinite yoyo loops, and without this
        // each restart would stack another loop on the same transforms.
        birdBody.DOKill();
        leftWing.DOKill();
        heart.DOKill();
        rightWing.DOKill();

        birdParent.DOKill();
        talkingBox.DOKill();

        birdBody.localPosition = Vectors.Zero;
        
        var rotation = new Vector3(0, 0, -50);
        leftWing.transform.eulerAngles = rotation;
        rightWing.transform.eulerAngles = rotation;

        talkingBox.localScale = Vectors.Zero;
        heart.localScale = Vectors.Zero;

        birdParent.anchoredPosition = m_startAnchoredPos;
    }

    public override void Play()
    {
        var moveY = birdBody.localPosition.y + 7.5f;
        birdBody.DOLocalMoveY(moveY, 0.66f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        birdBody.DORotate(Vectors.Zero, 0.66f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        leftWing.DORotate(new Vector3(0, 0, 16), 0.33f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetDelay(0.01f);
        rightWing.DORotate(new Vector3(0, 0, 30), 0.33f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        birdParent.DOAnchorPos(targetPosition.anchoredPosition, 1.5f).SetDelay(0.5f).SetEase(Ease.OutSine).OnComplete(OnMoveComplete);
    }

    public void OnMoveComplete()
    {
        talkingBox.DOScale(1, 0.33f).SetEase(Ease.OutSine).SetDelay(0.1f);
        heart.DOScale(1, 0.33f).SetEase(Ease.OutSine).SetDelay(0.25f);
        // The pop-in ends at 0.25 + 0.33 = 0.58 s, so this pulse starts just after it instead of
        // fighting it.
        heart.DOScale(0.9f, 0.5f).SetDelay(0.581f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        m_animationFinished = true;
    }

    private void OnBirdClicked()
    {
        if(m_animationFinished)
        {
            m_animationFinished = false;
            // This move works in world space, unlike the anchored entrance, and the full sequence
            // replays only when it completes.
            birdParent.DOMove(new Vector3(-300, 1900, 0), 0.9f).SetEase(Ease.InOutSine).OnComplete(()=>RestartAndPlay());
        }
    }

    private void RestartAndPlay()
    {
        ResetAnimation();
        Play();
    }

    #endregion

}
