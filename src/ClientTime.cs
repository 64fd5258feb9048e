/*
 * Reports the local machine's current offset from UTC and the current local time carrying that
 * same offset.
 */
using System;

public static class ClientTime {
	public static TimeSpan UtcOffset {
        	get { return DateTimeOffset.Now.Offset; }
    	}
    	public static DateTimeOffset Now {
        	get { return new DateTimeOffset(DateTimeOffset.Now.Ticks, DateTimeOffset.Now.Offset); }
    	}
}
