using System;
using System.Globalization;
using System.Linq;
using System.Text;
using CR;
using CR.Managers;
using ELLEDEX;
using ELLEDEX.Interfaces;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Roadworks
{
    /// <summary>
    /// Boots the Roadworks app manager and checks its analytics timers, system info and balloons.
    /// Dispose undoes the culture and the local app code that tests change.
    /// </summary>
    public class RoadworksTests : EngineTest
    {
        /// <summary>
        /// Captured at construction so Dispose restores it after tests switch to fr-FR, zh-CN or
        /// de-CH.
        /// </summary>
        private CultureInfo m_culture = CultureInfo.CurrentCulture;
        private LocalServer m_server;

        public override void Dispose()
        {
            CultureInfo.CurrentCulture = m_culture;
            // Booting sets the local app code to "Roadworks". Clearing it keeps the next test from
            // starting inside that app.
            GameManagerJALRITO.SetLocalApp((string)null);
            if (m_server != null)
            {
                // m_server stays null in tests that never call Serve.
                m_server.Dispose();
            }
            base.Dispose();
        }

        // The Roadworks app manager prefab, started as GameManager starts an app.
        private static GameManagerCR BootRoadworks(Action onInitialized)
        {
            // The listener is added before InitializeGame, and the boot test expects it to fire
            // exactly once whether or not the app auto-initializes.
            Start.ManagersScene.Compose();
            FrameLoop.RunFrames(2);
            GameObject prefab = EngineAssets.Prefab("Roadworks_GameManager", go => go.AddComponent<GameManagerCR>());
            IGameManagerApp app = UnityEngine.Object.Instantiate(prefab).GetComponent<IGameManagerApp>();
            app.AddOnGameInitializedListener(() => onInitialized());
            app.InitializeGame();
            if (app.AutoInitializeGame())
            {
                app.OnGameInitializedAction();
            }
            FrameLoop.RunFrames(5);
            return (GameManagerCR)app;
        }

        [Fact]
        public void Boot_CreatesManagersAndBlocksSceneWhileParentsPanelsShow()
        {
            int initialized = 0;
            GameManagerCR cr = BootRoadworks(() => initialized++);

            Assert.Equal(1, initialized);
            Assert.Equal("Roadworks", GameManagerJALRITO.LocalAppCode);
            Assert.Equal(cr.transform, GaManagerRoadworks.Instance.transform.parent);
            Assert.Equal(cr.transform, TouchManagerCR.Instance.transform.parent);
            Assert.Equal(cr.transform, BlockingCanvasRoadworksManager.Instance.transform.parent);
            Assert.Equal(cr.transform, DataRoadworks.Instance.transform.parent);
            // Scene colliders stay allowed until a parents panel opens. Cancelling the verifier
            // restores them, and opening the for-parents panel blocks them again.
            Assert.True(UIManager.Instance.allowSceneColliders);

            UIManager.ParentsVerificationTools.OpenCalculator(() => { }, null);
            FrameLoop.RunFrames(5);
            Assert.False(UIManager.Instance.allowSceneColliders);
            UIManager.Instance.ParentsVerificator.Cancel();
            FrameLoop.RunFrames(5);
            Assert.True(UIManager.Instance.allowSceneColliders);

            UIManager.ForParentsTools.Open();
            FrameLoop.RunFrames(5);
            Assert.False(UIManager.Instance.allowSceneColliders);
        }

        [Fact]
        public void AnalyticsTimers_RoadLevelPausesDuringMinigame()
        {
            BootRoadworks(() => { });
            // Clears the boot's log lines so the Contains checks only see the timers below.
            Debug.Lines.Clear();

            GaManagerRoadworks.StartRoadLevel("road_level_1", LogEventCallback.Finished);
            FrameLoop.RunSeconds(3f);
            GaManagerRoadworks.StartMinigameLevel("minigame_dig");
            FrameLoop.RunSeconds(2f);
            GaManagerRoadworks.EndMinigameLevel(LogEventCallback.Return);
            FrameLoop.RunSeconds(1f);
            // Worked numbers: the road level runs 3 s, pauses for the 2 s minigame, then runs 1 s
            // more, so it reports 3 + 1 = 4 and the minigame reports 2.
            GaManagerRoadworks.EndRoadLevel(LogEventCallback.Finished);

            Assert.Contains("[Firebase] event minigame_dig {Time=2, Ended=Return}", Debug.Lines);
            Assert.Contains("[Firebase] event road_level_1 {Time=4, Ended=0}", Debug.Lines);
        }

        // Serves the time server's and the online check's answers from 127.0.0.1.
        private void Serve(string timeAnswer)
        {
            m_server = new LocalServer();
            m_server.Files["/actualtime.cgi"] = Encoding.UTF8.GetBytes(timeAnswer);
            m_server.Files["/apps/internet_check.txt"] = Encoding.UTF8.GetBytes("ok");
        }

        private static GetCurrentSystemInfo StartSystemInfo(Action callback)
        {
            Singleton<GetCurrentSystemInfo>.Init();
            GetCurrentSystemInfo info = GetCurrentSystemInfo.Instance;
            info.InitCallback = callback;
            // Waits up to 600 frames for Initialized, then 30 more so a late extra callback would
            // still show in the count.
            Assert.True(FrameLoop.RunUntil(() => info.Initialized, 600));
            FrameLoop.RunFrames(30);
            return info;
        }

        [Fact]
        public void SystemInfo_ReadsServedTimeAndOnlineState()
        {
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            // The time attribute is 1000 times the milliseconds expected: 1500000000000000 / 1000
            // = 1500000000000, compared after conversion to local time.
            Serve("<timestamp time=\"1500000000000000\" delay=\"1\"/>");
            int callbacks = 0;

            GetCurrentSystemInfo info = StartSystemInfo(() => callbacks++);

            DateTime served = DateTimeOffset.FromUnixTimeMilliseconds(1500000000000).UtcDateTime.ToLocalTime();
            Assert.Equal(served, info.remoteDateTime);
            // Day and month are unpadded, as the integer concatenation shows, whatever fr-FR's own
            // date format is.
            Assert.Equal(served.Day + "/" + served.Month + "/2017", info.remoteDateString);
            // The region comes from the current culture: fr-FR gives "FR".
            Assert.Equal("FR", info.localRegion);
            Assert.Contains("/apps/internet_check.txt", m_server.Hits);
            Assert.True(GetCurrentSystemInfo.IsOnline());
            Assert.Equal(1, callbacks);
        }

        [Fact]
        public void SystemInfo_UnreachableServers_OfflineWithDeviceDate()
        {
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            int callbacks = 0;

            // Nothing is served here, so both the time request and the online check fail. Init
            // must still finish with one callback and the device date.
            GetCurrentSystemInfo info = StartSystemInfo(() => callbacks++);

            Assert.False(GetCurrentSystemInfo.IsOnline());
            Assert.Equal(DateTime.Now.Date, info.remoteDateTime.Date);
            Assert.Equal(1, callbacks);
        }

        [Fact]
        public void SystemInfo_WithoutAUsableRemoteTimeTakesTheDeviceDate()
        {
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            // A reply without a timestamp element must fall back to the device date rather than
            // fail init.
            Serve("<html><body>Service unavailable</body></html>");
            int callbacks = 0;

            GetCurrentSystemInfo info = StartSystemInfo(() => callbacks++);
            Assert.Equal(DateTime.Now.Date, info.remoteDateTime.Date);
            Assert.Equal(1, callbacks);

            // set not to ask the time server at all
            info.remoteDateTime = default(DateTime);
            info.useRemoteData = false;
            // Checked without running frames: with remote data off, ReloadInfo completes at once
            // and fires the callback a second time.
            info.ReloadInfo();
            Assert.True(info.Initialized);
            Assert.Equal(DateTime.Now.Date, info.remoteDateTime.Date);
            Assert.Equal(2, callbacks);
        }

        [Theory]
        [InlineData("zh-CN", "CN", false)]
        [InlineData("de-CH", "CH", true)]
        public void SystemInfo_AsksTheTimeServerOutsideChinaOnly(string culture, string region, bool asks)
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Serve("<timestamp time=\"1500000000000000\" delay=\"1\"/>");

            GetCurrentSystemInfo info = StartSystemInfo(null);

            Assert.Equal(region, info.localRegion);
            // For zh-CN the time server is never queried, so the date is the device's. The online
            // check is still served.
            DateTime expected = asks ? DateTimeOffset.FromUnixTimeMilliseconds(1500000000000).UtcDateTime.ToLocalTime() : DateTime.Now;
            Assert.Equal(expected.Date, info.remoteDateTime.Date);
            Assert.Equal(asks, m_server.Hits.Contains("/actualtime.cgi?lzbc=siqm9b"));
        }

        [Fact]
        public void Balloons_FloatOffOneByOneOnlyWhenACarEnters()
        {
            GameObject trigger = new GameObject("Balloons");
            trigger.AddComponent<BoxCollider2D>().isTrigger = true;
            BalloonsTrigger balloons = trigger.AddComponent<BalloonsTrigger>();
            balloons.timeToMove = 1f;
            balloons.tweenSpeed = 0.3f;
            balloons.targetXSumMinMaxPos = new Vector2(1f, 2f);
            balloons.targetYMinMaxPos = new Vector2(8f, 10f);
            for (int i = 0; i < 2; i++)
            {
                new GameObject("Balloon" + i).transform.SetParent(trigger.transform, false);
            }

            // The crate carries no WheelJointCarMovement. At 6 units/s for 2 s from -3 it ends
            // near 9, passing the trigger without moving a balloon.
            GameObject crate = Body("Crate", -3f);
            crate.GetComponent<Rigidbody2D>().velocity = new Vector2(6f, 0f);
            FrameLoop.RunSeconds(2f);
            Assert.True(crate.transform.position.x > 3f);
            Assert.All(Enumerable.Range(0, 2), i => Assert.Equal(0f, trigger.transform.GetChild(i).position.y));

            GameObject car = Body("Car", -3f);
            car.AddComponent<WheelJointCarMovement>().motorSpeed = 6f;
            FrameLoop.RunSeconds(2f);
            Vector3 first = trigger.transform.GetChild(0).position;
            // The first balloon ends with x in targetXSumMinMaxPos and y in targetYMinMaxPos,
            // while the second waits a further timeToMove (1 s).
            Assert.InRange(first.y, 8f, 10f);
            Assert.InRange(first.x, 1f, 2f);
            Assert.Equal(0f, trigger.transform.GetChild(1).position.y);

            FrameLoop.RunSeconds(1f);
            Assert.InRange(trigger.transform.GetChild(1).position.y, 8f, 10f);
        }

        private static GameObject Body(string name, float x)
        {
            GameObject go = new GameObject(name);
            go.transform.position = new Vector3(x, 0f, 0f);
            // Zero gravity keeps the bodies on y = 0, level with the trigger.
            go.AddComponent<Rigidbody2D>().gravityScale = 0f;
            go.AddComponent<BoxCollider2D>();
            return go;
        }
    }
}
