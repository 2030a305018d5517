namespace FENROREX
{
    /// <summary>
    /// How a traced stroke is drawn: a growing line, or objects dropped along the finger's path.
    /// </summary>
    public enum ShapeType
    {
        LineRenderer,
        Object
    }
}
