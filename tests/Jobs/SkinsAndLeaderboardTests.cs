/*
 * Checks the skins carousel and the world leaderboard. The UI tests run through the host:
 * equipping an unlocked group but not a locked one, moving the carousel when the time scale is 0,
 * and a round that lowers the saved world rank and shows the player among neighbours. The last two
 * tests call WorldLeaderboardSystem directly with a LeaderboardSettings asset built by Settings.
 * Its three score bands and one progression row give the exact numbers expected.
 */
using System.Linq;
using Data.Levels;
using Data.Persistent;
using Data.WorldLeaderboard;
using GM;
using Host.Scene;
using Skins;
using UI.Leaderboard;
using UI.Previews.Skins;
using UnityEngine;
using WorldLeaderboard;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Jobs
{
    public class SkinsAndLeaderboardTests
    {
        /// <summary>
        /// Returns the text of the one TMP child named "Leaderboard" plus part, such as
        /// "LeaderboardRank"; Single throws if there is none or more than one.
        /// </summary>
        private static string Label(LeaderboardItem row, string part) =>
            row.GetComponentsInChildren<TMPro.TMP_Text>().Single(t => t.name == "Leaderboard" + part).text;

        /// <summary>
        /// Finds the single active cell for the group index. It is true when every renderer in that
        /// cell uses the material named "Locked".
        /// </summary>
        private static bool Greyed(int group) => Object.FindObjectsOfType<HarvesterCellView3D>()
            .Single(c => c.gameObject.activeInHierarchy && c.Data.Index == group)
            .GetComponentsInChildren<Renderer>().All(r => r.sharedMaterial.name == "Locked");

        [Fact]
        public void TheSkinsScreenEquipsAnUnlockedGroupForTheMenuAndTheNextRoundButNotALockedOne()
        {
            var save = Play.NewSavePath();
            var host = Play.Start(save);
            var world = host.World();
            var golden = world.SkinGroups.AllGroups[1];
            host.Do("click SkinsButton", "wait 1");
            Assert.True(Play.Shown("SkinsPopup"));
            Assert.False(Play.Shown("PlayButton"));
            // Opening skins must set the camera's field of view to 24 and show 3 active cells,
            // with group 1 greyed and group 0 not.
            Assert.Equal(24f, world.MainCamera.fieldOfView);
            Assert.Equal(3, Object.FindObjectsOfType<HarvesterCellView3D>().Count(c => c.gameObject.activeInHierarchy));
            Assert.True(Greyed(1));
            Assert.False(Greyed(0));
            host.Do("click SkinRightButton", "wait 1");
            Assert.True(Play.Shown("SkinLockedText"));
            Assert.False(Play.Shown("SkinName"));
            // On the locked group the select button is not interactable, so Execute returns that
            // message and the group stays classic.
            Assert.Equal("'SkinSelectButton' is not interactable", host.Execute("click SkinSelectButton"));
            Assert.Equal("classic", GameData.CurrentSkinGroup);

            // Golden is unlocked through GameData and saved before the relaunch. World and golden
            // are then read again from the new host.
            GameData.UnlockSkinGroup(golden.Id);
            GameData.Instance.Save();
            host = Play.Start(save);
            world = host.World();
            golden = world.SkinGroups.AllGroups[1];
            host.Do("click SkinsButton", "wait 1", "click SkinRightButton", "wait 1");
            Assert.False(Greyed(1));
            Assert.Equal("Select", Play.Text("SkinSelectText"));
            Assert.True(Play.Shown("SkinBoostPlate"));
            host.Do("click SkinSelectButton");
            Assert.Same(golden, SkinSystem.CurrentSkinGroup);
            Assert.Equal("golden", GameData.CurrentSkinGroup);
            Assert.True(Play.Shown("SkinAppliedText"));
            // Reads the menu harvester's private _skinData. It must be one of golden's skins, at
            // indices 0 to TotalCount - 1.
            var skin = (SkinData)SceneBuilder.Get(world.MenuHarvester, "_skinData");
            Assert.Contains(skin, Enumerable.Range(0, golden.TotalCount).Select(golden.GetSkinAt));

            // Moving back to classic hides the boost plate without changing the equipped group.
            host.Do("click SkinLeftButton", "wait 1");
            Assert.False(Play.Shown("SkinBoostPlate"));
            host.Do("click SkinsCloseButton", "wait 1");
            Assert.False(Play.Shown("SkinsPopup"));
            Assert.True(Play.Shown("PlayButton"));
            Assert.Same(golden, SkinSystem.CurrentSkinGroup);
            host.StartRound();
            // The next round's player must wear the colour of the skin shown in the menu.
            Assert.Equal(skin.Color, GameManager.Instance.Player.Color);

            // With the debug time scale at 0, the carousel, which ignores the time scale, still moves to the next group.
            host = Play.Start();
            host.Option("TimeScale 0");
            host.Option("SetTimeScale");
            host.Do("click SkinsButton", "wait 1");
            // Reads the private NodesRoot of the single HarvesterPreview. Its x must change after
            // a click even at time scale 0.
            var nodes = (Transform)SceneBuilder.Get(Object.FindObjectsOfType<HarvesterPreview>().Single(), "NodesRoot");
            float x = nodes.localPosition.x;
            host.Do("click SkinRightButton", "wait 1");
            Assert.NotEqual(x, nodes.localPosition.x);
        }

        [Fact]
        public void ARoundClimbsTheSavedWorldRankAndTheGameOverListShowsThePlayerAtTheNewRank()
        {
            var save = Play.NewSavePath();
            var host = Play.Start(save);
            int before = GameData.LeaderboardData.Position;
            // On a fresh save the rank must equal the PositionResult of the band for score 0.
            Assert.Equal(host.World().Leaderboard.GetVersionDataForScore(0).PositionResult, before);

            host.StartRound();
            // The swipe is held for 8 s to harvest. The later 8 s wait lets the game-over list
            // finish before it is read.
            host.Do("touch 540 1200", "move 800 1200", "wait 8", "release");
            host.Option("TriggerTimeout");
            host.Do("wait 8");
            int after = GameData.LeaderboardData.Position;
            // A smaller number is a higher rank, so the round must lower the position.
            Assert.True(after < before, $"{before} -> {after}");
            Assert.True(Play.Shown("TimeoutPopup"));
            Assert.Equal(after.ToString(), Play.Text("LeaderboardMyRank"));
            Assert.Equal("Player", Play.Text("LeaderboardMyName"));
            // Rows other than the player's own LeaderboardMine row.
            var rows = Object.FindObjectsOfType<LeaderboardItem>().Where(i => i.gameObject.activeInHierarchy && i.name != "LeaderboardMine").ToList();
            // The ranks directly above and below the player must be visible rows, at alpha 1,
            // named from the world's name list.
            foreach (var rank in new[] { after - 1, after + 1 })
            {
                var row = rows.Single(r => Label(r, "Rank") == rank.ToString());
                Assert.Equal(1f, row.GetComponent<CanvasGroup>().alpha);
                Assert.Contains(Label(row, "Name"), host.World().Names.Names);
            }
            // Exactly one row is hidden at alpha 0, and the player's own row must sit at that
            // row's position.
            var slot = rows.Single(r => r.GetComponent<CanvasGroup>().alpha == 0f);
            Assert.Equal(slot.Position, Object.FindObjectsOfType<LeaderboardItem>().Single(i => i.name == "LeaderboardMine").Position);

            host.Do("click CollectButton", "wait 1");
            GameData.Instance.Save();
            Play.Start(save);
            // After Collect and Save, a relaunch must keep the new rank.
            Assert.Equal(after, GameData.LeaderboardData.Position);
        }

        /// <summary>
        /// Builds a LeaderboardSettings asset by setting private fields by name. Its bands are
        /// [0,50) for 5000, [50,500) for 2000 and [500,max) for 500, and its one progression row
        /// covers positions 0 to 1000 with a step of 10 and MaxSheaves 10.
        /// </summary>
        private static LeaderboardSettings Settings() => SceneBuilder.Asset<LeaderboardSettings>("lbDat_test",
            ("_previousVersionRndScore", 1),
            ("_previousUsersData", new[]
            {
                new LeaderboardVersionData { MinScore = 0, MaxScore = 50, PositionResult = 5000 },
                new LeaderboardVersionData { MinScore = 50, MaxScore = 500, PositionResult = 2000 },
                new LeaderboardVersionData { MinScore = 500, MaxScore = int.MaxValue, PositionResult = 500 },
            }),
            ("_ratingProgression", new[]
            {
                new LeaderboardProgressionData { PositionMin = 0, PositionMax = 1000, StepMin = 10, StepMax = 10, MaxSheaves = 10 },
            }));

        [Fact]
        public void ProgressionClimbsByTheShareOfTheFullStepAndStopsAtRankOne()
        {
            var settings = Settings();
            var data = new LeaderboardData { Position = 500, Score = 7 };
            // From position 500 with 5 sheaves: 5 of 10 times step 10 gives 5, so the position
            // becomes 495 and the score 7 + 5 = 12. Zero sheaves do not move it; 1 sheaf moves it
            // by 1, to 494.
            WorldLeaderboardSystem.PerformProgression(ref data, 5, settings);
            Assert.Equal((495, 12), (data.Position, data.Score));
            WorldLeaderboardSystem.PerformProgression(ref data, 0, settings);
            Assert.Equal(495, data.Position);
            WorldLeaderboardSystem.PerformProgression(ref data, 1, settings);
            Assert.Equal(494, data.Position);

            // From 6, fifty sheaves would climb far past the top; the position stops at 1 and
            // stays there on a repeat.
            data.Position = 6;
            WorldLeaderboardSystem.PerformProgression(ref data, 50, settings);
            Assert.Equal(1, data.Position);
            WorldLeaderboardSystem.PerformProgression(ref data, 50, settings);
            Assert.Equal(1, data.Position);
        }

        [Fact]
        public void PlacementTakesTheBandOfTheScoreFromOpenLevelsAndHarvestedPlants()
        {
            var settings = Settings();
            var bands = settings.PreviousUsersData;
            // Each band includes its lower bound and excludes its upper one, so 49 is band 0 and
            // 50 is band 1; -1 falls to band 0.
            Assert.Same(bands[0], settings.GetVersionDataForScore(0));
            Assert.Same(bands[0], settings.GetVersionDataForScore(49));
            Assert.Same(bands[1], settings.GetVersionDataForScore(50));
            Assert.Same(bands[1], settings.GetVersionDataForScore(499));
            Assert.Same(bands[2], settings.GetVersionDataForScore(500));
            Assert.Same(bands[0], settings.GetVersionDataForScore(-1));

            var plant = SceneBuilder.Asset<Data.PlantData>("plant", ("_id", "wheat"));
            LevelData Level(int count) => (LevelData)SceneBuilder.Make(typeof(LevelData),
                ("unlockPlants", new[] { new UnlockPlantInfo { PlantData = plant, count = count } }));
            // The levels need 0, 30 and 470 wheat. With 2 levels open and 25 harvested, the score
            // is 0 + 30 + 25 = 55, which falls in band [50,500) and gives rank 2000. With 3 open
            // and none harvested, the score is 500, giving rank 500.
            var levels = SceneBuilder.Asset<LevelsSettings>("levels", ("levels", new[] { Level(0), Level(30), Level(470) }));
            var data = new LeaderboardData();
            WorldLeaderboardSystem.SetupVersioningData(ref data, true, settings, levels, 2, 25);
            Assert.Equal((2000, 55), (data.Position, data.Score));
            WorldLeaderboardSystem.SetupVersioningData(ref data, true, settings, levels, 3, 0);
            Assert.Equal((500, 500), (data.Position, data.Score));
            // With the flag false, the same kind of inputs must give the first band's rank 5000
            // and a score of 0.
            WorldLeaderboardSystem.SetupVersioningData(ref data, false, settings, levels, 3, 100);
            Assert.Equal((5000, 0), (data.Position, data.Score));
        }
    }
}
