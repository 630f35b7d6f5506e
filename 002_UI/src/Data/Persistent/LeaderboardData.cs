using System;
using UnityEngine;

namespace Data.Persistent
{
    /// <summary>
    /// The player's world rank and score. A value type: users copy it, edit the copy and assign it
    /// back through GameData.LeaderboardData, which fires WorldLeaderboardDataChanged. Position 0
    /// means not placed yet; 1 is the top rank.
    /// </summary>
    [Serializable]
    public struct LeaderboardData
    {
        [SerializeField] private int _position;
        [SerializeField] private int _score;

        public int Position
        {
            get => _position;
            set => _position = value;
        }

        public int Score
        {
            get => _score;
            set => _score = value;
        }

        /// <summary>
        /// A lower number is a better rank, so a position lower than the current one, or a first
        /// placement, is a new record.
        /// </summary>
        public void SetNewPosition(int position, out bool isNewRecord)
        {
            isNewRecord = _position == 0 || position < _position;
            _position = position;
        }

        public void TestSetPosition(int position)
        {
            _position = position;
        }
    }
}
