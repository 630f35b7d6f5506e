using System;

namespace Data.WorldLeaderboard
{
    /// <summary>
    /// Score bracket [MinScore, MaxScore) that places a returning player at PositionResult, moved
    /// by a random offset up to PositionRng.
    /// </summary>
    [Serializable]
    public class LeaderboardVersionData
    {
        public int MinScore;
        public int MaxScore;
        public int PositionResult;
        public int PositionRng;
    }
}
