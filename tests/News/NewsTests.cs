using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ELLEDEX;
using Polyglot;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the news list and the popup notifications end to end: download from a local server,
    /// the offline fallback, a broken page, and the ids saved as read.
    /// </summary>
    public class NewsTests : EngineTest
    {
        const string kCdn = "/car-city-world-bundles-v2/";
        const string kLongAddress = "Prefabs/UI/News/LongNews";
        const string kTwoAddress = "Prefabs/UI/News/TwoNews";

        public override void Dispose()
        {
            // The offline test sets this static flag, and it outlives the test instance. Without
            // this reset, every later test in the process would run offline.
            Application.IsOffline = false;
            base.Dispose();
        }

        /// <summary>
        /// Builds one news entry whose code, uniqueId and localization keys all derive from id. For
        /// example, Item(2, 1, kInRange) gives code "n2" and title key "NEWS-T2". The checker is
        /// pasted in raw, so it must be a JSON literal: "null" or an object.
        /// </summary>
        static string Item(int id, int panelType, string checker)
        {
            return "{\"code\":\"n" + id + "\",\"uniqueId\":" + id + ",\"checker\":" + checker + ",\"info\":{\"panelType\":" + panelType +
                   ",\"titleKey\":\"NEWS-T" + id + "\",\"subtitleKey\":\"NEWS-S" + id + "\",\"thumbnailKey\":\"NEWS-TH" + id +
                   "\",\"videoTrailerKey\":\"\"},\"mainButton\":{\"hasButton\":true,\"localizationKey\":\"NEWS-B" + id +
                   "\",\"buttonAction\":3},\"secondaryButton\":{\"hasButton\":false}}";
        }

        /// <summary>
        /// Localization sheet for the Item keys. The tag marks the French column so a test can tell
        /// which source filled the panel. For example, Tsv("saved ", 7) puts "Titre saved 7" under
        /// French. The French thumbnail value is the file name looked up on the server.
        /// </summary>
        static string Tsv(string tag, params int[] ids)
        {
            StringBuilder tsv = new StringBuilder("KEY\tEnglish\tFrench\n");
            foreach (int id in ids)
            {
                tsv.Append("NEWS-T" + id + "\tTitle " + id + "\tTitre " + tag + id + "\n");
                tsv.Append("NEWS-S" + id + "\tText " + id + "\tTexte " + tag + id + "\n");
                tsv.Append("NEWS-B" + id + "\tGet " + id + "\tVoir " + tag + id + "\n");
                tsv.Append("NEWS-TH" + id + "\tthumb_" + id + "\tvignette_" + id + "\n");
            }
            return tsv.ToString();
        }

        /// <summary>A news row as the prefab holds it: texts, thumbnail, buttons and play icon.</summary>
        static NewsUIElement Row(GameObject go)
        {
            NewsUIElement row = go.AddComponent<NewsUIElement>();
            Transform t = go.transform;
            row.titleText = Start.ManagersScene.Child<Text>(t, "Title");
            row.subtitleText = Start.ManagersScene.Child<Text>(t, "Subtitle");
            row.rawImage = Start.ManagersScene.Child<RawImage>(t, "Thumbnail");
            row.bigButton = Start.ManagersScene.Child<Button>(t, "BigButton");
            // The button texts and the play image sit under their buttons, so the buttons are
            // assigned first.
            row.bigButtonText = Start.ManagersScene.Child<Text>(row.bigButton.transform, "Text");
            row.smallButton = Start.ManagersScene.Child<Button>(t, "SmallButton");
            row.smallButtonText = Start.ManagersScene.Child<Text>(row.smallButton.transform, "Text");
            row.videoButton = Start.ManagersScene.Child<Button>(t, "VideoButton");
            row.playImage = Start.ManagersScene.Child<Image>(row.videoButton.transform, "Play");
            return row;
        }

        /// <summary>Boots the app, French selected, with the news row prefabs in Resources where the news manager is told to look.</summary>
        static NewsUIController Boot(bool openNewsWhileLoading = false)
        {
            // Prefabs are registered and French is selected before the managers scene loads. The
            // row addresses are set as soon as the manager exists, ahead of the news download.
            Start.Boot.ComposeAssetsAndScenes();
            EngineAssets.RegisterResource(kLongAddress, EngineAssets.Prefab("LongNews", go => Row(go)));
            EngineAssets.RegisterResource(kTwoAddress, EngineAssets.Prefab("TwoNews", go =>
            {
                // Holds two rows parented under it, so Titles reaches both through
                // GetComponentsInChildren.
                NewsUITwoElementsContainer two = go.AddComponent<NewsUITwoElementsContainer>();
                two.firstElement = Row(new GameObject("First"));
                two.secondElement = Row(new GameObject("Second"));
                two.firstElement.transform.SetParent(go.transform);
                two.secondElement.transform.SetParent(go.transform);
            }));
            Localization.Instance.SelectedLanguage = Language.French;
            SceneManager.LoadScene(Start.Program.kManagersScene);
            Assert.True(FrameLoop.RunUntil(() => NewsManager.Instance != null, 100));
            NewsManager.Instance.longNewsUIAddress = kLongAddress;
            NewsManager.Instance.twoNewsUIAddress = kTwoAddress;
            if (openNewsWhileLoading)
            {
                UIManager.ForParentsTools.Open(ForParentsMultimenu.SubmenuType.news, false);
            }
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetSceneByName("Drawings_Main_Menu").isLoaded, Start.Program.kMaxFrames));
            return NewsManager.Instance.newsUI;
        }

        static string[] Titles(NewsUIController panel)
        {
            // Titles in hierarchy order. Both rows of a two-item container count.
            return panel.newsParent.GetComponentsInChildren<NewsUIElement>().Select(r => r.titleText.text).ToArray();
        }

        /// <summary>
        /// Ends far in the future, so the item is always shown.
        /// </summary>
        const string kInRange = "{\"checkDates\":true,\"startDate\":\"01-01-2020\",\"endDate\":\"01-01-2099\"}";
        /// <summary>
        /// Ended in the past, so the item must be filtered out.
        /// </summary>
        const string kExpired = "{\"checkDates\":true,\"startDate\":\"01-01-2020\",\"endDate\":\"01-01-2021\"}";

        [Fact]
        public void DownloadedNewsFillThePanelInTheSelectedLanguageAndMarkTheBadge()
        {
            using (LocalServer cdn = new LocalServer())
            {
                // Item 4 is limited to a language list, and the expected titles show it dropped
                // while French is selected.
                string englishOnly = "{\"checkLanguages\":true,\"languages\":[0]}";
                // Expected outcome: 3 is expired and 4 is language-limited. Item 1 (panelType 0)
                // gets its own row. Items 2 and 5 (panelType 1) are paired, even though 3 and 4
                // fell between them.
                cdn.Files[kCdn + "news_v2.json"] = Encoding.UTF8.GetBytes("{\"localizationFileLink\":\"https://cdn.gamestudio.example" + kCdn + "news_localization.tsv\",\"NewsList\":[" +
                    Item(1, 0, "null") + "," + Item(2, 1, kInRange) + "," + Item(3, 1, kExpired) + "," + Item(4, 1, englishOnly) + "," + Item(5, 1, "null") + "]}");
                cdn.Files[kCdn + "news_localization.tsv"] = Encoding.UTF8.GetBytes(Tsv("", 1, 2, 3, 4, 5));
                // A 4x2 image, so a width of 4 on the row proves this file was loaded. Its name
                // comes from the French thumbnail key.
                cdn.Files[kCdn + "News-Thumbnails/vignette_2.png"] = new Texture2D(4, 2).EncodeToPNG();

                // the parents open the news tab while the list is still on its way
                NewsUIController panel = Boot(true);
                Assert.True(FrameLoop.RunUntil(() => NewsManager.Instance.NewNewsChecked, 600));
                // Gives the rows and the thumbnail a second to build after the check completes.
                FrameLoop.RunSeconds(1f);

                Assert.True(NewsManager.Instance.HasNewNews);
                Assert.Equal(new[] { "Titre 1", "Titre 2", "Titre 5" }, Titles(panel));
                // The direct children: one long row, and one container named after both codes it
                // holds.
                Assert.Equal(new[] { "n1", "two_elements_n2_n5" }, panel.newsParent.Cast<Transform>().Select(t => t.name));
                NewsUIElement second = panel.newsParent.GetComponentsInChildren<NewsUIElement>()[1];
                Assert.Equal("Voir 2", second.bigButtonText.text);
                Assert.Equal(4, second.rawImage.texture.width);
                string saved = PersistentPath + "/Data/News/";
                Assert.True(File.Exists(saved + "th_2.png") && File.Exists(saved + "news_localization.data"));
                // The saved copy keeps only the shown items, not the filtered ones.
                Assert.Equal(new[] { 1, 2, 5 }, JsonUtility.FromJson<NewsManager.NewsContainer>(File.ReadAllText(saved + "news_v2.json")).NewsList.Select(n => n.uniqueId));

                // opened again once they are in: read
                UIManager.ForParentsTools.Close();
                UIManager.ForParentsTools.Open(ForParentsMultimenu.SubmenuType.news, false);
                FrameLoop.RunSeconds(1f);
                // Opening the tab after the items arrived marks them read, and the shown ids are
                // saved comma-separated.
                Assert.False(NewsManager.Instance.HasNewNews);
                Assert.Equal("1,2,5", File.ReadAllText(saved + "news.data"));
            }
        }

        [Fact]
        public void OfflineTheSavedCopyFillsThePanel()
        {
            // what a launch online left: the list without the items out of range, and its texts
            string news = PersistentPath + "/Data/News/";
            Directory.CreateDirectory(news);
            File.WriteAllText(news + "news_v2.json", "{\"NewsList\":[" + Item(7, 1, kInRange) + "," + Item(8, 0, "null") + "]}");
            File.WriteAllText(news + "news_localization.data", Tsv("saved ", 7, 8));
            // A 2x6 image, so a height of 6 on the first row proves the saved thumbnail was used.
            File.WriteAllBytes(news + "th_7.png", new Texture2D(2, 6).EncodeToPNG());
            Application.IsOffline = true;

            NewsUIController panel = Boot(true);
            Assert.True(FrameLoop.RunUntil(() => NewsManager.Instance.NewNewsChecked, 600));
            FrameLoop.RunSeconds(1f);

            // Offline, the remote fetch counts as failed, yet the panel still fills from disk.
            Assert.True(NewsManager.Instance.FailedRemote);
            Assert.Equal(new[] { "Titre saved 7", "Titre saved 8" }, Titles(panel));
            Assert.Equal(6, panel.newsParent.GetComponentInChildren<NewsUIElement>().rawImage.texture.height);
        }

        [Fact]
        public void APageThatIsNotJsonLeavesTheSavedCopy()
        {
            string news = PersistentPath + "/Data/News/";
            Directory.CreateDirectory(news);
            string saved = "{\"NewsList\":[" + Item(7, 1, kInRange) + "]}";
            File.WriteAllText(news + "news_v2.json", saved);
            using (LocalServer cdn = new LocalServer())
            {
                // A 200 reply that is not JSON, as a proxy or error page might send.
                cdn.Files[kCdn + "news_v2.json"] = Encoding.UTF8.GetBytes("<html><body>Service unavailable</body></html>");
                Boot();
                FrameLoop.RunSeconds(2f);
            }
            // Parsing fails before saving, so the copy on disk stays byte for byte as it was.
            Assert.Equal(saved, File.ReadAllText(news + "news_v2.json"));
            // Exactly one exception surfaces, the ArgumentException from parsing. A second one
            // would fail this test.
            Assert.IsType<ArgumentException>(Assert.Single(FrameLoop.Exceptions));
        }

        [Fact]
        public void NotificationIsShownOnceAndNotAgainAfterItIsRead()
        {
            using (LocalServer cdn = new LocalServer())
            {
                // The id is put in with Replace, because string.Format would read the JSON braces
                // as format items. Only the French images are served, so widths 4 and 8 prove the
                // localized entry was chosen.
                string page = "{\"imageUrl\":\"p{0}.png\",\"localizedImageUrls\":[{\"language\":1,\"localizedThumbnail\":\"p{0}_fr.png\"}],\"pageType\":0}";
                cdn.Files[kCdn + "popups.json"] = Encoding.UTF8.GetBytes("{\"Elements\":[" + string.Join(",", new[] { 5, 6, 7 }.Select(id =>
                    "{\"code\":\"pop" + id + "\",\"uniqueId\":" + id + ",\"checker\":" + (id == 6 ? kExpired : kInRange) + ",\"pages\":[" + page.Replace("{0}", id.ToString()) + "]}")) + "]}");
                cdn.Files[kCdn + "Popup-Thumbnails/p5_fr.png"] = new Texture2D(4, 2).EncodeToPNG();
                cdn.Files[kCdn + "Popup-Thumbnails/p7_fr.png"] = new Texture2D(8, 2).EncodeToPNG();
                Boot();
                MessageNotificationsManager manager = MessageNotificationsManager.Instance;
                PopupPanel popup = UIManager.PopupTools.PopupPanel;
                string readIds = PersistentPath + "/Data/popups.data";

                // each shown in turn with its French image, read when closed; the expired one never
                foreach (int id in new[] { 5, 7 })
                {
                    Assert.True(manager.ShowNextNotificationIfFound());
                    Assert.True(FrameLoop.RunUntil(() => popup.messageNotificationPanel.panel.activeInHierarchy, 300));
                    Assert.Equal(id, manager.OpenedMessage.uniqueId);
                    Assert.Equal(id == 5 ? 4 : 8, popup.messageNotificationPanel.rawImage.texture.width);
                    popup.messageNotificationPanel.closeButton.onClick.Invoke();
                    FrameLoop.RunSeconds(1f);
                }
                // Closing a popup saves it as read, in the order shown.
                Assert.Equal("5,7", File.ReadAllText(readIds));
                Assert.False(manager.ShowNextNotificationIfFound());

                // next launch: the read ones are not shown again
                FrameLoop.Reset();
                Boot();
                FrameLoop.RunSeconds(1f);
                Assert.Empty(MessageNotificationsManager.Instance.MessageNotificationsContainer.Elements);
                Assert.False(MessageNotificationsManager.Instance.ShowNextNotificationIfFound());
            }
        }
    }
}
