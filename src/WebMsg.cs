/*
 * Base message for subclasses. It stores the action URL, GUID, error code and a callback, while
 * Serialize, Read and UseJsonValue are do-nothing defaults meant to be overridden. The GUID starts
 * empty, and MsgName falls back to ToString.
 */
using GLib;
using System;

/// <summary>
/// 消息基类
/// </summary>
public class WebMsg : IWebMsg
{
	#region IWebMsg Members
	private string m_ActionURL;
	private string m_GUID = string.Empty;
	private ErrorCode m_ErrorCode;
	private Action<WebService.CWebServiceResult> m_Callback;

	#endregion

	/// <summary>
	/// The action URL is the only value set at construction.
	/// </summary>
	public WebMsg( string actionURL )
	{
		ActionUrl = actionURL;
	}

	#region Override IWebMsg Members
	public string GUID {
		set { m_GUID = value; }
		get { return m_GUID; }
	}

	public ErrorCode ErrorCode {
		set { m_ErrorCode = value; }
		get { return m_ErrorCode; }
	}

	public virtual string MsgName { get { return ToString(); } }

	public string ActionUrl {
		set { m_ActionURL = value; }
		get { return m_ActionURL; }
	}

	public virtual bool Serialize(GLib.GUtJsSerializer serial)
	{
		return true;
	}

	public virtual bool Read(CJsonValue val)
	{
		return true;
	}

	public virtual bool UseJsonValue {
		get { return false; }
	}

	public Action<WebService.CWebServiceResult> Callback {
		set { m_Callback = value;  }
		get { return m_Callback; }
	}
	#endregion
}
