using System;
using System.Linq;
using ELLEDEX;
using ELLEDEX.IAP;
using ELRIRIO;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.MiniTV
{
    /// <summary>
    /// The managers' scene (the shared managers, the popup panel, the parents' gate, the get-full-version
    /// panel) and the mini TV scene, composed as their scenes and prefabs hold them.
    /// </summary>
    public static class MiniTVScene
    {
        /// <summary>
        /// The loader counts as done only once every one of these tiles has a thumbnail.
        /// </summary>
        public const int kTiles = 4;

        /// <summary>
        /// GetComponent is tried first because T may be RectTransform, which the new object already
        /// has. SetParent with false keeps the local layout values.
        /// </summary>
        public static T Add<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Returns the get-full-version panel.</summary>
        public static CanvasTools ComposeManagers()
        {
            // The tag lets Camera.main find this camera.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            Start.ManagersScene.ComposePopupPanel();
            Start.ManagersScene.ComposeCalculator();
            Start.ManagersScene.ComposeAnalytics();

            Singleton<AddressablesManager>.Init();
            Singleton<ScenesManager>.Init();
            Singleton<SoundManager>.Init();
            Singleton<UIManager>.Init();
            Singleton<DataManager>.Init();
            Singleton<IAPManager>.Init();

            // The panel is handed to UIManager and also returned, so tests can check whether a
            // save or tab press opened it.
            CanvasTools fullVersion = new GameObject("GetFullVersion", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup)).AddComponent<CanvasTools>();
            UIManager.Instance.SetGetFullVersionCanvas(fullVersion);
            return fullVersion;
        }

        /// <summary>The mini TV scene: manager, deserializer, menus with their tiles, player and music tab.</summary>
        public static MiniTVManager ComposeMiniTV()
        {
            GameObject root = new GameObject("MiniTV", typeof(RectTransform), typeof(Canvas));
            // The root stays inactive until every field is wired, so the components' Awake and
            // OnEnable run only at the activation near the end.
            root.SetActive(false);
            ((RectTransform)root.transform).sizeDelta = new Vector2(2048, 1536);
            MiniTVManager manager = root.AddComponent<MiniTVManager>();
            root.AddComponent<GameManagerMiniAppVideo>();
            Transform t = root.transform;
            Add<MiniTVVideosDeserializer>(t, "Deserializer");

            MiniTVMainMenuController menus = Add<MiniTVMainMenuController>(t, "Menus");
            // The video controller shares the menus' object.
            MiniTVVideoController player = menus.gameObject.AddComponent<MiniTVVideoController>();
            menus.videosMenu = Add<RectTransform>(t, "Videos");
            menus.videosMenuContentParent = Add<RectTransform>(menus.videosMenu, "Content").gameObject;
            // Each default thumbnail is 4x4 while the served thumbnails are 2x2. Tests use the
            // width to tell a downloaded picture from the default one.
            for (int i = 0; i < kTiles; i++)
            {
                MiniTVVideoUIElement tile = Add<MiniTVVideoUIElement>(menus.videosMenuContentParent.transform, "Tile " + i);
                tile.thumbnail = tile.gameObject.AddComponent<RawImage>();
                tile.playButton = tile.gameObject.AddComponent<Button>();
                tile.saveButton = Add<Button>(tile.transform, "Save");
                tile.defaultThumbnail = new Texture2D(4, 4);
            }
            menus.musicMenu = Add<RectTransform>(t, "Music");
            menus.downloadedMenu = Add<RectTransform>(t, "Downloaded");
            ScrollRect scroll = Add<ScrollRect>(menus.downloadedMenu, "Scroller");
            scroll.content = Add<RectTransform>(scroll.transform, "Content");
            // The downloaded list goes through the looper and its grid. The same content object is
            // also the parent the menus fill with saved videos.
            UIScrollLooper looper = scroll.gameObject.AddComponent<UIScrollLooper>();
            looper.scrollRect = scroll;
            looper.gridLayout = scroll.content.gameObject.AddComponent<BasicGridLayout>();
            menus.savedVideosScroller = looper;
            menus.downloadedMenuContentParent = scroll.content.gameObject;
            // The Delete button and its Icon child are what DeleteTheSavedEpisode marks in delete
            // mode.
            menus.savedVideoPrefab = EngineAssets.Prefab("SavedVideo", go =>
            {
                MiniTVVideoUIElement tile = go.AddComponent<MiniTVVideoUIElement>();
                tile.thumbnail = go.AddComponent<RawImage>();
                tile.playButton = go.AddComponent<Button>();
                tile.defaultThumbnail = new Texture2D(4, 4);
                tile.deleteButton = Add<Button>(go.transform, "Delete");
                Add<Image>(tile.deleteButton.transform, "Icon");
            }).GetComponent<MiniTVVideoUIElement>();
            menus.rightDownloadButton = Add<Button>(t, "DeleteSaved");
            Add<Image>(menus.rightDownloadButton.transform, "Icon");
            menus.downloadedBackgroundGameObject = Add<RectTransform>(t, "DownloadedBackground").gameObject;
            menus.notesBackgroundGameObject = Add<RectTransform>(t, "NotesBackground").gameObject;

            menus.playerMenu = Add<RectTransform>(t, "Player");
            RawImage screen = Add<RawImage>(menus.playerMenu, "Screen");
            player.mediaPlayerScreen = screen.gameObject;
            screen.gameObject.AddComponent<Button>();
            player.closeButton = Add<Button>(menus.playerMenu, "Close");
            // The tests also run with hideBlocks set to null, so the player must work without
            // these two blocks.
            player.hideBlocks = new[] { Add<RectTransform>(menus.playerMenu, "Top").gameObject, Add<RectTransform>(menus.playerMenu, "Bottom").gameObject };
            Add<MediaPlayerCtrl>(t, "MediaPlayer").m_TargetMaterial = new[] { screen.gameObject };

            MiniTVMenuSelector tabs = Add<MiniTVMenuSelector>(t, "Tabs");
            tabs.videosButton = Add<Button>(tabs.transform, "Videos");
            tabs.musicButton = Add<Button>(tabs.transform, "Music");
            tabs.downloadedButton = Add<Button>(tabs.transform, "Downloaded");

            MiniAppVideoMusicController music = Add<MiniAppVideoMusicController>(t, "MusicController");
            music.songsParent = Add<RectTransform>(menus.musicMenu, "Songs");
            // Each song button needs a Text child, because the music test reads the song title
            // from it.
            music.songButtonPrefab = EngineAssets.Prefab("Song", go =>
            {
                go.AddComponent<Button>();
                Add<Text>(go.transform, "Title");
            }).GetComponent<Button>();

            root.SetActive(true);
            return manager;
        }
    }
}
