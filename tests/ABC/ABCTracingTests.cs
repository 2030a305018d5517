using System;
using ELLEDEX;
using FENROREX;
using Spine.Unity;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.ABC
{
    /// <summary>
    /// The letter-tracing app: a letter prefab ("+": a horizontal stroke, then a vertical one that needs the finger
    /// lifted) traced in a random environment through TouchManager, rounds and symbols moving on; the menu's symbol
    /// button, the hint finger, the props and helpers.
    /// </summary>
    public class ABCTracingTests : EngineTest
    {
        /// <summary>
        /// The game asks for environments and letters under these keys, so a registered key must
        /// match its prefab name and the ".prefab" suffix exactly.
        /// </summary>
        const string kEnvironments = "ABC/Addressable_Resources/Prefabs/Environments/";
        const string kLetters = "ABC/Addressable_Resources/Prefabs/Letters/";

        /// <summary>
        /// Each stroke is 6 units long and centred on the origin. With the 7.6 by 1 colliders built
        /// below, the horizontal stroke's collider spans x -3.8..3.8 and y -0.5..0.5.
        /// </summary>
        static readonly Vector3 Left = new Vector3(-3, 0), Right = new Vector3(3, 0);
        static readonly Vector3 Bottom = new Vector3(0, -3), Top = new Vector3(0, 3);

        GameManagerAppABC m_app;

        // ---- composition (scene and prefabs) ----

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// The collider sits at the stroke's midpoint, with colliderSize in world units. For the
        /// first stroke that is (0, 0), reaching 0.8 past each end point.
        /// </summary>
        static ABCConnector Stroke(GameObject letter, int i, Vector3 start, Vector3 end, Vector2 colliderSize, bool needsReset)
        {
            GameObject path = Child(letter, "Path" + i);
            SplineController spline = Child(path, "Spline").AddComponent<SplineController>();
            spline.SplineRoot = Child(spline.gameObject, "Nodes");
            BoxCollider2D box = Child(path, "Collider").AddComponent<BoxCollider2D>();
            box.transform.position = (start + end) / 2f;
            box.size = colliderSize;
            ABCShapeFeedbackController feedback = Child(path, "Feedback").AddComponent<ABCShapeFeedbackController>();
            GameObject visuals = Child(feedback.gameObject, "Visuals");
            feedback.feedbackParent = visuals.transform;
            feedback.followersParent = Child(visuals, "Followers").transform;
            Child(feedback.followersParent.gameObject, "Marker").AddComponent<SpriteRenderer>();
            feedback.startCircle = Child(visuals, "StartCircle").AddComponent<SpriteRenderer>();
            feedback.endCircle = Child(visuals, "EndCircle").AddComponent<SpriteRenderer>();
            feedback.feedbackFinger = Child(visuals, "Finger").AddComponent<SpriteRenderer>();
            feedback.gradientColor = new Gradient();
            feedback.fingerGradient = new Gradient();
            Transform a = Child(path, "Start").transform, b = Child(path, "End").transform;
            a.position = start;
            b.position = end;
            // The points are in tracing order, start then end, so a finger moving from end to
            // start goes backwards. Only the vertical stroke has needsReset set.
            return new ABCConnector { pathParent = path.transform, connectingPointsInOrder = new[] { a, b }, needsReset = needsReset };
        }

        /// <summary>
        /// The code and index must match an ABCSymbolInfo entry in ComposeApp ("A" 0, "B" 1).
        /// </summary>
        static GameObject Letter(string code, int index)
        {
            return EngineAssets.Prefab(code, root =>
            {
                ABCShape shape = root.AddComponent<ABCShape>();
                shape.code = code;
                shape.index = index;
                shape.shapePathDuration = 1f;
                shape.letterReference = Child(root, "Reference").AddComponent<SVGRenderer>();
                // Array order is tracing order: connector 0 is active first, and the second is
                // enabled only when it is finished.
                shape.connectors = new[]
                {
                    Stroke(root, 0, Left, Right, new Vector2(7.6f, 1f), false),
                    Stroke(root, 1, Bottom, Top, new Vector2(1f, 7.6f), true),
                };
            });
        }

        static GameObject Environment(string name)
        {
            return EngineAssets.Prefab(name, root =>
            {
                ABCEnvironmentSettings settings = root.AddComponent<ABCEnvironmentSettings>();
                settings.ambianceClipName = "";
                settings.lineRendererGradient = new Gradient();
                settings.feedbacksGradient = new Gradient();
                settings.secondaryLineRendererGradient = new Gradient();
                settings.endingParticles = Child(root, "EndingParticles").AddComponent<ParticleSystem>();
                settings.endingParticleMaterials = new Material(Shader.Find("Particles/Additive"));
                Child(root, "Character").AddComponent<ABCCharacter>();
                GameObject tree = Child(root, "Tree");
                // The tree is kept clear of both stroke colliders, so a touch near it, such as (5,
                // 2) in the prop test, reaches the prop and not the letter.
                tree.transform.position = new Vector3(6, 3);
                root.AddComponent<ABCEnvironmentPropsSettings>().spriteAnimations = new[]
                {
                    new ABCEnvironmentPropsSettings.SpriteEnvironmentElement { transform = tree.transform, touchAnimation = ABCEnvironmentPropsSettings.SpriteEnvironmentElement.AnimationType.scale, touchAnimationValue = 1.5f },
                };
            });
        }

        /// <summary>The app's manager and the assets the game asks for; the manager scene's TouchManager and camera.</summary>
        void ComposeApp(string selected)
        {
            m_app = new GameObject("ABC_GameManager").AddComponent<GameManagerAppABC>();
            // The codes and indices here are the ones the letter prefabs and the menu button use.
            // Only "A" is free.
            m_app.Symbols = new[] { new ABCSymbolInfo { code = "A", index = 0, isFree = true }, new ABCSymbolInfo { code = "B", index = 1 } };
            m_app.AssignSymbolByCode(selected);
            // Every Environments value gets a prefab because the game picks one at random. A round
            // change expects a different environment, which needs at least two values.
            foreach (string env in Enum.GetNames(typeof(Environments)))
            {
                EngineAssets.RegisterAddressable(kEnvironments + env + ".prefab", Environment(env));
            }
            EngineAssets.RegisterAddressable(kLetters + "A.prefab", Letter("A", 0));
            EngineAssets.RegisterAddressable(kLetters + "B.prefab", Letter("B", 1));
        }

        /// <summary>The "ABC_Game" scene: camera, TouchManager, the game controller with its waiting canvas.</summary>
        static ABCGameController ComposeGameScene()
        {
            ComposeInput();
            ABCGameController game = new GameObject("ABCGameController").AddComponent<ABCGameController>();
            // The round change waits for this canvas to be hidden again, so the game needs it set.
            game.waitingCanvas = Child(game.gameObject, "WaitingCanvas").AddComponent<CanvasGroup>();
            return game;
        }

        static void ComposeInput()
        {
            GameObject cam = new GameObject("Main Camera");
            // The tag lets Camera.main find it for Finger. At z -10 it looks at the z 0 plane
            // where the letter lies.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 0, -10);
            new GameObject("TouchManager").AddComponent<TouchManager>();
        }

        ABCShape StartGame()
        {
            ComposeApp("A");
            ComposeGameScene();
            return NextShape(null);
        }

        static ABCShape NextShape(ABCShape previous)
        {
            ABCShape shape = null;
            Assert.True(FrameLoop.RunUntil(() =>
            {
                shape = UnityEngine.Object.FindObjectOfType<ABCShape>();
                // The shape counts only as a new instance whose currentConnector is assigned,
                // meaning it has started. A destroyed previous one compares equal to null in
                // Unity.
                return shape != null && shape != previous && shape.currentConnector != null;
            }, 3000), "no new letter was loaded");
            return shape;
        }

        // ---- the finger (mouse through TouchManager) ----

        static void Finger(Vector3 world, bool down)
        {
            // Each call takes exactly one frame. Two calls with down held make a drag, and a call
            // with down false lifts the finger.
            Input.SetMouse(Camera.main.WorldToScreenPoint(world), down);
            FrameLoop.RunFrame();
        }

        static void Drag(Vector3 from, Vector3 to, float step = 0.1f)
        {
            // The start point is skipped and the end point included. Left to Right at the default
            // 0.1 step is 60 frames.
            int n = Mathf.CeilToInt(Vector3.Distance(from, to) / step);
            for (int i = 1; i <= n; i++)
            {
                Finger(Vector3.Lerp(from, to, (float)i / n), true);
            }
        }

        static void Trace(Vector3 from, Vector3 to)
        {
            Finger(from, true);
            Drag(from, to);
            Finger(to, false);
        }

        /// <summary>
        /// The strokes must be traced in connector order, horizontal first.
        /// </summary>
        static void TraceLetter(ABCShape shape)
        {
            Trace(Left, Right);
            Trace(Bottom, Top);
            Assert.True(shape.shapeFinished);
        }

        // ---- tests ----

        [Fact]
        public void StrokeTracedFromStartToEndCompletesAndTheNextStrokeActivates()
        {
            ABCShape shape = StartGame();
            ABCConnector first = shape.connectors[0], second = shape.connectors[1];
            // Only the current stroke's collider is live.
            Assert.True(first.collider.gameObject.activeSelf);
            Assert.False(second.collider.gameObject.activeSelf);

            Trace(Left, Right);

            Assert.True(first.lineFinished);
            // The line grows with the finger's path, not just its two end points.
            Assert.True(first.lineRenderer.positionCount > 2);
            Assert.Equal(Right, first.lineRenderer.GetPosition(first.lineRenderer.positionCount - 1));
            Assert.False(first.collider.gameObject.activeSelf);
            // Finishing a stroke moves to the next one: the index, collider and hint feedback all
            // switch.
            Assert.Equal(1, shape.currentConnectorIndex);
            Assert.Same(second, shape.currentConnector);
            Assert.True(second.collider.gameObject.activeSelf);
            Assert.True(second.feedbackController.playingFeedback);
            Assert.False(first.feedbackController.playingFeedback);

            // the second stroke starts from its own start point; the finished one stays drawn
            Finger(Bottom, true);
            Assert.True(shape.settingPositions);
            Assert.True(first.lineFinished);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void TouchAwayFromTheStartDoesNotStartTheStroke()
        {
            ABCShape shape = StartGame();
            ABCConnector first = shape.connectors[0];

            // 0.95 from the start (the limit is 0.9), on the stroke and inside its collider, then along to the end
            Vector3 away = Left + new Vector3(0.95f, 0);
            Trace(away, Right);

            Assert.False(first.lineFinished);
            Assert.Equal(0, shape.currentConnectorIndex);
            // No line points and no spline nodes: nothing was started.
            Assert.Equal(0, first.lineRenderer.positionCount);
            Assert.Equal(0, first.GetSplineNodesCount());

            // a touch away from the start plays the touched prop instead
            Transform tree = Singleton<ABCGameController>.Instance.environmentSettings.transform.Find("Tree");
            // (5, 2) lies outside the first collider, and the second collider is still inactive.
            Finger(new Vector3(5, 2), true);
            Finger(new Vector3(5, 2), false);
            FrameLoop.RunSeconds(0.2f);
            // The tree's scale animation targets 1.5; 0.2 s in, it must already be past 1.05.
            Assert.True(tree.localScale.x > 1.05f);

            // 0.85 from the start does start it
            Finger(Left + new Vector3(0.85f, 0), true);
            Assert.True(shape.settingPositions);
            // A press that starts the stroke already lays two line points.
            Assert.Equal(2, first.lineRenderer.positionCount);
        }

        [Fact]
        public void LeavingTheStrokeColliderResetsItAndTheRestOfTheTouchIsIgnored()
        {
            ABCShape shape = StartGame();
            ABCConnector first = shape.connectors[0];
            Finger(Left, true);
            Drag(Left, Vector3.zero);
            // The origin is still inside the collider, so this part is drawn.
            Assert.True(first.GetSplineNodesCount() >= 2);
            Assert.True(first.lineRenderer.positionCount > 2);

            // y 1.5 is above the collider's top edge at 0.5.
            Drag(Vector3.zero, new Vector3(0, 1.5f));

            Assert.False(shape.settingPositions);
            Assert.Equal(0, first.lineRenderer.positionCount);
            Assert.Equal(0, first.GetSplineNodesCount());
            // Leaving the collider also rewinds the connector's progress.
            Assert.Equal(0, first.currentIndex);

            // back on the path and on to the end without lifting: nothing is drawn
            Drag(new Vector3(0, 1.5f), Right);
            Assert.False(first.lineFinished);
            Assert.Equal(0, first.lineRenderer.positionCount);
            Finger(Right, false);

            // lifted and touched at the start again: the stroke can be traced
            Trace(Left, Right);
            Assert.True(first.lineFinished);
        }

        [Fact]
        public void GoingBackwardsOrLiftingMidStrokeResetsIt()
        {
            ABCShape shape = StartGame();
            ABCConnector first = shape.connectors[0];

            // forward for more than 0.75 s, turning back right after a spline node is laid
            Vector3 p = new Vector3(-0.5f, 0);
            Finger(Left, true);
            Drag(Left, p, 0.05f);
            int nodes = first.GetSplineNodesCount();
            // The finger creeps forward 0.05 a frame, so the turn begins in the frame right after
            // a node is added.
            while (first.GetSplineNodesCount() == nodes)
            {
                p.x += 0.05f;
                Finger(p, true);
            }
            Assert.True(shape.settingPositions);
            // Going back 1.2 stays on the stroke and inside the collider. The reset therefore
            // comes from the direction, not from leaving.
            Drag(p, p - new Vector3(1.2f, 0), 0.05f);
            Assert.False(shape.settingPositions);
            Assert.Equal(0, first.GetSplineNodesCount());
            Finger(p - new Vector3(1.2f, 0), false);

            // This time the finger is lifted halfway, at the origin, short of the end point.
            Finger(Left, true);
            Drag(Left, Vector3.zero);
            Finger(Vector3.zero, false);
            Assert.False(shape.settingPositions);
            Assert.Equal(0, first.lineRenderer.positionCount);
            Assert.False(first.lineFinished);
        }

        [Fact]
        public void AfterTheLastStrokeTheRoundEndsAndTheNextRoundStarts()
        {
            ABCShape shape = StartGame();
            ABCGameController game = Singleton<ABCGameController>.Instance;
            Environments firstEnvironment = game.currentEnvironment;
            ABCCharacter character = game.environmentSettings.character;
            // The count starts at 1 for the letter in play, not 0.
            Assert.Equal(1, game.currentNumberOfLettersDone);

            TraceLetter(shape);

            // the character rides the drawn strokes: it ends on the last stroke's end point
            Assert.True(FrameLoop.RunUntil(() => character.currentIndex >= 2, 600));
            Assert.Equal(Top, character.transform.position);

            ABCShape next = NextShape(shape);
            // Unity's bool conversion is false for a destroyed object: the finished letter is
            // gone. The character goes with the old environment.
            Assert.False(shape);
            Assert.Equal("A", next.code);
            Assert.Equal(2, game.currentNumberOfLettersDone);
            // This needs a second environment to exist.
            Assert.NotEqual(firstEnvironment, game.currentEnvironment);
            Assert.False(character);
            Assert.False(next.shapeFinished);
            Assert.Equal(0, next.currentConnectorIndex);
            // The waiting canvas must hide within 120 frames of the new letter.
            Assert.True(FrameLoop.RunUntil(() => !game.waitingCanvas.gameObject.activeSelf, 120));
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void TheThirdRoundMovesToTheNextSymbol()
        {
            ABCShape shape = StartGame();
            // Three finished rounds of "A" move on to "B", and the letter count starts again at 1.
            for (int round = 1; round <= 3; round++)
            {
                Assert.Equal("A", shape.code);
                TraceLetter(shape);
                shape = NextShape(shape);
            }

            Assert.Equal("B", shape.code);
            Assert.Equal("B", m_app.SelectedSymbolCode);
            Assert.Equal(1, m_app.SelectedSymbolIndex);
            Assert.Equal(1, Singleton<ABCGameController>.Instance.currentNumberOfLettersDone);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void ChoosingASymbolInTheMenuLoadsTheGameWithIt()
        {
            ComposeApp("A");
            new GameObject("ScenesManager").AddComponent<ScenesManager>();
            // The game scene is built only when loaded, so the game controller appears only after
            // the click.
            SceneManager.RegisterScene("ABC_Game", scene => ComposeGameScene());
            GameObject item = new GameObject("B", typeof(RectTransform));
            item.AddComponent<Button>();
            Child(item, "Label").AddComponent<TextMeshProUGUI>();
            ABCSelectSymbolAndLoadGame select = item.AddComponent<ABCSelectSymbolAndLoadGame>();
            // These values match the second ABCSymbolInfo entry in ComposeApp.
            select.symbolIndex = 1;
            select.letterOrNumberCode = "B";
            // One frame lets the button set up its label before it is read.
            FrameLoop.RunFrame();
            Assert.Equal("B", item.GetComponentInChildren<TextMeshProUGUI>().text);

            item.GetComponent<Button>().onClick.Invoke();

            // The selection is set during the click itself; the scene loads over the following
            // frames.
            Assert.Equal("B", m_app.SelectedSymbolCode);
            ABCShape shape = NextShape(null);
            Assert.Equal("ABC_Game", SceneManager.GetActiveScene().name);
            Assert.Equal("B", shape.code);
        }

        [Fact]
        public void IdleHintFingerShowsAfterOneAndAHalfSecondsAndRunsAlongTheStroke()
        {
            ABCShape shape = StartGame();
            SpriteRenderer finger = shape.connectors[0].feedbackController.feedbackFinger;
            // The hint must stay hidden at 1.4 s and be visible by 1.6 s.
            FrameLoop.RunSeconds(1.4f);
            Assert.Equal(0f, finger.color.a);
            FrameLoop.RunSeconds(0.2f);
            Assert.True(finger.color.a > 0f);
            float x = finger.transform.position.x;
            FrameLoop.RunSeconds(0.5f);
            // It runs from Left towards Right, more than a unit in half a second.
            Assert.True(finger.transform.position.x > x + 1f);

            // touching the start hides it while drawing
            Finger(Left, true);
            Finger(Left, true);
            Assert.Equal(0f, finger.color.a);
        }

        [Fact]
        public void PizzaIngredientLandsWhereItWasSpawnedAnimatedOrNot()
        {
            foreach (bool animate in new[] { true, false })
            {
                GameObject ingredient = new GameObject("Ingredient");
                ingredient.transform.position = new Vector3(4, 2);
                Transform sprite = Child(ingredient, "Sprite").AddComponent<SpriteRenderer>().transform;
                ingredient.AddComponent<ABCInstantiatePizzaIngredient>().animateOnStart = animate;
                FrameLoop.RunSeconds(0.6f);
                // Both modes must end within 0.21 of the spawn point (4, 2) after 0.6 s.
                Assert.True(Vector2.Distance(sprite.position, new Vector2(4, 2)) <= 0.21f, "animated: " + animate);
            }
        }

        [Fact]
        public void TappingASpinePropPlaysItsTouchAnimationOnceThenIdle()
        {
            ComposeInput();
            GameObject troy = new GameObject("Troy");
            // A default BoxCollider2D is 1 by 1 around the origin, where the taps land.
            troy.AddComponent<BoxCollider2D>();
            PlaySpineAnimationOnClicked clicked = troy.AddComponent<PlaySpineAnimationOnClicked>();
            clicked.skeletonAnimation = troy.GetComponent<SkeletonAnimation>();
            clicked.idleAnimationName = "idle";
            clicked.touchAnimationName = "touch";
            // This reads the animation on track 0.
            Func<string> playing = () => clicked.skeletonAnimation.AnimationState.GetCurrent(0).Animation.name;
            FrameLoop.RunFrame();
            Assert.Equal("idle", playing());

            Finger(Vector3.zero, true);
            Finger(Vector3.zero, false);
            Assert.Equal("touch", playing());
            // A tap 0.5 s into the touch animation must not restart it: the same TrackEntry stays
            // current.
            Spine.TrackEntry touch = clicked.skeletonAnimation.AnimationState.GetCurrent(0);
            FrameLoop.RunSeconds(0.5f);
            Finger(Vector3.zero, true);
            Finger(Vector3.zero, false);
            Assert.Same(touch, clicked.skeletonAnimation.AnimationState.GetCurrent(0));

            // By 1.1 s the touch animation is over and idle is back, so a tap starts it again.
            FrameLoop.RunSeconds(0.6f);
            Assert.Equal("idle", playing());
            Finger(Vector3.zero, true);
            Finger(Vector3.zero, false);
            Assert.Equal("touch", playing());
        }
    }
}
