// Stand-in for Fingers (namespace DigitalRubyShared): the GestureRecognizer base and the LongPressGestureRecognizer the
// game derives from, with the settings it sets. Nothing adds the game's recognizer to a scene, so none is fed touches.
namespace DigitalRubyShared
{
    public abstract class GestureRecognizer
    {
    }

    /// <summary>Settings of a long press: how long one touch is held, and how far (inches) it may move meanwhile.</summary>
    public class LongPressGestureRecognizer : GestureRecognizer
    {
        public float MinimumDurationSeconds { get; set; } = 0.6f;
        public float ThresholdUnits { get; set; } = 0.35f;
    }
}
