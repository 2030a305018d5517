namespace JALRITO.Constants
{
    /// <summary>
    /// Sorting layers by name (ToString() gives the layer name); SortingLayers holds their ids.
    /// </summary>
    public enum SortingLayer
    {
        FarBackground,
        NearBackground,
        Default,
        Player,
        Foreground,
        Effects
    }
}
