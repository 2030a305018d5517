// Stand-in for Unity's 2D physics: Box/Circle colliders with real geometry (the transform's position, rotation and
// lossyScale), Rigidbody2D moved by its velocity and gravity (no contact response), point/circle queries that honour
// layer masks, the layer collision matrix, and the trigger messages (OnTriggerEnter2D/Stay2D/Exit2D) sent when a
// collider that has a Rigidbody2D starts, keeps or stops overlapping a trigger. The step runs at the start of each
// frame of the loop (a frame hook registered when the first collider or body is made).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract partial class Collider2D : Behaviour
    {
        Vector2 m_Offset;
        bool m_IsTrigger;
        PhysicsMaterial2D m_SharedMaterial;

        protected Collider2D()
        {
            Physics2D.Register(this);
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public PhysicsMaterial2D sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        public Rigidbody2D attachedRigidbody
        {
            get { return gameObject.GetComponentInParent<Rigidbody2D>(); }
        }

        /// <summary>The world-space shape: a circle (centre, radius) or a polygon's corners.</summary>
        internal abstract Shape2D WorldShape();

        public bool OverlapPoint(Vector2 point)
        {
            return WorldShape().Contains(point);
        }

        /// <summary>Live in the scene, enabled, and not on a body that is switched off.</summary>
        internal bool InWorld
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return false;
                }
                Rigidbody2D rb = attachedRigidbody;
                return rb == null || rb.simulated;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape2D WorldShape()
        {
            Vector2 h = m_Size / 2f;
            Vector2 o = offset;
            Vector2[] local = { new Vector2(o.x - h.x, o.y - h.y), new Vector2(o.x + h.x, o.y - h.y), new Vector2(o.x + h.x, o.y + h.y), new Vector2(o.x - h.x, o.y + h.y) };
            return Shape2D.Polygon(local.Select(p => (Vector2)transform.TransformPoint(p)).ToArray());
        }
    }

    public class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(transform.TransformPoint(offset), m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    /// <summary>A convex shape in world space with the tests the queries and the trigger step need.</summary>
    internal sealed class Shape2D
    {
        internal Vector2 center;
        internal float radius;
        internal Vector2[] points;

        internal static Shape2D Circle(Vector2 c, float r)
        {
            return new Shape2D { center = c, radius = r };
        }

        internal static Shape2D Polygon(Vector2[] pts)
        {
            Vector2 c = Vector2.zero;
            foreach (Vector2 p in pts)
            {
                c += p;
            }
            return new Shape2D { points = pts, center = c / pts.Length };
        }

        internal Vector2 Min
        {
            get { return points == null ? center - new Vector2(radius, radius) : new Vector2(points.Min(p => p.x), points.Min(p => p.y)); }
        }

        internal Vector2 Max
        {
            get { return points == null ? center + new Vector2(radius, radius) : new Vector2(points.Max(p => p.x), points.Max(p => p.y)); }
        }

        internal bool Contains(Vector2 p)
        {
            if (points == null)
            {
                return (p - center).sqrMagnitude <= radius * radius;
            }
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside || DistanceToEdges(p) < 1e-5f;
        }

        /// <summary>The point of this shape nearest to p (p itself when inside).</summary>
        internal Vector2 ClosestPoint(Vector2 p)
        {
            if (Contains(p))
            {
                return p;
            }
            if (points == null)
            {
                return center + (p - center).normalized * radius;
            }
            Vector2 best = points[0];
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 q = ClosestOnSegment(points[i], points[(i + 1) % points.Length], p);
                if ((q - p).sqrMagnitude < (best - p).sqrMagnitude)
                {
                    best = q;
                }
            }
            return best;
        }

        float DistanceToEdges(Vector2 p)
        {
            float d = float.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                d = Mathf.Min(d, (ClosestOnSegment(points[i], points[(i + 1) % points.Length], p) - p).magnitude);
            }
            return d;
        }

        static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
            return a + ab * t;
        }

        internal bool Overlaps(Shape2D other)
        {
            if (points == null && other.points == null)
            {
                float r = radius + other.radius;
                return (center - other.center).sqrMagnitude <= r * r;
            }
            if (points == null)
            {
                return other.Overlaps(this);
            }
            if (other.points == null)
            {
                return (ClosestPoint(other.center) - other.center).sqrMagnitude <= other.radius * other.radius;
            }
            return !HasSeparatingAxis(this, other) && !HasSeparatingAxis(other, this);
        }

        static bool HasSeparatingAxis(Shape2D a, Shape2D b)
        {
            for (int i = 0; i < a.points.Length; i++)
            {
                Vector2 edge = a.points[(i + 1) % a.points.Length] - a.points[i];
                Vector2 axis = new Vector2(-edge.y, edge.x);
                float aMin = a.points.Min(p => Vector2.Dot(p, axis));
                float aMax = a.points.Max(p => Vector2.Dot(p, axis));
                float bMin = b.points.Min(p => Vector2.Dot(p, axis));
                float bMax = b.points.Max(p => Vector2.Dot(p, axis));
                if (aMax < bMin || bMax < aMin)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public sealed class Rigidbody2D : Component
    {
        RigidbodyType2D m_BodyType;
        bool m_Simulated = true;
        float m_GravityScale = 1f;
        float m_Mass = 1f;
        Vector2 m_Velocity;
        float m_AngularVelocity;
        RigidbodyConstraints2D m_Constraints;
        PhysicsMaterial2D m_SharedMaterial;
        Vector2 m_EngineForce;
        Vector2? m_EngineMoveTo;

        public Rigidbody2D()
        {
            Physics2D.Register(this);
        }

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set { m_BodyType = value; }
        }

        public bool simulated
        {
            get { return m_Simulated; }
            set { m_Simulated = value; }
        }

        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        public PhysicsMaterial2D sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        /// <summary>Moves the body to the position during the next physics step.</summary>
        public void MovePosition(Vector2 position)
        {
            m_EngineMoveTo = position;
        }

        internal void Step(float dt)
        {
            if (m_EngineMoveTo.HasValue)
            {
                position = m_EngineMoveTo.Value;
                m_EngineMoveTo = null;
            }
            if (m_BodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                m_Velocity += (Physics2D.gravity * m_GravityScale + m_EngineForce / m_Mass) * dt;
                m_Velocity *= 1f / (1f + drag * dt);
                m_AngularVelocity *= 1f / (1f + angularDrag * dt);
            }
            m_EngineForce = Vector2.zero;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                m_Velocity.x = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                m_Velocity.y = 0f;
            }
            if ((m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0)
            {
                m_AngularVelocity = 0f;
            }
            if (m_Velocity != Vector2.zero)
            {
                position += m_Velocity * dt;
            }
            if (m_AngularVelocity != 0f)
            {
                rotation += m_AngularVelocity * dt;
            }
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
        }

        public float friction { get; set; } = 0.4f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        /// <summary>The built-in layer names (Default, TransparentFX, Ignore Raycast, Water, UI); other names are -1.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity also knows the layers named in the project's settings; here only the built-in
            // names give an index.
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
        static readonly Dictionary<long, KeyValuePair<Collider2D, Collider2D>> s_Touching = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
        static readonly int[] s_LayerMasks = Enumerable.Repeat(-1, 32).ToArray();
        static bool s_Hooked;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool autoSimulation { get; set; } = true;

        /// <summary>Back to Unity's defaults (FrameLoop.Reset): gravity, query and step settings, the layer collision matrix.</summary>
        internal static void ResetSettings()
        {
            gravity = new Vector2(0f, -9.81f);
            queriesHitTriggers = true;
            autoSimulation = true;
            for (int i = 0; i < s_LayerMasks.Length; i++)
            {
                s_LayerMasks[i] = -1;
            }
        }

        internal static void Register(Collider2D c)
        {
            s_Colliders.Add(c);
            Hook();
        }

        internal static void Register(Rigidbody2D rb)
        {
            s_Bodies.Add(rb);
            Hook();
        }

        static void Hook()
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.s_EngineHooks.Add(Step);
            }
        }

        // ---- layer collision matrix ----

        public static void SetLayerCollisionMask(int layer, int layerMask)
        {
            s_LayerMasks[layer] = layerMask;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            SetBit(layer1, layer2, !ignore);
            SetBit(layer2, layer1, !ignore);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (s_LayerMasks[layer1] & (1 << layer2)) == 0;
        }

        static void SetBit(int layer, int other, bool on)
        {
            s_LayerMasks[layer] = on ? s_LayerMasks[layer] | (1 << other) : s_LayerMasks[layer] & ~(1 << other);
        }

        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            return s_Colliders.Where(c => c.InWorld && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger)).ToArray();
        }

        /// <summary>The colliders hit, in order of increasing z of their transforms, as Unity sorts them.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Candidates(layerMask).Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return OverlapPointAll(point, layerMask).FirstOrDefault();
        }

        /// <summary>Sweeps a circle along the direction; with no direction or no distance it is an overlap test at the origin.
        /// Hits come nearest first, each with the point of the collider nearest to the circle's centre where it first touches.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] candidates = Candidates(layerMask).ToArray();
            Vector2 dir = direction.normalized;
            float reach = 0f;
            if (dir != Vector2.zero && distance > 0f)
            {
                // sweep no further than past the farthest collider
                foreach (Collider2D c in candidates)
                {
                    Shape2D s = c.WorldShape();
                    reach = Mathf.Max(reach, (s.center - origin).magnitude + (s.Max - s.Min).magnitude + radius);
                }
                reach = Mathf.Min(distance, reach);
            }
            // The sweep is sampled every quarter radius (at least 0.01), so a hit's distance is
            // the first sample that overlaps, up to one step past the true contact: radius 0.2
            // samples every 0.05. Unity reports the exact contact distance.
            float step = Mathf.Max(radius * 0.25f, 0.01f);
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in candidates)
            {
                Shape2D s = c.WorldShape();
                for (float d = 0f; d <= reach + step * 0.5f; d += step)
                {
                    float at = Mathf.Min(d, reach);
                    Vector2 centre = origin + dir * at;
                    if (s.Overlaps(Shape2D.Circle(centre, radius)))
                    {
                        Vector2 p = s.ClosestPoint(centre);
                        Vector2 n = (centre - p).sqrMagnitude > 0f ? (centre - p).normalized : -dir;
                        hits.Add(new RaycastHit2D { collider = c, point = p, normal = n, centroid = centre, distance = at, fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : at / distance });
                        break;
                    }
                    if (reach == 0f)
                    {
                        break;
                    }
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CircleCastAll(origin, radius, direction, distance, layerMask).FirstOrDefault();
        }

        // ---- the step: bodies, then trigger messages ----

        /// <summary>One physics step of Time.deltaTime (the frame hook runs it; a test may call it too).</summary>
        public static void Simulate(float step)
        {
            s_Bodies.RemoveAll(b => b.m_Destroyed);
            foreach (Rigidbody2D rb in s_Bodies.ToArray())
            {
                if (rb.simulated && rb.gameObject.activeInHierarchy)
                {
                    rb.Step(step);
                }
            }
            UpdateTriggers();
        }

        static void Step()
        {
            if (autoSimulation)
            {
                // One step per frame of deltaTime; Unity steps in FixedUpdate by fixedDeltaTime,
                // which can run several times or not at all in a frame.
                Simulate(Time.deltaTime);
            }
        }

        static void UpdateTriggers()
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            Collider2D[] live = s_Colliders.Where(c => c.InWorld).ToArray();
            Shape2D[] shapes = live.Select(c => c.WorldShape()).ToArray();
            Rigidbody2D[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider2D a = live[i];
                    Collider2D b = live[j];
                    // Only pairs with a trigger give messages. Unity also sends
                    // OnCollisionEnter2D, Stay2D and Exit2D for touching solid colliders, which
                    // this stub never sends, as it has no contacts.
                    if (!(a.isTrigger || b.isTrigger) || (bodies[i] == null && bodies[j] == null) || (bodies[i] != null && bodies[i] == bodies[j]))
                    {
                        continue;
                    }
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || !shapes[i].Overlaps(shapes[j]))
                    {
                        continue;
                    }
                    long key = PairKey(a, b);
                    now.Add(key);
                    bool stay = s_Touching.ContainsKey(key);
                    s_Touching[key] = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    Send(a, b, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
            }
            foreach (long key in s_Touching.Keys.ToArray())
            {
                if (now.Contains(key))
                {
                    continue;
                }
                KeyValuePair<Collider2D, Collider2D> pair = s_Touching[key];
                s_Touching.Remove(key);
                if (!pair.Key.m_Destroyed && !pair.Value.m_Destroyed)
                {
                    Send(pair.Key, pair.Value, "OnTriggerExit2D");
                }
            }
        }

        static long PairKey(Collider2D a, Collider2D b)
        {
            int x = Math.Min(a.GetInstanceID(), b.GetInstanceID());
            int y = Math.Max(a.GetInstanceID(), b.GetInstanceID());
            return ((long)x << 32) | (uint)y;
        }

        /// <summary>Sends the message to every script on each collider's GameObject (and its body's, if elsewhere), naming the other collider.</summary>
        static void Send(Collider2D a, Collider2D b, string message)
        {
            SendTo(a, b, message);
            SendTo(b, a, message);
        }

        static void SendTo(Collider2D self, Collider2D other, string message)
        {
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
            {
                targets.Add(rb.gameObject);
            }
            foreach (GameObject go in targets)
            {
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (!mb.m_Destroyed && !other.m_Destroyed)
                    {
                        Engine.CallMessage(mb, message, other);
                    }
                }
            }
        }
    }
}
