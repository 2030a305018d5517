// The frame loop that Unity drives: the host (start/) and the tests run it for N frames, or until a condition holds,
// advancing the clock by a fixed step each frame. Not a Unity type: it is the engine's part.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class FrameLoop
    {
        /// <summary>Seconds the clock advances each frame.</summary>
        public static float Step = 1f / 60f;

        /// <summary>Exceptions the scripts threw this run (Unity logs them and goes on; so does the loop).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame: Start, Update, Invoke timers, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void RunFrame()
        {
            Engine.Frame();
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
        }

        /// <summary>Runs the given number of seconds of the loop's clock.</summary>
        public static void RunSeconds(float seconds)
        {
            RunFrames(Mathf.CeilToInt(seconds / Step));
        }

        /// <summary>Runs frames until the condition holds; false when it still fails after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Engine.Frame();
            }
            return condition();
        }

        /// <summary>Destroys every object and clears the engine's state (clock, scenes, input, assets, stored prefs, frame hooks).</summary>
        public static void Reset()
        {
            Engine.Reset();
            Engine.s_FrameHooks.Clear();
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            EngineAssets.Reset();
            PlayerPrefs.Reset();
            Physics2D.ResetSettings();
            AudioListener.Reset();
            UnityEngine.Purchasing.StandInStore.Reset();
            Polyglot.LocalizationImporter.Reset();
            Application.OpenedUrls.Clear();
            Exceptions.Clear();
            Debug.Lines.Clear();
        }

        /// <summary>Runs an action at the start of every frame, before Start and Update (the host's own part).</summary>
        public static void AddFrameHook(Action hook)
        {
            Engine.s_FrameHooks.Add(hook);
        }

        public static void RemoveFrameHook(Action hook)
        {
            Engine.s_FrameHooks.Remove(hook);
        }
    }
}
