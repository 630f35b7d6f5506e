// Stand-in for UnityEngine.AudioListener: the global pause is kept so a run can read it; it also
// freezes the audio clock that AudioSource playback is timed on.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        private static bool s_Pause;
        private static float s_PausedTotal;
        private static float s_PausedSince;

        public static bool pause
        {
            get => s_Pause;
            set
            {
                if (s_Pause == value) return;
                float now = Time.unscaledTime;
                if (value) s_PausedSince = now;
                else s_PausedTotal += System.Math.Max(0f, now - s_PausedSince);
                s_Pause = value;
            }
        }

        /// <summary>Unscaled seconds during which the listener was not paused: the clock audio plays on.</summary>
        internal static float AudioTime
        {
            get
            {
                float now = Time.unscaledTime;
                float paused = s_PausedTotal + (s_Pause ? System.Math.Max(0f, now - s_PausedSince) : 0f);
                return now - paused;
            }
        }
    }
}
