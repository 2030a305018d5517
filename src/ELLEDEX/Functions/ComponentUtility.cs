/*
 * Static helpers that turn textures or WWW download results into Sprites and Textures, and load
 * assets from Resources with logged failures. Others remove null entries from a list in place, or
 * search for a component on an object, then its children, then its parents. The loaders return
 * null or a caller-supplied fallback rather than throwing.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace ELLEDEX.Functions
{
    public static class ComponentUtility
    {
        public static Sprite CreateSpriteFromTexture(Texture2D texture)
        {
            // The pivot is the sprite's center (0.5, 0.5), and the rect covers the whole texture.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
        }

        public static Sprite GetSpriteFromResources(string path)
        {
            Sprite spriteToRetrieve = null;
            // Any exception is logged and null is returned, so callers still need a null check.
            try
            {
                spriteToRetrieve = Resources.Load<Sprite>(path);
            }
            catch
            {
                Debug.LogError("path " + path + " is not correct while finding texture, returning null");
            }
            return spriteToRetrieve;
        }

        public static Texture GetTextureFromResources(string path)
        {
            Texture textureToRetrieve = null;

            try
            {
                textureToRetrieve = Resources.Load<Texture>(path);
            }
            catch
            {
                Debug.LogError("path " + path + " is not correct while finding texture, returning null");
            }
            return textureToRetrieve;
        }

        public static Sprite CreateSpriteFromWWW(WWW www, Sprite fallbackSprite, string filepath = "")
        {
            // An empty download skips texture creation and returns fallbackSprite. Otherwise
            // LoadImageIntoTexture resizes the 256x256 placeholder to the image's own size before
            // the sprite rect is read from it.
            if (www.bytes.Length > 0)
            {
                Texture2D downloadedTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
                Debug.Log("Done loading image from :" + filepath);
                www.LoadImageIntoTexture(downloadedTexture);
                return Sprite.Create(downloadedTexture, new Rect(0f, 0f, (float)downloadedTexture.width, (float)downloadedTexture.height), new Vector2(0.5f, 0.5f));
            }
            Debug.Log("texture recuperation failed: " + filepath);
            return fallbackSprite;
        }

        public static Texture CreateTextureFromWWW(WWW www, Texture fallbackTexture, string filepath = "", int width = 256, int height = 256)
        {
            if (www.bytes.Length > 0)
            {
                try
                {
                    return www.texture;
                }
                catch
                {
                    Debug.Log("first method didnt work");

                    Texture2D downloadedTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                    Debug.Log("Done loading image from :" + filepath);
                    www.LoadImageIntoTexture(downloadedTexture);
                    return downloadedTexture;
                }
            }
            Debug.Log("texture recuperation failed: " + filepath);
            return fallbackTexture;
        }



        public static List<T> CleanEmptyElementsFromList<T>(List<T> listToClean)
        {
            // Removing an item shifts later items down one place, so i is decremented to recheck
            // the same index. For [a, null, null, b], both nulls are removed at index 1 and [a, b]
            // is returned. The same list is modified and returned.
            for (int i = 0; i < listToClean.Count; i++)
            {
                if (listToClean[i] == null)
                {
                    listToClean.Remove(listToClean[i]);
                    i--;
                }
            }
            return listToClean;
        }

        public static T GetComponentInAll<T>(this Transform transform) where T : UnityEngine.Object, new()
        {
            // Search order is the object itself, then its children, then its parents; the first
            // non-null result wins.
            T componentToRetrieve = transform.GetComponent<T>();
            if (componentToRetrieve == null)
            {
                componentToRetrieve = transform.GetComponentInChildren<T>();
            }
            if (componentToRetrieve == null)
            {
                componentToRetrieve = transform.GetComponentInParent<T>();
            }
            return componentToRetrieve;
        }

        /// <summary>
        /// Uses the same self, children, parents search as the Transform overload, starting from a
        /// GameObject.
        /// </summary>
        public static T GetComponentInAll<T>(this GameObject go) where T : UnityEngine.Object, new()
        {
            T componentToRetrieve = go.GetComponent<T>();
            if (componentToRetrieve == null)
            {
                componentToRetrieve = go.GetComponentInChildren<T>();
            }
            if (componentToRetrieve == null)
            {
                componentToRetrieve = go.GetComponentInParent<T>();
            }
            return componentToRetrieve;
        }


    }
}
