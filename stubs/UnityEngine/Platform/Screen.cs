// Stand-in for UnityEngine.Screen: a portrait phone screen of 1080x1920 pixels unless the host sets another size.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi => 440f;

        /// <summary>Sets the screen size in pixels (how the host picks the resolution).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Screen size must be positive.");
            Screen.width = width;
            Screen.height = height;
        }
    }
}
