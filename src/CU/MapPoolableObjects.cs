/*
 * Keeps a pool registry that survives scene loads. Each PoolableObject entry loads its prefab by
 * path through AddressablesManager and fills GameObjectPool with it. On the first instance only,
 * Start detaches the object and keeps it across loads, waits for AddressablesManager, fills the
 * persistent entries and appends nine more persistent entries. Each later scene load fills the
 * non-persistent entries whose scene list matches. Get looks an entry up by code and tracks what
 * it hands out in currentActive until Release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityPooler;
using ELLEDEX;
using CU.Constants;

namespace CU
{
    public class MapPoolableObjects : Singleton<MapPoolableObjects>
    {
        /// <summary>
        /// Set only once AddressablesManager is found; until then Get refuses every request.
        /// </summary>
        public bool init = false;
		public List<PoolableObject> poolableObjects;
		public Material spritesDefaultMaterial;

        private List<GameObject> currentActive = new List<GameObject>();
		private IEnumerator Start()
		{
			// A second copy stops here without subscribing or filling any pools.
			if (Singleton<MapPoolableObjects>.Instance != null && Singleton<MapPoolableObjects>.Instance != this)
			{
				yield break;
			}

			init = false;

			// Detached first because DontDestroyOnLoad applies to root objects only.
			transform.parent = null;
			Init();
			DontDestroyOnLoad(gameObject);
			SceneManager.sceneLoaded += PopulateScenePoolableObjects;
			// Waits up to 300 frames; past that, init stays false and nothing is populated.
			const int maxLoops = 300;
			int count = 0;
			while (AddressablesManager.Instance == null && count < maxLoops)
			{
				count++;
				yield return null;
			}

			if (AddressablesManager.Instance == null)
			{
				Debug.LogError("Addressables Manager is Null!");
				yield break;
			}

			init = true;

			int poolableCount = poolableObjects.Count;

			for (int i = 0; i < poolableCount; i++)
			{
				if (poolableObjects[i].persistBetweenScenes)
					poolableObjects[i].Populate();
			}

			// Adds entries with codes "1" to "9". Each loads Prefabs/Globals/Number_ plus its
			// digit, preloads one copy and is kept across scenes.
			for (int i = 1; i <= 9; i++)
			{
				PoolableObject poolableObject = new PoolableObject();
				poolableObject.persistBetweenScenes = true;
				poolableObject.code = "" + i;
				poolableObject.resourcesPath = "Prefabs/Globals/Number_" + i;
				poolableObject.startingNumber = 1;
				poolableObjects.Add(poolableObject);
				poolableObject.Populate();
			}

		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= PopulateScenePoolableObjects;
		}

		/// <summary>
		/// Runs on every scene load. Entries with no scene list fill on every load; others fill
		/// only when a listed name matches the loaded scene. For example, a list holding just
		/// MainMenu fills only when the main menu loads.
		/// </summary>
		public void PopulateScenePoolableObjects(Scene scene, LoadSceneMode loadMode)
		{
			int poolableCount = poolableObjects.Count;
			for (int i = 0; i < poolableCount; i++)
			{
				if (poolableObjects[i].persistBetweenScenes)
					continue;

				if (poolableObjects[i].includedInScenes != null && poolableObjects[i].includedInScenes.Length > 0)
				{
					int loadedScenesCount = poolableObjects[i].includedInScenes.Length;
					bool loaded = false;
					for (int j = 0; j < loadedScenesCount; j++)
					{
						if(SceneNameEquals(scene, poolableObjects[i].includedInScenes[j]))
						{
							loaded = true;
							break;
						}
					}
					if (!loaded)
						continue;
				}

				poolableObjects[i].Populate();
			}

		}

		private bool SceneNameEquals(Scene scene, SceneNames.SceneName name)
        {
			return scene.name.Equals(SceneNames.GetSceneFromEnum(name));
        }

		/// <summary>
		/// Searches linearly by code, and the first match decides, so a duplicate code later in the
		/// list is never reached. If that entry's prefab has not finished loading, it returns null
		/// without trying later entries.
		/// </summary>
		public GameObject Get(string prefabInstanceCode)
		{
			if (!init)
            {
                Debug.LogError("Poolables not init. Object not retrieved: " + prefabInstanceCode);
				return null;
			}
			int count = Singleton<MapPoolableObjects>.Instance.poolableObjects.Count;
			for (int i = 0; i < count; i++)
			{
                if (Singleton<MapPoolableObjects>.Instance.poolableObjects[i].code.Equals(prefabInstanceCode))
                {
                    GameObject gameObject = Singleton<MapPoolableObjects>.Instance.poolableObjects[i].Get();
                    if (gameObject != null)
                    {
                        currentActive.Add(gameObject);
                        return gameObject;
                    }

                    return null;
                }
			}

			Debug.LogError("could not find object in map pooler with code: " + prefabInstanceCode);
			return null;
		}

		/// <summary>
		/// When the object is missing, logs its own not-found message on top of Get's. If the
		/// object lacks the component, it returns null without logging.
		/// </summary>
		public T Get<T>(string prefabInstanceCode) where T : Component
		{
			GameObject gameObject = Get(prefabInstanceCode);
			if (gameObject)
			{
				return gameObject.GetComponent<T>();
			}
			Debug.LogError("could not find component in map pooler with code: " + prefabInstanceCode);
			return null;
		}

		/// <summary>
		/// Use this for objects obtained from Get so currentActive stays in step with what is out
		/// of the pool.
		/// </summary>
		public void Release(GameObject gameObject)
		{
			currentActive.Remove(gameObject);
			GameObjectPool.Release(gameObject);
		}
		public void ReleaseAfterTime(ref GameObject gameObject, float time)
		{
			if (Singleton<MapPoolableObjects>.Instance != null)
				Singleton<MapPoolableObjects>.Instance.StartCoroutine(ReleaseAfterTimeCR(gameObject, time));
		}
        /// <summary>
        /// Returns the live list rather than a copy, so callers see later changes.
        /// </summary>
        public List<GameObject> GetCurrentActivePoolableObjects()
        {
            return currentActive;
        }

        private IEnumerator ReleaseAfterTimeCR(GameObject gameObject, float time)
        {
            yield return new WaitForSeconds(time);
            Release(gameObject);
            gameObject = null;
        }
    }

    [System.Serializable]
    public class PoolableObject
    {
		public string code;
		public string resourcesPath;
		public int startingNumber;
		public bool persistBetweenScenes = false;
		public SceneNames.SceneName[] includedInScenes;

		private GameObject prefab;
		/// <summary>
		/// True only after the prefab has loaded and the pool was filled; Get and Release do
		/// nothing before that.
		/// </summary>
		private bool init = false;


        internal void Populate()
        {
			// The asset key is the app code, /Addressable_Resources/, resourcesPath and .prefab.
			// persistBetweenScenes is also passed to the loader.
			AddressablesManager.LoadAsset<GameObject>(JALRITO.Managers.GameManagerJALRITO.LocalAppCode + "/Addressable_Resources/"+ resourcesPath +".prefab", OnPopulated, persistBetweenScenes);
        }

        private void OnPopulated(IAsyncOperation<GameObject> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
				prefab = op.Result;
                if (prefab == null)
                {
					Debug.LogError("prefab could not be retrieved from addressables. Path might be wrong: " + JALRITO.Managers.GameManagerJALRITO.LocalAppCode + "/Addressable_Resources/" + resourcesPath + ".prefab");
					return;
                }

				// Sets the persist flag on the prefab's PoolableGameObject before handing the
				// prefab to PopulatePool with startingNumber; the prefab must carry that
				// component.
				prefab.GetComponent<PoolableGameObject>().persistAcrossScenes = persistBetweenScenes;
				GameObjectPool.PopulatePool(prefab, startingNumber);

				init = true;
            }
            else
            {
                Debug.LogError("Could not populate pool with addressable gameobjects: " + JALRITO.Managers.GameManagerJALRITO.LocalAppCode + "/Addressable_Resources/" + resourcesPath +".prefab"); 
            }
        }

        internal GameObject Get()
        {
            if (!init)
            {
				return null;
            }
			return GameObjectPool.Get(prefab.gameObject);
        }

		internal void Release(GameObject gameObject)
        {
            if (!init)
            {
				return;
            }
			GameObjectPool.Release(gameObject);
		}

		/// <summary>
		/// Runs the wait on the singleton because this entry is not a MonoBehaviour; nothing
		/// happens if there is no instance.
		/// </summary>
		internal void ReleaseAfterTime(GameObject gameObject, float time)
        {
			if (Singleton<MapPoolableObjects>.Instance != null)
				Singleton<MapPoolableObjects>.Instance.StartCoroutine(ReleaseAfterTimeCR(gameObject, time));
		}

		internal IEnumerator ReleaseAfterTimeCR(GameObject gameObject, float time)
		{
			yield return new WaitForSeconds(time);
			Release(gameObject);
		}
	}
}
