using System.Collections.Generic;
using System.Linq;
using ELLEDEX;
using ELLEDEX.IAP;
using JALRITO;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PurchaseTests : EngineTest
    {
        /// <summary>
        /// Records its Name in the shared Calls list each time it is called, so the list's order is
        /// the order the manager called the listeners.
        /// </summary>
        class Listener : IIapOnProductBoughtListener
        {
            public List<string> Calls;
            public string Name;
            public int Priority;
            public int OnProductBoughtPriority() { return Priority; }
            /// <summary>
            /// Accepts only the monthly subscription id, so this listener is called for that
            /// product alone.
            /// </summary>
            public bool CallOnProductBought(string productId) { return productId == "jalrito_sub_monthly2"; }
            public void OnProductBought(string productId) { Calls.Add(Name); }
        }

        /// <summary>
        /// Title text of the shared popup; the tests look in it for a localisation key, not for
        /// translated words.
        /// </summary>
        static string PopupTitle
        {
            get { return UIManager.PopupTools.PopupPanel.titleInfo.text.text; }
        }

        /// <summary>
        /// Fails the test if the main menu scene has not loaded within kMaxFrames frames.
        /// </summary>
        static void Boot()
        {
            Start.Boot.ComposeAssetsAndScenes();
            SceneManager.LoadScene(Start.Program.kManagersScene);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Main_Menu").isLoaded, Start.Program.kMaxFrames));
        }

        /// <summary>Boots the app, then starts the hub's purchase handler, which initialises the store.</summary>
        static void BootWithSubscriptionStore()
        {
            Boot();
            // The subscribed flag is static and outlives each test instance, so it is cleared
            // before Init for every test to start as a free user.
            IAPCarCityWorld.IsSubscribed = false;
            Singleton<IAPCarCityWorld>.Init();
            // Init must leave the purchaser initialised at once, before any frame runs.
            Assert.True(IAPManager.PurchaserIsInitialized());
            // Four seconds of frames so the work started by Init has run before a test buys or
            // restores.
            FrameLoop.RunSeconds(4f);
        }

        [Fact]
        public void RefusedPurchaseLeavesTheUserUnpaid()
        {
            BootWithSubscriptionStore();
            Assert.Equal(TypeOfUser.FREE, IAPManager.GetTypeOfUser());
            // With the default setting this object is shown only to paying users; after two frames
            // it must be hidden for a free user.
            GameObject premiumOnly = new GameObject("PremiumOnly");
            premiumOnly.AddComponent<SetActiveDependingOnUserType>();
            FrameLoop.RunFrames(2);
            Assert.False(premiumOnly.activeSelf);

            // No purchase was allowed beforehand, so this buy is refused: the flag, the saved
            // value and the error title all show it.
            IAPCarCityWorld.Instance.BuySubscribeMonthly();
            FrameLoop.RunSeconds(2f);

            Assert.False(IAPCarCityWorld.IsSubscribed);
            // The PlayerPrefs key is the product id; the default of 0 stands for nothing bought.
            Assert.Equal(0, PlayerPrefs.GetInt("jalrito_sub_monthly2", 0));
            Assert.Contains("IAP-ERRORTITLE", PopupTitle);
        }

        [Fact]
        public void PurchaseLetThroughUnlocksAndCallsListenersInPriorityOrder()
        {
            BootWithSubscriptionStore();
            List<string> calls = new List<string>();
            // Added late-first with priorities 5 and 1. The expected order "early", "late" shows
            // the lower number is called first, whatever the order of registration.
            IAPManager.AddOnProductBoughtListener(new Listener { Calls = calls, Name = "late", Priority = 5 });
            IAPManager.AddOnProductBoughtListener(new Listener { Calls = calls, Name = "early", Priority = 1 });

            // The overlay is given its State and Logs texts so the test can read its state line
            // and its log.
            DebugIAPCarCityWorldCanvas overlay = new GameObject("DebugIAP").AddComponent<DebugIAPCarCityWorldCanvas>();
            overlay.text = Start.ManagersScene.Child<Text>(overlay.transform, "State");
            overlay.logsText = Start.ManagersScene.Child<Text>(overlay.transform, "Logs");

            // Must come right before the buy, or the purchase is refused as in the test above.
            StandInStore.AllowNextPurchase("jalrito_sub_monthly2");
            IAPCarCityWorld.Instance.BuySubscribeMonthly();
            FrameLoop.RunSeconds(2f);

            Assert.True(IAPCarCityWorld.IsSubscribed);
            Assert.Contains("Product bought: jalrito_sub_monthly2", overlay.logsText.text);
            Assert.StartsWith("IsSubscribed: True", overlay.text.text);
            Assert.Equal(TypeOfUser.FULL, IAPManager.GetTypeOfUser());
            Assert.Equal(1, PlayerPrefs.GetInt("jalrito_sub_monthly2", 0));
            Assert.Equal(new[] { "early", "late" }, calls);
            Assert.Contains("LIKE-2TITLE", PopupTitle);
        }

        [Fact]
        public void RestoreWithNothingToRestoreSaysSo()
        {
            BootWithSubscriptionStore();
            IAPManager.Instance.RestorePurchases();
            FrameLoop.RunSeconds(3f);

            Assert.False(IAPCarCityWorld.IsSubscribed);
            Assert.Contains("IAP-ERRORTITLE", PopupTitle);
        }

        [Fact]
        public void SubscriptionFileIsKeptEncryptedAndReadBack()
        {
            BootWithSubscriptionStore();
            // Values chosen only to check the round trip: an expired flag and a file time of 42.
            IAPManager.SubscriptionReceiptInfo saved = new IAPManager.SubscriptionReceiptInfo { productId = "jalrito_sub_year2", isExpired = true, finishDateFileTime = 42 };
            IAPManager.Instance.SaveLocalSubscriptionReceipt(saved);

            // One file per product, named by its id plus ".data". The product id must not appear
            // in the file's text.
            string file = System.IO.File.ReadAllText(ELLEDEX.Constants.LocalUrls.PersistentDataPath + "jalrito_sub_year2.data");
            Assert.DoesNotContain("jalrito", file);
            IAPManager.SubscriptionReceiptInfo read = IAPManager.Instance.GetLocalSubscription("jalrito_sub_year2");
            Assert.Equal("jalrito_sub_year2", read.productId);
            Assert.True(read.isExpired);
            Assert.Equal(42, read.finishDateFileTime);
            // A product that was never saved reads back as null.
            Assert.Null(IAPManager.Instance.GetLocalSubscription("jalrito_sub_monthly2"));
        }

        [Fact]
        public void TheWaitingLoaderGivesWayToTheStoresAnswer()
        {
            BootWithSubscriptionStore();
            PopupPanel popup = UIManager.PopupTools.PopupPanel;
            // A refused buy, an allowed buy and a restore. After each, the popup must be up and
            // the waiting loader hidden.
            System.Action[] asks =
            {
                IAPCarCityWorld.Instance.BuySubscribeMonthly,
                () => { StandInStore.AllowNextPurchase("jalrito_sub_monthly2"); IAPCarCityWorld.Instance.BuySubscribeMonthly(); },
                IAPManager.Instance.RestorePurchases
            };
            foreach (System.Action ask in asks)
            {
                ask();
                FrameLoop.RunSeconds(3f);
                Assert.True(popup.parentCanvas.gameObject.activeSelf);
                Assert.False(UIManager.PopupTools.WaitingMangoOnScreen);
                Assert.False(popup.waitingMango.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ASubscriberIsShownThePremiumObjects()
        {
            BootWithSubscriptionStore();
            StandInStore.AllowNextPurchase("jalrito_sub_monthly2");
            IAPCarCityWorld.Instance.BuySubscribeMonthly();
            FrameLoop.RunSeconds(2f);
            GameObject premiumOnly = new GameObject("PremiumOnly");
            premiumOnly.AddComponent<SetActiveDependingOnUserType>();
            GameObject freeOnly = new GameObject("FreeOnly");
            freeOnly.AddComponent<SetActiveDependingOnUserType>().activeIfPremiumOrSubscribedUser = false;
            FrameLoop.RunFrames(2);
            Assert.True(premiumOnly.activeSelf);
            Assert.False(freeOnly.activeSelf);
        }

        [Fact]
        public void PaywallPurchaseWaitsForTheParentsGate()
        {
            BootWithSubscriptionStore();
            Button monthly = Start.ManagersScene.Child<Button>(null, "Monthly");
            Paywall(paywall => paywall.monthlyButtons = new[] { monthly });

            StandInStore.AllowNextPurchase("jalrito_sub_monthly2");
            monthly.onClick.Invoke();
            FrameLoop.RunFrames(2);
            CalculatorVerificationV2 gate = UIManager.Instance.ParentsVerificator;
            Assert.True(gate.gameObject.activeSelf);
            Assert.False(IAPCarCityWorld.IsSubscribed);

            // The question reads "a x b"; the answer is typed one digit at a time, e.g. "7 x 8"
            // gives 56, so button 5 and then button 6. Subtracting '0' turns a digit character
            // into its button index.
            string[] factors = gate.questionText.text.Split(" x ");
            foreach (char digit in (int.Parse(factors[0]) * int.Parse(factors[1])).ToString())
            {
                gate.numberButtons[digit - '0'].onClick.Invoke();
            }
            gate.okButton.onClick.Invoke();
            FrameLoop.RunSeconds(2f);

            Assert.True(IAPCarCityWorld.IsSubscribed);
        }

        [Fact]
        public void PaywallAnnualLabelShowsTheYearlyPriceAndItsMonthlyShare()
        {
            BootWithSubscriptionStore();
            Text annual = Start.ManagersScene.Child<Text>(null, "Annual");
            // The paywall replaces "---" with the yearly price and "***" with a twelfth of it:
            // $0.99 / 12 = 0.0825, shown as $0.08.
            annual.text = "--- a year (*** a month)";
            Paywall(paywall => paywall.annualTexts = new[] { annual });
            Assert.Equal("$0.99 a year ($0.08 a month)", annual.text);
        }

        /// <summary>The hub's paywall as its prefab holds it, with the buttons or labels the test hands it.</summary>
        static void Paywall(System.Action<SubscribePanelJALRITO> fill)
        {
            // Built inactive so that Awake and OnEnable wait until fill has set the fields;
            // activating the root then runs them with the fields in place.
            GameObject root = new GameObject("SubscribePanel", typeof(RectTransform));
            root.SetActive(false);
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasGroup>();
            SubscribePanelJALRITO paywall = root.AddComponent<SubscribePanelJALRITO>();
            new GameObject("Content", typeof(RectTransform)).transform.SetParent(root.transform, false);
            fill(paywall);
            root.SetActive(true);
            FrameLoop.RunFrames(2);
        }

        [Fact]
        public void ShopPanelListsTheCatalogueProducts()
        {
            Boot();
            IAPGameProductsListScriptableObject catalogue = ScriptableObject.CreateInstance<IAPGameProductsListScriptableObject>();
            catalogue.fullGame = Product("drawings_full");
            catalogue.categories = new[]
            {
                new IAPGameProductsListScriptableObject.Category { categoryId = "packs", products = new List<IAPProductDataScriptableObject> { Product("pack_a"), Product("pack_b") } }
            };

            GameObject root = new GameObject("GetFullVersion", typeof(RectTransform));
            // Inactive until every field below is set, for the same reason as in Paywall.
            root.SetActive(false);
            root.AddComponent<Canvas>();
            CanvasGroup group = root.AddComponent<CanvasGroup>();
            GetFullVersionCanvasWithCarCityWorld shop = root.AddComponent<GetFullVersionCanvasWithCarCityWorld>();
            shop.IAPCatalogue = catalogue;
            shop.categoriesParent = Start.ManagersScene.Child<RectTransform>(root.transform, "Categories");
            shop.productsParent = Start.ManagersScene.Child<RectTransform>(root.transform, "Products");
            shop.productsScroller = Start.ManagersScene.Child<ScrollRect>(root.transform, "Scroll");
            shop.fadeCanvasGroup = Start.ManagersScene.Child<CanvasGroup>(root.transform, "Fade");
            shop.jalritoImage = Start.ManagersScene.Child<Image>(root.transform, "JALRITO");
            shop.pages = new[] { new GetFullVersionCanvasWithCarCityWorld.JALRITOPage { selectedGroups = new CanvasGroup[0] } };
            shop.getFullVersionButton = ShopButton(root.transform);
            shop.productElementPrefab = ShopButton(null);
            shop.categorySelectorButtonPrefab = EngineAssets.Prefab("Category", go =>
            {
                IAPCategorySelector selector = go.AddComponent<IAPCategorySelector>();
                selector.button = go.AddComponent<Button>();
                selector.text = Start.ManagersScene.Child<Text>(go.transform, "Text");
                selector.separator = new GameObject("Separator");
                selector.separator.transform.SetParent(go.transform);
            }).GetComponent<IAPCategorySelector>();
            root.SetActive(true);
            FrameLoop.RunFrames(2);

            shop.Open();
            FrameLoop.RunSeconds(2f);

            // Product sets each title key to the id, so the titles read back as the ids, in the
            // category's order.
            Assert.Equal(new[] { "pack_a", "pack_b" }, shop.productsParent.GetComponentsInChildren<IAPButtonBehaviour>().Select(b => b.titleText.text));
            Assert.Equal("drawings_full", shop.getFullVersionButton.titleText.text);
            Assert.Equal("$0.99", shop.productsParent.GetComponentsInChildren<IAPButtonBehaviour>()[0].priceText.text);
        }

        static IAPProductDataScriptableObject Product(string id)
        {
            IAPProductDataScriptableObject product = ScriptableObject.CreateInstance<IAPProductDataScriptableObject>();
            product.storeProductId = id;
            product.titleLocalizedKey = id;
            return product;
        }

        static IAPButtonBehaviour ShopButton(Transform parent)
        {
            // With no parent, it builds the "Product" prefab used for each listed product;
            // otherwise it builds a scene object under that parent.
            GameObject go = parent == null ? EngineAssets.Prefab("Product", null) : new GameObject("FullVersion");
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }
            IAPButtonBehaviour button = go.AddComponent<IAPButtonBehaviour>();
            button.titleText = Start.ManagersScene.Child<Text>(go.transform, "Title");
            button.priceText = Start.ManagersScene.Child<Text>(go.transform, "Price");
            return button;
        }
    }
}
