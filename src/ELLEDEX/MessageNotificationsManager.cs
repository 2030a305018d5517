using UnityEngine;
using JALRITO;
using System.Collections;

namespace ELLEDEX
{
    public class MessageNotificationsManager : Singleton<MessageNotificationsManager>
    {
        [Header("Editor Tools")]
        public bool useLocalJsonEditor = false;

        public bool showRealNotificationsInEditor = true;

        [Header("Read Only")]
        public MessageNotificationElementsContainer MessageNotificationsContainer;

        public MessageNotificationElement OpenedMessage;
        public MessageNotificationElement.Page OpenedPage;

        public const string kJsonFileName = "popups.json";
        public const string kMessagesJsonUri = "https://cdn.studio.example/car-city-world-bundles-v2/popups.json";
        public static bool WithDownloadedContent = false;

        public const string kIdsFileName = "popups.data";
        [SerializeField]
        string[] m_readIds;
        [SerializeField]
        string m_ids;
        MessageNotificationElement m_messageToSerializeId;

        // Mono
        void Start()
        {
            // Reset per manager start so a stale flag from a previous instance never claims
            // content is loaded.
            WithDownloadedContent = false;
            if (!Application.isPlaying)
                return;

            MessageNotificationsContainer = null;

            // The local JSON option is only honoured in the editor; builds always use the remote
            // list.
            if (!Application.isEditor)
                useLocalJsonEditor = false;

            var path = useLocalJsonEditor
                ? ELLEDEX.Functions.WWWUtility.GetLocalPersistenFilePath(kJsonFileName) 
                : kMessagesJsonUri;

            Log("start");
            Log("path:" + path);
            ELLEDEX.Functions.WWWUtility.DownloadTextAsync(
                path,
                OnRemoteFound,
                () => {Log("Could not deserialize remote json");},
                this
            );

        }

        void Update()
        {
        }

        void OnDestroy()
        {
            StopAllCoroutines();
        }

        // Methods

        public bool ShowNextNotificationIfFound()
        {
            return ShowNextNotificationIfFound(false);
        }

        /// <summary>
        /// In the editor real notifications are shown only when forced or when
        /// showRealNotificationsInEditor is set.
        /// </summary>
        public bool ShowNextNotificationIfFound(bool forceNotificationInEditor)
        {
            if (Application.isEditor)
                if (!forceNotificationInEditor)
                    if (!showRealNotificationsInEditor)
                        return false;
                
            // Always shows the first remaining element; shown elements are removed in
            // UpdateAndCleanMessageNotificationsData so the next call moves on.
            var message = GetFirstMessage();
            if (message != null)
            {
                OpenedMessage = message;
                OpenedMessage.DownloadTexturesAndShowAfterwards();
                return true;
            }
                
            return false;
        }

        public void ShowNextNotificationIfFoundAfterTime(float time)
        {
            StartCoroutine(ShowNextNotifAfterTimeCR(time));
        }

        IEnumerator ShowNextNotifAfterTimeCR(float time)
        {
            yield return new WaitForSeconds(time);
            ShowNextNotificationIfFound();
        }

        public void ShowNotificationWithMessage(MessageNotificationElement message)
        {
            if (message == null)
                return;

            // Remembered so its id is written to the read-ids file on the next cleanup.
            m_messageToSerializeId = message;

            UIManager.PopupTools.OpenNotificationMessagePanel(message);
            WithDownloadedContent = true;
        }

        public bool HasNotifications()
        {
            return MessageNotificationsContainer != null
            && MessageNotificationsContainer.Elements != null
            && MessageNotificationsContainer.Elements.Count > 0;
        }

        /// <summary>
        /// Call after the popup closes: saves the shown id, drops all downloaded textures and
        /// removes the opened message from the list.
        /// </summary>
        public void UpdateAndCleanMessageNotificationsData()
        {
            if (m_messageToSerializeId != null)
            {
                // The file is rewritten whole: previously read ids plus the new one, e.g. "3,7," +
                // 12 gives "3,7,12".
                m_ids = string.Empty;
                if (m_readIds != null)
                {
                    for (int i = 0; i < m_readIds.Length; i++)
                    {
                        m_ids += (m_readIds[i] + ",");
                    }
                }
                m_ids += m_messageToSerializeId.uniqueId;
                SerializeReadIds(m_ids);
                m_messageToSerializeId = null;
            }

            /// Used only on runtime !
            if (HasNotifications())
            {
                var elems = MessageNotificationsContainer.Elements;
                int count = elems.Count;
                for (int i = 0; i < count; i++)
                {
                    // Nullify images
                    MessageNotificationElement element = elems[i];
                    for (int j = 0; j < element.pages.Length; j++)
                    {
                        element.pages[j].imageTexture = null;
                    }
                }
            }
            if (OpenedMessage != null)
            {
                // Reached only after a successful load, since OpenedMessage comes from the
                // container.
                MessageNotificationsContainer.Elements.Remove(OpenedMessage);
            }
            UIManager.PopupTools.NullifyDownloadedNotificationImage();
            OpenedMessage = null;
            OpenedPage = null;
            WithDownloadedContent = false;
        }

        /// <summary>
        /// Runs once the remote list arrives; filtering happens before read ids are loaded so both
        /// removals work on the same list.
        /// </summary>
        void OnRemoteFound(string text)
        {
            MessageNotificationsContainer = JsonUtility.FromJson<MessageNotificationsManager.MessageNotificationElementsContainer>(text);
            Log("deserializing remote popups json data");
            if (MessageNotificationsContainer != null && MessageNotificationsContainer.Elements != null)
            {
                Log("message container was properly initi");
                int count = MessageNotificationsContainer.Elements.Count;
                // Iterates backwards so RemoveAt doesn't shift the elements still to be checked.
                for (int i = count -1; i >= 0; i--)
                {
                    if (MessageNotificationsContainer.Elements[i] == null || !MessageNotificationsContainer.Elements[i].IsInRange())
                    {
                        if (MessageNotificationsContainer.Elements[i] != null)
                        {
                            Log("Message not in range found. Removing -> " + MessageNotificationsContainer.Elements[i].code);
                        }
                        MessageNotificationsContainer.Elements.RemoveAt(i);
                    }
                }

                string path = ELLEDEX.Functions.WWWUtility.GetLocalPersistenFilePath(kIdsFileName);
                Log("looking for read ids in local. Path is " + path);
                // The read-ids file is requested only when the remote list was valid, so
                // OnLocalIdsFileFound can use the container.
                ELLEDEX.Functions.WWWUtility.DownloadTextAsync(
                    path,
                    OnLocalIdsFileFound,
                    () => {Log("file not found");},
                    this
                );
            }
            else
            {
                Log("could not deserialize remote json data!");
            }
        }

        void OnLocalIdsFileFound(string text)
        {
            Log("local ids found");
            // Ids are compared as strings against uniqueId.ToString(), so the file must hold plain
            // integers separated by commas with no spaces.
            m_readIds = text.Split(',');
            var elements = MessageNotificationsContainer.Elements;
            int count = elements.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                for (int j = 0; j < m_readIds.Length; j++)
                {
                    Log("found read id - " + m_readIds[j]);
                    if (elements[i] != null && elements[i].uniqueId.ToString() == m_readIds[j])
                    {
                        Log("removing already read element - " + elements[i].code);
                        MessageNotificationsContainer.Elements.RemoveAt(i);
                        // Stops after a match since the element at i is gone; the outer loop goes
                        // backwards so i stays valid.
                        break;
                    }
                }
            }
        }

        void SerializeReadIds(string idsText)
        {
            Log("serializing ids - " + idsText);
            // An empty string is never written, so an existing file is kept.
            if (!string.IsNullOrEmpty(idsText))
            {
                Log("we have ids to serialize");
                string path = Constants.LocalUrls.PersistentDataPath + kIdsFileName;
                try
                {
                    // Errors are only logged; a failed write means the message can be shown again
                    // on the next run.
                    System.IO.File.WriteAllText(path, idsText, System.Text.Encoding.ASCII);
                    m_readIds = idsText.Split(',');
                    Log("file saved in path: " + path);
                }
                catch (System.Exception e)
                {
                    Log(e.Message);
                }
            }
            else
            {
                Log("file is empty, not saved. Please assign the proper planet addressables in tempOrderedApps param!");
            }
        }

        MessageNotificationElement GetFirstMessage()
        {
            if (HasNotifications())
            {
                Log("Getting First Message found");
                return MessageNotificationsContainer.Elements[0];
            }
            return null;
        }

        void Log(string message)
        {
            ConsoleProDebug.LogToFilter("Popup " + message, "Network");
        }

        // Inner classes

        [System.Serializable]
        public class MessageNotificationElementsContainer
        {
            public System.Collections.Generic.List<MessageNotificationElement> Elements = new System.Collections.Generic.List<MessageNotificationElement>();
        }
    }
}
