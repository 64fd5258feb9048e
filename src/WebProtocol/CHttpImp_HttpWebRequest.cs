/*
 * Sends HTTP requests with System.Net.HttpWebRequest. DoRequest URL-encodes the string entries of
 * data into a form string. For POST that string is the body; otherwise it is appended to the URL.
 * Headers and stored cookies are copied onto the request, which then either blocks or uses the
 * Begin/End async calls with a timer that aborts it. Every outcome, including web and URL-format
 * exceptions, goes through DoRespond, which records status, headers, body and cookies and then
 * calls OnComplete.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Collections.Generic;
using UnityEngine;

namespace WebProtocol
{
	/// <summary>
	/// System.Net.HttpWebRequest
	/// </summary>
	public class CHttpImp_HttpWebRequest : CHttpImp
	{
		static System.Net.Security.RemoteCertificateValidationCallback rx = null;

		public CHttpImp_HttpWebRequest()
		{
			
		}

		public override void DoRequest()
		{
			bool isPOST = method.ToUpper() == "POST";

			List<string> dataList = new List<string>();
			foreach ( var v in data ) {
				// Non-string values are left out of both the body and the query.
				if ( v.Value is string ) {
					dataList.Add( string.Format( "{0}={1}", v.Key, WWW.EscapeURL( (v.Value as string) ) ) );
				}
			}
			string dataString = string.Join( "&", dataList.ToArray() );
			byte[] byteArray = Encoding.UTF8.GetBytes( dataString );
			// http://docs.unity3d.com/ScriptReference/WWW.EscapeURL.html

			string symbol = url.IndexOf( "?" ) == -1 ? "?" : "&";
			url += isPOST || dataString == string.Empty ? string.Empty : symbol + dataString;

			try
			{
				HttpWebRequest request = WebRequest.Create( url ) as HttpWebRequest;
				
				request.UserAgent = userAgent;
				request.Method = method;
				request.ContentLength = isPOST ? byteArray.Length : 0;
				request.ContentType = contentType;
				request.Timeout = timeout;
				foreach ( var v in headers ) {
					try {
						// Headers that must be set through properties, such as Content-Type, make
						// Set throw ArgumentException and are skipped.
						request.Headers.Set( v.Key, v.Value );
					} catch ( ArgumentException ) { }
				}

				// A fresh container makes the response expose its Set-Cookie values through
				// resp.Cookies; outgoing cookies go out in the explicit Cookie header.
				request.CookieContainer = new CookieContainer();
				if ( CWebCommon.GetCookieHeader( url ) != string.Empty ) {
					request.Headers.Add( "Cookie", CWebCommon.GetCookieHeader( url ) );
				}
				
				// headers is refilled with what the request will actually send, including the
				// Cookie header.
				headers.Clear();
				foreach ( string key in request.Headers.AllKeys ) {
					headers[key] = request.Headers.Get( key );
				}

				if ( async ) {
					// Aborting makes the pending async call end in an exception, which DoRespond
					// records as the error.
					StartTimer( ( state ) => { request.Abort(); } );
					if ( isPOST ) {
						request.BeginGetRequestStream( ( strmResult ) => {
							try {
								using ( var strm = request.EndGetRequestStream( strmResult ) ) {
									strm.Write( byteArray, 0, byteArray.Length );
								}
								request.BeginGetResponse( ( result ) => {
									DoRespond( request, result );
								}, null );
							} catch ( WebException ex ) {
								DoRespond( ex );
							}
						}, null );
					} else {
						request.BeginGetResponse( ( result ) => {
							DoRespond( request, result );
						}, null );
					}
				} else {
					if ( isPOST ) {
						using ( var strm = request.GetRequestStream() ) {
							strm.Write( byteArray, 0, byteArray.Length );
						}
					}
					// In synchronous mode the blocking GetResponse runs inside DoRespond.
					DoRespond( request, null );
				}
			}
			catch ( Exception ex ) {
				if ( ex is WebException || ex is UriFormatException ) {
					DoRespond( ex );
				} else {
					// Only WebException and UriFormatException become a response; other exceptions
					// propagate to the caller.
					throw;
				}
			}
			
		}

		public override void DoRespond( params object[] response )
		{
			if ( response[0] is Exception ) {
				Exception ex = response[0] as Exception;
				error = ex.Message;
			} else {
				HttpWebRequest request = response[0] as HttpWebRequest;
				IAsyncResult result = response[1] as IAsyncResult;
				HttpWebResponse resp = null;
				try {
					if ( result != null ) {
						resp = request.EndGetResponse( result ) as HttpWebResponse;
					} else {
						resp = request.GetResponse() as HttpWebResponse;
					}
				} catch ( WebException e ) {
					// A protocol error such as 404 still carries a response, so its status,
					// headers and body are read while error keeps the message.
					if ( e.Status == WebExceptionStatus.ProtocolError ) {
						resp = e.Response as HttpWebResponse;
					}
					error = e.Message;
				}
				if ( resp != null ) {
					// StatusCode.ToString gives the enum name, such as OK or NotFound, not the
					// number.
					statusCode = resp.StatusCode.ToString();
					foreach ( string key in resp.Headers.AllKeys ) {
						respHeaders[key] = resp.Headers.Get( key );
					}

					using ( StreamReader reader = new StreamReader( resp.GetResponseStream() ) ) {
						respText = reader.ReadToEnd();
					}
					if ( resp.Cookies != null ) {
						CWebCommon.SetCookies( url, resp.Cookies );
					}
				}
			}
			OnComplete();
		}

	}
}
