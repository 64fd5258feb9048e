/*
 * Connects the game to a Java object on Android through AndroidJavaObject and serves as the
 * PaymentKind.Baidu plugin for AndroidStoreManger. Initialize creates the Java object once and
 * passes it this GameObject's name; Login, Recharge and ExitApp call that object, so Initialize
 * must run first. Replies arrive in msgReceiver as JSON whose "tag" picks a handler and whose
 * "data" holds Base64-encoded UTF-8 JSON with a state code. Login results go to the OnBDLogin*
 * delegates, recharge results go to the purchase callbacks bound by SetPaymentMethod, and price
 * queries are answered locally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using GLib;
 
 #region cancel bd sdk 
 public class BDMediator : CDaemon<BDMediator>
 {
	public delegate void _OnBDLoginCaiiBack(string sSid);
	/// <summary>
	/// Joined as bundle name + "." + class name to form the Java class that Initialize constructs.
	/// </summary>
	private const string _bundleName = "com.QualeZa.tools";
	private const string _className = "BDMediator";

	/// <summary>
	/// A static switch; every log it guards is skipped when it is false.
	/// </summary>
	private static bool _PrintDebug = true;
	/// <summary>
	/// Null until Initialize succeeds; Login, Recharge and ExitApp call it without a null check,
	/// and OnDestroy calls ExitApp.
	/// </summary>
	private AndroidJavaObject _mjMediatorObj = null;
	/// <summary>
	/// The UTF-8 encoding that turns the Base64-decoded bytes of each "data" field into JSON text.
	/// </summary>
	private Encoding _Base64Encode = System.Text.Encoding.UTF8;
	
	//[Local public variables declaration]-------------------------------------
	private Game.PaymentKind ThisPayment = Game.PaymentKind.Baidu;
	
	private AndroidCallBack _CallBackSet = new AndroidCallBack();

	/// <summary>
	/// Always "release"; _onRecharge sends it as the "mode" entry of the purchase parameters.
	/// </summary>
	public string mode
	{
		get{ return "release"; }
	}
	/// <summary>
	/// On success the delegate receives "userId:sessionId:userName". On failure it receives an
	/// empty string for a cancel, or the state code as text for a need-login reply.
	/// </summary>
	public _OnBDLoginCaiiBack OnBDLoginSucceed {get;set;}
	public _OnBDLoginCaiiBack OnBDLoginFail {get;set;}
	public _OnBDLoginCaiiBack OnBDLoginChange {get;set;}
	/// <summary>
	/// These forward to _CallBackSet, which lets AndroidStoreManger.SetPaymentMethod bind its
	/// handlers here.
	/// </summary>
	public AndroidCallBack.AndPurchaseSucceed	OnAndPurchaseSucceed
	{
		set{ _CallBackSet.OnAndPurchaseSucceed = value; }
		get{ return _CallBackSet.OnAndPurchaseSucceed; }
	}
	public AndroidCallBack.AndPurchaseFail	OnAndPurchaseFail
	{
		set{ _CallBackSet.OnAndPurchaseFail = value; }
		get{ return _CallBackSet.OnAndPurchaseFail; }
	}
	public AndroidCallBack.AndQueryHanlder AndQueryCallback
	{
		get{ return _CallBackSet.AndQueryCallback; }
		set{ _CallBackSet.AndQueryCallback = value; }
	}
	public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single
	{
		get{ return _CallBackSet.AndQueryCallback_Single; }
		set{ _CallBackSet.AndQueryCallback_Single = value; }
	}
	public AndroidCallBack.AndQueryFail AndQueryFailCallback
	{
		get{ return _CallBackSet.AndQueryFailCallback; }
		set{ _CallBackSet.AndQueryFailCallback = value; }
	}

	/// <summary>
	/// Ignores the ID and uses MonoBehaviour.Invoke to run FalseQuery two seconds later.
	/// </summary>
	public void QueryProduct( string prodcutID )
	{
		UnityEngine.Debug.Log("Baidu QueryProduct : prodcutID = " + prodcutID);
		Invoke("FalseQuery", 2);
	}
	/// <summary>
	/// Answers every ID at once with "ID:-1:￥", which AndroidStoreManger reads as "keep the server
	/// price". Each reply counts one off the query counter, so three IDs take it from 3 to 0 and
	/// complete the query.
	/// </summary>
	public void QueryProduct( List<string> lstProductID )
	{
		foreach(string pID in lstProductID)
		{
			string sData = string.Format("{0}:{1}:{2}" , pID , "-1" , "￥");
			if ( null != AndQueryCallback_Single ) AndQueryCallback_Single(ThisPayment, sData );
		}
	}
	
	/// <summary>
	/// Sends an empty batch: QueryProductSuccess splits "" into one entry with fewer than three
	/// fields and skips it. It then only closes the dialog and fires the query callback.
	/// </summary>
	private void FalseQuery()
	{
	
		if ( null != AndQueryCallback ) AndQueryCallback(ThisPayment, string.Empty );
	
	}

	//[Local functions declaration]---------------------------------------
	static void log( string msg )
	{		
		MonoBehaviour.print( msg );
	}

	/// <summary>
	/// The three helpers return empty text or 0 when the field is absent; the numeric ones cast
	/// field.n, so the int version drops any fraction.
	/// </summary>
	string _jsGetString(JSONObject json, string sFieldName)
	{
		JSONObject field = json.GetField(sFieldName);
		if( null != field )
			return field.str;
		
		return string.Empty;
	}
	int _jsGetInt(JSONObject json, string sFieldName)
	{
		JSONObject field = json.GetField(sFieldName);
		if( null != field )
			return (int)field.n;
		
		return 0;
	}
	
	float _jsGetFloat(JSONObject json, string sFieldName)
	{
		JSONObject field = json.GetField(sFieldName);
		if( null != field )
			return (float)field.n;
		
		return 0;
	}
	//[Public functions declaration]--------------------------------------
	public void Initialize( )
	{
		if(_PrintDebug)Debug.Log("BDMediator Initialize.");
		
		// The null check builds the Java object only once; SetUnityHandler then receives the name
		// of the GameObject that hosts msgReceiver.
		string sclass = _bundleName + "." + _className;
		string sObjectName = base.gameObject.name;
		Debug.Log("BDMediator sclass = " + sclass);
		Debug.Log("BDMediator sObjectName = " + sObjectName);
		
		if(null == _mjMediatorObj) 
		{
			try
			{
				_mjMediatorObj = new AndroidJavaObject(sclass);
			}
			catch (Exception ex)
			{
				Debug.Log("BDMediator Initialize Exception.");
				Debug.Log(ex.ToString());
				Debug.Log("BDMediator Initialize Exception.");
			}
		}
		
		_mjMediatorObj.Call("TestPlugin");	
		_mjMediatorObj.Call("SetUnityHandler", sObjectName);
	}

	public void Login()
	{
		if(_PrintDebug)Debug.Log("BDMediator Login.");
		_mjMediatorObj.Call("Login");

	}

	public void Recharge(int iAmount, int iExchangeRatio, string sPayDesc, string sGamebiName)
	{
		if(_PrintDebug) Debug.Log("BDMediator Recharge.");
		// The arguments pass through unchanged; AndroidStoreManger.PurchaseItem supplies the int
		// price, 10 and "coin".
		_mjMediatorObj.Call("Recharge", iAmount, iExchangeRatio, sPayDesc, sGamebiName);
	}
	//[Public functions declaration]--------------------------------------
	public void msgReceiver(string sJsMsg)
	{
		// The tag defaults to empty, so a message with a missing or unknown tag is ignored.
		if(_PrintDebug)Debug.Log("BDMediator msgReceiver : length = " + (null == sJsMsg ? 0 : sJsMsg.Length));
		
		JSONObject json = new JSONObject(sJsMsg);
		GUtJsSerializeRead serializeObj = new GUtJsSerializeRead(json);
		string sTag = serializeObj.ReadString("tag", string.Empty);
		switch(sTag)
		{
			case "login":
				_onLoginResponse(sJsMsg);
				break;
			case "changeuser":
				_onChangeUser(sJsMsg);
				break;
			case "recharge":
				_onRecharge(sJsMsg);
				break;
		}
	}
	
	private void _onLoginResponse(string sJsMsg)
	{
		JSONObject json = new JSONObject(sJsMsg);
		GUtJsSerializeRead serializeObj = new GUtJsSerializeRead(json);
		string sData = serializeObj.ReadString("data", string.Empty);

		// Convert.FromBase64String throws FormatException when the text is not valid Base64.
		string decData = _Base64Encode.GetString(System.Convert.FromBase64String(sData));
		
		if(_PrintDebug)Debug.Log("BDMediator _onLoginResponse : sData received");
		
		// The state code stays 0 when the field is missing; a code that matches none of the three
		// DkErrorCode checks below raises no delegate.
		int stateCode = 0;
		string userName = string.Empty;
		string userId = string.Empty;
		string userSessionId = string.Empty;
		
		JSONObject jsonData = new JSONObject(decData);
		if(null != jsonData)
		{
			stateCode = _jsGetInt(jsonData, DkProtocolKeys.FUNCTION_STATE_CODE);
			userName = _jsGetString(jsonData, DkProtocolKeys.USER_NAME);
			userId = _jsGetString(jsonData, DkProtocolKeys.USER_ID);
			userSessionId = _jsGetString(jsonData, DkProtocolKeys.USER_SESSIONID);
			if(_PrintDebug)
			{
				Debug.Log("BDMediator _onLoginResponse : userName = " + userName);
				Debug.Log("BDMediator _onLoginResponse : userId = " + userId);
				Debug.Log("BDMediator _onLoginResponse : userSessionId received = " + !string.IsNullOrEmpty(userSessionId));
			}
		}
		
		if(DkErrorCode.DK_LOGIN_SUCCESS == stateCode)
		{
			if(_PrintDebug)Debug.Log("BDMediator _onLoginResponse : DK_LOGIN_SUCCESS");
			
			if( null != OnBDLoginSucceed)
			{
				OnBDLoginSucceed(string.Format("{0}:{1}:{2}", userId, userSessionId, userName));
			}
		}
		else if(DkErrorCode.DK_LOGIN_CANCELED == stateCode)
		{
			if(_PrintDebug)Debug.Log("BDMediator _onLoginResponse : DK_LOGIN_CANCELED");
			
			if( null != OnBDLoginFail)
			{
				OnBDLoginFail(string.Empty);
			}
		}
		else if(DkErrorCode.DK_NEEDLOGIN == stateCode)
		{
			if(_PrintDebug)Debug.Log("BDMediator _onLoginResponse : DK_NEEDLOGIN");
			
			if( null != OnBDLoginFail)
			{
				OnBDLoginFail(stateCode.ToString());
			}
		}
	}
	
	private void _onChangeUser(string sJsMsg)
	{
		JSONObject json = new JSONObject(sJsMsg);
		GUtJsSerializeRead serializeObj = new GUtJsSerializeRead(json);
		string sData = serializeObj.ReadString("data", string.Empty);

		string decData = _Base64Encode.GetString(System.Convert.FromBase64String(sData));
		
		JSONObject jsonData = new JSONObject(decData);
		// Only DK_CHANGE_USER reaches OnBDLoginChange; other codes are logged and dropped.
		int stateCode = _jsGetInt(jsonData, DkProtocolKeys.FUNCTION_STATE_CODE);
		
		if(_PrintDebug)Debug.Log("BDMediator _onChangeUser : stateCode = " + stateCode);

		if(DkErrorCode.DK_CHANGE_USER == stateCode)
		{
			if(_PrintDebug)Debug.Log("BDMediator _onChangeUser : To Do change.");
			if( null != OnBDLoginChange)
			{
				OnBDLoginChange(string.Empty);
			}
		}
	}
	
	private void _onRecharge(string sJsMsg)
	{
		JSONObject json = new JSONObject(sJsMsg);
		GUtJsSerializeRead serializeObj = new GUtJsSerializeRead(json);
		// The amount is read from the outer message, not from the decoded data.
		int amount = serializeObj.ReadInteger("amount", 0);
		string sData = serializeObj.ReadString("data", string.Empty);

		string decData = _Base64Encode.GetString(System.Convert.FromBase64String(sData));
		if(_PrintDebug)Debug.Log("BDMediator _onChangeUser : sData = " + decData);
		
		JSONObject jsonData = new JSONObject(decData);
		int stateCode = _jsGetInt(jsonData, DkProtocolKeys.FUNCTION_STATE_CODE);
		string message = _jsGetString(jsonData, DkProtocolKeys.FUNCTION_MESSAGE);
		string sOrderId = _jsGetString(jsonData, DkProtocolKeys.FUNCTION_ORDER_ID);
			
		// DK_ORDER_NEED_CHECK sends the map of store, mode, order ID and amount to the success
		// handler. DK_ORDER_NOT_CHECK fails with "5000615", the same code PurchaseItem uses. Any
		// other code calls neither handler.
		if(DkErrorCode.DK_ORDER_NEED_CHECK == stateCode)
		{
			Dictionary<string, string> mapParams = new Dictionary<string, string>()
			{
				{"store", "baidu"},
				{"mode", mode},
				{"orderId", sOrderId},
				{"amount", amount.ToString()}
			};
			if( null != OnAndPurchaseSucceed)
			{
				OnAndPurchaseSucceed(ThisPayment, mapParams);
			}
		}
		else if(DkErrorCode.DK_ORDER_NOT_CHECK == stateCode)
		{
			
			if( null != OnAndPurchaseFail)
			{
				OnAndPurchaseFail(ThisPayment, "5000615");
			}
		}
	}
	
	public void ExitApp()
	{
		if(_PrintDebug)Debug.Log("BDMediator ExitApp.");
		_mjMediatorObj.Call("ExitApp");
	}

	void OnDestroy( )
	{
		// Unity calls OnDestroy when the component is destroyed, so the Java object's ExitApp runs
		// at that point.
		ExitApp();
	}
	
 }
 #endregion
