// Stand-in for UnityEngine.SystemInfo, Screen, SleepTimeout, Input, KeyCode and Caching: a made-up device with nothing pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        // A made-up id that stays the same for the whole process.
        public static string deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 326f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

    public sealed class Input
    {
        static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>();

        // For the host and tests (e.g. KeyCode.Escape, the back key): the key reads as pressed down during the next frame only.
        public static void PressKey(KeyCode key) { pressedFrame[key] = Time.frameCount + 1; }

        // A fresh engine forgets the presses: frame numbers start again from 0.
        internal static void Reset() { pressedFrame.Clear(); mouseDownFrame = -1; }
        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition = Vector3.zero;
        public static int touchCount { get { return 0; } }

        public static bool GetKeyDown(KeyCode key) { int frame; return pressedFrame.TryGetValue(key, out frame) && frame == Time.frameCount; }
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        static int mouseDownFrame = -1;

        // For tests: a tap at that screen point, the left button read as pressed down during the next frame only.
        public static void PressMouse(Vector3 position) { mousePosition = position; mouseDownFrame = Time.frameCount + 1; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDownFrame == Time.frameCount; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public sealed class Caching
    {
        static readonly HashSet<string> cached = new HashSet<string>();

        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, int version) { lock (cached) return cached.Contains(url + "#" + version); }

        public static bool ClearCache() { lock (cached) cached.Clear(); return true; }

        internal static void MarkCached(string url, uint version) { lock (cached) cached.Add(url + "#" + version); }
    }
}
