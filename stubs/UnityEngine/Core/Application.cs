// Stand-in of the Unity engine (UnityEngine.Application and Time): levels from the scene descriptions, the host's time, the player's settings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, FlashPlayer = 15,
        MetroPlayerX86 = 18, WP8Player = 21
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string s_LoadedLevel = string.Empty;
        static string s_PersistentDataPath;

        /// <summary>
        /// Fixed at Android in this stub, where Unity reports the platform the player runs on;
        /// isEditor, isPlaying and isWebPlayer are fixed the same way.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        /// <summary>Set by Quit; the host reads it and stops.</summary>
        public static bool QuitRequested { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static string dataPath { get { return Engine.DataPath; } }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static string loadedLevelName { get { return s_LoadedLevel; } }
        public static bool isLoadingLevel { get { return Engine.LoadingLevel; } }

        internal static void SetLoadedLevel(string name) { s_LoadedLevel = name; }

        internal static void Reset()
        {
            s_LoadedLevel = string.Empty;
            QuitRequested = false;
        }

        public static void LoadLevel(string name) { Engine.RequestLevel(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevel(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLevel(name, true); }

        /// <summary>
        /// Only logs the URL here, where Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void ExternalEval(string script) { }
        public static void Quit() { QuitRequested = true; }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get { return Engine.FrameCount; } }

        static float s_LevelLoadTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // Grows by the host's step only, unlike Unity, where it follows the real clock.
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded() { s_LevelLoadTime = time; }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            timeScale = 1f;
            s_LevelLoadTime = 0f;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text;
        [SerializeField] byte[] m_Bytes;

        public TextAsset() { }

        internal TextAsset(string name, byte[] bytes)
        {
            RawName = name;
            m_Bytes = bytes;
            m_Text = System.Text.Encoding.UTF8.GetString(bytes);
            if (m_Text.Length > 0 && m_Text[0] == '\uFEFF') m_Text = m_Text.Substring(1);
        }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return m_Bytes; } }
    }
}
