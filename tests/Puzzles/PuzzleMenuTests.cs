using System.Linq;
using ELLEDEX;
using RENVOZO;
using RENVOZO.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Puzzles
{
    public class PuzzleMenuTests : EngineTest
    {
        /// <summary>
        /// The object starts with a RectTransform, so asking for that type returns the one already
        /// there instead of adding another.
        /// </summary>
        static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent) go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// A horizontal scroll rect whose content holds the grid. Auto-init is off because Awake
        /// runs as soon as the looper is added, before scrollRect and gridLayout are set.
        /// </summary>
        static UIScrollLooper Scroller(string name, Transform parent)
        {
            RectTransform rt = Ui<RectTransform>(name, parent);
            ScrollRect sr = rt.gameObject.AddComponent<ScrollRect>();
            sr.horizontal = true;
            sr.content = Ui<RectTransform>(name + "_Content", rt);
            UIScrollLooper l = rt.gameObject.AddComponent<UIScrollLooper>();
            l.autoInitOnAwake = false;
            l.scrollRect = sr;
            l.gridLayout = sr.content.gameObject.AddComponent<BasicGridLayout>();
            return l;
        }

        PuzzleSelectionMenuController m_menu;

        [Fact]
        public void Menu_CategoryPuzzleAndMode_LoadTheGame()
        {
            GameObject cam = new GameObject("Main Camera", typeof(Camera));
            cam.tag = "MainCamera";
            // Keeps the tagged main camera through the scene loads that follow.
            Object.DontDestroyOnLoad(cam);
            new GameObject("ScenesManager").AddComponent<ScenesManager>();
            new GameObject("TouchManager").AddComponent<TouchManager>();
            new GameObject("SoundManager").AddComponent<SoundManager>();
            new GameObject("Addressables").AddComponent<AddressablesManager>();
            new GameObject("Analytics").AddComponent<UnityAnalyticsManager>();
            GameManagerAppPuzzles app = new GameObject("GameManagerAppPuzzles").AddComponent<GameManagerAppPuzzles>();
            bool game = false;
            // Loading the game scene only raises a flag, which is enough to show that a mode click
            // reached the game.
            SceneManager.RegisterScene("Puzzles_Game", s => { game = true; });
            SceneManager.RegisterScene("Puzzles_Selection_Menu", s =>
            {
                RectTransform canvas = Ui<RectTransform>("Canvas");
                canvas.gameObject.AddComponent<Canvas>();
                canvas.sizeDelta = new Vector2(1024, 768);
                GameObject go = new GameObject("Menu");
                // Built inactive so every field is set before the menu's Awake and OnEnable run at
                // SetActive(true).
                go.SetActive(false);
                m_menu = go.AddComponent<PuzzleSelectionMenuController>();
                m_menu.defaultDifficulty = GameDifficulty.Easy;
                m_menu.loadMenuButton = Ui<Button>("Back", canvas);
                m_menu.goToCategorySelectionMenu = Ui<Button>("ToCategories", canvas);
                m_menu.goToPuzzleSelectionMenu = Ui<Button>("ToPuzzles", canvas);
                m_menu.categorySelectorMenu = Ui<RectTransform>("CategoryMenu", canvas);
                m_menu.categorySelectorBackground = new GameObject("CatBg").AddComponent<SVGImporter.SVGRenderer>();
                m_menu.categorySelectorDetails = new GameObject("CatDetails");
                m_menu.categorySelectorScroller = Scroller("CatScroller", m_menu.categorySelectorMenu);
                m_menu.categorySelectorScroller.root = canvas;
                PuzzlesCategorySelectorUI cat = Ui<PuzzlesCategorySelectorUI>("CategoryTile", m_menu.categorySelectorScroller.scrollRect.content);
                cat.gameObject.AddComponent<Button>();
                m_menu.categorySelectorElement = cat;
                PuzzleSelectionImageSelector potw = Ui<PuzzleSelectionImageSelector>("Potw", m_menu.categorySelectorMenu);
                potw.image = Ui<RawImage>("Img", potw.transform);
                potw.button = potw.gameObject.AddComponent<Button>();
                potw.isPuzzleOfTheWeek = true;
                m_menu.puzzleOfTheWeekSelector = potw;
                m_menu.puzzleSelectorMenu = Ui<RectTransform>("PuzzleMenu", canvas);
                m_menu.puzzleSelectorDetails = new GameObject("PuzDetails");
                m_menu.puzzleSelectorScroller = Scroller("PuzScroller", m_menu.puzzleSelectorMenu);
                m_menu.puzzleSelectorScroller.root = canvas;
                PuzzleSelectionImageSelector tile = Ui<PuzzleSelectionImageSelector>("PuzzleTile", m_menu.puzzleSelectorScroller.scrollRect.content);
                tile.image = Ui<RawImage>("Img", tile.transform);
                tile.gameObject.AddComponent<Button>();
                m_menu.PuzzleSelectorElement = tile;
                m_menu.gameModeSelectorMenu = Ui<RectTransform>("ModeMenu", canvas);
                m_menu.gameModeSelectorsParent = Ui<RectTransform>("Modes", m_menu.gameModeSelectorMenu);
                m_menu.gameModeSelectorBackground = new GameObject("ModeBg").AddComponent<SVGImporter.SVGRenderer>();
                m_menu.gameModeSelectorDetails = new GameObject("ModeDetails");
                // Modes (GameMode)0 and (GameMode)3. The second is clicked below and must come out
                // as Swap.
                for (int i = 0; i < 2; i++)
                {
                    RectTransform m = Ui<RectTransform>("Mode" + i, m_menu.gameModeSelectorsParent);
                    Ui<RawImage>("Img", m);
                    m.gameObject.AddComponent<PuzzlesSelectGameModeButton>().gameMode = (GameMode)(i * 3);
                }
                go.SetActive(true);
            });
            app.InitializeGame();
            FrameLoop.RunSeconds(0.5f);
            ScenesManager.Instance.FadeAndLoadSceneAddressable("Puzzles_Selection_Menu");
            FrameLoop.RunSeconds(3f);
            Transform content = m_menu.categorySelectorScroller.scrollRect.content;
            // Two category tiles, and the categories have been saved to puzzles.json.
            Assert.Equal(2, content.childCount);
            Assert.True(System.IO.File.Exists(ELLEDEX.Constants.LocalUrls.PersistentDataPath + "puzzles.json"));
            // The first category is "animals", with two puzzles; choosing it swaps the category
            // menu for the puzzle menu.
            content.GetChild(0).GetComponent<Button>().onClick.Invoke();
            FrameLoop.RunSeconds(3f);
            Transform puzzles = m_menu.puzzleSelectorScroller.scrollRect.content;
            Assert.Equal("animals", app.CurrentCategoryID);
            Assert.Equal(2, puzzles.childCount);
            Assert.True(m_menu.puzzleSelectorMenu.gameObject.activeSelf);
            Assert.False(m_menu.categorySelectorMenu.gameObject.activeSelf);
            // The first puzzle is the lion. Choosing it opens the mode menu with the default Easy
            // difficulty.
            puzzles.GetChild(0).GetComponent<Button>().onClick.Invoke();
            FrameLoop.RunSeconds(3f);
            Assert.Equal("animals_lion", app.SelectedPuzzleTexture.name);
            Assert.True(m_menu.gameModeSelectorMenu.gameObject.activeSelf);
            Assert.Equal(GameDifficulty.Easy, app.CurrentDifficulty);
            m_menu.gameModeSelectorsParent.GetChild(1).GetComponent<Button>().onClick.Invoke();
            FrameLoop.RunSeconds(2f);
            Assert.True(game);
            Assert.Equal(GameMode.Swap, app.CurrentGameMode);
            Assert.Empty(FrameLoop.Exceptions);
        }
    }
}
