/*
 * Asset holding leaderboard score bands, position-based progression bands and a random-score
 * setting. Both lookups scan their list in order and return the first band whose half-open range
 * [min, max) contains the value. If no band matches, they log a warning and fall back to the first
 * entry.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using UnityEngine;
using Utility;

namespace Data.WorldLeaderboard
{
    [CreateAssetMenu(fileName = "lbDat_", menuName = "W Leaderboard/Leaderboard Settings", order = 0)]
    public class LeaderboardSettings : ScriptableObject
    {
        [SerializeField, FoldOutStart("Versioning", 5)]
        private int _previousVersionRndScore = 100;
        [SerializeField, FoldOutEnd]
        private List<LeaderboardVersionData> _previousUsersData = new List<LeaderboardVersionData>();
        [SerializeField, FoldOutStart("Progression", 5), FoldOutEnd]
        private List<LeaderboardProgressionData> _ratingProgression = new List<LeaderboardProgressionData>();
        
        public int PreviousVersionRndScore => _previousVersionRndScore;
        public List<LeaderboardVersionData> PreviousUsersData => _previousUsersData;

        public LeaderboardVersionData GetVersionDataForScore(int totalScore)
        {
            foreach (var vData in _previousUsersData)
            {
                // The lower bound is inclusive and the upper exclusive: with bands 0-100 and
                // 100-500, a score of 100 matches the second band. Overlapping bands resolve to
                // the earlier entry.
                if (totalScore >= vData.MinScore && totalScore < vData.MaxScore)
                    return vData;
            }
            
            Debug.LogWarning($"{this.ScriptableObjectName()} Unable to find version data for score {totalScore}. " +
                             $"Make sure to include correct ranges", this);
            // A score outside every band, such as 600 in the example above, logs a warning and
            // gets the first band. An empty list throws on this index.
            return _previousUsersData[0];
        }

        public LeaderboardProgressionData GetProgressionForPosition(int position)
        {
            foreach (var posData in _ratingProgression)
            {
                // The same half-open rule applies to positions: with bands 1-10 and 10-50,
                // position 10 lands in the second band.
                if (position >= posData.PositionMin && position < posData.PositionMax)
                    return posData;
            }
            
            Debug.LogWarning($"{this.ScriptableObjectName()} Unable to find progression data for position {position}. " +
                             $"Make sure to include correct ranges", this);
            // An empty progression list throws on this index.
            return _ratingProgression[0];
        }
    }
}
