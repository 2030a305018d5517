/*
 * Drives a three-page mini TV menu (videos, music, downloaded) plus a full-screen player, keeping
 * the page positions, bottom buttons, backgrounds and camera colour in step. Start subscribes to
 * the deserializer's remote and saved data events and opens a waiting popup. The remote handler
 * pairs the video tiles already in the hierarchy with the downloaded data, and those tiles report
 * progress and completion back through UpdateLoadingAnimation and onDataDownloaded. Once every
 * element has reported, the thumbnails are assigned, local paths are pushed back into the data and
 * the popup closes. Saved videos become prefab tiles in a looping scroller, and the downloaded
 * page's right button toggles a delete mode that removes the marked files, data and tiles.
 */
using DG.Tweening;
using ELLEDEX.Functions;
using static ELLEDEX.UIManager;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELRIRIO
{
    /// <summary>
    /// Scene singleton that assumes a MiniTVVideoController on the same GameObject and the static
    /// MiniTVManager services being available before Start runs.
    /// </summary>
    public class MiniTVMainMenuController : Singleton<MiniTVMainMenuController>
    {
        /// <summary>
        /// Written by each Open*Menu method and read by OpenCurrentMenu when leaving the player, so
        /// it must always name the page the user was last on.
        /// </summary>
        public MiniTVMenus currentMenu;

        [Header("References")]
        public RectTransform videosMenu;
        /// <summary>
        /// Rect transforms that are moved between Vector2.zero (shown) and m_musicMenuInitialPos
        /// (parked) instead of being enabled or disabled.
        /// </summary>
        public RectTransform musicMenu, downloadedMenu, playerMenu, topButtonsMenu;
        public Text progressDownloadText;
        public UIScrollLooper savedVideosScroller;
        public MiniTVVideoUIElement savedVideoPrefab;
        public GameObject Star;
        public Sprite trashImage, submitImage;
        public Color deletingColor, notDeletingColor;

        [Header("Menus Content Parent")]
        public GameObject downloadedMenuContentParent;
        public GameObject videosMenuContentParent;

        [Header("Gift New Videos")]
        public NewsVideosDataGO newVideosData;
        public GameObject gift;
        public Image giftMask;
        public GameObject giftBackground;

        [Header("Left Bottom Menu")]
        public Button leftVideoButton;
        public Button leftMusicButton;
        public Button leftDownloadButton;

        [Header("Right Bottom Menu")]
        public Button rightVideoButton;
        public Button rightMusicButton;
        public Button rightDownloadButton;

        public GameObject videosBackgroundGameObject;
        public GameObject downloadedBackgroundGameObject;
        public GameObject notesBackgroundGameObject;
        [Header("Colors & Background")]
        public Color mainMenuColor = Color.white;
        public Color musicMenuColor = Color.white;
        public Color downloadedMenuColor = Color.white;

        /// <summary>
        /// Counts completion callbacks from remote tiles; compared with the deserializer's
        /// TotalNumberOfElements to know when loading has finished. It is never reset.
        /// </summary>
        private int m_elementsReadyCount = 0;
        private MiniTVVideoController m_miniTVController;
        private MiniTVVideosDataContainer m_remoteDataContainer;
        /// <summary>
        /// Filled in OnRemoteDataDeserialized and indexed in parallel with the remote container's
        /// videos array.
        /// </summary>
        private MiniTVVideoUIElement[] m_remoteVideoUIElements; //All the videos that exists on remoteDataContainer
        /// <summary>
        /// Kept in the same order as each tile's index field; the delete path renumbers indexes
        /// after removals to keep this true.
        /// </summary>
        private List<MiniTVVideoUIElement> m_savedVideoUIElements = new List<MiniTVVideoUIElement>(); //All the saved videos
        /// <summary>
        /// Child count of the scroller content when it was last initialised; -1 guarantees the
        /// first OpenDownloadedMenu rebuilds the scroller.
        /// </summary>
        private int m_lastDownloadedUIElementsLength = -1;

        /// <summary>
        /// Anchored position used to park pages that are not shown, and the start point the music
        /// page slides down from to y 0.
        /// </summary>
        private Vector2 m_musicMenuInitialPos = new Vector2(0, 1440f);

        private bool m_isInitialized = false;
        public bool Initialized { get { return m_isInitialized; } }

        private bool isLoadingNewContent = false;
        private bool isAnimating = false;
        private bool m_isDeleting = false;
        public bool isDeleting { get { return m_isDeleting; } }

        private Image m_rightDownloadButtonIcon;

        /// <summary>
        /// Start adds OnDataDownloaded to this delegate, and the delegate is handed to every remote
        /// tile so each one can signal completion.
        /// </summary>
        public UnityAction onDataDownloaded;
        /// <summary>
        /// Running sum of all progress values reported by the remote tiles, not a per-element
        /// value.
        /// </summary>
        private float m_currentDownloadProgress = 0;

        private bool m_isFinishingLoadingAnimation = false;
        private IEnumerator m_giftAnimation;
        public List<Coroutine> m_giftAnimations = new List<Coroutine>();
        private bool m_isGiftClickable = true;

        /// <summary>
        /// Number of outstanding LockHomeButton calls; the home button is re-enabled only when this
        /// drops back to zero.
        /// </summary>
        private int m_homeButtonLockCount = 0;
        private Button m_homeButton;

        /// <summary>
        /// Registers handlers and button animations, then shows the starting page. The waiting
        /// popup opened here is closed only by FinishLoadingAnimation, so it stays up until every
        /// remote element has reported completion.
        /// </summary>
        private void Start()
        {
            currentMenu = MiniTVMenus.Videos;
            m_miniTVController = GetComponent<MiniTVVideoController>();

            onDataDownloaded += OnDataDownloaded;

            // ScreenInfo.Calculate runs before any tween below reads Screen.height or positions.
            ScreenInfo.Calculate();

            if (topButtonsMenu)
            {
                m_homeButton = topButtonsMenu.GetComponent<Button>();
            }

            PopupTools.OpenWaitingMango(true);
            // Subscribing here means the handlers only see deserialization events raised after
            // this Start; earlier events are not replayed by this code.
            MiniTVManager.Deserializer.OnRemoteDataDeserialized += OnRemoteDataDeserialized;
            MiniTVManager.Deserializer.OnSavedDataDeserialized += OnSavedDataDeserialized;

           

            if (leftVideoButton)
            {
                // Takes the button's second child as the lid to animate, so the button hierarchy
                // must have at least two children.
                Transform giftCover = leftVideoButton.transform.GetChild(1);
                Sequence animationSequence = null;
                leftVideoButton.onClick.AddListener(() => {
                    // The captured sequence variable blocks a new lift-shake-drop while the
                    // previous one is still active, so rapid clicks do not stack tweens.
                    if(animationSequence == null || !animationSequence.active)
                    {
                        animationSequence = DOTween.Sequence()
                        .Append(giftCover.DOMoveY(giftCover.position.y + Screen.height / 11f, 0.5f))
                        .Append(giftCover.DOShakeRotation(0.3f, 50))
                        .Append(giftCover.DOMoveY(giftCover.position.y, 0.3f));
                    }
                });
            }

            if (rightVideoButton)
            {
                // Captured by the click lambda and bumped by 90 after each accepted click, so
                // successive clicks rotate to 90, 180, 270, 360 degrees and onward in absolute z.
                float rotateValue = 90;
                Vector3 rotateVector = Vector3.zero;

                rightVideoButton.onClick.AddListener(()=> {
                    if (!DOTween.IsTweening(rightVideoButton))
                    {
                        rotateVector.z = rotateValue;
                        rightVideoButton.transform.DORotate(rotateVector, 0.5f);
                        rotateValue += 90;
                    }
                });
            }

            // Pulses the button to 1.3 scale and back over 0.6 seconds in total; a click during an
            // existing tween on its transform is ignored.
            if (leftDownloadButton) leftDownloadButton.onClick.AddListener(() => { if (!DOTween.IsTweening(leftDownloadButton.transform)) { leftDownloadButton.transform.DOScale(Vector3.one * 1.3f, 0.3f).SetEase(Ease.InOutBack).OnComplete(() => { leftDownloadButton.transform.DOScale(Vector3.one, 0.3f); }); } });

            if (leftMusicButton)
            {
                Sequence animationSequence = null;
                leftMusicButton.onClick.AddListener(() => {
                    if (animationSequence == null || !animationSequence.active)
                    {
                        animationSequence = DOTween.Sequence()
                         .Append(leftMusicButton.transform.DOShakeRotation(1, 15,10,90, true));
                    }
                });
            }

            if (rightDownloadButton)
            {
                // Icon that swaps between trashImage and submitImage and between the two colours
                // to show whether delete mode is on.
                m_rightDownloadButtonIcon = rightDownloadButton.transform.GetChild(0).GetComponent<Image>();

                rightDownloadButton.onClick.AddListener(() =>
                {
                    // First press: only real video tiles (not scroller slot placeholders) that
                    // have a delete button are switched into delete mode, and nothing is removed
                    // yet.
                    if (!m_isDeleting) //ENTRAMOS EN MODO DE BORRADO
                    {
                        for (int k = m_savedVideoUIElements.Count, i = 0; i < k; i++)
                        {
                            if (!m_savedVideoUIElements[i].IsASlotForUI && m_savedVideoUIElements[i].deleteButton)
                            {
                                m_savedVideoUIElements[i].SetInDeleteMode(true);
                            }
                        }

                        if (m_rightDownloadButtonIcon)
                        {
                            if (submitImage)
                            {
                                m_rightDownloadButtonIcon.sprite = submitImage;
                            }

                            m_rightDownloadButtonIcon.color = deletingColor;
                        }

                        m_isDeleting = true;
                    }
                    else //SALIMOS DEL MODO DE BORRADO
                    {
                        // Second press: leaves delete mode and removes every tile marked
                        // HasToBeDeleted, updating files, the remote tiles, the video controller
                        // and saved data in turn.
                        bool isAnyVideoDeleted = false;

                        for (int i = 0; i < m_savedVideoUIElements.Count; i++)
                        {
                            m_savedVideoUIElements[i].SetInDeleteMode(false);
                            if (m_savedVideoUIElements[i].HasToBeDeleted)
                            {
                                // Finds the matching remote tile by Id so the videos page stops
                                // treating it as saved and forgets its local file.
                                for (int j = 0; j < m_remoteVideoUIElements.Length; j++)
                                {
                                    if (m_remoteVideoUIElements[j].Id == m_savedVideoUIElements[i].Id)
                                    {
                                        m_remoteVideoUIElements[j].isAddedToSavedVideo = false;

                                        // Drops the first seven characters of the stored path
                                        // before deleting, so VideoLocalPath must be at least
                                        // seven characters and carry that prefix ahead of the file
                                        // system path or Remove throws.
                                        File.Delete(m_remoteVideoUIElements[j].VideoLocalPath.Remove(0, 7));
                                        m_remoteVideoUIElements[j].VideoLocalPath = null;

                                        MiniTVManager.VideoController.UpdateVideoSelectorLocalizedFilePath(m_remoteVideoUIElements[j].index, string.Empty);
                                        break;
                                    }
                                }


                                // Detaching before Destroy takes the tile out of the scroller
                                // content right away, since Destroy only takes effect at the end
                                // of the frame and the child count is read again below.
                                m_savedVideoUIElements[i].transform.parent = null;

                                MiniTVManager.VideoController.UpdateVideoSelectorLocalizedFilePath(m_savedVideoUIElements[i].index, string.Empty, true);
                                MiniTVManager.Deserializer.DeleteVideoFromSavedDataById(m_savedVideoUIElements[i].Id);
                                MiniTVManager.VideoController.DeleteSavedVideoById(m_savedVideoUIElements[i].Id);
                                Destroy(m_savedVideoUIElements[i].gameObject);

                                // Removing and stepping i back keeps the loop on the element that
                                // slid into this slot. Example with [A, B, C] and B marked: at i=1
                                // B is removed, i becomes 0 and A keeps index 0; next i=1 is C,
                                // which is renumbered to 1.
                                m_savedVideoUIElements.RemoveAt(i);
                                i--;
                                isAnyVideoDeleted = true;
                            }

                            // When the first element was removed, i is -1 and renumbering waits
                            // for the next pass at i=0.
                            if (i >= 0 && i < m_savedVideoUIElements.Count)
                            {
                                m_savedVideoUIElements[i].index = i;
                            }
                        }

                        if (isAnyVideoDeleted)
                        {
                            // Saved data is written to JSON once after all removals rather than
                            // per video, and the scroller is rebuilt with the new child count
                            // recorded.
                            MiniTVManager.Deserializer.SerializeSavedDataToJson();

                            savedVideosScroller.InitScroller();
                            m_lastDownloadedUIElementsLength = savedVideosScroller.scrollRect.content.childCount;
                        }

                        if (m_rightDownloadButtonIcon)
                        {
                            if (trashImage)
                            {
                                m_rightDownloadButtonIcon.sprite = trashImage;
                            }

                            m_rightDownloadButtonIcon.color = notDeletingColor;
                        }

                        m_isDeleting = false;
                    }
                });
            }

            // currentMenu was just set to Videos at the top of Start, so this opens the videos
            // page.
            if (currentMenu == MiniTVMenus.Videos) OpenVideosMenu();
            else if (currentMenu == MiniTVMenus.Music) OpenMusicMenu();
            else if (currentMenu == MiniTVMenus.Downloaded) OpenDownloadedMenu();
        }

        /// <summary>
        /// Builds a star effect: pop to full scale, one local jump with power 500 to
        /// jumpEndPosition, shrink to zero, then snap back to the local origin so the same star can
        /// be replayed. The optional callbacks run when the sequence starts and completes.
        /// </summary>
        private Sequence PlayStarAnimationSequence(GameObject star, Vector3 jumpEndPosition, UnityAction onStart = null, UnityAction onComplete = null)
        {
            return DOTween.Sequence().OnStart(()=> {
                if (onStart != null) onStart();
            })
            .OnComplete(()=> {
                if (onComplete != null) onComplete();
            })
            .Append(star.transform.DOScale(Vector3.one, 0.1f))
            .Append(star.transform.DOLocalJump(jumpEndPosition, 500, 1, 0.5f))
            .Append(star.transform.DOScale(Vector3.zero, 0.5f))
            .Append(star.transform.DOLocalMove(Vector3.zero, 0));
        }

        /// <summary>
        /// Endless coroutine that starts a new shake every animationInterval seconds; it never
        /// finishes by itself and must be stopped with StopCoroutine. The WaitForSeconds is created
        /// once and reused for each wait.
        /// </summary>
        private IEnumerator ShakeObject(GameObject obj, Vector3 rotationVector, float animationInterval = 1.5f, float duration = 0.5f, float delay = 0.1f)
        {
            WaitForSeconds wfs = new WaitForSeconds(animationInterval);
            while (true)
            {
                obj.transform.DOShakeRotation(duration, rotationVector, 10, 90).SetEase(Ease.InOutBack).SetDelay(delay);

                yield return wfs;
            }
        }

        /// <summary>
        /// Leaves delete mode without removing anything, restoring the trash icon; unlike the right
        /// button's second press, marked tiles are not deleted. Does nothing when delete mode is
        /// off.
        /// </summary>
        public void DisableDownloadMenuDeletingMode()
        {
            if (m_isDeleting)
            {
                for (int k = m_savedVideoUIElements.Count, i = 0; i < k; i++)
                {
                    if (!m_savedVideoUIElements[i].IsASlotForUI && m_savedVideoUIElements[i].deleteButton)
                    {
                        m_savedVideoUIElements[i].DisableDeleteMode();
                    }
                }

                if (m_rightDownloadButtonIcon)
                {
                    if (trashImage)
                    {
                        m_rightDownloadButtonIcon.sprite = trashImage;
                    }

                    m_rightDownloadButtonIcon.color = notDeletingColor;
                }

                m_isDeleting = false;
            }
        }

        #region REMOTE AND SAVED VIDEOS DOWNLOAD REACTIONS

        /// <summary>
        /// Waits one frame, then gives every paired remote tile its thumbnail and writes its local
        /// path into the matching data entry before closing the waiting popup.
        /// </summary>
        private IEnumerator FinishLoadingAnimation()
        {
            yield return null;

            // Stops the stored gift coroutine only if one has been kept in m_giftAnimation.
            if (m_giftAnimation != null)
            {
                StopCoroutine(m_giftAnimation);
            }

            // Remote tiles and container.videos are read by the same index, which assumes the tile
            // order matches the data order. Tiles beyond the videos are left as they are.
            int remoteVideoArrayLength = m_remoteVideoUIElements.Length;

            for (int i = 0; i < remoteVideoArrayLength && i < m_remoteDataContainer.videos.Length; i++)
            {
                m_remoteVideoUIElements[i].AssignThumbnail();
                m_remoteDataContainer.videos[i].UpdateLocalizedVideoVersionLocalFile(m_remoteVideoUIElements[i].VideoLocalPath);
            }



            PopupTools.CloseWaitingMango();
        }

        /// <summary>
        /// Starts the finishing coroutine on the exact call where the count reaches the total;
        /// calls after that pass the total and do nothing. A total of zero never finishes here.
        /// </summary>
        private void OnDataDownloaded()
        {
            m_elementsReadyCount++;
            if (MiniTVManager.Deserializer.TotalNumberOfElements > 0 && m_elementsReadyCount == MiniTVManager.Deserializer.TotalNumberOfElements)
            {
                StartCoroutine(FinishLoadingAnimation());
            }
        }

        /// <summary>
        /// Adds the reported delta to the running sum, then maps it to the gift mask and percentage
        /// text. Example with 4 elements and a sum of 200: fill = 1 - 200/4/100 = 0.5 and the text
        /// shows "50%".
        /// </summary>
        public void UpdateLoadingAnimation(float progress)
        {
            m_currentDownloadProgress += progress;

            if (MiniTVManager.Deserializer != null && MiniTVManager.Deserializer.NumberOfElementsToDownload > 0)
            {
                // A negative sum is flipped to its absolute value so the fill and text never go
                // below zero percent.
                if (m_currentDownloadProgress < 0)
                {
                    m_currentDownloadProgress *= -1;
                }

                // The mask is only updated while visible and before the finishing animation has
                // taken over.
                if (giftMask && giftMask.gameObject.activeInHierarchy && !m_isFinishingLoadingAnimation)
                {
                    giftMask.fillAmount = 1 - (m_currentDownloadProgress / MiniTVManager.Deserializer.NumberOfElementsToDownload / 100);
                }

                if (progressDownloadText)
                {
                    progressDownloadText.text = (int)(m_currentDownloadProgress / MiniTVManager.Deserializer.NumberOfElementsToDownload) + "%";
                }
            }
        }

        /// <summary>
        /// When the remote is deserialized we create Video UI elements and link their url sources
        /// </summary>
        /// <param name="container"></param>
        private void OnRemoteDataDeserialized(MiniTVVideosDataContainer container)
        {
            // Kept so FinishLoadingAnimation can later write local paths back into the same data
            // entries.
            m_remoteDataContainer = container;

            // The tiles come from the menu hierarchy, not the data, and are paired with
            // container.videos by index. Tiles beyond the videos are left as they are.
            m_remoteVideoUIElements = videosMenu.GetComponentsInChildren<MiniTVVideoUIElement>();

            for (int i = 0; i < m_remoteVideoUIElements.Length && i < container.videos.Length; i++)
            {
                // Each tile gets its position as index plus both callbacks, which is how per-tile
                // progress and completion flow back into UpdateLoadingAnimation and
                // OnDataDownloaded.
                m_remoteVideoUIElements[i].Init(container.videos[i].id, container.videos[i].GetFullTitle(), container.videos[i].thumbnail_url, container.videos[i].GetLocalizedVideoVersion().full_file_url, i, onDataDownloaded, UpdateLoadingAnimation);
            }

            //IMPORTANT PREPARA LOS VIDEOSELECTORS PARA SELECCIONAR VIDEOS!
            m_miniTVController.SetRemoteVideoSelectors(container);

        }

        /// <summary>
        /// When the saved data is deserialized we create the Video UI elements and link their url sources
        /// </summary>
        /// <param name="container"></param>
        private void OnSavedDataDeserialized(MiniTVVideosDataContainer container)
        {
            // Recreates the list if it has been set to null, so AddUIVideoToDownloaded below can
            // always append.
            if (m_savedVideoUIElements == null)
            {
                m_savedVideoUIElements = new List<MiniTVVideoUIElement>();
            }

			for (int i = 0; i < container.videos.Length; i++)
            {
                // Every saved entry gets a tile whose index matches its position in the saved
                // container.
                AddUIVideoToDownloaded(container.videos[i], i);
            }

            // The scroller is initialised again here only while it is visible in the hierarchy.
            if (savedVideosScroller.gameObject.activeInHierarchy)
            {
                savedVideosScroller.InitScroller();
            }

        }

        /// <summary>
        /// This method is needed in order to link a new saved video to UI
        /// </summary>
        /// <param name="videoSelector"></param>
        /// <param name="index"></param>
        public void AddUIVideoToDownloaded(VideoSelector videoSelector, int index)
        {
            // Places the new tile first among the scroller content children while the list appends
            // it at the end, so hierarchy order and list order run opposite to each other.
            MiniTVVideoUIElement element = Instantiate(savedVideoPrefab);
            element.isSavedVideo = true;
            element.transform.parent = savedVideosScroller.scrollRect.content.transform;
            element.transform.SetAsFirstSibling();
            // The thumbnail is assigned as soon as this tile's thumbnail download finishes, not in
            // FinishLoadingAnimation, which only handles remote tiles.
            element.OnThumbnailDownloaded = () => { element.AssignThumbnail(); };
            element.transform.localScale = Vector3.one;
            // The local file path is set before Init and taken from the localized version's
            // local_file_url, while Init receives the full_file_url.
            element.VideoLocalPath = videoSelector.GetLocalizedVideoVersion().local_file_url;

            element.Init(videoSelector.id, videoSelector.GetFullTitle(), videoSelector.thumbnail_url, videoSelector.GetLocalizedVideoVersion().full_file_url, index);
            m_savedVideoUIElements.Add(element);

            // The scroller is rebuilt on every addition, so adding many saved videos rebuilds it
            // once per video.
            savedVideosScroller.InitScroller();
        }
        #endregion


        #region MENU CONTROLL

        /// <summary>
        /// Shows the player and hides both backgrounds and all six bottom buttons; OpenCurrentMenu
        /// reverses this.
        /// </summary>
        public void OpenVideoPlayer()
        {
            playerMenu.gameObject.SetActive(true);
            downloadedBackgroundGameObject.SetActive(false);
            notesBackgroundGameObject.SetActive(false);

            if (leftVideoButton)
            {
                leftVideoButton.gameObject.SetActive(false);
            }
            if (leftDownloadButton)
            {
                leftDownloadButton.gameObject.SetActive(false);
            }
            if (leftMusicButton)
            {
                leftMusicButton.gameObject.SetActive(false);
            }
            if (rightVideoButton)
            {
                rightVideoButton.gameObject.SetActive(false);
            }
            if (rightDownloadButton)
            {
                rightDownloadButton.gameObject.SetActive(false);
            }
            if (rightMusicButton)
            {
                rightMusicButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns from the player to the page in currentMenu: unloads the video, restores that
        /// page's buttons, background and position, and replays its entry animation. Camera colour
        /// and music are left unchanged here.
        /// </summary>
        public void OpenCurrentMenu()
        {
            MiniTVManager.VideoController.UnloadVideo();
            playerMenu.gameObject.SetActive(false);

            if (currentMenu == MiniTVMenus.Downloaded || currentMenu == MiniTVMenus.Videos)
            {
                if (currentMenu == MiniTVMenus.Downloaded)
                {
                    if (leftDownloadButton)
                    {
                        leftDownloadButton.gameObject.SetActive(true);
                    }
                    if (rightDownloadButton)
                    {
                        rightDownloadButton.gameObject.SetActive(true);
                    }

                    videosMenu.anchoredPosition = m_musicMenuInitialPos;
                    downloadedMenu.anchoredPosition = Vector2.zero;

                    PopOutContent(downloadedMenuContentParent.transform);
                }
                else
                {
                    if (leftVideoButton)
                    {
                        leftVideoButton.gameObject.SetActive(true);
                    }
                    if (rightVideoButton)
                    {
                        rightVideoButton.gameObject.SetActive(true);
                    }

                    videosMenu.anchoredPosition = Vector2.zero;
                    downloadedMenu.anchoredPosition = m_musicMenuInitialPos;

                    PopOutContent(videosMenuContentParent.transform);
                }

                downloadedBackgroundGameObject.SetActive(true);
                notesBackgroundGameObject.SetActive(false);
            }
            else
            {
                downloadedBackgroundGameObject.SetActive(false);
                notesBackgroundGameObject.SetActive(true);

                if (leftMusicButton)
                {
                    leftMusicButton.gameObject.SetActive(true);
                }
                if (rightMusicButton)
                {
                    rightMusicButton.gameObject.SetActive(true);
                }

                videosMenu.anchoredPosition = m_musicMenuInitialPos;
                downloadedMenu.anchoredPosition = m_musicMenuInitialPos;

                MakeContentComeFromTop(musicMenu);
            }

            DisableDownloadMenuDeletingMode();
        }

        /// <summary>
        /// Pops children in one at a time from 0.001 scale with a growing delay. With the defaults
        /// child 0 starts after 0.1 s, child 1 after 0.35 s and child 2 after 0.6 s, each scaling
        /// for 0.75 s. Each child needs a RectTransform, and onComplete fires once per child, not
        /// once in total.
        /// </summary>
        private void PopOutContent(Transform contentParent, float animationTime = 0.75f, float delay = 0.1f, float delaySum = 0.25f, UnityAction onComplete = null)
        {
            int childCount = contentParent.childCount;

            for (int i = 0; i < childCount; i++)
            {
                RectTransform childImageTransform = contentParent.GetChild(i).GetComponent<RectTransform>();
                childImageTransform.localScale = Vector3.one * 0.001f;

                childImageTransform.DOScale(Vector3.one, animationTime)
                    .SetEase(Ease.OutBounce)
                    .SetDelay(delay)
                    .OnStart(()=> { })
                    .OnComplete(()=> {
                        if(onComplete != null) onComplete();
                    });

                delay += delaySum;
            }
        }

        /// <summary>
        /// DOComplete jumps each child's tweens to their end state, so a page being left ends at
        /// full scale instead of stopping mid-pop.
        /// </summary>
        private void CancelPopOut(Transform contentParent)
        {
            int childCount = contentParent.childCount;

            for (int i = 0; i < childCount; i++)
            {
                RectTransform childImageTransform = contentParent.GetChild(i).GetComponent<RectTransform>();
                childImageTransform.DOComplete();
            }
        }

        /// <summary>
        /// Slides the page's anchored Y to 0 over one second after a delay; callers park it at
        /// m_musicMenuInitialPos first so it visibly drops in from y 1440.
        /// </summary>
        private void MakeContentComeFromTop(RectTransform parent, float delay = 0.1f, UnityAction onStart = null, UnityAction onComplete = null)
        {
            parent.DOAnchorPosY(0, 1)
                .SetEase(Ease.OutBack)
                .SetDelay(delay)
                .OnStart(()=> {
                    if (onStart != null) onStart();
                })
                .OnComplete(()=> {
                    if (onComplete != null) onComplete();
                });
        }

        private void CancelComeFromTop(RectTransform parent)
        {
            parent.DOComplete();
        }

        /// <summary>
        /// Lock and unlock calls must be paired: after two locks and one unlock the button stays
        /// disabled, and only the unlock that brings the count to zero enables it.
        /// </summary>
        public void UnlockHomeButton()
        {
            m_homeButtonLockCount--;

            if(m_homeButtonLockCount == 0)
            {
                if (m_homeButton)
                {
                    m_homeButton.enabled = true;
                }
            }
        }

        public void LockHomeButton()
        {
            m_homeButtonLockCount++;

            if (m_homeButton && m_homeButton.enabled)
            {
                m_homeButton.enabled = false;
            }
        }

        /// <summary>
        /// It opens the videos menu
        /// </summary>
        public void OpenVideosMenu()
        {
            //Antes de abrir parar canciones de fondo
            CancelPopOut(downloadedMenuContentParent.transform);
            CancelComeFromTop(musicMenu);

            // Stops any video and selected songs, then restarts the menu background music.
            MiniTVManager.VideoController.UnloadVideo();

            MiniTVManager.MusicSelector.StopPlayingSongsAndSetUnselected();
            MiniTVManager.PlayMusicMenu();

            Camera.main.backgroundColor = mainMenuColor;

            downloadedBackgroundGameObject.SetActive(true);
            notesBackgroundGameObject.SetActive(false);

            // Only the videos page sits at zero; the other two pages are parked.
            videosMenu.anchoredPosition = Vector2.zero;
            musicMenu.anchoredPosition = m_musicMenuInitialPos;
            downloadedMenu.anchoredPosition = m_musicMenuInitialPos;

            PopOutContent(videosMenuContentParent.transform);

            playerMenu.gameObject.SetActive(false);

            if (leftVideoButton)
            {
                leftVideoButton.gameObject.SetActive(true);
            }
            if (leftMusicButton)
            {
                leftMusicButton.gameObject.SetActive(false);
            }
            if (leftDownloadButton)
            {
                leftDownloadButton.gameObject.SetActive(false);
            }
            if (rightVideoButton)
            {
                rightVideoButton.gameObject.SetActive(true);
            }
            if (rightMusicButton)
            {
                rightMusicButton.gameObject.SetActive(false);
            }
            if (rightDownloadButton)
            {
                rightDownloadButton.gameObject.SetActive(false);
            }

            // Delete mode is turned off before currentMenu changes, so returning to the downloaded
            // page always starts outside delete mode.
            DisableDownloadMenuDeletingMode();
            currentMenu = MiniTVMenus.Videos;
        }

        /// <summary>
        /// It opens the music menu
        /// </summary>
        public void OpenMusicMenu()
        {
            // Both list pages are forced to their end state, and songs are not stopped, unlike the
            // other two page openers.
            CancelPopOut(downloadedMenuContentParent.transform);
            CancelPopOut(videosMenuContentParent.transform);

            MiniTVManager.VideoController.UnloadVideo();

            Camera.main.backgroundColor = musicMenuColor;

            downloadedBackgroundGameObject.SetActive(false);
            notesBackgroundGameObject.SetActive(true);

            videosMenu.anchoredPosition = m_musicMenuInitialPos;
            // The music page is parked before the slide so the drop-in always starts from the same
            // height.
            musicMenu.anchoredPosition = m_musicMenuInitialPos;
            downloadedMenu.anchoredPosition = m_musicMenuInitialPos;

            MakeContentComeFromTop(musicMenu);

            playerMenu.gameObject.SetActive(false);

            if (leftVideoButton)
            {
                leftVideoButton.gameObject.SetActive(false);
            }
            if (leftMusicButton)
            {
                leftMusicButton.gameObject.SetActive(true);
            }
            if (leftDownloadButton)
            {
                leftDownloadButton.gameObject.SetActive(false);
            }
            if (rightVideoButton)
            {
                rightVideoButton.gameObject.SetActive(false);
            }
            if (rightMusicButton)
            {
                rightMusicButton.gameObject.SetActive(true);
            }
            if (rightDownloadButton)
            {
                rightDownloadButton.gameObject.SetActive(false);
            }

            // Clears delete mode, then records Music as the current page.
            DisableDownloadMenuDeletingMode();
            currentMenu = MiniTVMenus.Music;
        }

        /// <summary>
        /// It opens the downloaded menu
        /// </summary>
        public void OpenDownloadedMenu()
        {
            //Antes de abrir parar canciones de fondo
            CancelPopOut(videosMenuContentParent.transform);
            // Finishes the videos pop-in and the music slide before the downloaded page is shown.
            CancelComeFromTop(musicMenu);

            MiniTVManager.VideoController.UnloadVideo();

            MiniTVManager.MusicSelector.StopPlayingSongsAndSetUnselected();
            MiniTVManager.PlayMusicMenu();

            Camera.main.backgroundColor = downloadedMenuColor;

            downloadedBackgroundGameObject.SetActive(true);
            notesBackgroundGameObject.SetActive(false);

            videosMenu.anchoredPosition = m_musicMenuInitialPos;
            musicMenu.anchoredPosition = m_musicMenuInitialPos;
            downloadedMenu.anchoredPosition = Vector2.zero;

            PopOutContent(downloadedMenuContentParent.transform);

            playerMenu.gameObject.SetActive(false);

            if (leftVideoButton)
            {
                leftVideoButton.gameObject.SetActive(false);
            }
            if (leftMusicButton)
            {
                leftMusicButton.gameObject.SetActive(false);
            }
            if (leftDownloadButton)
            {
                leftDownloadButton.gameObject.SetActive(true);
            }
            if (rightVideoButton)
            {
                rightVideoButton.gameObject.SetActive(false);
            }
            if (rightMusicButton)
            {
                rightMusicButton.gameObject.SetActive(false);
            }
            if (rightDownloadButton)
            {
                rightDownloadButton.gameObject.SetActive(true);
            }

            // Unlike the other openers, delete mode is not cleared here, so it is kept until the
            // page is left or the right button is pressed again.
            currentMenu = MiniTVMenus.Downloaded;

            VideoSelector savedVideo = null;
            // Tiles and saved videos are paired by list position i; positions with no saved video
            // are skipped, and tiles already initialised are left as they are.
            for (int i = 0; i < m_savedVideoUIElements.Count; i++) {
              savedVideo = MiniTVManager.VideoController.GetSavedVideoWithIndex(i);

                if (savedVideo == null)
                {
                    continue;
                }

                if (!m_savedVideoUIElements[i].IsInitialized())
                {
                    MiniTVVideoUIElement savedElement = m_savedVideoUIElements[i];
                    savedElement.Init(savedVideo.id, savedVideo.GetFullTitle(), savedVideo.thumbnail_url, savedVideo.GetLocalizedVideoVersion().full_file_url, i);
                    // The thumbnail callback is attached after Init here, the reverse of the order
                    // used in AddUIVideoToDownloaded.
                    savedElement.OnThumbnailDownloaded = () => { savedElement.AssignThumbnail(); };
                }

                savedVideo = null;
            }

            // Rebuilds the scroller only when the content child count differs from the count
            // recorded at the last rebuild, so repeated visits with no additions skip the rebuild.
            if (m_lastDownloadedUIElementsLength != savedVideosScroller.scrollRect.content.childCount) {
                savedVideosScroller.InitScroller();
                m_lastDownloadedUIElementsLength = savedVideosScroller.scrollRect.content.childCount;
            }
        }
        #endregion


        #region PRUEBAS DE PLAYERPREFS

        /// <summary>
        /// Erases every PlayerPrefs key for the application, not only keys written by this menu.
        /// </summary>
        public void DeletePlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
        }

        #endregion
    }
}
