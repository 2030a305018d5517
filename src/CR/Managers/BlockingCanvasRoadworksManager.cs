using System.Collections.Generic;
using UnityEngine;

namespace CR.Managers
{
    /// <summary>
    /// The panels that block the Roadworks scene while they are shown (the parents' gate, the
    /// for-parents menu): the app registers them at boot and removes them when it unloads.
    /// </summary>
    public class BlockingCanvasRoadworksManager : Singleton<BlockingCanvasRoadworksManager>
    {
        private readonly List<CanvasGroup> m_panels = new List<CanvasGroup>();

        public static void AddPanel(CanvasGroup panel)
        {
            if (Instance != null && panel != null && !Instance.m_panels.Contains(panel))
            {
                Instance.m_panels.Add(panel);
            }
        }

        public static void RemovePanel(CanvasGroup panel)
        {
            if (Instance != null)
            {
                Instance.m_panels.Remove(panel);
            }
        }

        /// <summary>
        /// True while one of the registered panels is shown: active and not fully transparent.
        /// </summary>
        public static bool IsBlocking()
        {
            if (Instance == null)
            {
                return false;
            }

            foreach (CanvasGroup panel in Instance.m_panels)
            {
                if (panel != null && panel.gameObject.activeInHierarchy && panel.alpha > 0f)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
