/*
 * Fills a news card from a NewsElement: localized title and subtitle, two configured buttons, and
 * a RawImage that shows either a thumbnail texture or a muted, looping video preview. Init chooses
 * between them: the first element with a localized video link plays it on the RawImage once
 * MediaPlayerCtrl reports ready, and otherwise a thumbnail is requested through WWWUtility, which
 * can use a local copy. A pulsing waitingMango covers the wait until the image arrives, and a
 * Resources fallback texture replaces a failed download. OnDisable swaps any video back to the
 * thumbnail, and closing the ForParentsTools panel releases the player and textures.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.Networking;
using Polyglot;

public class NewsUIElement : MonoBehaviour
{
    #region Secondary Variables
    /// <summary>
    /// Built from ELLEDEX's Zero2D and One2D constants, shared by all instances and reapplied to
    /// rawImage whenever a texture or video is assigned.
    /// </summary>
    private static Rect m_uvRect = new Rect(ELLEDEX.Constants.Vectors.Zero2D, ELLEDEX.Constants.Vectors.One2D);
    #endregion
    #region Public Attributes
    public NewsElement.NewsPanelType panelType;
    public Text titleText;
    public Text subtitleText;
    public RawImage rawImage;
    public Transform waitingMango;
    public GameObject buttonGroup;
    public Button bigButton;
    public Text bigButtonText;
    public Button smallButton;
    public Text smallButtonText;
    public Button videoButton;
    public Image playImage;
    public bool isFirstElement = false;
    #endregion
    #region Private Attributes
    /// <summary>
    /// Holds the element passed to Init; DownloadAndAssignTexture checks it for null because
    /// OnDisable can run before Init.
    /// </summary>
    public NewsElement data;
    /// <summary>
    /// Cache that lets later calls to DownloadAndAssignTexture reassign the image without another
    /// request; UnloadDataOnClosingPanel clears it.
    /// </summary>
    private Texture2D m_downloadedTexture;
    private MediaPlayerCtrl m_mediaPlayer;
    /// <summary>
    /// Empty means no video; HasVideo tests only this field, so Init must set it before HasVideo is
    /// first called.
    /// </summary>
    private string m_localizedVideoLink = string.Empty;
    /// <summary>
    /// True from AssignVideo until the video is stopped or unloaded; it decides whether OnDisable
    /// and DownloadAndAssignTexture stop the player or start the waiting animation.
    /// </summary>
    private bool m_playingVideo = false;
    /// <summary>
    /// Set when the panel closes so OnDisable does not reload a thumbnail for data just released;
    /// OnEnable resets it.
    /// </summary>
    private bool m_closingMenu = false;
    private const string kOkKey = "CAT-OK";
    private const string kFallbackThumbnailTexture = "Textures/UI/news/news_default_thumbnail";
    #endregion

    #region Unity API Functions
    private void Start()
    {
        // Balanced by the null-checked unsubscribe in OnDestroy.
        ELLEDEX.UIManager.ForParentsTools.onPanelClosedCallback += UnloadDataOnClosingPanel;
    }
    private void OnEnable()
    {
        m_closingMenu = false;
    }
    private void OnDisable()
    {
        if (false == m_closingMenu)
        {
            if (m_playingVideo)
                UnLoadVideo();

            // Once UnLoadVideo has cleared m_playingVideo, this takes its else branch, starting
            // the waiting animation before it reassigns the cached image or requests it.
            DownloadAndAssignTexture();
        }
    }
    private void OnDestroy()
    {
        if (ELLEDEX.UIManager.ForParentsTools != null)
            ELLEDEX.UIManager.ForParentsTools.onPanelClosedCallback -= UnloadDataOnClosingPanel;

        StopAllCoroutines();
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Each text is hidden when its key is empty rather than left blank; buttons are set up only
    /// when their references exist.
    /// </summary>
    public void Init(NewsElement newsElement)
    {
        data = newsElement;

        if (titleText)
        {
            if (string.IsNullOrEmpty(data.info.titleKey) == false)
                titleText.text = Localization.Get(data.info.titleKey);
            else
                titleText.gameObject.SetActive(false);
        }

        if (subtitleText)
        {
            if (string.IsNullOrEmpty(data.info.subtitleKey) == false)
                subtitleText.text = Localization.Get(data.info.subtitleKey);
            else
                subtitleText.gameObject.SetActive(false);
        }

        // The link is set only when the key also exists in Localization, so an unknown key leaves
        // the element without video.
        if (string.IsNullOrEmpty(data.info.videoTrailerKey) == false && Localization.KeyExist(data.info.videoTrailerKey))
            m_localizedVideoLink = Localization.Get(data.info.videoTrailerKey);

        if (waitingMango)
        {
            waitingMango.localScale = ELLEDEX.Constants.Vectors.One;
            // Scales from 1 to 1.2 over 0.25 s and back, forever; only StopWaitingMango's DOKill
            // ends it.
            waitingMango.DOScale(1.2f, 0.25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }

        if (bigButton)
            data.mainButton.SetupButton(bigButton, bigButtonText);

        if (smallButton)
            data.secondaryButton.SetupButton(smallButton, smallButtonText);

        // videoButton here and playImage inside HasVideo are used without null checks, so both
        // must be assigned.
        bool hasVideo = HasVideo();
        if (hasVideo)
            videoButton.onClick.AddListener(PlayFullScreenVideo);
        else
            videoButton.enabled = false;

        if (rawImage)
        {
            // Only the first element autoplays; any other element shows a thumbnail when its
            // thumbnail key is set.
            if (isFirstElement && hasVideo)
            {
                AssignAndPlayVideoOnThumbnailWhenReady();
            }
            else if (string.IsNullOrEmpty(data.info.thumbnailKey) == false)
            {
                DownloadAndAssignTexture();
            }
        }
    }
    /// <summary>
    /// Besides answering, this shows or hides playImage, so every call also updates the play icon.
    /// </summary>
    public bool HasVideo()
    {
        bool hasVideo = string.IsNullOrEmpty(m_localizedVideoLink) == false;
        playImage.gameObject.SetActive(hasVideo);
        return hasVideo;
    }
    /// <summary>
    /// Runs from the panel-closed callback; the flag set here stops the following OnDisable from
    /// reloading a thumbnail.
    /// </summary>
    public void UnloadDataOnClosingPanel()
    {
        m_closingMenu = true;

        if (m_mediaPlayer)
            m_mediaPlayer.UnLoad();

        rawImage.texture = null;
        m_downloadedTexture = null;
    }
    #endregion
    #region Private Functions

    private void PlayFullScreenVideo()
    {
        if (HasVideo())
        {
            // Scales the icon to 0.75 and back once, since two yoyo loops of 0.33 s make one round
            // trip.
            playImage.transform.DOScale(0.75f, 0.33f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear);

            // Passes the link and AssignAndPlayVideoOnThumbnailWhenReady to the news UI's
            // fullscreen player.
            ELLEDEX.NewsManager.Instance.newsUI.PlayVideoFullscreen(m_localizedVideoLink, AssignAndPlayVideoOnThumbnailWhenReady);
        }
    }
    public void UnLoadVideo()
    {
        if (HasVideo())
        {
            if (m_mediaPlayer)
            {
                m_mediaPlayer.UnLoad();
            }
            m_playingVideo = false;
        }
    }

    public void DownloadAndAssignTexture()
    {
        if (m_playingVideo)
        {
            // The player is stopped only while it reports PLAYING; the flag is cleared either way.
            if (m_mediaPlayer && (MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING == m_mediaPlayer.GetCurrentState()))
                m_mediaPlayer.Stop();
            m_playingVideo = false;
        }
        else
        {
            // as the image does not finish loading at this point, play the waiting mango
            PlayWaitingMango();
        }

        // depending on the post value, some images can be texture-images and others can be videos.
        // We have to take this into account
        if (playImage)
        {
            playImage.gameObject.SetActive(HasVideo());
        }

        if (rawImage)
        {
            // A cached texture wins, so only the first call for an element reaches the network.
            if (m_downloadedTexture != null)
            {
                AssignTexture(m_downloadedTexture);
            }
            else if (data != null && string.IsNullOrEmpty(data.info.thumbnailKey) == false && Localization.KeyExist(data.info.thumbnailKey))
            {
                // The local copy is named "th_" plus the element's unique id, for example "th_7"
                // saved as a png under News/, so each element keeps its own file.
                string fileExtension = "png";
                string relativePath = "News/";
                string localFileName = "th_" + data.uniqueId.ToString();
                string globalNewsTextureURL = "https://cdn.studio.example/car-city-world-bundles-v2/News-Thumbnails/" + Localization.Get(data.info.thumbnailKey) + ".png";

                // Both callbacks end the waiting animation; a failure falls back to the bundled
                // texture.
                ELLEDEX.Functions.WWWUtility.RequestFileAndDownloadIfNotInLocal(globalNewsTextureURL, localFileName, relativePath, fileExtension, false, OnThumbnailDownloaded, null, OnThumbnailFailed);
            }
        }
    }
    private void OnThumbnailDownloaded(string filepath, UnityWebRequest uwr)
    {
        StopWaitingMango();

        // Assumes the request used a DownloadHandlerTexture; a null texture goes to the same
        // fallback as a failed request.
        Texture2D downloadedTexture = ((DownloadHandlerTexture) uwr.downloadHandler).texture;
        if (downloadedTexture)
        {
            AssignTexture(downloadedTexture);
        }
        else
        {
            OnThumbnailFailed();
        }
    }
    private void OnThumbnailFailed()
    {
        StopWaitingMango();

        // Loaded from a Resources folder; if it is missing too, only an error is logged and the
        // image stays unchanged.
        Texture2D fallbackTexture = Resources.Load<Texture2D>(kFallbackThumbnailTexture);
        if (fallbackTexture)
        {
            AssignTexture(fallbackTexture);
        }
        else
        {
            Debug.LogError("Fallout texture could not be assigned!");
        }
    }
    private void AssignTexture(Texture2D texture)
    {
        StopWaitingMango();

        // Outside play mode nothing is assigned, and the texture is not cached.
        if (Application.isPlaying)
        {
            if ((texture) && (rawImage))
            {
                // Clears any rotation, such as the 180° turn RotateRawImageTo180 applies.
                rawImage.transform.eulerAngles = ELLEDEX.Constants.Vectors.Zero;
                rawImage.gameObject.SetActive(true);
                rawImage.texture = texture;
                m_downloadedTexture = texture;
                rawImage.uvRect = m_uvRect;
            }
        }
    }

    private void PlayWaitingMango()
    {
        if (waitingMango)
        {
            waitingMango.gameObject.SetActive(true);
            waitingMango.localScale = ELLEDEX.Constants.Vectors.One;
            waitingMango.DOScale(1.2f, 0.33f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }
    }
    private void StopWaitingMango()
    {
        if (waitingMango)
        {
            waitingMango.DOKill();
            waitingMango.localScale = ELLEDEX.Constants.Vectors.One;
            waitingMango.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Returns false without rawImage or a link; otherwise reuses one MediaPlayerCtrl per element,
    /// adding it on first use and stopping it on later ones.
    /// </summary>
    private bool AssignVideo()
    {
        if (rawImage && HasVideo())
        {
            rawImage.uvRect = m_uvRect;

            if (playImage)
                playImage.gameObject.SetActive(false);

            m_playingVideo = true;

            if (m_mediaPlayer == null)
                m_mediaPlayer = gameObject.AddComponent<MediaPlayerCtrl>();
            else
                m_mediaPlayer.Stop();

            m_mediaPlayer.m_bLoop = true;
            // Playback waits for the OnReady handler the caller sets, and volume 0 keeps previews
            // muted.
            m_mediaPlayer.m_bAutoPlay = false;
            m_mediaPlayer.m_shaderYUV = Resources.Load<Shader>("Unlit_YUV");
            // Renders the video onto rawImage's own game object.
            m_mediaPlayer.m_TargetMaterial = new GameObject[1] { rawImage.gameObject };
            m_mediaPlayer.Load(m_localizedVideoLink);
            m_mediaPlayer.SetVolume(0);

            return true;
        }

        return false;
    }

    /// <summary>
    /// On success playback starts when the player is ready; otherwise the thumbnail path is used.
    /// </summary>
    public void AssignAndPlayVideoOnThumbnailWhenReady()
    {
        bool success = AssignVideo();
        if (success)
        {
            m_mediaPlayer.OnReady = PlayVideoInThumbnail;
        }
        else
        {
            // this should never happen because we already check if video is assigned before calling
            DownloadAndAssignTexture();
        }
    }

    private void AssignVideoAndSetPaused()
    {
        bool success = AssignVideo();
        if (success)
        {
            m_mediaPlayer.OnReady = OnVideoReadyButPaused;
        }
        else
        {
            // this should never happen because of two reasons: 
            // 1) the button play is not active and will not allow the user to set it in non-active play
            // 2) we already check if video is assigned before calling
            DownloadAndAssignTexture();
        }
    }
    private void RotateRawImageTo180()
    {
        // This is a 180 Rotation done on RawImage because it has the scale as negative given by the video.
        // Based on Y axis, if the Scale.x is in −1 video is upside down
        rawImage.transform.eulerAngles = ELLEDEX.Constants.Vectors.Forward * 180f;
    }
    /// <summary>
    /// Reports the player and this element to NewsManager before playback starts.
    /// </summary>
    private void PlayVideoInThumbnail()
    {
        StopWaitingMango();

        ELLEDEX.NewsManager.Instance.UnloadVideoIfCurrentMediaPlayerIsNotNewMediaPlayer(m_mediaPlayer);
        ELLEDEX.NewsManager.Instance.AssignMediaPlayerANdUIElement(m_mediaPlayer, this);

        m_mediaPlayer.Play();
    }
    private void OnVideoReadyButPaused()
    {
        StopWaitingMango();

        ELLEDEX.NewsManager.Instance.UnloadVideoIfCurrentMediaPlayerIsNotNewMediaPlayer(m_mediaPlayer);
        ELLEDEX.NewsManager.Instance.AssignMediaPlayerANdUIElement(m_mediaPlayer, this);

        m_mediaPlayer.Pause();
    }
    #endregion
}
