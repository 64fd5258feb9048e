using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace WebProtocol
{
	/// <summary>
	/// UnityEngine.WWW
	/// </summary>
	public class CHttpImp_WWW : CHttpImp
	{
		/// <summary> Whether it has timed out. </summary>
		private bool hasTimedOut = false;

		public CHttpImp_WWW()
		{

		}

		public override void DoRequest()
		{
			string cookieHeader = CWebCommon.GetCookieHeader( url );
			if ( cookieHeader != string.Empty ) {
				headers["Cookie"] = cookieHeader;
			}

			WWWForm wwwForm = null;
			// Only POST builds a form; every other method is sent as a plain GET.
			if ( method.ToUpper() == "POST" ) {
				wwwForm = new WWWForm();
				if ( data != null ) {
					foreach ( var kvp in data ) {
						if ( kvp.Value is string ) {
							wwwForm.AddField( kvp.Key, kvp.Value as string );
						} else if ( kvp.Value is byte[] ) {
							wwwForm.AddBinaryData( kvp.Key, kvp.Value as byte[] );
						}
					}
				}
			} else { // GET
				string urlQueryData = CWebCommon.BuildQueryString( data );
				// A '&' is added when the URL already has a query, else a '?', even when data is empty.
				url = url + (url.Contains( "?" ) ? "&" : "?") + urlQueryData;
			}

			WWW www = (wwwForm == null) ?
				new WWW( url ) :
			    new WWW( url, wwwForm.data, new System.Collections.Hashtable( headers ) );

			StartTimer( (state) => {
				www.Dispose();
				hasTimedOut = true;
			} );

			if ( async ) {
				CDaemon<CHttp>.Instance.StartCoroutine( _AsyncRequest( www ) );
			} else {
				while ( !hasTimedOut && !www.isDone ) { }
				DoRespond( www );
			}

		}

		IEnumerator _AsyncRequest( WWW www )
		{
			yield return www;
			DoRespond( www );
		}

		public override void DoRespond( params object[] response )
		{
			WWW www = response[0] as WWW;
			if ( !hasTimedOut && www.isDone ) {
				respHeaders = www.responseHeaders;
				// statusCode stays null when the response has no STATUS entry.
				respHeaders.TryGetValue( "STATUS", out this.statusCode );
				try {
					if ( !String.IsNullOrEmpty( www.error ) ) {
						respBytes = null;
						respText = string.Empty;
						error = www.error;
					} else {
						respBytes = www.bytes;
						respText = www.text;
						error = string.Empty;
					}
					if ( respHeaders.ContainsKey( "SET-COOKIE" ) ) {
						CookieContainer container = new CookieContainer();
						Uri uri = new Uri( url );
						// The Set-Cookie text is parsed against the request URL and then merged
						// into the shared store under that host.
						container.SetCookies( uri, respHeaders["SET-COOKIE"] );

						CWebCommon.SetCookies( url, container.GetCookies( uri ) );
					}
				} catch ( Exception ex ) {
					error = ex.Message;
				}
			} else {
				// Reached when the timer fired first or the request had not finished.
				error = "Timeout";
			}
			OnComplete();
		}
	}
}
