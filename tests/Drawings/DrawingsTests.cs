using System.IO;
using System.Linq;
using System.Reflection;
using CCDRAWING;
using ELLEDEX;
using SVGImporter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Drawings
{
    /// <summary>
    /// The Drawings main menu (category tiles, drawing list, drawing of the week), the brush
    /// menu and its pattern / stamp / eraser options, painting, the SVG colour fill and screenshots.
    /// </summary>
    public class DrawingsTests : EngineTest
    {
        /// <summary>
        /// This reaches private serialized fields by name. A misspelt name makes GetField return
        /// null, and SetValue then throws a NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// The RectTransform makes the object a UI element. worldPositionStays false keeps its
        /// local layout under the parent.
        /// </summary>
        static GameObject Ui(string name, GameObject parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        static Sprite NewSprite()
        {
            return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }

        public override void Dispose()
        {
            // what the scripts threw inside the loop (logged there, as Unity does) fails the test
            System.Exception[] thrown = FrameLoop.Exceptions.ToArray();
            base.Dispose();
            Assert.Empty(thrown);
        }

        // ---- main menu -------------------------------------------------------------------

        DrawingGameSelectorController m_menu;

        /// <summary>
        /// The managers the app's boot places (analytics, addressables, scenes, the Drawings app
        /// manager, which loads the catalogue), and the main menu scene's canvas: the selector with
        /// its tile and thumbnail prefabs and the drawing of the week.
        /// </summary>
        void ComposeMainMenu()
        {
            // DrawingData is static and outlives a test. Clearing it makes InitializeGame load the
            // catalogue afresh.
            GameManagerAppDrawing.DrawingData = null;
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<UnityAnalyticsManager>();
            managers.AddComponent<AddressablesManager>();
            managers.AddComponent<ScenesManager>();
            managers.AddComponent<GameManagerAppDrawing>().InitializeGame();

            // These are templates the selector clones for each category and drawing. They are
            // never shown themselves.
            GameObject tilePrefab = EngineAssets.Prefab("CategoryTile", go =>
            {
                CategoryDrawingSelector tile = go.AddComponent<CategoryDrawingSelector>();
                tile.imageRenderer = go.AddComponent<SVGImage>();
                tile.button = go.AddComponent<Button>();
                tile.paperImage = Ui("Paper", go).AddComponent<SVGImage>();
            });
            GameObject thumbPrefab = EngineAssets.Prefab("DrawingThumb", go =>
            {
                go.AddComponent<DrawingSelectPaintingAndLoadGameScene>();
                go.AddComponent<SVGImage>();
                go.AddComponent<Button>();
                Ui("Paper", go);
            });

            GameObject canvas = Ui("Canvas", null);
            m_menu = Ui("DrawingsMenu", canvas).AddComponent<DrawingGameSelectorController>();
            m_menu.categoriesMenu = Ui("Categories", canvas);
            m_menu.drawingsMenu = Ui("Drawings", canvas);
            m_menu.categoriesParent = m_menu.categoriesMenu.transform;
            m_menu.drawingsParent = m_menu.drawingsMenu.transform;
            m_menu.categoryPrefab = tilePrefab.GetComponent<CategoryDrawingSelector>();
            m_menu.drawingPrefab = thumbPrefab.GetComponent<DrawingSelectPaintingAndLoadGameScene>();
            GameObject week = Ui("DrawingOfTheWeek", m_menu.categoriesMenu);
            week.AddComponent<SVGImage>();
            week.AddComponent<Button>();
            Ui("Paper", week);
            m_menu.drawingOfTheWeek = week.AddComponent<DrawingSelectPaintingAndLoadGameScene>();

            // The catalogue loads over frames; tiles appear only after it arrives.
            Assert.True(FrameLoop.RunUntil(() => m_menu.categoriesParent.GetComponentsInChildren<CategoryDrawingSelector>().Length > 0, 300), "the main menu was not built");
        }

        void ClickCategory(string id)
        {
            // Single throws if no tile, or more than one tile, has the id.
            m_menu.categoriesParent.GetComponentsInChildren<CategoryDrawingSelector>().Single(t => t.data.id == id).button.onClick.Invoke();
        }

        [Fact]
        public void CategoryTile_OpensItsDrawings_NonFreeCategoryIsOpenInTheDrawingsApp()
        {
            ComposeMainMenu();
            // Tiles keep the catalogue order.
            Assert.Equal(new[] { "animals", "vehicles", "space" },
                m_menu.categoriesParent.GetComponentsInChildren<CategoryDrawingSelector>().Select(t => t.data.id));

            // "vehicles" is not a free category; only the CarCityWorld app locks such a category
            // (IsCarCityWorld comes from AppBundlesCode, fixed to "Drawings" in this build).
            CategoryDrawingSelector vehicles = m_menu.categoriesParent.GetComponentsInChildren<CategoryDrawingSelector>().Single(t => t.data.id == "vehicles");
            Assert.False(vehicles.data.isFreeCategory);
            Assert.Equal(Color.white, vehicles.paperImage.color);
            vehicles.button.onClick.Invoke();
            // Two frames let the menus swap and the thumbnails load.
            FrameLoop.RunFrames(2);

            Assert.Same(vehicles.data, GameManagerAppDrawing.Instance.CurrentCategory);
            Assert.True(m_menu.drawingsMenu.activeSelf);
            Assert.False(m_menu.categoriesMenu.activeSelf);
            DrawingSelectPaintingAndLoadGameScene[] thumbs = m_menu.drawingsParent.GetComponentsInChildren<DrawingSelectPaintingAndLoadGameScene>();
            // The thumbnails keep the catalogue's drawing order, car before truck.
            Assert.Equal(new[] { "vehicles_car", "vehicles_truck" }, thumbs.Select(d => d.drawingElementData.id));
            Assert.All(thumbs, d => Assert.NotNull(d.image.vectorGraphics));
        }

        [Fact]
        public void PickingADrawing_LoadsTheGameSceneWithItSelected()
        {
            ComposeMainMenu();
            ClickCategory("animals");
            FrameLoop.RunFrames(2);

            // Index 1 is the dog in the animals catalogue order.
            DrawingSelectPaintingAndLoadGameScene dog = m_menu.drawingsParent.GetComponentsInChildren<DrawingSelectPaintingAndLoadGameScene>()[1];
            dog.button.onClick.Invoke();

            // The selection is made on click; the scene arrives later.
            Assert.Equal("animals_dog", GameManagerAppDrawing.Instance.SelectedDrawing.id);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Game").isLoaded, 300));
            Assert.Equal("Drawings_Game", SceneManager.GetActiveScene().name);
            Assert.Equal("animals", GameManagerAppDrawing.Instance.CurrentCategory.id);
        }

        [Fact]
        public void DrawingOfTheWeek_OpensOutsideAnyCategory()
        {
            ComposeMainMenu();
            ClickCategory("space");
            // A category is set first, so clearing it is observable.
            Assert.NotNull(GameManagerAppDrawing.Instance.CurrentCategory);

            m_menu.drawingOfTheWeek.button.onClick.Invoke();

            Assert.Null(GameManagerAppDrawing.Instance.CurrentCategory);
            Assert.Equal("week_castle", GameManagerAppDrawing.Instance.SelectedDrawing.id);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Game").isLoaded, 300));
        }

        // ---- brushes -----------------------------------------------------------------------

        static DrawingBrushSelector Brush(DrawingBrushSelector.BrushType type)
        {
            GameObject go = Ui(type.ToString(), null);
            DrawingBrushSelector brush = go.AddComponent<DrawingBrushSelector>();
            brush.brushType = type;
            // The line renderer lives on its own object; options swap it for theirs.
            brush.lineRenderer = new GameObject(type + "Line").AddComponent<LineRenderer>();
            // The 0.3 width is what a stamp option and the pencil must leave as it is.
            brush.lineWidth = 0.3f;
            brush.imageToSetForSelectedBrushFeedback = Ui("Feedback", go).AddComponent<Image>();
            return brush;
        }

        static DrawingsPatternSelector Option(DrawingBrushSelector.BrushType type, string name)
        {
            GameObject go = Ui(name, null);
            // "Selected" must stay the first child: Marked reads child 0 as the selection marker.
            Ui("Selected", go);
            go.AddComponent<Image>().sprite = NewSprite();
            go.AddComponent<Button>();
            DrawingsPatternSelector option = go.AddComponent<DrawingsPatternSelector>();
            option.type = type;
            option.lineRenderer = new GameObject(name + "Line").AddComponent<LineRenderer>();
            option.spriteRendToInstantiate = new GameObject(name + "Sprite").AddComponent<SpriteRenderer>();
            // These widths are the values the option tests expect on the pattern and eraser
            // brushes.
            option.patternLineWidth = 2.5f;
            option.eraserWidth = 4f;
            return option;
        }

        static bool Marked(DrawingsPatternSelector option)
        {
            return option.transform.GetChild(0).gameObject.activeSelf;
        }

        DrawingController ComposeDrawingController(params DrawingBrushSelector[] brushes)
        {
            DrawingController controller = new GameObject("DrawingController").AddComponent<DrawingController>();
            controller.brushes = brushes;
            return controller;
        }

        [Fact]
        public void BrushMiniMenu_PickedButtonSetsTheBrushAndMovesTheMarker()
        {
            DrawingBrushSelector brush = Brush(DrawingBrushSelector.BrushType.Pencil);
            GameObject menuObject = Ui("BrushMenu", null);
            RectTransform marker = Ui("Marker", menuObject).GetComponent<RectTransform>();
            ButtonAndBrush[] selectors = new ButtonAndBrush[2];
            for (int i = 0; i < selectors.Length; i++)
            {
                Button button = Ui("Brush" + i, menuObject).AddComponent<Button>();
                button.transform.position = new Vector3(100 * i, 50, 0);
                selectors[i] = new ButtonAndBrush
                {
                    sprite = NewSprite(),
                    imageRenderer = button.gameObject.AddComponent<Image>(),
                    button = button,
                    lineRenderer = new GameObject("Line" + i).AddComponent<LineRenderer>(),
                    objectToInstantiate = new GameObject("Stamp" + i).AddComponent<SpriteRenderer>()
                };
            }
            BrushSelectorMiniMenuController menu = menuObject.AddComponent<BrushSelectorMiniMenuController>();
            // The field names must match the private fields exactly.
            Set(menu, "m_selectors", selectors);
            Set(menu, "m_selectedFeedbackRectTrans", marker);
            menu.Initialize(brush);
            // One frame lets the menu set up its buttons before the click.
            FrameLoop.RunFrames(1);

            selectors[1].button.onClick.Invoke();

            Assert.Same(selectors[1], menu.GetSelectedBrush());
            Assert.Same(selectors[1].lineRenderer, brush.lineRenderer);
            Assert.Same(selectors[1].objectToInstantiate, brush.spriteToInstantiate);
            Assert.Same(selectors[1].sprite, brush.imageToSetForSelectedBrushFeedback.sprite);
            Assert.Same(selectors[1].sprite, selectors[1].imageRenderer.sprite);
            // The marker jumps to the picked button's position, here (100, 50, 0).
            Assert.Equal(new Vector3(100, 50, 0), marker.position);
        }

        [Fact]
        public void PatternStampAndEraserOptions_SetTheSelectedBrush()
        {
            DrawingBrushSelector tampon = Brush(DrawingBrushSelector.BrushType.Tampon);
            DrawingBrushSelector pattern = Brush(DrawingBrushSelector.BrushType.Pattern);
            DrawingBrushSelector eraser = Brush(DrawingBrushSelector.BrushType.Eraser);
            DrawingController controller = ComposeDrawingController(tampon, pattern, eraser);
            DrawingsPatternSelector stripes = Option(DrawingBrushSelector.BrushType.Pattern, "Stripes");
            DrawingsPatternSelector dots = Option(DrawingBrushSelector.BrushType.Pattern, "Dots");
            DrawingsPatternSelector star = Option(DrawingBrushSelector.BrushType.Tampon, "Star");
            DrawingsPatternSelector rubber = Option(DrawingBrushSelector.BrushType.Eraser, "Rubber");
            // One frame lets each option set up before it is clicked.
            FrameLoop.RunFrames(1);
            Assert.False(Marked(stripes));

            controller.selectedBrush = pattern;
            stripes.button.onClick.Invoke();
            dots.button.onClick.Invoke();
            Assert.Same(dots.lineRenderer, pattern.lineRenderer);
            Assert.Same(dots.spriteRendToInstantiate, pattern.spriteToInstantiate);
            // A pattern's width goes through widthMultiplier, with startWidth left at 1.
            Assert.Equal(2.5f, pattern.lineWidth);
            Assert.Equal(2.5f, pattern.lineRenderer.widthMultiplier);
            Assert.Equal(1f, pattern.lineRenderer.startWidth);
            Assert.Same(dots.spriteForUI, pattern.imageToSetForSelectedBrushFeedback.sprite);
            Assert.Same(dots, controller.selectedPattern);
            Assert.True(Marked(dots));
            Assert.False(Marked(stripes));

            controller.selectedBrush = tampon;
            star.button.onClick.Invoke();
            Assert.Same(star.spriteRendToInstantiate, tampon.spriteToInstantiate);
            Assert.Same(star.lineRenderer, tampon.lineRenderer);
            // A stamp option leaves the brush width at 0.3.
            Assert.Equal(0.3f, tampon.lineWidth);
            Assert.Same(star.spriteForUI, tampon.imageToSetForSelectedBrushFeedback.sprite);
            Assert.Same(star, controller.selectedTampon);
            // Picking a stamp leaves the pattern brush's feedback sprite on dots.
            Assert.Same(dots.spriteForUI, pattern.imageToSetForSelectedBrushFeedback.sprite);

            controller.selectedBrush = eraser;
            LineRenderer eraserLine = eraser.lineRenderer;
            rubber.button.onClick.Invoke();
            Assert.Equal(4f, eraser.lineWidth);
            // The eraser keeps its own line renderer; only its width changes. The pattern choice
            // survives the switch.
            Assert.Same(eraserLine, eraser.lineRenderer);
            Assert.Same(rubber, controller.selectedEraser);
            Assert.Same(dots, controller.selectedPattern);
            Assert.Same(eraser, controller.selectedBrush);
        }

        [Fact]
        public void PatternOption_LeavesThePencilAsItIs()
        {
            DrawingBrushSelector pencil = Brush(DrawingBrushSelector.BrushType.Pencil);
            LineRenderer pencilLine = pencil.lineRenderer;
            DrawingController controller = ComposeDrawingController(pencil);
            DrawingsPatternSelector stripes = Option(DrawingBrushSelector.BrushType.Pattern, "Stripes");
            controller.selectedBrush = pencil;

            // This picks a pattern while the pencil is selected: the choice is recorded but the
            // pencil is left alone.
            stripes.Select(false);

            Assert.Same(pencilLine, pencil.lineRenderer);
            Assert.Equal(0.3f, pencil.lineWidth);
            Assert.Same(stripes, controller.selectedPattern);
        }

        // ---- painting and colour fill --------------------------------------------------------

        [Fact]
        public void Painting_SendsTheBrushHitToThePaintShader()
        {
            Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            GameObject canvas = new GameObject("Canvas");
            // An 8 by 4 board facing the camera at z -10.
            canvas.AddComponent<BoxCollider>().size = new Vector3(8, 4, 0.1f);
            canvas.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { mainTexture = new Texture2D(256, 128) };
            DrawingTexture painter = canvas.AddComponent<DrawingTexture>();
            painter.paintShader = new Material(Shader.Find("Custom/Paint"));
            painter.brushPosition = new GameObject("Brush").transform;
            // brushPosition is in screen pixels. The screen centre hits the board's centre, which
            // is uv (0.5, 0.5).
            painter.brushPosition.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

            FrameLoop.RunFrames(1);

            Texture target = canvas.GetComponent<Renderer>().material.mainTexture;
            // The 256 by 128 texture is swapped for a RenderTexture of the same size.
            Assert.IsType<RenderTexture>(target);
            Assert.Equal(256, target.width);
            Assert.Equal(128, target.height);
            Assert.Equal(new Vector4(0.5f, 0.5f, 0, 0), painter.paintShader.GetVector("PaintUv"));
        }

        [Fact]
        public void SvgFill_ColoursTheSelectedLayersThenSubstitutesColours()
        {
            Color32 red = new Color32(255, 0, 0, 255);
            SVGAsset asset = ScriptableObject.CreateInstance<SVGAsset>();
            // Three layers of two red shapes. Layers 1 and 2 are selected for blue; layer 0 is
            // not.
            SVGLayer[] layers = new SVGLayer[3];
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].shapes = new SVGShape[2];
                layers[i].shapes[0].fill.color = red;
                layers[i].shapes[1].fill.color = red;
            }
            Set(asset, "_layers", layers);
            GameObject drawing = new GameObject("Drawing");
            SVGRenderer rend = drawing.AddComponent<SVGRenderer>();
            rend.vectorGraphics = asset;
            SVGColorModifierNoMultiply fill = drawing.AddComponent<SVGColorModifierNoMultiply>();
            fill.color = Color.blue;
            fill.useSelection = true;
            Set(fill.layerSelection, "_selection", new System.Collections.Generic.List<int> { 1, 2 });
            SVGColorSubstitution substitution = drawing.AddComponent<SVGColorSubstitution>();
            // Only red is swapped, so green shows only where the blue fill did not reach.
            substitution.ColorsToChange = new[] { new SVGColorSubstitution.TwoColors { originalColor = red, newColor = new Color32(0, 255, 0, 255) } };

            FrameLoop.RunFrames(1);

            Assert.Equal(new Color32(0, 255, 0, 255), rend.preparedLayers[0].shapes[1].fill.color);
            Assert.Equal((Color32)Color.blue, rend.preparedLayers[1].shapes[0].fill.color);
            Assert.Equal((Color32)Color.blue, rend.preparedLayers[2].shapes[1].fill.color);
            // Both modifiers act on the prepared copy; the asset keeps its red.
            Assert.Equal(red, asset.layers[1].shapes[0].fill.color);
        }

        // ---- screenshots ---------------------------------------------------------------------

        [Fact]
        public void Screenshot_SavedIsLoadedBack_AndTheResizeWritesAPngOfTheAskedSize()
        {
            ScreenshotController shots = new GameObject("Screenshots").AddComponent<ScreenshotController>();
            shots.TakeSnapshotAndSaveToPath("drawing_dog.png");
            FrameLoop.RunFrames(2);
            // As on a device: the capture goes under persistentDataPath + "/" + the full path given, where the load looks.
            Assert.True(File.Exists(PersistentPath + "/" + Application.persistentDataPath + "/Screenshot/drawing_dog.png"));

            Texture2D loaded = null;
            shots.LoadScreenshotFromLocal("drawing_dog.png", tex => loaded = tex);
            Assert.True(FrameLoop.RunUntil(() => loaded != null, 100), "the screenshot was not loaded back");
            // A capture is the full screen size.
            Assert.Equal(Screen.width, loaded.width);
            Assert.Equal(Screen.height, loaded.height);

            string small = Path.Combine(PersistentPath, "Screenshot", "drawing_dog_small.png");
            Directory.CreateDirectory(Path.GetDirectoryName(small)); // the resize writes into a folder it does not make
            // The resized file's name comes first, then the source, then the width and height in
            // pixels.
            shots.ResizeTextureAndSaveToPersistentData("drawing_dog_small.png", "drawing_dog.png", 160, 90);
            Assert.True(FrameLoop.RunUntil(() => File.Exists(small), 100), "the resized screenshot was not written");
            Texture2D png = new Texture2D(2, 2);
            Assert.True(png.LoadImage(File.ReadAllBytes(small)));
            Assert.Equal(160, png.width);
            Assert.Equal(90, png.height);
        }
    }
}
