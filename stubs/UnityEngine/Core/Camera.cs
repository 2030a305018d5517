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
        public float depth;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get
            {
                Camera[] cams = allCameras;
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        public static Camera current
        {
            get { return main; }
        }

        public static Camera[] allCameras
        {
            get { return Object.FindObjectsOfType<Camera>(); }
        }

        public static int allCamerasCount
        {
            get { return allCameras.Length; }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

        public float aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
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

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(s.x, s.y, orthographic ? 0f : nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : (ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position).normalized;
            return new Ray(origin, dir);
        }

        public Ray ViewportPointToRay(Vector3 v)
        {
            return ScreenPointToRay(ViewportToScreenPoint(v));
        }

        public void Render()
        {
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

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }
}
