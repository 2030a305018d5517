using UnityEngine;


namespace SVGImporter {
	/// <summary>
	/// Changes the SVGImage color
	/// </summary>
    // SVG rendered was pretty dark, and the color
    // modifier was multiplying by itself again!
	[ExecuteInEditMode]
	[RequireComponent(typeof(ISVGRenderer))]
	[AddComponentMenu("Rendering/SVG Modifiers/Color Modifier", 22)]
	public class SVGColorModifierNoMultiply : SVGImporter.SVGModifier
	{

		/// <summary>
		/// Color to use
		/// </summary>
		public Color color = Color.white;

		/// <summary>
		/// Assigns color to every fill instead of multiplying, so repeated passes give the same
		/// result. With useSelection, only layers whose index is in layerSelection change, and
		/// layers without shapes are skipped.
		/// </summary>
		protected override void PrepareForRendering (SVGLayer[] layers, SVGAsset svgAsset, bool force) {

			if (layers == null) return;


			int il = layers.Length;
			if (!useSelection) {
				for (int l=0;l!=il;l++) {
					if (layers[l].shapes == null) continue;
					int ish = layers[l].shapes.Length;
					for (int s=0;s!=ish;s++) {
						layers[l].shapes[s].fill.color = color;
					}
				}
			} else {
				for (int l=0;l!=il;l++) {
					if (layers[l].shapes == null) continue;
					if (!layerSelection.Contains(l)) continue;
					int ish = layers[l].shapes.Length;
					for (int s=0;s!=ish;s++) {
						layers[l].shapes[s].fill.color = color;
					}
				}
			}
		}
	}
}
