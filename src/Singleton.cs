using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the shared managers: one instance of T, reached through Instance. Init adopts an object of T
/// already in the scene or creates one under the given parent; Instance is set before OnAwake runs, and
/// OnInitializedSingleton is raised once after it.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T m_instance;

    /// <summary>
    /// Called once when the instance has run its OnAwake; cleared after the call.
    /// </summary>
    public static UnityAction OnInitializedSingleton;

    public static T Instance
    {
        get { return m_instance; }
    }

    public static void Init(Transform parent = null)
    {
        if (m_instance != null)
        {
            return;
        }

        // Managers started through Init outlive scene loads.
        T existing = FindObjectOfType<T>();
        if (existing != null)
        {
            m_instance = existing;
            if (existing.transform.parent == null)
            {
                DontDestroyOnLoad(existing.gameObject);
            }
            return;
        }

        GameObject singletonObject = new GameObject(typeof(T).Name);
        if (parent != null)
        {
            singletonObject.transform.SetParent(parent, false);
        }
        else
        {
            DontDestroyOnLoad(singletonObject);
        }
        singletonObject.AddComponent<T>();
    }

    protected virtual void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        m_instance = (T)this;

        // The apps' game managers outlive scene loads too; a singleton that belongs to one scene
        // goes with it.
        if (transform.parent == null && this is ELLEDEX.Interfaces.IGameManagerApp)
        {
            DontDestroyOnLoad(gameObject);
        }

        OnAwake();

        if (OnInitializedSingleton != null)
        {
            UnityAction callbacks = OnInitializedSingleton;
            OnInitializedSingleton = null;
            callbacks();
        }
    }

    protected virtual void OnAwake()
    {
    }
}
