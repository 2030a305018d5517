/*
 * Classifies the screen: it estimates the physical diagonal from pixels and dpi, calls anything
 * over 6.5 inches a tablet, and checks the display resolution against fixed minimums.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ELLEDEX.Functions
{
    public static class Device
    {
        private const float threshold = 6.5f; // Inch

        public static float DeviceDiagonalSizeInInches()
        {
            float screenWidth = Screen.width / Screen.dpi;
            float screenHeight = Screen.height / Screen.dpi;
            // Example: 1080x1920 at 400 dpi gives 2.7 by 4.8 inches, about 5.51 diagonally, so
            // IsTablet returns false.
            float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

            return diagonalInches;
        }

        public static bool IsTablet()
        {
            return DeviceDiagonalSizeInInches() > threshold;
        }

        private static int largeScreenMinWidth = 1536;
        private static int largeScreenMinHeight = 1280;
        public static bool isLargeScreen()
        {
            Resolution res = Screen.currentResolution;
            return (res.width >= largeScreenMinWidth && res.height >= largeScreenMinHeight);
        }
    }
}
