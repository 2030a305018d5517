using System.IO;
using System.Linq;
using CCDRAWING;
using ELLEDEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void BootReachesTheDrawingsMainMenuThroughTheSplash()
        {
            Start.Boot.ComposeAssetsAndScenes();
            SceneManager.LoadScene(Start.Program.kManagersScene);

            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Main_Menu").isLoaded, Start.Program.kMaxFrames));
            FrameLoop.RunFrames(5);

            Assert.IsType<GameManagerAppDrawing>(GameManager.Instance.MainGameManager);
            Assert.NotNull(GameManagerAppDrawing.DrawingData);
            Assert.Equal(new[] { "Drawings_Scenes_Manager", "Splash_Screen", "Drawings_Main_Menu" }, SceneManager.LoadedSceneNames);
            Assert.False(SceneManager.GetSceneByName(ScenesManager.kSplashScene).isLoaded);
            Assert.Null(Object.FindObjectOfType<SplashscreenAnim>());
            Assert.Equal("Drawings_Main_Menu", SceneManager.GetActiveScene().name);
            Assert.NotNull(UnityAnalyticsManager.tracker);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void LeavingTheMainMenuForAnotherSceneLogsTheTimeSpentOnIt()
        {
            // the analytics managers of earlier tests are still subscribed to this static event
            ScenesManager.OnBeforeSceneUnloaded = null;
            Start.Boot.ComposeAssetsAndScenes();
            SceneManager.LoadScene(Start.Program.kManagersScene);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Main_Menu").isLoaded, Start.Program.kMaxFrames));
            FrameLoop.RunSeconds(3f);

            SceneManager.RegisterScene("Drawings_Game", scene => { });
            ScenesManager.Instance.FadeAndLoadSceneAddressable("Drawings_Game");
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Game").isLoaded, 600));

            string logged = Debug.Lines.Single(line => line.StartsWith("[GoogleAnalytics] event game / main_menu_screen / time_screen / "));
            Assert.True(int.Parse(logged.Split(' ').Last()) >= 3);
            Assert.DoesNotContain(Debug.Lines, line => line.Contains("/ loading_screen /"));
        }

        [Fact]
        public void CatalogueMarksCategoriesNewAgainstTheSavedListAndPicksTheDrawingOfTheWeek()
        {
            Singleton<AddressablesManager>.Init();
            DrawingsDataScriptableObject data = null;
            ScriptableObjectAddressable<DrawingsDataScriptableObject>.LoadInstance("DrawingsData", (d, ok) => data = d);
            Assert.True(FrameLoop.RunUntil(() => data != null, 100));

            // saved: animals with the same drawings, vehicles with another order; space absent
            Directory.CreateDirectory(ELLEDEX.Constants.LocalUrls.PersistentDataPath);
            File.WriteAllText(ELLEDEX.Constants.LocalUrls.PersistentDataPath + "drawings.json",
                "{\"categories\":[{\"categoryId\":\"animals\",\"drawingIds\":[\"animals_cat\",\"animals_dog\"]}," +
                "{\"categoryId\":\"vehicles\",\"drawingIds\":[\"vehicles_truck\",\"vehicles_car\"]}]}");
            CoroutineHost.Run(data.CompareCategoriesSetNewAndSaveToLocalCR());
            Assert.True(FrameLoop.RunUntil(() => data.comparedWithLocal, 100));

            Assert.Equal(new[] { false, true, true }, data.categories.Select(c => c.isNew));
            string saved = File.ReadAllText(ELLEDEX.Constants.LocalUrls.PersistentDataPath + "drawings.json");
            Assert.Contains("\"vehicles_car\",\"vehicles_truck\"", saved);

            // the configured week drawing while in range, else a pick from the catalogue
            Assert.Equal("week_castle", data.GetDrawingOfTheWeek().id);
            data.drawingsOfTheWeek[0].endDate = "01-01-2021";
            DrawingElementData procedural = data.GetDrawingOfTheWeek();
            Assert.Contains(procedural, data.categories.SelectMany(c => c.drawings));
        }
    }
}
