using System.IO;
using System.Collections;
using UnityEngine;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace ELLEDEX.Functions
{
    public static class WWWUtility
    {
        /// <summary>
        /// The root is the project's data folder in the editor and persistentDataPath elsewhere.
        /// The folder is created before the file name is appended, so path "cache" with fileName
        /// "a.png" gives root + "/cache/a.png".
        /// </summary>
        public static string BuildUrl(string path, string fileName)
        {
            StringBuilder urlBuilder = new StringBuilder();
            urlBuilder.Append((Application.isEditor) ? Application.dataPath + "/" + path : Application.persistentDataPath + "/" + path);
            CreateOrGetLocalDataPath(urlBuilder.ToString());
            urlBuilder.Append("/").Append(fileName);
            return urlBuilder.ToString();
        }

        public static string CreateOrGetLocalDataPath(string folderName = "", bool useSlash = true)
        {
            // A trailing slash is added only for a non-empty name, so "cache" becomes "cache/" and
            // a file name can be appended directly. The folder is created if it is missing.
            string personalizedFolderName = folderName + ((string.IsNullOrEmpty(folderName)) ? string.Empty : "/");
            if (!Directory.Exists(personalizedFolderName))
            {
                Directory.CreateDirectory(personalizedFolderName);
            }
            return personalizedFolderName;
        }

        /// <summary>
        /// Reports downloadProgress to onDownload every 0.1 seconds until the request is done or
        /// the coroutine is stopped.
        /// </summary>
        static IEnumerator ShowProgress(UnityWebRequest www, UnityAction<float> onDownload = null)
        {
            WaitForSeconds wfs = new WaitForSeconds(0.1f);
            while (www != null && !www.isDone)
            {
                onDownload(www.downloadProgress);
                yield return wfs;
            }
            Debug.Log("Done");
        }

        /// <summary>
        /// Set while a CheckInternetConnectivity loop is running. A second call made meanwhile
        /// exits at once without calling its onSuccess.
        /// </summary>
        static bool m_isCheckingInternetConnectivity = false;

        public static void RequestFileAndDownloadIfNotInLocal(string url, string filename, string folderName, string extension,
            bool wait = false, UnityAction<string, UnityWebRequest> onSucceed = null, UnityAction<float> onDownload = null,
            UnityAction onError = null, bool forceDownload = false)
        {
            // Fire-and-forget wrapper that runs the coroutine on GameManager; results arrive only
            // through the callbacks.
            GameManager.Instance.StartCoroutine(RequestFileAndDownloadIfNotInLocalCR(url, filename, folderName, extension, wait, onSucceed, onDownload, onError, forceDownload));
        }

        public static IEnumerator RequestFileAndDownloadIfNotInLocalCR(string url, string filename, string folderName, string extension,
                                                                       bool wait = false, UnityAction<string, UnityWebRequest> onSucceed = null, UnityAction<float> onDownload = null,
                                                                       UnityAction onError = null, bool forceDownload = false)
        {
            if (wait)
                yield return new WaitForSeconds(0.2f);
            // Spaces in the name become underscores. The folder is placed under
            // Constants.LocalUrls.PersistentDataPath unless it already contains that path. For
            // filename "my pic", folderName "thumbs" and extension "png", the file is that root +
            // "thumbs/my_pic.png".
            filename = filename.Replace(' ', '_');
            string path = folderName.Contains(Constants.LocalUrls.PersistentDataPath) ? CreateOrGetLocalDataPath(folderName, true) : CreateOrGetLocalDataPath(Constants.LocalUrls.PersistentDataPath + folderName, true);

            var filePath = path + filename + "." + extension;


            if (!forceDownload && File.Exists(filePath))
            {
                UnityWebRequest www = GetFromLocalUrl(filePath);
                // Extensions containing jpg, jpeg or png get a DownloadHandlerTexture, so the
                // callback can read a decoded texture from the request.
                if (extension.Contains("jpg") || extension.Contains("jpeg") || extension.Contains("png"))
                {
                    www.downloadHandler = new DownloadHandlerTexture();
                }

                yield return www.SendWebRequest();

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("ERROL: " + www.error);
                }

                if (onSucceed != null)
                    onSucceed.Invoke(filePath, www);

                // The request is disposed right after onSucceed returns, so callbacks must copy
                // any data they need synchronously.
                www.Dispose();
            }
            else
            {
                // An empty url, or the literal string "false", counts as no remote source and goes
                // to onError.
                if (!string.IsNullOrEmpty(url) && !url.Equals("false"))
                {
                    var www = UnityWebRequest.Get(url);
                    if (extension.Contains("jpg") || extension.Contains("jpeg") || extension.Contains("png"))
                    {
                        www.downloadHandler = new DownloadHandlerTexture();
                    }
                    IEnumerator showProgress = null;
                    // The progress coroutine is passed to DataManager.AddActiveCoroutine as well
                    // as started on DataManager.
                    if (onDownload != null)
                    {
                        showProgress = ShowProgress(www, onDownload);
                        DataManager.Instance.AddActiveCoroutine(showProgress);
                        DataManager.Instance.StartCoroutine(showProgress);
                    }
                    yield return www.SendWebRequest();
                    if (string.IsNullOrEmpty(www.error))
                    {
                        bool succeed = true;
                        // Images are decoded and then re-encoded before saving: PNG when the
                        // extension contains png, JPG otherwise. Other files are written as the
                        // raw downloaded bytes.
                        if (extension.Contains("jpg") || extension.Contains("jpeg") || extension.Contains("png"))
                        {
                            try
                            {
                                byte[] bytes;
                                if (extension.Contains("png"))
                                    bytes = ((DownloadHandlerTexture)www.downloadHandler).texture.EncodeToPNG();
                                else
                                    bytes = ((DownloadHandlerTexture)www.downloadHandler).texture.EncodeToJPG();

                                FileStream file = File.Create(filePath);
                                BinaryWriter binary = new BinaryWriter(file);
                                binary.Write(bytes);
                                file.Close();
                            }
                            catch (System.Exception e)
                            {
                                // On any encode or write failure, succeed becomes false and the
                                // error is logged to GAManager and the console. onError then runs
                                // and onSucceed is skipped.
                                succeed = false;
                                GAManager.LogException("File Request: Error transforming file to jpg. Url: " + url + ". Exception: " + e.Message);
                                Debug.LogError("File Request: Error transforming file to jpg. Url: " + url);
                                Debug.LogError("some error while getting file: " + e.Message);

                                if (onError != null)
                                    onError.Invoke();
                            }
                        }
                        else
                        {
                            try
                            {
                                File.WriteAllBytes(filePath, www.downloadHandler.data);
                            }
                            catch (System.Exception e)
                            {
                                succeed = false;
                                GAManager.LogException("File Request: Error writing file to disk. Url: " + url + ". Exception: " + e.Message);
                                Debug.LogError("File Request: Error writing file to disk. Url: " + url);
                                Debug.LogError("some error while getting file: " + e.Message);
                                if (onError != null)
                                    onError.Invoke();
                            }

                        }
                        // The progress poller is stopped here, once a response with no error has
                        // been handled and before onSucceed.
                        if (showProgress != null)
                            DataManager.Instance.StopCoroutine(showProgress);
                        if (succeed && onSucceed != null)
                            onSucceed.Invoke(filePath, www);

                    }
                    else
                    {
                        GAManager.LogException("File Request: Error downloading file from url: " + url + ". Exception: " + www.error);
                        Debug.LogError("File Request: Error downloading file from url: " + url);
                        Debug.LogError("some error while getting file: " + www.error);
                        if (onError != null)
                            onError.Invoke();
                    }
                    www.Dispose();
                }
                else
                {
                    // With neither a local copy nor a usable url, the failure is logged and
                    // reported through onError only.
                    GAManager.LogException("File Request: Trying to get file not in local nor remote: " + filePath);
                    Debug.Log("no local or remote found for " + filePath);
                    if (onError != null)
                        onError.Invoke();
                }
            }
        }

        public static UnityWebRequest GetFromLocalUrl(string url)
        {
            return UnityWebRequest.Get("file://" + url);
        }

        public static string GetLocalPersistenFilePath(string path)
        {
            return GetLocalFilePath(Constants.LocalUrls.PersistentDataPath + path);
        }

        public static string GetLocalFilePath(string url)
        {
            return "file://" + url;
        }

        public static WWW GetFromLocalUrlUsingWWW(string url)
        {
            return new WWW("file://" + url);
        }

        public static void DownloadTextureAsync(string uri, UnityAction<Texture2D> onTextureDownloaded, UnityAction onFailed, MonoBehaviour behaviourToCoroutine = null)
        {
            // Unity's implicit bool check treats a null or destroyed behaviour as false, and
            // ScenesManager then hosts the coroutine.
            if (behaviourToCoroutine)
            {
                behaviourToCoroutine.StartCoroutine(DownloadTextureCR(uri, onTextureDownloaded, onFailed));
            }
            else
            {
                ScenesManager.Instance.StartCoroutine(DownloadTextureCR(uri, onTextureDownloaded, onFailed));
            }
        }

        public static IEnumerator DownloadTextureCR(string uri, UnityAction<Texture2D> onTextureDownloaded, UnityAction onFailed = null, bool nonReadable = true)
        {
            // nonReadable defaults to true, so the texture's CPU-side pixel copy is not kept and
            // its pixels cannot be read back. The using block disposes the request after the
            // callback.
            using (var uwr = UnityWebRequestTexture.GetTexture(uri, nonReadable))
            {
                yield return uwr.SendWebRequest();

                // Network and HTTP errors both count as failure here, unlike GetIfIsOnline, which
                // only checks network errors.
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                    if (onFailed != null)
                        onFailed.Invoke();
                }
                else
                {
                    var texture = DownloadHandlerTexture.GetContent(uwr);
                    if (onTextureDownloaded != null)
                        onTextureDownloaded.Invoke(texture);
                }
            }
        }

        public static void DownloadTextAsync(string uri, UnityAction<string> onTextDownloaded, UnityAction onFailed, MonoBehaviour behaviourToCoroutine = null)
        {
            // Same hosting rule as DownloadTextureAsync, but the fallback host is GameManager.
            if (behaviourToCoroutine)
            {
                behaviourToCoroutine.StartCoroutine(DownloadTextCR(uri, onTextDownloaded, onFailed));
            }
            else
            {
                GameManager.Instance.StartCoroutine(DownloadTextCR(uri, onTextDownloaded, onFailed));
            }
        }

        public static IEnumerator DownloadTextCR(string uri, UnityAction<string> onTextDownloaded, UnityAction onFailed)
        {
            using (UnityWebRequest uwr = UnityWebRequest.Get(uri))
            {
                yield return uwr.SendWebRequest();

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                    if (onFailed != null)
                        onFailed.Invoke();
                }
                else
                {
                    // The default download handler decodes the body as text; HTTP error statuses
                    // never reach this branch.
                    var text = uwr.downloadHandler.text;
                    if (onTextDownloaded != null)
                        onTextDownloaded.Invoke(text);
                }
            }
        }

        public static IEnumerator RequestLocalFile(string path, bool fromPersistenData, UnityAction<string, WWW> onSucceed, UnityAction onFailed = null)
        {
            // persistentDataPath is joined with no separator, so path should start with a slash
            // when fromPersistenData is true.
            var localPath = fromPersistenData ? Application.persistentDataPath + path : path;
            Debug.Log("local path: " + localPath);
            if (File.Exists(localPath))
            {
                Debug.Log("file exists!");
                WWW www = GetFromLocalUrlUsingWWW(localPath);
                yield return www;
                if (onSucceed != null)
                    onSucceed.Invoke(localPath, www);
            }
            else
            {
                // With no onFailed, a missing file does nothing and logs nothing.
                if (onFailed != null)
                {
                    Debug.Log("file doesnt exist");
                    onFailed.Invoke();
                }
            }
        }

        public static IEnumerator CheckInternetConnectivity(UnityEngine.Events.UnityAction onSuccess = null)
        {
            if (m_isCheckingInternetConnectivity)
            {
                yield break;
            }
            else
            {
                m_isCheckingInternetConnectivity = true;
            }
            bool isConnectionActive = false;
            var wfs = new WaitForSeconds(2f);
            // Polls every 2 seconds: each pass waits first, then runs GetIfIsOnline inline. The
            // loop ends when that reports online or when DataManager is in OfflineMode. Either way
            // it clears the flag and calls onSuccess once.
            while (!isConnectionActive)
            {
                yield return wfs;

                yield return GetIfIsOnline(false, callbackIfOnline:
                    () =>
                    {
                        m_isCheckingInternetConnectivity = false;
                        isConnectionActive = true;
                        if (onSuccess != null)
                            onSuccess();
                    });
                // Needed because GetIfIsOnline in OfflineMode sets IsOnline and exits without
                // calling callbackIfOnline. Without this check the loop would never end while
                // offline.
                if (!isConnectionActive && DataManager.Instance && DataManager.Instance.OfflineMode)
                {
                    m_isCheckingInternetConnectivity = false;
                    isConnectionActive = true;
                    if (onSuccess != null)
                        onSuccess();
                }
            }
        }

        public static void GetOnlineConnection(bool openNoInternetPanel, UnityEngine.Events.UnityAction callbackIfOnline = null, UnityEngine.Events.UnityAction callbackIfNoInternet = null)
        {
            ConsoleProDebug.LogToFilter("Checking online connection", "Network");
            // Runs the check on DataManager without waiting; the outcome comes through the
            // callbacks and DataManager.IsOnline.
            DataManager.Instance.StartCoroutine(GetIfIsOnline(openNoInternetPanel, callbackIfOnline, callbackIfNoInternet));
        }

        public static IEnumerator GetIfIsOnline(bool openNoInternetPanel, UnityEngine.Events.UnityAction callbackIfOnline = null, UnityEngine.Events.UnityAction callbackIfNoInternet = null)
        {
            // OfflineMode short-circuits the check: IsOnline is set true and neither callback
            // runs.
            if (DataManager.Instance && DataManager.Instance.OfflineMode)
            {
                DataManager.IsOnline = true;
                yield break;
            }
            using (UnityWebRequest www = UnityWebRequest.Get("https://www.google.com"))
            {
                if (DebugManager.logInternet)
                {
                    Debug.Log("sending");
                    DebugManager.LogCanvas("sending internet request");
                }
                yield return www.SendWebRequest();
                if (DebugManager.logInternet)
                {
                    Debug.Log("sent");
                    DebugManager.LogCanvas("finished internet request");
                }
                // Only isNetworkError counts as offline. An HTTP error status from the server
                // still sets IsOnline true and calls callbackIfOnline.
                if (www.isNetworkError)
                {
                    ConsoleProDebug.LogToFilter(www.error, "Network");
                    DebugManager.LogCanvas(www.error);
                    if (openNoInternetPanel)
                        UIManager.PopupTools.OpenNoInternetPanel();
                    if (callbackIfNoInternet != null)
                        callbackIfNoInternet.Invoke();

                    DataManager.IsOnline = false;
                }
                else
                {
                    DebugManager.LogCanvas("we are online!");
                    ConsoleProDebug.LogToFilter("we are online!", "Network");
                    DataManager.IsOnline = true;
                    if (callbackIfOnline != null)
                        callbackIfOnline.Invoke();
                }
            }
        }

        /// <summary>
        /// Returns the text after the last slash. "dir/img/a.png" gives "a.png", a string with no
        /// slash comes back whole, and a trailing slash yields an empty string.
        /// </summary>
        public static string FilenameFromURL(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.Log("url is null or empty");
                return string.Empty;
            }

            try
            {
                string[] parts = url.Split('/');
                string file = parts[parts.Length - 1];
                return file;
            }
            catch (System.Exception e)
            {
                Debug.LogError("some error getting name from url. Returning input string. " + e);
                return url;
            }
        }
    }
}
