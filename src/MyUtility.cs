using System;

/// <summary>
/// Unix time stamps (whole seconds since 1970-01-01 00:00 UTC) to and from DateTime.
/// </summary>
public static class MyUtility
{
	/// <summary>
	/// The time stamp of a DateTime; a local (or unspecified) time is taken as the machine's local time.
	/// </summary>
	public static long DateTimeToTimeStamp( this DateTime time )
	{
		return new DateTimeOffset( time.ToUniversalTime() ).ToUnixTimeSeconds();
	}

	/// <summary>
	/// The UTC DateTime of a time stamp.
	/// </summary>
	public static DateTime TimeStampToUniversalTime( this long timeStamp )
	{
		return DateTimeOffset.FromUnixTimeSeconds( timeStamp ).UtcDateTime;
	}
}
