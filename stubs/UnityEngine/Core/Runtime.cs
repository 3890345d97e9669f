// Stand-in for UnityEngine's Time, Debug, Application, Screen, QualitySettings, Cursor and SystemInfo (engine, not rebuilt).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Frame time, advanced by EngineLoop.Step.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void ResetClock()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>The kind of a log message.</summary>
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>Logging to the console; each message is also raised on Application.logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);

        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));

        /// <summary>
        /// The context object is dropped here; in Unity it ties the message to that object in the
        /// console.
        /// </summary>
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);

        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));

        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogError(object message, Object context) => Write(LogType.Error, message);

        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine($"{type}: {text}");
            }
            Application.RaiseLog(text, message is Exception e ? e.StackTrace : "", type);
        }
    }

    /// <summary>The running application: its paths, platform, links and log.</summary>
    public static class Application
    {
        /// <summary>The environment variable that moves the persistent data folder (the tests point it at a temp folder).</summary>
        public const string PersistentDataPathVariable = "GAME_PERSISTENT_DATA_PATH";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>
        /// Always true here; in Unity it is false in edit mode.
        /// </summary>
        public static bool isPlaying => true;

        public static string version => "1.0";

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last link the game asked to open (no browser here).</summary>
        public static string lastOpenedURL { get; private set; }

        public static bool isQuitting { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log($"OpenURL: {url}");
        }

        /// <summary>
        /// Here this only sets the flag and logs; Unity shuts the player down.
        /// </summary>
        public static void Quit()
        {
            isQuitting = true;
            Debug.Log("Application.Quit");
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    /// <summary>How a full screen window is shown.</summary>
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    /// <summary>A screen resolution.</summary>
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    /// <summary>The screen the game draws to (nothing is drawn here: it keeps its settings).</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        /// <summary>
        /// A fixed list here; Unity lists the modes the monitor reports.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        public static void SetResolution(int w, int h, FullScreenMode mode, int preferredRefreshRate = 0)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
        }
    }

    /// <summary>Quality levels and VSync.</summary>
    public static class QualitySettings
    {
        static int level = 2;

        public static string[] names { get; } = { "Low", "Medium", "High" };

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
        }
    }

    /// <summary>The system mouse cursor.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>What the machine supports.</summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Fixed to true here; Unity reports what the graphics device supports.
        /// </summary>
        public static bool supportsAsyncGPUReadback => true;
    }
}
