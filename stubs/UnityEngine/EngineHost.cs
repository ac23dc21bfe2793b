// Stand-in only (not Unity API): the host's part. Tests and the example run the loop, queue input,
// set the screen, give builders for levels and reset all engine state here; src/ never uses it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static readonly List<string> log = new List<string>();
        public static Action<string> onLog;
        public static readonly List<Exception> exceptions = new List<Exception>();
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
    }
}
