namespace GLib
{
    /// <summary>
    /// The studio library's log output, handed on to Unity's log.
    /// </summary>
    public static class GUtDebug
    {
        public static void Print(string message, DebugLevel level)
        {
            if (level == DebugLevel.Error)
            {
                UnityEngine.Debug.LogError(message);
            }
            else
            {
                UnityEngine.Debug.Log(message);
            }
        }
    }
}
