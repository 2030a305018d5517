// Stand-in for SVG Importer (namespace SVGImporter): SVGAsset holds the vector layers, SVGRenderer (world) and SVGImage
// (UI graphic) keep their asset and colour state and, once a frame, prepare a copy of the asset's layers through the
// SVGModifier components on their GameObject (the game's own modifiers derive from it). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    [Serializable]
    public struct SVGFill
    {
        public Color32 color;
    }

    [Serializable]
    public struct SVGShape
    {
        public SVGFill fill;
    }

    [Serializable]
    public struct SVGLayer
    {
        public SVGShape[] shapes;
    }

    public class SVGAsset : ScriptableObject
    {
        [SerializeField] protected SVGLayer[] _layers = new SVGLayer[0];

        public SVGLayer[] layers
        {
            get { return _layers; }
        }
    }

    public interface ISVGRenderer
    {
    }

    [Serializable]
    public class SVGLayerSelection
    {
        [SerializeField] protected List<int> _selection = new List<int>();

        public bool Contains(int layerIndex)
        {
            return _selection.Contains(layerIndex);
        }
    }

    public abstract class SVGModifier : MonoBehaviour
    {
        public bool useSelection;
        public SVGLayerSelection layerSelection = new SVGLayerSelection();

        protected abstract void PrepareForRendering(SVGLayer[] layers, SVGAsset svgAsset, bool force);

        internal void Prepare(SVGLayer[] layers, SVGAsset svgAsset)
        {
            PrepareForRendering(layers, svgAsset, false);
        }

        /// <summary>A deep copy of the asset's layers, passed through the enabled modifiers of the GameObject in order.</summary>
        internal static SVGLayer[] PrepareLayers(GameObject gameObject, SVGAsset asset)
        {
            if (asset == null)
            {
                return null;
            }
            SVGLayer[] layers = (SVGLayer[])asset.layers.Clone();
            for (int i = 0; i < layers.Length; i++)
            {
                if (layers[i].shapes != null)
                {
                    layers[i].shapes = (SVGShape[])layers[i].shapes.Clone();
                }
            }
            foreach (SVGModifier modifier in gameObject.GetComponents<SVGModifier>())
            {
                if (modifier.enabled)
                {
                    modifier.Prepare(layers, asset);
                }
            }
            return layers;
        }
    }

    public class SVGRenderer : MonoBehaviour, ISVGRenderer
    {
        [SerializeField] protected SVGAsset _vectorGraphics;
        [SerializeField] protected Color _color = Color.white;
        [SerializeField] protected int _sortingLayerID;
        [SerializeField] protected int _sortingOrder;

        [NonSerialized] Array m_ColorSubstitution;
        [NonSerialized] SVGLayer[] m_PreparedLayers;

        public SVGAsset vectorGraphics
        {
            get { return _vectorGraphics; }
            set { _vectorGraphics = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public int sortingLayerID
        {
            get { return _sortingLayerID; }
            set { _sortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { return _sortingOrder; }
            set { _sortingOrder = value; }
        }

        /// <summary>The game's customised build: pairs of (originalColor, newColor) swapped in the layers' fills; null clears it.</summary>
        public void SetColorSubstitution(Array substitutions)
        {
            m_ColorSubstitution = substitutions;
        }

        /// <summary>Stand-in only: the layers as last prepared for rendering (modifiers and colour substitution applied).</summary>
        public SVGLayer[] preparedLayers
        {
            get { return m_PreparedLayers; }
        }

        void LateUpdate()
        {
            m_PreparedLayers = SVGModifier.PrepareLayers(gameObject, _vectorGraphics);
            if (m_PreparedLayers == null || m_ColorSubstitution == null)
            {
                return;
            }
            foreach (object pair in m_ColorSubstitution)
            {
                Color32 from = Field(pair, "originalColor");
                Color32 to = Field(pair, "newColor");
                for (int l = 0; l < m_PreparedLayers.Length; l++)
                {
                    SVGShape[] shapes = m_PreparedLayers[l].shapes ?? new SVGShape[0];
                    for (int s = 0; s < shapes.Length; s++)
                    {
                        if (shapes[s].fill.color.Equals(from))
                        {
                            shapes[s].fill.color = to;
                        }
                    }
                }
            }
        }

        static Color32 Field(object pair, string name)
        {
            System.Reflection.FieldInfo field = pair.GetType().GetField(name);
            object value = field != null ? field.GetValue(pair) : null;
            return value is Color32 ? (Color32)value : value is Color ? (Color32)(Color)value : new Color32();
        }
    }

    public class SVGImage : MaskableGraphic, ISVGRenderer
    {
        [SerializeField] protected SVGAsset _vectorGraphics;

        [NonSerialized] SVGLayer[] m_PreparedLayers;

        public SVGAsset vectorGraphics
        {
            get { return _vectorGraphics; }
            set { _vectorGraphics = value; }
        }

        void LateUpdate()
        {
            m_PreparedLayers = SVGModifier.PrepareLayers(gameObject, _vectorGraphics);
        }
    }
}
