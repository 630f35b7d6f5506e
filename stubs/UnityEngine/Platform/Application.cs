// Stand-in for UnityEngine.Application: a phone build running outside the editor; Quit only records that it was asked.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static string version => "1.0";
        public static string persistentDataPath => Directory.GetCurrentDirectory();

        /// <summary>Stand-in: true once Quit was called; the host reads it (and may clear it for a new run).</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Raised when Quit is called, so the host can stop driving frames.</summary>
        public static event Action quitting;

        public static void Quit()
        {
            QuitRequested = true;
            quitting?.Invoke();
        }
    }
}
