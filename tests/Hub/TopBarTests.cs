using ELLEDEX;
using JALRITO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Hub
{
    /// <summary>
    /// The hub's top bar and the title screen's way into the hub.
    /// </summary>
    public class TopBarTests : EngineTest
    {
        /// <summary>
        /// Each test boots from the managers scene. Waiting for the main menu scene, and asserting
        /// on it, makes a stalled boot fail here with its own message rather than somewhere later
        /// in the test.
        /// </summary>
        static void Boot()
        {
            Start.Boot.ComposeAssetsAndScenes();
            SceneManager.LoadScene(Start.Program.kManagersScene);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Main_Menu").isLoaded, Start.Program.kMaxFrames));
        }

        [Fact]
        public void TopBarOpensNewsFreelyAboutBehindTheGateAndTheRateUsPopup()
        {
            Boot();
            GameObject bar = new GameObject("TopCanvas", typeof(RectTransform));
            // The bar stays inactive while its fields are assigned. Unity delays Awake and
            // OnEnable on an inactive object until activation, so the controller never sees null
            // buttons.
            bar.SetActive(false);
            TopCanvasController top = bar.AddComponent<TopCanvasController>();
            top.aboutGameButton = Start.ManagersScene.Child<Button>(bar.transform, "About");
            top.newsButton = Start.ManagersScene.Child<Button>(bar.transform, "News");
            top.likeButton = Start.ManagersScene.Child<Button>(bar.transform, "Like");
            top.notificationsParent = Start.ManagersScene.Child<RectTransform>(bar.transform, "Badge");
            bar.SetActive(true);
            // Two frames let Start and any first-frame setup run before a button is pressed.
            FrameLoop.RunFrames(2);
            ForParentsMultimenu forParents = UIManager.ForParentsTools;

            // News opens the parents' tools directly, and the parents' gate stays hidden.
            top.newsButton.onClick.Invoke();
            FrameLoop.RunSeconds(1.5f);
            Assert.True(forParents.gameObject.activeSelf);
            Assert.True(forParents.newsMenu.menu.gameObject.activeSelf);
            Assert.False(UIManager.Instance.ParentsVerificator.gameObject.activeSelf);
            // Closing, then waiting, makes the next press start from a closed menu.
            forParents.Close();
            FrameLoop.RunSeconds(1f);

            // About shows the gate first, and the about menu stays hidden until the gate is
            // passed.
            top.aboutGameButton.onClick.Invoke();
            FrameLoop.RunSeconds(1f);
            Assert.True(UIManager.Instance.ParentsVerificator.gameObject.activeSelf);
            Assert.False(forParents.aboutMenu.menu.gameObject.activeSelf);
            UIManager.Instance.ParentsVerificator.Cancel();
            FrameLoop.RunSeconds(1f);

            top.likeButton.onClick.Invoke();
            FrameLoop.RunSeconds(1f);
            Assert.True(UIManager.PopupTools.PopupPanel.rateUsPanel.panel.activeInHierarchy);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void TitleScreenPlayLoadsTheHub()
        {
            Boot();
            GameObject title = new GameObject("Title", typeof(RectTransform));
            // The title is kept inactive while playButton is assigned, for the same reason as the
            // top bar.
            title.SetActive(false);
            MainMenuCanvasJALRITO menu = title.AddComponent<MainMenuCanvasJALRITO>();
            menu.playButton = Start.ManagersScene.Child<Button>(title.transform, "Play");
            title.SetActive(true);
            FrameLoop.RunFrames(2);

            menu.playButton.onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("JALRITO_Game_Selection").isLoaded, 600));
            // The hub replaces the title scene rather than loading alongside it.
            Assert.False(SceneManager.GetSceneByName("Drawings_Main_Menu").isLoaded);
        }
    }
}
