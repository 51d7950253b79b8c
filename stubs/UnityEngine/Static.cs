// Stand-ins for Unity's static services: Time (frames of fixed length), Application (an Android
// phone; persistentDataPath from GAME_DATA_DIR), Screen, Input (given by the host), PlayerPrefs
// (kept in a file across a restart), Debug (prints the log) and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode
    {
        None = 0, Escape = 27, Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Mouse0 = 323
    }

    public static class Time
    {
        public static float deltaTime { get { return Host.FrameTime; } }
        public static float time { get { return Host.Time; } }
        /// <summary>
        /// Gives the same value as time here, while Unity measures real time apart from timeScale.
        /// </summary>
        public static float realtimeSinceStartup { get { return Host.Time; } }
        public static int frameCount { get { return Host.FrameCount; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Logged(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return Host.SystemLanguage; } }
        public static NetworkReachability internetReachability { get { return Host.Reachability; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                var dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "gamedata");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url) { Debug.Log("[url] " + url); }
        public static void Quit() { Debug.Log("[app] quit"); Host.Quit(); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return Host.ScreenWidth; } }
        public static int height { get { return Host.ScreenHeight; } }
        public static float dpi { get { return Host.ScreenDpi; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch touch;
        static bool touching, touchDown, touchUp;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchPressureSupported { get { return false; } }
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touching || touchUp ? 1 : 0; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || (key == KeyCode.Mouse0 && touching); }
        /// <summary>
        /// Mouse0 does not follow touches here, unlike GetKey; in Unity GetKeyDown(KeyCode.Mouse0)
        /// matches GetMouseButtonDown(0).
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return button == 0 && touching; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && touchDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && touchUp; }
        /// <summary>
        /// Any index gives the one touch here when a touch is present; in Unity an index at or
        /// above touchCount throws.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            if (touchCount == 0) throw new ArgumentException("Index out of bounds.");
            return touch;
        }

        internal static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        internal static void Release(KeyCode key) { held.Remove(key); up.Add(key); }

        internal static void Touch(Vector3 screenPos, TouchPhase phase)
        {
            mousePosition = screenPos;
            touch = new Touch { position = screenPos, phase = phase, pressure = 1f, maximumPossiblePressure = 1f };
            touchDown = phase == TouchPhase.Began;
            touchUp = phase == TouchPhase.Ended;
            touching = phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            touchDown = touchUp = false;
        }

        internal static void Reset() { held.Clear(); EndFrame(); touching = false; mousePosition = Vector3.zero; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        /// <summary>
        /// A value stored with SetString that parses as a whole number is returned here; Unity
        /// keeps the types apart and gives the default.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { string v; int r; return Values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        internal static void Reload() { values = null; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.WriteLine(message); Application.Logged(message?.ToString(), "", LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); Application.Logged(message?.ToString(), "", LogType.Warning); }
        public static void LogError(object message)
        {
            Host.Errors.Add(message?.ToString());
            Console.WriteLine("[error] " + message);
            Application.Logged(message?.ToString(), Environment.StackTrace, LogType.Error);
        }
        public static void LogException(Exception exception)
        {
            Host.Errors.Add(exception.ToString());
            Console.WriteLine("[exception] " + exception);
            Application.Logged(exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "Headless " + Environment.OSVersion.Platform; } }
    }
}
