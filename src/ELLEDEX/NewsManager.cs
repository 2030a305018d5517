/*
 * Loads the news feed, keeps the in-range entries in NewsList, builds their rows in the news panel
 * and tracks which entries the player has already read. DownloadRemoteJson fetches the feed JSON,
 * or an editor-only local copy, and falls back to the copy cached in the persistent data folder if
 * that request fails. OnJsonDeserialized may first download and import a localization TSV before
 * OnJsonRead runs. OnJsonRead filters the list, lets NewsUIController build the panel, loads the
 * read ids, then caches thumbnails and re-saves the feed so the local fallback has data next time.
 * Checked, FailedRemote and NewsList are polled by NewsUIController, which calls
 * InstantiateNewsUIElements to create the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using Polyglot;
using ELLEDEX.Functions;
using DG.Tweening;

namespace ELLEDEX
{
    public class NewsManager : Singleton<NewsManager>
    {
        //edit these
        public const string kNewsJsonContainerLink = "https://cdn.gamestudio.example/car-city-world-bundles-v2/news_v2.json";
        public const string kNewsImagesPathLink = "https://cdn.gamestudio.example/car-city-world-bundles-v2/News-Thumbnails/";

        //Class strings
        public const string kLocalJsonPath = "News/";
        /// <summary>
        /// Name of the cached feed inside kLocalJsonPath; the editor-local copy uses the same name
        /// at the root of the persistent data folder.
        /// </summary>
        public const string kJsonFileName = "news_v2.json";
        /// <summary>
        /// Plain text file of read unique ids joined by commas, written as ASCII by
        /// SerializeReadNews.
        /// </summary>
        public const string kIdsFileName = "news.data";
        public const string kNewsDefaultIconFromResources = "Textures/UI/news/news_default_icon";
        public const string kLocalNewsIconName = "news_icon";
        /// <summary>
        /// A remote localization TSV is copied to this name under kLocalJsonPath, and a load from
        /// the local cache reads it back from there.
        /// </summary>
        public const string kLocalizationLocalFilename = "news_localization.data";

        [Header("Params & Refs")]
        public NewsUIController newsUI = null;
        /// <summary>
        /// Both addresses are passed to Resources.Load in InstantiateNewsUIElements, so they are
        /// Resources paths.
        /// </summary>
        public string longNewsUIAddress;
        public string twoNewsUIAddress;

        [Header("Editing Tools")]
        public bool useEditorLocalNews = false;

        [Header("Read Only")]
        public List<NewsElement> NewsList = new List<NewsElement>();

        public MediaPlayerCtrl CurrentThumbnailVideoPlaying = null;
        public NewsUIElement CurrentThumbnailPlayingVideoNewsUIElement = null;

        /// <summary>
        /// Set once a load attempt has finished, whether it produced news or not; NewsUIController
        /// uses it to choose between the waiting animation and building rows.
        /// </summary>
        public bool Checked = false;
        /// <summary>
        /// Stays true after a remote failure even if the local fallback then succeeds; only
        /// DownloadRemoteJson clears it.
        /// </summary>
        private bool m_failedRemote = false;
        public bool FailedRemote { get { return m_failedRemote; } }
        public bool NewNewsChecked = false;
        public bool HasNewNews = false;
        private GameObject m_longNewsAddressableAsset = null;
        private GameObject m_twoNewsAddressableAsset = null;
        private bool m_longNewsLoaded = false;
        private bool m_twoNewsLoaded = false;

        public string IconNameWithoutExtension { get; private set; }

        private List<GameObject> m_loadedNewsGO = new List<GameObject>();

        /// <summary>
        /// Null until the ids file has been read or SetNewsAsRead has saved one.
        /// </summary>
        private string[] m_readIds = null;

        private string m_localizationFileLink = null;

        public bool newsInitialized = false;

        public static UnityAction OnNewNewsChecked;
        public static UnityAction OnNewsInitialized;

        /// <summary>
        /// The UI is looked up first among ForParentsTools children, inactive ones included, then
        /// anywhere in the scene; it must be set before DownloadRemoteJson, which calls newsUI
        /// straight away.
        /// </summary>
        private void Start()
        {
            newsInitialized = false;
            NewsList.Clear();
            if (newsUI == null)
            {
                newsUI = UIManager.ForParentsTools.gameObject.GetComponentInChildren<NewsUIController>(includeInactive: true);

                if (newsUI == null)
                {
                    newsUI = GameObject.FindObjectOfType<NewsUIController>();
                }
            }

            DownloadRemoteJson();

            ConsoleProDebug.LogToFilter("Add DeleteNewsLocalDataAndRedownload when changing language from game settings panel", LogFilters.NotImplemented);
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Reports new news when any entry's uniqueId is missing from the read ids, or when no read
        /// ids are loaded. Example: entries 3 and 7 with read ids "3" finds 7 missing and returns
        /// true. Each call stores the result in HasNewNews and raises OnNewNewsChecked.
        /// </summary>
        public bool CheckIfHasNewNews()
        {
            bool hasNewNews = false;
            bool carryOn = true;

            if (NewsList == null)
            {
                carryOn = false;
                hasNewNews = false;
            }
            else if ((m_readIds == null || m_readIds.Length <= 0))
            {
                carryOn = false;
                hasNewNews = true;
            }

            if (carryOn)
            {
                hasNewNews = false;
                int count = NewsList.Count;
                for (int i = 0; i < count; i++)
                {
                    bool idWasNotFoundInReadIds = true;
                    for (int j = 0; j < m_readIds.Length; j++)
                    {
                        if (NewsList[i].uniqueId.ToString() == m_readIds[j])
                        {
                            idWasNotFoundInReadIds = false;
                            break;
                        }
                    }
                    if (idWasNotFoundInReadIds)
                    {
                        hasNewNews = true;
                        break;
                    }
                }
            }
            NewNewsChecked = true;
            HasNewNews = hasNewNews;
            if (OnNewNewsChecked != null)
            {
                OnNewNewsChecked();
            }
            return hasNewNews;
        }

        /// <summary>
        /// Does nothing unless the last check found new news. Otherwise it builds the new id list,
        /// saves it, and checks again, which now finds every current entry read. Example: read ids
        /// "3" and entries 3 and 7 give "3,7".
        /// </summary>
        public void SetNewsAsRead()
        {
            if (!NewNewsChecked || !HasNewNews)
            {
                return;
            }
            int count = NewsList.Count;
            string idsText = string.Empty;
            // Old ids are kept first, so entries no longer in the list stay marked as read.
            if (m_readIds != null)
            {
                for (int i = 0; i < m_readIds.Length; i++)
                {
                    idsText += m_readIds[i] + ",";
                }
                for (int i = 0; i < count; i++)
                {
                    bool idAlreadyRead = m_readIds.Contains(NewsList[i].uniqueId.ToString());
                    if (!idAlreadyRead)
                    {
                        idsText += NewsList[i].uniqueId.ToString() + ",";
                    }
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    idsText += NewsList[i].uniqueId + ",";
                }
            }
            // Each id was added with a trailing comma; trimming the last one keeps Split from
            // producing an empty id.
            idsText = idsText.TrimEnd(',');
            SerializeReadNews(idsText);
            CheckIfHasNewNews();
        }

        /// <summary>
        /// Records which thumbnail player and row are playing, so
        /// UnloadVideoIfCurrentMediaPlayerIsNotNewMediaPlayer can stop them later.
        /// </summary>
        public void AssignMediaPlayerANdUIElement(MediaPlayerCtrl mediaPlayer, NewsUIElement uiElement)
        {
            CurrentThumbnailVideoPlaying = mediaPlayer;
            CurrentThumbnailPlayingVideoNewsUIElement = uiElement;
        }

        /// <summary>
        /// When another player is about to play, the previous one is stopped and unloaded, and its
        /// row gets its thumbnail image back.
        /// </summary>
        public void UnloadVideoIfCurrentMediaPlayerIsNotNewMediaPlayer(MediaPlayerCtrl newMediaPlayer)
        {
            if (CurrentThumbnailVideoPlaying != null && CurrentThumbnailVideoPlaying != newMediaPlayer)
            {
                CurrentThumbnailVideoPlaying.Stop();
                CurrentThumbnailVideoPlaying.UnLoad();

                //Revert to thumbnail image
                if (CurrentThumbnailPlayingVideoNewsUIElement != null)
                {
                    CurrentThumbnailPlayingVideoNewsUIElement.DownloadAndAssignTexture();
                }
            }
        }

        /// <summary>
        /// Deleting the whole folder also removes the cached feed, the localization copy and the
        /// read ids file, so every entry counts as new after the reload.
        /// </summary>
        private void DeleteNewsLocalDataAndRedownload()
        {
            //Delete folder
            ConsoleProDebug.LogToFilter("Changed localization deleting local data", LogFilters.Localization);
            string newsLocalDataPath = Constants.LocalUrls.PersistentDataPath + kLocalJsonPath;
            if (Directory.Exists(newsLocalDataPath))
            {
                Directory.Delete(newsLocalDataPath, true);
            }

            //Redownload
            DownloadRemoteJson();
        }

        /// <summary>
        /// Outside the editor the editor-local flag is forced off, so builds always request the
        /// remote feed first.
        /// </summary>
        public void DownloadRemoteJson()
        {
            //Reset
            m_failedRemote = false;
            Checked = false;
            newsUI.TweenWaitingMango();

            //Normal download
            if (!Application.isEditor)
            {
                useEditorLocalNews = false;
            }

            if (useEditorLocalNews)
            {
                WWWUtility.DownloadTextAsync(WWWUtility.GetLocalPersistenFilePath(kJsonFileName), OnRemoteJsonDeserialized, OnRemoteJsonFailed);
            }
            else
            {
                WWWUtility.DownloadTextAsync(kNewsJsonContainerLink, OnRemoteJsonDeserialized, OnRemoteJsonFailed);
            }
        }

        /// <summary>
        /// The remote feed could not be downloaded; the cached copy is tried next.
        /// </summary>
        private void OnRemoteJsonFailed()
        {
            m_failedRemote = true;
            DownloadLocalJson();
        }

        private void DownloadLocalJson()
        {
            // If the cached copy is also missing, OnLocalNotFound ends the load with whatever
            // NewsList already holds.
            WWWUtility.DownloadTextAsync(WWWUtility.GetLocalPersistenFilePath(kLocalJsonPath + kJsonFileName), OnLocalJsonDeserialized, OnLocalNotFound);
        }

        private void OnLocalJsonDeserialized(string text)
        {
            OnJsonDeserialized(text, true);
        }

        private void OnRemoteJsonDeserialized(string text)
        {
            OnJsonDeserialized(text, false);
        }

        /// <summary>
        /// Shared by both sources. The remote feed supplies its own localization link; a local load
        /// uses the TSV cached earlier. With no link, or when the JSON does not parse, it goes
        /// straight to OnJsonRead.
        /// </summary>
        private void OnJsonDeserialized(string text, bool isLocal)
        {
            NewsContainer newsContainer = JsonUtility.FromJson<NewsContainer>(text);

            if (newsContainer != null)
            {
                NewsList = newsContainer.NewsList;

                string localLocalizationUrl = Constants.LocalUrls.PersistentDataPath + kLocalJsonPath + kLocalizationLocalFilename;

                if (!isLocal)
                {
                    m_localizationFileLink = newsContainer.localizationFileLink;
                }
                else
                {
                    m_localizationFileLink = localLocalizationUrl;
                }

                //Apply downloaded localization
                if (!string.IsNullOrEmpty(m_localizationFileLink))
                {
                    // The cached file path is turned into a local file URL for the download
                    // helper; a remote link is used as it is.
                    string fullPath = isLocal ? WWWUtility.GetLocalFilePath(m_localizationFileLink) : m_localizationFileLink;
                    // The list is read once the texts are imported, so the panel's rows and the
                    // thumbnail keys get the new translations.
                    WWWUtility.DownloadTextAsync(fullPath, (result) =>
                    {
                        LocalizationImporter.ImportTextFile(result, LocalizationAssetFormat.TSV);
                        Checked = true;
                        OnJsonRead();
                        //Save
                        if (!isLocal)
                        {
                            // Caching the remote TSV is what lets a later local fallback load the
                            // same translations.
                            File.WriteAllText(localLocalizationUrl, result);
                        }
                        if (!isLocal)
                        {
                            ConsoleProDebug.LogToFilter("Localization file saved in: " + localLocalizationUrl, LogFilters.Player);
                        }
                    }, () => { Checked = true; OnJsonRead(); });
                    // Returning here makes the callback the only place that finishes this load, so
                    // OnJsonRead runs once.
                    return;
                }
            }
            else
            {
                // A null result leaves NewsList as it was.
                ConsoleProDebug.LogToFilter("Json Could not be deserialized/found", LogFilters.Player);
            }
            Checked = true;
            OnJsonRead();
        }

        private void OnLocalNotFound()
        {
            Checked = true;
            OnJsonRead();
        }

        /// <summary>
        /// Entries out of range are removed first, so the panel, the icon name, the thumbnail cache
        /// and the saved feed only see the remaining ones. The panel is built only if it is active;
        /// otherwise its OnEnable builds it later. Read ids load asynchronously, so the new-news
        /// check runs after this method returns.
        /// </summary>
        private void OnJsonRead()
        {
            ConsoleProDebug.LogToFilter("Removing out of range news", LogFilters.Player);
            RemoveOutOfRangeNews();

            newsUI.StopTweenWaitingMango();
            if (newsUI.gameObject.activeInHierarchy)
            {
                newsUI.InitNewsUIPanel();
            }

            DeserializeReadIdsJson();

            if (NewsList != null && NewsList.Count > 0)
            {
                // The icon name is taken from the first remaining entry.
                IconNameWithoutExtension = NewsList[0].info.iconNameWithoutExtension;
            }

            if (OnNewsInitialized != null)
            {
                OnNewsInitialized();
            }

            newsInitialized = true;
            StartCoroutine(SerializeToJsonAndSaveToDataFolderCR());
        }

        /// <summary>
        /// Walks backwards so RemoveAt never shifts an entry that has not been checked yet.
        /// </summary>
        private void RemoveOutOfRangeNews()
        {
            int count = NewsList.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (!NewsList[i].IsInRange())
                {
                    NewsList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Downloads the thumbnail of each entry whose thumbnailKey exists in the loaded
        /// localization, one at a time, then writes the feed cache. The remote file name is the
        /// localized value of the key plus ".png", so each language can point at its own image; the
        /// local copy is named "th_" plus the uniqueId.
        /// </summary>
        private IEnumerator SerializeToJsonAndSaveToDataFolderCR()
        {
            ConsoleProDebug.LogToFilter("Started serializing data to local!", LogFilters.Player);
            int count = NewsList.Count;
            for (int i = 0; i < count; i++)
            {
                if (NewsList[i] != null && Localization.KeyExist(NewsList[i].info.thumbnailKey))
                {
                    //Download and assign images from remote to local
                    int index = i;
                    string extension = "png";
                    string localPath = kLocalJsonPath;
                    string localFilename = "th_" + NewsList[index].uniqueId.ToString();
                    string remoteUrl = kNewsImagesPathLink + Localization.Get(NewsList[index].info.thumbnailKey) + ".png";

                    // Waits for each file before the next one, so thumbnails are fetched one after
                    // another.
                    yield return WWWUtility.RequestFileAndDownloadIfNotInLocalCR(remoteUrl, localFilename, localPath, extension);
                }
            }

            // The cache is written only after every thumbnail request has finished.
            SerializeToJsonAndSaveToLocal(new NewsContainer() { NewsList = NewsList, localizationFileLink = Constants.LocalUrls.PersistentDataPath + kLocalJsonPath + kLocalizationLocalFilename }, false);
        }

        /// <summary>
        /// An empty list is not written, and m_readIds keeps its old value.
        /// </summary>
        private void SerializeReadNews(string idsText)
        {
            //Save read ids
            if (!string.IsNullOrEmpty(idsText))
            {
                //Save new read ids json file
                string idsFullPath = Constants.LocalUrls.PersistentDataPath + kLocalJsonPath + kIdsFileName;
                File.WriteAllText(idsFullPath, idsText, Encoding.ASCII);
                ConsoleProDebug.LogToFilter("Read news file saved in path: " + idsFullPath, LogFilters.Player);
                // The in-memory ids are updated to match the file without reading it again.
                m_readIds = idsText.Split(',');
            }
            else
            {
                ConsoleProDebug.LogToFilter("EXCEPTION! Read news file is empty, not saved.", LogFilters.Player);
            }
        }

        /// <summary>
        /// Both the success and the failure callback run CheckIfHasNewNews, so the check happens
        /// even when no ids file exists yet.
        /// </summary>
        private void DeserializeReadIdsJson()
        {
            string localPath = WWWUtility.GetLocalPersistenFilePath(kLocalJsonPath + kIdsFileName);
            WWWUtility.DownloadTextAsync(localPath, OnIdsDeserialized, OnIdsDeserializationFailed, this);
        }

        private void OnIdsDeserialized(string text)
        {
            // Example: a file holding "3,7" gives the ids "3" and "7".
            m_readIds = text.Split(',');
            CheckIfHasNewNews();
        }

        private void OnIdsDeserializationFailed()
        {
            CheckIfHasNewNews();
        }

        /// <summary>
        /// Static, so it can also write editor JSON: with isEditorJson the file goes to the root of
        /// the persistent data folder, where the editor-local load reads it, otherwise into
        /// kLocalJsonPath. The folder is created if needed. Returns the full path, or an empty
        /// string when serialization yields nothing.
        /// </summary>
        public static string SerializeToJsonAndSaveToLocal(NewsContainer newsContainer, bool isEditorJson)
        {
            ConsoleProDebug.LogToFilter("Transforming to json string format", LogFilters.Player);
            string result = JsonUtility.ToJson(newsContainer);

            if (!string.IsNullOrEmpty(result))
            {
                ConsoleProDebug.LogToFilter("Success", LogFilters.Player);

                //Get path string
                string path = isEditorJson ? Constants.LocalUrls.PersistentDataPath : Constants.LocalUrls.PersistentDataPath + kLocalJsonPath;

                //Check if directory exits
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                //Add file name
                path += kJsonFileName;

                //Write file
                File.WriteAllText(path, result, Encoding.ASCII);

                ConsoleProDebug.LogToFilter("Json saved to path: " + path, LogFilters.Player);
                return path;
            }
            else
            {
                Debug.LogError("no json created, class is empty!");
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefabs are loaded once and reused. Earlier rows are destroyed, then entries are laid
        /// out in list order: longPanel entries get a full-width row, others share two-slot
        /// containers. A container stays open across long rows, so types two, long, two give a
        /// container holding the first and third entries, then the long row.
        /// </summary>
        public void InstantiateNewsUIElements()
        {
            if (m_longNewsAddressableAsset == null)
            {
                m_longNewsAddressableAsset = Resources.Load<GameObject>(longNewsUIAddress);
            }
            if (m_twoNewsAddressableAsset == null)
            {
                m_twoNewsAddressableAsset = Resources.Load<GameObject>(twoNewsUIAddress);
            }

            if (m_longNewsAddressableAsset == null || m_twoNewsAddressableAsset == null)
            {
                Debug.LogError("COULD NOT FIND RESOURCES");
                return;
            }

            int count = m_loadedNewsGO.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                Destroy(m_loadedNewsGO[i]);
            }
            m_loadedNewsGO.Clear();

            // Destroy cannot be used outside play mode, so any children in the panel are removed
            // immediately instead.
            if (!Application.isPlaying)
            {
                count = newsUI.newsParent.childCount;
                for (int i = count - 1; i >= 0; i--)
                {
                    DestroyImmediate(newsUI.newsParent.GetChild(i).gameObject);
                }
            }

            count = NewsList.Count;
            NewsUITwoElementsContainer twoElementsUIContainer = null;
            NewsUIElement longNewsUI = null;
            // Only the first entry with a video trailer key is flagged isFirstElement;
            // AddNewsUIElement uses that flag to choose the row whose video plays.
            bool setPlayingElement = false;

            ConsoleProDebug.LogToFilter("Instantiating UI News Elements. Count: " + count, LogFilters.Player);
            for (int i = 0; i < count; i++)
            {
                if (NewsList[i].info.panelType == NewsElement.NewsPanelType.longPanel)
                {
                    //Instantiate long one
                    GameObject go = Instantiate(m_longNewsAddressableAsset, newsUI.newsParent);
                    go.name = NewsList[i].code;
                    longNewsUI = go.GetComponent<NewsUIElement>();
                    if (longNewsUI != null)
                    {
                        if (!setPlayingElement && !string.IsNullOrEmpty(NewsList[i].info.videoTrailerKey))
                        {
                            setPlayingElement = true;
                            longNewsUI.isFirstElement = true;
                        }
                        longNewsUI.Init(NewsList[i]);
                        newsUI.AddNewsUIElement(longNewsUI);
                        m_loadedNewsGO.Add(go);
                    }
                    else
                    {
                        Debug.LogError("please assign an addressable with a NewsUIElement component!");
                        Destroy(go);
                    }
                    continue;
                }

                // An open container exists, so this entry fills its second slot instead of
                // creating a new row.
                if (twoElementsUIContainer != null)
                {
                    //Instantiate second element
                    twoElementsUIContainer.secondElement.gameObject.SetActive(true);
                    twoElementsUIContainer.gameObject.name += "_" + NewsList[i].code;

                    //Add news ui element
                    if (!setPlayingElement && !string.IsNullOrEmpty(NewsList[i].info.videoTrailerKey))
                    {
                        setPlayingElement = true;
                        twoElementsUIContainer.secondElement.isFirstElement = true;
                    }
                    twoElementsUIContainer.secondElement.Init(NewsList[i]);
                    newsUI.AddNewsUIElement(twoElementsUIContainer.secondElement);

                    //Set container to null
                    twoElementsUIContainer = null;
                    continue;
                }

                //Instantiate two elements container
                GameObject goDuo = Instantiate(m_twoNewsAddressableAsset, newsUI.newsParent);
                goDuo.name = "two_elements_" + NewsList[i].code;
                twoElementsUIContainer = goDuo.GetComponent<NewsUITwoElementsContainer>();
                if (twoElementsUIContainer != null)
                {

                    //Instantiate first element
                    twoElementsUIContainer.firstElement.gameObject.SetActive(true);
                    // The second slot stays hidden until a partner entry arrives; with an odd
                    // count the last container shows one entry.
                    twoElementsUIContainer.secondElement.gameObject.SetActive(false);

                    //Add news ui element
                    if (!setPlayingElement && !string.IsNullOrEmpty(NewsList[i].info.videoTrailerKey))
                    {
                        setPlayingElement = true;
                        twoElementsUIContainer.firstElement.isFirstElement = true;
                    }
                    twoElementsUIContainer.firstElement.Init(NewsList[i]);
                    newsUI.AddNewsUIElement(twoElementsUIContainer.firstElement);
                    // Only the container is tracked, so destroying it on the next rebuild removes
                    // both of its entries.
                    m_loadedNewsGO.Add(goDuo);
                }
                else
                {
                    Debug.LogError("please assign an addressable with a NewsUITwoElementsContainer component!");
                    Destroy(goDuo);
                }
            }
        }

        /// <summary>
        /// The JSON shape shared by the remote feed and the local cache.
        /// </summary>
        [Serializable]
        public class NewsContainer
        {
            public string localizationFileLink = "https://cdn.gamestudio.example/car-city-world-bundles-v2/news_localization.tsv";
            public List<NewsElement> NewsList = new List<NewsElement>();
        }
    }
}
