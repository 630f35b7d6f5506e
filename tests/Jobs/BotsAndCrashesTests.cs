/*
 * Runs bots, crashes, revive and the AI test scene the way the host does. Each test calls
 * Play.Start for a fresh launch with empty game statics and clicks into a round. It then moves
 * machines with Place, drops sheaves with Drop and advances time only through host "wait"
 * commands, asserting on machine state, new sheaves and which screens are shown. Private fields
 * are read and written through SceneBuilder.Get/Set, and the private trigger handler is reached
 * through reflection. Tests must run one at a time because the engine and the game keep static
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core;
using Data;
using GM;
using Harvesters;
using HarvestResources;
using Host;
using Host.Scene;
using Spawners;
using Trucks;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    public class BotsAndCrashesTests
    {
        /// <summary>Puts a machine on a spot and runs it, as a respawn does (reset: moved trucks would hit it).</summary>
        private static void Place(HarvesterMachine h, float x, float z, float heading, bool reset = true)
        {
            // Each call makes a new GameObject as the spot; the heading is a yaw about y, so 0
            // faces +z and 90 faces +x.
            var spot = new GameObject("Spot").transform;
            spot.SetPositionAndRotation(new Vector3(x, 0f, z), Quaternion.Euler(0f, heading, 0f));
            // With reset false, the machine keeps its trucks and load; the side-ram test needs
            // this so the rammer still carries the 40 it scatters.
            h.Stop();
            if (reset) h.Reset();
            h.SetSpawnPoint(spot);
            h.Run();
        }

        private static Sheaf Drop(PlantData plant, Vector3 at, long value)
        {
            // The value passed to Initialize is what a later scatter reports back as DropValue.
            var sheaf = SheafManager.Instance.SpawnSheaf(plant);
            sheaf.Initialize(at, Quaternion.identity, value);
            return sheaf;
        }

        /// <summary>
        /// Finds every Sheaf present, gathered or not; tests take the new ones with Except against
        /// an earlier snapshot.
        /// </summary>
        private static List<Sheaf> Sheaves() => Object.FindObjectsOfType<Sheaf>().ToList();

        /// <summary>
        /// Play.Machines keeps only running or dead machines, so a machine that was never started
        /// is not counted as a bot.
        /// </summary>
        private static List<HarvesterMachine> Bots() => Play.Machines().Where(m => !m.IsPlayer).ToList();

        private static Transform SpawnPoint(HarvesterMachine h) => (Transform)SceneBuilder.Get(h, "_spawnPoint");

        /// <summary>
        /// Calls the private OnTriggerEnter with the other's Collider, as the physics would on an
        /// overlap, without moving either machine.
        /// </summary>
        private static void Touch(HarvesterMachine h, Component other) => typeof(HarvesterMachine)
            .GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(h, new object[] { other.GetComponent<Collider>() });

        [Fact]
        public void BotsSpawnFarFromThePlayerAndTheirTreeAvoidsMachinesAndChasesSheaves()
        {
            var host = Play.Start();
            host.StartRound();
            var world = host.World();
            var player = world.Player;
            var bots = Bots();
            Assert.Equal(2, bots.Count);
            var names = (List<string>)SceneBuilder.Get(world.Names, "_names");
            Assert.All(bots, b => Assert.Contains(HarvesterSpawner.GetPlayerName(b), names));
            Assert.Equal(3, Play.Machines().Select(m => m.Color).Distinct().Count());
            var from = SpawnPoint(player).position;
            // Both lists are sorted descending, so which bot got which of the two farthest dots
            // does not matter.
            var farthest = IngameManager.Instance.PlayField.HarvesterSpawnDots.Select(d => Vector3.Distance(d.position, from)).OrderByDescending(d => d).Take(2);
            Assert.Equal(farthest, bots.Select(b => Vector3.Distance(SpawnPoint(b).position, from)).OrderByDescending(d => d));

            // A machine crossing from the right: the bot aims away from it.
            var (bot, other) = (bots[0], bots[1]);
            other.Stop();
            Place(player, 10f, -10f, 270f);
            Place(bot, 0f, -20f, 0f);
            // Stays NaN unless TargetCourseChanged fires; a NaN angle then falls outside the range
            // check and fails it.
            float course = float.NaN;
            bot.GetComponent<Steerer>().TargetCourseChanged.Subscribe(c => course = c);
            host.Do("wait 0.15");
            // The player sits at offset (10, 10) from the bot, a bearing of 45 degrees, so aiming
            // away means about 225.
            Assert.InRange(Mathf.DeltaAngle(course, 225f), -15f, 15f);

            // A sheaf in view is chased and gathered, as part of a load.
            player.Stop();
            Place(bot, 0f, 20f, 0f);
            // 12 units out, 25 degrees to the right of the bot's heading.
            var first = Drop(world.Plants[0], bot.Position + Quaternion.Euler(0f, 25f, 0f) * Vector3.forward * 12f, 10);
            host.Do("wait 0.6");
            // After 0.6 s the sheaf must no longer be commissioned; this is how the gather is
            // seen.
            Assert.False(first.IsCommissioned);
            // Back at the start the gathered sheaf is no target; a farther one is, and fills a truck.
            Place(bot, 0f, 20f, 0f);
            var second = Drop(world.Plants[1], bot.Position + Quaternion.Euler(0f, -30f, 0f) * Vector3.forward * 14f, 40);
            host.Do("wait 1");
            Assert.False(second.IsCommissioned);
            // The sheaves together hold 50; the bot ends with one truck.
            Assert.Equal(1, bot.TrailLength);
        }

        [Fact]
        public void ARamIntoASideExplodesTheRammerScattersItsLoadAndTheBotRespawns()
        {
            var host = Play.Start();
            host.StartRound();
            var world = host.World();
            var (a, b) = (Bots()[0], Bots()[1]);
            world.Player.Stop();
            // b faces east, so a, coming north from below, meets b's side and not its front or
            // rear.
            Place(b, 0f, 27f, 90f);
            b.Stop();
            Place(a, 0f, 10f, 0f);
            // At z 14, four units ahead of a; its 40 becomes a's one truck.
            Drop(world.Plants[0], new Vector3(0f, 0f, 14f), 40);
            host.Do("wait 0.3");
            Assert.Equal(1, a.TrailLength);
            var share = b.HarvestedAmount;
            var before = Sheaves();

            // z 24 puts a three units short of b at z 27, still heading north into it.
            Place(a, 0f, 24f, 0f, reset: false);
            host.Do("wait 0.1");
            Assert.True(a.IsDead);
            Assert.False(b.IsDead);
            // The rammed keeps what it had harvested; only the rammer's load is scattered.
            Assert.Equal(share, b.HarvestedAmount);
            var scattered = Sheaves().Except(before).ToList();
            var load = Assert.Single(scattered);
            Assert.Equal(40, load.DropValue);

            // Another machine picks the load up; after its death time the wreck respawns as a bot.
            Place(b, load.Position.x, load.Position.z - 3f, 0f);
            host.Do("wait 0.3");
            Assert.False(load.IsCommissioned);
            Assert.Equal(1, b.TrailLength);
            host.Do("wait 2.5");
            Assert.True(a.IsRunning);
            Assert.Contains(SpawnPoint(a), IngameManager.Instance.PlayField.HarvesterSpawnDots);
        }

        [Fact]
        public void WhoDiesInAHeadOnSideOrRearCrashFollowsTheAngleAndThePlayer()
        {
            var host = Play.Start();
            host.StartRound();
            var player = host.World().Player;
            var (a, b) = (Bots()[0], Bots()[1]);

            // The rammed heads north at the centre; the rammer comes on a heading with it ahead (or from a spot), the two
            // overlapping, and the physics sends both their triggers. The third machine is out of the way.
            (bool, bool) Crash(HarvesterMachine rammer, float heading, HarvesterMachine rammed, Vector3? from = null)
            {
                // The machine that takes no part in the crash is parked at (40, 40), out of the
                // way.
                Place(new[] { player, a, b }.Single(m => m != rammer && m != rammed), 40f, 40f, 0f);
                Place(rammed, 0f, 0f, 0f);
                var at = from ?? -(Quaternion.Euler(0f, heading, 0f) * Vector3.forward) * 3f;
                Place(rammer, at.x, at.z, heading);
                host.Do("wait 0.034");
                return (rammer.IsDead, rammed.IsDead);
            }

            // Head-on, even side by side with neither ahead: the bot dies (and a wreck kills no one).
            Assert.Equal((true, false), Crash(a, 180f, b, new Vector3(2f, 0f, -1f)));
            Assert.Equal((false, true), Crash(player, 180f, a)); // head-on: the player always wins
            Assert.Equal((true, false), Crash(a, 90f, b));       // into a side: the rammer dies
            Assert.Equal((false, true), Crash(player, 0f, a));   // the player kills on near-parallel (or -perpendicular) hits
            Assert.Equal((true, false), Crash(player, 45f, a));  // otherwise the player ramming dies too
        }

        [Fact]
        public void OwnTrucksBeyondTheSecondAreSuicideAndAnothersTruckKills()
        {
            var host = Play.Start();
            host.StartRound();
            var (a, b) = (Bots()[0], Bots()[1]);
            Place(a, 0f, 20f, 0f);
            // Three units ahead of a; its value of 120 gives a three trucks.
            Drop(host.World().Plants[0], new Vector3(0f, 0f, 23f), 120);
            host.Do("wait 0.2");
            var trucks = (List<TruckTrail>)SceneBuilder.Get(a, "_trails");
            Assert.Equal(3, trucks.Count);

            // Touching another's truck kills the one who touches it and credits the truck's owner
            // with the kill.
            Touch(b, trucks[0]);
            Assert.True(b.IsDead);
            Assert.Equal("enemy", b.DeathReason);
            Assert.Equal(1, a.TotalKills);
            // a's own first two trucks do not harm it; only the third does.
            Touch(a, trucks[0]);
            Touch(a, trucks[1]);
            Assert.False(a.IsDead);
            Touch(a, trucks[2]);
            Assert.True(a.IsDead);
            Assert.Equal("suicide", a.DeathReason);
            Assert.Equal(1, a.TotalKills);
        }

        [Fact]
        public void ReviveBringsThePlayerBackBlinkingWithItsTrucksOnlyOnce()
        {
            var host = Play.Start();
            host.StartRound();
            var player = host.World().Player;
            // The chassis material is compared later: a different material marks the blink, the
            // same one marks its end.
            var chassis = player.GetComponentsInChildren<MeshRenderer>().First(r => r.name == "Chassis");
            var opaque = chassis.sharedMaterial;
            // Sets the round timer through its private field so the revive offer is made with that
            // much time left.
            SceneBuilder.Set(GameManager.Instance, "_timer", 5f);
            int trucks = player.TrailLength;
            player.CheatDeath();
            host.Do("wait 0.5");
            // At 0.5 s after death the revive screen is not yet shown; the state is Revive by 1.5
            // s.
            Assert.False(Play.Shown("ReviveScreen"));
            host.Do("wait 1");
            Assert.Equal("Revive", GameHost.StateName());
            Assert.Equal("5", Play.Text("ReviveTimerText"));
            host.Do("wait 1");
            Assert.Equal("4", Play.Text("ReviveTimerText"));

            host.Do("click ReviveButton");
            Assert.Equal("GamePlay", GameHost.StateName());
            Assert.False(Play.Shown("ReviveScreen"));
            Assert.True(player.IsRunning);
            Assert.Equal(trucks, player.TrailLength);
            // Checks the round time the round resumes with after the revive.
            Assert.InRange(GameManager.Instance.RoundTime, 9.9f, 10f);
            Assert.Equal(2, Bots().Count(b => b.IsRunning));
            host.Do("wait 0.3");
            // While blinking the player's collider is off, so it cannot crash; both are restored
            // 2.3 s after the revive.
            Assert.False(player.GetComponent<Collider>().enabled);
            Assert.NotSame(opaque, chassis.sharedMaterial);
            host.Do("wait 2");
            Assert.True(player.GetComponent<Collider>().enabled);
            Assert.Same(opaque, chassis.sharedMaterial);

            // A second death goes straight to game over.
            player.CheatDeath();
            host.Do("wait 1.1");
            Assert.Equal("GameOver", GameHost.StateName());
            Assert.True(Play.Shown("GameOverPopup"));
            Assert.False(Play.Shown("ReviveScreen"));
            // Once the game is over, Revive leaves the player dead.
            player.Revive();
            Assert.True(player.IsDead);

            // Revived while its wreck still shrinks: the wreck's parts are back at rest and stay so.
            host = Play.Start();
            host.StartRound();
            player = host.World().Player;
            // Reads the private wreck and the transforms of its parts, so their local scales can
            // be compared before and after.
            var wreck = (HarvesterExplosion)SceneBuilder.Get(player, "m_ExplosionModel");
            var parts = ((List<Rigidbody>)SceneBuilder.Get(wreck, "m_PartList")).Select(p => p.transform).ToList();
            var rest = parts.Select(p => p.localScale).ToList();
            player.CheatDeath();
            // The revive comes while the wreck is still shrinking; the part scales must be back at
            // rest one second later.
            host.Do("wait 2", "click ReviveButton", "wait 1");
            Assert.Equal(rest, parts.Select(p => p.localScale));
        }

        [Fact]
        public void DecliningOrLettingTheCountdownEndExplodesTheCartsOnceAndEndsTheGameByCollision()
        {
            // Declined, or the revive timeout ends first and the screen's countdown later finds the game over.
            foreach (var (timeout, decline) in new[] { (5f, "click NoThanksButton"), (3f, "wait 3.5") })
            {
                var host = Play.Start();
                host.StartRound();
                // Set after the round starts: 5 s lets the click come first, while with 3 s the
                // timeout passes during the wait.
                GameConfig.Instance.Global.ReviveTimeout = timeout;
                var player = host.World().Player;
                Place(player, 0f, -20f, 0f);
                // Three units ahead of the player, so it is gathered before the player dies.
                Drop(host.World().Plants[0], new Vector3(0f, 0f, -17f), 50);
                host.Do("wait 0.2");
                player.CheatDeath();
                host.Do("wait 2.6");
                var before = Sheaves();
                host.Do(decline, "wait 2");
                Assert.Equal("GameOver", GameHost.StateName());
                Assert.Equal("Game over", Play.Text("GameOverTitle"));
                Assert.False(Play.Shown("ReviveScreen"));
                // Only sheaves made after the snapshot count: the 10 of the part load and the 40
                // of the truck, each scattered once.
                Assert.Equal(new long[] { 10, 40 }, Sheaves().Except(before).Select(s => s.DropValue).OrderBy(v => v)); // part load, truck
            }

            // With no more time left than the revive delay, no revive is offered.
            var late = Play.Start();
            late.StartRound();
            // With only 0.5 s left on the round timer, the death goes to game over without a
            // revive offer.
            SceneBuilder.Set(GameManager.Instance, "_timer", 0.5f);
            late.World().Player.CheatDeath();
            late.Do("wait 1.1");
            Assert.Equal("GameOver", GameHost.StateName());
            Assert.False(Play.Shown("ReviveScreen"));
        }

        [Fact]
        public void TheAiTestSceneLoadsLevelOneDropsSheavesUnderAHeldTouchAndSpawnsBots()
        {
            var host = Play.Start(scene: "ai-test");
            host.Do("wait 0.5");
            Assert.Equal("level1", IngameManager.Instance.CurrentLevelId);

            // Orthographic camera, 60 units to the screen's top: (810, 1440) is over (16.9, 30).
            host.Do("touch 810 1440", "wait 1.2", "release", "wait 1");
            var sheaves = Sheaves();
            // Holding the touch for 1.2 s drops nine sheaves, all within 3.1 units of the point
            // under the touch.
            Assert.Equal(9, sheaves.Count);
            Assert.All(sheaves, s => Assert.True(Mathf.Abs(s.Position.x - 16.9f) < 3.1f && Mathf.Abs(s.Position.z - 30f) < 3.1f));

            host.Do("click SpawnAIButton");
            // Exactly one machine is running after the click, the spawned bot, coloured with the
            // default group's first skin.
            var bot = Assert.Single(Object.FindObjectsOfType<HarvesterMachine>(), h => h.IsRunning);
            Assert.Equal(host.World().SkinGroups.DefaultSkinGroup.GetSkinAt(0).Color, bot.Color);
            Assert.Contains(SpawnPoint(bot), IngameManager.Instance.PlayField.HarvesterSpawnDots);

            // Loading the level again takes the field's outer walls, and sheaves dropped at random land on the field.
            var debug = Object.FindObjectsOfType<AIDebugManager>().Single();
            debug.LoadLevel(1);
            debug.SpawnSheaf(host.World().Plants[0], 5);
            // The message shows the position of any sheaf that lands outside the 70-unit bounds.
            Assert.All(Sheaves().Except(sheaves), s => Assert.True(Mathf.Abs(s.Position.x) < 70f && Mathf.Abs(s.Position.z) < 70f, $"{s.Position}"));
        }
    }
}
