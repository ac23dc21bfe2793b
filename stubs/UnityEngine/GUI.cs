// Stand-in for Unity's immediate-mode GUI (not the real engine): OnGUI draws nothing. Buttons,
// text fields and selection grids answer from the clicks and text the host queues for a control
// (EngineHost.Click/TypeText), matched by its label or text or by the name SetNextControlName gave
// it; GUI.changed, the focused control's name and Event.current are kept as Unity keeps them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class GUISkin : ScriptableObject { }

    public class GUIStyle
    {
        public Vector2 contentOffset { get; set; }
        public RectOffset padding { get; } = new RectOffset();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayout
    {
        // Nothing is drawn; the text is kept for the host (EngineHost.labels) until the next OnGUI.
        public static void Label(string text, params GUILayoutOption[] options) { EngineHost.labels.Add(text); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7 }

    public class Event
    {
        static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>
        {
            { "tab", KeyCode.Tab }, { "return", KeyCode.Return }, { "[enter]", KeyCode.KeypadEnter },
        };

        public static Event current { get; internal set; }

        public EventType type { get; internal set; }
        public KeyCode keyCode { get; internal set; }

        public static Event KeyboardEvent(string key)
        {
            keyNames.TryGetValue(key, out KeyCode code);
            return new Event { type = EventType.KeyDown, keyCode = code };
        }

        // As Unity: key events are equal when type and key match; other events only to themselves.
        public override bool Equals(object obj)
        {
            Event e = obj as Event;
            if (ReferenceEquals(this, e)) return true;
            return e != null && type == e.type && (type == EventType.KeyDown || type == EventType.KeyUp) && keyCode == e.keyCode;
        }

        public override int GetHashCode() { return (int)type * 1000 + (int)keyCode; }
    }

    public static class GUI
    {
        internal static readonly List<string> clicks = new List<string>();
        internal static readonly List<KeyValuePair<string, string>> typed = new List<KeyValuePair<string, string>>();
        internal static Event nextEvent;
        static string nextName;
        static string focused = "";

        public static bool enabled { get; set; }
        public static bool changed { get; internal set; }
        public static Matrix4x4 matrix { get; set; }
        public static GUISkin skin { get; set; }
        public static Color backgroundColor { get; set; }

        static GUI() { Reset(); }

        static string TakeName()
        {
            string name = nextName;
            nextName = null;
            return name;
        }

        // A click on a disabled control is lost, as in Unity.
        static bool TakeClick(string name, string label)
        {
            int i = clicks.FindIndex(c => c == name || c == label);
            if (i < 0) return false;
            clicks.RemoveAt(i);
            if (!enabled) return false;
            changed = true;
            return true;
        }

        public static bool Button(Rect position, Texture image)
        {
            return TakeClick(TakeName(), image != null ? image.name : null);
        }

        public static bool Button(Rect position, string text) { return TakeClick(TakeName(), text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return TakeClick(TakeName(), text); }

        public static string TextField(Rect position, string text, GUIStyle style)
        {
            string name = TakeName();
            int i = typed.FindIndex(t => t.Key == name || t.Key == text);
            if (i >= 0)
            {
                string value = typed[i].Value;
                typed.RemoveAt(i);
                if (enabled && value != text)
                {
                    changed = true;
                    text = value;
                }
            }
            EngineHost.labels.Add(text);
            return text;
        }

        // As Unity, a click on any of the grid's buttons sets GUI.changed.
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            TakeName();
            int i = clicks.FindIndex(c => Array.IndexOf(texts, c) >= 0);
            if (i < 0) return selected;
            int index = Array.IndexOf(texts, clicks[i]);
            clicks.RemoveAt(i);
            if (!enabled) return selected;
            changed = true;
            return index;
        }

        public static void SetNextControlName(string name) { nextName = name; }
        public static void FocusControl(string name) { focused = name; }
        public static string GetNameOfFocusedControl() { return focused; }

        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, Texture image, GUIStyle style) { }
        public static void Label(Rect position, string text, GUIStyle style) { EngineHost.labels.Add(text); }
        public static void Label(Rect position, Texture image, GUIStyle style) { }

        // The global GUI state Unity resets before OnGUI; the host's queued event becomes current.
        internal static void BeginFrame()
        {
            enabled = true;
            changed = false;
            matrix = Matrix4x4.identity;
            backgroundColor = Color.white;
            skin = null;
            nextName = null;
            EngineHost.labels.Clear();
            Event.current = nextEvent ?? new Event { type = EventType.Repaint };
            nextEvent = null;
        }

        internal static void Reset()
        {
            clicks.Clear();
            typed.Clear();
            nextEvent = null;
            focused = "";
            BeginFrame();
        }
    }
}
