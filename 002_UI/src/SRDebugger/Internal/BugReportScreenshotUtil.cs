using System;
using System.Collections;
using UnityEngine;

namespace SRDebugger.Internal
{
    /// <summary>
    /// Utility class for capturing screenshots.
    /// </summary>
    /// <remarks>
    /// Should only be used internally. SRDebugger internals are subject to change without notice.
    /// </remarks>
    public class BugReportScreenshotUtil
    {
        /// <summary>
        /// Gets the PNG data for the last generated screenshot.
        /// </summary>
        public static byte[] ScreenshotData;


        /// <summary>
        /// Must run as a coroutine. Each run replaces the previous screenshot.
        /// </summary>
        public static IEnumerator ScreenshotCaptureCo()
        {
            if (ScreenshotData != null)
            {
                Debug.LogWarning("[SRDebugger] Warning, overriding existing screenshot data.");
            }

            // ReadPixels must wait until the frame has finished rendering, or it captures an
            // incomplete image.
            yield return new WaitForEndOfFrame();
            var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();

            ScreenshotData = tex.EncodeToPNG();
            // Only the PNG bytes are kept, so the texture is freed here.
            UnityEngine.Object.Destroy(tex);
        }
    }
}
