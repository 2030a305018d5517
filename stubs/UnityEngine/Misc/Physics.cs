// Stand-in for Unity's 3D physics as the scripts use it: Box colliders with real geometry (their world-space
// axis-aligned bounds), Physics.Raycast (hit point, normal, distance, and the box face's texture coordinate)
// and Physics.OverlapSphere, both honouring layer masks; Rigidbody keeps its settings and MovePosition moves it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool m_Enabled = true;

        public bool isTrigger { get; set; }

        public abstract Bounds bounds { get; }

        internal bool InWorld
        {
            get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; }
        }

        /// <summary>Distance along the ray to the surface, or -1; the hit's texture coordinate as well.</summary>
        internal abstract float Intersect(Ray ray, out Vector3 normal, out Vector2 uv);

        internal abstract bool OverlapsSphere(Vector3 centre, float radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 h = size / 2f;
                Bounds b = new Bounds(transform.TransformPoint(center - h), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
                }
                return b;
            }
        }

        internal override float Intersect(Ray ray, out Vector3 normal, out Vector2 uv)
        {
            Bounds b = bounds;
            normal = Vector3.zero;
            uv = Vector2.zero;
            float d;
            // Tests the world axis-aligned bounds, so a rotated box is hit as its bounds would be;
            // Unity tests the rotated box itself.
            if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d))
            {
                return -1f;
            }
            Vector3 p = ray.GetPoint(d);
            Vector3 rel = p - b.center;
            Vector3 e = b.extents;
            float nx = e.x > 0f ? Mathf.Abs(rel.x) / e.x : 0f;
            float ny = e.y > 0f ? Mathf.Abs(rel.y) / e.y : 0f;
            float nz = e.z > 0f ? Mathf.Abs(rel.z) / e.z : 1f;
            normal = nz >= nx && nz >= ny ? new Vector3(0f, 0f, Mathf.Sign(rel.z)) : nx >= ny ? new Vector3(Mathf.Sign(rel.x), 0f, 0f) : new Vector3(0f, Mathf.Sign(rel.y), 0f);
            // the face is mapped 0..1 across the box's x and y (z and y for the side faces), as a quad's UVs are
            uv = normal.x != 0f
                ? new Vector2(e.z > 0f ? (rel.z / e.z + 1f) / 2f : 0.5f, e.y > 0f ? (rel.y / e.y + 1f) / 2f : 0.5f)
                : new Vector2(e.x > 0f ? (rel.x / e.x + 1f) / 2f : 0.5f, normal.y != 0f ? (e.z > 0f ? (rel.z / e.z + 1f) / 2f : 0.5f) : (e.y > 0f ? (rel.y / e.y + 1f) / 2f : 0.5f));
            return d;
        }

        internal override bool OverlapsSphere(Vector3 centre, float radius)
        {
            return bounds.SqrDistance(centre) <= radius * radius;
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;

        public void MovePosition(Vector3 position)
        {
            // Moves at once; Unity moves the body during the next physics step.
            transform.position = position;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector2 textureCoord { get; set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<Collider> Candidates(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.InWorld && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(layerMask))
            {
                Vector3 n;
                Vector2 uv;
                float d = c.Intersect(ray, out n, out uv);
                if (d >= 0f && d <= maxDistance)
                {
                    // Unity gives a zero textureCoord for any collider but a MeshCollider; this
                    // stub fills it from the box face.
                    hits.Add(new RaycastHit { collider = c, point = ray.GetPoint(d), normal = n, distance = d, textureCoord = uv });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Candidates(layerMask).Where(c => c.OverlapsSphere(position, radius)).ToArray();
        }
    }
}
