// Stand-in only (not Unity API): the host's part. Tests and the example run the loop, queue input,
// set the screen, give builders for levels, make blank clips and reset all engine state here;
// src/ never uses it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly List<string> log = new List<string>();
        public static Action<string> onLog;
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static readonly List<string> labels = new List<string>();  // label and text field texts of the last OnGUI
        public static readonly List<string> openedURLs = new List<string>();
        public static readonly List<int> levelsLoaded = new List<int>();
        public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        public static string prefsPath;
        public static bool quit;

        public static void Frame(float realDelta = 1f / 60f) { Engine.Frame(realDelta); }

        public static void Run(float seconds, float realDelta = 1f / 60f)
        {
            for (float t = 0; t < seconds && !quit; t += realDelta) Frame(realDelta);
        }

        // Runs frames until the condition holds; false when maxSeconds of real time pass first.
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60, float realDelta = 1f / 60f)
        {
            for (float t = 0; t < maxSeconds && !quit; t += realDelta)
            {
                if (condition()) return true;
                Frame(realDelta);
            }
            return condition();
        }

        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            GUI.Reset();
            Screen.Reset();
            Physics.Reset();
            AudioListener.volume = 1;
            Random.Reset(0);
            log.Clear();
            onLog = null;
            exceptions.Clear();
            openedURLs.Clear();
            levelsLoaded.Clear();
            levels.Clear();
            quit = false;
        }

        // Presses and releases take effect at the start of the next frame.
        public static void PressKey(string key) { Input.keys.Queue(key, true); }
        public static void ReleaseKey(string key) { Input.keys.Queue(key, false); }
        public static void PressButton(string button) { Input.buttons.Queue(button, true); }
        public static void ReleaseButton(string button) { Input.buttons.Queue(button, false); }
        public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
        public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }

        // A click for the button (or selection-grid cell) with this label, or with this control name;
        // it waits until such a control is drawn, and is lost if that control is disabled.
        public static void Click(string labelOrName) { GUI.clicks.Add(labelOrName); }

        // Text for the next TextField with this control name or this current text (lost if disabled).
        public static void TypeText(string nameOrText, string text)
        {
            GUI.typed.Add(new KeyValuePair<string, string>(nameOrText, text));
        }

        // Event.current during the next frame's OnGUI, e.g. SendKeyEvent("return", EventType.KeyUp).
        public static void SendKeyEvent(string key, EventType type)
        {
            Event e = Event.KeyboardEvent(key);
            e.type = type;
            GUI.nextEvent = e;
        }

        // The window, and the desktop with the refresh rates the display offers (60 Hz when none are given).
        public static void SetScreen(int width, int height, bool fullScreen, int desktopWidth = 1920, int desktopHeight = 1080, params int[] refreshRates)
        {
            Screen.SetResolution(width, height, fullScreen);
            Screen.desktop = Screen.Size(desktopWidth, desktopHeight);
            Screen.refreshRates = refreshRates.Length > 0 ? refreshRates : new[] { 60 };
        }

        // A prefab as a scene holds one: build it inactive, set its fields, then hand it here. It is taken
        // out of the scene and marked active without waking, so Instantiate makes woken clones.
        public static GameObject MakePrefab(GameObject go)
        {
            go.MakePrefab();
            return go;
        }

        // Blank assets: there are no sound or animation files.
        public static AudioClip MakeClip(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }

        // The first clip added becomes the animation's default clip.
        public static AnimationState AddClip(Animation animation, string name, float length)
        {
            AnimationState state = new AnimationState(new AnimationClip { name = name, length = length });
            animation.states.Add(state);
            if (animation.clip == null) animation.clip = state.clip;
            return state;
        }
    }
}
