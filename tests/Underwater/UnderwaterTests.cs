using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CU;
using CU.Constants;
using CU.IAP;
using CU.Manager;
using DORVEVO;
using ELLEDEX;
using JALRITO.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityPooler;
using Xunit;

namespace Tests.Underwater
{
    /// <summary>
    /// The underwater app booted by GameManagerUnderwater (its data from the shipped asset, the
    /// player from the prefab composed here), its scenes opened through ScenesManager and composed as
    /// the project holds them, driven by mouse touches through TouchManager.
    /// </summary>
    public class UnderwaterTests : EngineTest
    {
        private const string kPlayerAddress = "Underwater/Prefabs/Player/PlayerControllerUnderwater.prefab";

        public override void Dispose()
        {
            ScriptableObjectAddressable<PlayerCustomizationData>.Instance = null;
            typeof(GameManagerUnderwater).GetProperty("PlayerCustomization").SetValue(null, null);
            GameManagerJALRITO.SetLocalApp((string)null);
            base.Dispose();
        }

        // ---------------------------------------------------------------- composition

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        private static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        private static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            GameObject go = Go(name, parent, typeof(RectTransform));
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        /// <summary>
        /// The player prefab: movement, customization and controller on the root; the triggerer
        /// (a kinematic body on the player layer) and Carl's Spine, trail and sprites under the pivots.
        /// </summary>
        private static GameObject PlayerPrefab()
        {
            return EngineAssets.Prefab("PlayerControllerUnderwater", root =>
            {
                PlayerMovement movement = root.AddComponent<PlayerMovement>();
                movement.rotationZPivot = Go("PivotZ", root.transform).transform;
                movement.rotationXPivot = Go("PivotX", movement.rotationZPivot).transform;
                Set(movement, "player", root.transform);
                GameObject triggerer = Go("Triggerer", root.transform);
                triggerer.layer = (int)GameConstants.Layers.PLAYER;
                triggerer.AddComponent<PlayerTriggerer>();
                triggerer.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                triggerer.GetComponent<CircleCollider2D>().radius = 1f;
                GameObject carl = Go("Carl", movement.rotationXPivot);
                PlayerAnimation animation = carl.AddComponent<PlayerAnimation>();
                animation.spine = carl.AddComponent<SkeletonAnimation>();
                animation.particles = Go("Trail", carl.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                PlayerCustomization customization = root.AddComponent<PlayerCustomization>();
                customization.bodyRenderer = Add<SpriteRenderer>("Body", carl.transform);
                customization.detailRenderer = Add<SpriteRenderer>("Sticker", carl.transform);
                customization.doorRenderer = Add<SpriteRenderer>("Door", carl.transform);
                PlayerControllerUnderwater controller = root.AddComponent<PlayerControllerUnderwater>();
                Set(controller, "playerGameObject", root);
                Set(controller, "playerCustomization", customization);
            });
        }

        /// <summary>
        /// The managers GameManager starts, then GameManagerUnderwater.InitializeGame.
        /// </summary>
        private static PlayerCustomizationData Boot()
        {
            Singleton<AddressablesManager>.Init();
            Singleton<ScenesManager>.Init();
            Singleton<SoundManager>.Init();
            Singleton<TouchManager>.Init();
            Singleton<UnityAnalyticsManager>.Init();
            // UIManager's own Start wants the managers' scene overlays, which are not composed here
            Singleton<UIManager>.Init();
            Singleton<UIManager>.Instance.enabled = false;
            EngineAssets.RegisterAddressable(kPlayerAddress, PlayerPrefab());
            FrameLoop.RunUntil(() => AddressablesManager.IsAddressablesInitialized, 10);

            bool initialized = false;
            GameManagerUnderwater manager = Go("Underwater_GameManager").AddComponent<GameManagerUnderwater>();
            manager.AddOnGameInitializedListener(() => initialized = true);
            manager.InitializeGame();
            Assert.True(FrameLoop.RunUntil(() => initialized, 60));
            FrameLoop.RunFrames(2);
            return GameManagerUnderwater.PlayerCustomization;
        }

        /// <summary>
        /// Loads a scene as the app does (fade, unload, OnSceneLoaded); the scene holds the camera and
        /// what compose makes.
        /// </summary>
        private static void Open(string scene, Action compose = null)
        {
            SceneManager.RegisterScene(scene, s =>
            {
                GameObject camera = Go("Main Camera", null, typeof(Camera));
                camera.tag = "MainCamera";
                camera.transform.position = new Vector3(0f, 0f, -10f);
                camera.GetComponent<Camera>().orthographicSize = 10f;
                compose?.Invoke();
            });
            Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable(scene);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == scene && !Singleton<ScenesManager>.Instance.IsFading, 600));
        }

        private static void Touch(Vector3 world, bool down, int frames = 1)
        {
            Input.SetMouse(Camera.main.WorldToScreenPoint(world), down);
            FrameLoop.RunFrames(frames);
        }

        private static void Tap(Vector3 world)
        {
            Touch(world, true);
            Touch(world, false, 2);
        }

        private static void Drag(Vector3 from, Vector3 to, int steps = 20)
        {
            for (int i = 1; i <= steps; i++)
            {
                Touch(Vector3.Lerp(from, to, (float)i / steps), true);
            }
        }

        private static GameObject CoinPrefab()
        {
            return EngineAssets.Prefab("coin", go =>
            {
                go.AddComponent<CircleCollider2D>().isTrigger = true;
                Go("Sprite", go.transform, typeof(SpriteRenderer));
                go.AddComponent<ScoreAdder>();
                go.AddComponent<PoolableGameObject>();
            });
        }

        /// <summary>
        /// A map start: the player's top and bottom limits and where the player starts.
        /// </summary>
        private static void MapStart(Vector3 start, float top, float bottom)
        {
            ClamperTopBottomPositions clamp = Go("player_clamp_positions").AddComponent<ClamperTopBottomPositions>();
            clamp.Type = ClamperTopBottomPositions.ClamperType.Player;
            clamp.topPos = Go("Top", clamp.transform).transform;
            clamp.topPos.position = new Vector3(0f, top, 0f);
            clamp.bottomPos = Go("Bottom", clamp.transform).transform;
            clamp.bottomPos.position = new Vector3(0f, bottom, 0f);
            Go("PlayerStart").AddComponent<SetPlayerStartPosition>().transform.position = start;
        }

        private static Button Button(string name, Transform parent)
        {
            return Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        }

        /// <summary>
        /// The paintshop scene: a scroll list per kind (a scroll looper over a grid) with its item
        /// template (button image, product image as child 0, star as child 1), confirm and back.
        /// </summary>
        private static PaintshopController Paintshop()
        {
            GameObject canvas = Ui("PaintshopCanvas", null, typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            PaintshopController shop = canvas.AddComponent<PaintshopController>();
            shop.confirmButton = Button("Confirm", canvas.transform);
            shop.goBackButton = Button("Back", canvas.transform);
            shop.productBoughtParticles = Add<ParticleSystem>("BoughtParticles", canvas.transform);
            shop.productSelectedParticles = Add<ParticleSystem>("SelectedParticles", canvas.transform);
            UIScrollLooper[] lists = new UIScrollLooper[2];
            PaintshopUICustomizationElement[] templates = new PaintshopUICustomizationElement[2];
            for (int i = 0; i < 2; i++)
            {
                lists[i] = Ui("List" + i, canvas.transform, typeof(ScrollRect)).AddComponent<UIScrollLooper>();
                lists[i].autoInitOnAwake = false;
                lists[i].scrollRect = lists[i].GetComponent<ScrollRect>();
                lists[i].scrollRect.content = Ui("Content", lists[i].transform).GetComponent<RectTransform>();
                lists[i].gridLayout = lists[i].scrollRect.content.gameObject.AddComponent<BasicGridLayout>();
                Button item = Button("Item", canvas.transform);
                Ui("Image", item.transform, typeof(Image));
                Ui("Star", item.transform, typeof(Image));
                templates[i] = item.gameObject.AddComponent<PaintshopUICustomizationElement>();
                templates[i].customization = new PlayerCustomizationElement();
            }
            shop.costumesUIScrollLooper = lists[0];
            shop.costumesUIPrefab = templates[0];
            shop.detailsUIScrollLooper = lists[1];
            shop.detailsUIPrefab = templates[1];
            return shop;
        }

        /// <summary>
        /// The connect-the-dots scene: the score canvas, the map pools (coins and coin spawners) and
        /// the controller with its outline, background, tutorial finger and reward spawner; the first
        /// shape is already in the scene.
        /// </summary>
        private static MinigameConnectionsController Minigame(GameObject shape)
        {
            ScoreCanvasController score = Ui("ScoreCanvas", null, typeof(Canvas)).AddComponent<ScoreCanvasController>();
            score.unlockCanvasGroup = Ui("Unlock", score.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            MapPoolableObjects pools = Go("MapPoolableObjects").AddComponent<MapPoolableObjects>();
            pools.poolableObjects = new List<PoolableObject>();
            foreach (string code in new[] { "coin", "coin_spawner" })
            {
                pools.poolableObjects.Add(new PoolableObject { code = code, resourcesPath = "Prefabs/Coins/" + code, startingNumber = 4, persistBetweenScenes = true });
            }

            MinigameConnectionsController controller = Go("MinigameConnections").AddComponent<MinigameConnectionsController>();
            Set(controller, "selectedNumberOutline", Go("Outline", controller.transform, typeof(SpriteRenderer)).transform);
            controller.background = Add<SpriteRenderer>("Background", controller.transform);
            controller.tutorialFinger = Add<SpriteRenderer>("TutorialFinger", controller.transform);
            controller.tutorialGroup = controller.tutorialFinger.gameObject;
            controller.tutorialTrail = Add<TrailRenderer>("Trail", controller.tutorialFinger.transform);
            controller.tutorialGroup.SetActive(false);
            controller.soundIncorrect = "SFX/connections_wrong";
            Go("RewardSpawner", controller.transform).AddComponent<MinigameRewardCoinsSpawner>();
            Set(controller.GetComponentInChildren<MinigameRewardCoinsSpawner>(), "m_poppingStarsPosition", controller.transform);
            controller.connectionShapeGroups = new[] { new MinigameConnectionsController.ConnectionShapes { id = "stars", shapesFromResources = new[] { "shape_star" } } };
            UnityEngine.Object.Instantiate(shape);
            return controller;
        }

        /// <summary>
        /// A shape of three numbers: 1 at (-6, 0), 2 at (0, 4), 3 at (6, 0), and its line.
        /// </summary>
        private static GameObject ShapePrefab(string name = "shape_star")
        {
            return EngineAssets.Prefab(name, go =>
            {
                ConnectPointsCreator piece = go.AddComponent<ConnectPointsCreator>();
                piece.lineRenderer = go.AddComponent<LineRenderer>();
                piece.points = new Transform[3];
                for (int i = 0; i < 3; i++)
                {
                    piece.points[i] = Go((i + 1).ToString(), go.transform, typeof(SpriteRenderer)).transform;
                    piece.points[i].localPosition = new Vector3(-6f + 6f * i, (i % 2) * 4f, 0f);
                }
            });
        }

        private static MainMenuCanvas MainMenu()
        {
            GameObject canvas = Ui("MainMenuCanvas", null, typeof(Canvas), typeof(CanvasGroup));
            MainMenuCanvas menu = canvas.AddComponent<MainMenuCanvas>();
            menu.forParentsButton = Button("ForParents", canvas.transform);
            menu.rateUsButton = Button("RateUs", canvas.transform);
            MapButton[] maps = new MapButton[4];
            for (int i = 0; i < 4; i++)
            {
                maps[i] = new MapButton { sceneToLoad = SceneNames.SceneName.SummerMap + i };
                maps[i].button = Button(maps[i].sceneToLoad.ToString(), canvas.transform);
                maps[i].image = Ui("Image", maps[i].button.transform, typeof(Image)).GetComponent<Image>();
            }
            menu.summerButton = maps[0];
            menu.winterButton = maps[1];
            menu.nightButton = maps[2];
            menu.alienButton = maps[3];
            return menu;
        }

        // ---------------------------------------------------------------- tests

        [Fact]
        public void TheBootWearsTheFreeItemsAndALockedMapOpensThePurchasePanelUnpaidWhileTheFreeMapLoads()
        {
            PlayerCustomizationData data = Boot();
            Assert.Equal("Underwater", GameManagerJALRITO.LocalAppCode);
            Assert.Equal(4, data.customizationCostumes.Length);
            Assert.Equal("costume_default", PlayerControllerUnderwater.Customization.currentCostume.name);
            Assert.Equal(1, PlayerPrefs.GetInt("costume_default"));
            MainMenuCanvas menu = null;
            CanvasGroup store = null;
            Open("Underwater_Main_Menu", () =>
            {
                menu = MainMenu();
                store = Ui("GetFullVersionCanvas", null, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasTools)).GetComponent<CanvasGroup>();
                Singleton<UIManager>.Instance.SetGetFullVersionCanvas(store.GetComponent<CanvasTools>());
                store.gameObject.SetActive(false);
            });
            FrameLoop.RunFrames(2);

            menu.winterButton.button.onClick.Invoke();
            FrameLoop.RunSeconds(1f);
            Assert.True(store.gameObject.activeSelf);
            Assert.Equal(1f, store.alpha, 2);
            Assert.False(IAPUnderwater.WinterProductBought);
            Assert.Equal("Underwater_Main_Menu", SceneManager.GetActiveScene().name);

            menu.summerButton.button.onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Underwater_Summer_Map", 600));
        }

        [Fact]
        public void DraggingMovesTheSubmarineTowardTheFingerWithinTheMapAndATapSendsItThere()
        {
            Boot();
            Open("Underwater_Summer_Map", () => MapStart(new Vector3(-4f, 0f, 0f), 5f, -8f));
            GameObject player = PlayerControllerUnderwater.GameObject;
            Assert.Equal(new Vector3(-4f, 0f, 0f), player.transform.position);

            // a finger put on the submarine drags it: up and right, past the top of the map
            Touch(player.transform.position, true, 2);
            Drag(new Vector3(-4f, 0f, 0f), new Vector3(2f, 9f, 0f), 60);
            Touch(new Vector3(2f, 9f, 0f), true, 60);
            Assert.InRange(player.transform.position.x, 0.5f, 2f);
            Assert.Equal(5f, player.transform.position.y, 3);
            Touch(new Vector3(2f, 9f, 0f), false, 2);

            // a short tap sends it to the point
            Tap(new Vector3(6f, -3f, 0f));
            Assert.True(FrameLoop.RunUntil(() => PlayerControllerUnderwater.Movement.InPosition(), 900));
            Assert.Equal(new Vector3(6f, -3f, 0f), player.transform.position);
        }

        [Fact]
        public void ACoinTouchedAddsToScoreAndStarsAndUnlocksTheNextItemWhenItsPriceIsReached()
        {
            PlayerPrefs.SetInt(ScoreManager.kScore, 10);
            PlayerPrefs.SetInt(ScoreManager.kStars, 3);
            PlayerCustomizationData data = Boot();
            Open("Underwater_Summer_Map", () => MapStart(new Vector3(-8f, -4f, 0f), 5f, -8f));
            GameObject prefab = CoinPrefab();
            ScoreAdder[] coins = new ScoreAdder[2];
            for (int i = 0; i < 2; i++)
            {
                coins[i] = GameObjectPool.Get(prefab).GetComponent<ScoreAdder>();
                coins[i].transform.position = new Vector3(-8f + 8f * i, 4f, 0f);
                coins[i].Init();
            }
            FrameLoop.RunSeconds(1.1f);

            // tapped by the finger: one more coin and star, the first item (5 stars) still locked
            Tap(coins[0].transform.position);
            Assert.Equal(11, ScoreManager.Score);
            Assert.Equal(4, ScoreManager.Stars);
            Assert.False(data.customizationOrderToBuy[0].bought);
            Assert.True(FrameLoop.RunUntil(() => PlayerControllerUnderwater.Movement.InPosition(), 600));

            // reached by the submarine on its way: the fifth star buys the pirate costume
            Tap(new Vector3(6f, 4f, 0f));
            Assert.True(FrameLoop.RunUntil(() => coins[1].IsConsumed, 600));
            Assert.Equal(12, ScoreManager.Score);
            Assert.Equal(0, ScoreManager.Stars);
            Assert.True(data.customizationOrderToBuy[0].bought);
            Assert.True(data.customizationCostumes[1].justBought);
            Assert.Equal(1, PlayerPrefs.GetInt("costume_pirate"));
            Assert.Equal(12, PlayerPrefs.GetInt(ScoreManager.kScore));
        }

        [Fact]
        public void ThePaintshopEquipsAnOwnedItemAndBackRevertsAnUnboughtPreviewAndReturnsToTheMap()
        {
            PlayerPrefs.SetInt("costume_pirate", 1);
            Boot();
            Open("Underwater_Summer_Map", () => MapStart(Vector3.zero, 5f, -8f));
            PaintshopController shop = null;
            Open("Underwater_Paintshop", () => shop = Paintshop());
            FrameLoop.RunSeconds(2f);
            PlayerCustomization player = PlayerControllerUnderwater.Customization;
            Func<string, Button> item = name => shop.costumesUIScrollLooper.scrollRect.content.Find(name).GetComponent<Button>();
            Assert.Equal(4, shop.costumesUIScrollLooper.scrollRect.content.childCount);

            item("costume_pirate").onClick.Invoke();
            Assert.Equal("costume_pirate", player.currentCostume.name);
            Assert.True(shop.confirmButton.gameObject.activeSelf);

            item("costume_shark").onClick.Invoke();
            Assert.Equal("costume_shark", player.currentCostume.name);
            Assert.False(shop.confirmButton.gameObject.activeSelf);
            Assert.Equal("costume_pirate", ScriptableObjectAddressable<PlayerCustomizationData>.Instance.currentCostume.name);

            shop.goBackButton.onClick.Invoke();
            Assert.Equal("costume_pirate", player.currentCostume.name);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Underwater_Summer_Map", 600));
            Assert.Equal(string.Empty, PlayerPrefs.GetString("current_costume"));
        }

        [Fact]
        public void TheDotsJoinedInOrderGiveTheRewardAndANewShapeWhileAWrongNumberDoesNotAdvance()
        {
            Boot();
            GameObject shape = ShapePrefab();
            EngineAssets.RegisterAddressable("Underwater/Addressable_Resources/Prefabs/Minigames/Minigame_Connections/shape_star.prefab", shape);
            EngineAssets.RegisterAddressable("Underwater/Addressable_Resources/Prefabs/Coins/coin.prefab", CoinPrefab());
            EngineAssets.RegisterAddressable("Underwater/Addressable_Resources/Prefabs/Coins/coin_spawner.prefab",
                EngineAssets.Prefab("coin_spawner", go => { go.AddComponent<CoinSpawner>(); go.AddComponent<PoolableGameObject>(); }));
            MinigameConnectionsController controller = null;
            Open("Underwater_Minigame_Connections", () => controller = Minigame(shape));
            ConnectPointsCreator piece = controller.currentConnectionPiece;
            Vector3[] dots = piece.points.Select(p => p.position).ToArray();
            int score = ScoreManager.Score;
            Assert.False(PlayerControllerUnderwater.GameObject.activeSelf);

            // starting on the 2, then dragging from the 1 onto the 3: the error, nothing joined
            Tap(dots[1]);
            Assert.Equal(-1, piece.currentPointIndex);
            Touch(dots[0], true, 2);
            Drag(dots[0], dots[2]);
            Assert.Equal(0, piece.currentPointIndex);
            Assert.Equal(2, Debug.Lines.Count(l => l.Contains("Sound not found: SFX/connections_wrong")));

            // on to the 2 and the 3: the round ends with reward coins, then a new shape comes
            Drag(dots[2], dots[1]);
            Assert.Equal(1, piece.currentPointIndex);
            Drag(dots[1], dots[2]);
            Touch(dots[2], false, 2);
            Assert.True(piece.inEndingConnected);
            FrameLoop.RunSeconds(5f);
            Assert.True(ScoreManager.Score > score);
            Assert.True(FrameLoop.RunUntil(() => controller.currentConnectionPiece != null && controller.currentConnectionPiece != piece, 300));
            Assert.True(piece == null);
            Assert.Equal(-1, controller.currentConnectionPiece.currentPointIndex);
        }

        [Fact]
        public void ThePaintshopShowsEachItemsImage()
        {
            Boot();
            Open("Underwater_Summer_Map", () => MapStart(Vector3.zero, 5f, -8f));
            PaintshopController shop = null;
            Open("Underwater_Paintshop", () => shop = Paintshop());
            FrameLoop.RunSeconds(2f);

            Image[] images = new[] { shop.costumesUIScrollLooper, shop.detailsUIScrollLooper }
                .SelectMany(l => l.scrollRect.content.GetComponentsInChildren<PaintshopUICustomizationElement>())
                .Select(e => e.transform.GetChild(0).GetComponent<Image>()).ToArray();
            Assert.Equal(8, images.Length);
            Assert.All(images, i => Assert.NotNull(i.sprite));
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("Could not retrive sprite for disguise!"));
        }

        [Fact]
        public void WithTwoShapeGroupsTheNextShapeIsNeverFromTheSameGroup()
        {
            Boot();
            GameObject star = ShapePrefab();
            foreach (string name in new[] { "shape_boat", "shape_fish" })
            {
                EngineAssets.RegisterAddressable("Underwater/Addressable_Resources/Prefabs/Minigames/Minigame_Connections/" + name + ".prefab", ShapePrefab(name));
            }
            EngineAssets.RegisterAddressable("Underwater/Addressable_Resources/Prefabs/Coins/coin.prefab", CoinPrefab());
            EngineAssets.RegisterAddressable("Underwater/Addressable_Resources/Prefabs/Coins/coin_spawner.prefab",
                EngineAssets.Prefab("coin_spawner", go => { go.AddComponent<CoinSpawner>(); go.AddComponent<PoolableGameObject>(); }));
            UnityEngine.Random.InitState(3);
            MinigameConnectionsController controller = null;
            Open("Underwater_Minigame_Connections", () =>
            {
                controller = Minigame(star);
                controller.connectionShapeGroups = new[] { "boat", "fish" }
                    .Select(id => new MinigameConnectionsController.ConnectionShapes { id = id, shapesFromResources = new[] { "shape_" + id } }).ToArray();
            });

            List<string> shown = new List<string>();
            for (int round = 0; round < 8; round++)
            {
                ConnectPointsCreator piece = controller.currentConnectionPiece;
                FrameLoop.RunSeconds(0.5f);
                Vector3[] dots = piece.points.Select(p => p.position).ToArray();
                Touch(dots[0], true, 2);
                Drag(dots[0], dots[1]);
                Drag(dots[1], dots[2]);
                Touch(dots[2], false, 2);
                Assert.True(piece.inEndingConnected);
                Assert.True(FrameLoop.RunUntil(() => controller.currentConnectionPiece != piece, 900));
                shown.Add(controller.currentConnectionPiece.name);
            }
            Assert.Equal(8, shown.Count(n => n.StartsWith("shape_boat") || n.StartsWith("shape_fish")));
            Assert.All(Enumerable.Range(1, 7), i => Assert.NotEqual(shown[i - 1], shown[i]));
        }

        [Fact]
        public void NearACreatureTheSubmarineWatchesItsPrimaryAnimationAndGetsControlBack()
        {
            Boot();
            SpineAnimationBase fish = null;
            CinematicBars bars = null;
            Open("Underwater_Summer_Map", () =>
            {
                MapStart(new Vector3(-12f, 0f, 0f), 5f, -8f);
                bars = Ui("Bars", null, typeof(CinematicBars)).GetComponent<CinematicBars>();
                bars.topBar = Ui("Top", bars.transform).GetComponent<RectTransform>();
                Camera.main.gameObject.AddComponent<CameraMapUnderwater>().WidescreenEffect = bars;
                Singleton<UpdateOnPlayerDistanceManager>.Init();
                fish = Go("Fish").AddComponent<SpineAnimationBase>();
                fish.transform.position = new Vector3(6f, 0f, 0f);
                fish.idleLoopAnimation = fish.idleLoopEndedAnimation = "idle";
                fish.activeAnimationName = "action";
                fish.setScaleTransformsActiveAnimation = new Transform[0];
                fish.InitData(true, false);
            });
            bool finished = false;
            SpineAnimationBase.OnPrimaryAnimationFinished = () => finished = true;

            // the zone (12 around the fish) counts 1.7 s, then the sub goes to its place and turns
            Tap(new Vector3(-2f, 0f, 0f));
            Assert.True(FrameLoop.RunUntil(() => SpineAnimationBase.InPrimaryAnimation, 300));
            Assert.False(PlayerControllerUnderwater.Movement.AllowTouchMovement);
            Assert.True(FrameLoop.RunUntil(() => bars.topBar.localScale.y == 1f, 120));
            Assert.True(FrameLoop.RunUntil(() => finished, 600));
            SpineAnimationBase.OnPrimaryAnimationFinished = null;
            Assert.Equal(fish.carlPosition.position, PlayerControllerUnderwater.Transform.position);
            Assert.True(PlayerControllerUnderwater.Movement.AllowTouchMovement);
            Assert.True(fish.activeAnimationLaunched);
        }

        [Fact]
        public void ACreatureWhoseTapWaitsForADistanceResetPlaysAgainOnlyAfterThePlayerWentAway()
        {
            Boot();
            SpineAnimationBase fish = null;
            Open("Underwater_Summer_Map", () =>
            {
                MapStart(new Vector3(-12f, 0f, 0f), 5f, -8f);
                Singleton<UpdateOnPlayerDistanceManager>.Init();
                fish = Go("Fish").AddComponent<SpineAnimationBase>();
                fish.transform.position = new Vector3(6f, 0f, 0f);
                fish.idleLoopAnimation = fish.idleLoopEndedAnimation = "idle";
                fish.usePasiveAnimation = true;
                fish.pasiveAnimationName = "wave";
                fish.secondaryNeedsDistanceReset = true;
                fish.setScaleTransformsActiveAnimation = new Transform[0];
                fish.InitData(false, true);
            });
            int played = 0;
            fish.onThisSecondaryAnimationStarted = position => played++;

            Tap(fish.transform.position);
            FrameLoop.RunSeconds(1.5f);
            Tap(fish.transform.position);
            Assert.Equal(1, played);

            PlayerControllerUnderwater.Transform.position = new Vector3(80f, 0f, 0f);
            FrameLoop.RunFrames(3);
            PlayerControllerUnderwater.Transform.position = new Vector3(-12f, 0f, 0f);
            FrameLoop.RunFrames(3);
            Tap(fish.transform.position);
            Assert.Equal(2, played);
        }
    }
}
