/*
 * A single shared options object for the debug panel. Value properties are paired with action
 * methods that apply them. VibroType goes to GameConfig through SetVibroType, and TimeScale goes
 * to Time.timeScale through SetTimeScale. Other actions reach into game singletons to kill bots,
 * force a timeout, unlock levels from the main menu, or change the leaderboard position in
 * GameData. Category strings group the members, and the nested attribute classes carry range,
 * step, sort and display-name metadata.
 */
using System;
using System.ComponentModel;
using Harvesters;
using UnityEngine;

public class SROptions
{
    /// <summary>
    /// Created when the type initializes, so every caller shares this one object.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    /// <summary>
    /// Get the single-instance
    /// </summary>
    public static SROptions Current
    {
        get { return _current; }
    }

    public event SROptionsPropertyChanged PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        // Without subscribers the call does nothing.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }

    #region Options

    public const string CONFIG_CATEGORY_KEY = "GameSettings";
    
    public const string VIBRO_CATEGORY_KEY = "GameSettings.Vibro";

    /// <summary>
    /// Setting VibroType alone changes nothing in the config until SetVibroType copies it over.
    /// </summary>
    [Category(VIBRO_CATEGORY_KEY)]
    public VibroTypes VibroType { get; set; }
    
    [Category(VIBRO_CATEGORY_KEY)]
    public void SetVibroType()
    {
        GameConfig.Instance.SetVibroType(VibroType);
    }

    

    public const string CATEGORY_GAMEPLAY = "Gameplay";
    public const string CATEGORY_GAMEPLAY_TIME = "Gameplay. Time";
    public const string CATEGORY_GAMEPLAY_SPAWN = "Gameplay. Spawn";

    /// <summary>
    /// TimeScale is limited to 0–3 in steps of 0.1. It starts at 0, so SetTimeScale before any edit
    /// sets Time.timeScale to 0.
    /// </summary>
    [Category(CATEGORY_GAMEPLAY_TIME)]
    [Increment(0.1f)]
    [NumberRange(0,3)]
    public float TimeScale { get; set; }

    [Category(CATEGORY_GAMEPLAY_TIME)]
    public void ResetTimeScale()
    {
        // A time scale of 1 is normal speed.
        Time.timeScale = 1;
    }
    
    [Category(CATEGORY_GAMEPLAY_TIME)]
    public void SetTimeScale()
    {
        Time.timeScale = TimeScale;
    }

    [Category(CATEGORY_GAMEPLAY_SPAWN)]
    public int SheafAmount { get; set; }
    
    [Category(CATEGORY_GAMEPLAY)]
    public void KillAllBots() {
        // FindObjectsOfType returns only active objects, and the IsPlayer filter spares the
        // player's machine.
        var bots = UnityEngine.Object.FindObjectsOfType<HarvesterMachine>();
        foreach (var bot in bots) {
            if (!bot.IsPlayer)
                bot.CheatDeath();
        }
    }
    
    [Category(CATEGORY_GAMEPLAY)]
    public void TriggerTimeout()
    {
        GM.GameManager.Instance.ForceTimeout();
    }


    public const string CATEGORY_PROGRESS = "Progress";
    
    [Category(CATEGORY_PROGRESS)]
    public void UnlockNextLevel() {
        var topScreen = UI.UIManager.Instance.TopScreen;
        // The action works only when the top screen is the main menu. Otherwise it does nothing.
        if (topScreen != null && topScreen.ScreenType == EScreenType.MainMenuScreen) {
            // The as-cast also guards against a screen that reports the main-menu type but is not
            // MainMenuUI.
            var mainMenu = topScreen as UI.MainMenu.MainMenuUI;
            if (mainMenu != null) {
                mainMenu.DebugUnlockNextLevel();
            }
        }
    }

    [Category(CATEGORY_PROGRESS)]
    public void LevelUnlockDebug() {
        var topScreen = UI.UIManager.Instance.TopScreen;
        if (topScreen != null && topScreen.ScreenType == EScreenType.MainMenuScreen) {
            var mainMenu = topScreen as UI.MainMenu.MainMenuUI;
            if (mainMenu != null) {
                mainMenu.TestUnlockNextLevel();
            }
        }
    }

    [Category(CATEGORY_PROGRESS)]
    public void LevelUnlockRandomDebug() {
        var topScreen = UI.UIManager.Instance.TopScreen;
        if (topScreen != null && topScreen.ScreenType == EScreenType.MainMenuScreen) {
            var mainMenu = topScreen as UI.MainMenu.MainMenuUI;
            if (mainMenu != null) {
                mainMenu.TestUnlockNextLevelWithRandom();
            }
        }
    }

    public const string CATEGORY_LEADERBOARD = "Leaderboard";

    [Category(CATEGORY_LEADERBOARD)]
    public void ForceLeaderboardToFirst() {
        var leaderboardData = GameData.LeaderboardData;
        leaderboardData.Position = 1;
        // Writing the data back through the setter fires GameData's leaderboard change event.
        GameData.LeaderboardData = leaderboardData;
    }

    [Category(CATEGORY_LEADERBOARD)]
    public void DecreaseLeaderboardPositionByFifty() {
        DecreaseLeaderboardPositionBy(50);
    }
    
    [Category(CATEGORY_LEADERBOARD)]
    public void DecreaseLeaderboardPositionByThousand() {
        DecreaseLeaderboardPositionBy(1000);
    }
    
    [Category(CATEGORY_LEADERBOARD)]
    public void DecreaseLeaderboardPositionByFThousand() {
        // This decreases the position by 5000.
        DecreaseLeaderboardPositionBy(5000);
    }
    
    [Category(CATEGORY_LEADERBOARD)]
    public void DecreaseLeaderboardPositionByTenThousand() {
        DecreaseLeaderboardPositionBy(10000);
    }

    /// <summary>
    /// A lower number means closer to first place. The result is clamped at 1, so 30 − 50 = −20
    /// becomes 1.
    /// </summary>
    private void DecreaseLeaderboardPositionBy(int value) {
        var leaderboardData = GameData.LeaderboardData;
        leaderboardData.Position -= value;
        if (leaderboardData.Position < 1)
            leaderboardData.Position = 1;
        GameData.LeaderboardData = leaderboardData;
        
        Debug.Log($"Decreased leaderboard position to {leaderboardData.Position}");
    }
    #endregion

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        /// <summary>
        /// Min and Max are stored as doubles even when the property is a float.
        /// </summary>
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
    
}
