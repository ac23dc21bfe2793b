// Stand-in only (not Unity API): the host's input. Keys, buttons and axes for Input, GUI clicks,
// typed text and key events for OnGUI, and the screen and desktop sizes.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Presses and releases take effect at the start of the next frame.
        public static void PressKey(string key) { Input.keys.Queue(key, true); }
        public static void ReleaseKey(string key) { Input.keys.Queue(key, false); }
        public static void PressButton(string button) { Input.buttons.Queue(button, true); }
        public static void ReleaseButton(string button) { Input.buttons.Queue(button, false); }
        public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
        public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }

        // A click for the button (or selection-grid cell) with this label, or with this control name;
        // it waits until such a control is drawn enabled.
        public static void Click(string labelOrName) { GUI.clicks.Add(labelOrName); }

        // Text for the next TextField with this control name or this current text.
        public static void TypeText(string nameOrText, string text)
        {
            GUI.typed.Add(new System.Collections.Generic.KeyValuePair<string, string>(nameOrText, text));
        }

        // Event.current during the next frame's OnGUI, e.g. SendKeyEvent("return", EventType.KeyUp).
        public static void SendKeyEvent(string key, EventType type)
        {
            Event e = Event.KeyboardEvent(key);
            e.type = type;
            GUI.nextEvent = e;
        }

        public static void SetScreen(int width, int height, bool fullScreen, int desktopWidth = 1920, int desktopHeight = 1080)
        {
            Screen.SetResolution(width, height, fullScreen);
            Screen.desktop = Screen.Size(desktopWidth, desktopHeight);
        }
    }
}
