// Stand-in for Unity's Time, Application, Screen, Debug and Input (engine not rebuilt). Time follows the engine
// loop's fixed clock only; Debug prints lines to stdout, and isDebugBuild is true when the environment variable
// GAME_DEBUG_BUILD is 1; Input is fed by the stand-in setters marked below.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static double s_time, s_unscaled;
        static float s_step = 0.02f;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get => s_step; set => s_step = value; }
        /// <summary>
        /// Every frame here lasts exactly fixedDeltaTime, so in Update deltaTime is always
        /// fixedDeltaTime times timeScale, unlike Unity, where it measures the real length of the
        /// last frame.
        /// </summary>
        public static float deltaTime => s_step * timeScale;
        public static float unscaledDeltaTime => s_step;
        public static float fixedTime => (float)s_time;
        public static float time => (float)s_time;
        public static float unscaledTime => (float)s_unscaled;
        /// <summary>
        /// Follows the simulated unscaled clock rather than the wall clock as in Unity, so it only
        /// moves when Advance runs, however long a frame really takes.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_unscaled;
        public static int frameCount { get; private set; }

        internal static void Advance() { frameCount++; s_time += s_step * timeScale; s_unscaled += s_step; }
        internal static void ResetClock() { frameCount = 0; s_time = s_unscaled = 0; s_step = 0.02f; timeScale = 1f; }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Comes from GAME_VERSION or is fixed at 1.0, while Unity returns the version set in the
        /// player settings.
        /// </summary>
        public static string version => Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0";
        /// <summary>
        /// Always Android here, whatever the real platform, unlike Unity.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name ?? "";
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => EngineLoop.Quit();

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            try { logMessageReceived?.Invoke(condition, stack, type); } catch (Exception) { }
        }
    }

    public static partial class Screen
    {
        /// <summary>
        /// Width, height and dpi are fixed values here, unlike Unity, which reports the real
        /// display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static float dpi => 400f;
    }

    public static partial class Debug
    {
        public static bool isDebugBuild => Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1";

        static void Write(string prefix, object message, LogType type, string stack = "")
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) => Write("", message, LogType.Log);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("Error: ", message, LogType.Error);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("Error: " + exception);
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        /// <summary>
        /// DrawLine and DrawRay draw nothing here; Unity draws these lines in the editor's Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
    }

    // Stand-in setters (for the start program and tests): SetKey, SetMouseButton, SetMousePosition, SetAxis,
    // SetTouches. Key/button "down"/"up" hold until the end of the next frame; touches and axes hold until changed.
    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static Touch[] s_touches = new Touch[0];

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an
        /// axis not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static Touch GetTouch(int index) => s_touches[index];

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_held.Add(key)) s_down.Add(key);
            else if (!pressed && s_held.Remove(key)) s_up.Add(key);
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetAxis(string axisName, float value) => s_axes[axisName] = value;
        public static void SetTouches(params Touch[] touches) => s_touches = touches ?? new Touch[0];

        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }
        internal static void ResetAll() { s_held.Clear(); EndFrame(); s_axes.Clear(); s_touches = new Touch[0]; mousePosition = Vector3.zero; }
    }
}
