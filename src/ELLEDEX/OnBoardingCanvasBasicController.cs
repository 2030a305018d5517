/*
 * Runs an onboarding carousel that shows one page at a time. Start wires the close and subscribe
 * buttons, shows the non-premium group, numbers the pages, hooks each page button and selects the
 * first page. When autoPlay is on, Update moves to the next page, wrapping around, each time the
 * shared m_time timer passes timeToChangeScreen. Selecting a page fades the thumbnail out, fades
 * out the old page's groups, then swaps in the new page's sprite and groups when the fade ends.
 * Close records the onboarding as shown, releases the asset and destroys the object, and OnDestroy
 * clears the UIManager open flag.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace ELLEDEX
{
    public class OnBoardingCanvasBasicController : MonoBehaviour
    {
        [Header("Params")]
        public bool autoPlay = true;
        /// <summary>
        /// Seconds a page stays before auto-advance; Update compares the timer against it with a
        /// strict greater-than.
        /// </summary>
        public float timeToChangeScreen = 4.5f;
        /// <summary>
        /// Applies to the first page only: Start subtracts it once after selection zeroes the
        /// timer, so with the defaults the timer climbs from -3 past 4.5 and the first switch comes
        /// after about 7.5 s.
        /// </summary>
        public float startExtraTime = 3.0f;

        [Header("References")]
        public Image thumbnailImage;
        public Button[] closeButtons;
        public Button subscribeButton;

        public GameObject notPremiumParent;
        public GameObject premiumParent;

        [Header("Pages")]
        public OnBoardingPage[] pages;
        /// <summary>
        /// Page currently shown; it is null until Start selects page 0, so that first selection
        /// fades in directly with no fade-out.
        /// </summary>
        OnBoardingPage m_selectedPage;

        /// <summary>
        /// Every page selection resets this to zero, including a manual click, so a click restarts
        /// the full interval.
        /// </summary>
        float m_time = 0.0f;

        void Start()
        {
       
            if(closeButtons != null)
            {
                for (int i = 0; i < closeButtons.Length; ++i)
                    closeButtons[i].onClick.AddListener(Close);
            }
          
            if (subscribeButton)
                subscribeButton.onClick.AddListener(OpenGetFullVersionPanel);

            if (notPremiumParent)
                notPremiumParent.gameObject.SetActive(true);

            if (premiumParent)
                premiumParent.gameObject.SetActive(false);

            // Returning here leaves m_selectedPage null, so SelectNextPage does nothing on later
            // frames.
            if (pages == null || pages.Length <= 0)
            {
                Debug.LogError("No pages found!");
                return;
            }

            //Setup pages
            int currentIndex = 0;
            // Indices follow array order so SelectNextPage can find the next page; since C# 5 the
            // foreach variable is fresh on each pass, so each lambda selects its own page.
            foreach(var page in pages)
            {
                page.index = currentIndex;
                ++currentIndex;

                page.button.onClick.AddListener(() => SelectOnBoardingPage(page));
            }

            // Must come before the startExtraTime subtraction, because selection resets m_time to
            // zero.
            SelectOnBoardingPage(pages[0]);

            m_time -= startExtraTime;

            // Page 0 already got FadeInGroups; hiding every other page's groups leaves only page
            // 0's content visible.
            for (int i = 1; i < pages.Length; ++i)
                pages[i].SetSelectedGroupsInactive();
        }

        void Update()
        {
            if (autoPlay)
            {
                m_time += Time.deltaTime;

                if (m_time > timeToChangeScreen)
                {
                    m_time = 0;
                    SelectNextPage();
                }
            }
        }

        void OnDestroy()
        {
            Singleton<UIManager>.Instance.onBoardingScreenIsOpen = false;
        }

        void SelectNextPage()
        {
            if(m_selectedPage != null)
            {
                // Wraps after the last page, e.g. with three pages index 2 advances to 0.
                int newIndex = m_selectedPage.index + 1;

                if (newIndex >= pages.Length)
                    newIndex = 0;

                SelectOnBoardingPage(pages[newIndex]);
            }
        }

        void SelectOnBoardingPage(OnBoardingPage page)
        {
            m_time = 0;
            
            if (m_selectedPage == null)
            {
                m_selectedPage = page;
                FadeInSelectedPage();
            }
            else
            {
                // Reselecting the shown page only resets the timer.
                if(m_selectedPage != page)
                {
                    // FadeInSelectedPage reads m_selectedPage when this 0.25 s tween completes,
                    // after the assignment below has run; if another page is chosen meanwhile, the
                    // latest choice is the one shown.
                    thumbnailImage.DOFade(0, 0.25f).SetEase(Ease.InOutSine).OnComplete(FadeInSelectedPage); // This triggers FadeInSelectedPage() at the end

                    // Must run before m_selectedPage is reassigned, since it targets the outgoing
                    // page.
                    m_selectedPage.FadeOutGroups();

                    m_selectedPage = page;
                }
            }
        }

        void FadeInSelectedPage()
        {
            thumbnailImage.sprite = m_selectedPage.thumbnailSprite;
            thumbnailImage.DOFade(1f, 0.25f).SetEase(Ease.InOutSine);

            m_selectedPage.FadeInGroups();
        }

        void OpenGetFullVersionPanel()
        {
            GetComponent<Canvas>().sortingOrder = 9;

            UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);

            // Invoke finds the method by its string name, so this must match Close; the 0.5 s
            // delay keeps the onboarding on screen while the full-version panel opens.
            Invoke("Close", 0.5f);
        }

        void Close()
        {
            pages = null;
			
            // The PlayerPrefs key "on_boarding_shown" is set to 1 on every close, whether from a
            // close button or after subscribing.
            PlayerPrefs.SetInt("on_boarding_shown", 1);

            AddressablesManager.ReleaseAsset(this.gameObject.name);
            Destroy(this.gameObject);
        }

        //------------------------------------------------------------------//
        // CLASS
        //------------------------------------------------------------------//

        [System.Serializable]
        public class OnBoardingPage
        {
            public Button button;
            public Text buttonText;
            public Sprite thumbnailSprite;
            /// <summary>
            /// Shown only while this page is selected.
            /// </summary>
            public CanvasGroup[] selectedGroups;

            /// <summary>
            /// Assigned by Start from the page's position in the array.
            /// </summary>
            public int index;

            public Color unselectedColor = Color.gray;

            public void FadeOutGroups()
            {
                if (buttonText)
                    buttonText.DOColor(unselectedColor, 0.25f).SetEase(Ease.InOutSine);

                for (int i = 0; i < selectedGroups.Length; ++i)
                {
                    // The completion callback runs once per group, and each run hides every group
                    // and resets the text colour.
                    selectedGroups[i].DOFade(0, 0.25f).SetEase(Ease.InOutSine).OnComplete(SetSelectedGroupsInactive);
                }
            }

            public void FadeInGroups()
            {
                if (buttonText)
                    buttonText.DOColor(Constants.Colors.White, 0.25f).SetEase(Ease.InOutSine);

                for (int i = 0; i < selectedGroups.Length; ++i)
                {
                    // Reactivation is needed because SetSelectedGroupsInactive may have disabled
                    // these objects.
                    selectedGroups[i].gameObject.SetActive(true);
                    selectedGroups[i].DOFade(1, 0.25f).SetEase(Ease.InOutSine);
                }
            }

            /// <summary>
            /// Hides the groups instantly; Start uses it for every page but the first, and it also
            /// ends each fade-out.
            /// </summary>
            public void SetSelectedGroupsInactive()
            {
                if (buttonText)
                    buttonText.color = unselectedColor;

                for (int i = 0; i < selectedGroups.Length; ++i)
                    selectedGroups[i].gameObject.SetActive(false);
            }
        }
    }
}
