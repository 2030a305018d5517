using System;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The managers' scene as the Unity project holds it: the camera, the GameManager, the
    /// analytics manager with its tracker and the shared overlays UIManager finds there (the
    /// popup panel, the parents' calculator and the parents' menu with its news panel and
    /// settings page), composed with the game's own classes.
    /// </summary>
    public static class ManagersScene
    {
        /// <summary>
        /// GameManager is added last. On an active object its Awake runs inside AddComponent, so
        /// every overlay and the analytics manager already exist by then.
        /// </summary>
        public static GameObject Compose()
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            // This tag is what makes Camera.main find this camera.
            camera.tag = "MainCamera";
            // The camera looks along +z, so content at z 0 lies in front of it.
            camera.transform.position = new Vector3(0f, 0f, -10f);

            ComposePopupPanel();
            ComposeCalculator();
            ComposeForParents();
            ComposeAnalytics();

            GameObject gameManager = new GameObject("GameManager");
            gameManager.AddComponent<GameManager>();
            return gameManager;
        }

        /// <summary>The analytics manager with its tracker child, which GAManager finds on Awake.</summary>
        public static GAManager ComposeAnalytics()
        {
            GameObject analytics = new GameObject("GAManager");
            // The tracker is parented before GAManager is added, because GAManager's Awake runs
            // inside that AddComponent and looks for it.
            new GameObject("Tracker").AddComponent<CustomGoogleAnalyticsV4>().transform.SetParent(analytics.transform, false);
            return analytics.AddComponent<GAManager>();
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            // Every child gets a RectTransform, which UI components need.
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            // The constructor already gave the object its RectTransform, and an object holds only
            // one transform, so that one is returned rather than added.
            return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
        }

        static RectTransform Rect(Transform parent, string name)
        {
            return Child<RectTransform>(parent, name);
        }

        static Button ButtonWithText(Transform parent, string name)
        {
            Button button = Child<Button>(parent, name);
            // The label is a child named "Text"; the button object itself holds no Text.
            Child<Text>(button.transform, "Text");
            return button;
        }

        static GameObject Overlay(string name)
        {
            // composed inactive, so Awake runs once the serialized fields are set, as in a scene
            GameObject root = new GameObject(name, typeof(RectTransform));
            root.SetActive(false);
            root.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            root.AddComponent<CanvasGroup>();
            return root;
        }

        public static PopupPanel ComposePopupPanel()
        {
            GameObject root = Overlay("PopupCanvas");
            PopupPanel popup = root.AddComponent<PopupPanel>();
            Transform t = root.transform;
            popup.canvasGroup = root.GetComponent<CanvasGroup>();
            popup.parentCanvas = Rect(t, "Parent");
            popup.positionCanvas = Rect(popup.parentCanvas, "Position");
            Transform p = popup.positionCanvas;
            popup.background = Child<RawImage>(t, "Background");
            popup.backCoolStuff = Rect(p, "BackCoolStuff").gameObject;
            popup.frontCoolStuff = Rect(p, "FrontCoolStuff").gameObject;
            popup.waitingMango = Child<Image>(t, "WaitingMango");
            popup.waitingMango.gameObject.AddComponent<CanvasGroup>();
            popup.baseWhiteBackgroundImage = Child<Image>(p, "WhiteBackground");
            // An empty array rather than null, so there are no zooming panels to go through.
            popup.zoomingPanels = new RectTransform[0];
            // Index 0 stays the close button when the array is widened below.
            popup.cancelButtons = new[] { ButtonWithText(p, "CloseButton") };

            popup.titleInfo = new PopupPanel.TitleInfo();
            popup.titleInfo.text = Child<Text>(p, "Title");
            popup.titleInfo.topOrange = Rect(p, "TopOrange");
            popup.titleInfo.bottomWhite = Rect(p, "BottomWhite");
            popup.titleInfo.animationsParent = Rect(p, "TitleAnimations");
            popup.titleInfo.birdAnimation = ComposeBird(popup.titleInfo.animationsParent);
            popup.titleInfo.taupeAnimation = Child<PopupBaseAnimation>(popup.titleInfo.animationsParent, "Taupe");

            PopupPanel.ImagePlusTextPanel imagePlusText = new PopupPanel.ImagePlusTextPanel();
            imagePlusText.panel = Rect(p, "ImagePlusText").gameObject;
            Transform ip = imagePlusText.panel.transform;
            imagePlusText.animationsParent = Rect(ip, "Animations");
            imagePlusText.carlHappyImage = Child<Image>(imagePlusText.animationsParent, "CarlHappy");
            imagePlusText.lapinAnimation = Child<PopupBaseAnimation>(imagePlusText.animationsParent, "Lapin");
            imagePlusText.carlSadAnimation = Child<PopupBaseAnimation>(imagePlusText.animationsParent, "CarlSad");
            imagePlusText.wifiAnimation = Child<PopupBaseAnimation>(imagePlusText.animationsParent, "Wifi");
            imagePlusText.text = Child<Text>(ip, "Text");
            imagePlusText.longButton = ButtonWithText(ip, "LongButton");
            imagePlusText.shortButton = ButtonWithText(ip, "ShortButton");
            popup.imagePlusTextPanel = imagePlusText;

            PopupPanel.YesNoPanel yesNo = new PopupPanel.YesNoPanel();
            yesNo.panel = Rect(p, "YesNo").gameObject;
            yesNo.text = Child<Text>(yesNo.panel.transform, "Text");
            yesNo.acceptButton = ButtonWithText(yesNo.panel.transform, "Accept");
            yesNo.cancelButton = ButtonWithText(yesNo.panel.transform, "Cancel");
            popup.yesNoPanel = yesNo;

            PopupPanel.RateUsPanel rate = new PopupPanel.RateUsPanel();
            rate.panel = Rect(p, "RateUs").gameObject;
            Transform rp = rate.panel.transform;
            rate.goodFeedbackButton = ButtonWithText(rp, "Good");
            rate.goodFeedbackTitle = Child<Text>(rp, "GoodTitle");
            rate.goodFeedbackBody = Child<Text>(rp, "GoodBody");
            rate.badFeedbackButton = ButtonWithText(rp, "Bad");
            rate.badFeedbackTitle = Child<Text>(rp, "BadTitle");
            rate.badFeedbackBody = Child<Text>(rp, "BadBody");
            rate.laterButton = ButtonWithText(rp, "Later");
            popup.rateUsPanel = rate;

            PopupPanel.MessageNotificationPanel message = new PopupPanel.MessageNotificationPanel();
            message.panel = Rect(p, "MessageNotification").gameObject;
            Transform mp = message.panel.transform;
            message.imagePanel = Rect(mp, "ImagePanel").gameObject;
            message.rawImage = Child<RawImage>(message.imagePanel.transform, "RawImage");
            message.extraOrangeTopPanel = Rect(mp, "ExtraOrangeTop").gameObject;
            message.extraPaddingForButtonsBackground = Rect(mp, "ExtraPadding").gameObject;
            message.topButtonsParent = Rect(mp, "TopButtons");
            // a page tab: its first child is the selected mark, then its label
            message.topButtonPrefab = Child<Button>(message.topButtonsParent, "TopButtonPrefab");
            Child<Image>(message.topButtonPrefab.transform, "Checked");
            Child<Text>(message.topButtonPrefab.transform, "Text");
            // The template is kept inactive so it is never shown as a tab itself.
            message.topButtonPrefab.gameObject.SetActive(false);
            message.pageButtonsParent = Rect(mp, "PageButtons");
            message.closeButton = ButtonWithText(mp, "Close");
            // The true argument also searches inactive children; the only Text under the button is
            // its label.
            message.closeButtonText = message.closeButton.GetComponentInChildren<Text>(true);
            message.checkButton = ButtonWithText(mp, "Check");
            message.checkButtonText = message.checkButton.GetComponentInChildren<Text>(true);
            popup.messageNotificationPanel = message;
            // the message's close button closes the popup like the other cancel buttons
            popup.cancelButtons = new[] { popup.cancelButtons[0], message.closeButton };
            // Activating runs PopupPanel's Awake now, with every field above already set.
            root.SetActive(true);
            return popup;
        }

        static BirdPopupAnimation ComposeBird(Transform parent)
        {
            BirdPopupAnimation bird = Child<BirdPopupAnimation>(parent, "Bird");
            bird.targetPosition = Rect(bird.transform, "Target");
            bird.birdParent = Rect(bird.transform, "BirdParent");
            bird.birdButton = Child<Button>(bird.birdParent, "BirdButton");
            bird.birdBody = Rect(bird.birdParent, "Body");
            bird.leftWing = Rect(bird.birdBody, "LeftWing");
            bird.rightWing = Rect(bird.birdBody, "RightWing");
            bird.talkingBox = Rect(bird.birdParent, "TalkingBox");
            bird.heart = Rect(bird.talkingBox, "Heart");
            return bird;
        }

        public static CalculatorVerificationV2 ComposeCalculator()
        {
            GameObject root = Overlay("ParentsCalculator");
            CalculatorVerificationV2 calculator = root.AddComponent<CalculatorVerificationV2>();
            RectTransform main = Rect(root.transform, "MainPanel");
            calculator.closeButtons = new[] { ButtonWithText(main, "Close") };
            calculator.questionText = Child<Text>(main, "Question");
            calculator.answerText = Child<Text>(main, "Answer");
            // Key i is the button for digit i, named Key0 to Key9.
            calculator.numberButtons = new Button[10];
            for (int i = 0; i < 10; i++)
            {
                calculator.numberButtons[i] = ButtonWithText(main, "Key" + i);
            }
            calculator.deleteButton = ButtonWithText(main, "Delete");
            calculator.okButton = ButtonWithText(main, "Ok");
            root.SetActive(true);
            return calculator;
        }

        static ForParentsMultimenu.Submenu Submenu(Transform parent, string name)
        {
            ForParentsMultimenu.Submenu submenu = new ForParentsMultimenu.Submenu();
            // For "News" the objects are NewsMenu and NewsTab.
            submenu.menu = Rect(parent, name + "Menu");
            submenu.button = ButtonWithText(parent, name + "Tab");
            // The tab now has two Text children, its label "Text" first and then "Title", so
            // GetComponentInChildren<Text> on the tab finds the label.
            submenu.titleText = Child<Text>(submenu.button.transform, "Title");
            submenu.titleSelectedImage = Child<Image>(submenu.button.transform, "Selected");
            // Each menu starts hidden. Components under it do not get Awake until that menu is
            // first shown.
            submenu.menu.gameObject.SetActive(false);
            return submenu;
        }

        public static ForParentsMultimenu ComposeForParents()
        {
            GameObject root = Overlay("ForParentsCanvas");
            ForParentsMultimenu forParents = root.AddComponent<ForParentsMultimenu>();
            forParents.canvasGroup = root.GetComponent<CanvasGroup>();
            forParents.getFullVersionButtons = new[] { ButtonWithText(root.transform, "GetFullVersion") };
            forParents.newsMenu = Submenu(root.transform, "News");
            forParents.aboutMenu = Submenu(root.transform, "About");
            forParents.settingsMenu = Submenu(root.transform, "Settings");
            // The settings page lies under the hidden settings menu, so its Awake waits until that
            // menu is shown, after these buttons are set.
            ForParentsSettingsController settings = Child<ForParentsSettingsController>(forParents.settingsMenu.menu, "SettingsPage");
            settings.openOnBoardingButton = ButtonWithText(settings.transform, "OpenOnBoarding");
            settings.openStartSurveyButton = ButtonWithText(settings.transform, "OpenStartSurvey");

            NewsUIController news = Child<NewsUIController>(forParents.newsMenu.menu, "NewsPanel");
            news.scroller = Child<ScrollRect>(news.transform, "Scroll");
            news.newsParent = Rect(news.scroller.transform, "Content");
            // The scroll rect moves only its content, so the news parent is assigned as that
            // content.
            news.scroller.content = (RectTransform)news.newsParent;
            news.noNewsParent = Rect(news.transform, "NoNews").gameObject;
            news.waitingMango = Child<Image>(news.transform, "WaitingMango");
            news.waitingMango.gameObject.AddComponent<CanvasGroup>();
            // The root becomes active here, but the news panel, under the hidden news menu, stays
            // inactive.
            root.SetActive(true);
            return forParents;
        }
    }
}
