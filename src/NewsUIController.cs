/*
 * Drives the news panel. It shows a waiting animation while NewsManager loads, a no-news panel
 * when nothing is available, or asks NewsManager to build the rows. After that it decides which
 * row plays its video in place and runs a fullscreen video player. InitNewsUIPanel runs on enable
 * and again from NewsManager once loading ends. The first successful call builds the rows; later
 * calls only scroll to the top and refresh thumbnails. A language change clears this state and
 * starts a new download, so the next call builds again.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using ELLEDEX;
using ELLEDEX.Functions;
using Polyglot;

public class NewsUIController : MonoBehaviour
{
    [Header ("References")]
    public Transform newsParent;
    public ScrollRect scroller;
    public Scrollbar scrollbar;
    public GameObject noNewsParent;
    public MediaPlayerCtrl fullScreenMediaPlayer;
    public RawImage blackVideoBackground;
    public Button fullScreenMediaPlayerGoBackButton;
    public Image waitingMango;
    public OnScrollRectEndDragListener scrollRectEndDragListener;
    public Transform positionToCompareAfterEndingDragToPlayVideo;

    [Header ("Editor")]
    public bool updateNewsEditor = false;

    //Vars
    private bool m_newsInit = false;
    private bool m_cleaned = false;
    private List<NewsUIElement> m_newsUIElements = new List<NewsUIElement>();

    /// <summary>
    /// 16:9 as a decimal, 16 / 9 ≈ 1.777778.
    /// </summary>
    private const float kVideoRatio = 1.777778f;
    private TweenCallback videoOnFullscreen;

    /// <summary>
    /// PlayerPrefs key holding the language index the news were last loaded for.
    /// </summary>
    private const string kNewsCurrentLanguagePlayerPrefsKey = "news_language";

    private void Start()
    {
        if (fullScreenMediaPlayerGoBackButton)
        {
            // Bound through the singleton's newsUI, which NewsManager resolves to a
            // NewsUIController found in the scene.
            fullScreenMediaPlayerGoBackButton.onClick.AddListener(Singleton<NewsManager>.Instance.newsUI.StopFullscreenVideo);
        }

        if (scrollRectEndDragListener)
        {
            scrollRectEndDragListener.OnEndDragCallback = OnDragEnded;
        }
    }

    private void OnEnable()
    {
        InitNewsUIPanel();
    }

    private void OnDisable()
    {
        StopFullscreenVideo();
    }

    /// <summary>
    /// The row whose video plays in its thumbnail; set by AddNewsUIElement, InitNewsUIPanel and
    /// OnDragEnded.
    /// </summary>
    NewsUIElement m_playingNewsElement = null;
    void Update()
    {
        // Inspector toggle that rebuilds or refreshes the panel once, then turns itself off.
        if (updateNewsEditor)
        {
            InitNewsUIPanel();
            updateNewsEditor = false;
        }
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Reloads only when the selected language differs from the stored one; the -1 default makes
    /// the first call reload. Clearing the flags makes the next InitNewsUIPanel clean the scroll
    /// view and rebuild.
    /// </summary>
    public void OnLanguageChanged()
    {
        if (PlayerPrefs.GetInt(kNewsCurrentLanguagePlayerPrefsKey, -1) != (int)Localization.Instance.SelectedLanguage)
        {
            PlayerPrefs.SetInt(kNewsCurrentLanguagePlayerPrefsKey, (int)Localization.Instance.SelectedLanguage);
            Debug.LogError("Relocalizing!");
            m_newsUIElements.Clear();
            m_newsInit = false;
            m_cleaned = false;
            Singleton<NewsManager>.Instance.DownloadRemoteJson();
        }
    }

    public void AddNewsUIElement(NewsUIElement element)
    {
        // NewsManager flags at most one element per build, so this ends up pointing at that one.
        if (element.isFirstElement)
        {
            m_playingNewsElement = element;
        }
        m_newsUIElements.Add(element);
    }

    /// <summary>
    /// The image starts transparent, fades in over 0.5 s and pulses between scale 1 and 1.25 until
    /// stopped.
    /// </summary>
    public void TweenWaitingMango()
    {
        if (waitingMango)
        {
            waitingMango.color = Constants.Colors.Invisible;
            waitingMango.gameObject.SetActive(true);

            waitingMango.DOFade(1, 0.5f).SetEase(Ease.InOutCubic);
            waitingMango.transform.localScale = Constants.Vectors.One;
            waitingMango.transform.DOScale(1.25f, 0.5f).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void StopTweenWaitingMango()
    {
        if (!waitingMango)
        {
            return;
        }
        waitingMango.DOFade(0, 0.33f).SetEase(Ease.InOutCubic).OnComplete
        (
            () =>
            {
                // The endless scale loop is killed only after the fade-out, so the image keeps
                // pulsing while it fades.
                waitingMango.transform.DOKill();
                waitingMango.gameObject.SetActive(false);
            }
        );
    }

    /// <summary>
    /// Counts remote retries; it is never reset here, so at most five retries happen over this
    /// component's lifetime.
    /// </summary>
    private int m_triedTimes;
    public void InitNewsUIPanel()
    {
        //Pause video before updating news content in panel
        if (fullScreenMediaPlayer && fullScreenMediaPlayer.m_TargetMaterial.Length >= 1)
        {
            fullScreenMediaPlayer.m_TargetMaterial[0].SetActive(false);
        }

        if (blackVideoBackground)
        {
            blackVideoBackground.gameObject.SetActive(false);
        }

        ConsoleProDebug.LogToFilter("Init News Panel Called. First Time: " + m_newsInit, LogFilters.Player);
        // Already built: only scroll to the top, restart the flagged row's video, and reload the
        // thumbnails of the other rows.
        if (m_newsInit)
        {
            scroller.verticalNormalizedPosition = 1f;
            int count = m_newsUIElements.Count;
            for (int i = 0; i < count; i++)
            {
                if (m_newsUIElements[i].isFirstElement && m_newsUIElements[i].HasVideo())
                {
                    m_newsUIElements[i].AssignAndPlayVideoOnThumbnailWhenReady();
                    m_playingNewsElement = m_newsUIElements[i];
                }
                else
                {
                    m_newsUIElements[i].DownloadAndAssignTexture();
                }
            }
        }
        else
        {
            if (!m_cleaned)
            {
                //Clean scroll view
                int count = newsParent.childCount;
                for (int i = count - 1; i >= 0; i--)
                {
                    Destroy(newsParent.GetChild(i).gameObject);
                }
                m_cleaned = true;
            }
            // After a remote failure the no-news panel is shown while the download is retried. The
            // next call comes from NewsManager when that load ends. After five tries the cached
            // data, if any, is used below.
            if (m_triedTimes < 5 && Singleton<NewsManager>.Instance.FailedRemote)
            {
                m_triedTimes++;
                ShowNoNewsFoundPanel();
                Singleton<NewsManager>.Instance.DownloadRemoteJson();
                return;
            }
            else if (Singleton<NewsManager>.Instance.Checked == false)
            {
                TweenWaitingMango();
                return;
            }
            else if (Singleton<NewsManager>.Instance.NewsList == null || Singleton<NewsManager>.Instance.NewsList.Count <= 0)
            {
                ShowNoNewsFoundPanel();
                return;
            }
            else
            {
                if (scrollbar)
                {
                    scrollbar.gameObject.SetActive(true);
                }
                if (scroller)
                {
                    scroller.gameObject.SetActive(true);
                }
                // Destroyed rather than hidden, so later ShowNoNewsFoundPanel calls find it null
                // and skip it.
                if (noNewsParent != null) Destroy(noNewsParent);
            }

            StopTweenWaitingMango();

            // Marked built only after the rows exist, so earlier calls that return above run this
            // path again.
            Singleton<NewsManager>.Instance.InstantiateNewsUIElements();
            m_newsInit = true;
        }
    }

    private void OnWebsiteButtonClicked()
    {
        UIManager.ParentsVerificationTools.OpenCalculator(UIManager.ForParentsTools.OpenPritanexWebpage);
    }

    private void ShowNoNewsFoundPanel()
    {
        StopTweenWaitingMango();
        if (noNewsParent)
        {
            noNewsParent.SetActive(true);
        }
        if (scrollbar)
        {
            scrollbar.gameObject.SetActive(false);
        }
        if (scroller)
        {
            scroller.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// After a drag, the row whose image is nearest the reference point is chosen; rows 10000 units
    /// or more away are never picked. The video moves there only if that row differs from the
    /// playing one and has a video: the old row is unloaded and gets its thumbnail back.
    /// </summary>
    private void OnDragEnded(PointerEventData data)
    {
        int count = m_newsUIElements.Count;
        NewsUIElement playingElement = null;
        float minimunDistance = 10000f;
        for (int i = 0; i < count; i++)
        {
            float distance = Vector2.Distance(m_newsUIElements[i].rawImage.transform.position, positionToCompareAfterEndingDragToPlayVideo.position);
            if (distance < minimunDistance)
            {
                minimunDistance = distance;
                playingElement = m_newsUIElements[i];
            }
        }

        if (playingElement != null && playingElement != m_playingNewsElement && playingElement.HasVideo())
        {
            if (m_playingNewsElement != null)
            {
                //Unload playing video that is not visible
                if (m_playingNewsElement.HasVideo())
                {
                    m_playingNewsElement.UnLoadVideo();
                }
                //Downlad and reassing thumbnail to the element
                m_playingNewsElement.DownloadAndAssignTexture();
            }
            //Play the new video
            playingElement.AssignAndPlayVideoOnThumbnailWhenReady();
            //Set new playing
            m_playingNewsElement = playingElement;
        }
    }

    /// <summary>
    /// The callback runs when the scale-in tween ends. For the clip already loaded, playback
    /// restarts without loading again, and OnReady is cleared so it cannot fire a second time.
    /// </summary>
    public void PlayVideoFullscreen(string videoUri, TweenCallback onVideoFullyfullscreen)
    {
        videoOnFullscreen = onVideoFullyfullscreen;
        if (fullScreenMediaPlayer && fullScreenMediaPlayer.m_TargetMaterial.Length >= 1)
        {
            SetScreenSizeDependingOnRatio();

            if (fullScreenMediaPlayer.m_strFileName == videoUri)
            {
                //Explained in next else
                fullScreenMediaPlayer.OnReady = null;
                PlayFullScreenOnReady();
            }
            else
            {
                //Do this to avoid the following Error that happens when loading the same clip over the other
                //Mediaplayer retrieved null duration from GetDuration()
                fullScreenMediaPlayer.Load(videoUri);
                fullScreenMediaPlayer.OnReady = PlayFullScreenOnReady;
            }
        }
    }

    public void StopFullscreenVideo()
    {
        if (fullScreenMediaPlayer && fullScreenMediaPlayer.m_TargetMaterial.Length >= 1)
        {
            fullScreenMediaPlayer.UnLoad();
            fullScreenMediaPlayer.m_TargetMaterial[0].SetActive(false);
        }

        if (blackVideoBackground)
        {
            blackVideoBackground.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The background fades to black over 0.25 s, then the video surface scales up from zero over
    /// 0.5 s; playback starts at once, not after the tween.
    /// </summary>
    void PlayFullScreenOnReady()
    {
        //Darken background
        blackVideoBackground.color = Constants.Colors.Invisible;
        blackVideoBackground.gameObject.SetActive(true);
        blackVideoBackground.DOColor(Constants.Colors.Black, 0.25f);

        RectTransform rectTransform = fullScreenMediaPlayer.m_TargetMaterial[0].GetComponent<RectTransform>();
        rectTransform.transform.localScale = Constants.Vectors.Zero;
        rectTransform.gameObject.SetActive(true);
        rectTransform.transform.DOScale(Constants.Vectors.One, 0.5f).SetDelay(0.25f).OnComplete(videoOnFullscreen);
        Debug.Log("Playing video fullscreen");
        fullScreenMediaPlayer.Play();
    }

    /// <summary>
    /// Fits a 16:9 surface inside the root canvas. Screens no wider than 16:9 fit the width: a
    /// canvas 1600 wide gives 1600 × 900. Wider screens fit the height: a canvas 1080 tall gives
    /// 1920 × 1080.
    /// </summary>
    public void SetScreenSizeDependingOnRatio()
    {
        int width = Screen.width;
        int height = Screen.height;

        GameObject screen = fullScreenMediaPlayer.m_TargetMaterial[0].gameObject;

        float ratio = ScreenInfo.GetAspectRatio();

        RectTransform mainRectTransform = transform.root.GetComponent<RectTransform>();
        RectTransform rectTransform = screen.GetComponent<RectTransform>();

        //Logic to fit in canvas
        if (Mathf.Approximately(ratio, kVideoRatio) || ratio < kVideoRatio)
        {
            float width1 = mainRectTransform.sizeDelta.x;
            float height1 = width1 * 9f / 16f;

            Vector2 size = new Vector2(width1, height1);
            rectTransform.sizeDelta = size;
        }
        else
        {
            float height2 = mainRectTransform.sizeDelta.y;
            float width2 = height2 * 16f / 9f;

            Vector2 size = new Vector2(width2, height2);
            rectTransform.sizeDelta = size;
        }
    }
}
