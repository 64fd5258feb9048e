/// <summary>
/// Result of a game request: the reply's top-level "errorcode" (0 when the key is missing), or
/// Network when the request failed on the way (no reply, or an HTTP error status).
/// </summary>
public enum ErrorCode
{
	OK = 0,
	Success = OK,
	/// <summary> Failure without a more precise cause. </summary>
	Unknown = 1,
	/// <summary> The app is too old (login treats errorcode 2 as this). </summary>
	Version = 2,
	/// <summary> The session (cookie or AUTH_TOKEN) is not valid any more: log in again. </summary>
	Session = 3,
	/// <summary> The request does not fit the player's state. </summary>
	Logical = 4,
	/// <summary> The local data tables are too old (login treats errorcode 6 as this). </summary>
	DataVersion = 6,
	/// <summary> Set by the client alone, never sent by the server. </summary>
	Network = -1,
}

/// <summary>
/// Older names of the error codes, still used by a few pages.
/// </summary>
public static class ERROR
{
	public const ErrorCode NO_ERR = ErrorCode.OK;
}

public static class WebErrorCode
{
	public const ErrorCode Success = ErrorCode.Success;
}

public static class WebHelper
{
	public static class Error
	{
		/// <summary> No error: the request went through. </summary>
		public const ErrorCode Invalid = ErrorCode.OK;
	}
}

public static class Net
{
	public static class Msg
	{
		public static class ErrorCode
		{
			public const global::ErrorCode OK = global::ErrorCode.OK;
		}
	}
}
