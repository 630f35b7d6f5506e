using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
            ResetGameStatics();
            return GameHost.Start(seed, scene);
        }

        /// <summary>A new launch is a new process: the game's static registries, instances and signals start empty.</summary>
        private static void ResetGameStatics()
        {
            foreach (var type in typeof(GameData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
            {
                var value = f.GetValue(null);
                if (value == null) continue;
                if (!f.IsInitOnly)
                {
                    if (!f.FieldType.IsValueType || f.Name.EndsWith("k__BackingField"))
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    continue;
                }
                var subscribers = value.GetType().GetField("_subscribers", BindingFlags.Instance | BindingFlags.NonPublic);
                if (subscribers != null)
                {
                    var list = subscribers.GetValue(value);
                    var array = list.GetType().GetField("_subscriptions", BindingFlags.Instance | BindingFlags.NonPublic);
                    array.SetValue(list, Array.CreateInstance(array.FieldType.GetElementType(), 0));
                }
                else if (value is Array a) Array.Clear(a);
                else if (value is System.Collections.IEnumerable && value.GetType().GetMethod("Clear", Type.EmptyTypes) is MethodInfo clear) clear.Invoke(value, null);
            }
        }

        public static string NewSavePath() => Path.Combine(Path.GetTempPath(), $"harvester-test-{Guid.NewGuid():N}.json");

        public static void Do(this GameHost host, params string[] commands)
        {
            foreach (var command in commands) Assert.Equal("", host.Execute(command));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Runs a debug option as the host's `option` command does; a test checks its effect on the game.</summary>
        public static void Option(this GameHost host, string line)
        {
            host.Execute("option " + line);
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
