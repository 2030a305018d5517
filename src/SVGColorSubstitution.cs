using UnityEngine;
using SVGImporter;


[RequireComponent(typeof(SVGRenderer))]
public class SVGColorSubstitution : MonoBehaviour {

    [System.Serializable]
    public struct TwoColors {
        public Color32 originalColor;
        public Color32 newColor;
    }

    
    public TwoColors[] ColorsToChange;
    public bool changeColorsAtStart = true;

    SVGRenderer rend;

	// Use this for initialization
	void Start () {
        rend = GetComponent<SVGRenderer>(); 

        if (changeColorsAtStart)
        {
            UpdateColors();
        }
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    // we haven't found a way to listen to color changes in arrays yet
    // it is a waste of resources to re-render the asset every frame, so
    // we'll leave it be for now.
    // The designers can use a dedicated button to refresh color
    // if they need to.
    public void UpdateColors()
    {
        // Fetched here too, because UpdateColors can run before Start, for example from a
        // designer's refresh button.
        if (rend == null)
        {
            // sanity check
            rend = GetComponent<SVGRenderer>();
        }
        if (rend)
        {
            rend.SetColorSubstitution(ColorsToChange);
        }
    }

    private void ResetColors()
    {
        if (rend == null)
        {
            // sanity check
            rend = GetComponent<SVGRenderer>();
        }
        if (rend)
        {
            // Passing null clears every substitution pair on the renderer.
            rend.SetColorSubstitution(null);
        }

    }
}
