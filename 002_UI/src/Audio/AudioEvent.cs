using System.Collections.Generic;
using Pooling;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// One game sound: a random pick of its clips at a random volume and pitch within the set
    /// ranges. PoolPlay plays it on a free pooled AudioObject; assets share events, so plants with
    /// the same event share one sound.
    /// </summary>
    [CreateAssetMenu(fileName = "audioEvent_", menuName = "Audio/Audio Event")]
    public class AudioEvent : ScriptableObject
    {
        [SerializeField] private List<AudioClip> _clips = new List<AudioClip>();
        /// <summary>
        /// Random range: x is the minimum, y the maximum.
        /// </summary>
        [SerializeField] private Vector2 _volume = new Vector2(1f, 1f);
        [SerializeField] private Vector2 _pitch = new Vector2(1f, 1f);

        /// <summary>
        /// Object the sound plays on (an AudioObject with its AudioSource); without one a plain
        /// object is made.
        /// </summary>
        [SerializeField] private AudioObject _audioObjectPrefab;

        private static GameObject _defaultAudioObject;

        /// <summary>
        /// Plays on a pooled object placed on the parent, which it follows.
        /// </summary>
        public AudioObject PoolPlay(Transform parent, out AudioSource source)
        {
            var audioObject = TakeAudioObject();
            var audioTransform = audioObject.transform;
            audioTransform.SetParent(parent, false);
            audioTransform.localPosition = Vector3.zero;

            audioObject.SetupAndPlay(this);
            source = audioObject.Source;
            return audioObject;
        }

        /// <summary>
        /// Plays on a pooled object standing at the world position.
        /// </summary>
        public AudioObject PoolPlay(Vector3 position, out AudioSource source)
        {
            var audioObject = TakeAudioObject();
            var audioTransform = audioObject.transform;
            audioTransform.SetParent(null, true);
            audioTransform.position = position;

            audioObject.SetupAndPlay(this);
            source = audioObject.Source;
            return audioObject;
        }

        /// <summary>
        /// Loads a clip and the rolled volume and pitch into the source.
        /// </summary>
        internal void ApplyTo(AudioSource source)
        {
            source.clip = _clips.Count > 0 ? _clips[Random.Range(0, _clips.Count)] : null;
            source.volume = Random.Range(_volume.x, _volume.y);
            source.pitch = Random.Range(_pitch.x, _pitch.y);
        }

        private AudioObject TakeAudioObject()
        {
            var prefab = _audioObjectPrefab != null ? _audioObjectPrefab.gameObject : DefaultAudioObject();
            return prefab.AutoPool<AudioObject>();
        }

        /// <summary>
        /// Hidden, inactive template for events without a prefab of their own.
        /// </summary>
        private static GameObject DefaultAudioObject()
        {
            if (_defaultAudioObject == null)
            {
                _defaultAudioObject = new GameObject(nameof(AudioObject));
                _defaultAudioObject.SetActive(false);
                _defaultAudioObject.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(_defaultAudioObject);

                var source = _defaultAudioObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                _defaultAudioObject.AddComponent<AudioObject>();
            }

            return _defaultAudioObject;
        }
    }
}
