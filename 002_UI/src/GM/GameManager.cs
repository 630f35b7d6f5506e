/*
 * Drives one round through a MonsterLove state machine: MainMenu, then GamePrepare, GamePlay,
 * Revive and GameOver. The library calls the State_Enter, State_Update and State_Exit methods
 * below by name. Hub signals carry each transition to other systems, and StateChanged relays every
 * change with its previous state. Along the way it counts down the round timer and tallies plants
 * gathered per registered harvester. It also samples FPS during play to drop the quality level
 * once, and saves game data at most once per frame when the app loses focus or pauses.
 */
using System;
using System.Collections.Generic;
using Core;
using Data;
using Harvesters;
using HarvestResources;
using MonsterLove.StateMachine;
using SignalsFramework;
using UniRx;
using UnityEngine;
using UI.InGame;


namespace GM
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Only the first GameManager to run Awake becomes Instance; later ones leave it unchanged.
        /// </summary>
        public static GameManager Instance { get; private set; }
        public IObservable<StateChange> StateChanged => _changeStateSubj;

        public float RoundTime => _timer;
        /// <summary>
        /// Returns 0 until an instance exists. The settings are filled in when
        /// Hub.SetupLevelSettings fires.
        /// </summary>
        public static int LevelsCount => Instance != null ? Instance._levelsSettings.LevelsCount : 0;
        
        public struct StateChange
        {
            public GameState newGameState;
            public GameState lastGameState;
        }

        [SerializeField] private HarvesterMachine playerMachine;
        [SerializeField] private float bonusPlantTimeout = 5.0f;
        [SerializeField] private GameObject _ingameLight;
        [SerializeField] private GameObject _uiLight;
        [SerializeField] private float _minimumTimerAfterRevive = 10;

        /// <summary>
        /// Per harvester, counts how many times each PlantData was gathered. Keys come from
        /// RegisterHarvester, and the whole map is cleared on GamePrepare entry.
        /// </summary>
        private readonly Dictionary<HarvesterMachine, Dictionary<PlantData, int>> _gatheredResources = new Dictionary<HarvesterMachine, Dictionary<PlantData, int>>();

        private bool _isBonusPlantTimeoutEnd;
        private IDisposable _reviveTimeout;
        private readonly Subject<StateChange> _changeStateSubj = new Subject<StateChange>();
        private StateMachine<GameState> _fsm;
        private float _timer;
        private bool _isCheckFPSLimit, _isShadowsOff;
        /// <summary>
        /// Length in seconds of each FPS averaging window; fpsLimit is the average below which
        /// quality is lowered.
        /// </summary>
        public float averageFpsTime = 20;
        public float fpsLimit = 15;
        private const float FPSIntervalTime = 1;
        private float _lastAverageFps;
        readonly List<float> _fpsIntervalsList = new List<float>();
        private float _fpsAverageTimeCounter;
        private float _fpsIntervalTimeCounter;
        public HarvesterMachine Player => playerMachine;

        public bool IsBonusPlantTimeoutEnd => _isBonusPlantTimeoutEnd;

        /// <summary>
        /// Stops a focus loss and a pause in the same frame from saving twice. Both EveryUpdate and
        /// LateUpdate clear it.
        /// </summary>
        bool _savedThisFrame;
        private LevelsSettings _levelsSettings;

        public static bool MatchRunning { get; protected set; }

        private GameOverReason _gameOverReason;

        private void Awake()
        {
            Debug.unityLogger.logEnabled = false;

            Hub.SetupLevelSettings.Subscribe(x => _levelsSettings = x).AddTo(this);

            if (Instance == null)
                Instance = this;

            // Initialize binds the methods of this object named after GameState values, such as
            // GamePlay_Enter and GamePlay_Update.
            _fsm = StateMachine<GameState>.Initialize(this);
            _fsm.Changed += Fsm_Changed;

            Hub.ResourceGathered.Subscribe(x => OnResourceGathered(x.X1, x.X2)).AddTo(this);

            Observable.EveryUpdate().Subscribe(x => _savedThisFrame = false).AddTo(this);
            Observable.EveryApplicationFocus().Subscribe(isFocused =>
            {
                if (!isFocused && !_savedThisFrame)
                {
                    GameData.Instance.Save();
                    _savedThisFrame = true;
                }
            }).AddTo(this);

            Observable.EveryApplicationPause().Subscribe(isPaused =>
            {
                if (isPaused && !_savedThisFrame)
                {
                    GameData.Instance.Save();
                    _savedThisFrame = true;
                }
            }).AddTo(this);

            Hub.HarvesterExploded.Subscribe(TestPlayerGameOver).AddTo(this);
        }

        private void Start()
        {
            Application.targetFrameRate = 60;
            // vSync is switched off so the 60 fps target set above takes effect.
            QualitySettings.vSyncCount = 0;
            Input.multiTouchEnabled = false;

            ShowMainMenu();

            StartBonusPlantTimeout();
        }

        private void LateUpdate()
        {
            _savedThisFrame = false;

            if (!_isCheckFPSLimit)
                return;

            var deltaTime = Time.deltaTime;
            _fpsAverageTimeCounter += deltaTime;
            _fpsIntervalTimeCounter += deltaTime;

            // Once per second, records the instantaneous rate of the current frame; a 0.05 s frame
            // gives 20. After averageFpsTime (20 s) about 20 samples are averaged. If the average
            // is below fpsLimit (15), quality drops to level 0 and checking stops.
            if (_fpsIntervalTimeCounter >= FPSIntervalTime)
            {
                _fpsIntervalsList.Add(1 / deltaTime);
                _fpsIntervalTimeCounter = 0;
            }

            if (_fpsAverageTimeCounter >= averageFpsTime)
            {
                float sum = 0;
                foreach (float fpsCount in _fpsIntervalsList)
                {
                    sum += fpsCount;
                }

                _lastAverageFps = sum / _fpsIntervalsList.Count;
                _fpsIntervalsList.Clear();
                _fpsAverageTimeCounter = 0;

                if (_lastAverageFps < fpsLimit)
                {
                    // Passing false also sets _isShadowsOff, so later calls to
                    // ChangeStateCheckFpsLimit keep checking disabled.
                    SetupLowQuality(false);
                    ChangeStateCheckFpsLimit(false);
                }
            }
        }

        public void StartGame()
        {
            // Entering GamePrepare runs GamePrepare_Enter, which schedules RunGame after 0.5 s.
            _fsm.ChangeState(GameState.GamePrepare);

            _uiLight.SetActive(false);
            _ingameLight.SetActive(true);
        }

        protected void RunGame()
        {
            _fsm.ChangeState(GameState.GamePlay);

            Hub.GameStarted.Fire();
        }

        public void ShowMainMenu()
        {
            _fsm.ChangeState(GameState.MainMenu);

            _ingameLight.SetActive(false);
            _uiLight.SetActive(true);

            IngameManager.Instance.RemoveField();
        }

        /// <summary>
        /// A player can be revived only once. The timer is raised to at least
        /// _minimumTimerAfterRevive: 3 s left becomes 10, while 25 stays 25. A player who was
        /// already revived goes straight to game over.
        /// </summary>
        public void RevivePlayer()
        {
            StopReviveTimer();

            if (!Player.WasRevivedPreviously)
            {
                _timer = _timer < _minimumTimerAfterRevive ? _minimumTimerAfterRevive : _timer;
                Player.Revive();
                Hub.PlayerRevived.Fire();
                _fsm.ChangeState(GameState.GamePlay);
            }
            else
                GameOverByCollision();
        }

        public void StopReviveTimer()
        {
            // Disposing the timer subscription stops it from calling CancelRevive later.
            _reviveTimeout?.Dispose();
        }

        public void CancelRevive()
        {
            // The revive screen's countdown and the revive timeout can both cancel; only the first counts.
            if (_fsm.State != GameState.Revive) return;
            StopReviveTimer();

            playerMachine.ExplodeCarts();
            GameOverByCollision();

            Hub.ReviveCancelled.Fire();
        }

        public void StartBonusPlantTimeout()
        {
            _isBonusPlantTimeoutEnd = false;
            Invoke(nameof(OnEndBonusPlantTimeout), bonusPlantTimeout);
        }

        /// <summary>
        /// Once shadows are off, checking stays disabled whatever isOn is. Otherwise the counters
        /// are reset so a fresh window starts from zero.
        /// </summary>
        public void ChangeStateCheckFpsLimit(bool isOn)
        {
            if (_isShadowsOff)
                _isCheckFPSLimit = false;
            else
            {
                _fpsIntervalTimeCounter = 0;
                _fpsIntervalsList.Clear();
                _fpsAverageTimeCounter = 0;
                _isCheckFPSLimit = isOn;
            }
        }

        /// <summary>
        /// Quality level 1 is used with shadows and 0 without. vSyncCount is zeroed again because
        /// each quality level carries its own vSync setting.
        /// </summary>
        public void SetupLowQuality(bool isShadowOn)
        {
            if (isShadowOn)
                QualitySettings.SetQualityLevel(1, true);
            else
            {
                QualitySettings.SetQualityLevel(0, true);
                _isShadowsOff = true;
            }

            QualitySettings.vSyncCount = 0;
        }

        #region STATE_CALLBACKS

        private void Fsm_Changed(GameState newState)
        {
            var arg = new StateChange
            {
                newGameState = newState, 
                lastGameState = _fsm.LastState
            };

            _changeStateSubj.OnNext(arg);
        }

        private void MainMenu_Enter()
        {
            playerMachine.Position = new Vector3(0, 100, 0);

            // Every menu entry fires Cleanup, which triggers CleanupSystem, resets
            // ResourcesSystem's cost total and clears the HarvesterObjSystem registry.
            Hub.Cleanup.Fire();
        }

        private void GamePrepare_Enter()
        {
            ResetData();

            _timer = GameConfig.Instance.RoundTime;
            
            // Clearing also drops every RegisterHarvester entry, so harvesters must register again
            // before their first gather this round.
            _gatheredResources.Clear();
            
            
            Hub.GamePrepareEntered.Fire();
            
            Invoke(nameof(RunGame), 0.5f); // prepare delay
        }

        private void GamePlay_Enter()
        {
            MatchRunning = true;

            // If quality was already lowered, level 0 is reapplied; otherwise FPS monitoring
            // starts for this play session.
            if (_isShadowsOff)
                SetupLowQuality(false);
            else
                ChangeStateCheckFpsLimit(true);

            Hub.GameplayEntered.Fire(_fsm.State);
        }

        private void GamePlay_Exit()
        {
            MatchRunning = false;

            Hub.GameplayExited.Fire();
        }

        /// <summary>
        /// Only the player's explosion counts. Setting MatchRunning false freezes the timer in
        /// GamePlay_Update. A revive is offered only if the player was never revived and more than
        /// the delay remains. With a delay of 2 and 1.5 s left, game over follows after 2 s
        /// instead.
        /// </summary>
        private void TestPlayerGameOver(HarvesterMachine hv)
        {
            if (hv != playerMachine)
                return;

            MatchRunning = false;

            VibroWrapper.Vibrate(GameConfig.Instance.HapticResponse);

            var delay = GameConfig.Instance.DeathSettings.ShowReviveScreenAfter;
            if (hv.WasRevivedPreviously || _timer <= delay)
            {
                Invoke(nameof(GameOverByCollision), delay);
                return;
            }
            
            Invoke(nameof(SwitchToRevive), GameConfig.Instance.DeathSettings.ShowReviveScreenAfter);
            Hub.StopAllMachines.Fire();
        }

        private void SwitchToRevive()
        {
            _fsm.ChangeState(GameState.Revive);
        }

        private void GameOverByCollision()
        {
            _gameOverReason = GameOverReason.Collision;
            MatchRunning = false;
            _fsm.ChangeState(GameState.GameOver);
        }

        private void GameOverByTimeout()
        {
            _gameOverReason = GameOverReason.Timeout;
            MatchRunning = false;
            _timer = 0;
            _fsm.ChangeState(GameState.GameOver);
        }

        /// <summary>
        /// Runs every frame in GamePlay. ForceTimeout zeroes _timer, so the next frame here ends
        /// the round by timeout.
        /// </summary>
        private void GamePlay_Update()
        {
            if (!MatchRunning)
                return;

            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                GameOverByTimeout();
            }
        }

        /// <summary>
        /// Quality returns to level 1, but _isShadowsOff stays set. toStore is null if the player
        /// never registered, and that null is passed to both SetLevelResult and
        /// CollectedPlantsFinalized.
        /// </summary>
        private void GameOver_Enter()
        {
            ChangeStateCheckFpsLimit(false);

            SetupLowQuality(true);
            
            Dictionary<PlantData, int> toStore = null;
            
            if (_gatheredResources.ContainsKey(playerMachine))
                toStore = _gatheredResources[playerMachine];
            
            IngameManager.Instance.SetLevelResult((float)Player.HarvestedAmount, toStore);

            Hub.CollectedPlantsFinalized.Fire(toStore);
            Hub.GameOver.Fire(new GameOverData { Reason = _gameOverReason});
        }

        private void GameOver_Exit()
        {
            ResetData();
        }

        private void Revive_Enter()
        {
            Hub.ReviveEntered.Fire();
            // After ReviveTimeout seconds without a revive, CancelRevive ends the game.
            // RevivePlayer disposes this timer first.
            _reviveTimeout = Observable.Timer(TimeSpan.FromSeconds(GameConfig.Instance.Global.ReviveTimeout))
                .Subscribe(x => CancelRevive()).AddTo(this);
        }

        #endregion

        /// <summary>
        /// Runs on both GamePrepare entry and GameOver exit.
        /// </summary>
        protected void ResetData()
        {
            SheafManager.Instance.Reset();

            Hub.ResetGameplayData.Fire();

            OSDManager.Clear();
        }

        /// <summary>
        /// The harvester must already be registered through RegisterHarvester, since the indexer
        /// lookup has no fallback. Each call adds one to the count for its plant type.
        /// </summary>
        protected void OnResourceGathered(HarvesterMachine player, HarvestResource resource)
        {
            var resType = resource.PlantData;

            var dict = _gatheredResources[player];
            
            if (!dict.ContainsKey(resType))
                dict[resType] = 0;

            dict[resType] += 1;
        }

        public void OnEndBonusPlantTimeout()
        {
            _isBonusPlantTimeoutEnd = true;
        }

        public void ForceTimeout()
        {
            _timer = 0;
        }

        public void RegisterHarvester(HarvesterMachine harvester)
        {
            if (!_gatheredResources.ContainsKey(harvester))
                _gatheredResources[harvester] = new Dictionary<PlantData, int>();
        }
    }
}
