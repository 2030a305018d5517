/*
 * Long-press recognizer that takes its minimum hold time from the constructor and uses a 0.35
 * movement threshold.
 */
using UnityEngine;
using DigitalRubyShared;

public class CustomLongPressGestureRecognizer : LongPressGestureRecognizer
{
    public CustomLongPressGestureRecognizer(float time)
    {
        MinimumDurationSeconds = time;
        ThresholdUnits = 0.35f;
    }
}
