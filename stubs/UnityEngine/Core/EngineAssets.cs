// The engine's asset store (not a Unity type; the engine's part): serves what Resources and Addressables load.
// The host registers the prefabs it composes (a prefab is a GameObject outside any scene, not awake); data assets
// ship with the game's code as files under Assets/Resources/ and Assets/Addressables/ of the build output:
// <address>.json fills a ScriptableObject (its type from the request or from an "m_Script" field), .txt/.tsv/.csv/.json/.bytes
// serve a TextAsset, .png/.jpg a Texture2D or Sprite. Missing art named by a data asset is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class EngineAssets
    {
        public const string ResourcesFolder = "Resources";
        public const string AddressablesFolder = "Addressables";

        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        internal static void Reset()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
        }

        /// <summary>Composes a prefab: the GameObjects made inside compose are assets, outside the scene and not awake.</summary>
        public static GameObject Prefab(string name, Action<GameObject> compose)
        {
            bool wasComposing = Engine.ComposingAsset;
            Engine.ComposingAsset = true;
            try
            {
                GameObject go = new GameObject(name);
                if (compose != null)
                {
                    compose(go);
                }
                return go;
            }
            finally
            {
                Engine.ComposingAsset = wasComposing;
            }
        }

        public static void RegisterResource(string path, Object asset)
        {
            s_Registered[ResourcesFolder + "/" + path] = asset;
        }

        public static void RegisterAddressable(string address, Object asset)
        {
            s_Registered[AddressablesFolder + "/" + address] = asset;
        }

        public static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
        }

        internal static Object LoadResource(string path, Type type)
        {
            return Load(ResourcesFolder + "/" + path, type);
        }

        internal static Object LoadAddressable(string address, Type type)
        {
            return Load(AddressablesFolder + "/" + address, type);
        }

        internal static bool AddressableExists(string address)
        {
            string key = AddressablesFolder + "/" + address;
            return s_Registered.ContainsKey(key) || FindFile(key) != null;
        }

        static Object Load(string key, Type type)
        {
            if (type == null)
            {
                type = typeof(Object);
            }
            Object asset;
            if (s_Registered.TryGetValue(key, out asset) && asset)
            {
                return Fit(asset, type);
            }
            string cacheKey = key + "|" + type.FullName;
            if (s_Loaded.TryGetValue(cacheKey, out asset) && asset)
            {
                return asset;
            }
            string file = FindFile(key);
            if (file == null)
            {
                return null;
            }
            asset = LoadFile(file, type);
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(key);
                s_Loaded[cacheKey] = asset;
            }
            return asset;
        }

        static Object Fit(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            Texture2D tex = asset as Texture2D;
            if (tex != null && type == typeof(Sprite))
            {
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            return null;
        }

        static string FindFile(string key)
        {
            string basePath = Path.Combine(Root, key);
            string dir = Path.GetDirectoryName(basePath);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            // A path given with its extension is found here too, unlike Unity's Resources.Load,
            // which returns null for one.
            if (File.Exists(basePath))
            {
                return basePath;
            }
            string name = Path.GetFileName(basePath);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                return Fit(tex, type);
            }
            if (ext == ".json" && !typeof(TextAsset).IsAssignableFrom(type))
            {
                string json = File.ReadAllText(file);
                Type soType = type;
                JObject obj = JObject.Parse(json);
                JToken script;
                if (obj.TryGetValue("m_Script", out script))
                {
                    soType = FindType((string)script) ?? type;
                }
                if (typeof(ScriptableObject).IsAssignableFrom(soType) && !soType.IsAbstract && type.IsAssignableFrom(soType))
                {
                    ScriptableObject so = ScriptableObject.CreateInstance(soType);
                    JsonUtility.FromAssetJson(json, so);
                    return so;
                }
            }
            if ((ext == ".wav" || ext == ".ogg" || ext == ".mp3") && type.IsAssignableFrom(typeof(AudioClip)))
            {
                return AudioClip.FromFile(file);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                return new TextAsset(File.ReadAllBytes(file));
            }
            return null;
        }

        /// <summary>Every object of the type the engine holds: scene objects (inactive too) and the assets registered or loaded.</summary>
        internal static Object[] AllObjects(Type type)
        {
            IEnumerable<Object> assets = s_Registered.Values.Concat(s_Loaded.Values).Where(a => a);
            IEnumerable<Object> prefabParts = assets.OfType<GameObject>().SelectMany(g => g.GetComponentsInChildren(typeof(Component), true).Cast<Object>().Concat(new Object[] { g }));
            return Engine.FindObjects(type, true).Concat(assets).Concat(prefabParts).Where(type.IsInstanceOfType).Distinct().ToArray();
        }

        internal static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null)
                {
                    return t;
                }
            }
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }
                Type t = types.FirstOrDefault(x => x.Name == name);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>An engine object named by a data asset: looked up by address, else a blank placeholder for art.</summary>
        internal static Object Find(string address, Type type)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            Object found = LoadAddressable(address, type) ?? LoadResource(address, type);
            if (found != null)
            {
                return found;
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                Texture2D blank = new Texture2D(4, 4);
                blank.name = address;
                if (type == typeof(Sprite))
                {
                    Sprite s = Sprite.Create(blank, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                    s.name = address;
                    return s;
                }
                return blank;
            }
            if (type == typeof(AudioClip))
            {
                // a missing sound is a silent clip of a nominal second
                return AudioClip.Create(address, 44100, 1, 44100, false);
            }
            return null;
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T)EngineAssets.LoadResource(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return EngineAssets.LoadResource(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(EngineAssets.Root, EngineAssets.ResourcesFolder, path);
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            return Directory.GetFiles(dir)
                .Select(f => Load<T>(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f)))
                .Where(a => a != null)
                .ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        /// <summary>
        /// Loads synchronously, so the request is already done when returned; in Unity an async
        /// load finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest();
            r.m_Asset = EngineAssets.LoadResource(path, type);
            r.Complete();
            return r;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return EngineAssets.AllObjects(type);
        }

        /// <summary>
        /// Unloads nothing in this stub, unlike Unity, which frees the asset's memory and reloads
        /// it on the next access.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(so);
            so.name = "";
            Engine.CallMessage(so, "Awake");
            Engine.CallMessage(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(m_Bytes); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
