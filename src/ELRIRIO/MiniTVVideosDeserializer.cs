/*
 * Loads, picks and stores the video and music lists for a mini TV player and hands them to
 * MiniTVManager's controllers. On start it waits for a video-selection asset to be compared with
 * local data, then runs DeserializeInOrderCR. That coroutine reads saved.json, refreshes or reads
 * the cached remote manifest, and builds a video and music selection through
 * CheckContentAndUpdate. It then turns that selection into VideoSelector and MusicData arrays and
 * starts the song downloads. The selection and the manifest download share one 24-hour PlayerPrefs
 * timestamp. Saved videos are edited through the VideoController and written back to saved.json.
 */
using CCTV;
using ELLEDEX;
using ELLEDEX.Functions;
using static ELLEDEX.UIManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace ELRIRIO {
    public class MiniTVVideosDeserializer : MonoBehaviour {
        /// <summary>
        /// Raised with the remote video list once it is built. InvokeOnDeserialized clears it after
        /// one call, so subscribers must register again for each load; DeserializeInOrderCR calls
        /// it directly and does not clear it.
        /// </summary>
        public UnityAction<MiniTVVideosDataContainer> OnRemoteDataDeserialized;
        /// <summary>
        /// Raised once with the saved list loaded from saved.json; InvokeOnDeserialized clears it
        /// after the call.
        /// </summary>
        public UnityAction<MiniTVVideosDataContainer> OnSavedDataDeserialized;

        [SerializeField]
        private MiniTVVideosDataContainer m_remoteData;
        [SerializeField]
        private MiniTVVideosDataContainer m_savedData;

        [SerializeField]
        private MiniTVMusicDataContainer m_musicData;

        private const string JSON_URL = "https://videos.example/api/v2/apps/1.json";
        /// <summary>
        /// Scratch buffer shared by every serialize and download method; it holds whichever JSON
        /// text was written or read last.
        /// </summary>
        private string m_text;

        /// <summary>
        /// Shared by DeserializeInOrderCR and GetJsonDataCR; GetJsonDataCR sets it back to null
        /// after its callback.
        /// </summary>
        private MiniTVVideosDataContainer m_tempContainer;

        /// <summary>
        /// Song index of the download in progress, read by OnSongDownloaded to place the finished
        /// file.
        /// </summary>
        private int m_currentDownloadingSongIndex;

        /// <summary>
        /// Set only by the connectivity callback in DeserializeInOrderCR; nothing here sets it back
        /// to false.
        /// </summary>
        private bool m_userHasInternet;
        
        private const string jsonPath = "Data";
        private const string remoteDataFilename = "remote.json";
        private const string currentDataFilename = "current.json";
        private const string savedDataFilename = "saved.json";
        private const string musicDataFilename = "music.json";

        private bool m_isTryingToReloadContent;

        /// <summary>
        /// -1 means not computed yet; the getter below fills it from m_remoteData on first read.
        /// </summary>
        private int totalNumberOfElements = -1;
        private int numberOfElementsToDownload = -1;

        /// <summary>
        /// [<b>READONLY</b>] Container with all the remote data available
        /// </summary>
        public MiniTVVideosDataContainer RemoteData { 
            get { return m_remoteData; }
            // Going through the setter, unlike a direct field write, also pushes the new list to
            // the VideoController.
            internal set { m_remoteData = value; OnRemoteDataUpdated(); }
        }
        /// <summary>
        /// [<b>READONLY</b>] Container with all the saved (downloaded) data available
        /// </summary>
        public MiniTVVideosDataContainer SavedData { 
            get { return m_savedData; }
            internal set { m_savedData = value; OnSavedDataUpdated(); }
        }

        /// <summary>
        /// Returns the total number of videos
        /// </summary>
        public int TotalNumberOfElements {
            get {
                // Any value of 0 or less counts as unset, so an empty remote list is re-read on
                // every call instead of cached. Example: 0 videos gives 0, and the next call reads
                // Length again.
                if (totalNumberOfElements <= 0) {
                    totalNumberOfElements = m_remoteData.videos.Length;
                }
                return totalNumberOfElements;
            }
        }
        /// <summary>
        /// Just a reference to know the video number to use in the page selector (popup)
        /// </summary>
        public int NumberOfElementsToDownload {
            get {
                // Same lazy caching as TotalNumberOfElements, and also based on the remote video
                // count.
                if (numberOfElementsToDownload <= 0) {
                    numberOfElementsToDownload = m_remoteData.videos.Length;
                }
                return numberOfElementsToDownload;
            }
        }

        /// <summary>
        /// Deserialization waits for the video-selection asset. If the asset is already loaded, the
        /// completion callback is assigned before the comparison coroutine starts, so the callback
        /// is in place when the comparison finishes.
        /// </summary>
        private void Start() {
            if (ScriptableObjectAddressable<VideoSelectionScriptableObject>.Instance != null) {
                ScriptableObjectAddressable<VideoSelectionScriptableObject>.Instance.OnVideosSelectionComparedWithLocal = ()=> {
                    StartCoroutine(DeserializeInOrderCR(0.1f));
                };
                StartCoroutine(ScriptableObjectAddressable<VideoSelectionScriptableObject>.Instance.CompareVideoSelectionSetNewAndSaveToLocalCR());
            } else {
                // When the asset is not loaded yet, it is loaded from the "CCTVData" key. If that
                // load fails, deserialization still runs, without the comparison step.
                ScriptableObjectAddressable<VideoSelectionScriptableObject>.LoadInstance("CCTVData",
                    (VideoSelectionScriptableObject instance, bool loadSuccess) => {
                        if (loadSuccess) {
                            ScriptableObjectAddressable<VideoSelectionScriptableObject>.Instance.OnVideosSelectionComparedWithLocal = ()=> {
                                StartCoroutine(DeserializeInOrderCR(0.1f));
                            };
                            StartCoroutine(ScriptableObjectAddressable<VideoSelectionScriptableObject>.Instance.CompareVideoSelectionSetNewAndSaveToLocalCR());
                        } else {
                            StartCoroutine(DeserializeInOrderCR(0.1f));
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Writes the VideoController's current saved list, not m_savedData, to Data/saved.json
        /// under persistentDataPath.
        /// </summary>
        public void SerializeSavedDataToJson() {
            string path = Application.persistentDataPath + "/" + jsonPath + "/";
            SerializeToJson(MiniTVManager.VideoController.GetSavedVideos().ToArray(), path, savedDataFilename);
        }

        /// <summary>
        /// A null array writes nothing. Any non-null array, including an empty one, is wrapped in a
        /// container and written, and the directory is created first if needed.
        /// </summary>
        public void SerializeToJson(VideoSelector[] videos, string path, string filename) {
            if (videos != null && videos.Length >= 0) {
                MiniTVVideosDataContainer container = new MiniTVVideosDataContainer();
                container.videos = videos;

                m_text = JsonUtility.ToJson(container);

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                File.WriteAllText(path + "/" + filename, m_text);
            }
        }

        /// <summary>
        /// Unlike the video overload, an empty song array writes nothing, so an existing file keeps
        /// its old contents.
        /// </summary>
        public void SerializeToJson(MusicData[] songs, string path, string filename) {
            if (songs != null && songs.Length > 0) {
                MiniTVMusicDataContainer container = new MiniTVMusicDataContainer();
                container.songs = songs;

                m_text = JsonUtility.ToJson(container);

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                File.WriteAllText(path + "/" + filename, m_text);

            }
        }

        /// <summary>
        /// Fire-and-forget: the container arrives later through onLoaded, after the optional delay
        /// in seconds. DeserializeAllInParallel passes local file paths here.
        /// </summary>
        public void GetDataFromJson(string url, UnityAction<MiniTVVideosDataContainer> onLoaded, float time = 0.0f) {
            StartCoroutine(GetJsonDataCR(url, onLoaded, time));
        }

        /// <summary>
        /// Music counterpart of GetDataFromJson; the result arrives through onLoaded after the
        /// delay.
        /// </summary>
        public void GetMusicDataFromJson(string url, UnityAction<MiniTVMusicDataContainer> onLoaded, float time = 0) {
            StartCoroutine(GetMusicDataCR(url, onLoaded, time));
        }

        /// <summary>
        /// True when no timestamp is stored or at least 24 hours have passed since it was stored
        /// with the daily selection. DateTime.Parse uses the current culture, so a string stored
        /// under another culture may throw.
        /// </summary>
        public bool NewContentNeeded() {
            string lastUpdateString = PlayerPrefs.GetString("CC_MiniAppVideo_Last_Content_Update", string.Empty);
            // lastUpdateDate starts as now, so with no stored string the difference is zero; the
            // empty-string check alone makes the method return true in that case.
            DateTime now = DateTime.Now, lastUpdateDate = now;
            if (lastUpdateString != string.Empty) {
                lastUpdateDate = DateTime.Parse(lastUpdateString);
            }
            return ((string.IsNullOrEmpty(lastUpdateString)) || (now - lastUpdateDate).TotalDays >= 1);
        }

        /// <summary>
        /// Returns one random video from a channel not used yet, and records that channel's index
        /// in randomChannelList. A channel whose pick yields null is recorded too, so the recursive
        /// retry draws another one. Null once every channel is in the list.
        /// </summary>
        private RandomVideoData GetRandomVideoWithNoRepetition(DataContainer dataContainer, ref List<int> randomChannelList,
                                                               int maxRandomChannelIndex, System.Random rand) {
            // Returns null once every index from 0 to maxRandomChannelIndex is already used.
            // Example: max 2 with {0,1,2} used gives null, while {0,2} used leaves only 1 to draw.
            if (Enumerable.Range(0, maxRandomChannelIndex + 1).All(randomChannelList.Contains)) {
                return null;
            }
            int randomChannelIndex;
            do {
                // Picks channel indices in the range 0..maxRandomChannelIndex inclusive and
                // retries until it finds one not yet in randomChannelList.
                randomChannelIndex = rand.Next(0, maxRandomChannelIndex + 1);
            } while (randomChannelList.Contains(randomChannelIndex));

            // The channel id is looked up again by index inside GetRandomVideoFromSpecificChannel;
            // the index here only picks which channel to try.
            RandomVideoData videoData = GetRandomVideoFromSpecificChannel(dataContainer, rand, dataContainer.app.channels[randomChannelIndex].id);

            if (videoData != null) {
                randomChannelList.Add(randomChannelIndex);
                return videoData;
            } else {
                // A failed channel is still marked used. Each recursive call therefore has one
                // channel fewer, so the recursion goes no deeper than the channel count.
                randomChannelList.Add(randomChannelIndex);
                return GetRandomVideoWithNoRepetition(dataContainer, ref randomChannelList, maxRandomChannelIndex, rand);
            }
        }

        /// <summary>
        /// Returns null when the id matches no channel or when the chosen video has no localized
        /// version.
        /// </summary>
        private RandomVideoData GetRandomVideoFromSpecificChannel(DataContainer dataContainer, System.Random rand, int channelId) {
            // A negative index means the id matches no channel.
            int channelIndex = dataContainer.app.GetChannelIndexById(channelId);
            if (channelIndex < 0) {
                Debug.LogError("No channel found for id " + channelId);
                return null;
            }
            int randomVideoIndex = rand.Next(0, dataContainer.app.channels[channelIndex].videos.Count);

            // -1 means the chosen video has no version for the current localization.
            int randomVideoVersionIndex = dataContainer.app.channels[channelIndex].videos[randomVideoIndex].GetLocalizedVideoVersionIndex();
            if (randomVideoVersionIndex != -1) {
                return new RandomVideoData() {
                    channelId = dataContainer.app.channels[channelIndex].id,
                    videoId = dataContainer.app.channels[channelIndex].videos[randomVideoIndex].id,
                    videoVersionId = dataContainer.app.channels[channelIndex].videos[randomVideoIndex].video_versions[randomVideoVersionIndex].id
                };
            } else {
                Debug.LogError("No video version found for video with id " + dataContainer.app.channels[channelIndex].videos[randomVideoIndex].id);
                return null;
            }
        }

        /// <summary>
        /// Returns the day's selection as ids only. It builds a new selection when NewContentNeeded
        /// is true, and otherwise reads current.json. In the editor the file lives under the
        /// project's Data folder instead of persistentDataPath.
        /// </summary>
        private RandomDataContainer CheckContentAndUpdate(DataContainer dataContainer) {
            string filePath;
            filePath = Application.isEditor ? Application.dataPath + "/" + jsonPath + "/" + currentDataFilename : Application.persistentDataPath + "/" + jsonPath + "/" + currentDataFilename;
            RandomDataContainer container = new RandomDataContainer();
            if (NewContentNeeded()) {
                List<int> usedChannelIndices = new List<int>();
                // maxChannelIndex is inclusive, so Count 5 gives 4, matching the inclusive range
                // used in GetRandomVideoWithNoRepetition.
                int maxChannelIndex = dataContainer.app.channels.Count - 1;
                System.Random rand = new System.Random();
                VideoData[] catalogueVideos = null;
                // A curated catalogue bundled in Resources takes priority over random picks. With
                // no such asset, or no selection in it, every pick is random.
                var scaleEpisodeCatalogue = Resources.Load<TextAsset>(VideoSelectionScriptableObject.cctvFileName);
                if (scaleEpisodeCatalogue != null) {
                    var catalogueContainer = JsonUtility.FromJson<VideoSelectionJSONContainer>(scaleEpisodeCatalogue.text);
                    catalogueVideos = catalogueContainer.container.GetCurrentVideosSelection();
                }

                if (catalogueVideos != null) {
                    Debug.Log("TEST - videos loaded from catalogue");
                    int videoVersionId = -1;
                    String code = string.Empty;
                    int i = 0;
                    bool channelFound = false;
                    // Each catalogue entry adds exactly one item to videoData, either a match or a
                    // fallback that may be null. That keeps videoData[selectionIndex] on the item
                    // just added.
                    for (int selectionIndex = 0; selectionIndex < catalogueVideos.Length; selectionIndex++) {
                        i = 0;
                        for (; i < dataContainer.app.channels.Count; i++) {
                            // The channel code is the label text before its first underscore,
                            // compared without regard to case. Example: a label "ABC_12" is
                            // matched against a channel whose code is "abc".
                            code = catalogueVideos[selectionIndex].scaleEpisodeLabel.Split('_')[0];
                            if (code.Equals(dataContainer.app.channels[i].code, System.StringComparison.OrdinalIgnoreCase)) {
                                channelFound = true;
                                // -1 means the channel has no version for this exact label; the
                                // code after the inner loop handles that case.
                                videoVersionId = dataContainer.app.channels[i].GetVideoVersionIdByScaleEpisodeLabel(catalogueVideos[selectionIndex].scaleEpisodeLabel);
                                if (videoVersionId != -1) {
                                    container.info.videoData.Add(new RandomVideoData());
                                    container.info.videoData[selectionIndex].channelId = dataContainer.app.channels[i].id;
                                    container.info.videoData[selectionIndex].videoId = dataContainer.app.channels[i].GetVideoIdByVideoVersionId(videoVersionId);
                                    container.info.videoData[selectionIndex].videoVersionId = videoVersionId;

                                    usedChannelIndices.Add(i);
                                }
                                // The break leaves i on the matched channel. The fallback below
                                // relies on that index.
                                break;
                            }
                        }
                        // A catalogue entry that gave no version falls back to a random video. If
                        // its channel exists, the video comes from that same channel, using i left
                        // over from the break. Otherwise, or when that video has no localized version,
                        // it comes from any unused channel.
                        if (videoVersionId == -1) {
                            if (channelFound) {
                                container.info.videoData.Add(GetRandomVideoFromSpecificChannel(dataContainer, rand, dataContainer.app.channels[i].id)
                                    ?? GetRandomVideoWithNoRepetition(dataContainer, ref usedChannelIndices, maxChannelIndex, rand));
                                channelFound = false;
                            } else {
                                container.info.videoData.Add(GetRandomVideoWithNoRepetition(dataContainer, ref usedChannelIndices, maxChannelIndex, rand));
                            }
                        }
                        // These are reset per entry so one entry's result does not carry into the
                        // next.
                        videoVersionId = -1;
                        code = string.Empty;
                        channelFound = false;
                    }
                } else {
                    // With no catalogue, 4 videos from distinct channels. Fewer usable channels
                    // give fewer videos.
                    for (int count = 0; count < 4; ++count) {
                        // usedChannelIndices is shared across the four calls, so no channel
                        // repeats. Once all channels are used, the remaining calls add null.
                        container.info.videoData.Add(GetRandomVideoWithNoRepetition(dataContainer, ref usedChannelIndices, maxChannelIndex, rand));
                    }
                }
                // Picks that found no channel left are dropped.
                container.info.videoData.RemoveAll(video => video == null);
                // Every music entry is included, each with its first version, so each music needs
                // at least one version.
                for (int i = 0; i < dataContainer.app.musics.Count; ++i) {
                    container.info.musicData.Add(new RandomMusicData());
                    container.info.musicData[i].musicId = dataContainer.app.musics[i].id;
                    container.info.musicData[i].musicVersionId = dataContainer.app.musics[i].music_versions[0].id;
                }
                // JSON
                File.WriteAllText(filePath, JsonUtility.ToJson(container));
                // The timestamp is stored only after the file write succeeds. If writing throws,
                // the next run builds a new selection again.
                PlayerPrefs.SetString("CC_MiniAppVideo_Last_Content_Update", DateTime.Now.ToString());
            } else {
                // When no new content is needed and current.json is missing, the empty container
                // created above is returned.
                if (File.Exists(filePath)) {
                    Debug.Log("Loading local video");
                    container = JsonUtility.FromJson<RandomDataContainer>(File.ReadAllText(filePath));
                }
            }
            return container;
        }

        /// <summary>
        /// Main load sequence: saved list, connectivity check, manifest refresh or cache,
        /// selection, video list, then music. The optional delay runs before any of it.
        /// </summary>
        private IEnumerator DeserializeInOrderCR(float waitingTime = 0) {
            if (waitingTime > 0)
                yield return new WaitForSeconds(waitingTime);
            string filePath = WWWUtility.BuildUrl(jsonPath, savedDataFilename);
            if (File.Exists(filePath)) {
                m_tempContainer = JsonUtility.FromJson<MiniTVVideosDataContainer>(File.ReadAllText(filePath));
                // Saved data is applied before the network step, so saved videos appear even if
                // the later steps stop early.
                AssignLocalDataAndCallOnDeserialized(m_tempContainer);
            } else {
                Debug.Log("File not found: " + filePath, this.gameObject);
            }
            filePath = WWWUtility.BuildUrl(jsonPath, remoteDataFilename);
            CCTV.DataContainer dataContainer = null;
            // If online: Download new data, save locally, load from local
			yield return WWWUtility.GetIfIsOnline(false, () => {
                m_userHasInternet = true;
            });
            if (m_userHasInternet) {
                // NewContentNeeded is checked here and again in CheckContentAndUpdate. The
                // timestamp is only written there, so in one run both see the same answer, and a
                // manifest refresh and a new selection happen together.
                if (NewContentNeeded()) {
                    // On success the downloaded manifest replaces remote.json. On failure only an
                    // error is logged, and an older remote.json, if present, is used below.
                    yield return GetJsonData(JSON_URL, jsonDownloaded => {
                        File.WriteAllText(filePath, jsonDownloaded);
                    }, () => {
                        Debug.LogError("Unable to fetch manifest for update...");
                    });
                }
                if (File.Exists(filePath)) {
                    // Load existing manifest
                    dataContainer = JsonUtility.FromJson<CCTV.DataContainer>(File.ReadAllText(filePath));
                } else {
					// Online, but with neither a fresh nor a cached manifest, the sequence stops
					// after an error panel.
					PopupTools.OpenErrorPanel(string.Empty);
                    yield break;
                }
            } else {
                // If no internet: Load from local
                if (File.Exists(filePath)) {
                    dataContainer = JsonUtility.FromJson<CCTV.DataContainer>(File.ReadAllText(filePath));
                } else {
                    if (!PopupTools.IsNoInternetPanelOpen()) {
                        PopupTools.OpenNoInternetPanel();
                    }
                    // Offline with no cache: the sequence stops, and once connectivity returns the
                    // whole coroutine starts again from the top after a short delay.
                    StartCoroutine(WWWUtility.CheckInternetConnectivity(() => {
                        PopupTools.OpenWaitingMango(true);
                        StartCoroutine(DeserializeInOrderCR(0.1f));
                    }));
                    yield break;
                }
            }

            MiniTVVideosDataContainer loadedVideos = new MiniTVVideosDataContainer();
            MiniTVMusicDataContainer loadedMusics = new MiniTVMusicDataContainer();
            // The selection holds ids only; the loops below resolve them against the manifest into
            // full objects.
            RandomDataContainer randContainer = CheckContentAndUpdate(dataContainer);

            int randCount = randContainer.info.videoData.Count;
            loadedVideos.videos = new VideoSelector[randCount];
            for (int i = 0; i < randCount; ++i) {
                RandomVideoData vRandData = randContainer.info.videoData[i];
                // GetChannelById or GetVideoById returning null would throw here.
                loadedVideos.videos[i] = dataContainer.app.GetChannelById(vRandData.channelId).GetVideoById(vRandData.videoId);
            }
            // Subscribers are notified before m_remoteData is assigned. The field write skips the
            // RemoteData setter, so OnRemoteDataUpdated does not run here.
            OnRemoteDataDeserialized(loadedVideos);
            m_remoteData = loadedVideos;

            //Load music data
            randCount = randContainer.info.musicData.Count;
            loadedMusics.songs = new MusicData[randCount];            
            for (int i = 0; i < randCount; ++i) {
                // Each music id is resolved in the manifest, and the songs keep the selection's
                // order.
                loadedMusics.songs[i] = dataContainer.app.GetMusicById(randContainer.info.musicData[i].musicId);
            }
            // Assigning music also starts the song downloads.
            AssignMusicDataOnDeserialized(loadedMusics);
        }
        /// <summary>
        /// Expects the pref to hold entries joined by ';', each a channel id and a video id joined
        /// by '-'. Anything else throws from int.Parse. onFound is called once for each entry whose
        /// channel exists.
        /// </summary>
        private void ParseMediaSavedOnPrefs(DataContainer dataContainer, UnityAction<VideoSelector> onFound) {
            string rndCLS = PlayerPrefs.GetString("CC_MiniAppVideo_Last_Random_Video_And_Channel");
            string[] contVS = rndCLS.Split(';');
            {
                string[] chId_vId;
                for (int i = 0; i < contVS.Length; ++i) {
                    chId_vId = contVS[i].Split('-');
                    for (int c = 0; c < dataContainer.app.channels.Count; ++c) {
                        if (dataContainer.app.channels[c].id == int.Parse(chId_vId[0])) {
                            onFound(dataContainer.app.channels[c].GetVideoById(int.Parse(chId_vId[1])));
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts three independent loads for saved, remote and music JSON, each through its own
        /// coroutine, so their callbacks can arrive in any order. A missing file only logs.
        /// </summary>
        private void DeserializeAllInParallel(float waitingTime = 0.0f) {
            string filePath;
            filePath = Application.isEditor ? Application.dataPath + "/Data/saved.json" : Application.persistentDataPath + "/Data/saved.json";
            if (File.Exists(filePath)) {
                MiniTVManager.Deserializer.GetDataFromJson(
                    filePath,
                    AssignLocalDataAndCallOnDeserialized,
                    waitingTime
                );
            } else {
                Debug.Log("File not found: " + filePath, this.gameObject);
            }
            filePath = Application.isEditor ? Application.dataPath + "/Data/remote.json" : Application.persistentDataPath + "/Data/remote.json";
            if (File.Exists(filePath)) {
                MiniTVManager.Deserializer.GetDataFromJson(
                    filePath,
                    AssignRemoteDataAndCallOnDeserialized,
                    waitingTime
                );
            } else {
                Debug.Log("File not found: " + filePath, this.gameObject);
            }
            filePath = Application.isEditor ? Application.dataPath + "/Data/music.json" : Application.persistentDataPath + "/Data/music.json";
            if (File.Exists(filePath)) {
                MiniTVManager.Deserializer.GetMusicDataFromJson(
                    filePath,
                    AssignMusicDataOnDeserialized,
                    waitingTime
                );
            } else {
                Debug.Log("File not found: " + filePath, this.gameObject);
            }
        }

        private void AssignRemoteDataAndCallOnDeserialized(MiniTVVideosDataContainer data) {
            // Routes through InvokeOnDeserialized so the one-shot remote handler fires and is
            // cleared, then pushes the list to the VideoController.
            InvokeOnDeserialized(data, true, ref m_remoteData);
            OnRemoteDataUpdated();
        }
        private void AssignLocalDataAndCallOnDeserialized(MiniTVVideosDataContainer data) {
            InvokeOnDeserialized(data, false, ref m_savedData);
            OnSavedDataUpdated();
        }
        /// <summary>
        /// The song list is given to the MusicSelector before any file exists; downloaded files are
        /// attached later through OnSongDownloaded.
        /// </summary>
        private void AssignMusicDataOnDeserialized(MiniTVMusicDataContainer data) {
            m_musicData = data;
            MiniTVManager.MusicSelector.SetSongs(data.songs);
            StartCoroutine(DownloadAndAssignMusicFiles());
        }
        /// <summary>
        /// Downloads one song version at a time, in order. m_currentDownloadingSongIndex holds the
        /// index of the song being downloaded.
        /// </summary>
        private IEnumerator DownloadAndAssignMusicFiles() {
            // Every version is saved with the "mp3" extension under the song's code as its file
            // name.
            string extension = "mp3";
            float currentDownloadProgress = 0.0f;
            for (int i = 0; i < m_musicData.songs.Length; ++i) {
                for (int j = 0; j < m_musicData.songs[i].music_versions.Length; ++j) {
                    // Disabled songs are skipped.
                    if (!m_musicData.songs[i].enabled) continue;
                    m_currentDownloadingSongIndex = i;
                    string filename = m_musicData.songs[i].code;

                    ConsoleProDebug.LogToFilter("Add language versions", "NotImplemented");
                    string url = m_musicData.songs[i].music_versions[j].original_public_url;
                    
                    IEnumerator fileDownload = WWWUtility.RequestFileAndDownloadIfNotInLocalCR(url,
                                        filename,
                                        "CCTV",
                                        extension,
                                        false,
                                        OnSongDownloaded, (float downloadProgress) => {
                                            currentDownloadProgress = downloadProgress;
                                        }, 
                                        OnSongDownloadFailed,
                                        false
                                    );
                    // Registered with DataManager and then awaited here, so only one download runs
                    // at a time and m_currentDownloadingSongIndex stays on its song.
                    DataManager.Instance.AddActiveCoroutine(fileDownload);
                    yield return fileDownload;
                    currentDownloadProgress = 0.0f;
                }
            }
        }

        private void OnSongDownloadFailed() {
            Debug.LogError("Song could not be downloaded");
        }

        private void OnSongDownloaded(string localPath, UnityWebRequest www) {
            MiniTVManager.MusicSelector.AddSongElement(
                Application.isEditor ? "file://" + localPath : localPath,
                m_currentDownloadingSongIndex
            );
        }

        /// <summary>
        /// Both update methods do nothing while MiniTVManager has no VideoController.
        /// </summary>
        private void OnSavedDataUpdated() {
            if (MiniTVManager.VideoController != null) {
                MiniTVManager.VideoController.SetSavedVideoSelectors(m_savedData);
            }
        }
        private void OnRemoteDataUpdated() {
            if (MiniTVManager.VideoController != null) {
                MiniTVManager.VideoController.SetRemoteVideoSelectors(m_remoteData);
            }
        }

        /// <summary>
        /// Handlers are one-shot: each is invoked at most once and then set to null, so later loads
        /// reach only handlers registered again.
        /// </summary>
        private void InvokeOnDeserialized(MiniTVVideosDataContainer data, bool isRemoteData, ref MiniTVVideosDataContainer assignToThisData) {
            if (assignToThisData != null) {
                assignToThisData = data;
            }
            if (isRemoteData) {
                if (OnRemoteDataDeserialized != null)
                    OnRemoteDataDeserialized(data);
                OnRemoteDataDeserialized = null;
            } else {
                if (OnSavedDataDeserialized != null)
                    OnSavedDataDeserialized(data);
                OnSavedDataDeserialized = null;
            }
        }

        /// <summary>
        /// Order matters: the controller returns the new index, the UI entry is placed at that
        /// index, and saved.json is written from the controller's list.
        /// </summary>
        public void AddVideoToSavedData(VideoSelector videoSelector) {
            if (videoSelector != null) {
                var newIndex = MiniTVManager.VideoController.AddSavedVideo(videoSelector);
                Debug.Log("BUG - saved video added to index : " + newIndex);
                MiniTVManager.MenusController.AddUIVideoToDownloaded(videoSelector, newIndex);
                SerializeSavedDataToJson();
            }
        }

        /// <summary>
        /// Returns false when the index gives no remote video or a saved video already has the same
        /// id. The duplicate check is skipped while m_savedData is null.
        /// </summary>
        public bool AddVideoWithIndexToSavedData(int index) {
            VideoSelector videoSelector = MiniTVManager.VideoController.GetRemoteVideoWithIndex(index);
            if (videoSelector != null) {
                if (m_savedData != null)
                    for (int i = 0; i < m_savedData.videos.Length; ++i) {
                        if (m_savedData.videos[i].id == videoSelector.id)
                            return false;
                    }
                AddVideoToSavedData(videoSelector);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns -2 for an empty saved list, 0 after removing the first video with the id, and -1
        /// when none matches. Only m_savedData changes; saved.json and the VideoController are left
        /// as they are.
        /// </summary>
        public int DeleteVideoFromSavedDataById(int id) {
            List<VideoSelector> listSavedData = new List<VideoSelector>(m_savedData.videos);
            int savedNumber = listSavedData.Count;
            if (savedNumber == 0) {
                return -2;
            }
            for (int i = 0; i < savedNumber; ++i) {
                if (listSavedData[i].id == id) {
                    listSavedData.RemoveAt(i);
                    m_savedData.videos = listSavedData.ToArray();
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the raw response text to onSuccess; network and HTTP errors both go to the
        /// optional onError.
        /// </summary>
        private IEnumerator GetJsonData(string url, UnityAction<string> onSuccess, UnityAction onError = null) {
            Debug.Log("Downloading manifest...");
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();

            // These flags cover both failed connections and error status codes, so onSuccess never
            // receives an error page.
            if (www.isNetworkError || www.isHttpError) {
                onError?.Invoke();
            } else {
                onSuccess(www.downloadHandler.text);
            }
        }

        private IEnumerator GetJsonDataCR(string url, UnityAction<MiniTVVideosDataContainer> onLoaded, float waitingTime = 0.0f) {
            if(waitingTime > 0)
				yield return new WaitForSeconds(waitingTime);
			// Unlike GetJsonData, this uses WWW, parses the result into a video container, and on
			// failure logs the URL and response headers instead of calling back.
			using (WWW www = new WWW(url)) {
                yield return www;
                if (string.IsNullOrEmpty(www.error)) {
                    m_text = www.text;
                    m_tempContainer = JsonUtility.FromJson<MiniTVVideosDataContainer>(m_text);

                    onLoaded?.Invoke(m_tempContainer);

                    // Cleared after the callback so the shared field does not keep this container.
                    m_tempContainer = null;
                } else {
                    Debug.LogError("error while retrieving url: " + url + " - Message: " + www.error);
                    Debug.LogError("url used : " + www.url);
                    foreach(var item in www.responseHeaders) {
                        Debug.LogError(item.Key + " = " + item.Value);
                    }
                }
                www.Dispose();
            }
        }

        private IEnumerator GetMusicDataCR(string url, UnityAction<MiniTVMusicDataContainer> onLoaded, float waitingTime = 0.0f) {
            if (waitingTime > 0)
                yield return new WaitForSeconds(waitingTime);

			// Same flow as GetJsonDataCR for a music container; on failure only the message is
			// logged and onLoaded is not called.
			using (WWW www = new WWW(url)) {
                yield return www;
                if (string.IsNullOrEmpty(www.error)) {
                    m_text = www.text;
                    MiniTVMusicDataContainer musicData = JsonUtility.FromJson<MiniTVMusicDataContainer>(m_text);

                    onLoaded?.Invoke(musicData);

                    musicData = null;
                } else {
                    Debug.LogError("error while retrieving url: " + url + " - Message: " + www.error);
                }
                www.Dispose();
            }
        }
    }
}
