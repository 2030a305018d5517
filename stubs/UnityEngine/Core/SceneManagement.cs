// Stand-in for UnityEngine.SceneManagement: scenes switched and added by name. A scene holds no content of its own
// (scenes are engine assets and are not written): the host may register what composes a scene when it loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Handle;

        public int handle { get { return m_Handle; } }

        internal SceneManager.SceneData Data
        {
            get
            {
                SceneManager.SceneData d;
                SceneManager.s_Scenes.TryGetValue(m_Handle, out d);
                return d;
            }
        }

        public string name { get { return Data != null ? Data.name : null; } }
        public bool isLoaded { get { return Data != null && Data.loaded; } }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Engine.AllGameObjects().Where(g => g.transform.parent == null && g.m_Scene == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public string name;
            public bool loaded;
            public int buildIndex;
        }

        internal static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly Dictionary<string, Action<Scene>> s_Composers = new Dictionary<string, Action<Scene>>();
        static readonly List<string> s_BuildScenes = new List<string>();
        static readonly List<string> s_Log = new List<string>();
        static int s_NextHandle = 2;
        static int s_Active;
        internal const int DontDestroyOnLoadHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Scenes loaded this run, in order (for the host and the tests).</summary>
        public static IList<string> LoadedSceneNames { get { return s_Log; } }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Composers.Clear();
            s_Log.Clear();
            s_Active = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        internal static int ActiveHandle
        {
            get
            {
                if (s_Active == 0)
                {
                    s_Active = New("Untitled", true);
                }
                return s_Active;
            }
        }

        static int New(string name, bool loaded)
        {
            int h = s_NextHandle++;
            int index = s_BuildScenes.IndexOf(name);
            s_Scenes[h] = new SceneData { name = name, loaded = loaded, buildIndex = index };
            return h;
        }

        internal static Scene SceneOf(int handle)
        {
            return new Scene { m_Handle = handle };
        }

        /// <summary>The host's part: what composes a scene's objects when it loads (a scene file is not written).</summary>
        public static void RegisterScene(string sceneName, Action<Scene> compose)
        {
            s_Composers[sceneName] = compose;
        }

        public static int sceneCount
        {
            get { return s_Scenes.Count(kv => kv.Value.loaded && kv.Key != DontDestroyOnLoadHandle); }
        }

        public static Scene GetActiveScene()
        {
            return SceneOf(ActiveHandle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Scene old = GetActiveScene();
            s_Active = scene.handle;
            if (activeSceneChanged != null)
            {
                activeSceneChanged(old, scene);
            }
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return SceneOf(s_Scenes.Where(kv => kv.Value.loaded && kv.Key != DontDestroyOnLoadHandle).Select(kv => kv.Key).ElementAt(index));
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (KeyValuePair<int, SceneData> kv in s_Scenes)
            {
                if (kv.Value.loaded && (kv.Value.name == name || name.EndsWith("/" + kv.Value.name + ".unity")))
                {
                    return SceneOf(kv.Key);
                }
            }
            return new Scene();
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Loads at once, inside the call; Unity's LoadScene finishes the load in the next
            // frame.
            DoLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Action hook = null;
            hook = () =>
            {
                if (!op.allowSceneActivation)
                {
                    op.m_Progress = 0.9f;
                    return;
                }
                FrameLoop.RemoveFrameHook(hook);
                DoLoad(sceneName, mode);
                op.Complete();
            };
            FrameLoop.AddFrameHook(hook);
            return op;
        }

        /// <summary>Loads a scene: Single unloads the loaded scenes but DontDestroyOnLoad; the composer (if any) fills it.</summary>
        internal static Scene DoLoad(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in s_Scenes.Keys.ToArray())
                {
                    if (h != DontDestroyOnLoadHandle && s_Scenes[h].loaded)
                    {
                        Unload(h);
                    }
                }
            }
            // Any name loads, listed in s_BuildScenes or not (its buildIndex is then -1); Unity
            // refuses a scene missing from the build settings and logs an error.
            int handle = New(sceneName, true);
            Scene scene = SceneOf(handle);
            int previous = s_Active;
            if (mode == LoadSceneMode.Single || s_Active == 0 || !s_Scenes.ContainsKey(s_Active) || !s_Scenes[s_Active].loaded)
            {
                s_Active = handle;
            }
            s_Log.Add(sceneName);
            Debug.Log("Scene loaded: " + sceneName + " (" + mode + ")");
            Action<Scene> compose;
            if (s_Composers.TryGetValue(sceneName, out compose))
            {
                int keep = s_Active;
                s_Active = handle;
                compose(scene);
                s_Active = keep;
            }
            Time.s_LevelLoadTime = Time.time;
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
            return scene;
        }

        static void Unload(int handle)
        {
            Scene scene = SceneOf(handle);
            foreach (GameObject go in scene.GetRootGameObjects())
            {
                Engine.DestroyNow(go);
            }
            s_Scenes[handle].loaded = false;
            if (s_Active == handle)
            {
                s_Active = 0;
            }
            Debug.Log("Scene unloaded: " + scene.name);
            if (sceneUnloaded != null)
            {
                sceneUnloaded(scene);
            }
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation op = new AsyncOperation();
            if (!scene.isLoaded)
            {
                return null;
            }
            int h = scene.handle;
            Action hook = null;
            hook = () =>
            {
                FrameLoop.RemoveFrameHook(hook);
                if (s_Scenes[h].loaded)
                {
                    Unload(h);
                }
                if (s_Active == 0)
                {
                    int next = s_Scenes.Where(kv => kv.Value.loaded && kv.Key != DontDestroyOnLoadHandle).Select(kv => kv.Key).FirstOrDefault();
                    s_Active = next;
                }
                op.Complete();
            };
            FrameLoop.AddFrameHook(hook);
            return op;
        }
    }
}
