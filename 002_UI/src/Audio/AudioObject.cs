using System.Collections.Generic;
using EditorExtensions.Attributes;
using Pooling;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// Plays AudioEvents on its AudioSource. Free (IsAvailable) when not playing, which is how the
    /// auto pool of AudioEvent.PoolPlay reuses it. While TimeScale is 0 its sound is paused,
    /// unless IgnoreTimeScale.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioObject : MonoBehaviour, IGenericPoolElement
    {
        [SerializeField] [RootOnly] private AudioSource _source;
        [SerializeField] private bool _ignoreTimeScale;

        private static readonly List<AudioObject> AllObjects = new List<AudioObject>();
        private static float _timeScale = 1f;

        /// <summary>
        /// Paused by this object for the time scale, as opposed to merely not playing.
        /// </summary>
        private bool _paused;

        /// <summary>
        /// Audio time scale, 0 during revive and game over: sounds that do not ignore it pause,
        /// and resume when it is set above 0.
        /// </summary>
        public static float TimeScale
        {
            set
            {
                _timeScale = value;
                for (int i = AllObjects.Count - 1; i >= 0; i--)
                {
                    if (AllObjects[i] == null)
                    {
                        AllObjects.RemoveAt(i);
                        continue;
                    }

                    AllObjects[i].ApplyTimeScale();
                }
            }
        }

        public bool IgnoreTimeScale
        {
            set
            {
                _ignoreTimeScale = value;
                ApplyTimeScale();
            }
        }

        internal AudioSource Source => _source;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void ResetTimeScale()
        {
            AllObjects.Clear();
            _timeScale = 1f;
        }

        private void Awake()
        {
            if (_source == null) _source = GetComponent<AudioSource>();
            AllObjects.Add(this);
        }

        private void OnDestroy()
        {
            AllObjects.Remove(this);
            this.RemoveFromPool();
        }

        /// <summary>
        /// Plays the event from its start, replacing whatever this object was playing.
        /// </summary>
        public void SetupAndPlay(AudioEvent audioEvent)
        {
            Stop();
            audioEvent.ApplyTo(_source);
            _source.Play();
            ApplyTimeScale();
        }

        public void Stop()
        {
            _paused = false;
            _source.Stop();
        }

        /// <summary>
        /// Offsets the pitch of the sound being played; the next SetupAndPlay rolls it anew.
        /// </summary>
        public void AddPitchModifier(float pitchModifier)
        {
            _source.pitch += pitchModifier;
        }

        private void ApplyTimeScale()
        {
            bool pause = _timeScale <= 0f && !_ignoreTimeScale;
            if (pause && !_paused && _source.isPlaying)
            {
                _source.Pause();
                _paused = true;
            }
            else if (!pause && _paused)
            {
                _source.UnPause();
                _paused = false;
            }
        }

        #region IGenericPoolElement

        public int PoolRef { get; set; }

        /// <summary>
        /// Not playing, and not holding a sound paused for the time scale.
        /// </summary>
        public bool IsAvailable => !_paused && !_source.isPlaying;

        public bool IsCommissioned { get; set; }

        public bool UsesAutoPool { get; set; }

        public void Commission()
        {
            gameObject.SetActive(true);
        }

        public void Decommission()
        {
            Stop();
            gameObject.SetActive(false);
            this.ReturnToPool();
        }

        #endregion
    }
}
