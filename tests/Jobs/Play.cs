using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Harvesters;
using Host;
using Host.Scene;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Jobs
{
    /// <summary>Starts and drives the game the way the host does.</summary>
    internal static class Play
    {
        /// <summary>A launch of the app: the save file given (or a new one), read anew, and the scene built.</summary>
        public static GameHost Start(string savePath = null, int seed = 1, string scene = "main")
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", savePath ?? NewSavePath());
            PlayerPrefs.Reload();
            typeof(GameData).GetProperty(nameof(GameData.Instance)).SetValue(null, null);
            return GameHost.Start(seed, scene);
        }

        public static string NewSavePath() => Path.Combine(Path.GetTempPath(), $"harvester-test-{Guid.NewGuid():N}.json");

        public static void Do(this GameHost host, params string[] commands)
        {
            foreach (var command in commands) Assert.Equal("", host.Execute(command));
            Assert.Empty(EngineLoop.Exceptions);
        }

        public static MainScene World(this GameHost host) => (MainScene)host.Scene;

        /// <summary>Play from the menu into the running round.</summary>
        public static void StartRound(this GameHost host) => host.Do("click PlayButton", "wait 2");

        public static List<HarvesterMachine> Machines() =>
            Object.FindObjectsOfType<HarvesterMachine>().Where(h => h.IsRunning || h.IsDead).ToList();

        public static string Text(string name) =>
            Object.FindObjectsOfType<TMP_Text>().LastOrDefault(t => t.name == name)?.text;

        public static bool Shown(string name) => EngineLoop.AllGameObjects.Any(g => g.name == name && g.activeInHierarchy);
    }
}
