using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ELLEDEX
{
    /// <summary>
    /// Loads the app's scenes behind a black fade: the splash first, then each scene by name through
    /// SceneManager or Addressables. Listeners hear the scene about to go (OnBeforeSceneUnloaded)
    /// and the scene loaded (OnSceneLoaded).
    /// </summary>
    public class ScenesManager : Singleton<ScenesManager>
    {
        /// <summary>
        /// The splash scene, holding SplashscreenAnim.
        /// </summary>
        public const string kSplashScene = "Splash_Screen";

        /// <summary>
        /// The managers' scene is named like JALRITO's "JALRITO_Scenes_Manager".
        /// </summary>
        public const string kManagersSceneSuffix = "_Scenes_Manager";

        public float fadingTime = 0.5f;

        /// <summary>
        /// True when the app started in the managers' scene, so the splash and the main menu are
        /// still to load.
        /// </summary>
        public static bool LoadedFromManagerScene;

        public static UnityAction<string> OnSceneLoaded;
        public static UnityAction<string> OnBeforeSceneUnloaded;

        public bool IsLoadingScene { get; private set; }
        public bool IsFading { get; private set; }

        private Scene m_managersScene;
        private CanvasGroup m_fadeGroup;
        private UnityAction m_onSplashScreenFinished;
        private Coroutine m_fadeCoroutine;

        protected override void OnAwake()
        {
            m_managersScene = SceneManager.GetActiveScene();
            LoadedFromManagerScene = m_managersScene.name.EndsWith(kManagersSceneSuffix);

            GameObject fadeObject = new GameObject("FadeCanvas", typeof(RectTransform));
            fadeObject.transform.SetParent(transform, false);
            Canvas canvas = fadeObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 1000;
            fadeObject.AddComponent<Image>().color = Color.black;
            m_fadeGroup = fadeObject.AddComponent<CanvasGroup>();
            m_fadeGroup.alpha = 1f;
            m_fadeGroup.blocksRaycasts = true;
        }

        #region Splash

        public void AddOnSplashScreenFinishedListener(UnityAction action)
        {
            m_onSplashScreenFinished += action;
        }

        /// <summary>
        /// Loads the splash scene additively and fades in; when its animation ends the splash
        /// listeners are called (once) and the splash scene is unloaded.
        /// </summary>
        public void FirstSceneLoad()
        {
            IsLoadingScene = true;
            SplashscreenAnim.OnSplashScreenFinished += OnSplashScreenFinished;
            StartCoroutine(FirstSceneLoadCR());
        }

        private IEnumerator FirstSceneLoadCR()
        {
            yield return SceneManager.LoadSceneAsync(kSplashScene, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(kSplashScene));
            FadeOut(fadingTime);

            // A splash scene without its animation has nothing to wait for.
            if (FindObjectOfType<SplashscreenAnim>() == null)
            {
                SplashscreenAnim.OnSplashScreenFinished -= OnSplashScreenFinished;
                OnSplashScreenFinished();
            }
        }

        private void OnSplashScreenFinished()
        {
            IsLoadingScene = false;
            UnityAction callbacks = m_onSplashScreenFinished;
            m_onSplashScreenFinished = null;
            if (callbacks != null)
            {
                callbacks.Invoke();
            }
            Scene splash = SceneManager.GetSceneByName(kSplashScene);
            if (splash.isLoaded)
            {
                SceneManager.UnloadSceneAsync(splash);
            }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Adds a scene to the loaded ones and makes it the active scene.
        /// </summary>
        public void LoadSceneAdditive(string sceneName, bool isAddressable)
        {
            StartCoroutine(LoadSceneCR(sceneName, isAddressable, false, false, false));
        }

        public void FadeAndLoadSceneAddressable(string sceneName)
        {
            FadeAndLoadScene(sceneName, true);
        }

        /// <summary>
        /// Fades to black, unloads the scenes shown but the managers' one (destroyPrevScene), releases the loaded
        /// addressable assets that are not persistent (releaseLoadedAssets), loads the scene and
        /// fades back in unless the new scene does it itself (fadeOutWhenLoaded false).
        /// A call while a scene is loading is ignored.
        /// </summary>
        public void FadeAndLoadScene(string sceneName, bool isAddressable = false, bool releaseLoadedAssets = false, bool destroyPrevScene = true, bool fadeOutWhenLoaded = true)
        {
            if (IsLoadingScene)
            {
                Debug.LogWarning("A scene is already loading, " + sceneName + " is not loaded");
                return;
            }
            StartCoroutine(LoadSceneCR(sceneName, isAddressable, releaseLoadedAssets, destroyPrevScene, fadeOutWhenLoaded, true));
        }

        public void FadeAndLoadScene(UnityEngine.AddressableAssets.AssetReference sceneReference, bool releaseLoadedAssets = false, bool destroyPrevScene = true, bool fadeOutWhenLoaded = true)
        {
            FadeAndLoadScene(sceneReference.RuntimeKey.ToString(), true, releaseLoadedAssets, destroyPrevScene, fadeOutWhenLoaded);
        }

        private IEnumerator LoadSceneCR(string sceneName, bool isAddressable, bool releaseLoadedAssets, bool destroyPrevScene, bool fadeOutWhenLoaded, bool fadeIn = false)
        {
            IsLoadingScene = true;

            if (fadeIn)
            {
                yield return Fade(1f, fadingTime);
            }

            if (destroyPrevScene)
            {
                List<Scene> shown = new List<Scene>();
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    // the managers' scene holds the shared overlays and stays
                    if (SceneManager.GetSceneAt(i) != m_managersScene)
                    {
                        shown.Add(SceneManager.GetSceneAt(i));
                    }
                }
                for (int i = 0; i < shown.Count; i++)
                {
                    if (OnBeforeSceneUnloaded != null)
                    {
                        OnBeforeSceneUnloaded.Invoke(shown[i].name);
                    }
                    yield return SceneManager.UnloadSceneAsync(shown[i]);
                }
            }

            if (releaseLoadedAssets && AddressablesManager.Instance != null)
            {
                AddressablesManager.Instance.UnloadNotPersistentLoadedAssets();
            }

            if (isAddressable)
            {
                IAsyncOperation<Scene> op = AddressablesManager.LoadScene(sceneName, LoadSceneMode.Additive);
                yield return op;
                if (op.Status != AsyncOperationStatus.Succeeded)
                {
                    Debug.LogError("Scene " + sceneName + " could not be loaded");
                    IsLoadingScene = false;
                    yield break;
                }
            }
            else
            {
                yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            }

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            IsLoadingScene = false;

            if (OnSceneLoaded != null)
            {
                OnSceneLoaded.Invoke(sceneName);
            }

            if (fadeOutWhenLoaded)
            {
                FadeOut(fadingTime);
            }
        }

        #endregion

        #region Fade

        public void FadeOut()
        {
            FadeOut(fadingTime);
        }

        /// <summary>
        /// Clears the black overlay over the given time.
        /// </summary>
        public void FadeOut(float time)
        {
            if (m_fadeCoroutine != null)
            {
                StopCoroutine(m_fadeCoroutine);
            }
            m_fadeCoroutine = StartCoroutine(Fade(0f, time));
        }

        private IEnumerator Fade(float targetAlpha, float time)
        {
            IsFading = true;
            m_fadeGroup.blocksRaycasts = true;
            float startAlpha = m_fadeGroup.alpha;
            for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
            {
                m_fadeGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, t / time);
                yield return null;
            }
            m_fadeGroup.alpha = targetAlpha;
            m_fadeGroup.blocksRaycasts = targetAlpha > 0f;
            IsFading = false;
        }

        #endregion
    }
}
