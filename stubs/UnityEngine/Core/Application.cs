// Stand-in for UnityEngine.Application, Debug, Screen, SystemInfo: paths, platform, quit flag and logging.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hugarian = 18, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21,
        Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28,
        Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35,
        Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42
    }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string s_DataPath;
        static string s_PersistentDataPath;
        static LogCallback s_RegisteredCallback;

        // Settable for tests; the stand-in runs as the macOS editor by default.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.OSXEditor;

        /// <summary>
        /// This stub always gives true, even when platform is set to a player. Unity gives true
        /// only when running inside the Editor.
        /// </summary>
        public static bool isEditor { get { return true; } }

        /// <summary>
        /// This stub always gives true. In the Unity Editor it is false outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // Settable for tests; the machine counts as on a local network.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Stand-in only: set by Quit(); ends StandInDriver.RunUntil/RunFrames. StandInDriver.Reset clears it.
        public static bool quitRequested { get; set; }

        // Stand-in only: the last URL passed to OpenURL.
        public static string lastOpenedURL { get; private set; }

        // The repository's Assets/ folder (the folder holding Game.sln, found upwards from the program); settable for tests.
        public static string dataPath
        {
            get
            {
                if (s_DataPath == null)
                    s_DataPath = Path.Combine(FindRepositoryRoot(), "Assets").Replace('\\', '/');
                return s_DataPath;
            }
            set { s_DataPath = value; }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        // A writable folder; settable for tests. Changing it reloads PlayerPrefs from the new place.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "Persistent").Replace('\\', '/');
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set
            {
                s_PersistentDataPath = value;
                PlayerPrefs.Unload();
            }
        }

        static string FindRepositoryRoot()
        {
            for (string dir = AppContext.BaseDirectory; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\')))
            {
                if (File.Exists(Path.Combine(dir, "Game.sln")))
                    return dir;
            }
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// This stub only raises quitRequested and stops nothing itself. Unity closes a built
        /// player, and the Editor ignores the call.
        /// </summary>
        public static void Quit() { quitRequested = true; }

        /// <summary>
        /// This stub only records the URL. Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; }

        // Unity 4: one handler, replaced by each call (null removes it).
        public static void RegisterLogCallback(LogCallback handler) { s_RegisteredCallback = handler; }

        public static event LogCallback logMessageReceived;

        internal static void CallLogCallbacks(string condition, string stackTrace, LogType type)
        {
            LogCallback a = s_RegisteredCallback;
            LogCallback b = logMessageReceived;
            if (a != null)
                a(condition, stackTrace, type);
            if (b != null)
                b(condition, stackTrace, type);
        }

        internal static bool HasLogCallbacks { get { return s_RegisteredCallback != null || logMessageReceived != null; } }
    }

    public sealed class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }

        /// <summary>
        /// This stub ignores context. Unity uses it to point at that object from the Console entry,
        /// and the other context overloads do the same here.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }

        public static void LogWarning(object message) { Write(LogType.Warning, message); }

        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }

        public static void LogError(object message) { Write(LogType.Error, message); }

        public static void LogError(object message, Object context) { Write(LogType.Error, message); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null)
                return;
            Console.Error.WriteLine(exception.ToString());
            if (Application.HasLogCallbacks)
                Application.CallLogCallbacks(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        /// <summary>
        /// These DrawLine and DrawRay overloads draw nothing. Unity draws the lines in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
                Console.Out.WriteLine(text);
            else
                Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : "Error: ") + text);
            if (Application.HasLogCallbacks)
                Application.CallLogCallbacks(text, new System.Diagnostics.StackTrace(2, false).ToString(), type);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        // Settable for tests.
        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;

        public static float dpi { get; set; } = 96f;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static Resolution currentResolution
        {
            // This stub always reports 60 Hz. Unity reports the display's actual refresh rate.
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }
    }

    public sealed class SystemInfo
    {
        /// <summary>
        /// This stub gives a fixed model name. Unity gives the device's hardware model.
        /// </summary>
        public static string deviceModel { get { return "UnityStandIn"; } }

        public static string deviceName { get { return Environment.MachineName; } }

        /// <summary>
        /// This stub builds the value from the machine name. Unity gives a hardware-based
        /// identifier.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.ToLowerInvariant(); } }

        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }
}
