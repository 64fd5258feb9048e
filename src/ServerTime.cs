using System;
using System.Diagnostics;
using WebService;

/// <summary>
/// The game server's clock. Initialize sets it from the server's own "now" (login, player/getTimeNow),
/// which also gives the server's UTC offset, so Now.Date is the server's day. Before that it follows
/// the Date header of the last reply (CWebService), and before any reply the local clock.
/// </summary>
public static class ServerTime
{
	private static readonly Stopwatch m_Stopwatch = Stopwatch.StartNew();

	private static bool m_Initialized = false;
	private static DateTimeOffset m_SyncedTime;
	private static TimeSpan m_SyncedAt;
	private static TimeSpan m_Offset = DateTimeOffset.Now.Offset;

	/// <summary>
	/// Takes now as the server's current time; the clock runs on from it.
	/// </summary>
	public static void Initialize( DateTimeOffset now )
	{
		m_SyncedTime = now;
		m_SyncedAt = m_Stopwatch.Elapsed;
		m_Offset = now.Offset;
		m_Initialized = true;
	}

	/// <summary>
	/// The server's current time, at the server's UTC offset.
	/// </summary>
	public static DateTimeOffset Now
	{
		get {
			if ( m_Initialized ) {
				return m_SyncedTime + ( m_Stopwatch.Elapsed - m_SyncedAt );
			}
			if ( CWebService.isTimeSynced ) {
				return ConvertUnixTime( CWebService.tServerTime );
			}
			return DateTimeOffset.Now.ToOffset( m_Offset );
		}
	}

	/// <summary>
	/// The server's current time as a Unix time stamp (seconds).
	/// </summary>
	public static long TimeStamp
	{
		get { return Now.ToUnixTimeSeconds(); }
	}

	/// <summary>
	/// A Unix time stamp (seconds) at the server's UTC offset.
	/// </summary>
	public static DateTimeOffset ConvertUnixTime( long timeStamp )
	{
		return DateTimeOffset.FromUnixTimeSeconds( timeStamp ).ToOffset( m_Offset );
	}
}
