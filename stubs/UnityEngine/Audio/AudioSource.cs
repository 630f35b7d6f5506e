// Stand-in for UnityEngine.AudioSource: makes no sound; keeps its settings and times playback against the clip's length
// on the audio clock (unscaled time that stops while AudioListener.pause is on or the source is paused).
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

        private bool m_Playing;
        private float m_StartedAt;          // source clock when Play was called
        private bool m_Paused;
        private float m_PausedSince;        // audio clock when Pause was called
        private float m_PausedTotal;        // audio-clock seconds spent paused

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        // Seconds this source has been able to play: the audio clock minus the time it spent paused.
        private float SourceTime =>
            AudioListener.AudioTime - m_PausedTotal - (m_Paused ? AudioListener.AudioTime - m_PausedSince : 0f);

        // Real seconds a clip lasts at the current pitch (pitch 0 never ends).
        private float Duration(AudioClip c)
        {
            float rate = Math.Abs(m_Pitch);
            return rate == 0f ? float.PositiveInfinity : c.length / rate;
        }

        /// <summary>True while the clip plays (until Stop when looping, else until its length has passed;
        /// a clip of length 0 ends at once); false while paused.</summary>
        public bool isPlaying
        {
            get
            {
                if (m_Paused || !isActiveAndEnabled) return false;
                if (!m_Playing || m_Clip == null) return false;
                return m_Loop || SourceTime - m_StartedAt < Duration(m_Clip);
            }
        }

        /// <summary>Starts the clip from its beginning; a disabled source or one on an inactive object refuses, as in Unity.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            UnPause();
            m_Playing = true;
            m_StartedAt = SourceTime;
        }

        public void Stop()
        {
            UnPause();
            m_Playing = false;
        }

        public void Pause()
        {
            if (m_Paused) return;
            m_Paused = true;
            m_PausedSince = AudioListener.AudioTime;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_PausedTotal += AudioListener.AudioTime - m_PausedSince;
            m_Paused = false;
        }
    }
}
