namespace UI.Leaderboard
{
    /// <summary>
    /// What one leaderboard row shows. A value type: LeaderboardPanel copies an entry out of its
    /// list, edits it and writes it back.
    /// </summary>
    public struct LeaderboardDisplayData
    {
        public int Position;
        public string Name;
        public int Score;
        public bool ShowScore;
        public float CanvasAlpha;
    }
}
