// Stand-in for UnityEngine Application, Screen, Cursor, QualitySettings, SystemInfo and the old Input.
using System;
using StandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        PS4 = 25,
        PS5 = 44
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Turkish = 37,
        Ukrainian = 38,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath => Engine.DefaultDataPath();

        public static string version => Engine.Version;

        /// <summary>
        /// Every host other than Windows reports LinuxPlayer, macOS included.
        /// </summary>
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        public static bool isEditor => false;

        // The machine's language: SYSTEM_LANGUAGE names a SystemLanguage value (default English).
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(System.Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE"), out SystemLanguage language)
                ? language
                : SystemLanguage.English;

        /// <summary>
        /// Nothing is opened in this stub: the URL is only written to standard output, whereas
        /// Unity hands it to the system.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("log: open " + url);

        public static void Quit() => Engine.RequestQuit();

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null)
            {
                return;
            }
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try
                {
                    h(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine($"exception: {e.GetType().Name}: {Engine.OneLine(e.Message)}");
                }
            }
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        // The display's own resolution, whatever size the window has.
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate = 0)
        {
            SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
        }

        /// <summary>
        /// preferredRefreshRate is ignored and the new size can be read at once, whereas Unity
        /// applies a resolution change when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode, int preferredRefreshRate = 0)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        private static int _level = 2;

        public static int GetQualityLevel() => _level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => _level = index;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.MousePosition;

        /// <summary>
        /// Always empty in this stub, so no controller is ever reported, unlike Unity, which lists
        /// connected joysticks.
        /// </summary>
        public static string[] GetJoystickNames() => Array.Empty<string>();
    }
}
