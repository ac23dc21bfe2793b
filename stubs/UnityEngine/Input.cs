// Stand-in for Unity's Input (not the real engine): keys, virtual buttons, axes and the mouse
// position are what the host sets (EngineHost); presses and releases queued between frames
// become this frame's down/up state when the loop calls BeginFrame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Tab = 9, Return = 13, KeypadEnter = 271 }

    public static class Input
    {
        internal sealed class States
        {
            readonly HashSet<string> held = new HashSet<string>();
            readonly HashSet<string> down = new HashSet<string>();
            readonly HashSet<string> up = new HashSet<string>();
            readonly List<KeyValuePair<string, bool>> queued = new List<KeyValuePair<string, bool>>();

            internal void Queue(string name, bool press) { queued.Add(new KeyValuePair<string, bool>(name, press)); }
            internal bool Held(string name) { return held.Contains(name); }
            internal bool Down(string name) { return down.Contains(name); }
            internal bool Up(string name) { return up.Contains(name); }
            internal bool AnyDown() { return down.Count > 0; }

            internal void BeginFrame()
            {
                down.Clear();
                up.Clear();
                foreach (KeyValuePair<string, bool> q in queued)
                    if (q.Value ? held.Add(q.Key) : held.Remove(q.Key)) (q.Value ? down : up).Add(q.Key);
                queued.Clear();
            }

            internal void Reset()
            {
                held.Clear();
                queued.Clear();
                BeginFrame();
            }
        }

        internal static readonly States keys = new States();
        internal static readonly States buttons = new States();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKeyDown { get { return keys.AnyDown() || buttons.AnyDown(); } }

        public static bool GetKey(string name) { return keys.Held(name); }
        public static bool GetKeyDown(string name) { return keys.Down(name); }
        public static bool GetButton(string buttonName) { return buttons.Held(buttonName); }
        public static bool GetButtonDown(string buttonName) { return buttons.Down(buttonName); }
        public static bool GetButtonUp(string buttonName) { return buttons.Up(buttonName); }
        /// <summary>
        /// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an
        /// axis not set up in its input manager.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        /// <summary>
        /// This gives the same value as GetAxis here, while in Unity GetAxis is smoothed and
        /// GetAxisRaw is not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        internal static void BeginFrame()
        {
            keys.BeginFrame();
            buttons.BeginFrame();
        }

        internal static void Reset()
        {
            keys.Reset();
            buttons.Reset();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
