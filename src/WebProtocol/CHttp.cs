using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using UnityEngine;

namespace WebProtocol
{
	/// <summary>
	/// Entry point of the HTTP layer and its daemon behaviour (on "#Daemon"): it runs the WWW
	/// coroutines, hands replies finished on worker threads back to the main thread in Update, and
	/// receives the browser's replies.
	/// </summary>
	public class CHttp : CDaemon<CHttp>
	{
		private static readonly Queue<CHttpImp> m_Finished = new Queue<CHttpImp>();

		/// <summary>
		/// Sends one request through the transport impType (a CHttpImp subclass) and calls onDone
		/// with it once the reply, an error or the timeout is in. data holds the form fields (POST)
		/// or the query (GET); contentType null keeps the transport's default.
		/// </summary>
		public static void Request( Type impType, string url, Dictionary<string, object> data, string method, string userAgent, bool async,
			Action<CHttpImp> onDone, string contentType = null, WebHeaderCollection headers = null )
		{
			CHttpImp imp = Activator.CreateInstance( impType ) as CHttpImp;
			imp.url = url;
			imp.data = data != null ? data : new Dictionary<string, object>();
			imp.method = method;
			imp.userAgent = userAgent;
			imp.async = async;
			if ( contentType != null ) {
				imp.contentType = contentType;
			}
			if ( headers != null ) {
				foreach ( string key in headers.AllKeys ) {
					imp.headers[key] = headers[key];
				}
			}
			imp.onDone = onDone;
			imp.requestThread = Thread.CurrentThread.ManagedThreadId;

			if ( async ) {
				// The daemon must exist before a reply can come back on another thread.
				CDaemon<CHttp>.Create();
			}
			if ( CHttpImp.debug ) {
				Debug.Log( string.Format( "[CHttp] {0} {1} {2}", method, url, MiniJSON.Json.Serialize( imp.data ) ) );
			}
			imp.DoRequest();
		}

		/// <summary> Passes a finished request to its caller. </summary>
		internal static void Complete( CHttpImp imp )
		{
			if ( CHttpImp.debug ) {
				Debug.Log( string.Format( "[CHttp] {0} -> {1} {2} {3}", imp.url, imp.statusCode, imp.error, imp.respText ) );
			}
			if ( imp.onDone != null ) {
				imp.onDone( imp );
			}
		}

		/// <summary> Keeps a request finished on a worker thread for the next Update. </summary>
		internal static void CompleteLater( CHttpImp imp )
		{
			lock ( m_Finished ) {
				m_Finished.Enqueue( imp );
			}
		}

		void Update()
		{
			while ( true ) {
				CHttpImp imp;
				lock ( m_Finished ) {
					if ( m_Finished.Count == 0 ) {
						break;
					}
					imp = m_Finished.Dequeue();
				}
				Complete( imp );
			}
		}

		/// <summary> The page's reply to a CHttpImp_Browser request (SendMessage to "#Daemon"). </summary>
		void OnRecvBrowserMsg( string msg )
		{
			CHttpImp_Browser.OnRecvBrowserMsg( msg );
		}
	}
}
