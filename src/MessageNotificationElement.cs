/*
 * Serializable data for a notification message made of pages, each with an image path, optional
 * per-language images, a page type and button localization keys. IsInRange decides whether the
 * message may show. DownloadTexturesAndShowAfterwards runs a coroutine on
 * MessageNotificationsManager that fetches each page's image in turn, then asks the manager to
 * show this message.
 */
using UnityEngine;
using UnityEngine.Events;
using Polyglot;
using System.Collections;

[System.Serializable]
public class MessageNotificationElement
{
    // Public

    public string code;

    public int uniqueId;
    public bool isTest;
    public Page[] pages;
    public ConditionsElementChecker checker;

    // Methods

    public bool IsInRange()
    {
        // A test message is rejected outside the editor; in the editor it falls through to the
        // checker like any other message.
        if (isTest)
            if (!Application.isEditor)
                return false;

        // With no checker the message is always in range.
        if (checker != null)
            return checker.IsInRange();
        return true;
    }

    public void DownloadTexturesAndShowAfterwards()
    {
        // Without a manager instance nothing is downloaded and the message is never shown.
        if (ELLEDEX.MessageNotificationsManager.Instance != null)
            ELLEDEX.MessageNotificationsManager.Instance.StartCoroutine(DownloadTexturesAndShowCR());
    }

    IEnumerator DownloadTexturesAndShowCR()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            // The default image path is used when no localized entry matches the current language.
            var pageImageUrl = pages[i].imageUrl;

            if (pages[i].localizedImageUrls != null && pages[i].localizedImageUrls.Length > 0)
            {
                var currentLang = Polyglot.Localization.Instance.SelectedLanguage;
                for (int k = 0; k < pages[i].localizedImageUrls.Length; k++)
                {
                    // The first entry whose language equals Polyglot's selected language wins;
                    // later duplicates are ignored.
                    if (pages[i].localizedImageUrls[k].language == currentLang)
                    {
                        pageImageUrl = pages[i].localizedImageUrls[k].localizedThumbnail;
                        break;
                    }
                }
            }

            // Each download is awaited before the next page starts, so pages load one after
            // another; the relative path is appended to a fixed base path and the callback stores
            // the texture on that page.
            yield return ELLEDEX.Functions.WWWUtility.DownloadTextureCR(
                @"https://cdn.studio.example/car-city-world-bundles-v2/Popup-Thumbnails/" + pageImageUrl,
                (Texture2D texture) => 
            {
                pages[i].imageTexture = texture;
            });
        }
        // Runs only after the loop over all pages has finished.
        ELLEDEX.MessageNotificationsManager.Instance.ShowNotificationWithMessage(this);
    }

    // Inner classes

    [System.Serializable]
    public class Page
    {
        /// <summary>
        /// Holds only the part after the base path shown in the tooltip; the coroutine adds that
        /// prefix.
        /// </summary>
        [Tooltip("After path: https://cdn.studio.example/car-city-world-bundles-v2/Popup-Thumbnails/")]
        public string imageUrl;
        public LanguagePlusLocalizedThumbnail[] localizedImageUrls;

        public PageType pageType = PageType.CloseButton;

        public string topButtonLocKey = "CAT-PLAY";
        public string closeButtonLocKey = "CAT-LATER";
        public string checkButtonLocKey = "CAT-CHECK-IT";

        public string outsideLink;

        // JALRITO
        public string sceneToLoadName;
        public string appBundlePlanetToGoToInJALRITO;

        /// <summary>
        /// Filled at runtime by the download coroutine, not set in the inspector.
        /// </summary>
        [HideInInspector]
        public Texture2D imageTexture = null;
        

        // Inner classes

        [System.Serializable]
        public struct LanguagePlusLocalizedThumbnail
        {
            public Language language;
            public string localizedThumbnail;
        }

        // Enums

        /// <summary>
        /// NOTE: Changing this enum could BREAK anything!!! Create NEW enums to default values but always. Never change the order!!!!!
        /// </summary>
        public enum PageType
        {
            CloseButton = 0,
            CheckLinkButtonAndCloseButton = 1,
            OpenIAPPanelAndCloseButton =2,
            LoadSceneButtonAndCloseButton = 3,
            CheckPlanetButtonAndCloseButtonJALRITO = 4
        }
    }
}
