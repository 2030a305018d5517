// Stand-in for the old (0.x) Addressables static API (UnityEngine.AddressableAssets.Addressables): serves what the
// engine's asset store (EngineAssets) serves by address; every operation completes on a later frame. Scenes are not
// assets: any scene key loads the scene of that name through SceneManager, as the build holds its scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>Where the build's addressable data files lie (Assets/Addressables of the build output).</summary>
        public static string RuntimePath
        {
            get { return Path.Combine(EngineAssets.Root, EngineAssets.AddressablesFolder); }
        }

        public static IAsyncOperation Initialize()
        {
            return new FrameOperation<object>("Initialize", RuntimePath, op => op.Succeed(RuntimePath));
        }

        public static IAsyncOperation<TObject> LoadAsset<TObject>(object key) where TObject : class
        {
            return new FrameOperation<TObject>("LoadAsset<" + typeof(TObject).Name + ">", key, op => op.Succeed(LoadNow<TObject>(AddressOf(key))));
        }

        /// <summary>Loads every asset under the key: the one asset of that address, else the data files of the folder of that name.</summary>
        public static IAsyncOperation<IList<TObject>> LoadAssets<TObject>(object key, Action<IAsyncOperation<TObject>> callback) where TObject : class
        {
            return new FrameOperation<IList<TObject>>("LoadAssets<" + typeof(TObject).Name + ">", key, op =>
            {
                string address = AddressOf(key);
                List<string> addresses = AddressesUnder(address);
                if (addresses.Count == 0)
                {
                    throw new InvalidKeyException(key);
                }
                List<TObject> assets = new List<TObject>();
                foreach (string a in addresses)
                {
                    TObject asset = EngineAssets.LoadAddressable(a, AssetType(typeof(TObject))) as TObject;
                    if (asset == null)
                    {
                        continue;
                    }
                    assets.Add(asset);
                    if (callback != null)
                    {
                        try
                        {
                            callback(FrameOperation<TObject>.Finished("LoadAsset<" + typeof(TObject).Name + ">", a, asset));
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                op.Succeed(assets);
            });
        }

        public static IAsyncOperation<GameObject> Instantiate(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Instantiate(key, new InstantiationParameters(parent, instantiateInWorldSpace));
        }

        public static IAsyncOperation<GameObject> Instantiate(object key, InstantiationParameters instantiateParameters)
        {
            return new FrameOperation<GameObject>("Instantiate", key, op => op.Succeed(instantiateParameters.Instantiate(LoadNow<GameObject>(AddressOf(key)))));
        }

        /// <summary>Destroys an instance made by Instantiate.</summary>
        public static void ReleaseInstance(Object instance, float delay = 0f)
        {
            Component c = instance as Component;
            Object target = c != null ? c.gameObject : instance;
            if (target != null)
            {
                Object.Destroy(target, delay);
            }
        }

        /// <summary>Nothing to unload: the stand-in keeps the assets it serves.</summary>
        public static void ReleaseAsset<TObject>(TObject asset) where TObject : class
        {
        }

        /// <summary>The build holds all its content: succeeds for an address of the store or a scene name.</summary>
        public static IAsyncOperation DownloadDependencies(object key)
        {
            return new FrameOperation<object>("DownloadDependencies", key, op =>
            {
                string address = AddressOf(key);
                if (string.IsNullOrEmpty(address))
                {
                    throw new InvalidKeyException(key);
                }
                if (!EngineAssets.AddressableExists(address))
                {
                    Debug.Log("Addressables: '" + address + "' is taken as a scene of the build; nothing to download");
                }
                op.Succeed(null);
            });
        }

        public static IAsyncOperation<Scene> LoadScene(object key, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            return new FrameOperation<Scene>("LoadScene", key, op =>
            {
                string address = AddressOf(key);
                if (string.IsNullOrEmpty(address))
                {
                    throw new InvalidKeyException(key);
                }
                string name = Path.GetFileName(address);
                if (name.EndsWith(".unity", StringComparison.OrdinalIgnoreCase))
                {
                    name = name.Substring(0, name.Length - ".unity".Length);
                }
                Debug.Log("Addressables: loading scene '" + address + "' by name as '" + name + "'");
                op.Succeed(SceneManager.DoLoad(name, loadMode));
            });
        }

        public static IAsyncOperation<Scene> UnloadScene(Scene scene)
        {
            AsyncOperation unload = SceneManager.UnloadSceneAsync(scene);
            return new FrameOperation<Scene>("UnloadScene", scene.name, op =>
            {
                if (unload == null)
                {
                    throw new ArgumentException("Scene to unload is not loaded: " + scene.name);
                }
                if (unload.isDone)
                {
                    op.Succeed(scene);
                }
            });
        }

        internal static string AddressOf(object key)
        {
            IKeyEvaluator evaluator = key as IKeyEvaluator;
            if (evaluator != null)
            {
                key = evaluator.RuntimeKey;
            }
            IResourceLocation location = key as IResourceLocation;
            if (location != null)
            {
                return location.InternalId;
            }
            return key == null ? null : key.ToString();
        }

        static Type AssetType(Type requested)
        {
            return typeof(Object).IsAssignableFrom(requested) ? requested : typeof(Object);
        }

        static TObject LoadNow<TObject>(string address) where TObject : class
        {
            if (string.IsNullOrEmpty(address) || !EngineAssets.AddressableExists(address))
            {
                throw new InvalidKeyException(address);
            }
            TObject asset = EngineAssets.LoadAddressable(address, AssetType(typeof(TObject))) as TObject;
            if (asset == null)
            {
                throw new InvalidOperationException("Unable to load asset of type " + typeof(TObject).FullName + " from location " + address + ".");
            }
            return asset;
        }

        static List<string> AddressesUnder(string address)
        {
            List<string> found = new List<string>();
            if (string.IsNullOrEmpty(address))
            {
                return found;
            }
            if (EngineAssets.AddressableExists(address))
            {
                found.Add(address);
                return found;
            }
            string dir = Path.Combine(RuntimePath, address);
            if (Directory.Exists(dir))
            {
                found.AddRange(Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => address.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f)).Distinct());
            }
            return found;
        }
    }

    /// <summary>Thrown (as an operation's OperationException) for a key that names nothing.</summary>
    public class InvalidKeyException : Exception
    {
        public object Key { get; private set; }

        public InvalidKeyException(object key)
        {
            Key = key;
        }

        public override string Message
        {
            get { return base.Message + ", Key=" + Key; }
        }
    }

    internal interface IKeyEvaluator
    {
        object RuntimeKey { get; }
    }
}
