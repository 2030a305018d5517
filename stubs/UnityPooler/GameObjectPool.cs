// Stand-in for UnityPooler (as the game's fork extends it): one pool of inactive copies per prefab. PopulatePool makes
// copies ahead, Get hands one out active (making a new one when the pool is empty), Release deactivates it and keeps it
// for the next Get. Handed-out copies go under PoolableGameObject.parentedContainter when it exists, else to the scene
// root (kept across scenes when persistAcrossScenes).
using System.Collections.Generic;
using UnityEngine;

namespace UnityPooler
{
    public class PoolableGameObject : MonoBehaviour
    {
        /// <summary>The container the map moves pooled objects with (the fork's spelling).</summary>
        public static Transform parentedContainter;

        public bool persistAcrossScenes;

        [System.NonSerialized] internal GameObject m_Prefab;

        public static void SetParentedContainerParent(Transform parent, bool worldPositionStays = true)
        {
            if (parentedContainter == null)
            {
                parentedContainter = new GameObject("PoolableParentedContainer").transform;
            }
            parentedContainter.SetParent(parent, worldPositionStays);
        }
    }

    public static class GameObjectPool
    {
        static readonly Dictionary<GameObject, Stack<GameObject>> s_Pools = new Dictionary<GameObject, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
        static Transform s_Storage;

        public static void PopulatePool(GameObject prefab, int amount)
        {
            Stack<GameObject> pool = PoolOf(prefab);
            for (int i = 0; i < amount; i++)
            {
                GameObject copy = NewCopy(prefab);
                Store(copy);
                PushOnce(pool, copy);
            }
        }

        public static GameObject Get(GameObject prefab)
        {
            Stack<GameObject> pool = PoolOf(prefab);
            GameObject copy = null;
            while (copy == null && pool.Count > 0)
            {
                copy = pool.Pop();
            }
            if (copy == null)
            {
                copy = NewCopy(prefab);
            }
            copy.transform.SetParent(PoolableGameObject.parentedContainter != null ? PoolableGameObject.parentedContainter : null, true);
            if (copy.transform.parent == null && copy.GetComponent<PoolableGameObject>().persistAcrossScenes)
            {
                Object.DontDestroyOnLoad(copy);
            }
            copy.SetActive(true);
            return copy;
        }

        /// <summary>Returns a copy to its pool; an object no pool made is destroyed.</summary>
        public static void Release(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            PoolableGameObject poolable = obj.GetComponent<PoolableGameObject>();
            Stack<GameObject> pool;
            if (poolable == null || poolable.m_Prefab == null || !s_Pools.TryGetValue(poolable.m_Prefab, out pool))
            {
                Debug.LogWarning("GameObjectPool.Release: " + obj.name + " did not come from a pool; destroying it.");
                Object.Destroy(obj);
                return;
            }
            if (pool.Contains(obj))
            {
                return;
            }
            Store(obj);
            PushOnce(pool, obj);
        }

        /// <summary>A copy's OnDisable may release it again while it is being stored; it is kept once.</summary>
        static void PushOnce(Stack<GameObject> pool, GameObject copy)
        {
            if (!pool.Contains(copy))
            {
                pool.Push(copy);
            }
        }

        static Stack<GameObject> PoolOf(GameObject prefab)
        {
            Stack<GameObject> pool;
            if (!s_Pools.TryGetValue(prefab, out pool))
            {
                pool = new Stack<GameObject>();
                s_Pools[prefab] = pool;
            }
            return pool;
        }

        static GameObject NewCopy(GameObject prefab)
        {
            GameObject copy = Object.Instantiate(prefab);
            PoolableGameObject poolable = copy.GetComponent<PoolableGameObject>();
            if (poolable == null)
            {
                poolable = copy.AddComponent<PoolableGameObject>();
            }
            poolable.m_Prefab = prefab;
            return copy;
        }

        /// <summary>Inactive copies wait under one container kept across scenes.</summary>
        static void Store(GameObject copy)
        {
            if (s_Storage == null)
            {
                s_Storage = new GameObject("GameObjectPool").transform;
                Object.DontDestroyOnLoad(s_Storage.gameObject);
            }
            copy.SetActive(false);
            copy.transform.SetParent(s_Storage, false);
        }
    }
}
