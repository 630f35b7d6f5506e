using System;

namespace Data.WorldLeaderboard
{
    /// <summary>
    /// Position bracket [PositionMin, PositionMax) with the random climb per round; the full step
    /// needs MaxSheaves collected sheaves.
    /// </summary>
    [Serializable]
    public class LeaderboardProgressionData
    {
        public int PositionMin;
        public int PositionMax;
        public int StepMin;
        public int StepMax;
        public int MaxSheaves;
    }
}
