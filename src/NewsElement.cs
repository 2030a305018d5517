/*
 * Serializable data for a news entry: code, id, test flag, optional condition checker, display
 * info and two configurable buttons. SetupButton wires a Unity UI Button for one NewsButton,
 * setting its label and attaching a single handler chosen by buttonAction. Link actions pick the
 * Amazon or Android link by platform and can append a UTM suffix. They open the URL only after the
 * parents' verification calculator succeeds. JALRITO actions open a planet or load its game, and
 * fall back to the IAP panel outside JALRITO.
 */
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using ELLEDEX;
using static ELLEDEX.Constants;

[System.Serializable]
public class NewsElement
{
    [Tooltip("empty = none")]
    public string code;
    public int uniqueId;
    public bool isTest;
    public ConditionsElementChecker checker;

    public NewsInfo info = new NewsInfo();
    public NewsButton mainButton = new NewsButton(true, "CAT-GET_NOW");
    /// <summary>
    /// The secondary button defaults to hidden; the main one defaults to shown.
    /// </summary>
    public NewsButton secondaryButton = new NewsButton(false, "CAT-GET_NOW");

    // Methods

    public bool IsInRange()
    {
        // Same gating as notifications: test entries pass only in the editor, then the checker
        // decides if present.
        if (isTest)
            if (!Application.isEditor)
                return false;

        if (checker != null)
            return checker.IsInRange();
        return true;
    }

    // Inner classes

    [System.Serializable]
    public class NewsInfo
    {
        public NewsPanelType panelType;

        /// <summary>
        /// Default key templates carrying a code placeholder; nothing in this class replaces the
        /// placeholder.
        /// </summary>
        public string titleKey = "NEWS-[CODE]-APP-TITLE";
        public string subtitleKey = "NEWS-[CODE]-APP-DESCRIPTION";
        public string thumbnailKey = "NEWS-[CODE]-APP-THUMBNAIL";
        public string videoTrailerKey = "NEWS-[CODE]-APP-TRAILER";
        public string iconNameWithoutExtension = "news_[code]_app_icon";
    }

    [System.Serializable]
    public class NewsButton
    {
        public bool hasButton = true;
        /// <summary>
        /// Fallback label key used when localizationKey is null or empty.
        /// </summary>
        const string kOkKey = "CAT-OK";
        public string localizationKey;
        public ButtonAction buttonAction;
        public string androidLink;
        public string amazonLink;
        public string iosLink;
        /// <summary>
        /// When true, OpenLink and OpenLocalizedLink append the news UTM string to the final link.
        /// </summary>
        public bool useUtmLink = true;

        // JALRITO
        public Apps.CurrentAppName appToOpenJALRITO;

        /// <summary>
        /// Leaves field defaults in place: hasButton true, useUtmLink true and no localization key.
        /// </summary>
        public NewsButton()
        {
        }

        public NewsButton(bool hasButton, string defaultLocalizationKey)
        {
            this.hasButton = hasButton;
            this.localizationKey = defaultLocalizationKey;
        }

        public void SetupButton(Button button, Text text)
        {
            if (button == null)
            {
                Debug.LogError("No button assigned!");
                return;
            }

            // Existing listeners are removed first, so reusing the same Button for another entry
            // does not stack handlers.
            button.onClick.RemoveAllListeners();

            if (hasButton)
            {
                button.gameObject.SetActive(true);
                if (text)
                    text.text = !string.IsNullOrEmpty(localizationKey) ? Localization.Get(localizationKey) : Localization.Get(kOkKey);

                switch (buttonAction)
                {
                    case ButtonAction.OpenIAPPanel:
                        button.onClick.AddListener(OpenIAPPanel);
                        break;
                    
                    case ButtonAction.OpenLink:
                        button.onClick.AddListener(OpenLink);
                        break;

                    case ButtonAction.OpenLocalizedLink:
                        button.onClick.AddListener(OpenLocalizedLink);
                        break;

                    case ButtonAction.OpenRateUsPopup:
                        button.onClick.AddListener(OpenRateUsPopup);
                        break;

                    case ButtonAction.SelectPlanetJALRITO:
                        // Outside JALRITO both JALRITO actions fall back to opening the IAP panel.
                        if (ELLEDEX.Constants.CarCityWorld.IsJALRITO)
                        {
                            button.onClick.AddListener(SelectPlanetJALRITO);
                        }
                        else
                        {
                            button.onClick.AddListener(OpenIAPPanel);
                        }
                        break;
                    case ButtonAction.LoadSceneJALRITO:
                        if (ELLEDEX.Constants.CarCityWorld.IsJALRITO)
                        {
                            button.onClick.AddListener(LoadGameJALRITO);
                        }
                        else
                        {
                            button.onClick.AddListener(OpenIAPPanel);
                        }
                        break;
                }
            }
            else
            {
                button.gameObject.SetActive(false);
            }
        }

        // Methods

        void OpenIAPPanel()
        {
            UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
        }

        void OpenLink()
        {
            // Amazon platforms use amazonLink; every other platform uses androidLink.
            string link = ELLEDEX.Constants.Store.IsAmazonPlatform ? amazonLink : androidLink;
            if (useUtmLink)
            {
                var utm = ELLEDEX.Functions.Store.GetNewsUTM();
                // The suffix is concatenated directly, so link "L" with UTM "U" becomes "LU"; any
                // separator must already be part of U.
                if (!string.IsNullOrEmpty(utm))
                    link += utm;
            }
            Debug.Log("Opening link: " + link);
            // An empty link is only logged and nothing opens.
            if (!string.IsNullOrEmpty(link))
            {
                // The URL opens only from the calculator's success callback; no action is passed
                // for the other case.
                UIManager.ParentsVerificationTools.OpenCalculator(() =>
                {
                    UIManager.OpenURL(link, false);
                }, null);
            }
        }

        void OpenLocalizedLink()
        {
            string link = ELLEDEX.Constants.Store.IsAmazonPlatform ? amazonLink : androidLink;
            // Here the store fields hold localization keys, not URLs; the key is resolved to the
            // real link before the UTM is appended.
            if (!string.IsNullOrEmpty(link) && Localization.KeyExist(link))
            {
                link = Localization.Get(link);
                if (useUtmLink)
                {
                    var utm = ELLEDEX.Functions.Store.GetNewsUTM();
                    if (!string.IsNullOrEmpty(utm))
                        link += utm;
                }
                Debug.Log("Opening link: " + link);
                UIManager.ParentsVerificationTools.OpenCalculator(() =>
                {
                    UIManager.OpenURL(link, false);
                }, null);
            }
            else
            {
                Debug.LogError("Broken link ");
            }
        }

        void OpenRateUsPopup()
        {
            UIManager.PopupTools.OpenRateUsPanel();
        }

        void LoadGameJALRITO()
        {
            // This handler is attached only when IsJALRITO is true, so this check repeats the one
            // made in SetupButton.
            if (ELLEDEX.Constants.CarCityWorld.IsJALRITO)
            {
                var gameLoader = JALRITO.GameLoaderJALRITO.Instance;
                var planetManager = JALRITO.Managers.GameSelectionUICanvasJALRITO.Instance;
                // Planets are matched by comparing AppBundleName with this app code string.
                var appName = ELLEDEX.Constants.Apps.GetAppCodeAsString(appToOpenJALRITO);
                
                if (gameLoader && planetManager)
                {
                    for (int i = 0; i < planetManager.GetPlanetsDataCount(); i++)
                    {
                        var planetData = planetManager.GetPlanetDataAtIndex(i);
                        if (planetData != null && planetData.AppBundleName == appName)
                        {
                            // A false result sends the player to the IAP panel. Either way, the
                            // parents' panel closes after 0.85 seconds and the search stops at the
                            // first match. If no planet matches, nothing happens.
                            var playFlag = gameLoader.PreloadGameAndOpenSceneIfAvailable(planetData, planetData.IsLocalGame, false);
                            if (!playFlag)
                            {
                                OpenIAPPanel();
                            }
                            ELLEDEX.UIManager.ForParentsTools.CloseAfterTime(0.85f);
                            break;
                        }
                    }
                }
            }
        }

        void SelectPlanetJALRITO()
        {
            // Gated on IsCarCityWorld rather than IsJALRITO; nothing happens if it is false or the
            // selection canvas is missing.
            if (ELLEDEX.Constants.Apps.IsCarCityWorld)
            {
                if (JALRITO.Managers.GameSelectionUICanvasJALRITO.Instance != null)
                {
                    ELLEDEX.UIManager.ForParentsTools.Close();
                    // Run on GameManager's coroutine after a short delay so the parents' panel
                    // closes first.
                    GameManager.Instance.StartCoroutine(GoToPlanetCellAfterDelayJALRITO(.66f));
                }
            }
        }

        System.Collections.IEnumerator GoToPlanetCellAfterDelayJALRITO(float delay)
        {
            yield return new WaitForSeconds(delay);
            GoToPlanetCellJALRITO();
        }

        void GoToPlanetCellJALRITO()
        {
            var planetSelector = JALRITO.Managers.GameSelectionUICanvasJALRITO.Instance;
            // The canvas is looked up again after the delay, so if it has gone by then nothing
            // happens.
            if (planetSelector)
            {
                planetSelector.GoToPlanetCell(ELLEDEX.Constants.Apps.GetAppCodeAsString(appToOpenJALRITO));
            }
        }

    }

    // Enums
    public enum NewsPanelType
    {
        longPanel,
        shortPanel
    }

    /// <summary>
    /// Unity stores enum fields as their integer values, so reordering these members changes which
    /// action saved data refers to.
    /// </summary>
    public enum ButtonAction
    {
        OpenLink,
        OpenLocalizedLink,
        OpenRateUsPopup,
        OpenIAPPanel,
        SelectPlanetJALRITO,
        LoadSceneJALRITO
    }
}
