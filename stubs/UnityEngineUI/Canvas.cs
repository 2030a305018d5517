// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (UI module of UnityEngine): their state is kept, nothing
// is drawn. A root screen-space canvas takes the screen's size and is centred on it (overlay) or put in front of its
// camera (screen-space camera), as Unity lays it out each frame.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set
            {
                m_RenderMode = value;
                FitScreen();
            }
        }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        static Canvas()
        {
            Engine.s_EngineHooks.Add(ForceUpdateCanvases);
        }

        /// <summary>Lays out the root canvases (the loop does it every frame, as Unity does before drawing).</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (Behaviour b in Engine.s_Behaviours.ToArray())
            {
                Canvas c = b as Canvas;
                if (c != null && c.isActiveAndEnabled)
                {
                    c.FitScreen();
                }
            }
        }

        void FitScreen()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas)
            {
                return;
            }
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            float scale = scaleFactor > 0f ? scaleFactor : 1f;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height) / scale;
            Camera cam = worldCamera;
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && cam != null)
            {
                float halfHeight = cam.orthographic ? cam.orthographicSize : planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                rt.position = cam.transform.position + cam.transform.forward * planeDistance;
                rt.rotation = cam.transform.rotation;
                rt.localScale = Vector3.one * (Screen.height > 0 ? 2f * halfHeight * scale / Screen.height : 1f);
                return;
            }
            rt.localPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            rt.localRotation = Quaternion.identity;
            rt.localScale = Vector3.one * scale;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
    }
}
