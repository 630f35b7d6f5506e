/*
 * Game settings asset that inherits the id-based local settings lookup and adds a leaderboard
 * settings reference marked RequireInput and exposed read-only.
 */
using Data.WorldLeaderboard;
using EditorExtensions.Attributes;
using RuntimeSettings.RemoteAdapter;
using UnityEngine;

namespace RuntimeSettings.SettingsTypes
{
    [CreateAssetMenu(fileName = "gameSettings_", menuName = "Runtime Settings/Game Settings")]
    public class GameSettings : SettingsRemoteAdapter
    {
        [SerializeField] [RequireInput] private LeaderboardSettings _leaderboardSettings;

        public LeaderboardSettings LeaderboardSettings => _leaderboardSettings;
    }
}
