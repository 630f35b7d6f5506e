/*
 * Turns hub events into pooled sound effects. It also drives the global audio state:
 * AudioObject.TimeScale stops during revive and game over, and AudioListener.pause follows both
 * mute and pause. When plants spawn, it hands out pitch offsets so that plants sharing one gather
 * sound are told apart. Other code reads those offsets through the static GetPitchAdjustmentFor.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using RuntimeSettings.SettingsTypes;
using UniRx;
using UnityEngine;
using Visibility;
using Random = UnityEngine.Random;

namespace Audio
{
    public class SoundSystem : MonoBehaviour
    {
        [SerializeField, RequireInput] private SFXSettings _sfxSettings;
        [SerializeField, Auto] private Transform _cameraTrm;

        /// <summary>
        /// Static and shared by all instances; rebuilt on each SpawnedPlants emission, so it only
        /// describes the latest spawned set.
        /// </summary>
        private static readonly Dictionary<Data.PlantData, float> PitchAdjustments =
            new Dictionary<Data.PlantData, float>();

        /// <summary>
        /// Gather sounds already assigned during the current AdjustSounds pass.
        /// </summary>
        private readonly HashSet<AudioEvent> _buffer = new HashSet<AudioEvent>();
        private readonly List<Data.PlantData> _plantRndBuffer = new List<Data.PlantData>();
        /// <summary>
        /// Pitch offsets still available for drawing without replacement; refilled from the
        /// settings when used up.
        /// </summary>
        private readonly List<float> _rndBuffer = new List<float>();

        private bool _isSfxOn;

        private void Awake()
        {
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            Data.Hub.GameStarted.Subscribe(x => { AudioObject.TimeScale = 1f; }).AddTo(this);
            Data.Hub.GameplayEntered.Subscribe(x => { AudioObject.TimeScale = 1f; }).AddTo(this);
            Data.Hub.ReviveEntered.Subscribe(x => { AudioObject.TimeScale = 0f; }).AddTo(this);
            Data.Hub.ReviveCancelled.Subscribe(x => { AudioObject.TimeScale = 1f; }).AddTo(this);
            Data.Hub.GameOver.Subscribe(x => { AudioObject.TimeScale = 0f; }).AddTo(this);

            Data.Hub.PlayBtnClick.Subscribe(x => { PlaySFX(_sfxSettings.ButtonClick, true); }).AddTo(this);

            Data.Hub.HarvesterExploded
                .Where(x => x.IsVisible())
                .Subscribe(x => { PlaySFX(_sfxSettings.HarvesterExplosion, true, x.Transform); })
                .AddTo(this);

            Data.Hub.PlantFlied
                .Subscribe(x => { PlaySFX(_sfxSettings.PlantFliedSFX, true); })
                .AddTo(this);

            Data.Hub.PlayerLevelUp
                .Where(x => x.IsPlayer)
                .Subscribe(x => { PlaySFX(_sfxSettings.PlayLevelUp, parent: x.Transform); })
                .AddTo(this);

            Data.Hub.GameOverPopupShown
                .Subscribe(x => { PlaySFX(_sfxSettings.GameOverPopup, true); })
                .AddTo(this);

            Data.Hub.LevelUnlocked
                .Subscribe(x => { PlaySFX(_sfxSettings.UnlockedLevel, true); })
                .AddTo(this);

            Data.Hub.SFXMuteStateChanged
                .Subscribe(SfxOn)
                .AddTo(this);

            Data.Hub.SpawnedPlants
                .Subscribe(AdjustSounds)
                .AddTo(this);

            Data.Hub.SheafCollected
                .Where(x => x.X1.IsPlayer)
                .Subscribe(x => { PlaySFX(_sfxSettings.SheafCollected, x.X2); })
                .AddTo(this);

            Data.Hub.HarvesterTransitionComplete
                .Subscribe(x => { PlaySFX(_sfxSettings.HarvesterFell, true); })
                .AddTo(this);

            Data.Hub.GiftOpen
                .Subscribe(x => { PlaySFX(_sfxSettings.GiftOpen, true); })
                .AddTo(this);

            Data.Hub.PauseStateChanged
                .Subscribe(isPaused =>
                {
                    // Only acts while SFX is on, so unpausing the game cannot unmute muted audio.
                    if (_isSfxOn) AudioListener.pause = isPaused;
                })
                .AddTo(this);
        }

        private void Start()
        {
            // Applies the saved mute state once at start; later changes arrive through
            // SFXMuteStateChanged.
            SfxOn(GameData.Instance.IsSfxOn);
        }

        public void SfxOn(bool isOn)
        {
            _isSfxOn = isOn;
            AudioListener.pause = !isOn;
        }

        private void PlaySFX(AudioEvent ae, bool ignoreTimeScale = false, Transform parent = null)
        {
            // A null parent falls back to the camera transform.
            if (parent == null) parent = _cameraTrm;
            var player = ae.PoolPlay(parent, out _);
            player.IgnoreTimeScale = ignoreTimeScale;
        }

        private void PlaySFX(AudioEvent ae, Vector3 pos, bool ignoreTimeScale = false)
        {
            var player = ae.PoolPlay(pos, out _);
            player.IgnoreTimeScale = ignoreTimeScale;
        }

        private void AdjustSounds(HashSet<Data.PlantData> plants)
        {
            PitchAdjustments.Clear();
            _plantRndBuffer.Clear();
            _buffer.Clear();

            _plantRndBuffer.AddRange(plants);
            // Starts each pass with the full list of offsets from the settings.
            ReRollPitchRnd();

            // Walks the plants in random order by picking and removing from a copy. The first
            // plant drawn for each gather sound gets no entry, so its offset is 0. Each later
            // plant sharing that sound draws a distinct offset until the list runs out. Example:
            // plants A, B and C share sound S, and the offsets are [0.1, 0.2]. The first plant
            // drawn gets 0, the second gets one offset, and the third gets the other. The list
            // then refills.
            for (var i = 0; i < plants.Count; i++)
            {
                var rnd = Random.Range(0, _plantRndBuffer.Count);
                var plant = _plantRndBuffer[rnd];
                _plantRndBuffer.RemoveAt(rnd);
                var ae = plant.GatherSound;
                if (_buffer.Contains(ae))
                {
                    rnd = Random.Range(0, _rndBuffer.Count);
                    PitchAdjustments[plant] = _rndBuffer[rnd];
                    _rndBuffer.RemoveAt(rnd);
                    if (_rndBuffer.Count is 0) ReRollPitchRnd();
                }

                _buffer.Add(ae);
            }
        }

        private void ReRollPitchRnd()
        {
            _rndBuffer.Clear();
            _rndBuffer.AddRange(_sfxSettings.PitchAdjustments);
        }

        /// <summary>
        /// Plants with no entry, including the first plant drawn for each sound, get 0.
        /// </summary>
        public static float GetPitchAdjustmentFor(Data.PlantData plant)
        {
            return PitchAdjustments.TryGetValue(plant, out var val) ? val : 0f;
        }
    }
}
