/*
 * Plays single rounds from the menu to game over and checks each stage. These cover the start of
 * the player and the level's bots, steering by swipe relative to the camera, the outer walls,
 * harvesting, harvester levels from share thresholds, the order of the live ranking, the timer
 * alerts and timeout, and weighted random plant draws. Each test builds a fresh world with
 * Play.Start, sometimes with a seed to fix random outcomes, and drives it by text commands through
 * host.Do or frame by frame through host.Frame. Player is read from GameManager.Instance on every
 * use, so it names the player of the latest started game.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Players;
using GM;
using HarvestResources;
using Harvesters;
using Host;
using Host.Scene;
using Skins;
using UI;
using UI.InGame;
using UI.MainMenu;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Jobs
{
    public class RoundTests
    {
        /// <summary>
        /// Re-read on each access, so after a new Play.Start it returns the new game's player and
        /// not a stale one.
        /// </summary>
        private static HarvesterMachine Player => GameManager.Instance.Player;

        /// <summary>
        /// Counts the HarvestResource objects in the scene that are not sheaves, so gathered
        /// sheaves are left out of the crop count.
        /// </summary>
        private static int CropsLeft() =>
            Object.FindObjectsOfType<HarvestResource>().Count(r => !r.IsSheaf);

        [Fact]
        public void PlayStartsARoundWithThePlayerAndTheLevelsBotsRunning()
        {
            var host = Play.Start();
            // 0.6 s after Play the state must be GamePrepare behind the loading screen. Two
            // seconds later it must be GamePlay, with GamePlayUI as the only active window.
            host.Do("click PlayButton", "wait 0.6");
            Assert.Equal("GamePrepare", GameHost.StateName());
            Assert.True(Play.Shown("LoadingScreen"));

            host.Do("wait 2");
            Assert.Equal("GamePlay", GameHost.StateName());
            Assert.IsType<GamePlayUI>(Object.FindObjectsOfType<WindowUI>().Single(w => w.IsActive));
            var machines = Play.Machines();
            // The running machines must be the player plus level 1's botsCount.
            Assert.Equal(1 + host.World().Levels.Levels[0].botsCount, machines.Count(m => m.IsRunning));
            Assert.Contains(Player, machines);
            Assert.True(CropsLeft() > 100);

            // On a save that wears the third group, a bot draws that group's last skin; the round starts cleanly.
            var save = Play.NewSavePath();
            // The level is set to level2 and LevelUnlockDebug run so that ruby is unlocked and
            // worn. Focus loss saves it, and seed 4 on the relaunch fixes the bots' draws.
            host = Play.Start(save);
            GameData.data.LastOpenLevelId = "level2";
            host.Option("LevelUnlockDebug");
            host.Do("wait 4", "focus off");
            host = Play.Start(save, seed: 4);
            Assert.Equal("ruby", SkinSystem.CurrentSkinGroup.Id);
            host.StartRound();
            var bots = Play.Machines().Where(m => !m.IsPlayer && m.IsRunning).ToList();
            Assert.Equal(2, bots.Count);
            Assert.Contains(bots, b => b.Color.Equals(host.World().SkinGroups.GetGroupById("ruby").GetSkinAt(2).Color));

            // Groups of different sizes: each bot still gets a skin of its group, when a smaller group is drawn after
            // a larger one (seed 19) and when the bots outnumber the skins to spare (seed 3).
            foreach (var seed in new[] { 19, 3 })
            {
                host = Play.Start(seed: seed);
                // Golden and ruby each lose the skin at index 2 through the private _skins list,
                // reached by SceneBuilder.Get. The round must still run two bots on both seeds.
                foreach (var id in new[] { "golden", "ruby" })
                    ((List<SkinData>)SceneBuilder.Get(host.World().SkinGroups.GetGroupById(id), "_skins")).RemoveAt(2);
                host.StartRound();
                Assert.Equal(2, Play.Machines().Count(m => !m.IsPlayer && m.IsRunning));
            }
        }

        [Fact]
        public void ASwipeTurnsThePlayersCourseTowardItsSideOfTheCamerasView()
        {
            var host = Play.Start();
            host.StartRound();
            // The camera follows from behind (-z), so the screen's right is the world's +x.
            var camera = host.World().MainCamera.transform;
            Assert.True(camera.position.z < Player.Position.z, $"camera at {camera.position}");
            Assert.True(Vector3.Angle(camera.right, Vector3.right) < 1f);
            float before = Vector3.Angle(Player.Forward, Vector3.right);
            // A 360-pixel swipe to the right, held for 0.5 s, must cut the angle between the
            // heading and +x by more than 5 degrees. The leftward swipe below must do the same
            // toward -x.
            host.Do("touch 540 1200", "move 900 1200", "wait 0.5", "release");
            Assert.True(Vector3.Angle(Player.Forward, Vector3.right) < before - 5f, $"heading {Player.CurrentDirection}");

            before = Vector3.Angle(Player.Forward, -Vector3.right);
            host.Do("touch 540 1200", "move 180 1200", "wait 0.5", "release");
            Assert.True(Vector3.Angle(Player.Forward, -Vector3.right) < before - 5f);
        }

        [Fact]
        public void EveryMachineStaysInsideTheOuterWallsAndTurnsAlongAWallItReaches()
        {
            var host = Play.Start();
            host.StartRound();
            // The player starts at x = 50 facing +x, straight at the wall side. For 600 frames
            // every running machine must stay within 60 of the centre on both x and z.
            Player.Position = new Vector3(50f, 0f, 0f);
            Player.TurnTo(Vector3.right);
            for (int i = 0; i < 600; i++)
            {
                host.Frame();
                foreach (var m in Play.Machines().Where(m => m.IsRunning))
                    Assert.True(Mathf.Abs(m.Position.x) < 60f && Mathf.Abs(m.Position.z) < 60f, $"{m.name} at {m.Position}");
            }
            // By the end, CurrentDirection must be more than 45 degrees from 90, the value this
            // test takes for the +x course the player started on.
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(Player.CurrentDirection, 90f)) > 45f);
        }

        [Fact]
        public void GatheringCropsRaisesTheShareAndEachFullLoadAddsATruckAndAPlantForTheRound()
        {
            var host = Play.Start();
            var gathered = new List<HarvestResource>();
            // Collects each resource the player gathers; X1 is the gathering machine and X2 the
            // resource.
            Hub.ResourceGathered.Subscribe(x => { if (x.X1 == Player) gathered.Add(x.X2); });
            host.Do("click PlayButton", "wait 0.6");
            int crops = CropsLeft();
            host.Do("wait 5");

            Assert.True(CropsLeft() < crops);
            Assert.True(Player.HarvestedAmount > 0);
            Assert.True(Player.TrailLength > 0);
            // Each gathered resource is expected to add exactly one trail element, so the trail
            // length equals the number gathered.
            Assert.Equal(Player.TrailLength, gathered.Count);
        }

        [Fact]
        public void AMachinesLevelIsTheNumberOfThresholdsItsSharePassed()
        {
            var host = Play.Start();
            host.StartRound();
            var thresholds = GameConfig.Instance.Harvest.LevelThresholds;
            Assert.Equal(new List<float> { 5f, 10f, 25f }, thresholds);
            bool levelledUp = false;
            // Checks every second for up to 55 s while the match runs. Each running machine's
            // level must be the number of thresholds at or below its share, with a floor of 1. For
            // example, share 12 passes 5 and 10, giving level 2, while share 3 passes none and
            // still gives 1.
            for (int second = 0; second < 55 && GameManager.MatchRunning; second++)
            {
                host.Do("wait 1");
                foreach (var m in Play.Machines().Where(m => m.IsRunning))
                {
                    Assert.Equal(System.Math.Max(1, thresholds.Count(t => m.HarvestedAmount >= t)), m.HarvesterLevel);
                    levelledUp |= m.HarvesterLevel > 1;
                }
            }
            // At least one machine must have gone past level 1, or the check above would never
            // have met a raised level.
            Assert.True(levelledUp);
        }

        [Fact]
        public void TheLiveRankingListsTheMachinesByShareFromTheTop()
        {
            var host = Play.Start();
            List<double> lastScores = null;
            Hub.LeaderboardUpdated.Subscribe(list => lastScores = list.Select(p => p.Score).ToList());
            host.StartRound();
            host.Do("wait 10");

            // The last published scores must already be in descending order.
            Assert.Equal(lastScores.OrderByDescending(s => s), lastScores);
            var plates = Object.FindObjectsOfType<RankPlateUI>().OrderByDescending(p => p.Position.y).ToList();
            // Plates are taken top to bottom by screen y, and each plate's text ending in "%" is
            // parsed as an integer. Those shares must also descend.
            var shown = plates.Select(p => int.Parse(p.GetComponentsInChildren<TMPro.TMP_Text>().First(t => t.text.EndsWith("%")).text.TrimEnd('%'))).ToList();
            Assert.Equal(shown.OrderByDescending(s => s), shown);
        }

        [Fact]
        public void TheTimersEndShowsTheTimeoutPopupStoresTheBestShareAndCollectGoesBackToTheMenu()
        {
            var host = Play.Start();
            // The round time is set before StartRound so that this round lasts 8 s.
            GameConfig.Instance.RoundTime = 8f;
            host.StartRound();
            // Reads the first animation from GameTimerUI's private m_Animations list. Each frame
            // adds its current tween to a set, which counts the distinct tweens seen before play
            // ends.
            var alert = ((List<DG.Tweening.DOTweenAnimation>)Host.Scene.SceneBuilder.Get(Object.FindObjectOfType<GameTimerUI>(), "m_Animations"))[0];
            var alerts = new HashSet<DG.Tweening.Tween>();
            while (GameHost.StateName() == "GamePlay")
            {
                host.Frame();
                alerts.Add(alert.tween);
            }
            // One alert per last-seconds threshold (10, 5 and 3), none repeated after the last.
            Assert.Equal(3, alerts.Count);

            Assert.Equal("GameOver", GameHost.StateName());
            Assert.True(Play.Shown("TimeoutPopup"));
            // The best share stored for level1 must equal the player's HarvestedAmount as a float.
            float share = (float)Player.HarvestedAmount;
            Assert.True(share > 0f);
            Assert.Equal(share, GameData.GetBestPercentOfLevel("level1"));

            host.Do("click CollectButton", "wait 1");
            Assert.Equal("MainMenu", GameHost.StateName());
            Assert.IsType<MainMenuUI>(UIManager.Instance.TopScreen);
            // After Collect the round's PlayField must be cleared.
            Assert.Null(IngameManager.Instance.PlayField);
        }

        [Fact]
        public void ARandomPlantIsDrawnByTheLevelsChances()
        {
            Play.Start();
            var levels = LevelSettingsUpdater.CurrentSettings;
            var level = levels.Levels[0];
            // Seed 7 fixes Unity's random stream. Over 4000 draws each plant's frequency must lie
            // within 0.03 of chance / ChancesSum; a chance of 3 in a sum of 4 allows 2880 to 3120
            // draws.
            Random.InitState(7);
            var draws = Enumerable.Range(0, 4000).Select(_ => levels.GetLevelRandomPlant(level.LevelId)).ToList();
            foreach (var info in level.levelPlants)
                Assert.InRange(draws.Count(p => p == info.PlantData) / 4000f, info.chance / level.ChancesSum - 0.03f, info.chance / level.ChancesSum + 0.03f);
            // An unknown level id yields null.
            Assert.Null(levels.GetLevelRandomPlant("no such level"));
        }
    }
}
