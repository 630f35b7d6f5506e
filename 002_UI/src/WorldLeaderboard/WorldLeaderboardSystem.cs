/*
 * Keeps the player's saved world leaderboard position and score. When level settings arrive, a
 * starting position is built once, seeded from progress saved by an earlier version if there is
 * any. Each time collected plants are finalized, their counts raise the score and move the
 * position towards 1. Each step copies GameData.LeaderboardData, changes the copy by ref and
 * writes it back.
 */
using System.Collections.Generic;
using Data;
using Data.Levels;
using Data.Persistent;
using Data.WorldLeaderboard;
using UnityEngine;
using UniRx;

namespace WorldLeaderboard
{
    public class WorldLeaderboardSystem : MonoBehaviour
    {
        private LevelsSettings _levelsSettings;
        private LeaderboardSettings _leaderboardSettings;

        private void Awake()
        {
            Hub.SetupLevelSettings.Subscribe(x =>
            {
                _leaderboardSettings = RuntimeSettings.Settings.GameSettings.LeaderboardSettings;
                _levelsSettings = x;
                InitializeValues();
                
            }).AddTo(this);
            
            // This handler uses _leaderboardSettings, which is set only in the level settings
            // handler above.
            Hub.CollectedPlantsFinalized.Subscribe(ProcessProgression).AddTo(this);
        }

        private void InitializeValues()
        {
            LeaderboardData stats = GameData.LeaderboardData;

            //Already set up
            if (stats.Position != 0) return;

            SetupVersioningData(ref stats);
            GameData.LeaderboardData = stats;
        }


        private void ProcessProgression(Dictionary<PlantData, int> collectedPlants)
        {
            LeaderboardData stats = GameData.LeaderboardData;

            int collectedSheaves = 0;

            // Score counts every collected unit across all plant types; for example, 3 of one
            // plant and 2 of another give 5.
            foreach (KeyValuePair<PlantData, int> plant in collectedPlants)
            {
                collectedSheaves += plant.Value;
            }

            PerformProgression(ref stats, collectedSheaves, _leaderboardSettings);

            GameData.LeaderboardData = stats;
        }

        private void SetupVersioningData(ref Data.Persistent.LeaderboardData data)
        {
            // A non-empty last open level is taken as a sign of progress from an earlier version.
            bool includePrevVersion = !string.IsNullOrEmpty(GameData.LastOpenLevel);

            int lastUnlockedLevel = _levelsSettings.GetLevelNumber(GameData.LastOpenLevel);

            int extraSheaves = 0;

            foreach (PlantMetaData plant in GameData.HarvestedPlants)
            {
                extraSheaves += plant.count;
            }

            SetupVersioningData(ref data, includePrevVersion, _leaderboardSettings, _levelsSettings, lastUnlockedLevel, extraSheaves);
        }

        public static void SetupVersioningData(ref LeaderboardData data, bool includePrevVersion, LeaderboardSettings settings, LevelsSettings levelSettings, int lastUnlockedLevel, int extraScore)
        {
            // With no earlier progress, the score starts at 0 and the position is the one the
            // settings give for a score of 0.
            if (!includePrevVersion)
            {
                var inactiveVersionData = settings.GetVersionDataForScore(0);
                
                data.Position = inactiveVersionData.PositionResult;
                data.Score = 0;
                
                return;
            }
            
            List<LevelData> levels = levelSettings.Levels;
                        
            int prevVersionScore = extraScore;

            // Sums unlock plant counts for the first lastUnlockedLevel levels, capped at the list
            // length; for example, 3 sums levels 0, 1 and 2.
            for (int levelNo = 0; levelNo < lastUnlockedLevel && levelNo < levels.Count; levelNo++)
            {
                foreach (var plant in levels[levelNo].unlockPlants)
                {
                    prevVersionScore += plant.count;
                }
            }

            // Integer Random.Range excludes its upper bound, so this adds between 0 and
            // PreviousVersionRndScore minus 1.
            prevVersionScore += Random.Range(0, settings.PreviousVersionRndScore);

            data.Score = prevVersionScore;
            
            var versionData = settings.GetVersionDataForScore(prevVersionScore);

            // A negative PositionRng of -5 shifts the position by -5 to -1, a positive one of 5
            // shifts it by 0 to 4, and 0 leaves it unchanged.
            int rnd = versionData.PositionRng;
            
            if (rnd < 0)
            {
                data.Position = versionData.PositionResult + Random.Range(rnd, 0);
            }
            else if (rnd == 0)
            {
                data.Position = versionData.PositionResult;
            }
            else
            {
                data.Position = versionData.PositionResult + Random.Range(0, rnd);
            }
        }

        public static void PerformProgression(ref LeaderboardData data, int collectedSheaves, LeaderboardSettings settings)
        {         
            var info = settings.GetProgressionForPosition(data.Position);
            
            int rnd = Random.Range(info.StepMin, info.StepMax);

            // InverseLerp clamps to 0..1, so sheaves beyond MaxSheaves add nothing, and a
            // MaxSheaves of 0 gives 0.
            float fraction = Mathf.InverseLerp(0, info.MaxSheaves, collectedSheaves);

            // For example, a step of 10 with 25 of 50 sheaves moves 5 places; rounding up means
            // any nonzero share of a positive step moves at least one place.
            data.Position -= Mathf.CeilToInt(rnd * fraction);
            data.Score += collectedSheaves;

            if (data.Position < 1)
            {
                data.Position = 1;
            }
        }
    }
}
