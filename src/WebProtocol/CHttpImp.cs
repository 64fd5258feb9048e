using System;
using System.Collections.Generic;
using System.Threading;

namespace WebProtocol
{
	/// <summary>
	/// One HTTP request and its reply. CHttp.Request fills the request fields, DoRequest sends it
	/// and DoRespond fills the reply fields, then calls OnComplete. Each transport (UnityEngine.WWW,
	/// HttpWebRequest, the browser) is a subclass.
	/// </summary>
	public abstract class CHttpImp
	{
		/// <summary>
		/// When on, CHttp logs every request and reply (console command "webdebug").
		/// </summary>
		public static bool debug = false;

		/// <summary> Milliseconds a request may take before the transport gives up with "Timeout". </summary>
		private const int DefaultTimeout = 30000;

		public string url;
		public string method = "POST";
		public Dictionary<string, object> data = new Dictionary<string, object>();
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public string userAgent;
		/// <summary> The body's type for transports that set it themselves (HttpWebRequest). </summary>
		public string contentType = "application/x-www-form-urlencoded";
		public int timeout = DefaultTimeout;
		public bool async = true;

		public string respText = string.Empty;
		public byte[] respBytes;
		/// <summary>
		/// Reply headers; the lookup ignores case, though the WWW transport replaces the table with
		/// its own (names in upper case).
		/// </summary>
		public Dictionary<string, string> respHeaders = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );
		/// <summary> The status as the transport gives it, e.g. "HTTP/1.1 200 OK" or "OK"; null when unknown. </summary>
		public string statusCode;
		/// <summary> Empty or null on success, else why the request failed. </summary>
		public string error;

		/// <summary> Called once the reply is in; set by CHttp.Request. </summary>
		internal Action<CHttpImp> onDone;
		/// <summary> The thread that made the request; a reply finished on another one is handed back to it through CHttp. </summary>
		internal int requestThread;

		private Timer m_Timer;
		private int m_Completed = 0;

		public abstract void DoRequest();

		public abstract void DoRespond( params object[] response );

		/// <summary>
		/// Calls onTimeout (on a worker thread) once timeout milliseconds have passed without the
		/// request completing.
		/// </summary>
		public void StartTimer( Action<object> onTimeout )
		{
			StopTimer();
			m_Timer = new Timer( ( state ) => {
				if ( m_Completed == 0 ) {
					onTimeout( state );
				}
			}, null, timeout, Timeout.Infinite );
		}

		private void StopTimer()
		{
			Timer timer = m_Timer;
			m_Timer = null;
			if ( timer != null ) {
				timer.Dispose();
			}
		}

		/// <summary>
		/// Ends the request: the first call stops the timer and passes the reply on; a second one
		/// (a late reply after a timeout) is ignored.
		/// </summary>
		public void OnComplete()
		{
			if ( Interlocked.Exchange( ref m_Completed, 1 ) != 0 ) {
				return;
			}
			StopTimer();
			if ( Thread.CurrentThread.ManagedThreadId == requestThread ) {
				CHttp.Complete( this );
			} else {
				CHttp.CompleteLater( this );
			}
		}
	}
}
