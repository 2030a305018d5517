/*
 * Captures the screen to a file, loads a saved screenshot back into a reused texture through a
 * coroutine, and rescales that texture and writes it as PNG under persistent data.
 * lastLoadedTexture is the shared state: loading fills it, resizing and saving read it, and
 * passing a texture to the save method replaces it. Loading is asynchronous, so results arrive
 * through a callback rather than a return value.
 */
using System.IO;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CCDRAWING {
    public class ScreenshotController : MonoBehaviour
    {

        /// <summary>
        /// Allocated lazily on the first load and reused by every later load, resize and save.
        /// </summary>
        public Texture2D lastLoadedTexture;

        public const string screenshotPath = "Screenshot/";

        /// <summary>
        /// Holds one pending callback; a newer load call replaces it, and it is cleared after being
        /// invoked once.
        /// </summary>
        public UnityAction<Texture2D> OnTextureLoaded;
        
        public RawImage test;
        public bool testResize;

        #region MonoBehaviour Functions
        
        public void Update()
        {
            if(testResize)
            {
                ResizeTexture(500, 500);
            }

            // Cleared every frame, so the inspector toggle triggers a single resize to 500x500.
            testResize = false;
        }

        #endregion

        #region TakeScreenshot

        public void TakeSnapshotAndSaveToPath(string pathName, int superSize = 1)
        {
            if (!File.Exists(Constants.Data.ScreenshotDataPath))
            {
                ELLEDEX.Functions.WWWUtility.CreateOrGetLocalDataPath("Data", true);
            }

            if (!File.Exists(Constants.Data.ScreenshotDataPath))
            {
                ELLEDEX.Functions.WWWUtility.CreateOrGetLocalDataPath("Data/" + Constants.Data.ScreenshotFolderName, true);
            }

            var path = Constants.Data.ScreenshotDataPath + pathName;
            // superSize multiplies the capture resolution, so 2 on a 1024x768 screen gives a
            // 2048x1536 image.
            ScreenCapture.CaptureScreenshot(path, superSize);
            Debug.Log("screenshot taken. Path: " + path);
        }


        #endregion

        #region LoadScreenshot

        public void LoadScreenshotFromLocal(string pathName, UnityAction<Texture2D> onTextureLoaded)
        {

            var path = Constants.Data.ScreenshotDataPath + pathName;

            Debug.Log("started getting screenshot");
            
            this.OnTextureLoaded = onTextureLoaded;
            
            if (!lastLoadedTexture)
            {
                lastLoadedTexture = new Texture2D(2048, 1536, TextureFormat.RGB24, false);
            }
            
            Debug.Log("path: " + path);
            StartCoroutine(ELLEDEX.Functions.WWWUtility.RequestLocalFile(path, !Application.isEditor, (resultPath, www) => {

                Debug.Log("found screenshot");

                www.LoadImageIntoTexture(lastLoadedTexture);
                
                Debug.Log("loaded screenshot");

                // This reads the field rather than the parameter, so if another load started
                // meanwhile, that later callback is the one invoked.
                if (this.OnTextureLoaded != null)
                {
                    this.OnTextureLoaded(lastLoadedTexture);
                    this.OnTextureLoaded = null;
                }

                www.Dispose();
                www = null;
                resultPath = null;
            }, () => {
                // On failure only a log is written; the stored callback stays set and is not
                // called.
                Debug.Log("error getting file");
            }));

        }

        #endregion

        #region TextureProcess

        public void ResizeTexture(int width, int height)
		{
            if(lastLoadedTexture)
            {
                TextureScale.Bilinear(lastLoadedTexture, width, height);
                test.texture = lastLoadedTexture;
            }
		}

        /// <summary>
        /// When texture is null, the existing lastLoadedTexture is resized and saved instead.
        /// </summary>
        public void ResizeTextureAndSaveToPersistentData(string pathName, int width, int height, Texture2D texture = null)
        {
            if(texture != null)
            {
                lastLoadedTexture = texture;
            }

            TextureScale.Bilinear(lastLoadedTexture, width, height);
            File.WriteAllBytes(Application.persistentDataPath + "/" + screenshotPath + "/" + pathName,
                               lastLoadedTexture.EncodeToPNG());
		}

		public void ResizeTextureAndSaveToPersistentData(string pathName, string fromLocalTexture, int width, int height)
		{            
            // Returns before anything is written; the resize and PNG write happen inside the load
            // callback.
            LoadScreenshotFromLocal(fromLocalTexture, (textureFinal) => {
                if (textureFinal != null)
                {
                    lastLoadedTexture = textureFinal;
                }

                TextureScale.Bilinear(lastLoadedTexture, width, height);
                File.WriteAllBytes(Application.persistentDataPath + "/" + screenshotPath + "/" + pathName,
                                lastLoadedTexture.EncodeToPNG());
            });
		}
        #endregion
    }
}
