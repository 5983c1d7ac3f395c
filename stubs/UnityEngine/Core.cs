// Stand-in for UnityEngine's Time, Debug and Application (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_Fixed, s_LevelLoad;
        internal static float s_Delta, s_UnscaledDelta, s_Smooth = 1f / 60f;
        internal static bool s_InFixed;
        internal static float s_TimeScale = 1f;
        internal static void Reset() { s_Time = s_Unscaled = s_Fixed = s_LevelLoad = 0; s_Delta = s_UnscaledDelta = 0; s_Smooth = 1f / 60f; s_InFixed = false; s_TimeScale = 1; frameCount = 0; fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f; captureFramerate = 0; }

        public static float time => (float)(s_InFixed ? s_Fixed : s_Time);
        public static double timeAsDouble => s_InFixed ? s_Fixed : s_Time;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static double unscaledTimeAsDouble => s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float fixedTime => (float)s_Fixed;
        public static double fixedTimeAsDouble => s_Fixed;
        public static float fixedUnscaledDeltaTime => s_TimeScale > 0 ? fixedDeltaTime / s_TimeScale : fixedDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float smoothDeltaTime => s_Smooth;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0, value); }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static double realtimeSinceStartupAsDouble => s_Unscaled;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoad);
        public static bool inFixedTimeStep => s_InFixed;
        public static int captureFramerate { get; set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in the Editor or in a player built as a
        /// Development Build.
        /// </summary>
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }
        static void Emit(LogType t, string m) { Host.Log?.Invoke(t, m); Application.RaiseLog(m, t); }
        static string Str(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => Emit(LogType.Log, Str(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Emit(LogType.Warning, Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Emit(LogType.Error, Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Emit(LogType.Exception, exception?.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Emit(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Emit(LogType.Assert, Str(message)); }
        /// <summary>
        /// The DrawLine and DrawRay overloads do nothing here, whereas Unity draws the line in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Does nothing here, while Unity pauses the Editor.
        /// </summary>
        public static void Break() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Stadia = 34, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
        Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian,
        Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        internal static readonly List<string> openedUrls = new List<string>();
        internal static bool quitRequested;
        internal static void Reset() { openedUrls.Clear(); quitRequested = false; targetFrameRate = -1; runInBackground = false; systemLanguage = SystemLanguage.English; }

        public static string persistentDataPath => Host.PersistentDataPath;
        public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string temporaryCachePath => System.IO.Path.GetTempPath();
        /// <summary>
        /// The platform and the flags below are fixed values here, unlike Unity, which reports what
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static string version => "1.0";
        public static string productName => "Game";
        public static string companyName => "";
        public static string identifier => "";
        public static string unityVersion => "2021.3";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static bool isQuitting => quitRequested;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<string, string, LogType> logMessageReceived;
        public static void Quit() => Quit(0);
        /// <summary>
        /// No process exits here and exitCode is ignored: the call only consults wantsToQuit,
        /// raises quitting, sets the flag and sends OnApplicationQuit, whereas Unity's player shuts
        /// down.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (quitRequested) return;
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            quitRequested = true;
            quitting?.Invoke();
            Host.SendToAll("OnApplicationQuit", null);
        }
        /// <summary>
        /// Only records the URL, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => openedUrls.Add(url);
        /// <summary>
        /// The stack-trace argument is always empty here, while Unity passes the trace of the
        /// logging call.
        /// </summary>
        internal static void RaiseLog(string msg, LogType t) => logMessageReceived?.Invoke(msg, "", t);
        internal static void ClearEvents() { quitting = null; wantsToQuit = null; logMessageReceived = null; }

        [Obsolete("Use SceneManager.LoadScene")] public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        [Obsolete("Use SceneManager.LoadScene")] public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        [Obsolete("Use SceneManager")] public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
        [Obsolete("Use SceneManager")] public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
    }
}
