// Stand-in of the Unity engine (UnityEngine.RenderSettings, FogMode, GL): scene render values kept, immediate-mode drawing ignored.
namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    /// <summary>Low-level drawing; nothing is drawn.</summary>
    public static class GL
    {
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
