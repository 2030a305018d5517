// Stand-in for Easy Movie Texture's MediaPlayerCtrl: a video device with no picture. Load(url) becomes READY on the
// next frame (OnReady, then Play when m_bAutoPlay); PLAYING runs on the loop's clock for a nominal duration, firing
// OnVideoFirstFrameReady once and then OnEnd (state END) unless m_bLoop. A missing local file or an empty name fails
// on that frame with OnVideoError (state ERROR), and so does a remote one that the web stand-in cannot reach (offline, or
// no UNITY_WEB_REDIRECT).
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK = 200,
        MEDIA_ERROR_IO = -1004,
        MEDIA_ERROR_MALFORMED = -1007,
        MEDIA_ERROR_TIMED_OUT = -110,
        MEDIA_ERROR_UNSUPPORTED = -1010,
        MEDIA_ERROR_SERVER_DIED = 100,
        MEDIA_ERROR_UNKNOWN = 1
    }

    public delegate void VideoReady();
    public delegate void VideoEnd();
    public delegate void VideoFirstFrameReady();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    /// <summary>Length of every clip in seconds: the device decodes nothing, so it cannot know the real one.</summary>
    public const float kNominalDurationSeconds = 3f;

    public string m_strFileName;
    public GameObject[] m_TargetMaterial;
    public Shader m_shaderYUV;
    public bool m_bAutoPlay = true;
    public bool m_bLoop;

    public VideoReady OnReady;
    public VideoEnd OnEnd;
    public VideoError OnVideoError;
    public VideoFirstFrameReady OnVideoFirstFrameReady;

    MEDIAPLAYER_STATE m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
    bool m_LoadPending;
    bool m_FirstFrameShown;
    float m_Position;
    float m_Volume = 1f;

    void Start()
    {
        if (!string.IsNullOrEmpty(m_strFileName) && !m_LoadPending && m_CurrentState == MEDIAPLAYER_STATE.NOT_READY)
        {
            Load(m_strFileName);
        }
    }

    void Update()
    {
        if (m_LoadPending)
        {
            m_LoadPending = false;
            if (!Exists(m_strFileName))
            {
                m_CurrentState = MEDIAPLAYER_STATE.ERROR;
                if (OnVideoError != null)
                {
                    OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_IO, MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN);
                }
                return;
            }
            m_CurrentState = MEDIAPLAYER_STATE.READY;
            if (OnReady != null)
            {
                OnReady();
            }
            if (m_bAutoPlay)
            {
                Play();
            }
            return;
        }
        if (m_CurrentState != MEDIAPLAYER_STATE.PLAYING)
        {
            return;
        }
        if (!m_FirstFrameShown)
        {
            m_FirstFrameShown = true;
            if (OnVideoFirstFrameReady != null)
            {
                OnVideoFirstFrameReady();
            }
        }
        m_Position += Time.unscaledDeltaTime;
        if (m_Position >= kNominalDurationSeconds)
        {
            if (m_bLoop)
            {
                m_Position %= kNominalDurationSeconds;
                return;
            }
            m_Position = kNominalDurationSeconds;
            m_CurrentState = MEDIAPLAYER_STATE.END;
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }

    void OnDestroy()
    {
        UnLoad();
    }

    public void Load(string strFileName)
    {
        m_strFileName = strFileName;
        m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
        m_Position = 0f;
        m_FirstFrameShown = false;
        m_LoadPending = true;
    }

    public void Play()
    {
        switch (m_CurrentState)
        {
            case MEDIAPLAYER_STATE.READY:
            case MEDIAPLAYER_STATE.STOPPED:
            case MEDIAPLAYER_STATE.END:
                m_Position = 0f;
                m_CurrentState = MEDIAPLAYER_STATE.PLAYING;
                break;
            case MEDIAPLAYER_STATE.PAUSED:
                m_CurrentState = MEDIAPLAYER_STATE.PLAYING;
                break;
        }
    }

    public void Pause()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.PLAYING)
        {
            m_CurrentState = MEDIAPLAYER_STATE.PAUSED;
        }
    }

    public void Stop()
    {
        if (m_CurrentState == MEDIAPLAYER_STATE.PLAYING || m_CurrentState == MEDIAPLAYER_STATE.PAUSED)
        {
            m_CurrentState = MEDIAPLAYER_STATE.STOPPED;
            m_Position = 0f;
        }
    }

    public void UnLoad()
    {
        m_LoadPending = false;
        m_Position = 0f;
        m_CurrentState = MEDIAPLAYER_STATE.NOT_READY;
    }

    public void SetVolume(float fVolume)
    {
        m_Volume = Mathf.Clamp01(fVolume);
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return m_CurrentState;
    }

    /// <summary>A remote stream must be within the web stand-in's reach (online, with a server set); a local path (file://, absolute, or else under StreamingAssets) must exist.</summary>
    static bool Exists(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }
        if (url.StartsWith("http://") || url.StartsWith("https://"))
        {
            return UnityEngine.Networking.UnityWebRequest.Redirect(url) != null;
        }
        string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
        return File.Exists(Path.IsPathRooted(path) ? path : Path.Combine(Application.streamingAssetsPath, path));
    }
}
