/*
 * Checks the settings popup, haptics, name input, pausing on focus loss, the exit popup, and the
 * debug options that the host runs by name through host.Option, with host.Execute returning a
 * command's reply. Some options take their value from a first option, such as VibroType or
 * TimeScale, and apply it with a second, Set option. Many checks depend on whether a round is
 * running: an option must act inside a round and do nothing outside it, or the reverse. The
 * frame-rate test and the cleanup test also depend on timing, measured in waits of whole or
 * fractional seconds.
 */
using System.IO;
using System.Linq;
using GM;
using Host;
using Skins;
using TMPro;
using UI.MainMenu;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Jobs
{
    public class SettingsAndDebugTests
    {
        /// <summary>
        /// True when any TMP text named PlateName shows exactly the given name; used to find the
        /// player's name on the in-round plates.
        /// </summary>
        private static bool PlateShows(string name) =>
            Object.FindObjectsOfType<TMP_Text>().Any(t => t.name == "PlateName" && t.text == name);

        [Fact]
        public void TheSoundButtonFlipsTheStoredFlagAndPausesTheListenerAndTheVibrationButtonTurnsVibrationOff()
        {
            var host = Play.Start();
            host.Do("wait 1", "click SettingsButton");
            Assert.True(Play.Shown("SettingsPopup"));

            // Sound off must clear IsSfxOn and pause the AudioListener, and vibration off must
            // clear IsVibroOn, with both off icons shown.
            host.Do("click SoundButton", "click VibrationButton");
            Assert.False(GameData.Instance.IsSfxOn);
            Assert.True(AudioListener.pause);
            Assert.False(GameData.IsVibroOn);
            Assert.True(Play.Shown("SoundOffIcon") && Play.Shown("VibrationOffIcon"));

            // A second press on SoundButton restores the flag, the listener and the icon, and
            // SettingsButton also closes the popup.
            host.Do("click SoundButton");
            Assert.True(GameData.Instance.IsSfxOn);
            Assert.False(AudioListener.pause);
            Assert.False(Play.Shown("SoundOffIcon"));
            host.Do("click SettingsButton");
            Assert.False(Play.Shown("SettingsPopup"));
        }

        [Fact]
        public void VibrationOffAsksForNoHapticAndTheDebugVibroTypeIsTheCrashHaptic()
        {
            var host = Play.Start();
            // VibroType stores the value and SetVibroType applies it to HapticResponse. A crash
            // through CheatDeath must then send "Heavy" to Taptic.
            host.Option("VibroType HeavyImpact");
            host.Option("SetVibroType");
            Assert.Equal(VibroTypes.HeavyImpact, GameConfig.Instance.HapticResponse);
            host.StartRound();
            GameManager.Instance.Player.CheatDeath();
            Assert.Equal("Heavy", Taptic.LastFeedback);

            // Failure is expected to reach Taptic as "Warning".
            VibroWrapper.Vibrate(VibroTypes.Failure);
            Assert.Equal("Warning", Taptic.LastFeedback);
            GameData.IsVibroOn = false;
            int count = Taptic.Count;
            // With vibration off, a call for every VibroTypes value must leave Taptic.Count
            // unchanged.
            foreach (VibroTypes type in System.Enum.GetValues(typeof(VibroTypes))) VibroWrapper.Vibrate(type);
            Assert.Equal(count, Taptic.Count);
        }

        [Fact]
        public void ANameLosesDisallowedCharactersABlankOneRevertsAndTheNameIsShownOnThePlates()
        {
            var host = Play.Start();
            // From "Bob😀 Иван#<>_1漢" the emoji and 漢 are dropped, while the Cyrillic, the symbols,
            // the underscore and the digit stay, giving "Bob Иван#<>_1".
            host.Do("wait 1", "type NameField Bob😀 Иван#<>_1漢");
            Assert.Equal("Bob Иван#<>_1", GameData.PlayerName);
            Assert.Equal("Bob Иван#<>_1", Play.Text("NameText"));

            // Typing nothing leaves the stored name as it was.
            host.Do("type NameField");
            Assert.Equal("Bob Иван#<>_1", GameData.PlayerName);
            var field = GameHost.Find("NameField").GetComponent<TMP_InputField>();
            // The field is set to two spaces and onEndEdit is invoked by hand, as when an edit
            // ends. The field must then revert to the stored name.
            field.text = "  ";
            field.onEndEdit.Invoke(field.text);
            Assert.Equal("Bob Иван#<>_1", field.text);

            host.StartRound();
            Assert.True(PlateShows("Bob Иван#<>_1"));
            host.Option("TriggerTimeout");
            Assert.Equal("Bob Иван#<>_1", Play.Text("LeaderboardMyName"));
        }

        [Fact]
        public void LosingFocusInARoundPausesWithThePopupAndContinueResumesWhileOutsideARoundNothingPauses()
        {
            var host = Play.Start();
            // In the menu, focus loss must not pause: the time scale stays 1 and no popup shows.
            host.Do("wait 1", "focus off");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Play.Shown("PausePopup"));

            host.StartRound();
            host.Do("focus off");
            float left = GameManager.Instance.RoundTime;
            // Inside a round the pause must outlast the return of focus, with the time scale at 0,
            // the popup shown, the audio paused and the round timer frozen.
            host.Do("wait 1", "focus on");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Play.Shown("PausePopup"));
            Assert.True(AudioListener.pause);
            Assert.Equal(left, GameManager.Instance.RoundTime);

            host.Do("click ContinueButton", "wait 1");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Play.Shown("PausePopup") || AudioListener.pause);
            // After Continue and a 1 s wait, the timer must have dropped by more than 0.9 s.
            Assert.True(GameManager.Instance.RoundTime < left - 0.9f);

            // Pause on then off must leave the game paused, as focus loss does.
            host.Do("pause on", "pause off");
            Assert.Equal(0f, Time.timeScale);
            host.Do("click ContinueButton");
            host.Option("TriggerTimeout");
            // Once TriggerTimeout has ended the round, neither focus loss nor pause may pause the
            // game.
            host.Do("focus off", "pause on");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Play.Shown("PausePopup"));
        }

        [Fact]
        public void ContinuingAPauseWhileMutedKeepsTheSoundOff()
        {
            var host = Play.Start();
            host.Do("wait 1", "click SettingsButton", "click SoundButton");
            host.StartRound();
            host.Do("focus off", "click ContinueButton");
            Assert.Equal(1f, Time.timeScale);
            // The listener stays paused after Continue because sound was turned off in settings
            // before the round.
            Assert.True(AudioListener.pause);
        }

        [Fact]
        public void KillAllBotsAndTriggerTimeoutActOnARunningRound()
        {
            var host = Play.Start();
            host.StartRound();
            host.Option("KillAllBots");
            // Equal(!IsPlayer, IsDead) requires every bot to be dead and the player alive.
            Assert.All(Play.Machines(), m => Assert.Equal(!m.IsPlayer, m.IsDead));

            host.Option("TriggerTimeout");
            Assert.Equal("GameOver", GameHost.StateName());
            Assert.True(Play.Shown("TimeoutPopup"));
        }

        [Fact]
        public void OutsideARoundTheRoundOptionsLeaveTheNextRoundWholeAndInARoundTheUnlockOptionsDoNothing()
        {
            var host = Play.Start();
            host.Do("wait 1");
            // Run in the menu, these round options must not reach the next round: its timer must
            // be above 55 s and no machine dead.
            host.Option("TriggerTimeout");
            host.Option("KillAllBots");
            host.StartRound();
            Assert.Equal("GamePlay", GameHost.StateName());
            Assert.True(GameManager.Instance.RoundTime > 55f);
            Assert.DoesNotContain(Play.Machines(), m => m.IsDead);

            host.Option("UnlockNextLevel");
            host.Option("LevelUnlockDebug");
            // Inside a round both unlock options must leave the open level at number 1.
            Assert.Equal(1, host.World().Levels.GetLevelNumber(GameData.LastOpenLevel));
        }

        [Fact]
        public void FromTheMenuTheUnlockOptionsOpenTheNextLevelAndScrollToIt()
        {
            var host = Play.Start();
            host.Do("wait 1");
            host.Option("UnlockNextLevel");
            Assert.Equal("level2", GameData.LastOpenLevel);
            Assert.Equal(2, Object.FindObjectOfType<MainMenuLevels>().SelectedLevel);
            // LevelUnlockDebug is followed by a 4 s wait before level3 and its selection are
            // checked.
            host.Do("wait 1");
            host.Option("LevelUnlockDebug");
            host.Do("wait 4");
            Assert.Equal("level3", GameData.LastOpenLevel);
            Assert.Equal(3, Object.FindObjectOfType<MainMenuLevels>().SelectedLevel);
        }

        [Fact]
        public void TheRankOptionsMoveTheWorldRankDownToOneAndTheTimeScaleOptionsSetAndReset()
        {
            var host = Play.Start();
            int rank = GameData.LeaderboardData.Position;
            host.Option("DecreaseLeaderboardPositionByFifty");
            Assert.Equal(rank - 50, GameData.LeaderboardData.Position);
            // A drop of ten thousand must stop at rank 1 rather than go to zero or below.
            host.Option("DecreaseLeaderboardPositionByTenThousand");
            Assert.Equal(1, GameData.LeaderboardData.Position);
            var data = GameData.LeaderboardData;
            data.Position = 30;
            GameData.LeaderboardData = data;
            // From rank 30, ForceLeaderboardToFirst must set rank 1.
            host.Option("ForceLeaderboardToFirst");
            Assert.Equal(1, GameData.LeaderboardData.Position);

            // At time scale 2, a 1 s wait must move Time.time by 2, compared to two decimal
            // places.
            host.Option("TimeScale 2");
            host.Option("SetTimeScale");
            float before = Time.time;
            host.Do("wait 1");
            Assert.Equal(2f, Time.time - before, 2);
            host.Option("ResetTimeScale");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ALowFrameRateOverTheAveragingTimeLowersTheQualityForGood()
        {
            // A seed on which the player, left alone, outlives both averaging windows.
            var host = Play.Start(seed: 7);
            // Describe must report quality 1 before the round.
            Assert.Contains("quality 1", host.Describe());
            host.StartRound();
            host.Option("KillAllBots");
            // One sample a second, averaged over 20 s against the limit of 15 fps: a slow 16 fps keeps the quality.
            host.Do("fps 16", "wait 21");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            // An fps of 0 is refused with a message starting "frames per second must be above 0".
            Assert.StartsWith("frames per second must be above 0", host.Execute("fps 0"));
            // 5 fps held over 21 s must drop the quality level to 0.
            host.Do("fps 5", "wait 21");
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Contains("quality 0", host.Describe());

            // After the round the quality is back at 1, but the next round must again start at 0,
            // so the drop applies to every later round.
            host.Option("TriggerTimeout");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            host.Do("click CollectButton", "wait 3");
            host.StartRound();
            Assert.Equal(0, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void BackInTheMenuAFrameAfterTheCleanupTheUnusedPooledObjectsAreDestroyed()
        {
            var host = Play.Start();
            host.StartRound();
            // The bots are kept before the round ends so their destruction can be checked
            // afterwards.
            var bots = Play.Machines().Where(m => !m.IsPlayer).ToList();
            Assert.True(ResourcesSystem.TotalPlantCost > 0);
            host.Option("TriggerTimeout");

            host.Do("click CollectButton");
            // Straight after Collect the bots still exist. After 0.1 s they compare equal to null,
            // as Unity objects do once destroyed, and the plant cost has gone to 0.
            Assert.All(bots, b => Assert.False(b == null));
            host.Do("wait 0.1");
            Assert.All(bots, b => Assert.True(b == null));
            Assert.Equal(0, ResourcesSystem.TotalPlantCost);
            // The menu harvester's skin is in use and stays.
            Assert.NotNull(host.World().MenuHarvester.GetComponentInChildren<SkinObject>(false));
        }

        [Fact]
        public void BackInTheMenuShowsTheExitPopupExitSavesAndQuitsAndCancelHidesIt()
        {
            var save = Play.NewSavePath();
            var host = Play.Start(save);
            // The quit flag is cleared first so that only the Exit button can set it.
            Application.QuitRequested = false;
            host.Do("wait 1", "back");
            Assert.True(Play.Shown("ExitPopup"));
            host.Do("click ExitCancelButton");
            Assert.False(Play.Shown("ExitPopup"));
            Assert.False(Application.QuitRequested);

            // After the name Quinn is typed, Exit must request a quit and leave "Quinn" in the
            // save file.
            host.Do("type NameField Quinn", "back", "click ExitButton");
            Assert.True(Application.QuitRequested);
            Assert.Contains("Quinn", File.ReadAllText(save));
        }
    }
}
