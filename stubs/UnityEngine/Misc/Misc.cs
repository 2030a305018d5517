// Stand-in for small parts of Unity the scripts touch: Gizmos (nothing is drawn), Resolution, Caching (the bundle cache
// folder under persistentDataPath), AssetBundle, SpriteAtlas (sprites looked up by name), Profiler (memory figures from
// the .NET GC) and the Assertions namespace (AssertionException).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Editor drawing: nothing is drawn here; the colour set reads back.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Caching
    {
        /// <summary>The one cache folder: persistentDataPath/UnityCache/Shared, where downloaded bundles are kept.</summary>
        internal static string DefaultCachePath
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "UnityCache", "Shared");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void GetAllCachePaths(List<string> cachePaths)
        {
            cachePaths.Clear();
            cachePaths.Add(DefaultCachePath);
        }
    }

    public class AssetBundle : Object
    {
    }
}

namespace UnityEngine.U2D
{
    /// <summary>A set of sprites by name; the host fills it (AddSprites) and registers it as the asset Resources serves.</summary>
    public class SpriteAtlas : Object
    {
        List<Sprite> m_Sprites = new List<Sprite>();

        /// <summary>A copy of the sprite of that name, named "name(Clone)" as Unity hands out; null when the atlas has none.</summary>
        public Sprite GetSprite(string name)
        {
            Sprite s = m_Sprites.FirstOrDefault(x => x.name == name);
            return s != null ? Instantiate(s) : null;
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Memory figures from the .NET garbage collector: reserved is the heap committed, allocated what is in use.</summary>
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static bool enableBinaryLog { get; set; }

        public static long GetTotalAllocatedMemoryLong()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetTotalReservedMemoryLong()
        {
            return Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GetTotalAllocatedMemoryLong());
        }

        public static long GetTotalUnusedReservedMemoryLong()
        {
            return GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong();
        }

        /// <summary>A texture's pixel memory (4 bytes a pixel); other objects count as 0.</summary>
        public static long GetRuntimeMemorySizeLong(Object o)
        {
            Texture t = o as Texture;
            return t != null ? (long)t.width * t.height * 4 : 0L;
        }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
    }
}
