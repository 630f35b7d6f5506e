/*
 * Runs the game without a player. Start seeds UnityEngine.Random, runs the BeforeSceneLoad
 * initializers, builds the scene while EngineLoop is suspended, then runs the AfterSceneLoad
 * initializers and one frame. Execute splits a command line and hands it to a handler that presses
 * a button, fills a field, drags, simulates the mouse or sets an option, and most handlers then
 * advance one frame. Describe reads back the flow state, screens, texts, bars and harvesters. The
 * frame time _step is shared: fps sets it, and Frame and Wait use it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Harvesters;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Unity's part for this game: runs the BeforeSceneLoad statics, builds the scene, runs the frames at a fixed
    /// step and carries out typed commands, reporting what the screen shows.
    /// </summary>
    public sealed class GameHost
    {
        /// <summary>
        /// About 0.0167 s of game time per frame, the default until an fps command changes it.
        /// </summary>
        public const float Step = 1f / 60f;

        /// <summary>Game time of one frame: Step, or 1/n s after `fps n` (a slow device).</summary>
        private float _step = Step;

        public Scene.SceneBuilder Scene { get; private set; }

        /// <summary>
        /// The same seed gives the same run; only the scene name "ai-test" sets AiTest, and any
        /// other value builds the plain main scene.
        /// </summary>
        public static GameHost Start(int seed = 1, string scene = "main")
        {
            EngineLoop.Reset();
            UnityEngine.Random.InitState(seed);
            var host = new GameHost();
            // BeforeSceneLoad methods run before the scene exists, so statics such as
            // UpdateSystem's runner are in place when the scene's components are built.
            EngineLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad, typeof(GameData).Assembly);
            EngineLoop.Suspend();
            host.Scene = new Scene.MainScene { AiTest = scene == "ai-test" };
            host.Scene.Build();
            EngineLoop.Resume();
            // GameManager.Awake switches Unity's logging off; the host keeps it on.
            Debug.unityLogger.logEnabled = true;
            EngineLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.AfterSceneLoad, typeof(GameData).Assembly);
            // The first frame runs here, so the caller's first command meets a scene that has
            // already ticked once.
            host.Frame();
            return host;
        }

        public void Frame() => EngineLoop.Frame(_step);

        public void Wait(float seconds)
        {
            // Seconds become a whole number of frames, never fewer than one: 0.5 s at the default
            // step is 30 frames, after `fps 30` it is 15, and 0.001 s still runs 1.
            int frames = Math.Max(1, (int)Math.Round(seconds / _step));
            for (int i = 0; i < frames; i++) Frame();
        }

        // ----- commands -----

        public const string Help =
            "commands: wait <s> | fps <n> | click <object> | type <object> <text> | drag <object> <dy> | touch <x> <y> | move <x> <y> | " +
            "release | focus on|off | pause on|off | back | option <name> [value] | options | screen | quit";

        /// <summary>Carries out one command line; returns what it has to say (an error line, or empty).</summary>
        public string Execute(string line)
        {
            // Splits at the first space only, so "type NameField hello world" gives the command
            // "type" and the rest "NameField hello world"; a blank line yields no parts and
            // returns empty.
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            // The command name is matched in lower case; the rest keeps its case for object names
            // and text.
            string cmd = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (cmd)
                {
                    case "wait": Wait(Number(rest, "seconds")); return "";
                    case "fps": return Fps(rest);
                    case "click": return Click(rest);
                    case "type": return Type(rest);
                    case "drag": return Drag(rest);
                    // touch and move do the same thing: hold the simulated mouse down at the point
                    // and run a frame.
                    case "touch": Input.SimulateMouse(true, Point(rest)); Frame(); return "";
                    case "move": Input.SimulateMouse(true, Point(rest)); Frame(); return "";
                    // Lifts the mouse where it last was.
                    case "release": Input.SimulateMouse(false, Input.mousePosition); Frame(); return "";
                    case "focus": EngineLoop.SendApplicationFocus(OnOff(rest)); Frame(); return "";
                    case "pause": EngineLoop.SendApplicationPause(OnOff(rest)); Frame(); return "";
                    case "back": Input.SimulateKeyDown(KeyCode.Escape); Frame(); return "";
                    case "option": return Option(rest);
                    case "options": return string.Join(", ", SRDebugger.OptionsPanel.Names(SROptions.Current));
                    case "screen": return "";
                    case "help": return Help;
                    default: return $"unknown command '{cmd}' ({Help})";
                }
            }
            catch (HostError e)
            {
                // Bad command input comes back as the answer line, and no frame is run.
                return e.Message;
            }
            catch (Exception e)
            {
                // As Unity's event system does, an exception in the game's handler is logged and the game goes on.
                EngineLoop.Report(e is System.Reflection.TargetInvocationException t ? t.InnerException : e);
                return "";
            }
        }

        /// <summary>
        /// Marks faults in the command itself, as opposed to exceptions thrown by the game.
        /// </summary>
        private sealed class HostError : Exception { public HostError(string m) : base(m) { } }

        private static float Number(string text, string what)
        {
            // Invariant culture, so "0.5" parses the same on any machine locale.
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                throw new HostError($"missing or bad {what}: '{text}'");
            return v;
        }

        private string Fps(string rest)
        {
            float fps = Number(rest, "frames per second");
            // Written as !(fps > 0) so that a parsed "NaN" is rejected too; `fps 30` sets _step to
            // 1/30 s.
            if (!(fps > 0f)) throw new HostError($"frames per second must be above 0, got '{rest}'");
            _step = 1f / fps;
            return "";
        }

        /// <summary>
        /// Only the exact lower-case words are accepted.
        /// </summary>
        private static bool OnOff(string text) => text == "on" ? true : text == "off" ? false : throw new HostError($"expected on or off, got '{text}'");

        private static Vector3 Point(string text)
        {
            var xy = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (xy.Length != 2) throw new HostError($"expected <x> <y>, got '{text}'");
            // "120 340" gives (120, 340, 0); anything but exactly two numbers is an error.
            return new Vector3(Number(xy[0], "x"), Number(xy[1], "y"), 0f);
        }

        /// <summary>The active object of that name (the last made wins when several share it).</summary>
        public static GameObject Find(string name)
        {
            if (name.Length == 0) throw new HostError("missing object name");
            // The error tells an inactive object apart from one that does not exist.
            var found = EngineLoop.AllGameObjects.LastOrDefault(g => g.name == name && g.activeInHierarchy);
            if (found == null)
                throw new HostError(EngineLoop.AllGameObjects.Any(g => g.name == name) ? $"'{name}' is not active" : $"no object '{name}'");
            return found;
        }

        private string Click(string name)
        {
            var button = Find(name).GetComponent<Button>() ?? throw new HostError($"'{name}' has no button");
            // Neither this case nor a blocked click runs a frame.
            if (!button.interactable) return $"'{name}' is not interactable";
            // A full-screen input blocker covers the screen it lies on, as its raycast target would.
            var blocker = EngineLoop.AllGameObjects.FirstOrDefault(g => g.name == "InputBlocker" && g.activeInHierarchy);
            // The button is blocked when it lies anywhere under the blocker's parent, the screen
            // the blocker covers.
            if (blocker != null && button.transform.IsChildOf(blocker.transform.parent)) return $"'{name}' is blocked: input is off";
            button.onClick.Invoke();
            Frame();
            return "";
        }

        private string Type(string rest)
        {
            var parts = rest.Split(' ', 2);
            var field = Find(parts[0]).GetComponent<TMP_InputField>() ?? throw new HostError($"'{parts[0]}' has no input field");
            // Everything after the object name is typed as is, spaces included; no text clears the
            // field.
            string text = parts.Length > 1 ? parts[1] : "";
            field.text = text;
            // onEndEdit gets the field's text after assignment, as if the user had finished
            // editing.
            field.onEndEdit.Invoke(field.text);
            Frame();
            return "";
        }

        private string Drag(string rest)
        {
            var parts = rest.Split(' ', 2);
            var go = Find(parts[0]);
            // The game's drag lists scroll vertically: a negative dy swipes down.
            float dy = Number(parts.Length > 1 ? parts[1] : "", "dy");
            // dy is spread over ten moves: dy -200 gives ten OnDrag calls of -20 each, each
            // followed by a frame, then OnEndDrag and an eleventh frame.
            const int steps = 10;
            // Begin, drag and end handlers all receive this one event data object, so delta is
            // what each OnDrag sees.
            var data = new PointerEventData(null);
            foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            for (int i = 0; i < steps; i++)
            {
                data.delta = new Vector2(0f, dy / steps);
                foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(data);
                Frame();
            }
            foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            Frame();
            return "";
        }

        private string Option(string rest)
        {
            var parts = rest.Split(' ', 2);
            if (parts[0].Length == 0) throw new HostError("missing option name");
            // The value is null when none is given; the panel's answer is returned after a frame.
            var result = SRDebugger.OptionsPanel.Run(SROptions.Current, parts[0], parts.Length > 1 ? parts[1] : null);
            Frame();
            return result;
        }

        // ----- what the screen shows -----

        /// <summary>The game flow's state, read from GameManager's state machine.</summary>
        public static string StateName()
        {
            var gm = GM.GameManager.Instance;
            if (gm == null) return "?";
            // Reads the private _fsm field and then its State property by reflection; if any link
            // is missing, the state shows as "?".
            var fsm = Host.Scene.SceneBuilder.Get(gm, "_fsm");
            return fsm?.GetType().GetProperty("State")?.GetValue(fsm)?.ToString() ?? "?";
        }

        public string Describe()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"-- time {Time.time:F2}s  state {StateName()}  quality {QualitySettings.GetQualityLevel()}");
            // Only WindowUI screens that report IsActive are listed.
            var screens = Object.FindObjectsOfType<WindowUI>().Where(w => w.IsActive).Select(w => w.ScreenType.ToString());
            sb.AppendLine("screens: " + string.Join(", ", screens));
            var levels = Object.FindObjectOfType<UI.MainMenu.MainMenuLevels>();
            if (levels != null) sb.AppendLine($"level {levels.SelectedLevel} of {levels.TotalLevelCount} selected");
            // Popups are recognised by the name ending in "Popup" alone.
            var popups = EngineLoop.AllGameObjects.Where(g => g.activeInHierarchy && g.name.EndsWith("Popup")).Select(g => g.name);
            sb.AppendLine("popups: " + string.Join(", ", popups));
            // A text under a fully transparent canvas group (a list's hidden row) is not seen.
            foreach (var t in Object.FindObjectsOfType<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<CanvasGroup>()?.alpha != 0f))
                sb.AppendLine($"  {t.name}: {t.text}");
            // Bar and Fill images show their fillAmount as a whole percent, so 0.45 shows as about
            // 45.
            foreach (var i in Object.FindObjectsOfType<Image>().Where(i => i.name.EndsWith("Bar") || i.name.EndsWith("Fill")))
                sb.AppendLine($"  [{i.name}] {i.fillAmount:P0}");
            foreach (var s in Object.FindObjectsOfType<Slider>())
                sb.AppendLine($"  [{s.name}] {s.value:F2} of {s.minValue:F2}..{s.maxValue:F2}");
            // Harvesters are listed only during a match or while one is running or dead, ordered
            // by PlayerIndex, with the player marked by a star.
            if (GM.GameManager.MatchRunning || Object.FindObjectsOfType<HarvesterMachine>().Any(h => h.IsRunning || h.IsDead))
                foreach (var h in Object.FindObjectsOfType<HarvesterMachine>().OrderBy(h => h.PlayerIndex))
                {
                    var p = h.transform.position;
                    // Position is printed as x and z, the ground plane; the name comes from the
                    // spawner when one exists.
                    sb.AppendLine($"  {(h.IsPlayer ? "*" : " ")}{(Object.FindObjectOfType<Spawners.HarvesterSpawner>() != null ? Spawners.HarvesterSpawner.GetPlayerName(h) : h.name)}: pos ({p.x:F1}, {p.z:F1}) heading {h.CurrentDirection:F0} " +
                                  $"level {h.HarvesterLevel} trucks {h.TrailLength} share {h.HarvestedAmount:F1}%{(h.IsDead ? " DEAD" : "")}" +
                                  // After a revive the body's collider stays off while the machine blinks.
                                  $"{(h.IsRunning && !h.GetComponent<Collider>().enabled ? " invincible" : "")}");
                }
            var sheaves = Object.FindObjectsOfType<HarvestResources.Sheaf>();
            if (sheaves.Length > 0)
                sb.AppendLine($"  sheaves: {sheaves.Length} at " + string.Join(" ", sheaves.Select(s => $"({s.Position.x:F0}, {s.Position.z:F0})")));
            foreach (var e in EngineLoop.Exceptions) sb.AppendLine("  ! " + e.GetType().Name + ": " + e.Message);
            // Exceptions are cleared once printed, so each is reported in a single Describe.
            EngineLoop.Exceptions.Clear();
            return sb.ToString();
        }
    }
}
