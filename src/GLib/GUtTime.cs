using System;

namespace GLib
{
    /// <summary>
    /// Unix time stamps: whole seconds since 1970-01-01 00:00 UTC.
    /// </summary>
    public static class GUtTime
    {
        /// <summary>
        /// The current time as a time stamp.
        /// </summary>
        public static long TimeStamp
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        /// <summary>
        /// The local date and time of a time stamp.
        /// </summary>
        public static DateTime TimeStampToLocalTime(long timeStamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
        }
    }
}
