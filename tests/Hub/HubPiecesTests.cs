using System.Linq;
using System.Reflection;
using ELLEDEX;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Apps = ELLEDEX.Constants.Apps;
using Object = UnityEngine.Object;

namespace Tests.Hub
{
    /// <summary>
    /// The hub's helpers: the endless scroll list, the toy game of the loading canvas, the per-app toggles.
    /// </summary>
    public class HubPiecesTests : EngineTest
    {
        static void Drag(GameObject target, GameObject selected, float dx)
        {
            PointerEventData data = new PointerEventData(null) { position = new Vector2(300f, 0f), selectedObject = selected };
            ExecuteEvents.Execute(target, data, ExecuteEvents.beginDragHandler);
            data.position = new Vector2(300f + dx, 0f);
            ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.endDragHandler);
            FrameLoop.RunFrames(2);
        }

        [Fact]
        public void ScrollLooperWrapsItsItems()
        {
            // A screen wide menu (1920) of six 700 wide items (4200 in all): long enough to loop.
            GameObject root = new GameObject("Menu", typeof(RectTransform), typeof(Canvas));
            GameObject scroller = new GameObject("Scroller", typeof(RectTransform), typeof(ScrollRect));
            scroller.transform.SetParent(root.transform, false);
            GameObject content = new GameObject("Content", typeof(RectTransform), typeof(BasicGridLayout));
            content.transform.SetParent(scroller.transform, false);
            content.GetComponent<BasicGridLayout>().cellSize = new Vector2(700f, 300f);
            ScrollRect scrollRect = scroller.GetComponent<ScrollRect>();
            scrollRect.content = (RectTransform)content.transform;
            scrollRect.vertical = false;
            RectTransform[] items = new RectTransform[6];
            int clicked = -1;
            for (int i = 0; i < items.Length; i++)
            {
                GameObject item = new GameObject("Item" + i, typeof(RectTransform), typeof(Button));
                item.transform.SetParent(content.transform, false);
                int index = i;
                item.GetComponent<Button>().onClick.AddListener(() => clicked = index);
                items[i] = (RectTransform)item.transform;
            }
            UIScrollLooper looper = scroller.AddComponent<UIScrollLooper>();
            looper.gridLayout = content.GetComponent<BasicGridLayout>();
            FrameLoop.RunFrames(10);
            Assert.True(looper.scrollerPrepared);

            // Where each item shows in the scroller.
            float[] Shown() => items.Select(t => Mathf.Round(t.anchoredPosition.x + scrollRect.content.anchoredPosition.x)).ToArray();

            // Dragged 1100 to the left, the first item leaves on the left and comes back after the last one.
            Drag(scroller, null, -1100f);
            Assert.Equal(new[] { 3450f, -50f, 650f, 1350f, 2050f, 2750f }, Shown());

            // Dragged back 2200, the last items leave on the right and come back before the first one.
            Drag(scroller, null, 2200f);
            Assert.Equal(new[] { 1450f, 2150f, 2850f, -650f, 50f, 750f }, Shown());

            // A drag shorter than scrollMaxDistanceToClickElement is a tap on the selected item.
            Drag(scroller, items[2].gameObject, 20f);
            Assert.Equal(2, clicked);
        }

        [Fact]
        public void LoadingToyGameFlingsToysAndMovesTappedCharacters()
        {
            Camera cam = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            Singleton<TouchManager>.Init();

            GameObject parent = EngineAssets.Prefab("Minigame", go =>
            {
                go.AddComponent<LoadingMinigameControllerCarCityWorld>();
                GameObject toy = new GameObject("Toy", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(DraggableObject));
                toy.transform.SetParent(go.transform, false);
                GameObject monster = new GameObject("Monster", typeof(SkeletonAnimation), typeof(BoxCollider2D), typeof(PlaceObjectInScreenSpace), typeof(LaunchAnimationOnTap));
                monster.transform.SetParent(go.transform, false);
                monster.transform.localPosition = new Vector3(3f, 0f, 0f);
            });
            GameObject minigame = Object.Instantiate(parent);
            Transform toyT = minigame.transform.Find("Toy");
            LaunchAnimationOnTap monsterTap = minigame.GetComponentInChildren<LaunchAnimationOnTap>(true);
            FrameLoop.RunSeconds(1f);
            Assert.False(toyT.gameObject.activeSelf);

            // The toys and characters come out after 5.5 s; a toy dragged and let go is flung with a spin.
            FrameLoop.RunSeconds(6f);
            Vector3 at = cam.WorldToScreenPoint(toyT.position);
            Input.SetMouse(at, true);
            FrameLoop.RunFrame();
            Input.SetMouse(at + new Vector3(100f, 0f, 0f), true);
            FrameLoop.RunFrame();
            Input.SetMouse(at + new Vector3(200f, 0f, 0f), false);
            FrameLoop.RunFrame();
            Rigidbody2D body = toyT.GetComponent<Rigidbody2D>();
            Assert.True(body.velocity.x > 0f);
            Assert.InRange(body.angularVelocity, 300f, 800f);

            // A tapped character plays its animation, then reappears somewhere in the screen's middle band.
            at = cam.WorldToScreenPoint(monsterTap.transform.position);
            Input.SetMouse(at, true);
            FrameLoop.RunFrame();
            Input.SetMouse(at, false);
            FrameLoop.RunFrame();
            Assert.False(monsterTap.allowTouch);
            Assert.Equal("action", monsterTap.skeleton.AnimationState.GetCurrent(0).ToString());
            FrameLoop.RunSeconds(1.5f);
            Vector3 viewport = cam.WorldToViewportPoint(monsterTap.transform.position);
            Assert.InRange(viewport.x, 0.05f, 0.9f);
            Assert.InRange(viewport.y, 0.1f, 0.7f);
            Assert.Equal(1.5f, monsterTap.transform.localScale.x, 2);
            Assert.True(monsterTap.allowTouch);
        }

        [Fact]
        public void GameSelectionCanvasLinesUpItsCardsAndStaysToListenForTouches()
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            Singleton<ScenesManager>.Init();
            Singleton<TouchManager>.Init();
            GameSelectionCanvasJALRITO canvas = new GameObject("GameSelectionCanvas", typeof(RectTransform)).AddComponent<GameSelectionCanvasJALRITO>();
            canvas.gamesParent = new GameObject("Games").transform;
            for (int i = 0; i < 3; i++)
            {
                new GameObject("Game" + i, typeof(CarCityWorldGameElement)).transform.SetParent(canvas.gamesParent, false);
            }
            FrameLoop.RunFrames(2);
            Assert.Equal(new[] { 0f, 15f, 30f }, canvas.gamesList.Select(g => g.game.transform.localPosition.x));

            // the only instance stays, and so does its touch listener
            Assert.True(canvas != null);
            Assert.Same(canvas, GameSelectionCanvasJALRITO.Instance);
            Input.SetMouse(Vector3.zero, true);
            FrameLoop.RunFrame();
            Assert.Contains("touch began", Debug.Lines);
        }

        [Fact]
        public void GameBundleButtonPreloadsItsSceneAndOpensIt()
        {
            Singleton<AddressablesManager>.Init();
            Singleton<ScenesManager>.Init();
            DownloadAndLoadGameBundle bundle = new GameObject("Download", typeof(RectTransform), typeof(Button)).AddComponent<DownloadAndLoadGameBundle>();
            bundle.sceneToLoad = new AssetReference();
            typeof(AssetReference).GetField("m_AssetGUID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bundle.sceneToLoad, "Puzzles_Main_Menu");
            FrameLoop.RunFrame();

            bundle.GetComponent<Button>().onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Puzzles_Main_Menu").isLoaded, 600));
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("asset reference not found"));
        }

        [Fact]
        public void ObjectsShowOnlyInTheirApps()
        {
            bool ActiveWith(bool invert, Apps.CurrentAppName app)
            {
                GameObject prefab = EngineAssets.Prefab("Badge", go =>
                {
                    SetActiveDependingOnApp toggle = go.AddComponent<SetActiveDependingOnApp>();
                    toggle.ActiveInApps = new[] { app };
                    toggle.setNotActiveInApps = invert;
                });
                return Object.Instantiate(prefab).activeSelf;
            }

            // This build is the Drawings app.
            Assert.True(ActiveWith(false, Apps.CurrentAppName.Drawings));
            Assert.False(ActiveWith(false, Apps.CurrentAppName.Puzzles));
            Assert.True(ActiveWith(true, Apps.CurrentAppName.Puzzles));
        }
    }
}
