/*
 * Holds the running level. It receives level settings through the Hub signal, builds a PlayField
 * from a level prefab under playFieldRoot, and stores the score and plants passed to
 * SetLevelResult. When GameManager enters GamePrepare, it clears the last result and rebuilds the
 * level for CurrentLevelId. Entering GamePlay hides the loading screen.
 */
using System.Collections.Generic;
using Data;
using Data.Levels;
using GM;
using UI;
using UnityEngine;
using UniRx;

namespace Core
{
    public class IngameManager : MonoBehaviour
    {
        public static IngameManager Instance { get; private set; }

        [SerializeField] private Transform playFieldRoot;

        /// <summary>
        /// -1 marks that no result has been set for the current run; OnGamePlayStart resets it to
        /// this value.
        /// </summary>
        private float _earnedScore = -1f;
        private PlayField _playField;
        private Dictionary<PlantData, int> _earnedPlants;
        private LevelsSettings _levelsSettings;

        #region Props

        public PlayField PlayField => _playField;

        public string CurrentLevelId { get; set; }

        public float EarnedScore => _earnedScore;

        public Dictionary<PlantData, int> EarnedPlants => _earnedPlants;

        #endregion

        private void Awake()
        {
            Hub.SetupLevelSettings.Subscribe(x => { _levelsSettings = x; }).AddTo(this);

            // The first instance stays the singleton. Later instances keep their own subscriptions
            // but cannot be reached through Instance.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void Start()
        {
            var gm = GameManager.Instance;
            if (gm == null)
            {
                return;
            }

            gm.StateChanged.Subscribe(a =>
            {
                switch (a.newGameState)
                {
                    case GameState.GamePrepare:
                        if (a.newGameState == GameState.GamePrepare)
                        {
                            OnGamePlayStart();
                        }

                        break;
                    case GameState.GamePlay:
                        UIManager.HideLoadingScreen();
                        break;
                }
            }).AddTo(this);
        }

        public void SetLevelResult(float earnedScore, Dictionary<PlantData, int> earnedPlants)
        {
            _earnedScore = earnedScore;
            _earnedPlants = earnedPlants;
        }

        public void CreateLevel(string levelId)
        {
            // Needs the level settings from the Hub signal first; without them the lookup is made
            // on null and throws. Unlike the index overload, this one does not remove the current
            // field.
            var levelData = _levelsSettings.GetLevelData(levelId);
            CreateLevel(levelData);
        }

        public void CreateLevel(int levelIndex)
        {
            RemoveField();
            var levelData = _levelsSettings.GetLevelDataAt(levelIndex);
            CreateLevel(levelData);
        }

        private void CreateLevel(LevelData levelData)
        {
            // Set before GenerateField, because PlayField looks the level up again through
            // IngameManager.Instance.CurrentLevelId.
            CurrentLevelId = levelData.LevelId;
            var pf = Instantiate(levelData.levelWorldPrefab, playFieldRoot, false);
            // A prefab without a PlayField stays instantiated but is not tracked, so RemoveField
            // will not destroy it.
            if (!pf.TryGetComponent(out PlayField pFieldComp))
            {
                return;
            }

            pFieldComp.transform.localScale = Vector3.one;
            _playField = pFieldComp;
            _playField.GenerateField(_levelsSettings);
        }

        public void RemoveField()
        {
            if (_playField == null)
            {
                return;
            }

            Destroy(_playField.gameObject);
            _playField = null;
        }

        private void OnGamePlayStart()
        {
            _earnedScore = -1f;
            _earnedPlants = null;
            CreateLevel(CurrentLevelId);
        }
    }
}
