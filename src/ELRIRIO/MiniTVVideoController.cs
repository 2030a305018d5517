/*
 * Drives video playback on the mini TV from a remote array and a saved list of VideoSelector
 * entries, feeding paths to MediaPlayerCtrl and reacting to its events. PlayVideoWithIndex records
 * which entry and collection is playing and loads it. OnVideoReady then starts playback, the first
 * frame reveals the screen, and the end of a video runs a covering animation whose completion
 * advances to the next entry. A run returns to the current menu after twice as many videos as the
 * collection holds. Start builds two reusable DOTween sequences over the hideBlocks that cover and
 * uncover the screen. It also wires the close button and a screen tap that toggles the close
 * button's visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

namespace ELRIRIO
{
	[ExecuteInEditMode]
	public class MiniTVVideoController : MonoBehaviour
	{
		#region Attributes

		#region public / inspector

		[Header("Videos")]
		public GameObject mediaPlayerScreen;

		/// <summary>
		/// The remote array is replaced wholesale by SetRemoteVideoSelectors, while the saved list
		/// is edited in place by the add, delete and set methods.
		/// </summary>
		[SerializeField] private VideoSelector[] m_remoteVideoSelectors;
		[SerializeField] private List<VideoSelector> m_savedVideoSelectors = new List<VideoSelector>();

		private bool m_videoPlaying;

		private int m_iOrgWidth;
		private int m_iOrgHeight;

		[Header("Close Params")]
		public Button closeButton;
		public GameObject[] hideBlocks;
		
		#endregion

		#region private

		private MediaPlayerCtrl m_mediaPlayer;
		private GameObject m_screenGameObject;
		private RectTransform m_closeButtonRectTransform;

		private float m_initialCloseButtonYPos;
		/// <summary>
		/// Seconds the close button stays visible after a screen tap brings it back, before it
		/// slides away again.
		/// </summary>
		private float m_timeToHideCloseButton = 3f;
		
		/// <summary>
		/// 16:9 as a decimal, the boundary SetScreenSizeDependingOnRatio uses between fitting to
		/// width and fitting to height.
		/// </summary>
		private const float kVideoRatio = 1.777778f;
		private bool m_isButtonTweening;
		
		private int m_hideBlocksCount;

		/// <summary>
		/// Playback positions within each collection. They wrap to 0 after the last entry.
		/// </summary>
		private int m_currentPlayingVideoIndex;
		private int m_currentPlayingSavedVideoIndex;

		/// <summary>
		/// Number of videos finished in the current run. A value of 0 marks the first video of a
		/// run, which OnVideoReady and OnVideoFirstFrameReady treat differently.
		/// </summary>
		private int m_playedVideoLoopCounter;
		private int m_playedSavedVideoLoopCounter;

		/// <summary>
		/// Set by PlayVideoWithIndex. It selects which index and counter the end-of-video logic
		/// advances.
		/// </summary>
		private bool m_isPlayingFromSaved;

		private const string jsonPath = "Data";
		private const string remoteVideosFilename = "remote.json";
		private const string savedVideosFilename = "saved.json";

		/// <summary>
		/// Handle to the running auto-hide coroutine so that a tap, close or video end can stop it.
		/// </summary>
		private IEnumerator m_hideCloseButton;
		
		/// <summary>
		/// Both sequences have auto-kill off so they survive completion and can be rewound and
		/// replayed for every video.
		/// </summary>
		private Sequence m_hideScreenAnimation;
		private Sequence m_displayScreenAnimation;
		
		#endregion

		#endregion
		
		private void Start()
		{
			// ExecuteInEditMode makes Start run in the editor too. This return keeps listeners,
			// tweens and player hooks from being set up outside play mode.
			if (!Application.isPlaying)
			{
				return;
			}

			m_mediaPlayer = MiniTVManager.VideoMediaPlayer;
			m_screenGameObject = MiniTVManager.ScreenGameObject;

			if (m_mediaPlayer == null || m_screenGameObject == null)
			{
				Debug.LogError("media player references couldnt be assigned", gameObject);
			}

			if (closeButton)
			{
				// Closing restores menu music and resets both counters, so the next run starts
				// again as a first video with the close button shown. It also cancels any pending
				// auto-hide.
				closeButton.onClick.AddListener(() =>
				{
					MiniTVManager.PlayMusicMenu();
					
					m_playedSavedVideoLoopCounter =  m_playedVideoLoopCounter = 0;
					
					if (m_hideCloseButton != null)
					{
						StopCoroutine(m_hideCloseButton);
					}
					
					MiniTVManager.MenusController.OpenCurrentMenu();
				});
			
				m_closeButtonRectTransform = closeButton.GetComponent<RectTransform>();
				
				if (m_closeButtonRectTransform)
				{
					// The starting anchored Y is taken as the shown position. The tap handler
					// compares against it to tell shown from hidden.
					m_initialCloseButtonYPos = m_closeButtonRectTransform.anchoredPosition.y;
				}
			}
			
			if (mediaPlayerScreen)
			{
				// A tap toggles the close button: if it sits at the shown Y, it slides to its own
				// height (for example Y 120 for a 120-high button) and auto-hide is cancelled.
				// Otherwise it slides back and auto-hide is scheduled. Taps are ignored while a
				// tween on the button is running.
				mediaPlayerScreen.GetComponent<Button>().onClick.AddListener(() =>
				{
					if (closeButton && m_closeButtonRectTransform &&
					    !DOTween.IsTweening(m_closeButtonRectTransform))
					{
						if (m_closeButtonRectTransform.anchoredPosition.y == m_initialCloseButtonYPos)
						{
							if (m_hideCloseButton != null)
							{
								StopCoroutine(m_hideCloseButton);
							}
							
							m_closeButtonRectTransform.DOAnchorPosY(m_closeButtonRectTransform.sizeDelta.y, 0.3f);
						}
						else
						{
							m_closeButtonRectTransform.DOAnchorPosY(m_initialCloseButtonYPos, 0.3f);
							
							m_hideCloseButton = HideCloseButton(m_timeToHideCloseButton, 0.3f);
							StartCoroutine(m_hideCloseButton);
						}
					}
				});			
			}

			// An empty array keeps the loops and the block count below valid when none are
			// assigned.
			if (hideBlocks == null)
			{
				hideBlocks = new GameObject[0];
			}

			{
				m_hideBlocksCount = hideBlocks.Length;

				// The sequences are built even with no blocks, so the playlist still advances.
				{
					m_hideScreenAnimation = DOTween.Sequence();
					m_displayScreenAnimation = DOTween.Sequence();
					
					m_hideScreenAnimation.SetAutoKill(false);
					m_displayScreenAnimation.SetAutoKill(false);
					
					for (int i = 0; i < m_hideBlocksCount; i++)
					{
						// Join runs every block's tween in parallel within one sequence. Hiding
						// scales the blocks to full height to cover the screen, and displaying
						// shrinks them to 0.
						m_hideScreenAnimation.Join(hideBlocks[i].transform.DOScaleY(1f, 0.5f)).Pause();
						m_displayScreenAnimation.Join(hideBlocks[i].transform.DOScaleY(0f, 0.5f)).Pause();
					}
					
					//display screens. close them when completed
					m_displayScreenAnimation.OnComplete(() =>
					{
						for (int i = 0; i < m_hideBlocksCount; i++)
						{
							hideBlocks[i].SetActive(false);
						}
					});

					//ends after closing
					m_hideScreenAnimation.OnPlay(() =>
						{
							for (int i = 0; i < m_hideBlocksCount; i++)
							{
								if (!hideBlocks[i].activeInHierarchy)
								{
									hideBlocks[i].SetActive(true);
								}
							}
						})
						.OnComplete(() =>
						{
							if (m_hideCloseButton != null)
							{
								StopCoroutine(m_hideCloseButton);
							}

							// Example with 3 saved videos: each end adds 1 to the counter, and on
							// the sixth end it reaches 6, which is 3 * 2, so the menu opens. Six
							// consecutive videos that wrap around the list play each entry twice,
							// whatever the starting index.
							if (m_isPlayingFromSaved)
							{
								m_currentPlayingSavedVideoIndex++;

								m_playedSavedVideoLoopCounter++;
								
								if (m_currentPlayingSavedVideoIndex >= m_savedVideoSelectors.Count)
								{
									m_currentPlayingSavedVideoIndex = 0;
								}
								
								if (m_playedSavedVideoLoopCounter >=
								    GetSavedVideosCount() * 2) //each video has to be played 2 times before going back
								{
									m_playedSavedVideoLoopCounter = 0;
									
									MiniTVManager.MenusController.OpenCurrentMenu();
								}
								else
								{
									PlayVideoWithIndex(m_currentPlayingSavedVideoIndex, true);
								}
							}
							else
							{
								m_currentPlayingVideoIndex++;

								m_playedVideoLoopCounter++;

								if (m_currentPlayingVideoIndex >= m_remoteVideoSelectors.Length)
								{
									m_currentPlayingVideoIndex = 0;
								}
								
								if (m_playedVideoLoopCounter >=
								    m_remoteVideoSelectors.Length * 2) //each video has to be played 2 times before going back
								{
									m_playedVideoLoopCounter = 0;
									
									MiniTVManager.MenusController.OpenCurrentMenu();
								}
								else
								{
									//play next video
									PlayVideoWithIndex(m_currentPlayingVideoIndex, false);
								}
							}
						});
				}
			}

			AddMediaPlayerListeners();
			SetScreenSizeDependingOnRatio();
		}

		/// <summary>
		/// The index is stored only after PlayVideo succeeds in dispatching. An index that is too
		/// large logs an error and leaves the current state unchanged.
		/// </summary>
		public void PlayVideoWithIndex(int index, bool playFromSaved)
		{
			if (!playFromSaved && m_remoteVideoSelectors.Length > index)
			{
				PlayVideo(m_remoteVideoSelectors[index]);

				m_currentPlayingVideoIndex = index;
				m_isPlayingFromSaved = false;
			}
			else if (playFromSaved && m_savedVideoSelectors.Count > index)
			{
				PlayVideo(m_savedVideoSelectors[index]);

				m_currentPlayingSavedVideoIndex = index;
				m_isPlayingFromSaved = true;
			}
			else
			{
				Debug.LogError("Video out of scope", gameObject);
			}
		}

		/// <summary>
		/// A video counts as locally playable when its localized version reports a non-null local
		/// file. Out-of-range indexes log an error and return false.
		/// </summary>
		public bool IsVideoPlayableLocally(int index, bool fromSaved)
		{
			if (!fromSaved && m_remoteVideoSelectors.Length > index)
			{
				return m_remoteVideoSelectors[index].GetLocalizedVideoVersionLocalFile() != null;
			}
			else if (fromSaved && m_savedVideoSelectors.Count > index)
			{
				return m_savedVideoSelectors[index].GetLocalizedVideoVersionLocalFile() != null;
			}
			else
			{
				Debug.LogError("Video out of scope", gameObject);
			}

			return false;
		}

		private void AddMediaPlayerListeners()
		{
			// Subscribed once from Start. These handlers carry the whole playback flow after Load.
			m_mediaPlayer.OnReady += OnVideoReady;
			m_mediaPlayer.OnVideoFirstFrameReady += OnVideoFirstFrameReady;
			m_mediaPlayer.OnEnd += OnVideoEnded;
			m_mediaPlayer.OnVideoError += OnVideoError;
		}

		/// <summary>
		/// The list keeps the same elements as data.videos, but the list object itself is reused so
		/// that existing references to it stay valid.
		/// </summary>
		public void SetSavedVideoSelectors(MiniTVVideosDataContainer data)
		{
			if (m_savedVideoSelectors == null)
			{
				m_savedVideoSelectors = new List<VideoSelector>();
			}
			
			m_savedVideoSelectors.Clear();
			m_savedVideoSelectors.AddRange(data.videos);
		}
		
		public List<VideoSelector> GetSavedVideos()
		{
			return m_savedVideoSelectors;
		}
		public int GetSavedVideosCount()
		{
            if(m_savedVideoSelectors == null)
            {	
                // Returns -1 when the list is null, so callers can tell a missing list from an
                // empty one (0).
                return -1;
            }

			return m_savedVideoSelectors.Count;
		}

		public VideoSelector GetSavedVideoWithIndex(int index)
		{
            if (m_savedVideoSelectors != null && m_savedVideoSelectors.Count > index)
			{
				return m_savedVideoSelectors[index];
			}

			Debug.LogError("video could not be retrieved. Null or Out of Range", gameObject);
			return null;
		}

		public VideoSelector[] GetRemoteVideos()
		{
			return m_remoteVideoSelectors;
		}
		
		public VideoSelector GetRemoteVideoWithIndex(int index)
		{
			if (m_remoteVideoSelectors != null && m_remoteVideoSelectors.Length > index)
			{
				return m_remoteVideoSelectors[index];
			}

			Debug.LogError("video could not be retrieved. Null or Out of Range", gameObject);
			return null;
		}

		/// <summary>
		/// Returns the new entry's index, which is Count - 1 after the append.
		/// </summary>
		public int AddSavedVideo(VideoSelector video)
		{
			if (m_savedVideoSelectors == null)
			{
				m_savedVideoSelectors = new List<VideoSelector>();
			}

			m_savedVideoSelectors.Add(video);

			return m_savedVideoSelectors.Count - 1;
		}

		/// <summary>
		/// Returns -2 if the list is empty, 0 if the first entry with a matching id was removed,
		/// and -1 if no entry matched. Only one entry is removed even if several share the id.
		/// </summary>
		public int DeleteSavedVideoById(int id)
		{
			int videosCount = m_savedVideoSelectors.Count;

			if (videosCount == 0)
			{
				return -2;
			}
			
			for (int i = 0; i < videosCount; i++)
			{
				if (m_savedVideoSelectors[i].id == id)
				{
					m_savedVideoSelectors.RemoveAt(i);
					return 0;
				}
			}

			return -1;
		}
		
		/// <summary>
		/// Stores the array reference itself, so later writes such as
		/// UpdateVideoSelectorLocalizedFilePath also change data.videos.
		/// </summary>
		public void SetRemoteVideoSelectors(MiniTVVideosDataContainer data)
		{
			m_remoteVideoSelectors = data.videos;
		}

		//returns false if index is out of range regarding selected array
		public bool UpdateVideoSelectorLocalizedFilePath(int index, string localPath, bool isFromSaved = false)
		{
			// Writes localPath into the localized version of the chosen entry. Negative or
			// out-of-range indexes return false without changing anything.
			if (index < 0)
			{
				return false;
			}
			
			if (!isFromSaved)
			{
				if (index >= m_remoteVideoSelectors.Length)
				{
					return false;
				}
				
				m_remoteVideoSelectors[index].GetLocalizedVideoVersion().local_file_url = localPath;
			}
			else
			{
				if (index >= m_savedVideoSelectors.Count)
				{
					return false;
				}
				
				m_savedVideoSelectors[index].GetLocalizedVideoVersion().local_file_url = localPath;
			}

			return true;
		}

		/// <summary>
		/// The local file is preferred. If it is null or empty, the localized HLS index URL is
		/// streamed instead, and if both are empty, identifying details are logged.
		/// </summary>
		public void PlayVideo(VideoSelector videoSelector)
		{
			if (videoSelector != null)
			{
				string videoPath = videoSelector.GetLocalizedVideoVersionLocalFile();
				
				if (String.IsNullOrEmpty(videoPath))
				{
					videoPath = videoSelector.GetLocalizedHlsIndexUrl();
				}

				if (!String.IsNullOrEmpty(videoPath))
				{
					Debug.Log("Playing video : " + videoPath);
					PlayVideo(videoPath);
				}
				else
				{
					Debug.LogError("Video URL not found: " + videoSelector.title, gameObject);
					Debug.LogError("Tried to access to url : " + videoPath);
					
					Debug.LogError("Video Information : " + videoSelector.channel_code + " (" + videoSelector.channel_id +
					               ") ; " + videoSelector.code + " (" + videoSelector.id + ") ;" +
					               (videoSelector.GetLocalizedVideoVersion() == null
						               ? "no url"
						               : videoSelector.GetLocalizedVideoVersion().full_file_url) + " (" +
					               (videoSelector.GetLocalizedVideoVersion() == null
						               ? -1
						               : videoSelector.GetLocalizedVideoVersion().id) + ") ;");
				}
			}
			else
			{
				Debug.LogError("Video doesnt exist", gameObject);
			}
		}

		//supports online or local files
		public void PlayVideo(string videoPath)
		{
			// Music is stopped before unloading because UnloadVideo may restart menu music.
			// OnVideoReady stops it again before playing, since Load only prepares the video.
			SoundManager.StopMusic();
			
			UnloadVideo();

			Debug.Log("Unloading previous video");

			m_mediaPlayer.Load(videoPath);

			Debug.Log("loading video");
		}

		public void UnloadVideo()
		{
			// Unloading only happens when a file name is set and the player is READY or PLAYING,
			// and only then is the menu music resumed.
			if (m_mediaPlayer != null && !String.IsNullOrEmpty(m_mediaPlayer.m_strFileName))
			{
				if ((m_mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY ||
				     m_mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING))
				{
					Debug.Log("unloading video");
					
					m_mediaPlayer.UnLoad();
					
					MiniTVManager.PlayMusicMenu();
				}
			}
		}

		/// <summary>
		/// Fits a 16:9 screen inside the root rect. For a ratio at or below 16:9 it uses the full
		/// width, so a width of 1024 gives a height of 576. For a wider ratio it uses the full
		/// height, so a height of 1125 gives a width of 2000.
		/// </summary>
		private void SetScreenSizeDependingOnRatio()
		{
			m_iOrgWidth = Screen.width;
			m_iOrgHeight = Screen.height;

			float ratio = ELLEDEX.Functions.ScreenInfo.GetAspectRatio();

			var parentRectTransform = transform.root.GetComponent<RectTransform>();
			var screenRectTransform = m_screenGameObject.GetComponent<RectTransform>();

			//If ratio is smaller than or equal to 16:9, it is ipad (or smaller), else IPhoneX
			if (Mathf.Approximately(ratio, kVideoRatio) || ratio < kVideoRatio)
			{
				Debug.Log("ipad");
				float newWidth = parentRectTransform.sizeDelta.x;
				float newHeight = newWidth * 9 / 16f;

				screenRectTransform.sizeDelta = new Vector2(newWidth, newHeight);
			}
			else
			{
				Debug.Log("iphone x");
				float newHeight = parentRectTransform.sizeDelta.y;
				float newWidth = newHeight * 16 / 9f;
				
				screenRectTransform.sizeDelta = new Vector2(newWidth, newHeight);
			}
		}


		/// <summary>
		/// After the delay the button slides up by its own height, unless another tween on it is
		/// running at that moment.
		/// </summary>
		private IEnumerator HideCloseButton(float delay, float tweenDuration)
		{
			yield return new WaitForSeconds(delay);

			if (closeButton && m_closeButtonRectTransform && !DOTween.IsTweening(m_closeButtonRectTransform))
			{
				m_closeButtonRectTransform.DOAnchorPosY(m_closeButtonRectTransform.sizeDelta.y, tweenDuration);
			}
		}

		private void OnVideoReady()
		{
			Debug.Log("On video ready");
			
			SoundManager.StopMusic();
			
			MiniTVManager.MenusController.OpenVideoPlayer();
			
			m_videoPlaying = true;
			m_mediaPlayer.Play();

			// On the first video of a run, the close button appears instantly and hides after 1.25
			// s with a 0.7 s slide. The blocks are snapped to zero height and switched off, so the
			// first video has no reveal animation.
			int counter = m_isPlayingFromSaved ? m_playedSavedVideoLoopCounter : m_playedVideoLoopCounter;
			
			if (counter == 0)
			{
				m_closeButtonRectTransform.DOAnchorPosY(m_initialCloseButtonYPos, 0f);
				
				m_hideCloseButton = HideCloseButton(1.25f, 0.7f);
				StartCoroutine(m_hideCloseButton);
				
				
				//we stay hidden here
				for (int i = 0; i < m_hideBlocksCount; i++)
				{
					hideBlocks[i].transform.DOScaleY(0f, 0f);
					hideBlocks[i].SetActive(false);
				}
				
			}
		}

		/// <summary>
		/// Always closes the waiting popup. For the second and later videos of a run, the display
		/// sequence is rewound to its start and replayed to uncover the screen that the previous
		/// end covered.
		/// </summary>
		public void OnVideoFirstFrameReady()
		{
			// this loader gets called when the video starts to play whatsoever (before the menus get opened)
			ELLEDEX.UIManager.PopupTools.CloseWaitingMango(null);
			
			int counter = m_isPlayingFromSaved ? m_playedSavedVideoLoopCounter : m_playedVideoLoopCounter;
			
			// from first video to Nth video we animate the black screens
			if (counter != 0)
			{
				//we open the black screen
				m_displayScreenAnimation.Rewind(true);
				m_displayScreenAnimation.Play();
			}
		}
		
		/// <summary>
		/// Menu music resumes, and the hide sequence covers the screen. Its OnComplete then chooses
		/// the next video or returns to the menu.
		/// </summary>
		private void OnVideoEnded()
		{
			MiniTVManager.PlayMusicMenu();

			Debug.Log("On video ended");	
			m_hideScreenAnimation.Rewind(true);
			m_hideScreenAnimation.Play();
		}

		/// <summary>
		/// Errors are only logged. Nothing here advances the playlist or returns to the menu.
		/// </summary>
		private void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR iCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR iCodeExtra)
		{
			Debug.LogError("On Video Error. Message: " + iCode);
		}
	}
}
