/*
 * Drives one video tile in the mini TV catalogue: it wires its play and save buttons, fetches the
 * thumbnail as soon as it is initialised, and on a save tap downloads the video file to local
 * storage. Init stores the video's data and starts the thumbnail coroutine. When that coroutine
 * ends it keeps the texture, fires the data callbacks and marks the tile as saved if its id is
 * already in the controller's saved list. Saving passes through an online check and then a
 * download coroutine whose progress drains the mask and locks the home button near the end.
 * SetVideoDownloaded then records the local path and persists it, and EndVideoDownload resets the
 * download visuals and flag on both success and failure.
 */
using DG.Tweening;
using DG.Tweening.Core;
using ELLEDEX;
using ELLEDEX.Functions;
using static ELLEDEX.UIManager;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ELRIRIO {
	/// <summary>
	/// isSavedVideo is passed together with index in every play request, so the same index can
	/// address either catalogue.
	/// </summary>
	public class MiniTVVideoUIElement : MonoBehaviour {
		[Header("References")]
		public Button playButton;
		public Button saveButton;
		public Button deleteButton;
		public Image savedButtonIcon;
		public RawImage savedButtonBackground;
		public RawImage thumbnail;
		public Image mask;
		public Texture defaultThumbnail;
		public Color backgroundDeletingColor;
		public Sprite nonSavedVideoIcon;
		public Sprite savedVideoIcon;
		public Color nonSavedVideoColor;
		public Color savedVideoColor;

		[Header("Values")]
		public bool isSavedVideo;
		public bool isSlot;
		public string filename;
		public string thumbnailPath;
		public string videoUrl;
		public int index; //starting from the closest to current video
		/// <summary>
		/// Set only through Init, and compared with the saved videos' ids to detect a tile that is
		/// already saved.
		/// </summary>
		int id;
		/// <summary>
		/// Both this and onDataDownloaded fire once the thumbnail step ends, whether the download
		/// succeeded or failed.
		/// </summary>
		public UnityAction OnThumbnailDownloaded;
		UnityAction onDataDownloaded;

		#region Encapsulation variables

		public int Id => id;

		public string VideoLocalPath {
			get => m_videoLocalPath;
			set => m_videoLocalPath = value;
		}
		/// <summary>
		/// Write-only: it records the saved state and swaps the save button's sprite and tint, and
		/// clearing it also drops the downloaded-video flag.
		/// </summary>
		public bool isAddedToSavedVideo {
			set {
				m_saved = value;
				if (!m_saved) {
					if (savedButtonIcon) {
						savedButtonIcon.sprite = nonSavedVideoIcon;
					}
					if (savedButtonBackground) {
						savedButtonBackground.color = nonSavedVideoColor;
					}
					m_isVideoDownloaded = false;
				} else {
					if (savedButtonIcon) {
						savedButtonIcon.sprite = savedVideoIcon;
					}
					if (savedButtonBackground) {
						savedButtonBackground.color = savedVideoColor;
					}
				}
			}
		}

		public bool IsASlotForUI => m_isSlotForUIOnly;
		public bool HasToBeDeleted => m_hasToBeDeleted;

		/// <summary>
		/// Receives thumbnail progress as increments in percent points, not as a running total.
		/// </summary>
		public UnityAction<float> OnDownload {
			get => onDownload;
			set => onDownload = value;
		}

		#endregion
		private string m_localThumbnailPath;

		Texture m_downloadedTexture;
		string m_videoLocalPath;

		UnityWebRequest m_wwwVideo;

		float m_downloadProgress;
		bool m_initialized;
		bool m_saved; //only used in the "original" video catalogue
		bool m_isSlotForUIOnly;
		bool m_isThumbnailDownloaded;
		bool m_isVideoDownloaded;
		/// <summary>
		/// Set once a save download starts and cleared in EndVideoDownload; it stops a second tap
		/// from starting another download.
		/// </summary>
		bool m_isDownloading;
		Image m_deleteButtonIcon;
		bool m_hasToBeDeleted;
		UnityAction<float> onDownload;
		/// <summary>
		/// Holds the remaining fraction (1 minus progress), which is also used as the mask fill.
		/// </summary>
		float m_lastVideoDownloadProgress;
		/// <summary>
		/// The previous thumbnail progress value, kept so each callback reports only the increase.
		/// </summary>
		float m_lastThumbnailDownloadProgress;
		DG.Tweening.Tween m_downloadingIconAnimation;
		bool m_userHasInternet;
		static DOGetter<float> sm;

		#region EpisodeSlotFunctions
		/// <summary>
		/// Falls back to components on this object (or its children for the save button) when the
		/// references are not assigned in the inspector.
		/// </summary>
		void Start() {
			if (thumbnail == null) {
				thumbnail = GetComponent<RawImage>();
			}

			if (playButton == null) {
				playButton = GetComponent<Button>();
			}

			if (saveButton == null) {
				saveButton = GetComponentInChildren<Button>();
			}


			if (playButton != null) {
				playButton.onClick.AddListener(OnPlayButtonClicked);
			}

			if (saveButton != null) {
				saveButton.onClick.AddListener(OnSaveButtonClicked);
			}
		}

		/// <summary>
		/// onDownload is added with +=, so calling Init again on the same tile stacks progress
		/// listeners, while onDataDownloaded is replaced only when a non-null value is given. The
		/// thumbnail download starts before m_initialized is set.
		/// </summary>
		public void Init(int id, string name, string thumbnailPath, string videoUrl, int index, UnityAction onDataDownloaded = null, UnityAction<float> onDownload = null) {
			this.id = id;
			filename = name;
			this.thumbnailPath = thumbnailPath;
			this.index = index;
			this.videoUrl = videoUrl;
			this.onDownload += onDownload;
			if (onDataDownloaded != null) { this.onDataDownloaded = onDataDownloaded; }
			SaveThumbailToLocal();
			m_initialized = true;
			Debug.Log($"Init video ui element " + filename);

			if (deleteButton) {
				// The delete button's first child must carry the Image used as the trash or submit
				// icon; SetInDeleteMode and SetToDelete rely on this reference.
				m_deleteButtonIcon = deleteButton.transform.GetChild(0).GetComponent<Image>();
				deleteButton.onClick.AddListener(SetToDelete);
			}
		}

		/// <summary>
		/// Requires Init to have run with a deleteButton assigned, since m_deleteButtonIcon is used
		/// without a check. Both modes reset the icon to the trash sprite; the mode only shows or
		/// hides the button and tints the thumbnail.
		/// </summary>
		public void SetInDeleteMode(bool deleteMode) {
			if (!deleteMode) {
				m_deleteButtonIcon.sprite = MiniTVManager.MenusController.trashImage;
				m_deleteButtonIcon.color =
					MiniTVManager.MenusController.notDeletingColor;
				deleteButton.gameObject.SetActive(false);
				thumbnail.color = Color.white;
			} else {
				m_deleteButtonIcon.sprite = MiniTVManager.MenusController.trashImage;
				m_deleteButtonIcon.color =
					MiniTVManager.MenusController.notDeletingColor;
				deleteButton.gameObject.SetActive(true);
				thumbnail.color = backgroundDeletingColor;
			}
		}

		/// <summary>
		/// Toggles the pending-deletion mark exposed through HasToBeDeleted; while marked, the icon
		/// shows the submit sprite in the deleting colour.
		/// </summary>
		void SetToDelete() {
			m_hasToBeDeleted = !m_hasToBeDeleted;
			if (!m_hasToBeDeleted) {
				m_deleteButtonIcon.sprite = MiniTVManager.MenusController.trashImage;
				m_deleteButtonIcon.color =
					MiniTVManager.MenusController.notDeletingColor;
			} else {
				m_deleteButtonIcon.sprite = MiniTVManager.MenusController.submitImage;
				m_deleteButtonIcon.color =
					MiniTVManager.MenusController.deletingColor;
			}
		}

		/// <summary>
		/// Unlike SetInDeleteMode, this checks the button and icon for null, so it works on tiles
		/// without a delete button, and it also clears the deletion mark.
		/// </summary>
		public void DisableDeleteMode() {
			if (deleteButton) {
				deleteButton.gameObject.SetActive(false);
			}

			if (m_deleteButtonIcon) {
				m_deleteButtonIcon.color = MiniTVManager.MenusController.notDeletingColor;
				m_deleteButtonIcon.sprite = MiniTVManager.MenusController.trashImage;
			}

			thumbnail.color = Color.white;
			m_hasToBeDeleted = false;
		}

		public bool IsInitialized() {
			return m_initialized;
		}

		public void SetIndex(int index) {
			this.index = index;
		}

		/// <summary>
		/// A coroutine cannot start on an inactive object, so a hidden tile runs the download on
		/// the game manager instead, and the download keeps going while the tile stays inactive.
		/// </summary>
		public void DownloadAndSaveVideo(UnityAction onSuccess = null) {
			Debug.Log("Downloading video " + filename);

			if (gameObject.activeInHierarchy) {
				StartCoroutine(SaveVideoToLocal(onSuccess));
			} else {
				GameManagerMiniAppVideo.Instance.StartCoroutine(SaveVideoToLocal(onSuccess));
			}
		}

		/// <summary>
		/// Uses the same active-object fallback as DownloadAndSaveVideo.
		/// </summary>
		public void SaveThumbailToLocal() {
			if (gameObject.activeInHierarchy) {
				StartCoroutine(SaveThumbnailVideoSpritesToLocal());
			} else {
				GameManagerMiniAppVideo.Instance.StartCoroutine(SaveThumbnailVideoSpritesToLocal());
			}
		}

		/// <summary>
		/// In delete mode, a tap on a saved tile toggles its deletion mark instead of playing it.
		/// Slot tiles never play. A locally playable video starts at once; otherwise playback waits
		/// for the connection check's callback.
		/// </summary>
		public void OnPlayButtonClicked() {
			Debug.Log($"Click on {name}");
			if (isSavedVideo &&
				MiniTVManager.MenusController.isDeleting) {
				Debug.Log(name + " set to delete");
				SetToDelete();
				return;
			}

			if (!isSlot) { //current video in the carousel
				if (MiniTVManager.VideoController.IsVideoPlayableLocally(index, isSavedVideo)) {
					PopupTools.OpenWaitingMango(true);
					MiniTVManager.VideoController.PlayVideoWithIndex(index, isSavedVideo);
				} else {
					WWWUtility.GetOnlineConnection(true, () => {
						PopupTools.OpenWaitingMango(true);
						MiniTVManager.VideoController.PlayVideoWithIndex(index, isSavedVideo);
					});
				}
			}
		}

		/// <summary>
		/// Saved-list tiles ignore the tap, and a carousel tile that is already saved plays
		/// instead. Non-premium users get the full-version prompt. Premium users download after the
		/// connection check; on success the video is added to saved data by index and the tile
		/// switches to the saved look.
		/// </summary>
		public void OnSaveButtonClicked() {
			if (isSavedVideo) { return; }
			if (m_saved) {
				Debug.Log("Video already saved");
				OnPlayButtonClicked();
				return;
			}

			if (GameManagerMiniAppVideo.IsPremiumUser()) {
				if (!m_isDownloading) {
					WWWUtility.GetOnlineConnection(true, () => {
						if (m_isDownloading) { return; }
						DownloadAndSaveVideo(() => {
							bool success = MiniTVManager.Deserializer.AddVideoWithIndexToSavedData(index);
							Debug.Log("BUG - succes to add video to saved video : " + success);
							isAddedToSavedVideo = true;
						});
						// The flag is set inside the connection callback. A later callback from
						// an earlier tap finds it set and returns without a second download.
						m_isDownloading = true;
						if (mask) {
							mask.gameObject.SetActive(true);
						}

						if (savedButtonIcon) {
							Color currentIconColor = savedButtonIcon.color;
							// Pulses the icon alpha from 1 to 0 over 0.7 seconds, looping back and
							// forth without end until EndVideoDownload kills the tween.
							m_downloadingIconAnimation = DOTween.To(() => 1, (newAlphaValue) =>
							{
								currentIconColor = new Color(savedButtonIcon.color.r, savedButtonIcon.color.g, savedButtonIcon.color.b, newAlphaValue);
								savedButtonIcon.color = currentIconColor;
							}, 0f, 0.7f).SetLoops(-1, LoopType.Yoyo);
						}
					});
				}
			} else {
				GetFullVersionTools.Open(false, CanvasTween.fromBottom);
			}
		}

		/// <summary>
		/// A failed or skipped thumbnail download leaves m_downloadedTexture null, so such tiles
		/// fall back to defaultThumbnail.
		/// </summary>
		public void AssignThumbnail() {
			try {
				if (m_downloadedTexture != null) {
					if (thumbnail != null) {
						thumbnail.texture = m_downloadedTexture;
					} else {
						Debug.LogError("Thumbnail not found", gameObject);
					}
				} else {
					Debug.LogError("Could not retrieve texture");
					thumbnail.texture = defaultThumbnail;
				}

			} catch (Exception e) {
				Debug.LogError("Could not retrieve texture");
				Debug.LogError("Exception thrown : " + e.Message);
				thumbnail.texture = defaultThumbnail;
			}
		}

		void SetVideoDownloaded(string filePath, UnityWebRequest www) {
			m_videoLocalPath = "file://" + filePath;
			bool success = MiniTVManager.VideoController.UpdateVideoSelectorLocalizedFilePath(index, m_videoLocalPath);
			Debug.Log("BUG - success to update localized file path for remote : " + success);
			Debug.Log("BUG - updateing saved video to index  : " + (MiniTVManager.VideoController.GetSavedVideosCount() - 1));
			success = MiniTVManager.VideoController.UpdateVideoSelectorLocalizedFilePath(MiniTVManager.VideoController.GetSavedVideosCount() - 1, m_videoLocalPath, true);
			Debug.Log("BUG - success to update localized file path for saved : " + success);
			MiniTVManager.Deserializer.SerializeSavedDataToJson();
			EndVideoDownload();
			m_isVideoDownloaded = true;
		}

		/// <summary>
		/// Shared by success and failure: it kills the pulse tween without completing it, restores
		/// full icon alpha, hides and refills the mask, unlocks the home button and clears
		/// m_isDownloading so another save can start.
		/// </summary>
		void EndVideoDownload() {
			if (m_downloadingIconAnimation != null) {
				m_downloadingIconAnimation.Kill(false);
			}

			if (savedButtonIcon) {
				savedButtonIcon.color = new Color(savedButtonIcon.color.r, savedButtonIcon.color.g, savedButtonIcon.color.b, 1f);
			}

			if (mask) {
				mask.gameObject.SetActive(false);
				mask.fillAmount = 1f;
			}
			MiniTVManager.MenusController.UnlockHomeButton();
			m_isDownloading = false;
		}

		/// <summary>
		/// Also serves as the failure path, called with an empty path and a null request, which
		/// leaves the texture null. The callbacks fire before the saved-video check below runs.
		/// </summary>
		void SetThumbnailDownloaded(string filePath, UnityWebRequest www) {
			thumbnailPath = filePath;
			m_downloadedTexture = www != null ? ((DownloadHandlerTexture)www.downloadHandler).texture : null;
			if (OnThumbnailDownloaded != null) {
				OnThumbnailDownloaded();
			}

			if (onDataDownloaded != null) {
				onDataDownloaded();
			}

			// For a carousel tile, an id match in the saved list marks it saved and rebuilds the
			// mp4 path from filename with spaces turned into underscores, so "My Clip" becomes
			// .../Data/CCTV/My_Clip.mp4.
			if (!isSavedVideo) {
				List<VideoSelector> savedVideos = MiniTVManager.VideoController.GetSavedVideos();
				for (int i = 0, count = savedVideos.Count; i < count; i++) {
					if (savedVideos[i].id == id) {
						isAddedToSavedVideo = true;
						m_videoLocalPath = "file://" + Application.persistentDataPath + "/Data/CCTV/" + filename.Replace(' ', '_') + ".mp4";
						MiniTVManager.VideoController.UpdateVideoSelectorLocalizedFilePath(index, m_videoLocalPath, isSavedVideo);
						break;
					}
				}
			}
			m_isThumbnailDownloaded = true;
		}

		IEnumerator SaveVideoToLocal(UnityAction onSuccess = null) {

			#region lockHome
			bool isLockSet = false;
			#endregion

			IEnumerator fileDownload = WWWUtility.RequestFileAndDownloadIfNotInLocalCR(videoUrl, filename, "CCTV", "mp4", false, (filePath, www) =>
			{
				if (onSuccess != null) { onSuccess(); }
				SetVideoDownloaded(filePath, www);
			}, (downloadProgress) =>
			{
				// Progress is inverted so the mask drains: at 0.9 downloaded the fill is 0.1,
				// which is at or below 0.13, so the home button locks, and isLockSet makes that
				// happen only once.
				m_lastVideoDownloadProgress = 1f - downloadProgress;
				if (mask) {
					mask.fillAmount = m_lastVideoDownloadProgress;
				}

				if (m_lastVideoDownloadProgress <= 0.13f && !isLockSet) {
					MiniTVManager.MenusController.LockHomeButton();
					isLockSet = true;
				}
			}, () =>
			{
				Debug.LogError("Failed to download video !!!");
				EndVideoDownload();
			}, false);

			// The coroutine is registered with DataManager and then yielded, so it runs nested
			// inside this one.
			DataManager.Instance.AddActiveCoroutine(fileDownload);
			yield return fileDownload;
		}

		IEnumerator SaveThumbnailVideoSpritesToLocal() {
			// Without a thumbnail URL the tile ends the step at once as a failed download, so the
			// callbacks still fire.
			if (!string.IsNullOrEmpty(thumbnailPath)) {
				IEnumerator fileDownload = WWWUtility.RequestFileAndDownloadIfNotInLocalCR(thumbnailPath, filename, "CCTV", "jpg", false,
				(filePath, www) =>
				{
					SetThumbnailDownloaded(filePath, www);
				}, (downloadProgress) =>
				{
					if (onDownload != null) {
						// Sends the increase since the last callback in percent: going from 0.25
						// to 0.40 sends 15.
						onDownload((downloadProgress - m_lastThumbnailDownloadProgress) * 100f);
					}
					m_lastThumbnailDownloadProgress = downloadProgress;
				}, () =>
				{
					Debug.LogError("Failed to download thumbnail !!!");
					SetThumbnailDownloaded(string.Empty, null);
				}, false);

				DataManager.Instance.AddActiveCoroutine(fileDownload);
				yield return fileDownload;
			} else {
				SetThumbnailDownloaded(string.Empty, null);
			}
		}
		#endregion
	}
}
