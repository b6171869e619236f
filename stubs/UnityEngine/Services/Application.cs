// Stand-in for UnityEngine.Application, RuntimePlatform, SystemLanguage and PlayerPrefs: the app's settings and events, prefs kept in memory.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string dataPath;

        public static string version = "1.0.0";
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying = true;
        public static int targetFrameRate = -1;
        // Every URL given to OpenURL, in order, for the host and tests to read.
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    // Unlike Unity's fixed per-app folder, which keeps its files between runs,
                    // this stub uses a new temp folder for each process id, so saved files do not
                    // carry over to the next run.
                    dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            // Unlike Unity, which opens the URL in the device's browser or handler, this stub only
            // logs the URL and records it.
            openedURLs.Add(url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // This stub only sets a flag and the process keeps running, unlike Unity, where Quit
            // closes the player.
            quitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
                handler(condition, stackTrace, type);
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { prefs.Remove(key); }
        public static void DeleteAll() { prefs.Clear(); }
        /// <summary>
        /// Save does nothing and prefs live only in memory, so they are lost when the process ends,
        /// unlike Unity, which writes them to disk.
        /// </summary>
        public static void Save() { }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            
                return prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }
    }
}
