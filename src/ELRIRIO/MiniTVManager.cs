/*
 * Singleton that holds the mini TV's component references and exposes them through static getters.
 * OnAwake fills any empty serialized reference by searching the children, inactive ones included.
 * It turns off the media player's autoplay and takes the screen object from the player's first
 * target entry. It also hooks scene unloading so that data coroutines are stopped before the scene
 * goes away. Start plays the menu music loop, which the video controller stops while a video plays
 * and restarts afterwards.
 */
using CCTV;
using DG.Tweening;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELRIRIO
{
	public class MiniTVManager : Singleton<MiniTVManager>
	{
		#region Attributes

		#region public / inspector

		[Header("References")]
		[SerializeField] private MiniTVVideoController m_videoController;

		[SerializeField] private MiniTVMainMenuController m_mainMenuController;
		[SerializeField] private MiniAppVideoMusicController m_musicSelector;
		[SerializeField] private MediaPlayerCtrl m_videoMediaPlayer;
		[SerializeField] private MiniTVVideosDeserializer m_deserializer;
		[SerializeField] private GameObject m_screenGameObject;
		
		[SerializeField] private string music = "M_APP_Video_Loop_01.ogg";
		
		#endregion
		
		#region getters/setters
		
		/// <summary>
		/// Returns the cached reference if it is set. Otherwise it searches the children and caches
		/// the result. This lookup omits includeInactive, so it only finds active children, unlike
		/// AssignReferences, which also finds inactive ones. The four getters below follow the same
		/// pattern.
		/// </summary>
		public static MiniTVVideoController VideoController
		{
			get
			{
				if (Instance == null)
				{
					Init();
				}
				
				if (Instance.m_videoController)
				{
					return Instance.m_videoController;
				}

				Instance.m_videoController = Instance.GetComponentInChildren<MiniTVVideoController>();
				
				return Instance.m_videoController;
			}
		}
		
		public static MediaPlayerCtrl VideoMediaPlayer
		{
			get
			{
				if (Instance == null)
				{
					Init();
				}
				
				if (Instance.m_videoMediaPlayer)
				{
					return Instance.m_videoMediaPlayer;
				}

				Instance.m_videoMediaPlayer = Instance.GetComponentInChildren<MediaPlayerCtrl>();
				
				return Instance.m_videoMediaPlayer;
			}
		}
		
		public static MiniTVMainMenuController MenusController
		{
			get
			{
				if (Instance == null)
				{
					Init();
				}
				
				if (Instance.m_mainMenuController)
				{
					return Instance.m_mainMenuController;
				}

				Instance.m_mainMenuController = Instance.GetComponentInChildren<MiniTVMainMenuController>();
				
				return Instance.m_mainMenuController;
			}
		}
		
		public static MiniAppVideoMusicController MusicSelector
		{
			get
			{
				if (Instance == null)
				{
					Init();
				}
				
				if (Instance.m_musicSelector)
				{
					return Instance.m_musicSelector;
				}

				Instance.m_musicSelector = Instance.GetComponentInChildren<MiniAppVideoMusicController>();
				
				return Instance.m_musicSelector;
			}
		}
		
		public static MiniTVVideosDeserializer Deserializer
		{
			get
			{
				if (Instance == null)
				{
					Init();
				}
				
				if (Instance.m_deserializer)
				{
					return Instance.m_deserializer;
				}

				Instance.m_deserializer = Instance.GetComponentInChildren<MiniTVVideosDeserializer>();
				
				return Instance.m_deserializer;
			}
		}
		
		/// <summary>
		/// There is no lazy lookup here, so this relies on AssignReferences having already set the
		/// field during OnAwake.
		/// </summary>
		public static GameObject ScreenGameObject => Instance.m_screenGameObject;
		#endregion
		
		#endregion

		/// <summary>
		/// Plays the clip named by the instance's music field, so the loop can be changed per scene
		/// object in the inspector.
		/// </summary>
		public static void PlayMusicMenu()
		{
			SoundManager.PlayMusic(Instance.music);
		}
		
		#region events

		protected override void OnAwake()
		{
			AssignReferences();

			// This subscription is removed in OnDestroy, so the static event does not keep calling
			// a destroyed manager.
			ScenesManager.OnBeforeSceneUnloaded += Destroy;
		}

		private void Start()
		{
			PlayMusicMenu();
		}

		#endregion
		
		#region private methods

		private void AssignReferences()
		{
			if (m_mainMenuController == null)
			{
				m_mainMenuController = transform.GetComponentInChildren<MiniTVMainMenuController>(true);
			}

			if (m_musicSelector == null)
			{
				m_musicSelector = transform.GetComponentInChildren<MiniAppVideoMusicController>(true);
			}
			
			if (m_videoMediaPlayer == null)
			{
				m_videoMediaPlayer = transform.GetComponentInChildren<MediaPlayerCtrl>(true);
			}

			// Autoplay is turned off so that playback only starts when
			// MiniTVVideoController.OnVideoReady calls Play, after it has opened the player menu.
			if (m_videoMediaPlayer)
			{
				m_videoMediaPlayer.m_bAutoPlay = false;
			}
			
			if (m_deserializer == null)
			{
				m_deserializer = transform.GetComponentInChildren<MiniTVVideosDeserializer>(true);
			}
			
			if (m_screenGameObject == null)
			{
				// The screen is the first entry of the player's target array. If the array is null
				// or empty, the field stays unset and an error is logged.
				if (m_videoMediaPlayer && m_videoMediaPlayer.m_TargetMaterial != null && m_videoMediaPlayer.m_TargetMaterial.Length > 0)
				{
					m_screenGameObject = m_videoMediaPlayer.m_TargetMaterial[0];
				}
				else
				{
					Debug.LogError("Screen texture could not be assigned", gameObject);
				}
			}	
		}

		#endregion

		/// <summary>
		/// Runs before any scene unload, whatever the sceneName, and stops DataManager's active
		/// coroutines.
		/// </summary>
		public void Destroy(string sceneName)
		{
			DataManager.Instance.StopActiveCoroutines();
		}

		private void OnDestroy()
		{
			ScenesManager.OnBeforeSceneUnloaded -= Destroy;
		}
	}
}
