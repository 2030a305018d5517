// Stand-in for Unity's renderers: Renderer, SpriteRenderer, MeshRenderer, LineRenderer, TrailRenderer,
// ParticleSystemRenderer and TextMesh. They keep what is set (sprite, colours, sorting, positions, widths) and give
// bounds from the sprite or the points; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_SharedMaterial;
        bool m_MaterialIsInstance;
        int m_SortingLayerID;
        int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = false;
            }
        }

        /// <summary>The renderer's own copy of its material, made on first use as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!m_MaterialIsInstance)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material(Shader.Find(DefaultShader));
                    m_SharedMaterial.name += " (Instance)";
                    m_MaterialIsInstance = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_MaterialIsInstance = true;
            }
        }

        internal virtual string DefaultShader
        {
            get { return "Standard"; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return SortingLayers.IDToName(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayers.NameToID(value); }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>World-space bounds; a renderer with no geometry is a point at its position.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        internal Bounds WorldBounds(Vector3 localMin, Vector3 localMax)
        {
            Bounds b = new Bounds(transform.TransformPoint(localMin), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 p = new Vector3((i & 1) != 0 ? localMax.x : localMin.x, (i & 2) != 0 ? localMax.y : localMin.y, (i & 4) != 0 ? localMax.z : localMin.z);
                b.Encapsulate(transform.TransformPoint(p));
            }
            return b;
        }
    }

    /// <summary>Sorting layers by name: "Default" is 0; a name not seen before is given the next id.</summary>
    internal static class SortingLayers
    {
        static readonly List<string> s_Names = new List<string> { "Default" };

        internal static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            int i = s_Names.IndexOf(name);
            // Unlike Unity, where sorting layers exist only as set up in the project and cannot be
            // added at runtime, this stub gives an unknown name a new id.
            if (i < 0)
            {
                s_Names.Add(name);
                i = s_Names.Count - 1;
            }
            return i;
        }

        internal static string IDToName(int id)
        {
            return id >= 0 && id < s_Names.Count ? s_Names[id] : "";
        }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;
        bool m_FlipX;
        bool m_FlipY;
        SpriteDrawMode m_DrawMode;
        Vector2 m_Size = Vector2.one;

        internal override string DefaultShader
        {
            get { return "Sprites/Default"; }
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null && m_DrawMode == SpriteDrawMode.Simple)
                {
                    m_Size = value.bounds.size;
                }
            }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = m_Sprite.bounds;
                if (m_DrawMode != SpriteDrawMode.Simple)
                {
                    local = new Bounds(local.center, new Vector3(m_Size.x, m_Size.y, 0f));
                }
                Vector3 min = local.min;
                Vector3 max = local.max;
                if (m_FlipX)
                {
                    float t = min.x;
                    min.x = -max.x;
                    max.x = -t;
                }
                if (m_FlipY)
                {
                    float t = min.y;
                    min.y = -max.y;
                    max.y = -t;
                }
                return WorldBounds(min, max);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum LineTextureMode
    {
        Stretch = 0,
        Tile = 1,
        DistributePerSegment = 2,
        RepeatPerSegment = 3
    }

    public partial class LineRenderer : Renderer
    {
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        Vector3[] m_Positions = new Vector3[2];
        Gradient m_ColorGradient = new Gradient();
        float m_StartWidth = 1f;
        float m_EndWidth = 1f;
        float m_WidthMultiplier = 1f;
        bool m_UseWorldSpace = true;

        internal override string DefaultShader
        {
            get { return "Sprites/Default"; }
        }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return m_Positions[index];
        }

        /// <summary>Sets the first points from the array (positionCount stays as it is, as in Unity).</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public bool useWorldSpace
        {
            get { return m_UseWorldSpace; }
            set { m_UseWorldSpace = value; }
        }

        public int numCapVertices { get; set; }
        public LineTextureMode textureMode { get; set; }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        public float widthMultiplier
        {
            get { return m_WidthMultiplier; }
            set { m_WidthMultiplier = value; }
        }

        /// <summary>A copy of the colour gradient, as Unity hands out.</summary>
        public Gradient colorGradient
        {
            get { return m_ColorGradient.Copy(); }
            set { m_ColorGradient = value != null ? value.Copy() : new Gradient(); }
        }

        public override Bounds bounds
        {
            get
            {
                if (m_Positions.Length == 0)
                {
                    return base.bounds;
                }
                Vector3 first = m_UseWorldSpace ? m_Positions[0] : transform.TransformPoint(m_Positions[0]);
                Bounds b = new Bounds(first, Vector3.zero);
                foreach (Vector3 p in m_Positions)
                {
                    b.Encapsulate(m_UseWorldSpace ? p : transform.TransformPoint(p));
                }
                b.Expand(Mathf.Max(m_StartWidth, m_EndWidth) * m_WidthMultiplier);
                return b;
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        Gradient m_ColorGradient = new Gradient();

        internal override string DefaultShader
        {
            get { return "Sprites/Default"; }
        }

        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public bool emitting { get; set; } = true;

        public Color startColor
        {
            get { return m_ColorGradient.Evaluate(0f); }
            set { m_ColorGradient = Gradient.TwoColors(value, endColor); }
        }

        public Color endColor
        {
            get { return m_ColorGradient.Evaluate(1f); }
            set { m_ColorGradient = Gradient.TwoColors(startColor, value); }
        }

        /// <summary>Removes the trail drawn so far (no trail is kept here).</summary>
        public void Clear()
        {
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        internal override string DefaultShader
        {
            get { return "Particles/Standard Unlit"; }
        }
    }

    public sealed class TextMesh : Component
    {
        string m_Text = "Hello World";
        /// <summary>
        /// This colour is kept but has no property here, unlike Unity's TextMesh, which exposes
        /// color.
        /// </summary>
        Color m_Color = Color.white;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
        public float characterSize { get; set; } = 1f;
    }
}
