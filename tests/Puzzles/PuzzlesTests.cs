using System.Collections.Generic;
using System.IO;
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
    /// <summary>
    /// The Puzzles app: its manager and data, the game-mode screen's buttons and the game scene
    /// (swap and jigsaw), driven through TouchManager with the mouse.
    /// </summary>
    public class PuzzlesTests : EngineTest
    {
        const string kGame = "Puzzles_Game";
        const string kMenu = "Puzzles_Selection_Menu";

        readonly Camera m_camera;
        readonly GameManagerAppPuzzles m_app;
        PuzzleGameController m_controller;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own camera and
        /// managers. At z = -10 the camera looks at the z = 0 plane where the pieces lie.
        /// </summary>
        public PuzzlesTests()
        {
            GameObject cam = new GameObject("Main Camera", typeof(Camera));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            Object.DontDestroyOnLoad(cam);
            m_camera = cam.GetComponent<Camera>();
            new GameObject("ScenesManager").AddComponent<ScenesManager>();
            new GameObject("TouchManager").AddComponent<TouchManager>();
            new GameObject("SoundManager").AddComponent<SoundManager>();
            m_app = new GameObject("GameManagerAppPuzzles").AddComponent<GameManagerAppPuzzles>();
            SceneManager.RegisterScene(kMenu, s => new GameObject("Menu_Root"));
            // Each load of the game scene composes it again and replaces m_controller.
            SceneManager.RegisterScene(kGame, s => ComposeGameScene());
        }

        /// <summary>The game scene: a deck with two slots at x = 6 and the controller under the scene's root.</summary>
        void ComposeGameScene()
        {
            Transform root = new GameObject("Game_Root").transform;
            Transform slots = new GameObject("Deck_Slots").transform;
            slots.SetParent(root, false);
            // Slot i sits at y = 2 - 4i, so the two slots are at (6, 2) and (6, -2). The deck
            // collider, 3 by 8, is centred on them and covers both.
            slots.localPosition = new Vector3(6, 0, 0);
            for (int i = 0; i < 2; i++)
            {
                Transform slot = new GameObject("Slot_" + i).transform;
                slot.SetParent(slots, false);
                slot.localPosition = new Vector3(0, 2 - 4 * i, 0);
            }
            GameObject deck = new GameObject("Deck");
            deck.transform.SetParent(root, false);
            deck.transform.localPosition = slots.localPosition;
            deck.AddComponent<BoxCollider2D>().size = new Vector2(3, 8);

            m_controller = new GameObject("PuzzleGameController").AddComponent<PuzzleGameController>();
            m_controller.transform.SetParent(root, false);
            m_controller.textureMaterials = new[] { new Material(Shader.Find("Sprites/Default")) };
            m_controller.containerCollider = deck.GetComponent<BoxCollider2D>();
            m_controller.containerBackground = new GameObject("Container_Background");
            m_controller.swapBackground = new GameObject("Swap_Background");
            m_controller.starParticles = new GameObject("Stars").AddComponent<ParticleSystem>();
            m_controller.endingParticles = new GameObject("Ending").AddComponent<ParticleSystem>();
            m_controller.endingMask = new GameObject("Mask").AddComponent<SpriteRenderer>();
            GameModeResources resources = new GameModeResources
            {
                containerParent = slots,
                easyTexturePaths = new[] { "Easy/puzzle_a" },
                mediumTexturePaths = new[] { "Medium/puzzle_a" },
                hardTexturePaths = new[] { "Hard/puzzle_a" },
            };
            // All four modes share one set of paths, which match the keys RegisterPuzzle uses, so
            // any mode finds its prefab.
            m_controller.jigsawResources = m_controller.shapesResources = m_controller.shatteredResources = m_controller.swapResources = resources;
        }

        /// <summary>A puzzle prefab: one piece per position, each with its collider, started active or not.</summary>
        static void RegisterPuzzle<T>(string path, bool piecesActive, params Vector2[] positions) where T : PuzzlePieceBehaviourBase
        {
            GameObject prefab = EngineAssets.Prefab(path, root =>
            {
                for (int i = 0; i < positions.Length; i++)
                {
                    GameObject piece = new GameObject("Piece_" + i);
                    piece.transform.SetParent(root.transform, false);
                    piece.transform.localPosition = positions[i];
                    piece.AddComponent<BoxCollider2D>().size = new Vector2(1.8f, 1.8f);
                    piece.AddComponent<T>();
                    piece.SetActive(piecesActive);
                }
            });
            // Tests that register nothing under a path see the game scene fail to find that
            // prefab, as in the last test.
            EngineAssets.RegisterAddressable("Puzzles/Addressable_Resources/" + path + ".prefab", prefab);
        }

        void StartGame(GameMode mode, GameDifficulty difficulty)
        {
            m_app.CurrentGameMode = mode;
            m_app.CurrentDifficulty = difficulty;
            // Cleared so the wait below can only succeed on the controller from this load, not one
            // from an earlier round.
            m_controller = null;
            ScenesManager.Instance.FadeAndLoadSceneAddressable(kGame);
            Assert.True(FrameLoop.RunUntil(() => m_controller != null && m_controller.puzzleInstance != null, 300));
            FrameLoop.RunFrames(5);
        }

        /// <summary>
        /// Press, halfway point, target and release each fall in their own frames, so the touch
        /// code sees a press, a move and a release in turn.
        /// </summary>
        void Drag(Vector3 from, Vector3 to)
        {
            Input.SetMouse(m_camera.WorldToScreenPoint(from), true);
            FrameLoop.RunFrames(2);
            Input.SetMouse(m_camera.WorldToScreenPoint(Vector3.Lerp(from, to, 0.5f)), true);
            FrameLoop.RunFrame();
            Input.SetMouse(m_camera.WorldToScreenPoint(to), true);
            FrameLoop.RunFrames(2);
            Input.SetMouse(m_camera.WorldToScreenPoint(to), false);
            FrameLoop.RunFrame();
        }

        static void AssertXY(Vector2 expected, Vector3 actual)
        {
            // Only x and y are compared, within 0.01; z is ignored.
            Assert.True(Vector2.Distance(expected, actual) < 0.01f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void AppManager_LoadsPuzzlesData_AndCategoriesCompareWithSavedFile()
        {
            new GameObject("Addressables").AddComponent<AddressablesManager>();
            new GameObject("Analytics").AddComponent<UnityAnalyticsManager>();
            int initialized = 0;
            m_app.AddOnGameInitializedListener(() => initialized++);
            m_app.InitializeGame();
            Assert.True(FrameLoop.RunUntil(() => initialized > 0, 120));
            FrameLoop.RunFrames(5);

            PuzzlesDataScriptableObject data = GameManagerAppPuzzles.PuzzlesData;
            Assert.Equal(1, initialized);
            Assert.Same(data, ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance);
            Assert.Equal(new[] { "animals", "vehicles" }, data.categories.Select(c => c.id));
            Assert.Equal("Puzzles", JALRITO.Managers.GameManagerJALRITO.LocalAppCode);

            // saved file: animals unchanged, vehicles with another puzzle list
            string file = ELLEDEX.Constants.LocalUrls.PersistentDataPath + "puzzles.json";
            // Animals keeps the same puzzles, while vehicles lacks vehicles_plane. So only
            // vehicles is marked new, and the file is saved again with vehicles_plane.
            File.WriteAllText(file, "{\"categories\":[{\"categoryId\":\"animals\",\"puzzleIds\":[\"animals_lion\",\"animals_elephant\"]},"
                + "{\"categoryId\":\"vehicles\",\"puzzleIds\":[\"vehicles_train\"]}]}");
            bool compared = false;
            data.OnCategoriesComparedWithLocal = () => compared = true;
            m_app.StartCoroutine(data.CompareCategoriesSetNewAndSaveToLocalCR());
            FrameLoop.RunFrames(2);

            Assert.True(compared);
            Assert.False(data.categories[0].isNew);
            Assert.True(data.categories[1].isNew);
            Assert.Contains("\"vehicles_plane\"", File.ReadAllText(file));
            Assert.NotNull(data.GetPuzzleOfTheWeek());
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void ModeButton_LoadsTheGameWithTheChosenDifficulty()
        {
            RegisterPuzzle<SwapPiece>("Hard/puzzle_a", true, new Vector2(-2, 0), new Vector2(0, 0), new Vector2(2, 0));
            GameObject[] markers = new GameObject[3];
            PuzzlesSelectGameModeButton[] modes = new PuzzlesSelectGameModeButton[2];
            for (int i = 0; i < modes.Length; i++)
            {
                GameObject go = new GameObject("Mode_" + i);
                new GameObject("Image", typeof(RawImage)).transform.SetParent(go.transform, false);
                modes[i] = go.AddComponent<PuzzlesSelectGameModeButton>();
                modes[i].gameMode = i == 0 ? GameMode.Jigsaw : GameMode.Swap;
            }
            for (int i = 0; i < markers.Length; i++)
            {
                markers[i] = new GameObject("Marker_" + i);
            }
            modes[1].easy = markers[0];
            modes[1].medium = markers[1];
            modes[1].hard = markers[2];
            PuzzlesSelectGameDifficultyButton[] difficulties = new PuzzlesSelectGameDifficultyButton[3];
            for (int i = 0; i < difficulties.Length; i++)
            {
                difficulties[i] = new GameObject("Difficulty_" + i).AddComponent<PuzzlesSelectGameDifficultyButton>();
                difficulties[i].difficulty = (GameDifficulty)i;
                difficulties[i].gameModeSelectors = modes;
            }
            for (int i = 0; i < difficulties.Length; i++)
            {
                // ToArray runs within the same iteration, so each button gets the two buttons
                // other than itself.
                difficulties[i].otherButtons = difficulties.Where(d => d != difficulties[i]).ToArray();
            }
            FrameLoop.RunFrames(2);
            // Before any click, the chosen mode shows the medium marker.
            Assert.True(markers[1].activeSelf);

            difficulties[2].GetComponent<Button>().onClick.Invoke();
            Assert.Equal(GameDifficulty.Hard, m_app.CurrentDifficulty);
            Assert.True(markers[2].activeSelf);
            Assert.False(markers[1].activeSelf);
            // The button that is no longer chosen goes back to its normal scale.
            Assert.Equal(Vector3.one, difficulties[1].transform.localScale);

            modes[1].GetComponent<Button>().onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => m_controller != null && m_controller.puzzleInstance != null, 300));
            Assert.True(SceneManager.GetSceneByName(kGame).isLoaded);
            Assert.Equal(GameMode.Swap, m_controller.currentGameMode);
            Assert.Equal(GameDifficulty.Hard, m_controller.currentDifficultyLevel);
            Assert.Equal(3, m_controller.numberOfPieces);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void SwapGame_PlayedByDrags_EndsSolvedAndGoesBackToTheMenu()
        {
            RegisterPuzzle<SwapPiece>("Medium/puzzle_a", true, new Vector2(-1, 1), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1));
            m_app.SelectedPuzzleTexture = new Texture2D(4, 4);
            StartGame(GameMode.Swap, GameDifficulty.Medium);
            Assert.Same(m_app.SelectedPuzzleTexture, m_controller.textureMaterials[0].mainTexture);
            SwapPiece[] pieces = m_controller.puzzleInstance.GetComponentsInChildren<SwapPiece>();
            Assert.Equal(4, pieces.Length);
            Assert.False(m_controller.containerBackground.activeSelf);
            Assert.True(m_controller.swapBackground.activeSelf);

            // a drop on no other piece sends the piece back to its slot
            SwapPiece first = pieces[0];
            Vector3 slot = first.transform.position;
            // Dropped at y = 4, above every piece (tops at y = 1.9), so it lands on no piece.
            Drag(slot, new Vector3(0, 4, 0));
            FrameLoop.RunSeconds(0.5f);
            AssertXY(slot, first.transform.position);
            Assert.True(first.allowTouch);

            // Each drag swaps the first misplaced piece with whichever piece sits on its start
            // position. Each swap puts at least one piece right, so four pieces need at most four
            // swaps; the guard of 6 stops a loop that makes no progress.
            for (int guard = 0; guard < 6 && pieces.Any(p => !p.inGoodPosition); guard++)
            {
                SwapPiece moved = pieces.First(p => !p.inGoodPosition);
                SwapPiece occupant = pieces.First(p => Vector2.Distance(p.transform.localPosition, moved.piece.startLocalPosition) < 0.1f);
                Drag(moved.transform.position, occupant.transform.position);
                FrameLoop.RunSeconds(0.3f);
                Assert.True(moved.inGoodPosition);
                AssertXY(moved.piece.startLocalPosition, moved.transform.localPosition);
                Assert.False(moved.AllowDrag());
            }
            Assert.Equal(4, m_controller.placedPieces);
            Assert.True(pieces.All(p => p.inGoodPosition));
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName(kMenu).isLoaded, 600));
            Assert.False(SceneManager.GetSceneByName(kGame).isLoaded);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void Shuffle_LeavesNoPieceInItsOwnSlot()
        {
            // A 3 by 2 grid: x = i % 3 * 2 - 2 gives -2, 0, 2 and y = i / 3 * 2 - 1 gives -1, 1;
            // e.g. i = 4 is (0, 1).
            Vector2[] positions = Enumerable.Range(0, 6).Select(i => new Vector2(i % 3 * 2 - 2, i / 3 * 2 - 1)).ToArray();
            RegisterPuzzle<SwapPiece>("Easy/puzzle_a", true, positions);
            // The shuffle is random, so it is checked over four games.
            for (int round = 0; round < 4; round++)
            {
                StartGame(GameMode.Swap, GameDifficulty.Easy);
                SwapPiece[] pieces = m_controller.puzzleInstance.GetComponentsInChildren<SwapPiece>();
                Vector2[] now = pieces.Select(p => (Vector2)p.transform.localPosition).ToArray();
                for (int i = 0; i < pieces.Length; i++)
                {
                    // Slots are 2 apart, so a distance over 0.5 means the piece is not on its own
                    // slot; the next check keeps it on one of the slots.
                    Assert.True(Vector2.Distance(now[i], positions[i]) > 0.5f, "piece " + i + " starts in its own slot");
                    Assert.Contains(positions, q => Vector2.Distance(q, now[i]) < 0.01f);
                }
                // Distinct positions mean no two pieces share a slot.
                Assert.Equal(pieces.Length, now.Distinct().Count());
                Assert.Equal(0, m_controller.placedPieces);
            }
        }

        [Fact]
        public void JigsawPiece_SnapsNearItsPlace_NextQueuedPieceFillsTheDeck_FarAwayReturns()
        {
            // Pieces start inactive. The first two go to the deck slots at half scale, and the
            // third waits until a slot frees.
            RegisterPuzzle<JigsawPiece>("Medium/puzzle_a", false, new Vector2(-2, 0), new Vector2(0, 0), new Vector2(2, 0));
            StartGame(GameMode.Jigsaw, GameDifficulty.Medium);
            JigsawPiece[] pieces = m_controller.puzzleInstance.GetComponentsInChildren<JigsawPiece>(true);
            AssertXY(new Vector2(6, 2), pieces[0].transform.position);
            AssertXY(new Vector2(6, -2), pieces[1].transform.position);
            Assert.False(pieces[2].gameObject.activeSelf);
            Assert.Equal(0.5f, pieces[0].transform.localScale.x, 3);

            // Dropped 0.5 from its place at (-2, 0), close enough to snap and grow to full scale.
            Drag(pieces[0].transform.position, new Vector3(-1.6f, 0.3f, 0));
            FrameLoop.RunSeconds(0.6f);
            Assert.Equal(new Vector3(-2, 0, 10), pieces[0].transform.position);
            Assert.Equal(1f, pieces[0].transform.localScale.x, 3);
            Assert.False(pieces[0].allowTouch);
            Assert.Equal(1, m_controller.placedPieces);
            Assert.True(pieces[2].gameObject.activeInHierarchy);
            AssertXY(new Vector2(6, 2), pieces[2].transform.position);
            Assert.Equal(0.5f, pieces[2].transform.localScale.x, 3);

            // dropped 3 units away from its place: straight back to its deck slot at deck scale
            Drag(pieces[1].transform.position, new Vector3(0, -3, 0));
            FrameLoop.RunSeconds(0.5f);
            Assert.Equal(new Vector3(6, -2, -10), pieces[1].transform.position);
            Assert.Equal(0.5f, pieces[1].transform.localScale.x, 3);
            Assert.Equal(1, m_controller.placedPieces);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void JigsawPiece_DroppedOffTargetWhileGrowing_GoesBackToTheDeckSmall()
        {
            RegisterPuzzle<JigsawPiece>("Medium/puzzle_a", false, new Vector2(-2, 0), new Vector2(0, 0));
            StartGame(GameMode.Jigsaw, GameDifficulty.Medium);
            Transform piece = m_controller.puzzleInstance.GetComponentsInChildren<JigsawPiece>(true)[0].transform;
            Vector3 slot = piece.position;

            // held off the deck long enough for the grow tween to start, let go before it ends
            foreach (int frames in new[] { 10, 13, 19 })
            {
                Input.SetMouse(m_camera.WorldToScreenPoint(slot), true);
                FrameLoop.RunFrames(2);
                Input.SetMouse(m_camera.WorldToScreenPoint(new Vector3(0, -3, 0)), true);
                FrameLoop.RunFrames(frames);
                Input.SetMouse(m_camera.WorldToScreenPoint(new Vector3(0, -3, 0)), false);
                FrameLoop.RunSeconds(0.5f);
                AssertXY(slot, piece.position);
                Assert.True(Mathf.Abs(piece.localScale.x - 0.5f) < 0.001f, frames + " frames: scale " + piece.localScale.x);
            }
        }

        [Fact]
        public void Ending_PlaysEachOfTheFourAnimations()
        {
            RegisterPuzzle<JigsawPiece>("Easy/puzzle_a", false, new Vector2(0, 0));
            // A fixed seed makes the twelve rounds pick the same endings on every run, and those
            // twelve must include all four animations.
            UnityEngine.Random.InitState(7);
            HashSet<int> seen = new HashSet<int>();
            for (int round = 0; round < 12; round++)
            {
                StartGame(GameMode.Jigsaw, GameDifficulty.Easy);
                Transform puzzle = m_controller.puzzleInstance.transform;
                Transform piece = puzzle.GetChild(0);
                Drag(piece.position, Vector3.zero);
                FrameLoop.RunSeconds(0.3f);
                Assert.Equal(1, m_controller.placedPieces);

                // 0 shakes the puzzle, 1 spirals it, 2 shrinks the pieces, 3 makes them jump (-1: at rest)
                for (int frame = 0; frame < 90; frame++)
                {
                    FrameLoop.RunFrame();
                    // The checks are taken in this order, so a frame counts as the first change it
                    // shows.
                    seen.Add(puzzle.localScale != Vector3.one ? 0 : puzzle.localPosition != Vector3.zero ? 1
                        : piece.localScale.x < 0.95f ? 2 : piece.position.y > 1f ? 3 : -1);
                }
                Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName(kMenu).isLoaded, 600));
            }
            Assert.Equal(new[] { -1, 0, 1, 2, 3 }, seen.OrderBy(i => i));
        }

        [Fact]
        public void Game_WithoutItsPuzzlePrefab_GoesBackToTheMenu()
        {
            // No prefab is registered, so the game scene cannot build a puzzle. It logs the
            // missing addressable and loads the menu again.
            m_app.CurrentDifficulty = GameDifficulty.Easy;
            ScenesManager.Instance.FadeAndLoadSceneAddressable(kGame);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName(kMenu).isLoaded, 600));
            Assert.Null(m_controller.puzzleInstance);
            Assert.Contains(Debug.Lines, l => l.Contains("addressable was not found"));
            Assert.Contains(Debug.Lines, l => l.Contains("loading scene '" + kMenu + "'"));
        }
    }
}
