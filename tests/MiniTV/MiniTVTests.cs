using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CCTV;
using ELLEDEX;
using ELRIRIO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace Tests.MiniTV
{
    public class MiniTVTests : EngineTest
    {
        static readonly string[] kChannels = { "CARS", "TRUCKS", "PLANES", "TRAINS" };

        readonly LocalServer m_server = new LocalServer();
        CanvasTools m_fullVersion;
        MiniTVManager m_tv;

        public MiniTVTests()
        {
            m_server.Files["/api/v2/apps/1.json"] = Manifest();
            for (int c = 0; c < kChannels.Length; c++)
            {
                for (int e = 1; e <= 2; e++)
                {
                    m_server.Files["/thumbs/" + kChannels[c] + e + ".png"] = new Texture2D(2, 2).EncodeToPNG();
                }
            }
            m_server.Files["/music/song_b.mp3"] = Wav(10);
        }

        public override void Dispose()
        {
            Application.IsOffline = false;
            m_server.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Channel c (id c+1) of the first given count has episodes 1 and 2: video id 10(c+1)+e, English
        /// version id 100(c+1)+e (Spanish for the untranslated channel), labelled CODE_S01E0e, licence
        /// CODE unless given. Song "song_a" is disabled, "song_b" is not.
        /// </summary>
        static byte[] Manifest(string licence = null, int channelCount = 4, string untranslated = null)
        {
            var channels = kChannels.Take(channelCount).Select((code, c) => new
            {
                title = code, code, id = c + 1, titles = new object[0], enabled = true, metadata = new string[0],
                videos = new[] { 1, 2 }.Select(e => new
                {
                    id = 10 * (c + 1) + e, channel_id = c + 1, channel_code = code, code = code + e, licence = licence ?? code, season = "1", episode_number = e.ToString(),
                    thumbnail_url = "https://videos.example/thumbs/" + code + e + ".png",
                    video_versions = new[] { new { id = 100 * (c + 1) + e, language_code = code == untranslated ? "SPA" : "ENG", hls_index_url = Stream(code, e), scale_episode_label = code + "_S01E0" + e, full_file_url = "https://videos.example/files/" + code + e + ".mp4" } }
                })
            });
            var musics = new[] { "song_a", "song_b" }.Select((code, i) => new
            {
                id = i + 1, code, enabled = i == 1,
                music_versions = new[] { new { language_code = "ENG", id = i + 1, original_public_url = "https://videos.example/music/" + code + ".mp3" } }
            });
            return System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(new { app = new { id = 1, name = "carcity", channels, musics, puzzles = new object[0], ab_tests = new object[0] } });
        }

        static string Stream(string code, int episode)
        {
            return "https://videos.example/hls/" + code + episode + ".m3u8";
        }

        /// <summary>A WAV header announcing the given seconds of 8 kHz mono sound.</summary>
        static byte[] Wav(int seconds)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            int data = 8000 * 2 * seconds;
            w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
            w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(data);
            return m.ToArray();
        }

        string DataFile(string name)
        {
            return Path.Combine(PersistentPath, "Data", name);
        }

        MiniTVVideoUIElement[] Tiles
        {
            get { return MiniTVManager.MenusController.videosMenu.GetComponentsInChildren<MiniTVVideoUIElement>(); }
        }

        /// <summary>Starts the app's managers and the mini TV; true once the tiles have their thumbnails and the loader is gone.</summary>
        bool StartTV(int maxFrames = 1200)
        {
            m_fullVersion = MiniTVScene.ComposeManagers();
            m_tv = MiniTVScene.ComposeMiniTV();
            return Loaded(maxFrames);
        }

        bool Loaded(int maxFrames)
        {
            return FrameLoop.RunUntil(() => Tiles.All(t => t.thumbnail.texture != null) && !UIManager.PopupTools.WaitingMangoOnScreen, maxFrames);
        }

        /// <summary>Video ids of this week's catalogue (the shipped CCTV/VideoSelection file).</summary>
        static int[] ThisWeeksVideoIds()
        {
            VideoData[] week = JsonUtility.FromJson<VideoSelectionJSONContainer>(Resources.Load<TextAsset>(VideoSelectionScriptableObject.cctvFileName).text).container.GetCurrentVideosSelection();
            return week.Select(v => 10 * (Array.IndexOf(kChannels, v.scaleEpisodeLabel.Split('_')[0]) + 1) + (v.scaleEpisodeLabel.Last() - '0')).ToArray();
        }

        [Fact]
        public void TheCatalogueServedLocallyFillsTheTilesAndWritesTheDailySelection()
        {
            Assert.True(StartTV());

            RandomDataContainer current = JsonUtility.FromJson<RandomDataContainer>(File.ReadAllText(DataFile("current.json")));
            Assert.Equal(ThisWeeksVideoIds(), current.info.videoData.Select(v => v.videoId).ToArray());
            Assert.Equal(current.info.videoData.Select(v => v.videoId), Tiles.Select(t => t.Id));
            Assert.All(Tiles, t => Assert.Equal(2, t.thumbnail.texture.width));
            Assert.True(File.Exists(DataFile("remote.json")));
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void ASecondStartTheSameDayReusesTheSelectionAndTheNextDayFetchesAgain()
        {
            Assert.True(StartTV());
            string selection = File.ReadAllText(DataFile("current.json"));
            int[] ids = Tiles.Select(t => t.Id).ToArray();

            FrameLoop.Reset();
            m_server.Files.TryRemove("/api/v2/apps/1.json", out _);
            Assert.True(StartTV());
            Assert.Equal(1, m_server.Count("/1.json"));
            Assert.Equal(selection, File.ReadAllText(DataFile("current.json")));
            Assert.Equal(ids, Tiles.Select(t => t.Id));

            PlayerPrefs.SetString("CC_MiniAppVideo_Last_Content_Update", DateTime.Now.AddDays(-1).ToString());
            FrameLoop.Reset();
            Assert.True(StartTV());
            Assert.Equal(2, m_server.Count("/1.json"));
        }

        [Fact]
        public void AnUnpaidUsersSaveOpensTheGetFullVersionPanelAndDownloadsNothing()
        {
            Assert.True(StartTV());
            Singleton<JALRITO.Managers.IAPCarCityWorld>.Init();
            FrameLoop.RunFrames(5);
            Assert.False(GameManagerMiniAppVideo.IsPremiumUser());

            MiniTVManager.Instance.GetComponentInChildren<MiniTVMenuSelector>().downloadedButton.onClick.Invoke();
            FrameLoop.RunSeconds(1);
            Assert.True(m_fullVersion.gameObject.activeSelf && m_fullVersion.canvasGroup.alpha > 0.9f);
            Assert.Equal(MiniTVMenus.Videos, MiniTVMainMenuController.Instance.currentMenu);

            m_fullVersion.Close(true);
            Tiles[0].saveButton.onClick.Invoke();
            FrameLoop.RunSeconds(2);
            Assert.True(m_fullVersion.gameObject.activeSelf);
            Assert.Equal(0, m_server.Count(".mp4"));
            Assert.False(Directory.GetFiles(DataFile("CCTV"), "*.mp4").Any());
            Assert.False(File.Exists(DataFile("saved.json")));
        }

        void ServeVideoFiles()
        {
            m_server.Files["/"] = new byte[] { 1 };
            foreach (string code in kChannels)
            {
                m_server.Files["/files/" + code + "1.mp4"] = new byte[] { 1, 2, 3 };
                m_server.Files["/files/" + code + "2.mp4"] = new byte[] { 1, 2, 3 };
            }
        }

        /// <summary>The app's shop with its full game, bought through the store (the test lets this one purchase through).</summary>
        void BuyFullGame()
        {
            IAPProductDataScriptableObject full = ScriptableObject.CreateInstance<IAPProductDataScriptableObject>();
            full.storeProductId = "minitv_full";
            IAPGameProductsListScriptableObject catalogue = ScriptableObject.CreateInstance<IAPGameProductsListScriptableObject>();
            catalogue.fullGame = full;
            GameObject shopObject = new GameObject("Standalone_IAP_UI", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
            shopObject.SetActive(false);
            GetFullVersionCanvasWithCarCityWorld shop = shopObject.AddComponent<GetFullVersionCanvasWithCarCityWorld>();
            shop.IAPCatalogue = catalogue;
            shop.getFullVersionButton = MiniTVScene.Add<IAPButtonBehaviour>(shopObject.transform, "FullVersion");
            shopObject.SetActive(true);
            FrameLoop.RunSeconds(4f);
            Assert.False(GameManagerMiniAppVideo.IsPremiumUser());
            StandInStore.AllowNextPurchase("minitv_full");
            full.BuyProduct();
            FrameLoop.RunSeconds(1f);
            Assert.True(GameManagerMiniAppVideo.IsPremiumUser());
        }

        /// <summary>Delete mode, mark the saved episode, confirm.</summary>
        static void DeleteTheSavedEpisode()
        {
            Button trash = MiniTVManager.MenusController.rightDownloadButton;
            trash.onClick.Invoke();
            MiniTVManager.MenusController.downloadedMenuContentParent.GetComponentInChildren<MiniTVVideoUIElement>(true).deleteButton.onClick.Invoke();
            trash.onClick.Invoke();
            FrameLoop.RunFrames(5);
        }

        [Fact]
        public void APremiumUsersSaveDownloadsTheVideoAndDeleteRemovesIt()
        {
            ServeVideoFiles();
            Assert.True(StartTV());
            BuyFullGame();

            // tapped twice before the connection check answers: one download
            MiniTVVideoUIElement tile = Tiles[0];
            tile.saveButton.onClick.Invoke();
            tile.saveButton.onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => File.Exists(DataFile("saved.json")), 600));
            FrameLoop.RunSeconds(1f);
            Assert.Single(Directory.GetFiles(DataFile("CCTV"), "*.mp4"));
            Assert.Equal(1, MiniTVManager.VideoController.GetSavedVideosCount());

            DeleteTheSavedEpisode();
            Assert.Empty(Directory.GetFiles(DataFile("CCTV"), "*.mp4"));
            Assert.Equal(0, MiniTVManager.VideoController.GetSavedVideosCount());
        }

        [Fact]
        public void AfterARelaunchAnEpisodeSavedUnderATitleWithSpacesPlaysItsStoredFileAndDeletesIt()
        {
            m_server.Files["/api/v2/apps/1.json"] = Manifest("Red Car");
            ServeVideoFiles();
            Assert.True(StartTV());
            BuyFullGame();
            Tiles[0].saveButton.onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => File.Exists(DataFile("saved.json")), 600));
            string stored = Directory.GetFiles(DataFile("CCTV"), "*.mp4").Single();
            Assert.StartsWith("Red_Car_S1_E", Path.GetFileName(stored));

            FrameLoop.Reset();
            Assert.True(StartTV());
            MediaPlayerCtrl player = MiniTVManager.VideoMediaPlayer;
            Tiles[0].playButton.onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, 300));
            Assert.Equal("file://" + stored, player.m_strFileName);

            MiniTVManager.VideoController.closeButton.onClick.Invoke();
            FrameLoop.RunSeconds(1);
            DeleteTheSavedEpisode();
            Assert.False(File.Exists(stored));
        }

        [Fact]
        public void TheLoadingGiftFillsAsTheThumbnailsDownload()
        {
            ManualResetEventSlim release = new ManualResetEventSlim();
            foreach (string thumbnail in m_server.Files.Keys.Where(k => k.StartsWith("/thumbs/")))
            {
                m_server.Held[thumbnail] = release;
            }
            MiniTVScene.ComposeManagers();
            MiniTVScene.ComposeMiniTV();
            MiniTVMainMenuController menus = MiniTVManager.MenusController;
            menus.giftMask = MiniTVScene.Add<Image>(menus.transform, "GiftMask");
            menus.progressDownloadText = MiniTVScene.Add<Text>(menus.transform, "Progress");

            // each of the four thumbnails has the first half of its bytes
            int length = m_server.Files.First(f => f.Key.StartsWith("/thumbs/")).Value.Length;
            float half = (float)(length / 2) / length;
            Assert.True(FrameLoop.RunUntil(() => menus.progressDownloadText.text == (int)(half * 100f) + "%", 120), menus.progressDownloadText.text);
            Assert.Equal(1f - half, menus.giftMask.fillAmount, 3);
            release.Set();
            Assert.True(Loaded(600));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PlayingATileLoadsItsStreamIntoThePlayerAndMovesToTheNextClipOnEnd(bool withHideBlocks)
        {
            m_fullVersion = MiniTVScene.ComposeManagers();
            m_tv = MiniTVScene.ComposeMiniTV();
            if (!withHideBlocks)
            {
                MiniTVManager.VideoController.hideBlocks = null;
            }
            Assert.True(Loaded(1200));
            MediaPlayerCtrl player = MiniTVManager.VideoMediaPlayer;
            string[] streams = MiniTVManager.VideoController.GetRemoteVideos().Select(v => v.GetLocalizedHlsIndexUrl()).ToArray();

            Tiles[0].playButton.onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, 300));
            Assert.Equal(streams[0], player.m_strFileName);
            Assert.True(MiniTVManager.MenusController.playerMenu.gameObject.activeSelf);

            Assert.True(FrameLoop.RunUntil(() => player.m_strFileName == streams[1], (int)((MediaPlayerCtrl.kNominalDurationSeconds + 1.5f) * 60)));
            Assert.True(FrameLoop.RunUntil(() => player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, 60));
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void OfflineWithoutCacheShowsTheNoInternetPopupAndRetriesWhenOnline()
        {
            Application.IsOffline = true;
            Assert.False(StartTV(300));
            Assert.True(UIManager.PopupTools.IsNoInternetPanelOpen());
            PopupPanel popup = UIManager.Instance.PopupPanel;
            Assert.True(popup.imagePlusTextPanel.panel.activeInHierarchy && popup.imagePlusTextPanel.wifiAnimation.gameObject.activeSelf);
            Assert.False(File.Exists(DataFile("current.json")));

            Application.IsOffline = false;
            Assert.True(Loaded(600));
            Assert.True(File.Exists(DataFile("current.json")));
        }

        [Fact]
        public void TheMusicTabListsTheEnabledSongsPlaysOneAndStopsOnTabChange()
        {
            Assert.True(StartTV());
            MiniAppVideoMusicController music = MiniTVManager.MusicSelector;
            Assert.True(FrameLoop.RunUntil(() => music.songsParent.childCount == 1, 300));
            UnityEngine.UI.Button song = music.songsParent.GetChild(0).GetComponent<UnityEngine.UI.Button>();
            Assert.Equal("song_b", song.GetComponentInChildren<UnityEngine.UI.Text>().text);

            MiniTVMenuSelector tabs = MiniTVManager.Instance.GetComponentInChildren<MiniTVMenuSelector>();
            tabs.musicButton.onClick.Invoke();
            song.onClick.Invoke();
            Assert.True(FrameLoop.RunUntil(() => music.audioSource.isPlaying, 60));
            Assert.True(song.transform.localScale.x > 1f);

            FrameLoop.RunSeconds(2);
            tabs.videosButton.onClick.Invoke();
            Assert.False(music.audioSource.isPlaying);
            Assert.Equal(Vector3.one, song.transform.localScale);
            Assert.Equal(MiniTVMenus.Videos, MiniTVMainMenuController.Instance.currentMenu);
        }

        [Fact]
        public void AThumbnailThatFailsStillLetsTheLoaderCloseWithTheDefaultPicture()
        {
            int[] ids = ThisWeeksVideoIds();
            string code = kChannels[ids[2] / 10 - 1];
            m_server.Files.TryRemove("/thumbs/" + code + (ids[2] % 10) + ".png", out _);

            Assert.True(StartTV());
            Assert.Same(Tiles[2].defaultThumbnail, Tiles[2].thumbnail.texture);
            Assert.Equal(2, Tiles[1].thumbnail.texture.width);
        }

        /// <summary>The second episode is of a channel the manifest lacks, or of one with no English version.</summary>
        [Theory]
        [InlineData("BOATS", null)]
        [InlineData("TRUCKS", "TRUCKS")]
        public void ACatalogueEpisodeThatGivesNoVideoIsReplacedByAnotherChannelsVideo(string channel, string untranslated)
        {
            m_server.Files["/api/v2/apps/1.json"] = Manifest(untranslated: untranslated);
            EngineAssets.RegisterResource(VideoSelectionScriptableObject.cctvFileName, new TextAsset(
                "{\"container\":{\"weeks\":[{\"videos\":[{\"scaleEpisodeLabel\":\"CARS_S01E02\"},{\"scaleEpisodeLabel\":\"" + channel + "_S01E01\"},{\"scaleEpisodeLabel\":\"PLANES_S01E01\"},{\"scaleEpisodeLabel\":\"TRAINS_S01E01\"}]}]}}"));

            Assert.True(StartTV());
            int[] ids = Tiles.Select(t => t.Id).ToArray();
            Assert.Equal(12, ids[0]);
            Assert.Equal(new[] { 31, 41 }, ids.Skip(2));
            Assert.Contains(ids[1], new[] { 21, 22, 31, 32, 41, 42 });
            Assert.NotEqual(untranslated, kChannels[ids[1] / 10 - 1]);
        }

        [Fact]
        public void WithoutAWeekInTheCatalogueFewerChannelsThanTilesFillOneTileEach()
        {
            m_server.Files["/api/v2/apps/1.json"] = Manifest(channelCount: 3);
            EngineAssets.RegisterResource(VideoSelectionScriptableObject.cctvFileName, new TextAsset("{\"container\":{\"weeks\":[]}}"));
            m_fullVersion = MiniTVScene.ComposeManagers();
            m_tv = MiniTVScene.ComposeMiniTV();

            Assert.True(FrameLoop.RunUntil(() => Tiles.Take(3).All(t => t.thumbnail.texture != null) && !UIManager.PopupTools.WaitingMangoOnScreen, 1200));
            Assert.Equal(new[] { 1, 2, 3 }, Tiles.Take(3).Select(t => t.Id / 10).OrderBy(c => c));
            Assert.Empty(FrameLoop.Exceptions);
        }
    }
}
