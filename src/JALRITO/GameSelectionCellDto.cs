/*
 * Serializable description of one selectable game, edited in the inspector. It holds app and scene
 * addressing data, sprites for the planet, title and bottom icon, planet size and offset, and
 * Spine animation settings. Lists of these are passed to the planet scroll view and to the bottom
 * menu.
 */
using ELLEDEX;
using Spine.Unity;
using UnityEngine;

namespace JALRITO
{
    [System.Serializable]
    public class GameSelectionCellDto
    {
        [Header("App Data")]
        public ELLEDEX.Constants.Apps.CurrentAppName AppName;
        public string AppBundleName;
        public string SceneToLoadAddress;
        public string ExtraAssetFromOtherAddressable;
        public int AssetBundleId;
        public bool IsFreeGame;
        public bool IsLocalGame;
        public Sprite WorldImage;
        public Sprite TitleSprite;
        public Sprite IconGameSprite;
        [HideInInspector] public int Index;

        [Header("Animations")]
        public SkeletonDataAsset SkeletonDataAsset;
        public SkeletonGraphic skeleton;

        public bool AutoFadeOutSceneOnceLoaded = true;

        public Vector2 PlanetSize = new Vector2(1080, 1080);
        public Vector2 PlanetOffset = new Vector2(0, 0);

        /// <summary>
        /// The Spine attributes let the inspector pick animation and skin names from the data of
        /// the skeleton field.
        /// </summary>
        [SpineAnimation(dataField: "skeleton")] public string idleAnimation = "idle";
        [SpineAnimation(dataField: "skeleton")] public string selectedAnimation = "action";
        [SpineAnimation(dataField: "skeleton")] public string selectedIdleAnimation = "idle_end";

        public float delayAnimationTimeWhenClicked = 0.5f;

        [SpineSkin(dataField: "skeleton")] public string skinName = "default";

        public GameSelectionCellDto() { }

        /// <summary>
        /// Copies only AppBundleName, the three sprites, planet size and offset, and IsFreeGame;
        /// every other field keeps its default, so idleAnimation stays "idle" and AssetBundleId
        /// stays 0.
        /// </summary>
        public GameSelectionCellDto(GameSelectionCellDto copyFrom)
        {
            AppBundleName = copyFrom.AppBundleName;
            WorldImage = copyFrom.WorldImage;
            TitleSprite = copyFrom.TitleSprite;
            PlanetSize = copyFrom.PlanetSize;
            PlanetOffset = copyFrom.PlanetOffset;
            IconGameSprite = copyFrom.IconGameSprite;
            IsFreeGame = copyFrom.IsFreeGame;
        }

        /// <summary>
        /// Builds the same partial copy as the copy constructor, through an object initializer.
        /// </summary>
        public GameSelectionCellDto CopyFromThis()
        {
            return new GameSelectionCellDto()
            {
                AppBundleName = this.AppBundleName,
                PlanetOffset = this.PlanetOffset,
                WorldImage = this.WorldImage,
                PlanetSize = this.PlanetSize,
                TitleSprite = this.TitleSprite,
                IconGameSprite = this.IconGameSprite,
                IsFreeGame = this.IsFreeGame
            };
        }
    } 
}
