/*
 * Static constant tables grouped in nested classes: app codes and their lookup, reusable vectors,
 * colors and tween settings, store and web links, PlayerPrefs keys, and local and remote paths.
 * AppBundlesCode fixes the current app to Drawings, and both IsCarCityWorld and the onboarding
 * prefab address derive from it. Most Store properties return a different link when a platform
 * check is true. PersistentDataPath creates its folder on demand.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace ELLEDEX
{
	/// <summary>
	/// File to put general constants like colors and so.
	/// </summary>
	public static class Constants
	{
        public static class CarCityWorld
        {
			/// <summary>
			/// Hard-coded false, independent of Apps.IsCarCityWorld.
			/// </summary>
			public static bool IsJALRITO { get { return false; } }
        }

		public static class Addressables
		{
			/// <summary>
			/// Evaluated from AppBundlesCode on each access; with Drawings it gives
			/// Drawings_onboarding.
			/// </summary>
			public static string OnBoardingPrefab => Apps.AppBundlesCode + "_onboarding";
		}

		public static class Apps
		{
			public static readonly string CarCityWorld = "JALRITO";
			public static readonly string CCTV = "CCTV";
			public static readonly string ABC = "ABC";
			public static readonly string Drawings = "Drawings";
			public static readonly string Puzzles = "Puzzles";
			public static readonly string Roadworks = "Roadworks";
			public static readonly string Underwater = "Underwater";
			public static readonly string Planes = "Planes";

			/// <summary>
			/// Selects the current app; changing it changes IsCarCityWorld and the onboarding
			/// address.
			/// </summary>
			public static string AppBundlesCode { get { return Drawings; } }
			/// <summary>
			/// False while AppBundlesCode is Drawings, since the CarCityWorld code is a different
			/// string.
			/// </summary>
			public static bool IsCarCityWorld {  get { return AppBundlesCode == CarCityWorld; } }

            /// <summary>
            /// Member names match the string fields except CarCityWorld, whose code string differs
            /// from its name.
            /// </summary>
            public enum CurrentAppName
            {
                CarCityWorld,
                ABC,
                Drawings,
                Puzzles,
                Roadworks,
                Underwater,
                CCTV,
                Planes
            }

            /// <summary>
            /// Maps each enum member to its code string; a value outside the enum, e.g.
            /// (CurrentAppName)99, gets an empty string.
            /// </summary>
            public static string GetAppCodeAsString(CurrentAppName currentApp)
            {
                switch (currentApp) {
                    case CurrentAppName.ABC:
                        return ABC;
                    case CurrentAppName.Drawings:
                        return Drawings;
                    case CurrentAppName.Puzzles:
                        return Puzzles;
                    case CurrentAppName.Roadworks:
                        return Roadworks;
                    case CurrentAppName.Underwater:
                        return Underwater;
                    case CurrentAppName.CarCityWorld:
                        return CarCityWorld;
                    case CurrentAppName.CCTV:
                        return CCTV;
                    case CurrentAppName.Planes:
                        return Planes;
                    default:
                        return string.Empty;
                }
            }
        }

		public static class Vectors
		{
			public static readonly Vector3 Zero = new Vector3(0, 0, 0);
			/// <summary>
			/// Built from Vector2.zero, which converts to a Vector3 with z = 0.
			/// </summary>
			public static readonly Vector3 Zero2D = Vector2.zero;
			public static readonly Vector3 One = new Vector3(1, 1, 1);
			public static readonly Vector3 One2D = new Vector3(1, 1, 0);
			public static readonly Vector3 Right = new Vector3(1, 0, 0);
			public static readonly Vector3 Up = new Vector3(0, 1, 0);
			public static readonly Vector3 Forward = new Vector3(0, 0, 1);
			public static readonly Vector3 Far = new Vector3(1000, 0, 0);
			public static readonly Vector3 Y90 = new Vector3(0, 90, 0);
			public static readonly Vector3 Half = new Vector3(.5f, .5f, .5f);
			/// <summary>
			/// Declared as Vector2, so the assigned Vector3 loses its z of 1, leaving (0.5, 0.5).
			/// </summary>
			public static readonly Vector2 Half2D = new Vector3(.5f, .5f, 1f);
			public static readonly Vector3 ThreeSixtyZ = new Vector3(0f, 0f, 360f);
		}

		public static class Quaternions
		{
			/// <summary>
			/// Components (0, 0, 0, 1) form the identity rotation.
			/// </summary>
			public static readonly Quaternion Identity = new Quaternion(0f, 0f, 0f, 1f);
		}

		public static class Colors
		{
			/// <summary>
			/// White with zero alpha; the three-argument White below gets alpha 1.
			/// </summary>
			public static readonly Color Invisible = new Color(1, 1, 1, 0);
			public static readonly Color White = new Color(1, 1, 1);
			public static readonly Color Black = new Color(0, 0, 0, 1);
		}

		/// <summary>
		/// Store.
		/// </summary>
		public static class Store
		{
			/// <summary>
			/// Fixed store links, used without the installer check that the properties below apply.
			/// </summary>
			public const string kAndroidStore = "market://details?id=com.pritanex.games.carcityworld";
			public const string kIosStore = "itms-apps://itunes.apple.com/app/id1444864095";

			/// <summary>
			/// Compares Application.installerName, ignoring case, with a fixed installer id.
			/// </summary>
			public static bool IsAmazonPlatform
			{
				get
				{
					return Application.installerName.Equals("com.amazon.venezia", System.StringComparison.OrdinalIgnoreCase);
				}
			}

			public static string Tom
			{
				get
				{
					// Only Tom uses IsAmazonPlatform; the other store properties check
					// CR.Constants.App.kIsAmazonPlatform instead.
					if (IsAmazonPlatform) {
						return "amzn://apps/android?p=com.pritanex.games.tomthetowtruck";
					}

					return "market://details?id=com.pritanex.games.tomthetowtruck&referrer=utm_source%3DCarCityTV%26utm_medium%3DOtherGames%26utm_term%3DApp%26utm_content%3DTomtheTowTruck%26utm_campaign%3DOtherGames";
				}
			}
			public static string Roadworks
			{
				get
				{
					if (CR.Constants.App.kIsAmazonPlatform) {
						return "amzn://apps/android?p=com.pritanex.games.carlthesupertruck.roadworks";
					}

					// This link carries URL-encoded referrer parameters.
					return "market://details?id=com.pritanex.games.carlthesupertruck.roadworks&referrer=utm_source%3DCarCityTV%26utm_medium%3DOtherGames%26utm_term%3DApp%26utm_content%3DRoadworks%26utm_campaign%3DOtherGames";
				}
			}
			public static string KidsFlix
			{
				get
				{
					if (CR.Constants.App.kIsAmazonPlatform) {
						return "amzn://apps/android?p=com.pritanex.games.carcitytv2";
					}

					return "market://details?id=com.pritanex.games.carcitytv2&referrer=utm_source%3DRoadworks%26utm_medium%3DFP_Watchbutton%26utm_term%3Dapp%26utm_content%3DCCTV%26utm_campaign%3DParents_Watchseries";
				}
			}
			public static string Underwater
			{
				get
				{
					if (CR.Constants.App.kIsAmazonPlatform) {
						return "amzn://apps/android?p=com.pritanex.games.carlthesupertruck.submarine";
					}

					return "market://details?id=com.pritanex.games.carlthesupertruck.submarine";
				}
			}
			public static string Drawings
			{
				get
				{
					if (CR.Constants.App.kIsAmazonPlatform) {
						return "amzn://apps/android?p=com.pritanex.games.coloring";
					}

					return "market://details?id=com.pritanex.games.coloring";
				}
			}
			public static string Puzzles
			{
				get
				{
					if (CR.Constants.App.kIsAmazonPlatform) {
						return "amzn://apps/android?p=com.pritanex.games.puzzles";
					}

					return "market://details?id=com.pritanex.games.puzzles";
				}
			}
			public static string ABC
			{
				get
				{
					if (CR.Constants.App.kIsAmazonPlatform) {
						// Both branches return the same link.
						return "https://www.studio.example/";
					}

					return "https://www.studio.example/";
				}
			}
			public static string CarCityWorld
			{
				get
				{
					if (CR.Constants.App.kIsAmazonPlatform) {
						return "https://www.studio.example/";
					}

					return "https://www.studio.example/";
				}
			}
		}

		/// <summary>
		/// Iap constants.
		/// </summary>
		public static class IAP
		{
			public const string kFullGameKey = "full_game";

			/// <summary>
			/// Fixed prefix, whatever the platform or installer.
			/// </summary>
			public static string kPlatformPrefix
			{
				get
				{
					return "market://";
				}
			}
		}

		/// <summary>
		/// Local urls.
		/// </summary>
		public static class LocalUrls
		{
			public static string PersistentDataPath
			{
				get
				{
					// Editor runs keep data inside the project's Assets folder via dataPath, and
					// builds use persistentDataPath; both paths end in /Data/.
					string dataPath = Application.isEditor ? Application.dataPath + "/Data/" : Application.persistentDataPath + "/Data/";
					// Creates the folder on any access where it is missing, so callers can write
					// into the returned path at once.
					if (!System.IO.Directory.Exists(dataPath)) {
						System.IO.Directory.CreateDirectory(dataPath);
					}
					return dataPath;
				}
			}
		}

		public static class DOTweenParams
		{
			/// <summary>
			/// Loops of -1 repeat forever, going back and forth with a sine ease.
			/// </summary>
			public static TweenParams TweenInOutSineLoopingYoyoParams = new TweenParams().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			/// <summary>
			/// Repeats forever, restarting each loop, with linear ease.
			/// </summary>
			public static TweenParams TweenConstantLoopingResetParams = new TweenParams().SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
		}

		public static class PlayerPrefsKeys
		{
			public const string kOnBoardingShown = "on_boarding_shown";
		}

		/// <summary>
		/// Remote urls.
		/// </summary>
		public static class RemoteUrls
		{
			public const string kCheckIfInternetLink = "https://www.google.com";
			public const string pritanexUrl = "https://www.studio.example/";
			/// <summary>
			/// Base for bundle files; it ends in a slash, so names are appended directly.
			/// </summary>
			public const string kBundlesCdnPath = "https://cdn.studio.example/car-city-world-bundles-v2/";
			public const string kNewsThumbnailsCdnPath = "https://cdn.studio.example/car-city-world-bundles-v2/News-Thumbnails/";
			public const string kNotificationThumbnailsCdnPath = "https://cdn.studio.example/car-city-world-bundles-v2/Popup-Thumbnails/";
		}
	}
}
