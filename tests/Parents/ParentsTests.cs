using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELLEDEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Start.ManagersScene;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The parents' gate, the popups, the parents' menu with its settings page, the onboarding
    /// carousel and the welcome questions, driven through their buttons in the booted app.
    /// </summary>
    public class ParentsTests : EngineTest, IGoogleAnalyticsLogger
    {
        readonly List<string> m_gaEvents = new List<string>();

        public ParentsTests()
        {
            // Boots to the main menu and lets it settle. The listener is added after boot, so no
            // boot events are recorded.
            Start.Boot.ComposeAssetsAndScenes();
            SceneManager.LoadScene(Start.Program.kManagersScene);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Main_Menu").isLoaded, Start.Program.kMaxFrames));
            FrameLoop.RunFrames(5);
            GAManager.AddListener(this);
            // Cleared so each test sees only the URLs it opened itself.
            Application.OpenedUrls.Clear();
        }

        public override void Dispose()
        {
            // Exceptions are copied first and asserted after base.Dispose, so teardown still runs
            // when the assert fails.
            Exception[] thrown = FrameLoop.Exceptions.ToArray();
            base.Dispose();
            Assert.Empty(thrown);
        }

        static CalculatorVerificationV2 Gate { get { return UIManager.Instance.ParentsVerificator; } }
        static PopupPanel Popup { get { return UIManager.Instance.PopupPanel; } }

        /// <summary>Reads the question the gate shows and types its product (or one more) and OK.</summary>
        static void Answer(bool right)
        {
            FrameLoop.RunFrames(3);
            Assert.True(Gate.gameObject.activeSelf);
            string[] factors = Gate.questionText.text.Split('x');
            int typed = int.Parse(factors[0]) * int.Parse(factors[1]) + (right ? 0 : 1);
            foreach (char digit in typed.ToString())
            {
                Gate.numberButtons[digit - '0'].onClick.Invoke();
            }
            Gate.okButton.onClick.Invoke();
            FrameLoop.RunFrames(3);
            Assert.False(Gate.gameObject.activeSelf);
        }

        /// <summary>
        /// Takes name/value pairs and sets instance fields, private ones included. The list must
        /// have an even length, and every name must exist on the target's type.
        /// </summary>
        static void Set(object target, params object[] fieldsAndValues)
        {
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .SetValue(target, fieldsAndValues[i + 1]);
            }
        }

        /// <summary>
        /// Starts inactive, so a test can see it turn active when the full-version panel opens.
        /// </summary>
        static CanvasTools ComposeGetFullVersionCanvas()
        {
            GameObject go = new GameObject("GetFullVersionCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
            CanvasTools tools = go.AddComponent<CanvasTools>();
            go.SetActive(false);
            UIManager.Instance.SetGetFullVersionCanvas(tools);
            return tools;
        }

        static ForParentsSettingsController OpenSettingsPage()
        {
            // The settings page sits behind the gate, so the right answer is given to reach it.
            UIManager.ForParentsTools.Open(ForParentsMultimenu.SubmenuType.settings, true);
            Answer(true);
            FrameLoop.RunFrames(5);
            return UIManager.ForParentsTools.settingsMenu.menu.GetComponentInChildren<ForParentsSettingsController>();
        }

        [Fact]
        public void GateRunsTheGoodCallbackOnTheRightProductAndTheBadOneOtherwise()
        {
            string result = null;
            UIManager.ParentsVerificationTools.OpenCalculator(() => result = "good", () => result = "bad");
            Answer(true);
            Assert.Equal("good", result);
            // Only these two events, in this order. The listener missed everything before it was
            // added.
            Assert.Equal(new[] { "start calculator", "return calculator" }, m_gaEvents);

            UIManager.ParentsVerificationTools.OpenCalculator(() => result = "good", () => result = "bad");
            Answer(false);
            Assert.Equal("bad", result);

            // the target canvas opens on a right answer only
            CanvasTools target = ComposeGetFullVersionCanvas();
            UIManager.ParentsVerificationTools.OpenCalculatorAndSetToOpenCanvas(target.canvasGroup);
            Answer(false);
            Assert.False(target.gameObject.activeSelf);
            UIManager.ParentsVerificationTools.OpenCalculatorAndSetToOpenCanvas(target.canvasGroup);
            Answer(true);
            Assert.True(target.gameObject.activeSelf);

            // the close button cancels: OnClose then OnCanceled, no answer callback
            result = null;
            UIManager.ParentsVerificationTools.OpenCalculator(() => result = "good", () => result = "bad");
            UIManager.ParentsVerificationTools.SetOnCloseCalculatorAction(() => result += "closed ");
            UIManager.ParentsVerificationTools.SetOnCanceledCalculatorAction(() => result += "canceled");
            FrameLoop.RunFrames(3);
            Gate.closeButtons[0].onClick.Invoke();
            FrameLoop.RunFrames(3);
            Assert.Equal("closed canceled", result);
            Assert.False(Gate.gameObject.activeSelf);
        }

        [Fact]
        public void PopupsOpenTheirPanelsAndCloseThroughTheirButtons()
        {
            // first popup after boot: the popup canvas, hidden by UIManager, shows again
            PopupPanelTools tools = UIManager.PopupTools;
            int noInternetClosed = 0;
            tools.OpenNoInternetPanel(() => noInternetClosed++);
            Assert.True(Popup.gameObject.activeInHierarchy && Popup.parentCanvas.gameObject.activeInHierarchy);
            Assert.True(tools.IsNoInternetPanelOpen());
            Assert.True(Popup.imagePlusTextPanel.wifiAnimation.gameObject.activeSelf);
            // Cancel stays disabled for about a second after opening, as the product-bought check
            // shows.
            FrameLoop.RunSeconds(1.1f);
            Popup.cancelButtons[0].onClick.Invoke();
            Assert.Equal(1, noInternetClosed);
            Assert.False(tools.IsNoInternetPanelOpen());
            Assert.False(Popup.parentCanvas.gameObject.activeSelf);

            bool loaderClosed = false;
            tools.OpenWaitingMango();
            FrameLoop.RunFrames(2);
            Assert.True(Popup.waitingMango.gameObject.activeInHierarchy);
            // While the loader is up, the position canvas is hidden.
            Assert.False(Popup.positionCanvas.gameObject.activeSelf);
            tools.CloseWaitingMango(() => loaderClosed = true);
            // Closing fades the loader out, and the callback runs once the fade ends.
            FrameLoop.RunSeconds(2f);
            Assert.True(loaderClosed);
            Assert.False(Popup.waitingMango.gameObject.activeSelf);

            // bought twice in a session: OK rates the app once, no parents' gate
            tools.OpenProductBoughtPanel();
            tools.OpenProductBoughtPanel();
            Assert.Equal("IAP-SUCCESSMES", Popup.imagePlusTextPanel.text.text);
            Assert.True(Popup.imagePlusTextPanel.carlHappyImage.gameObject.activeSelf);
            Assert.False(Popup.cancelButtons[0].interactable);
            FrameLoop.RunSeconds(1.1f);
            Assert.True(Popup.cancelButtons[0].interactable);
            Popup.imagePlusTextPanel.longButton.onClick.Invoke();
            Assert.Single(Application.OpenedUrls);
            Assert.False(Gate.gameObject.activeSelf);

            // Titles pair with the opens by index.
            string[] titles = { "IAP-ERRORTITLE", "IAP-SUCCESSTITLE2", "IAP-ERRORTITLE" };
            Action[] opens = { tools.OpenProductNotBoughtPanel, tools.OpenProductRecuperated, tools.OpenProductNotRecuperated };
            for (int i = 0; i < opens.Length; i++)
            {
                opens[i]();
                Assert.Equal(titles[i], Popup.titleInfo.text.text);
                Assert.True(Popup.imagePlusTextPanel.shortButton.gameObject.activeSelf);
                Popup.imagePlusTextPanel.shortButton.onClick.Invoke();
                Assert.False(Popup.parentCanvas.gameObject.activeSelf);
            }

            bool errorClosed = false;
            // The message passed in is not displayed. The panel shows the generic error text.
            tools.OpenErrorPanel("failure", null, () => errorClosed = true);
            Assert.Equal("CAT-Wrong", Popup.imagePlusTextPanel.text.text);
            Popup.imagePlusTextPanel.shortButton.onClick.Invoke();
            Assert.True(errorClosed);
        }

        [Fact]
        public void APopupOrLoaderOpenedOverAnotherTakesItsPlace()
        {
            // the no-internet popup replaced by an error: the next loss of connection shows again
            PopupPanelTools tools = UIManager.PopupTools;
            tools.OpenNoInternetPanel();
            tools.OpenErrorPanel();
            FrameLoop.RunSeconds(1.1f);
            Popup.imagePlusTextPanel.shortButton.onClick.Invoke();
            tools.OpenNoInternetPanel();
            Assert.True(tools.IsNoInternetPanelOpen());
            Assert.Equal("IAP-INTERNET", Popup.imagePlusTextPanel.text.text);
            Assert.True(Popup.parentCanvas.gameObject.activeSelf);

            // the loader opened again while it fades out stays up
            tools.OpenWaitingMango();
            FrameLoop.RunFrames(2);
            tools.CloseWaitingMango();
            FrameLoop.RunFrames(2);
            tools.OpenWaitingMango();
            FrameLoop.RunSeconds(2f);
            Assert.True(tools.WaitingMangoOnScreen);
            Assert.True(Popup.waitingMango.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ClosingAPopupGivesTouchesBackToTheScene()
        {
            UIManager.PopupTools.OpenNoInternetPanel();
            // Touches on the scene are blocked while a popup is open and restored about a second
            // after it closes.
            Assert.False(UIManager.Instance.allowSceneColliders);
            FrameLoop.RunSeconds(1.1f);
            Popup.cancelButtons[0].onClick.Invoke();
            FrameLoop.RunSeconds(1f);
            Assert.True(UIManager.Instance.allowSceneColliders);
        }

        [Fact]
        public void RateUsGoodFeedbackOpensTheStoreBehindTheGateAndBadWritesTheMail()
        {
            Polyglot.LocalizationImporter.ImportTextFile("Drawings-STORE-ANDROID\thttps://play.example/drawings\n" +
                "Drawings-UTM-RATING-ANDROID\t&referrer=rating\n", Polyglot.LocalizationAssetFormat.TSV);
            UIManager.PopupTools.OpenRateUsPanel();
            Assert.True(Popup.rateUsPanel.panel.activeSelf);
            Popup.rateUsPanel.goodFeedbackButton.onClick.Invoke();
            Assert.False(Popup.rateUsPanel.panel.activeSelf);
            // A wrong gate answer opens nothing and leaves the rated flag unset.
            Answer(false);
            Assert.Empty(Application.OpenedUrls);
            Assert.Equal(0, PlayerPrefs.GetInt("clicked_on_rate_us", 0));

            UIManager.PopupTools.OpenRateUsPanel();
            Popup.rateUsPanel.goodFeedbackButton.onClick.Invoke();
            Answer(true);
            Assert.Equal("https://play.example/drawings&referrer=rating", Application.OpenedUrls.Single());
            Assert.Equal(1, PlayerPrefs.GetInt("clicked_on_rate_us", 0));

            UIManager.PopupTools.OpenRateUsPanel();
            Popup.rateUsPanel.badFeedbackButton.onClick.Invoke();
            Answer(true);
            Assert.StartsWith("mailto:feedback@company.example?subject=FEEDBACK", Application.OpenedUrls.Last());

            UIManager.PopupTools.OpenRateUsPanel();
            Popup.rateUsPanel.laterButton.onClick.Invoke();
            Assert.False(Popup.parentCanvas.gameObject.activeSelf);
            // "Later" opens nothing, so only the store and mail URLs are recorded.
            Assert.Equal(2, Application.OpenedUrls.Count);
        }

        [Fact]
        public void PopupBirdFliesInAndFliesOffWhenTappedOnlyOnceArrived()
        {
            UIManager.PopupTools.OpenLikePanel();
            BirdPopupAnimation bird = (BirdPopupAnimation)Popup.titleInfo.birdAnimation;
            Assert.True(bird.gameObject.activeInHierarchy);
            // At 0.3 s the bird still sits at its start, so a tap before arrival is ignored.
            FrameLoop.RunSeconds(0.3f);
            Vector2 start = new Vector2(380, -200);
            Assert.Equal(start, bird.birdParent.anchoredPosition);
            bird.birdButton.onClick.Invoke();

            // By 2.5 s it has reached the target and the talking box is at full scale.
            FrameLoop.RunSeconds(2.5f);
            Assert.Equal(bird.targetPosition.anchoredPosition, bird.birdParent.anchoredPosition);
            Assert.Equal(Vector3.one, bird.talkingBox.localScale);

            bird.birdButton.onClick.Invoke();
            FrameLoop.RunSeconds(0.5f);
            // A tap after arrival sends it up. A second later it is back at the start with the box
            // hidden.
            Assert.True(bird.birdParent.position.y > 100f);
            FrameLoop.RunSeconds(0.5f);
            Assert.Equal(start, bird.birdParent.anchoredPosition);
            Assert.Equal(Vector3.zero, bird.talkingBox.localScale);
        }

        [Fact]
        public void NotificationPanelShowsATabPerPageAndTheLinkPageOpensItsLinkBehindTheGate()
        {
            MessageNotificationsManager messages = MessageNotificationsManager.Instance;
            // The container is set directly, skipping the download. Only the page with an outside
            // link shows the check button.
            messages.MessageNotificationsContainer = JsonUtility.FromJson<MessageNotificationsManager.MessageNotificationElementsContainer>(
                "{\"Elements\":[{\"code\":\"summer\",\"uniqueId\":7,\"pages\":[{\"pageType\":0,\"topButtonLocKey\":\"PAGE-A\"}," +
                "{\"pageType\":1,\"topButtonLocKey\":\"PAGE-B\",\"outsideLink\":\"https://studio.example/summer\"}]}]}");
            Assert.True(messages.ShowNextNotificationIfFound());
            FrameLoop.RunSeconds(0.5f);

            PopupPanel.MessageNotificationPanel panel = Popup.messageNotificationPanel;
            Assert.True(panel.panel.activeInHierarchy);
            Button[] tabs = panel.topButtonsParent.GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "PAGE-A", "PAGE-B" }, tabs.Select(t => t.GetComponentInChildren<Text>().text));
            Assert.False(panel.checkButton.gameObject.activeSelf);
            // The first child of each tab is the selection marker, active only on the selected
            // tab.
            Assert.True(tabs[0].transform.GetChild(0).gameObject.activeSelf);

            tabs[1].onClick.Invoke();
            Assert.Same(messages.OpenedMessage.pages[1], messages.OpenedPage);
            Assert.True(panel.checkButton.gameObject.activeSelf);
            Assert.False(tabs[0].transform.GetChild(0).gameObject.activeSelf);
            Assert.True(tabs[1].transform.GetChild(0).gameObject.activeSelf);

            panel.checkButton.onClick.Invoke();
            Answer(true);
            Assert.Equal(new[] { "https://studio.example/summer" }, Application.OpenedUrls);
            Assert.False(Popup.parentCanvas.gameObject.activeSelf);
            // Following the link marks message 7 read, leaving no notifications.
            Assert.Equal("7", System.IO.File.ReadAllText(Constants.LocalUrls.PersistentDataPath + MessageNotificationsManager.kIdsFileName));
            Assert.False(messages.HasNotifications());
        }

        [Fact]
        public void ParentsMenuOpensNewsFreelyAndAboutAndSettingsBehindTheGate()
        {
            ForParentsMultimenu menu = UIManager.ForParentsTools;
            // News needs no gate. About, reached from news, does, and a wrong answer keeps news
            // showing.
            menu.Open(ForParentsMultimenu.SubmenuType.news, false);
            FrameLoop.RunFrames(5);
            Assert.True(menu.newsMenu.menu.gameObject.activeSelf);
            Assert.False(Gate.gameObject.activeSelf);

            menu.aboutMenu.button.onClick.Invoke();
            Answer(false);
            Assert.False(menu.aboutMenu.menu.gameObject.activeSelf);
            Assert.True(menu.newsMenu.menu.gameObject.activeSelf);

            menu.aboutMenu.button.onClick.Invoke();
            Answer(true);
            Assert.True(menu.aboutMenu.menu.gameObject.activeSelf);
            Assert.False(menu.newsMenu.menu.gameObject.activeSelf);

            // passed once: settings opens without asking again until the menu closes
            menu.settingsMenu.button.onClick.Invoke();
            FrameLoop.RunFrames(3);
            Assert.False(Gate.gameObject.activeSelf);
            Assert.True(menu.settingsMenu.menu.gameObject.activeSelf);
            Assert.False(menu.aboutMenu.menu.gameObject.activeSelf);

            menu.Close();
            FrameLoop.RunFrames(3);
            Assert.False(menu.gameObject.activeSelf);
            // After closing, the gate is asked again, and the menu stays hidden until it is
            // answered.
            menu.Open(ForParentsMultimenu.SubmenuType.about, true);
            FrameLoop.RunFrames(3);
            Assert.False(menu.gameObject.activeSelf);
            Answer(true);
            FrameLoop.RunFrames(3);
            Assert.True(menu.gameObject.activeSelf);
            Assert.True(menu.aboutMenu.menu.gameObject.activeSelf);
        }

        /// <summary>
        /// Three pages, each with its tab button and its content group.
        /// </summary>
        static void RegisterOnBoardingPrefab()
        {
            EngineAssets.RegisterAddressable("Drawings_onboarding", EngineAssets.Prefab("Drawings_onboarding", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Canvas>();
                OnBoardingCanvasBasicController c = go.AddComponent<OnBoardingCanvasBasicController>();
                c.thumbnailImage = Child<Image>(go.transform, "Thumbnail");
                c.closeButtons = new[] { Child<Button>(go.transform, "Close") };
                c.subscribeButton = Child<Button>(go.transform, "Subscribe");
                c.pages = new OnBoardingCanvasBasicController.OnBoardingPage[3];
                for (int i = 0; i < c.pages.Length; i++)
                {
                    c.pages[i] = new OnBoardingCanvasBasicController.OnBoardingPage();
                    c.pages[i].button = Child<Button>(go.transform, "Tab" + i);
                    c.pages[i].buttonText = Child<Text>(c.pages[i].button.transform, "Text");
                    c.pages[i].selectedGroups = new[] { Child<CanvasGroup>(go.transform, "Page" + i) };
                }
            }));
        }

        [Fact]
        public void OnBoardingFromTheSettingsPageAdvancesOnItsTimersJumpsOnTabsAndSavesWhenClosed()
        {
            RegisterOnBoardingPrefab();
            CanvasTools fullVersion = ComposeGetFullVersionCanvas();
            ForParentsSettingsController settings = OpenSettingsPage();
            settings.openOnBoardingButton.onClick.Invoke();
            FrameLoop.RunFrames(5);
            OnBoardingCanvasBasicController onBoarding = Object.FindObjectOfType<OnBoardingCanvasBasicController>();
            Assert.Equal("Drawings_onboarding", onBoarding.name);
            // The index of the first page whose group is active, or -1 when none is.
            Func<int> shown = () => Array.FindIndex(onBoarding.pages, p => p.selectedGroups[0].gameObject.activeSelf);
            Assert.Equal(0, shown());

            // the first page stays 4.5 + 3 s, the next ones 4.5 s
            FrameLoop.RunSeconds(7.2f);
            Assert.Equal(0, shown());
            FrameLoop.RunSeconds(0.6f);
            Assert.Equal(1, shown());
            FrameLoop.RunSeconds(4.7f);
            Assert.Equal(2, shown());
            // The selected tab's text turns white and the others turn gray.
            Assert.Equal(Color.white, onBoarding.pages[2].buttonText.color);
            Assert.Equal(Color.gray, onBoarding.pages[1].buttonText.color);

            onBoarding.pages[0].button.onClick.Invoke();
            // A tab jump restarts the timer: 0.6 + 3.5 = 4.1 s is still under 4.5 s.
            FrameLoop.RunSeconds(0.6f);
            Assert.Equal(0, shown());
            FrameLoop.RunSeconds(3.5f);
            Assert.Equal(0, shown());

            // Closing saves the onboarding as shown and clears the open flag.
            onBoarding.closeButtons[0].onClick.Invoke();
            FrameLoop.RunFrames(2);
            Assert.Null(Object.FindObjectOfType<OnBoardingCanvasBasicController>());
            Assert.Equal(1, PlayerPrefs.GetInt(Constants.PlayerPrefsKeys.kOnBoardingShown, 0));
            Assert.False(UIManager.Instance.onBoardingScreenIsOpen);

            // reopened: subscribe shows the full-version panel, then the carousel goes
            PlayerPrefs.DeleteAll();
            settings.openOnBoardingButton.onClick.Invoke();
            FrameLoop.RunFrames(5);
            Object.FindObjectOfType<OnBoardingCanvasBasicController>().subscribeButton.onClick.Invoke();
            FrameLoop.RunSeconds(0.6f);
            Assert.True(fullVersion.gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<OnBoardingCanvasBasicController>());
            Assert.Equal(1, PlayerPrefs.GetInt(Constants.PlayerPrefsKeys.kOnBoardingShown, 0));
        }

        /// <summary>
        /// Eight candles. Private fields are set by reflection, and each gender gets an instance of
        /// the nested non-public AgeButton stored in "&lt;gender&gt;Button".
        /// </summary>
        static void RegisterWelcomeQuestionsPrefab()
        {
            EngineAssets.RegisterResource("Prefabs/Menus/StartQuestionsCanvas", EngineAssets.Prefab("StartQuestionsCanvas", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Canvas>();
                Transform t = go.transform;
                WelcomeQuestionsController w = go.AddComponent<WelcomeQuestionsController>();
                HorizontalLayoutGroup candles = Child<HorizontalLayoutGroup>(t, "Candles");
                for (int i = 0; i < 8; i++)
                {
                    Child<RectTransform>(candles.transform, "Candle" + i);
                }
                RectTransform monster = Child<RectTransform>(t, "Monster");
                monster.gameObject.AddComponent<Spine.Unity.SkeletonGraphic>();
                Set(w, "panels", new[] { Child<RectTransform>(t, "GenderPanel"), Child<RectTransform>(t, "AgePanel") },
                    "background", Child<CanvasGroup>(t, "Background"), "confirmButton", Child<Button>(t, "Confirm"),
                    "skipButtons", new[] { Child<Button>(t, "Skip") }, "AddAgeButton", Child<Button>(t, "AddAge"),
                    "SubstractAgeButton", Child<Button>(t, "SubstractAge"), "AgeText", Child<Text>(t, "Age"),
                    "cake", Child<RectTransform>(t, "Cake"), "candlesGroup", candles, "nextAgeButton", Child<Button>(t, "NextAge"),
                    "monster", monster, "nextGenderButton", Child<Button>(t, "NextGender"),
                    "previousGenderButton", Child<Button>(t, "PreviousGender"));
                foreach (string gender in new[] { "girl", "boy", "other" })
                {
                    Type type = typeof(WelcomeQuestionsController).GetNestedType("AgeButton", BindingFlags.NonPublic);
                    object ageButton = Activator.CreateInstance(type);
                    Button uiButton = Child<Button>(t, gender);
                    Set(ageButton, "button", uiButton, "monsterPosition", Child<RectTransform>(uiButton.transform, "MonsterPosition"),
                        "selectedImage", Child<RectTransform>(uiButton.transform, "Selected"));
                    Set(w, gender + "Button", ageButton);
                }
            }));
        }

        /// <summary>
        /// The field may hold a Button, a Button array (the first element is used), or an
        /// AgeButton, whose "button" field is read. The wait covers the panel animations.
        /// </summary>
        static Button Click(WelcomeQuestionsController questions, string field)
        {
            object value = typeof(WelcomeQuestionsController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(questions);
            Button button = value as Button ?? (value as Button[] ?? new Button[0]).FirstOrDefault() ?? (Button)value.GetType().GetField("button").GetValue(value);
            button.onClick.Invoke();
            FrameLoop.RunSeconds(0.8f);
            return button;
        }

        [Fact]
        public void WelcomeQuestionsFromTheSettingsPageKeepGenderAndAgeAndSkipOnlyMarksAnswered()
        {
            RegisterWelcomeQuestionsPrefab();
            ForParentsSettingsController settings = OpenSettingsPage();
            Func<WelcomeQuestionsController> open = () =>
            {
                settings.openStartSurveyButton.onClick.Invoke();
                FrameLoop.RunFrames(3);
                return Object.FindObjectOfType<WelcomeQuestionsController>();
            };
            // Answered flag, age and gender as saved in PlayerPrefs.
            Func<object[]> saved = () => new object[] { PlayerPrefs.GetInt(UserData.kAnswered), PlayerPrefs.GetInt(UserData.kAge), PlayerPrefs.GetString(UserData.kGender) };

            // a first answer skipped: answered, nothing chosen kept
            WelcomeQuestionsController questions = open();
            // Next stays hidden until a gender is picked.
            Assert.False(questions.transform.Find("NextGender").gameObject.activeSelf);
            Click(questions, "otherButton");
            Assert.True(questions.transform.Find("NextGender").gameObject.activeSelf);
            Click(questions, "AddAgeButton");
            Click(questions, "skipButtons");
            FrameLoop.RunSeconds(1f);
            Assert.Null(Object.FindObjectOfType<WelcomeQuestionsController>());
            // Skipping marks the survey answered but keeps none of the choices made: age -1,
            // gender "none".
            Assert.Equal(new object[] { 1, -1, "none" }, saved());

            questions = open();
            Button girl = Click(questions, "girlButton");
            // The monster moves under the chosen button's MonsterPosition.
            Assert.Same(girl.transform, questions.transform.Find("girl/MonsterPosition/Monster").parent.parent);
            Assert.True(girl.transform.Find("Selected").gameObject.activeSelf);
            Click(questions, "boyButton");
            // Four steps up and one down end at 2.
            for (int i = 0; i < 4; i++)
            {
                Click(questions, "AddAgeButton");
            }
            Click(questions, "SubstractAgeButton");
            Assert.Equal("2", questions.transform.Find("Age").GetComponent<Text>().text);
            // Skip(1) drops the Candles root, which GetComponentsInChildren includes. Two lit
            // candles match age 2.
            Assert.Equal(new[] { true, true, false }, questions.transform.Find("Candles").GetComponentsInChildren<Transform>(true).Skip(1).Take(3).Select(c => c.gameObject.activeSelf));
            Click(questions, "confirmButton");
            FrameLoop.RunSeconds(1f);
            Assert.Null(Object.FindObjectOfType<WelcomeQuestionsController>());
            // Confirm saves the choices, and boy is stored as "male".
            Assert.Equal(new object[] { 1, 2, "male" }, saved());
            Assert.Equal(UserData.Genre.male, DataManager.UserInfo.Gender);

            // the saved answers shown again; changed then skipped, they stay as saved
            questions = open();
            Assert.Equal("2", questions.transform.Find("Age").GetComponent<Text>().text);
            Click(questions, "AddAgeButton");
            Click(questions, "girlButton");
            Click(questions, "skipButtons");
            FrameLoop.RunSeconds(1f);
            Assert.Equal(new object[] { 1, 2, "male" }, saved());
            Assert.Equal(2, DataManager.UserInfo.Age);
        }

        [Fact]
        public void GetFullVersionButtonOpensThePanelBehindTheGateOrTheErrorPopupWithoutIt()
        {
            GameObject go = new GameObject("Subscribe", typeof(RectTransform), typeof(Button));
            OpenGetFullVersion open = go.AddComponent<OpenGetFullVersion>();
            open.useCalculator = true;
            // The frames let the new component start up before the first click.
            FrameLoop.RunFrames(2);
            go.GetComponent<Button>().onClick.Invoke();
            // With no full-version canvas registered, the error popup opens instead.
            Assert.Equal("IAP-ERRORTITLE", Popup.titleInfo.text.text);
            Assert.True(Popup.parentCanvas.gameObject.activeSelf);

            CanvasTools fullVersion = ComposeGetFullVersionCanvas();
            go.GetComponent<Button>().onClick.Invoke();
            Answer(false);
            Assert.False(fullVersion.gameObject.activeSelf);
            go.GetComponent<Button>().onClick.Invoke();
            Answer(true);
            Assert.True(fullVersion.gameObject.activeSelf);
        }

        /// <summary>
        /// Records only start and return events. The other callbacks are left empty.
        /// </summary>
        void IGoogleAnalyticsLogger.LogStartEvent(string actionName, bool isPanel, bool useScreenName)
        {
            m_gaEvents.Add("start " + actionName);
        }

        void IGoogleAnalyticsLogger.LogReturnEvent(string actionName, bool isPanel, bool useScreenName)
        {
            m_gaEvents.Add("return " + actionName);
        }

        void IGoogleAnalyticsLogger.OnSceneLoadedSetCurrentScenePlusLogs(string sceneName) { }
        void IGoogleAnalyticsLogger.BeforeSceneLoadedLogs(string sceneName) { }
        void IGoogleAnalyticsLogger.OnCurrentScreenChanged(ScreenType screen) { }
        void IGoogleAnalyticsLogger.LogCurrentScreen() { }
    }
}
