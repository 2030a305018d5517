// Stand-in for small parts of Unity the scripts touch: Gizmos (nothing is drawn), Resolution, Caching (the bundle cache
// folder under persistentDataPath), AssetBundle, the 2D wheel joint and its motor (settings only), SpriteAtlas
// (sprites looked up by name), Profiler (memory figures from the .NET GC) and Assertions (throwing AssertionException).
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
        public static void DrawRay(Vector3 from, Vector3 direction) { }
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

        public static bool ClearCache()
        {
            Directory.Delete(DefaultCachePath, true);
            return true;
        }
    }

    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    /// <summary>The wheel joint's settings; no joint is solved, so the motor does not turn the wheel.</summary>
    public sealed class WheelJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }
        public bool enableCollision { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponent<Rigidbody2D>(); }
        }

        /// <summary>The wheel's angular speed relative to the body (degrees a second).</summary>
        public float jointSpeed
        {
            get
            {
                Rigidbody2D own = attachedRigidbody;
                float a = connectedBody != null ? connectedBody.angularVelocity : 0f;
                return (own != null ? own.angularVelocity : 0f) - a;
            }
        }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>A set of sprites by name; the host fills it (AddSprites) and registers it as the asset Resources serves.</summary>
    public class SpriteAtlas : Object
    {
        List<Sprite> m_Sprites = new List<Sprite>();

        public int spriteCount
        {
            get { return m_Sprites.Count; }
        }

        /// <summary>The host's part (the atlas's packed sprites in Unity's editor).</summary>
        public void AddSprites(params Sprite[] sprites)
        {
            m_Sprites.AddRange(sprites.Where(s => s != null));
        }

        /// <summary>A copy of the sprite of that name, named "name(Clone)" as Unity hands out; null when the atlas has none.</summary>
        public Sprite GetSprite(string name)
        {
            Sprite s = m_Sprites.FirstOrDefault(x => x.name == name);
            return s != null ? Instantiate(s) : null;
        }

        public int GetSprites(Sprite[] sprites)
        {
            int n = Math.Min(sprites.Length, m_Sprites.Count);
            for (int i = 0; i < n; i++)
            {
                sprites[i] = Instantiate(m_Sprites[i]);
            }
            return n;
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
        public AssertionException(string message, string userMessage) : base(userMessage != null ? message + "\n" + userMessage : message)
        {
        }
    }

    public static class Assert
    {
        static void Fail(string message, string userMessage)
        {
            throw new AssertionException(message, userMessage);
        }

        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Fail("Value was False", message);
            }
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition)
            {
                Fail("Value was True", message);
            }
        }

        public static void IsNull(object value, string message = null)
        {
            if (!IsNullLike(value))
            {
                Fail("Value was not Null", message);
            }
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (IsNullLike(value))
            {
                Fail("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
            {
                Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
            }
        }

        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual))
            {
                Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
            }
        }

        static bool IsNullLike(object value)
        {
            Object o = value as Object;
            return value == null || (o is Object && o == null);
        }
    }
}
