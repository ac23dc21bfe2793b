// Stand-in for Unity's Application, Time, PlayerPrefs, Debug and script attributes (not the real
// engine): values the host sets or the loop advances; prefs kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer, WindowsPlayer }

    public static class Application
    {
        internal static bool quitCancelled;

        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;

        public static void LoadLevel(int index) { Engine.levelToLoad = index; }
        /// <summary>
        /// The URL is only recorded for the host, while Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.openedURLs.Add(url); }
        public static void CancelQuit() { quitCancelled = true; }

        public static void Quit()
        {
            quitCancelled = false;
            foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour))) ((MonoBehaviour)o).Call("OnApplicationQuit");
            if (!quitCancelled) EngineHost.quit = true;
        }

        // No renderer: a blank PNG of the screen's size (its texture is no loaded asset, as in Unity).
        public static void CaptureScreenshot(string filename)
        {
            Texture2D blank = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            Engine.assets.Remove(blank);
            // The file is written at once, during the call, while Unity writes the screenshot
            // after the frame is rendered.
            File.WriteAllBytes(filename, blank.EncodeToPNG());
        }
    }

    public static class Time
    {
        internal static float unscaledDelta;
        private static float scale = 1;

        public static int frameCount { get; internal set; }
        public static int captureFramerate { get; set; }
        public static float timeScale { get { return scale; } set { scale = value; } }
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            frameCount = captureFramerate = 0;
            scale = 1;
            time = deltaTime = smoothDeltaTime = realtimeSinceStartup = unscaledDelta = 0;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static Dictionary<string, object> Prefs()
        {
            if (prefs != null) return prefs;
            prefs = new Dictionary<string, object>();
            if (EngineHost.prefsPath == null || !File.Exists(EngineHost.prefsPath)) return prefs;
            foreach (string line in File.ReadAllLines(EngineHost.prefsPath))
            {
                string[] f = line.Split('\t', 3);
                string value = Uri.UnescapeDataString(f[2]);
                prefs[Uri.UnescapeDataString(f[1])] = f[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                    : f[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
            }
            return prefs;
        }

        /// <summary>
        /// Every set rewrites the whole prefs file, or keeps the value only in memory when no path
        /// is given. Unity holds changes in memory and writes them out when the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Prefs()[key] = value;
            if (EngineHost.prefsPath == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> p in prefs)
                lines.Add((p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t"
                    + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(EngineHost.prefsPath, lines);
        }

        static T Get<T>(string key, T defaultValue)
        {
            return Prefs().TryGetValue(key, out object v) && v is T ? (T)v : defaultValue;
        }

        public static bool HasKey(string key) { return Prefs().ContainsKey(key); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            Prefs().Clear();
            if (EngineHost.prefsPath != null) File.Delete(EngineHost.prefsPath);
        }

        internal static void Reset() { prefs = null; }
    }

    public static class Debug
    {
        /// <summary>
        /// The line goes to the host's log list and callback rather than to Unity's console and log
        /// file.
        /// </summary>
        public static void Log(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            EngineHost.log.Add(line);
            if (EngineHost.onLog != null) EngineHost.onLog(line);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
