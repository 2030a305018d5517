/*
 * Wraps Unity Addressables so that loaded assets, spawned instances and loaded scenes are recorded
 * in lists on a single shared manager, letting them be found and released later by name, object or
 * index. Start runs an initialization coroutine that sets a static ready flag and fires a one-shot
 * callback. Load, instantiate and scene calls register the manager's completion handlers ahead of
 * any caller handler, and those handlers fill the lists on the singleton Instance. Release and
 * unload methods walk the same lists from the end, removing entries as they release them.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

namespace ELLEDEX
{
    /// <summary>
    /// Every list below is read and written through the singleton Instance, including from handler
    /// methods that run on whichever object they were attached from.
    /// </summary>
    public class AddressablesManager : Singleton<AddressablesManager>
    {
        /// <summary>
        /// Assets loaded with persistent false. UnloadNotPersistentLoadedAssets empties only this
        /// list and the instances.
        /// </summary>
        public List<AddressableLoadedObjectData> loadedObjects = new List<AddressableLoadedObjectData>();
        /// <summary>
        /// Assets loaded with persistent true. Only UnloadAllLoadedAssets, or a release by name or
        /// object, removes them.
        /// </summary>
        public List<AddressableLoadedObjectData> loadedObjectsPersistent = new List<AddressableLoadedObjectData>();
        public List<GameObject> loadedInstances = new List<GameObject>();
        /// <summary>
        /// Scenes from every LoadScene overload. Only the AssetReference and location overloads
        /// also add to loadedSceneNames.
        /// </summary>
        public List<Scene> loadedScenes = new List<Scene>();
        public List<string> loadedSceneNames = new List<string>();
        /// <summary>
        /// Static, so it is shared across the whole process. It is emptied and its objects
        /// destroyed only by UnloadAllScenes with unloadAllAssets true.
        /// </summary>
        public static List<GameObject> dontDestroyOnLoadGameObjects = new List<GameObject>();
        public static bool IsAddressablesInitialized = false;
        /// <summary>
        /// Called once, when initialization finishes, and then cleared. Code that subscribes later
        /// should check IsAddressablesInitialized instead.
        /// </summary>
        public static Action OnAddressablesInitialized;



        void Start()
        {
            StartCoroutine(Initialize());
        }
        /// <summary>
        /// The flag is false for as long as Addressables.Initialize is being yielded on. It becomes
        /// true before the callback runs, so a callback that reads the flag sees true.
        /// </summary>
        IEnumerator Initialize()
        {
            IsAddressablesInitialized = false;
            yield return Addressables.Initialize();
            IsAddressablesInitialized = true;
            if (OnAddressablesInitialized != null)
            {
                OnAddressablesInitialized();
                OnAddressablesInitialized = null;
            }
        }
        /// <summary>
        /// Matches entries by comparing GetHashCode of the stored object with that of key, in both
        /// lists. Each matching entry releases key once and is removed, so an object stored twice
        /// is released twice. The loops run backwards so RemoveAt does not shift entries that are
        /// still to be checked.
        /// </summary>
        public static void ReleaseAsset<TObject>(TObject key) where TObject : UnityEngine.Object
        {
            if (key != null && Instance != null)
            {
                int count = Instance.loadedObjects.Count;

                for (int i = count - 1; i >= 0; i--)
                {
                    if (Instance.loadedObjects[i].addressable.GetHashCode().Equals(key.GetHashCode()))
                    {
                        Addressables.ReleaseAsset(key);
                        Instance.loadedObjects.RemoveAt(i);
                    }
                }


                count = Instance.loadedObjectsPersistent.Count;

                for (int i = count - 1; i >= 0; i--)
                {
                    if (Instance.loadedObjectsPersistent[i].addressable.GetHashCode().Equals(key.GetHashCode()))
                    {
                        Addressables.ReleaseAsset(key);
                        Instance.loadedObjectsPersistent.RemoveAt(i);
                    }
                }
            }
        } 
        /// <summary>
        /// Matches on the stored name exactly as it was recorded at load time. No path or extension
        /// is stripped here, unlike FindIndex.
        /// </summary>
        public static void ReleaseAsset(string name)
        {
            if (name != null && Instance != null)
            {
                int count = Instance.loadedObjects.Count;

                for (int i = count - 1; i >= 0; i--)
                {
                    if (Instance.loadedObjects[i].name.Equals(name))
                    {
                        Addressables.ReleaseAsset(Instance.loadedObjects[i].addressable);
                        Instance.loadedObjects.RemoveAt(i);
                    }
                }


                count = Instance.loadedObjectsPersistent.Count;

                for (int i = count - 1; i >= 0; i--)
                {
                    if (Instance.loadedObjectsPersistent[i].name.Equals(name))
                    {
                        Addressables.ReleaseAsset(Instance.loadedObjectsPersistent[i].addressable);
                        Instance.loadedObjectsPersistent.RemoveAt(i);
                    }
                }
            }
        }
        /// <summary>
        /// Only the upper bound is checked. A negative index passes the guard and reaches the list
        /// indexer, which throws.
        /// </summary>
        public static void ReleaseAssetAt(int index)
        {
            if (Instance != null && Instance.loadedObjects.Count > index)
            {
                Addressables.ReleaseAsset(Instance.loadedObjects[index].addressable);
                Instance.loadedObjects.RemoveAt(index);
            }
        }
        public static void ReleaseAssetPersistentAt(int index)
        {
            if (Instance != null && Instance.loadedObjectsPersistent.Count > index)
            {
                Addressables.ReleaseAsset(Instance.loadedObjectsPersistent[index].addressable);
                Instance.loadedObjectsPersistent.RemoveAt(index);
            }
        }
        /// <summary>
        /// Both branches hand the stored object to the generic overload, because UnityEngine.Object
        /// binds to it. That overload then searches both lists by hash code, so an entry is
        /// released even if it sits in the list the branch did not test.
        /// </summary>
        public static void ReleaseAsset(AddressableLoadedObjectData addressableData)
        {
            if (addressableData != null && Instance != null)
            {
                if (Instance.loadedObjects.Contains(addressableData))
                {
                    ReleaseAsset(addressableData.addressable);
                }
                else if (Instance.loadedObjectsPersistent.Contains(addressableData))
                {
                    ReleaseAsset(addressableData.addressable);
                }
            }
        }
        public static IAsyncOperation Instantiate(string address, Action<IAsyncOperation<GameObject>> OnCompleted, Transform parent = null)
        {
            if (address != null)
            {
                // The false argument means the parent's local space is used instead of world
                // space. The tracking handler is attached before OnCompleted, so the instance is
                // already in loadedInstances when the caller's handler runs.
                var loadOp = Addressables.Instantiate(address, parent, false);
                if (Instance != null)
                {
                    loadOp.Completed += Instance.OnAddressableInstanceRetrieved;
                }
                if (OnCompleted != null)
                {
                    loadOp.Completed += OnCompleted;
                }
                return loadOp;
            }
            // Null is returned only when address is null. Callers must test the result before
            // subscribing to it.
            Debug.LogError("resource could not be found");
            return null;
        }
        public static IAsyncOperation Instantiate(AssetReference assetReference, Action<IAsyncOperation<GameObject>> OnCompleted)
        {
            if (assetReference != null)
            {
                // The instance is created without a parent, in local space.
                var loadOp = assetReference.Instantiate(null, false);
                if (Instance != null)
                {
                    loadOp.Completed += Instance.OnAddressableInstanceRetrieved;
                }
                if (OnCompleted != null)
                {
                    loadOp.Completed += OnCompleted;
                }
                return loadOp;
            }
            Debug.LogError("asset reference not retrieved");
            return null;
        }

        /// <summary>
        /// Loads an asset by key. The tracking handler (persistent or not) is added before the
        /// caller's handler, so the asset is already listed when OnCompleted runs.
        /// </summary>
        public static IAsyncOperation<TObject> LoadAsset<TObject>(object key, Action<IAsyncOperation<TObject>> OnCompleted = null, bool persistent = false) where TObject : UnityEngine.Object
        {
            // When Instance is null, the load still runs but nothing is recorded, so the
            // release-by-name and Contains methods will not find the asset.
            var loadOp = Addressables.LoadAsset<TObject>(key);
            if (Instance != null)
            {
                if (persistent)
                {
                    loadOp.Completed += Instance.OnAddressablePersistentAssetLoaded;
                }
                else
                {
                    loadOp.Completed += Instance.OnAddressableAssetLoaded;
                }
            }
            if (OnCompleted != null)
            {
                loadOp.Completed += OnCompleted;
            }
            return loadOp;
        }

        public static IAsyncOperation<IList<TObject>> LoadAssets<TObject>(object key, Action<IAsyncOperation<TObject>> OnItemLoaded, Action<IAsyncOperation<IList<TObject>>> OnCompleted) where TObject : UnityEngine.Object
        {
            // No tracking handler is attached. Assets loaded this way are never added to either
            // list, so only the caller can release them.
            var loadOp = Addressables.LoadAssets<TObject>(key, OnItemLoaded);
            if (OnCompleted != null)
            {
                loadOp.Completed += OnCompleted;
            }
            return loadOp;
        }

        public static void ReleaseInstance(GameObject key)
        {
            if (key != null && Instance != null)
            {
                // Removes the object's name from loadedSceneNames as well as removing the object
                // itself. Addressables.ReleaseInstance below runs even when Instance is null.
                Instance.loadedSceneNames.Remove(key.name);
                Instance.loadedInstances.Remove(key);
            }
            Addressables.ReleaseInstance(key, 0);
        }

        public static IAsyncOperation PreloadDependencies(string address, Action<IAsyncOperation> OnCompleted)
        {
            if (address != null)
            {
                // Only downloads dependencies. Nothing is recorded, and the operation is returned
                // for the caller to wait on.
                var loadOp = Addressables.DownloadDependencies(address);

                if (OnCompleted != null)
                {
                    loadOp.Completed += OnCompleted;
                }

                return loadOp;
            }
            Debug.LogError("asset reference not found");
            return null;
        }
        public static IAsyncOperation PreloadDependencies(AssetReference assetReference, Action<IAsyncOperation> OnCompleted)
        {
            if (assetReference != null)
            {
                var loadOp = Addressables.DownloadDependencies(assetReference);

                if (OnCompleted != null)
                {
                    loadOp.Completed += OnCompleted;
                }

                return loadOp;
            }
            Debug.LogError("asset reference not found");
            return null;
        }

        public static IAsyncOperation<Scene> LoadScene(object key, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            // Uses OnNewSceneLoaded, which records only the Scene and not its name, and which does
            // not check the operation status first.
            var loadOp = Addressables.LoadScene(key, loadMode);
            if (Instance != null)
            {
                loadOp.Completed += Instance.OnNewSceneLoaded;
            }
            return loadOp;
        }
        public static IAsyncOperation<Scene> LoadScene(AssetReference assetReference, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            if (assetReference != null)
            {
                var loadOp = Addressables.LoadScene(assetReference, loadMode);
                if (Instance != null)
                {
                    loadOp.Completed += Instance.OnSceneRetrieved;
                }
                return loadOp;
            }
            Debug.LogError("No asset reference found");
            return null;
        }
        public static IAsyncOperation<Scene> LoadScene(IResourceLocation location, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            var loadOp = Addressables.LoadScene(location, loadMode);
            if (Instance != null)
            {
                loadOp.Completed += Instance.OnSceneRetrieved;
            }
            return loadOp;
        }
        /// <summary>
        /// With removeAllLoadedAssets true, every instance and both asset lists are released before
        /// the scene itself is unloaded.
        /// </summary>
        public static IAsyncOperation<Scene> UnloadScene(Scene scene, bool removeAllLoadedAssets = false)
        {
            if (Instance != null)
            {
                if (removeAllLoadedAssets)
                {
                    Instance.UnloadAllLoadedAssets();
                }
                Instance.loadedScenes.Remove(scene);

            }
            return Addressables.UnloadScene(scene);
        }
        /// <summary>
        /// Takes the part after the last slash, then the part before the last dot. For example,
        /// "Assets/Art/hero.prefab" becomes "hero.prefab" and then "hero", while "a.b.c" becomes
        /// "b". A name with neither character is returned unchanged.
        /// </summary>
        public static string GetNameWithoutPathOrExtensions(string name)
        {
            string result = name;

            string[] split = result.Split('/');


            if (split != null && split.Length >= 2)
            {
                result = split[split.Length - 1];
            }

            split = result.Split('.');

            if (split != null && split.Length >= 2)
            {
                result = split[split.Length - 2];
            }

            return result;
        }
        public void OnNewSceneLoaded(IAsyncOperation<Scene> op)
        {
            if (Instance)
            {
                // Reading op.Result happens outside the try, so only the logging and the list add
                // are covered by the catch.
                var scene = op.Result;

                try
                {
                    ConsoleProDebug.LogToFilter("Finish scene loading! Scene is: " + scene.name, "Player");
                    if (Instance != null)
                    {
                        Instance.loadedScenes.Add(scene);

                    }
                }
                catch (Exception e)
                {
                    ConsoleProDebug.LogToFilter("something went wrong while saving scene. Exception: " + e.Message, "Player");
                }
            }
        }
        public void OnAddressableAssetLoaded<TObject>(IAsyncOperation<TObject> operation) where TObject : UnityEngine.Object
        {
            if (Instance != null && operation.Status == AsyncOperationStatus.Succeeded)
            {
                // The name is captured at load time from the asset's own name. This is the value
                // that the name-based release, FindIndex and Contains compare against.
                AddressableLoadedObjectData operationData = new AddressableLoadedObjectData(operation.Result, operation.Result.name, false);
                Instance.loadedObjects.Add(operationData);
            }
        }
        public void OnAddressablePersistentAssetLoaded<TObject>(IAsyncOperation<TObject> operation) where TObject : UnityEngine.Object
        {
            if (Instance != null && operation.Status == AsyncOperationStatus.Succeeded)
            {
                AddressableLoadedObjectData operationData = new AddressableLoadedObjectData(operation.Result, operation.Result.name, true);
                Instance.loadedObjectsPersistent.Add(operationData);
            }
            else
            {
                Debug.LogError("OBJECT NOT ADDED!");
            }
        }
        public void OnAddressableInstanceRetrieved(IAsyncOperation<GameObject> operation)
        {
            if (Instance != null && operation.Status == AsyncOperationStatus.Succeeded)
            {
                Instance.loadedInstances.Add(operation.Result);
            }
        }
        public void OnSceneRetrieved(IAsyncOperation<Scene> operation)
        {
            if (operation.Status == AsyncOperationStatus.Succeeded && Instance != null)
            {
                Instance.loadedScenes.Add(operation.Result);
                Instance.loadedSceneNames.Add(operation.Result.name);
            }
        }

        /// <summary>
        /// With unloadAllAssets true, the assets are released up front and then again for each
        /// scene through UnloadScene. Going backwards keeps the indices valid while UnloadScene
        /// removes each scene from loadedScenes. loadedSceneNames is left untouched.
        /// </summary>
        public void UnloadAllScenes(bool unloadAllAssets = false)
        {
            int count = dontDestroyOnLoadGameObjects.Count;


            if (unloadAllAssets)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    Destroy(dontDestroyOnLoadGameObjects[i]);
                    dontDestroyOnLoadGameObjects.RemoveAt(i);
                }
                AddressablesManager.Instance.UnloadAllLoadedAssets();
            }

            count = loadedScenes.Count;

            for (int i = count - 1; i >= 0; i--)
            {
                AddressablesManager.UnloadScene(loadedScenes[i], unloadAllAssets);
            }

        }
        public void UnloadNotPersistentLoadedAssets()
        {
            //Destroy the instances
            int count = loadedInstances.Count;
            // ReleaseInstance removes loadedInstances[i] from the list. Iterating from the end
            // keeps the lower indices valid.
            for (int i = count - 1; i >= 0; i--)
            {
                AddressablesManager.ReleaseInstance(loadedInstances[i]);
            }
            //Destroy the loaded objects if is not persistent
            count = Instance.loadedObjects.Count;
            // Counting down from the end means each ReleaseAssetAt(i) removes the last remaining
            // entry, so i always stays in range.
            for (int i = Instance.loadedObjects.Count - 1; i >= 0; i--)
            {
                AddressablesManager.ReleaseAssetAt(i);
            }
        }
        public void UnloadAllLoadedAssets()
        {
            //Destroy the instances
            int count = loadedInstances.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                AddressablesManager.ReleaseInstance(loadedInstances[i]);
            }
            //Destroy the loaded objects if is not persistent
            count = Instance.loadedObjects.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                AddressablesManager.ReleaseAssetAt(i);
            }
            // Persistent assets are released only here and by explicit release calls, never by
            // UnloadNotPersistentLoadedAssets.
            count = Instance.loadedObjectsPersistent.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                AddressablesManager.ReleaseAssetPersistentAt(i);
            }
        }
        /// <summary>
        /// Returns the highest matching index in loadedObjects, or else in loadedObjectsPersistent,
        /// or -1 if neither has a match. A persistent match returns its index in that list, so the
        /// number alone does not say which list holds it. For example, "Prefabs/hero.prefab" is
        /// looked up as "hero".
        /// </summary>
        public int FindIndex(string name)
        {
            int listCount = Instance.loadedObjects.Count;

            string nameCurrent = name;

            // The dot split is applied to the result of the slash split, so only the file name
            // part is used.
            if (name.Contains("/"))
            {
                string[] split = name.Split('/');
                nameCurrent = split[split.Length - 1];
            }

            if (nameCurrent.Contains("."))
            {
                string[] split = nameCurrent.Split('.');
                nameCurrent = split[split.Length - 2];
            }

            for (int i = listCount - 1; i >= 0; i--)
            {
                if (Instance.loadedObjects[i].name.Equals(nameCurrent))
                {
                    return i;
                }
            }
            listCount = Instance.loadedObjectsPersistent.Count;
            for (int i = listCount - 1; i >= 0; i--)
            {
                if (Instance.loadedObjectsPersistent[i].name.Equals(nameCurrent))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Compares the full given name with no path or extension stripping. "Prefabs/hero.prefab"
        /// therefore finds nothing when the entry is stored as "hero".
        /// </summary>
        public bool Contains(string name)
        {
            int listCount = Instance.loadedObjects.Count;
            for (int i = listCount - 1; i >= 0; i--)
            {
                if (Instance.loadedObjects[i].name.Equals(name))
                {
                    return true;
                }
            }
            listCount = Instance.loadedObjectsPersistent.Count;
            for (int i = listCount - 1; i >= 0; i--)
            {
                if (Instance.loadedObjectsPersistent[i].name.Equals(name))
                {
                    return true;
                }
            }
            return false;
        }
        public void UnloadDataOnSceneLoaded(string sceneName = "")
        {
        }
        /// <summary>
        /// Serializable, so Unity can serialize and display the lists that hold these entries.
        /// </summary>
        [System.Serializable]
        public class AddressableLoadedObjectData
        {
            public string name;
            public UnityEngine.Object addressable;
            /// <summary>
            /// Records which list the entry was added to. The release methods choose the list by
            /// searching, not by reading this flag.
            /// </summary>
            public bool isPersistent;
            public AddressableLoadedObjectData(UnityEngine.Object addressable, string name, bool isPersistent)
            {

                this.name = name;
                this.addressable = addressable;
                this.isPersistent = isPersistent;
            }

        }
    }
}
