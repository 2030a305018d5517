/*
 * Wires the top bar's about, news and rate-us buttons, shows a pulsing badge while NewsManager
 * reports unread news, and replaces the news button image with a downloaded icon. Start registers
 * the click handlers, then either applies the news state at once or subscribes to NewsManager's
 * static events so it can react later. OnDestroy removes those subscriptions. Update pulses the
 * badge on a timer while m_bumpNotifs is set; SetNewNewsActiveOrNot turns it on and opening the
 * news menu turns it off. A successful icon download sets the texture and deletes the previously
 * cached icon, and a failed one falls back to a bundled default texture.
 */
using UnityEngine;
using DG.Tweening;
using ELLEDEX.Functions;
using static ELLEDEX.Constants;
using ELLEDEX;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.IO;

/// <summary>
/// Class responsible for showing notifications for the news and handling the about game, news and rate us buttons
/// </summary>

public class TopCanvasController : MonoBehaviour
{
    public Button aboutGameButton;
    public Button newsButton;
    public Button likeButton;

    public RectTransform notificationsParent;

	/// <summary>
	/// Seconds between pulse bursts while the badge is bumping.
	/// </summary>
	[SerializeField] float m_timeToBump = 4f;
	[SerializeField] float m_bumpTime = 0.15f;
	[SerializeField] float m_targetBumpScale = 1.33f;
	/// <summary>
	/// Start forces this to false, so the badge pulses only after SetNewNewsActiveOrNot finds
	/// unread news.
	/// </summary>
	[SerializeField] bool m_bumpNotifs = false;
	float m_time;
	/// <summary>
	/// Set only when Start subscribed to OnNewsInitialized, so OnDestroy removes only a
	/// subscription this object made.
	/// </summary>
	bool m_addedListenerToNewsInitialization;

	[SerializeField] bool m_useRemoteNewsIcon = true;
	RawImage m_newsRawImage;
	/// <summary>
	/// PlayerPrefs key holding the name of the icon last downloaded, used to find and delete the
	/// cached file when the name changes.
	/// </summary>
	const string kPlayerPrefsLastIconSaved = "kNewsIconName";

	void Start()
	{
		m_bumpNotifs = false;

		if (aboutGameButton)
			aboutGameButton.onClick.AddListener(OpenAboutMenu);

		if (newsButton)
			newsButton.onClick.AddListener(OpenNewsMenu);

		if (likeButton)
			likeButton.onClick.AddListener(UIManager.PopupTools.OpenRateUsPanel);

		if (notificationsParent)
		{
			// News already checked before this controller started: apply the badge now. Otherwise
			// keep it hidden until OnNewNewsChecked fires.
			if (NewsManager.Instance != null && NewsManager.Instance.NewNewsChecked == true)
				SetNewNewsActiveOrNot();
			else
				notificationsParent.gameObject.SetActive (false);

			// Subscribed in both cases, so later checks also update the badge.
			NewsManager.OnNewNewsChecked += SetNewNewsActiveOrNot;
		}

		if (m_useRemoteNewsIcon && newsButton && newsButton.isActiveAndEnabled)
		{
			m_newsRawImage = newsButton.GetComponent<RawImage>();
			if (m_newsRawImage)
			{
				if (NewsManager.Instance != null && NewsManager.Instance.newsInitialized == true)
					DownloadAndAssignNewsButton();
				else
				{
					// Shows the default icon now so the button has a texture while news
					// initialization is pending, then downloads once NewsManager raises
					// OnNewsInitialized.
					OnNewsButtonDownloadedFailed();
					NewsManager.OnNewsInitialized += DownloadAndAssignNewsButton;
					m_addedListenerToNewsInitialization = true;
				}
			}
		}
	}

	// Bump effect on the notification
	void Update()
	{
		if (m_bumpNotifs)
		{
			m_time += Time.deltaTime;
			if (m_time > m_timeToBump)
			{
				m_time = 0f;
				// Four yoyo loops of 0.15 s give two up-and-down pulses, about 0.6 s in all. The
				// timer keeps counting during the tween, so a burst starts roughly every 4 s.
				notificationsParent.DOScale(m_targetBumpScale, m_bumpTime).SetEase(Ease.OutCirc).SetLoops(4, LoopType.Yoyo);
			}
		}
	}

	void OnDestroy()
	{
		// Mirrors Start, which subscribes only when notificationsParent is set.
		if (notificationsParent && NewsManager.Instance != null)
			NewsManager.OnNewNewsChecked -= SetNewNewsActiveOrNot;

		if (m_addedListenerToNewsInitialization)
			NewsManager.OnNewsInitialized -= DownloadAndAssignNewsButton;
	}

	/// <summary>
	/// Opens the about game menu.
	/// </summary>
	void OpenAboutMenu() { UIManager.ForParentsTools.Open(ForParentsMultimenu.SubmenuType.about, true, UIManager.CanvasTween.fromLeft); }

    /// <summary>
    /// Opens the news menu.
    /// </summary>
    void OpenNewsMenu()
    {
        UIManager.ForParentsTools.Open(ForParentsMultimenu.SubmenuType.news,false,UIManager.CanvasTween.fromRight);
        // Opening the news menu counts as reading the news and hides the badge.
        SetNewsRead();
    }

    /// <summary>
    /// Sets the notification of new news active.
    /// </summary>
    void SetNewNewsActiveOrNot()
	{
		// The badge is visible exactly when HasNewNews is true; this method only ever turns the
		// bump on.
		notificationsParent.gameObject.SetActive (NewsManager.Instance.HasNewNews);

		if (NewsManager.Instance.HasNewNews)
			m_bumpNotifs = true;
    }

    /// <summary>
    /// Stops the bump animation and hides the new news notification
    /// </summary>
    void SetNewsRead()
    {
		m_bumpNotifs = false;
		notificationsParent.gameObject.SetActive (false);
    }
	/// <summary>
	/// Downloads the news icon for the news button
	/// </summary>
	void DownloadAndAssignNewsButton()
	{
		// Requests the PNG named by IconNameWithoutExtension, using that name and the News folder
		// for the local copy. Success and failure are routed to the two handlers below.
		WWWUtility.RequestFileAndDownloadIfNotInLocal("https://cdn.car-city-assets.example/car-city-world-bundles-v2/News-Thumbnails/" + NewsManager.Instance.IconNameWithoutExtension + ".png", NewsManager.Instance.IconNameWithoutExtension,"News", "png", false,
			OnNewsButtonDownloadedSucceeded, null, OnNewsButtonDownloadedFailed, false);
	}

	void OnNewsButtonDownloadedSucceeded(string filepath, UnityWebRequest uwr)
	{
		// When the stored name differs from the current one, the old cached file is removed, so
		// only the latest icon stays on disk. For example, stored "a" and current "b" deletes
		// News/a.png.
		if (PlayerPrefs.HasKey(kPlayerPrefsLastIconSaved) && PlayerPrefs.GetString(kPlayerPrefsLastIconSaved) != NewsManager.Instance.IconNameWithoutExtension)
		{
			string pathToLastIcon = LocalUrls.PersistentDataPath + "News/" + PlayerPrefs.GetString(kPlayerPrefsLastIconSaved) + ".png";
			ConsoleProDebug.LogToFilter("Removing last news icon for new one. Old path: " + pathToLastIcon, "Network");
			if (File.Exists(pathToLastIcon))
				File.Delete(pathToLastIcon);
		}

		// Records the current name so the next icon change can find this file.
		PlayerPrefs.SetString(kPlayerPrefsLastIconSaved, NewsManager.Instance.IconNameWithoutExtension);

		// The cast relies on the request having been made with a texture download handler.
		m_newsRawImage.texture = ((DownloadHandlerTexture)uwr.downloadHandler).texture;
	}

	void OnNewsButtonDownloadedFailed()
	{
		// Fallback texture loaded from Resources, used before the download and when it fails.
		m_newsRawImage.texture = (Texture2D)Resources.Load("Textures/UI/news/news_default_icon");
	}
}
