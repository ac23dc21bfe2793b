// Stand-in for Unity's Screen (not the real engine): the window and desktop sizes the
// host sets (EngineHost.SetScreen); by default a 1024x768 window on a 1920x1080 desktop.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        static readonly int[,] commonSizes =
        {
            { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1152, 864 }, { 1280, 720 }, { 1280, 800 },
            { 1280, 1024 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1600, 1200 }, { 1680, 1050 },
            { 1920, 1080 }, { 1920, 1200 }, { 2560, 1440 }, { 2560, 1600 },
        };

        internal static Resolution desktop;

        static Screen() { Reset(); }

        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; internal set; }
        public static bool showCursor { get; set; }
        public static bool lockCursor { get; set; }
        public static Resolution currentResolution { get { return desktop; } }

        // The common sizes that fit the desktop, and the desktop's own, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                List<Resolution> list = new List<Resolution>();
                for (int i = 0; i < commonSizes.GetLength(0); i++)
                    if (commonSizes[i, 0] <= desktop.width && commonSizes[i, 1] <= desktop.height
                        && (commonSizes[i, 0] != desktop.width || commonSizes[i, 1] != desktop.height))
                        list.Add(Size(commonSizes[i, 0], commonSizes[i, 1]));
                list.Add(desktop);
                list.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width) : a.height.CompareTo(b.height));
                return list.ToArray();
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static Resolution Size(int width, int height)
        {
            return new Resolution { width = width, height = height, refreshRate = 60 };
        }

        internal static void Reset()
        {
            SetResolution(1024, 768, false);
            desktop = Size(1920, 1080);
            showCursor = true;
            lockCursor = false;
        }
    }
}
