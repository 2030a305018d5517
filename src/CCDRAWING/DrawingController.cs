namespace CCDRAWING
{
    /// <summary>
    /// The drawing game's brushes: the one in use and the option chosen for each kind (pattern,
    /// stamp, eraser).
    /// </summary>
    public class DrawingController : Singleton<DrawingController>
    {
        public DrawingBrushSelector selectedBrush;
        public DrawingBrushSelector[] brushes;

        public DrawingsPatternSelector selectedPattern;
        public DrawingsPatternSelector selectedTampon;
        public DrawingsPatternSelector selectedEraser;
    }
}
