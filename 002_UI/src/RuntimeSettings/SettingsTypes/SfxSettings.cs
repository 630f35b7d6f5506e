/*
 * Sound effects asset that exposes one audio event per game moment through read-only properties,
 * along with a list of pitch offsets. Every audio event field carries the RequireInput mark; the
 * pitch array is the only field without it. The asset holds references and defaults only and
 * performs no playback itself.
 */
using Audio;
using EditorExtensions.Attributes;
using UnityEngine;

namespace RuntimeSettings.SettingsTypes
{
    [CreateAssetMenu(fileName = "sfxSettings_", menuName = "Runtime Settings/SFX Settings")]
    public class SFXSettings : ScriptableObject
    {
        [SerializeField] [RequireInput] private AudioEvent _buttonClick;
        [SerializeField] [RequireInput] private AudioEvent _harvesterExplosion;
        [SerializeField] [RequireInput] private AudioEvent _plantFliedSFX;
        [SerializeField] [RequireInput] private AudioEvent _playLevelUp;
        [SerializeField] [RequireInput] private AudioEvent _gameOverPopup;
        [SerializeField] [RequireInput] private AudioEvent _unlockedLevel;
        [SerializeField] [RequireInput] private AudioEvent _sheafCollected;
        /// <summary>
        /// The default offsets run from -0.2 to 0.2 in steps of 0.1. The array is returned
        /// directly, so callers that change its elements change the asset's data.
        /// </summary>
        [Space] [SerializeField] private float[] _pitchAdjustments = {-0.2f, -0.1f, 0f, 0.1f, 0.2f};
        [SerializeField] [RequireInput] private AudioEvent _harvesterFell;
        [SerializeField,RequireInput] private AudioEvent _giftOpen;

        public AudioEvent ButtonClick => _buttonClick;
        public AudioEvent PlantFliedSFX => _plantFliedSFX;
        public AudioEvent HarvesterExplosion => _harvesterExplosion;
        public AudioEvent PlayLevelUp => _playLevelUp;
        public AudioEvent GameOverPopup => _gameOverPopup;
        public AudioEvent UnlockedLevel => _unlockedLevel;
        public AudioEvent SheafCollected => _sheafCollected;
        public float[] PitchAdjustments => _pitchAdjustments;
        public AudioEvent HarvesterFell => _harvesterFell;
        public AudioEvent GiftOpen => _giftOpen;
    }
}
