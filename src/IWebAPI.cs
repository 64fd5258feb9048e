using System;
using WebService;

/// <summary>
/// Sends IWebMsg requests to the game server at BaseURL.
/// </summary>
public interface IWebAPI
{
	string BaseURL { get; set; }

	bool IsInitialized { get; }

	bool Initialize( string baseURL );

	bool Request( IWebMsg msg, Action<CWebServiceResult> callback, params object[] paramList );

	bool RequestWithUI( IWebMsg msg, Action<CWebServiceResult> callback, params object[] paramList );
}
