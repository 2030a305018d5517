using ELLEDEX;

namespace CR.Managers
{
    /// <summary>
    /// Touch of the Roadworks app: the shared TouchManager reads the touches; while a blocking panel
    /// is shown, taps and drags are kept from the scene's colliders, and given back when it hides.
    /// </summary>
    public class TouchManagerCR : Singleton<TouchManagerCR>
    {
        private bool m_blocked;

        void Update()
        {
            bool blocked = BlockingCanvasRoadworksManager.IsBlocking();
            if (blocked != m_blocked && Singleton<UIManager>.Instance != null)
            {
                m_blocked = blocked;
                Singleton<UIManager>.Instance.allowSceneColliders = !blocked;
            }
        }
    }
}
