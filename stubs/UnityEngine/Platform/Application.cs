// Stand-in for UnityEngine.Application: a phone build running outside the editor; Quit only records that it was asked.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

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
