// Stand-in of the Unity engine (UnityEngine.Input, Screen, SleepTimeout, SystemInfo): no input device, a 960x640 screen, a fixed headless device.
namespace UnityEngine
{
    /// <summary>Nothing is ever pressed or touched.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static Touch GetTouch(int index) { return new Touch(); }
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
