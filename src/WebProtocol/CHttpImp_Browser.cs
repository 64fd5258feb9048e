/*
 * Sends HTTP requests through the hosting web page. DoRequest fills a jQuery $.ajax script with
 * the JSON-encoded request fields, registers itself under a new GUID in a static table, and runs
 * the script with Application.ExternalEval. The page's completion handler sends a JSON message
 * back to Unity. OnRecvBrowserMsg then looks up the request by GUID, passes the message to
 * DoRespond and removes the entry. DoRespond also accepts a plain string for failure and timeout,
 * and every path ends in OnComplete.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace WebProtocol
{
	/// <summary>
	/// WebBrowser used jquery $.ajax.
	/// Without CORS config, it only works in desktops.
	/// </summary>
	public class CHttpImp_Browser : CHttpImp
	{
		/// <summary>
		/// Pending requests keyed by GUID. An entry is removed on reply or on timeout, so a reply
		/// arriving after a timeout is ignored.
		/// </summary>
		private static Dictionary<string, CHttpImp_Browser> requestList  = new Dictionary<string, CHttpImp_Browser>();

		public CHttpImp_Browser()
		{

		}

		public override void DoRequest()
		{
			if ( !Application.isWebPlayer ) {
				DoRespond( "Request failed. CHttpImp_Browser only works in browser." );
				return;
			}

			CDaemon<CHttp>.Create();

			string requestID = Guid.NewGuid().ToString();
			requestList.Add( requestID, this );
			
			// Doubled braces come out of string.Format as literal braces; placeholders {0} to {6}
			// are filled below.
			var eval = @"
				$.ajax({{
					url: {0}, type: {1}, headers: {2}, data: {3}, async: {4}, timeout: {5},
					complete: function ( xhr ) {{
						u.getUnity().SendMessage( '#Daemon', 'OnRecvBrowserMsg', JSON.stringify({{
							requestID: '{6}',
							status: xhr.status,
							header: xhr.getAllResponseHeaders(),
							text: xhr.responseText
						}}) );
					}}
				}});
			";
			string asyncString = async ? "true" : "false";
			// Each field is JSON-serialized so that strings arrive as quoted, escaped JavaScript
			// literals; async and timeout are inserted raw.
			eval = string.Format( eval, Json.Serialize( url ), Json.Serialize( method ), Json.Serialize( headers ), Json.Serialize( data ), asyncString, timeout,
				requestID );

			// On timeout the request reports "Timeout" and leaves the table.
			StartTimer( ( state ) => {
				DoRespond( "Timeout" );
				requestList.Remove( requestID );
			} );

			Application.ExternalEval( eval );
		}
		
		public static void OnRecvBrowserMsg( string msg )
		{
			CJsonValue json = new CJsonValue( msg );
			string requestID = json.Get<string>( "requestID" );
			if ( requestList.ContainsKey( requestID ) ) {
				requestList[requestID].DoRespond( json );
				requestList.Remove( requestID );
			}
		}

		public override void DoRespond( params object[] response )
		{
			if ( response[0] is CJsonValue ) {
				CJsonValue json = response[0] as CJsonValue;
				// The numeric status is stored as text, so 200 becomes "200".
				this.statusCode = json.Get<int>( "status" ).ToString();
				respText = json.Get<string>( "text" );

				/* single/multiple header
				 * Cache-Control: no-cache\r\n
					Pragma: no-cache\r\n
					Content-Length: 240\r\n
					Content-Type: text/html; charset=utf-8\r\n
					Expires: Wed, 15 Jul 2015 05:02:05 GMT\r\n
					Server: Microsoft-IIS/8.0\r\n
					X-AspNet-Version: 4.0.30319\r\n
					X-Powered-By: ASP.NET\r\n
					Set-cookie:
						a=b; path=/
						ASP.NET_SessionId=11; path=/; HttpOnly
					Set-Cookie2:
						a=b; path=/
						ASP.NET_SessionId=11; path=/; HttpOnly
					\r\n */
				string headersString = json.Get<string>( "header" );
				// The header block is split on CRLF, and each line is then split at its first
				// colon; "Content-Type: text/html; charset=utf-8" gives key Content-Type and value
				// "text/html; charset=utf-8".
				string[] headers = headersString.Split(
					new string[] { "\r\n" },
					StringSplitOptions.RemoveEmptyEntries );
				foreach ( string header in headers ) {
					int colon = header.IndexOf( ':' ) + 1;
					if ( colon > 0 ) {
						respHeaders.Add( header.Substring( 0, colon - 1 ).Trim(), header.Substring( colon ).Trim() );
					}
				}
			} else if ( response[0] is string ) {
				respText = response[0] as string;
			}
			OnComplete();
		}

	}
}
