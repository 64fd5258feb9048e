/*
 * Turns messages into web requests. Each call serializes the message with a GUtJsSerializeWrite,
 * then passes its action URL, GUID and printed JSON to CWebService.Request along with the
 * callback. The base URL is stored in CWebService, so setting it here affects every WebAPI.
 * RequestWithUI wraps the request with the show and hide connecting-dialog delegates, which do
 * nothing by default.
 */
using GLib;
using System;
using WebService;

/// <summary>
/// Handle web request.
/// </summary>
public class WebAPI : IWebAPI {

	public delegate void ConnectionAction( string identify );

	/// <summary>
	/// Only Initialize sets this flag; the request methods do not check it.
	/// </summary>
	private bool _initialized = false;

	public WebAPI() {
		// Both delegates start as a do-nothing action so they can be invoked without a null check
		// until real ones are assigned.
		_ShowConnectingDialog = new ConnectionAction( _DummyConnectionAction );
		_HideConnectingDialog = new ConnectionAction( _DummyConnectionAction );
	}

	private ConnectionAction _ShowConnectingDialog;
	public ConnectionAction ShowConnectingDialog {
		set { _ShowConnectingDialog = value; }
		get { return _ShowConnectingDialog; }
	}

	private ConnectionAction _HideConnectingDialog;
	public ConnectionAction HideConnectingDialog {
		set { _HideConnectingDialog = value; }
		get { return _HideConnectingDialog; }
	}

	public string BaseURL {
		get {
			return CWebService.BaseURL;
		}
		set {
			CWebService.BaseURL = value;
		}
	}

	public bool IsInitialized {
		get {
			return _initialized;
		}
	}

	public bool Initialize( string baseURL ) {
		CWebService.BaseURL = baseURL;
		_initialized = true;
		return _initialized;
	}

	private void _DummyConnectionAction( string identify ) {

	}

	public bool Request( IWebMsg msg, Action<CWebServiceResult> callback, params object[] paramList ) {

		GUtJsSerializeWrite jsWrite = new GUtJsSerializeWrite();
		msg.Serialize( jsWrite );

		CWebService.Request( msg.ActionUrl, msg.GUID, jsWrite.JasonData.print(), callback, paramList );

		// The return value does not reflect the outcome of the request.
		return true;
	}

	public bool RequestWithUI( IWebMsg msg, Action<CWebServiceResult> callback, params object[] paramList ) {
		ShowConnectingDialog( msg.ActionUrl );

		GUtJsSerializeWrite jsWrite = new GUtJsSerializeWrite();
		msg.Serialize( jsWrite );

		// Runs the caller's callback first and then hides the dialog, using the action URL as the
		// identifier.
		Action<CWebServiceResult> hideCallback = 
			( CWebServiceResult rslt ) => { 
				callback( rslt );
				HideConnectingDialog( msg.ActionUrl );
			};

		CWebService.Request( msg.ActionUrl, msg.GUID, jsWrite.JasonData.print(), hideCallback, paramList );

		return true;
	}

}
