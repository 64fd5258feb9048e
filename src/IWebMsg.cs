using System;

/// <summary>
/// A game request and its reply in one object: WebAPI writes it through Serialize (WriteMode) and
/// sends it to ActionUrl with GUID as qid; the reply is read back into it by Serialize (read mode)
/// or, when UseJsonValue is set, by Read.
/// </summary>
public interface IWebMsg
{
	string GUID { get; set; }

	ErrorCode ErrorCode { get; set; }

	string MsgName { get; }

	string ActionUrl { get; set; }

	bool Serialize( GLib.GUtJsSerializer serial );

	bool Read( CJsonValue val );

	bool UseJsonValue { get; }

	Action<WebService.CWebServiceResult> Callback { get; set; }
}
