// Stand-in for Unity's Screen (not the real engine): the window and desktop sizes the
// host sets (EngineHost.SetScreen); by default a 1024x768 window on a 1920x1080 desktop at 60 Hz.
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
        internal static int[] refreshRates;

        static Screen() { Reset(); }

        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; internal set; }
        public static bool showCursor { get; set; }
        public static bool lockCursor { get; set; }
        public static Resolution currentResolution { get { return desktop; } }

        // The common sizes that fit the desktop, and the desktop's own, at each of the display's refresh
        // rates, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                List<Resolution> list = new List<Resolution>();
                // Unity builds this list from the display's reported modes; this stub derives it
                // from the fixed table above, keeping sizes that fit the desktop, plus the desktop
                // size.
                foreach (int rate in refreshRates)
                {
                    for (int i = 0; i < commonSizes.GetLength(0); i++)
                        if (commonSizes[i, 0] <= desktop.width && commonSizes[i, 1] <= desktop.height
                            && (commonSizes[i, 0] != desktop.width || commonSizes[i, 1] != desktop.height))
                            list.Add(Size(commonSizes[i, 0], commonSizes[i, 1], rate));
                    list.Add(Size(desktop.width, desktop.height, rate));
                }
                list.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width)
                    : a.height != b.height ? a.height.CompareTo(b.height) : a.refreshRate.CompareTo(b.refreshRate));
                return list.ToArray();
            }
        }

        /// <summary>
        /// The new size and mode apply at once here, whereas Unity applies SetResolution only when
        /// the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static Resolution Size(int width, int height, int refreshRate = 60)
        {
            return new Resolution { width = width, height = height, refreshRate = refreshRate };
        }

        internal static void Reset()
        {
            SetResolution(1024, 768, false);
            desktop = Size(1920, 1080);
            refreshRates = new[] { 60 };
            showCursor = true;
            lockCursor = false;
        }
    }
}
