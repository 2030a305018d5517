/*
 * Defines the serializable catalogue data for the mini TV: channels hold lists of episodes, and
 * each episode holds its video versions per language. VideoChannel resolves its display title from
 * the app language, and it adds, removes and finds episodes, stamping its own id and code on each
 * episode it adds. VideoSelector builds a fallback title from licence, season and episode number.
 * It also picks the version whose language code matches DataManager.ThreeCharLanguage, either to
 * read its stream URL or to store a downloaded file path in it.
 */
using DG.Tweening;
using ELLEDEX;
using ELLEDEX.Functions;
using static ELLEDEX.UIManager;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// language_code is compared without regard to case against the first three letters of the app
/// language in GetLocalizedTitle.
/// </summary>
[Serializable]
public class LocalizedTitle {
	public string language_code;
	public string value;
}

[Serializable]
public class VideoChannel {
	public string title; //defaul title of the channel
	public string code = string.Empty;
	public int id;
	public string thumbnail_url;
	public LocalizedTitle[] titles;
	public bool enabled = true;
	public string[] metadata;
	/// <summary>
	/// Starts as an empty list, so VideosCatalogueCount is 0 on a new channel.
	/// </summary>
	public List<VideoSelector> videos = new List<VideoSelector>();
	public bool enteredOnScreen;

	Texture thumbnailTexture;

	/// <summary>
	/// Reference to the game object that represents this specific channel.
	/// </summary>
	GameObject gameObject;

	/// <summary>
	/// Is this channel currently selected and opened for the user?
	/// </summary>
	bool selected;
	/// <summary>
	/// Element to store the current episode index of this channel.
	/// </summary>
	int currentEpisodeIndex;
	string thumbnailFilename;

	public string ThumbnailFilename { get { return thumbnailFilename; } set => thumbnailFilename = value; }

	public GameObject GameObject { get => gameObject; set => gameObject = value; }
	public bool Selected { get => selected; set => selected = value; }
	public Texture ThumbnailTexture { get => thumbnailTexture; set => thumbnailTexture = value; }
	public int CurrentEpisodeIndex { get => currentEpisodeIndex; set => currentEpisodeIndex = value; }
	public int VideosCatalogueCount => videos.Count;

	public VideoChannel() {
		selected = false;
	}

	public VideoChannel(GameObject go) {
		gameObject = go;
		selected = false;
	}

	/// <summary>
	/// Video channel new definition, including the catalogue for all the different episodes
	/// </summary>
	/// <param name="go"></param>
	/// <param name="catalogue"></param>
	public VideoChannel(GameObject go, List<VideoSelector> catalogue) {
		gameObject = go;
		videos = catalogue;
		selected = false;
	}

	/// <summary>
	/// Each episode is copied into a new list, but the copies share their video_versions and
	/// metadata arrays with the source. The channel's own id, code and title keep their defaults.
	/// </summary>
	public VideoChannel(List<VideoSelector> catalogue) {
		videos = new List<VideoSelector>();

		foreach (VideoSelector vc in catalogue) {
			videos.Add(new VideoSelector(vc));
		}
	}

	/// <summary>
	/// This function returns the localized title for this channel, also, stores the first value found in the "title" variable.
	/// </summary>
	/// <returns></returns>
	public string GetLocalizedTitle() {
		string completeLanguage = DataManager.CompleteLanguage;
		if (completeLanguage == "SPANISH") {
			completeLanguage = "ESPAGNOL";
		} else if (completeLanguage == "SIMPLIFIED_CHINESE" || completeLanguage == "TRADITIONAL_CHINESE") {
			completeLanguage = "CHINOIS";
		} else if (completeLanguage == "ROMANIAN") {
			completeLanguage = "ROUMAIN";
		}
        string language = completeLanguage.Substring(0, 3).ToUpperInvariant();
 
		if (titles != null && titles.Length > 0) {
            for(int i = 0; i < titles.Length; i++) {
                // Uses Contains rather than equality, so a shorter code such as ES also matches
                // ESP.
                if(language.Contains(titles[i].language_code.ToUpperInvariant())) {
                    title = titles[i].value;
                    return titles[i].value;
                }
            }

            for (int i = 0; i < titles.Length; i++) {
                if("ENG" == titles[i].language_code.ToUpperInvariant()) {
                    title = titles[i].value;
                    return titles[i].value;
                }
            }
		}

        Debug.LogError("NO TITLES FOR CHANNEL WITH ID: " + id);
        
        title = "Channel " + id;
        return "Channel " + id;
	}
 
	/// <summary>
	/// With one or two children, scrolling is turned off and the items are placed by hand at
	/// fractions of the root width: with a root 1080 wide, one item goes to x 540, and two go to
	/// 270 and 540.
	/// </summary>
	private void BlockCanvasScrollerIfSmallElements(UIScrollLooper scroller) {
		if (scroller.scrollRect.content.childCount == 1) {
			scroller.scrollRect.enabled = false;
			Vector3 childPosition = scroller.scrollRect.content.GetChild(0).GetComponent<RectTransform>().position;
			childPosition.x = scroller.transform.root.GetComponent<RectTransform>().sizeDelta.x / 2f;
			scroller.scrollRect.content.GetChild(0).GetComponent<RectTransform>().position = childPosition;
		} else if (scroller.scrollRect.content.childCount == 2) {
			scroller.scrollRect.enabled = false;
			Vector3 childPosition = scroller.scrollRect.content.GetChild(0).GetComponent<RectTransform>().position;
			childPosition.x = scroller.transform.root.GetComponent<RectTransform>().sizeDelta.x / 4f;
			scroller.scrollRect.content.GetChild(0).GetComponent<RectTransform>().position = childPosition;
			childPosition.x = scroller.transform.root.GetComponent<RectTransform>().sizeDelta.x / 4f * 2f;
			scroller.scrollRect.content.GetChild(1).GetComponent<RectTransform>().position = childPosition;
		}
	}

	public void CloseChannel(bool resetVideosOnScreen) {
		enteredOnScreen = false;
		selected = false;

		if (resetVideosOnScreen) {
			ResetVideosOnScreen();
		}
	}

	public void ResetVideosOnScreen() {
		for (int i = 0; i < videos.Count; i++) {
			if (videos[i] != null) {
				videos[i].enteredOnScreen = false;
			}
		}
	}

	/// <summary>
	/// Adds a video given to the video catalogue of the channel if it doesn't exists
	/// inserted at the end of the list. The given index is the position you want to
	/// insert the video if exists at least that number of videos, otherwise is inserted
	/// at the end of the list.
	/// </summary>
	/// <param name="videoSelector"></param>
	/// <param name="insertIndex"></param>
	public void AddVideoToCatalogue(VideoSelector videoSelector, int insertIndex = -1) {
		if (!videos.Contains(videoSelector)) {
			videoSelector.SetChannelId(id);
			videoSelector.SetChannelCode(code);

			if (insertIndex == -1) {
				videos.Add(videoSelector);
			} else {
				int insert = insertIndex < videos.Count ? insertIndex : videos.Count;
				videos.Insert(insert, videoSelector);
			}
		}
	}

	/// <summary>
	/// Removes an episode found in the channel
	/// </summary>
	/// <param name="videoSelector"></param>
	public void RemoveVideoFromCatalogue(VideoSelector videoSelector) {
		if (videoSelector.GetFullTitle() != string.Empty) {
			for (int i = 0; i < videos.Count; i++) {
				if (videoSelector.Equals(videos[i])) {
					ConsoleProDebug.LogToFilter("episode found from object, removing video: " + videos[i].GetFullTitle() + " from channel " + id, "Player");
					videos.Remove(videoSelector);
				}
			}
		}
	}
	/// <summary>
	/// Returns null if it doesn't exists, otherwise, the episode.
	/// </summary>
	/// <param name="videoSelectorId"></param>
	/// <returns></returns>
	public VideoSelector GetVideoById(int videoSelectorId) {
		for (int i = 0; i < videos.Count; i++) {
			if (videos[i] != null && videos[i].id.Equals(videoSelectorId)) {
				return videos[i];
			}
		}

		Debug.LogError("video not found in channel: " + GetLocalizedTitle() + ". Given id: " + videoSelectorId, GameObject);
		return null;
	}
}

[Serializable]
public class VideoVersion {
	public int id;
	public string language_code;
	public string hls_index_url;
	public string scale_episode_label;
	public string full_file_url;
	public string local_file_url;
}

[Serializable]
public class VideoSelector {
	public string title;
	public int id;
	public int channel_id;
	public string channel_code;
	public string code;
	public bool enabled = true;
	public string licence;
	public string season;
	public string episode_number;
	public int userSegment = -1;
	public int index_in_element;
	public bool is_test;
	public string thumbnail_url;
	public string[] metadata;
	public VideoVersion[] video_versions;
	public bool is_AB_test;
	public bool hasEndcardABTest;
	public bool is_in_specific_segment;
	public bool enteredOnScreen;

	Texture thumbnailTexture;

	public VideoSelector() {

	}

	/// <summary>
	/// title, code and channel_code are not copied, so SetFullTitle(false) builds the title from
	/// licence, season and episode: ABC, 2 and 5 give ABC_S2_E5. The arrays are shared with the
	/// source.
	/// </summary>
	public VideoSelector(VideoSelector copyFrom) {
		this.id = copyFrom.id;
		this.channel_id = copyFrom.channel_id;
		this.enabled = copyFrom.enabled;
		this.licence = copyFrom.licence;
		this.season = copyFrom.season;
		this.episode_number = copyFrom.episode_number;
		this.is_test = copyFrom.is_test;
		this.thumbnail_url = copyFrom.thumbnail_url;
		this.metadata = copyFrom.metadata;
		this.video_versions = copyFrom.video_versions;
		this.index_in_element = copyFrom.index_in_element;
		
		SetFullTitle(false);
		this.thumbnailTexture = copyFrom.thumbnailTexture;
	}

	public Texture ThumbnailTexture { get => thumbnailTexture; set => thumbnailTexture = value; }

	public int GetChannelId() {
		return channel_id;
	}

	public void SetChannelId(int id) {
		channel_id = id;
	}

	public string GetChannelCode() {
		return channel_code;
	}
		
	public void SetChannelCode(string code) {
		channel_code = code;
	}

	/// <summary>
	/// Fills an empty title on first use and keeps it, so later changes to licence or season are
	/// not reflected.
	/// </summary>
	public string GetFullTitle() {
		if (string.IsNullOrEmpty(title)) {
			this.title = this.licence + "_S" + this.season + "_E" + this.episode_number;
		}

		return title;
	}

	/// <summary>
	/// Sets the title value if it's empty.
	/// </summary>
	public void SetFullTitle(bool useCode) {
		if (!string.IsNullOrEmpty(title)) {
			return;
		}

		if (useCode && !string.IsNullOrEmpty(code)) {
			this.title = code;
		} else {
			this.title = this.licence + "_S" + this.season + "_E" + this.episode_number;
		}
		
	}

	/// <summary>
	/// With no versions at all, the error callback fires and null is returned; with versions but
	/// none in the current language, null is returned without the callback.
	/// </summary>
	public string GetLocalizedHlsIndexUrl(UnityAction onErrorAction = null ) {
		if (video_versions == null || video_versions.Length == 0) {
            Debug.LogError("NO VIDEO VERSIONS FOUND FOR VIDEO!");
			if (onErrorAction != null) { onErrorAction(); }
			return null;
		}

		VideoVersion videoVersion = GetLocalizedVideoVersion();
		return videoVersion != null ? videoVersion.hls_index_url : null;
	}

	/// <summary>
	/// Returns false when no version matches the current language; a null video_versions throws in
	/// the index lookup.
	/// </summary>
	public bool UpdateLocalizedVideoVersionLocalFile(string path) {
		int versionIndex = GetLocalizedVideoVersionIndex();

		if (versionIndex != -1) {
			video_versions[versionIndex].local_file_url = path;
			return true;
		}

		return false;
	}


	public int GetLocalizedVideoVersionId() {
		VideoVersion videoVersion = GetLocalizedVideoVersion();
		return videoVersion == null ? -1 : videoVersion.id;
	}

	/// <summary>
	/// First exact, case-sensitive match with DataManager.ThreeCharLanguage; null when none
	/// matches, and it throws if video_versions is null.
	/// </summary>
	public VideoVersion GetLocalizedVideoVersion() {
		for (int i = 0; i < video_versions.Length; i++) {
            if (video_versions[i].language_code == DataManager.ThreeCharLanguage) {
				return video_versions[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// An empty local path is reported as null, the same as no matching version.
	/// </summary>
	public string GetLocalizedVideoVersionLocalFile() {
		VideoVersion videoVersion = GetLocalizedVideoVersion();
		return videoVersion == null || string.IsNullOrEmpty(videoVersion.local_file_url) ? null : videoVersion.local_file_url;
	}

	public int GetLocalizedVideoVersionIndex() {
		for (int i = 0; i < video_versions.Length; i++) {
			if (video_versions[i].language_code == DataManager.ThreeCharLanguage) {
				return i;
			}
		}

		return -1;
	}

	public VideoVersion GetVideoVersionById(int id) {
		for (int i = 0; i < video_versions.Length; i++) {
			if (video_versions[i].id == id) {
				return video_versions[i];
			}
		}

		return null;
	}
}

public class VideoSelectorForMiniTV : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
