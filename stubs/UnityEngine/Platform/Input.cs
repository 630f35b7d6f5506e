// Stand-in for UnityEngine.Input (the legacy input manager): the host feeds the mouse and key presses between frames;
// "Down" queries are true during exactly the one frame that follows the press.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static bool s_MouseHeld;
        private static Vector3 s_MousePosition;
        private static int s_MouseDownFrame = -1;
        private static readonly Dictionary<KeyCode, int> s_KeyFrames = new Dictionary<KeyCode, int>();

        public static Vector3 mousePosition => s_MousePosition;

        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>Only the primary button (0) can be driven by the host.</summary>
        public static bool GetMouseButton(int button) => button == 0 && s_MouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_MouseDownFrame == Time.frameCount;

        public static bool GetKeyDown(KeyCode key) =>
            key == KeyCode.Mouse0 ? GetMouseButtonDown(0) : KeyTapped(key);

        private static bool KeyTapped(KeyCode key) => s_KeyFrames.TryGetValue(key, out int frame) && frame == Time.frameCount;

        /// <summary>Stand-in: the state of the primary mouse button and the pointer from the next frame on
        /// (frame Time.frameCount + 1, as EngineLoop.Frame counts a frame up when it starts).</summary>
        public static void SimulateMouse(bool held, Vector3 position)
        {
            s_MousePosition = position;
            if (held == s_MouseHeld) return;
            s_MouseHeld = held;
            if (held) s_MouseDownFrame = Time.frameCount + 1;
        }

        /// <summary>Stand-in: a tap of 'key' during the next frame (GetKeyDown true then, false after).</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            s_KeyFrames[key] = Time.frameCount + 1;
        }

        /// <summary>Forgets the simulated mouse and keys (for a fresh start of the player, whose frame count restarts at 0).</summary>
        internal static void ResetSimulation()
        {
            s_MouseHeld = false;
            s_MousePosition = Vector3.zero;
            s_MouseDownFrame = -1;
            s_KeyFrames.Clear();
            multiTouchEnabled = true;
        }
    }
}
