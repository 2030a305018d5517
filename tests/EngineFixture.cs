using System;
using System.IO;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Base of every test: a fresh engine world and a fresh persistent data folder for each test.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string PersistentPath;

        protected EngineTest()
        {
            PersistentPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PersistentPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", PersistentPath);
            FrameLoop.Reset();
        }

        public virtual void Dispose()
        {
            FrameLoop.Reset();
            try
            {
                Directory.Delete(PersistentPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

namespace Tests
{
    /// <summary>
    /// Runs a test's coroutine on the frame loop.
    /// </summary>
    public class CoroutineHost : MonoBehaviour
    {
        public static Coroutine Run(System.Collections.IEnumerator routine)
        {
            return new GameObject("CoroutineHost").AddComponent<CoroutineHost>().StartCoroutine(routine);
        }
    }
}
