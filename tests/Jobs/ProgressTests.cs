/*
 * Drives the game through a test host to check level progression and how it is saved. A collected
 * round either opens the next level, with its skin group and boost, or adds to the harvested
 * counts. Progress written on focus loss or pause is read back by a later launch on the same save
 * path, and an old save that numbers its levels is converted to level ids. Each test starts its
 * own host with Play.Start, sometimes on a fresh path from Play.NewSavePath, and reads the results
 * through GameData, SkinSystem and Play's text and visibility helpers. Several tests depend on
 * order: state is changed, then saved by focus loss, pause or an explicit Save, and only then read
 * by a new Start on the same path.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using GM;
using Skins;
using UI.MainMenu;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    public class ProgressTests
    {
        /// <summary>
        /// Ends the running round at once through ForceTimeout rather than waiting out the timer.
        /// It then gives the game-over screen 2 s before pressing Collect, and the menu 4 s to
        /// settle, so callers can read menu state straight after.
        /// </summary>
        private static void EndRoundAndCollect(Host.GameHost host)
        {
            GameManager.Instance.ForceTimeout();
            host.Do("wait 2", "click CollectButton", "wait 4");
        }

        /// <summary>
        /// On a fresh start the first round is expected to meet level 2's needs. It unlocks and
        /// selects level 2, equips the golden group with a 5% boost plate and empties the harvested
        /// list. The second short round is expected to fall short of level 3 and only raise the
        /// wheat count on the unlock panel.
        /// </summary>
        [Fact]
        public void ARoundsPlantsMeetingTheNextLevelsNeedsUnlockItWithItsSkinGroupAndBoostElseTheCountsRise()
        {
            var host = Play.Start();
            var levels = Object.FindObjectOfType<MainMenuLevels>();
            // Level 2's plant must not be shown before any round has been played, so the check
            // after the first round proves that the unlock shows it.
            Assert.False(Play.Shown("Level2Plant"));
            host.StartRound();
            EndRoundAndCollect(host);

            Assert.Equal("level2", GameData.LastOpenLevel);
            Assert.Equal(2, levels.SelectedLevel);
            Assert.True(Play.Shown("Level2Plant"));
            Assert.True(GameData.IsSkinUnlocked("golden"));
            Assert.Equal("golden", SkinSystem.CurrentSkinGroup.Id);
            Assert.True(Play.Shown("BoostPlate"));
            Assert.Equal("5%", Play.Text("BoostPercentText"));
            // After the unlock the harvested list is empty, so the level 2 panel shows only its
            // need, "/2", with no count in front.
            Assert.Empty(GameData.HarvestedPlants);
            Assert.Equal("/2", Play.Text("UnlockPlant2Need"));
            // A hidden InputBlocker means the menu takes input again once the unlock sequence is
            // over.
            Assert.False(Play.Shown("InputBlocker"));

            // Level 3 needs 2 wheat and 2 corn trucks; a round this short brings fewer.
            host.StartRound();
            EndRoundAndCollect(host);
            // Plants[0] is taken as wheat. Its count must be nonzero and match the
            // UnlockPlant1Count label, while the last open level stays level2.
            var wheat = GameData.Instance.GetHarvestedPlantCount(host.World().Plants[0]);
            Assert.Equal("level2", GameData.LastOpenLevel);
            Assert.NotEqual(0, wheat);
            Assert.Equal(wheat.ToString(), Play.Text("UnlockPlant1Count"));
            Assert.False(Play.Shown("InputBlocker"));
        }

        [Fact]
        public void ProgressSavedOnFocusLossOrPauseIsReadBackByANewLaunch()
        {
            var save = Play.NewSavePath();
            var host = Play.Start(save);
            var corn = host.World().Plants[1];
            // The UnlockNextLevel option opens level2 before the other values are changed, so the
            // relaunch below must select level 2 and keep golden equipped.
            host.Option("UnlockNextLevel");
            host.Do("wait 3", "type NameField Ann", "click SettingsButton", "click SoundButton", "click VibrationButton");
            GameData.Instance.AddHarvestedPlant(corn, 1);
            GameData.SetBestPercentLevel("level2", 37f);
            // The rank is read, changed and assigned back through the setter so that position 777
            // is what gets saved.
            var rank = GameData.LeaderboardData;
            rank.Position = 777;
            GameData.LeaderboardData = rank;
            // The test calls no Save of its own; focus loss is the step expected to write
            // everything above to the save path.
            host.Do("focus off");

            // A second Start on the same path must restore each value set above: the selected
            // level, the best share, the corn count, the name, both switches, the skin group and
            // the rank.
            host = Play.Start(save);
            host.Do("wait 1", "click SettingsButton");
            Assert.Equal(2, Object.FindObjectOfType<MainMenuLevels>().SelectedLevel);
            Assert.Equal("Best 37%", Play.Text("BestText"));
            Assert.Equal("1", Play.Text("UnlockPlant2Count"));
            Assert.Equal("Ann", Play.Text("NameText"));
            Assert.True(Play.Shown("SoundOffIcon"));
            Assert.True(Play.Shown("VibrationOffIcon"));
            Assert.True(GameData.IsSkinUnlocked("golden"));
            Assert.Equal("golden", SkinSystem.CurrentSkinGroup.Id);
            Assert.Equal(777, GameData.LeaderboardData.Position);

            // The second half checks pause as a save trigger. The name "Bea" must be read back by
            // yet another launch, whose host is not kept.
            host.Do("type NameField Bea", "pause on");
            Play.Start(save);
            Assert.Equal("Bea", GameData.PlayerName);
        }

        [Fact]
        public void AnOldSaveIsConvertedToLevelIdsAndTheNextSaveIsInTheNewForm()
        {
            var save = Play.NewSavePath();
            Play.Start(save);
            // Writes the old form straight into PlayerPrefs under "gamedata": the level as the
            // number 3, and the best shares as a list in level order, so 40, 55 and 10 belong to
            // level1, level2 and level3.
            PlayerPrefs.SetString("gamedata", "{\"lastOpenLevel\":3,\"bestPercentLevels\":[40,55,10]}");
            PlayerPrefs.Save();

            var host = Play.Start(save);
            host.Do("wait 1");
            Assert.Equal("level3", GameData.LastOpenLevel);
            Assert.Equal(3, Object.FindObjectOfType<MainMenuLevels>().SelectedLevel);
            Assert.Equal("Best 10%", Play.Text("BestText"));
            // Each list position i is expected to map to the id "level" plus i+1, so [40,55,10]
            // gives level1 40, level2 55 and level3 10.
            Assert.Equal(new[] { 40f, 55f, 10f }, new[] { "level1", "level2", "level3" }.Select(GameData.GetBestPercentOfLevel));

            // Focus loss rewrites the save, which must now be in the new form.
            host.Do("focus off");
#pragma warning disable CS0612
            // The old fields are marked obsolete. Warning CS0612 is turned off only around the
            // lines that read them.
            var written = JsonUtility.FromJson<GameDataSaveObject>(PlayerPrefs.GetString("gamedata", ""));
            // In the new form the old number is -1 and the old list is empty or absent; a null
            // list is treated here as an empty one.
            Assert.Equal(-1, written.lastOpenLevel);
            Assert.Empty(written.bestPercentLevels ?? new List<float>());
#pragma warning restore CS0612
            Assert.Equal("level3", written.LastOpenLevelId);
            Assert.Equal(3, written.LevelToBest.Count);
        }

        [Fact]
        public void TheDefaultGroupAndOpenLevelsRewardsAreOwnedAndEachMenuVisitRollsAVariantBotsDoNotShare()
        {
            var save = Play.NewSavePath();
            var host = Play.Start(save);
            Assert.True(GameData.IsSkinUnlocked("classic"));
            Assert.False(GameData.IsSkinUnlocked("golden"));
            Assert.Equal("classic", SkinSystem.CurrentSkinGroup.Id);
            // LastOpenLevelId is set directly and saved, without the unlock flow. The next launch
            // must still own golden as the reward of an open level, yet keep classic equipped.
            GameData.data.LastOpenLevelId = "level2";
            GameData.Instance.Save();

            host = Play.Start(save);
            Assert.True(GameData.IsSkinUnlocked("golden"));
            Assert.Equal("classic", SkinSystem.CurrentSkinGroup.Id);
            var variant = SkinSystem.CurrentSkinIndex;

            host.StartRound();
            var player = host.World().Player;
            // No running machine other than the player may wear the player's colour.
            Assert.DoesNotContain(Play.Machines(), m => m != player && m.Color.Equals(player.Color));
            EndRoundAndCollect(host);
            // Going back to the menu must roll a different variant index while the group stays
            // classic.
            Assert.NotEqual(variant, SkinSystem.CurrentSkinIndex);
            Assert.Equal("classic", SkinSystem.CurrentSkinGroup.Id);
        }

        [Fact]
        public void AllHarvestedNeedsEveryListedPlantInFullAndANonEmptyList()
        {
            var host = Play.Start();
            PlantData wheat = host.World().Plants[0], corn = host.World().Plants[1];
            var gd = GameData.Instance;
            var needs = new List<UnlockPlantInfo>
            {
                new UnlockPlantInfo { PlantData = wheat, count = 2 }, new UnlockPlantInfo { PlantData = corn, count = 2 },
            };
            // Needs are wheat 2 and corn 2. After wheat 2/2 and corn 1/2 the result is false; it
            // turns true only at corn 2/2. An empty list is false, not vacuously true.
            Assert.False(gd.AllHarvested(needs));
            gd.AddHarvestedPlant(wheat, 2);
            Assert.False(gd.AllHarvested(needs));
            gd.AddHarvestedPlant(corn, 1);
            Assert.False(gd.AllHarvested(needs));
            gd.AddHarvestedPlant(corn, 1);
            Assert.True(gd.AllHarvested(needs));
            Assert.False(gd.AllHarvested(new List<UnlockPlantInfo>()));
        }

        [Fact]
        public void TheBestShareOfALevelOnlyRises()
        {
            Play.Start();
            // A level with no stored best reads 0. A lower value (40 after 50) is ignored, and a
            // higher one (60) replaces it.
            Assert.Equal(0f, GameData.GetBestPercentOfLevel("level2"));
            GameData.SetBestPercentLevel("level2", 50f);
            GameData.SetBestPercentLevel("level2", 40f);
            Assert.Equal(50f, GameData.GetBestPercentOfLevel("level2"));
            GameData.SetBestPercentLevel("level2", 60f);
            Assert.Equal(60f, GameData.GetBestPercentOfLevel("level2"));
        }

        [Fact]
        public void TheFinalLevelsRewardIsGrantedAtOnceAndNothingOpensPastIt()
        {
            var host = Play.Start();
            var levels = host.World().Levels;
            // LastOpenLevelId is set directly to level2 so that LevelUnlockDebug opens level3, the
            // last level here, whose reward is ruby.
            GameData.data.LastOpenLevelId = "level2";

            host.Option("LevelUnlockDebug");
            host.Do("wait 4");
            Assert.Equal("level3", GameData.LastOpenLevel);
            Assert.True(GameData.IsSkinUnlocked("ruby"));
            Assert.Equal("ruby", SkinSystem.CurrentSkinGroup.Id);
            host.Do("click SkinsButton");
            Assert.Equal("Ruby", Play.Text("SkinNameText"));
            Assert.True(Play.Shown("SkinAppliedText"));
            host.Do("click SkinsCloseButton");
            // The unlock field is hidden because no level lies beyond level3.
            Assert.False(Play.Shown("UnlockNextField"));
            Assert.False(Play.Shown("InputBlocker"));

            // Even with 5 wheat harvested, UnlockNextLevel returns false, the level stays level3
            // and the count stays 5, so nothing is taken when nothing opens.
            GameData.Instance.AddHarvestedPlant(host.World().Plants[0], 5);
            Assert.False(GameData.Instance.UnlockNextLevel(levels));
            Assert.Equal("level3", GameData.LastOpenLevel);
            Assert.Equal(5, GameData.Instance.GetHarvestedPlantCount(host.World().Plants[0]));
        }
    }
}
