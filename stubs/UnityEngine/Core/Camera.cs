// Stand-in for Unity's Camera: screen, viewport and world conversions (orthographic exactly, perspective on the z
// distance given); nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get
            {
                Camera[] cams = allCameras;
                // Falls back to any camera here; Unity gives null when no enabled camera is tagged
                // MainCamera.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        public static Camera[] allCameras
        {
            get { return Object.FindObjectsOfType<Camera>(); }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public float aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
            // Ignored here; in Unity, setting aspect overrides the screen ratio until ResetAspect
            // is called.
            set { }
        }

        float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfH = HalfHeightAt(v.z);
            float halfW = halfH * aspect;
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * halfW, (v.y - 0.5f) * 2f * halfH, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float halfH = HalfHeightAt(local.z);
            float halfW = halfH * aspect;
            return new Vector3(local.x / (2f * halfW) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(s.x, s.y, orthographic ? 0f : nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : (ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position).normalized;
            return new Ray(origin, dir);
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
