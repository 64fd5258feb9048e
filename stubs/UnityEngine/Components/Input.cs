// Stand-in of the Unity engine (UnityEngine.Input, Screen, SleepTimeout, SystemInfo): no input device but the host's
// fingers (Engine.Touch), a 960x640 screen, a fixed headless device.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>No key, button or axis is ever pressed; the touches are the fingers the host puts down through Engine.Touch.</summary>
    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        /// <summary>A finger begins, moves or ends this frame; a new finger begins wherever the phase says.</summary>
        internal static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Touch touch = new Touch();
            touch.fingerId = fingerId;
            touch.position = position;
            int i = s_Touches.FindIndex(delegate(Touch t) { return t.fingerId == fingerId; });
            if (i < 0 && phase == TouchPhase.Ended) return;
            touch.phase = i < 0 ? TouchPhase.Began : phase;
            if (i < 0) s_Touches.Add(touch);
            else s_Touches[i] = touch;
        }

        /// <summary>After a frame: a finger that began or moved rests, one that ended is gone.</summary>
        internal static void NextFrame()
        {
            s_Touches.RemoveAll(delegate(Touch t) { return t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled; });
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch touch = s_Touches[i];
                touch.phase = TouchPhase.Stationary;
                s_Touches[i] = touch;
            }
        }

        internal static void Clear() { s_Touches.Clear(); }
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static string[] GetJoystickNames() { return new string[0]; }
    }

    public static class Screen
    {
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
        public static float dpi { get { return 160f; } }
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The same device on every run, so data the game encrypts with the device id stays readable.</summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "5ec7a1d3b0f24c6e9a8d1f3b7c2e4a60"; } }
        public static string deviceModel { get { return "UnityEngine Stand-in Headless"; } }
        public static string deviceName { get { return "<unknown>"; } }
        public static string operatingSystem { get { return "Android OS 4.4.2 / API-19 (KOT49H/headless)"; } }
    }
}
