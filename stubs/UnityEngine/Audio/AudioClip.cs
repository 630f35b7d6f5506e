// Stand-in for UnityEngine.AudioClip: a sound with a name but no samples to hear.

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        /// <summary>Seconds; no clip here has samples, so 0.</summary>
        public float length => 0f;
    }
}
