using UnityEngine;
using System;

namespace ELLEDEX.Functions
{
    public static class Math
    {
        /// <summary>
        /// Despite the name, the point lies on a circle of the given radius; sine gives x, so angle
        /// 0 is straight up.
        /// </summary>
        public static Vector2 RandomPointOnUnitCircle(float radius)
        {
            float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2);
            float x = Mathf.Sin(angle) * radius;
            float y = Mathf.Cos(angle) * radius;

            return new Vector2(x, y);

        }

        /// <summary>
        /// Transform a number from one range to the new one
        /// </summary>
        /// <param name="old_value">Old value.</param>
        /// <param name="old_min">Old minimum.</param>
        /// <param name="old_max">Old max.</param>
        /// <param name="new_min">New minimum.</param>
        /// <param name="new_max">New max.</param>
        public static float TransformValueInNewRange(float old_value, float old_min, float old_max, float new_min, float new_max)
        {
            // Linear remap, for example 5 in 0..10 to 100..200 gives 150; equal old_min and
            // old_max divide by zero.
            return ((old_value - old_min) / (old_max - old_min) * (new_max - new_min)) + new_min;
        }

        /// <summary>
        /// Convert range to 0-1 values
        /// </summary>
        /// <param name="valueInrange">Value inrange.</param>
        /// <param name="minValue">Minimum value.</param>
        /// <param name="maxValue">Max value.</param>
        public static float NormalizeRange(float valueInrange, float minValue, float maxValue, bool clampValues = false)
        {
            // Equal min and max divide by zero; values outside the range give results below 0 or
            // above 1 unless clampValues is set.
            float valueToRetrieve = (valueInrange - minValue) / (maxValue - minValue);
            if (clampValues)
            {
                return Mathf.Clamp(valueToRetrieve, 0, 1);
            }
            else
            {
                return valueToRetrieve;
            }
        }



        public static float ClampAngle(float angle, float min, float max)
        {
            // Only angles near 0 are shifted to -180..180, so limits that straddle 0, like
            // -30..30, clamp correctly; for example 350 with 330 and 30 becomes -10 and stays,
            // returning 350.
            if (angle < 90 || angle > 270)
            {       // if angle in the critic region...
                if (angle > 180) angle -= 360;  // convert all angles to -180..+180
                if (max > 180) max -= 360;
                if (min > 180) min -= 360;
            }
            angle = Mathf.Clamp(angle, min, max);
            // Returns to 0..360 so the result matches Unity's euler angle convention.
            if (angle < 0) angle += 360;  // if angle negative, convert to 0..360
            return angle;
        }
    }
}
