using UnityEngine;
using UnityEngine.UI;

using ELLEDEX;
using ELLEDEX.Functions;

/// <summary>
/// Chooses the carl and tom title sprites for Application.systemLanguage from localizedImages. It
/// falls back to the English sprites when no entry matches or when a load returns null.
/// </summary>
public class AssignSpriteDependingOnDeviceLanguage : MonoBehaviour {

    // Resources/Textures/Localization/carl_title/
    // Assets/Resources/Textures/Localization/tom_title/xxx.png
    private const string tom_title_path = "Textures/Localization/tom_title/";
    private const string carl_title_path = "Textures/Localization/carl_title/";

    [System.Serializable]
    public struct LocalizedImage
    {
        public SystemLanguage language;
        public string unknownUnityLanguageString; // for unknown languages, ex. french is Unknown in Unity 5.5, but FRENCH in Unity 5.6. Note the ALL CAPS
        public string carlTitleName;
        public string tomTitleName;
    }

    public Image imageTitleRenderer;
    // the tom title is not on the canvas, as its size is different
    // when small screen devices will start increasing the canvas height, so
    // the tom title will be killed outside of the screen.
    public Image tomLocalizedImage;

    public LocalizedImage[] localizedImages;

    [Header("Editing Tools")]
    public bool testLanguage = false;
    public int languageTestIndex;


    void Start () {

        // issues with the codebase started with Unity 2020.3.3. Languages missing
        // we have no idea why.
        // https://issuetracker.unity3d.com/issues/systemlanguage-enum-is-missing-several-languages

        // look for language code string exact match
        Sprite carlTitleSprite = null;
        Sprite tomTitleSprite = null;

        // The first entry whose language equals the system language wins. When the system language
        // is Unknown, nothing is ever matched, so both fallbacks below apply.
        for (int i = 0; i < localizedImages.Length; i++)
        {
            if (!Application.systemLanguage.Equals(SystemLanguage.Unknown))
            {
                if (Application.systemLanguage.Equals(localizedImages[i].language))
                {
                    carlTitleSprite = ComponentUtility.GetSpriteFromResources(carl_title_path + localizedImages[i].carlTitleName);
                    tomTitleSprite = ComponentUtility.GetSpriteFromResources(tom_title_path + localizedImages[i].tomTitleName);
                    break;
                }
            }
        }

        if (imageTitleRenderer != null)
        {
            // This fallback is also used when an entry matched but its carlTitleName did not
            // resolve to a sprite.
            imageTitleRenderer.sprite = carlTitleSprite != null ? carlTitleSprite : ComponentUtility.GetSpriteFromResources("Textures/Localization/carl_title/en");
        }

        if (tomLocalizedImage != null)
        {
            tomLocalizedImage.sprite = tomTitleSprite != null ? tomTitleSprite : ComponentUtility.GetSpriteFromResources("Textures/Localization/tom_title/title_eng");
        }

    }
}
