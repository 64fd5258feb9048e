namespace GLib
{
    /// <summary>
    /// How serious a GUtDebug message is.
    /// </summary>
    public enum DebugLevel
    {
        Error,
    }
}
