/// <summary>
/// Shared value sets of the battle's tables.
/// </summary>
public static class InfoDefine
{
    /// <summary>
    /// Scene table DayOrNight column.
    /// </summary>
    public enum DayAndNight
    {
        DayTime = 0,
    }
}
