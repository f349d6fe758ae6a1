// Stand-in for Unity's engine: Time, Input (driven by the host), Application, Screen, SystemInfo,
// PlayerPrefs (kept in a file under persistentDataPath), Debug (prints to the console).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Time and Input change only through Time.Advance, Input.EndFrame and the host's PressKey and
    /// SetTouch calls, while the other classes return fixed values, write to the console, or keep
    /// PlayerPrefs in a text file that is rewritten on every change.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Follows unscaledTime, so it grows only through Advance and not with wall-clock time as
        /// in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Equals time and is never reset, unlike Unity, which restarts it when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum KeyCode { None, Escape, Return, Space, Backspace, Tab, Menu, LeftArrow, RightArrow, UpArrow, DownArrow, Mouse0 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static int touchCount { get { return touchList.Count; } }

        public static Touch[] touches { get { return touchList.ToArray(); } }

        public static Touch GetTouch(int index) { return touchList[index]; }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// The button number is ignored and any touch in the Began phase counts, whereas Unity
        /// tracks each mouse button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return touchList.Any(t => t.phase == TouchPhase.Began); }

        public static bool GetMouseButtonUp(int button) { return touchList.Any(t => t.phase == TouchPhase.Ended); }

        public static bool GetMouseButton(int button) { return touchList.Count > 0; }

        // A key press the host hands in: down on the next frame, up on the one after.
        public static void PressKey(KeyCode key)
        {
            down.Add(key);
            held.Add(key);
        }

        // A touch the host hands in for the next frame: a finger already down moves to the position.
        public static void SetTouch(Vector2 position, bool isDown, int finger = 0)
        {
            int i = touchList.FindIndex(x => x.fingerId == finger);
            Touch t = i >= 0 ? touchList[i] : new Touch();
            t.fingerId = finger;
            t.deltaPosition = i >= 0 ? position - t.position : Vector2.zero;
            t.position = position;
            t.phase = !isDown ? TouchPhase.Ended : i >= 0 ? TouchPhase.Moved : TouchPhase.Began;
            t.tapCount = 1;
            if (i >= 0) touchList[i] = t;
            else touchList.Add(t);
            mousePosition = position;
        }

        public static void ResetInputAxes() { down.Clear(); held.Clear(); }

        internal static void EndFrame()
        {
            up.Clear();
            foreach (KeyCode k in down) { up.Add(k); held.Remove(k); }
            down.Clear();
            for (int i = touchList.Count - 1; i >= 0; i--)
            {
                Touch t = touchList[i];
                if (t.phase == TouchPhase.Ended) touchList.RemoveAt(i);
                else { t.phase = TouchPhase.Stationary; touchList[i] = t; }
            }
        }
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, OSXEditor, OSXPlayer, Android, IPhonePlayer, LinuxPlayer }

    public enum SystemLanguage { Korean, English, Unknown }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string dataPath;

        /// <summary>
        /// Platform, language, mobile and editor flags and version are fixed values here, where
        /// Unity reports the running device and build.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isMobilePlatform { get { return true; } }

        public static bool isEditor { get { return false; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.Korean; } }

        public static int targetFrameRate { get; set; }

        public static string version { get { return "1.0"; } }

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Path.GetTempPath(), "starfall");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        public static void Quit() { Engine.Quit(); }

        /// <summary>
        /// Only prints the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            callback("", false, "advertising id not supported");
            return false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720, where Unity reports the current screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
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
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        /// <summary>
        /// Each setter rewrites the whole file at once, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            int v;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string s;
            float v;
            return Values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void Log(object message, Object context) { Log(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Engine.Exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }

        /// <summary>
        /// Empty in this stub; Unity draws the line in the Scene view in the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
