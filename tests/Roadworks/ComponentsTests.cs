using System.Reflection;
using Polyglot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Roadworks
{
    /// <summary>
    /// Each test builds its objects directly and drives them with FrameLoop. Assert.Same needs the
    /// registered sprites to be the exact instances the components load.
    /// </summary>
    public class ComponentsTests : EngineTest
    {
        /// <summary>
        /// The returned instance is the one the addressable load must hand back, so tests compare
        /// by reference, not by content.
        /// </summary>
        private static Sprite RegisterSprite(string address)
        {
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            EngineAssets.RegisterAddressable(address, sprite);
            return sprite;
        }

        [Fact]
        public void LocalisedTextAndImage_FollowSelectedLanguage()
        {
            // The first column is the key and then one column per language. [NEWLINE] must come
            // out as Environment.NewLine. The intro assertion relies on key "RW_INTRO" resolving
            // to the "Drawings-" prefixed row.
            LocalizationImporter.ImportTextFile(
                "Polyglot\tEnglish\tFrench\n" +
                "RW_HELLO\tHello\tBonjour\n" +
                "RW_WORLD\tWorld\tMonde\n" +
                "RW_TITLE\ttitle_en\ttitle_fr\n" +
                "Drawings-RW_INTRO\tOne[NEWLINE]Two\tUn[NEWLINE]Deux\n", LocalizationAssetFormat.TSV);
            Localization.Instance.SelectedLanguage = Language.English;
            Sprite english = RegisterSprite("Roadworks/Localization/title_en.png");
            Sprite french = RegisterSprite("Roadworks/Localization/title_fr.png");

            TextMeshProUGUI label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
            label.text = "[RW_HELLO] [RW_WORLD]";
            label.gameObject.AddComponent<LocalizedTextMeshProCC>();

            GameObject title = new GameObject("Title");
            // Kept inactive until path and key are set, so the component's enable-time setup sees
            // both.
            title.SetActive(false);
            Image image = title.AddComponent<Image>();
            LocalizedAddressableImage localizedImage = title.AddComponent<LocalizedAddressableImage>();
            localizedImage.addressablePath = "Roadworks/Localization/";
            // The key field is private on the generic base, hence reflection. The sprite address
            // is the path plus the looked-up value, e.g. "Roadworks/Localization/" + "title_en" +
            // ".png".
            typeof(LocalizedTextComponent<Image>).GetField("key", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(localizedImage, "RW_TITLE");
            title.SetActive(true);

            Text intro = new GameObject("Intro").AddComponent<Text>();
            intro.gameObject.AddComponent<LocalizedTextAppSpecific>().key = "RW_INTRO";

            FrameLoop.RunFrames(3);
            Assert.Equal("Hello World", label.text);
            Assert.Same(english, image.sprite);
            Assert.Equal("One" + System.Environment.NewLine + "Two", intro.text);

            // No component is re-enabled, so the language change alone must refresh text and
            // image.
            Localization.Instance.SelectedLanguage = Language.French;
            FrameLoop.RunFrames(3);
            Assert.Equal("Bonjour Monde", label.text);
            Assert.Same(french, image.sprite);
        }

        [Fact]
        public void AddressableImage_ShownWhileEnabledOnly()
        {
            Sprite sprite = RegisterSprite("Roadworks/Textures/road_sign.png");
            GameObject sign = new GameObject("Sign");
            sign.SetActive(false);
            sign.AddComponent<AssignAddressableImageOnEnabled>().spriteAddress = "Roadworks/Textures/road_sign.png";
            sign.SetActive(true);

            FrameLoop.RunFrames(2);
            Assert.Same(sprite, sign.GetComponent<Image>().sprite);

            sign.SetActive(false);
            // Checked without running a frame: disabling clears the sprite at once.
            Assert.Null(sign.GetComponent<Image>().sprite);
        }

        [Fact]
        public void LoadAssetTest_ToggleLoadsOneCopy()
        {
            EngineAssets.RegisterAddressable("Roadworks/Prefabs/Cone.prefab", EngineAssets.Prefab("Cone", null));
            LoadAssetTest loader = new GameObject("Loader").AddComponent<LoadAssetTest>();
            loader.address = "Roadworks/Prefabs/Cone.prefab";
            loader.load = true;

            FrameLoop.RunFrames(5);

            // Clones are named "Cone(Clone)", hence StartsWith. Five frames with load set must
            // still give one copy, because the loader resets load itself.
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Cone"));
            Assert.False(loader.load);
        }
    }
}
