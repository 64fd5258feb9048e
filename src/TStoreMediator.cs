/*
 * Wraps a Java store plugin object. Initialize creates it, selects release mode, fills the
 * command-name table and registers this object's name and jcbRequestCallback as the reply target.
 * Purchase and product-query requests go out as Java calls, and every reply arrives as one
 * "code|payload" string that jcbRequestCallback splits and routes by its leading code. Query and
 * purchase replies carry JSON that TStoreResponseParser turns into a TStoreResponse, which
 * _QueryComplete or _ConfirmReceipt check before invoking the assignable delegates held in
 * _CallBackSet. Initialize must run first, since the request methods and the JSON branches read
 * m_Plugin and cmds.
 */
using System.Collections.Generic;
using UnityEngine;

/// @brief TStore APP bind wrapper
public class TStoreMediator : CDaemon<TStoreMediator>
{
	/// <summary>
	/// Initialize maps each value to the command string the plugin expects, and replies are matched
	/// against these strings through the method field of the parsed JSON.
	/// </summary>
	private enum ECommand : int
	{				
		AUTH_ITEM = 0,
		WHOLE_AUTH_ITEM,
		MONTHLY_WITHDRAW,
		ITEM_USE,
		REQUEST_PRODUCT_INFO,
		REQUEST_PURCHASE_HISTORY,
		CHECK_PURCHASEABILITY,
		CHANGE_PRODUCT_PROPERTIES,
		CANCEL_SUBSCRIPTION,
		SUBTRACT_POINTS,
		PURCHASE,
	}

	private AndroidJavaObject m_Plugin;
	private string AID = "YOUR_TSTORE_APP_ID";
	private string mode
	{
		get{ return "release";}
	}

	private bool bEnableDebug = false;
	private Dictionary<ECommand, string> cmds;

	/// <summary>
	/// This tag is passed as the first argument of every callback this class invokes, so shared
	/// handlers can tell which store reported.
	/// </summary>
	private Game.PaymentKind ThisPayment = Game.PaymentKind.Tstore;
	private AndroidCallBack _CallBackSet = new AndroidCallBack();
	public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed 	{ get {return _CallBackSet.OnAndPurchaseSucceed;}	set { _CallBackSet.OnAndPurchaseSucceed = value;}}
	public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail 	{ get {return _CallBackSet.OnAndPurchaseFail;}	set { _CallBackSet.OnAndPurchaseFail = value;}}
	
	public AndroidCallBack.AndQueryHanlder AndQueryCallback { get {return _CallBackSet.AndQueryCallback;}	set { _CallBackSet.AndQueryCallback = value;}}
	public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single { get {return _CallBackSet.AndQueryCallback_Single;}	set { _CallBackSet.AndQueryCallback_Single = value;}}
	public AndroidCallBack.AndQueryFail AndQueryFailCallback { get {return _CallBackSet.AndQueryFailCallback;}	set { _CallBackSet.AndQueryFailCallback = value;}}

	#region Cocos2d Android Standard Function.

	// @brief ÃÊ±âÈ­
	public void Initialize()
	{
		Debug.Log ("TStoreMediator -> Initliaze");

		// class instance
		m_Plugin = new AndroidJavaObject ("com.QualeZa.Mediator.TStoreMediator");
		if(m_Plugin == null)
		{
			Debug.Log("m_Plugin is null");
			return;
		}

		Debug.Log("Initialize");
		// Initialize
		m_Plugin.Call("Initialize", mode);

		// ECommand - CmdName Mapping
		if(cmds == null)
		{
			cmds = new Dictionary<ECommand, string>();
			cmds.Add(ECommand.AUTH_ITEM, "auth_item");
			cmds.Add(ECommand.ITEM_USE, "item_use");
			cmds.Add(ECommand.WHOLE_AUTH_ITEM, "whole_auth_item");
			cmds.Add(ECommand.MONTHLY_WITHDRAW, "monthly_withdraw");
			cmds.Add(ECommand.REQUEST_PRODUCT_INFO, "request_product_info");
			cmds.Add(ECommand.REQUEST_PURCHASE_HISTORY, "request_purchase_history");
			cmds.Add(ECommand.CHECK_PURCHASEABILITY, "check_purchaseability");
			cmds.Add(ECommand.CHANGE_PRODUCT_PROPERTIES, "change_product_properties");
			cmds.Add(ECommand.CANCEL_SUBSCRIPTION, "cancel_subscription");
			cmds.Add(ECommand.SUBTRACT_POINTS, "subtract_points");
			cmds.Add(ECommand.PURCHASE, "purchase");
		}

		// jcb connect
		Debug.Log("SetRequestCallback");
		m_Plugin.Call("SetRequestCallback", this.name, "jcbRequestCallback");

		bEnableDebug = true;
		if(bEnableDebug)
		{
			m_Plugin.Call("EnableDebug");
		}
	}

	/// <summary>
	/// Routes on the text before the first '|'. Code 100 reports a query failure, 200 and 201
	/// report a purchase failure, 101 is only logged, 102 and 202 parse the second field as JSON,
	/// and any other code is ignored. The JSON branches need a second field, so a bare "202" throws
	/// IndexOutOfRangeException, while "202|" followed by JSON whose method is "purchase" reaches
	/// _ConfirmReceipt.
	/// </summary>
	private void jcbRequestCallback(string msg)
	{
		if(bEnableDebug)
		{
			Debug.Log("msg = " + msg);
		}

		string[] split = msg.Split('|');		
		string resultCode = split[0];

		// ¼Ò¸ðÇ° Á¦°Å - »ç¿ë³»¿ª ÇÊ¿ä½Ã
		// split[0] = 100
		// split[1] = CommonName
		// split[2] = ErrorCode
		// split[3] = ErrorMessage
		if(string.Compare(resultCode, "100") == 0)
		{
			if(bEnableDebug)
			{
				Debug.Log("jcbCommandCallback: (100) " + split[1]);
			}

			if(AndQueryFailCallback != null)
			{
				// The failure text is always the fixed pair "0:5000075", not the plugin's own
				// error fields.
				int errCode = 5000075;
				string szErrMsg = string.Format("{0}:{1}", 0, errCode);

				AndQueryFailCallback(ThisPayment, szErrMsg);
			}
		}
		else if(string.Compare(resultCode, "200") == 0)
		{
			if(bEnableDebug)
			{
				Debug.Log("jcbCommandCallback: (100) " + split[1]);
			}

			if(OnAndPurchaseFail != null)
			{
				OnAndPurchaseFail(ThisPayment, "5000615");
			}
		}
		// ¼Ò¸ðÇ° Á¦°Å - »ç¿ëÀÚ±ÇÀ» Á¤»óÀûÀ¸·Î È¹µæÇÏ¿´´Ù	   
		/*
		// split[0] = 120
		// split[1] = ReqId
		// split[2] = ErrorCode
		// split[3] = ErrorMessage
		*/
		else if(string.Compare(resultCode, "101") == 0)
		{
			if(bEnableDebug)
			{
				if(split.Length == 4)
				{
					Debug.Log("jcbCommandCallback: (120) reqid " + split[1] + " errcode " + split[2] + " errmsg " + split[3]);
				}
				else
				{
					Debug.Log("jcbCommandCallback: (120) parse data error");
				}
			}
		}
		else if(string.Compare(resultCode, "201") == 0)
		{
			if(bEnableDebug)
			{
				if(split.Length == 4)
				{
					Debug.Log("jcbCommandCallback: (120) reqid " + split[1] + " errcode " + split[2] + " errmsg " + split[3]);
				}
				else
				{
					Debug.Log("jcbCommandCallback: (120) parse data error");
				}
			}

			if(OnAndPurchaseFail != null)
			{
				OnAndPurchaseFail(ThisPayment, "5000615");
			}
		}
		// Ç×¸ñ Á¶È¸
		else if(string.Compare(resultCode, "102") == 0)
		{
			TStoreResponse response = TStoreResponseParser.ConvertFromJson(split[1]);
			if(response.method == cmds[ECommand.REQUEST_PRODUCT_INFO])
			{
				_QueryComplete(response);
			}
		}
		// ±¸¸Å ¿äÃ» ¿Ï·á
		else if(string.Compare(resultCode, "202") == 0)
		{
			TStoreResponse response = TStoreResponseParser.ConvertFromJson(split[1]);
			if(response.method == cmds[ECommand.PURCHASE])
			{
				_ConfirmReceipt(response);
			}
		}
	}

	// ±¸¸Å ¿Ï·á¿¡ µû¸¥ ¿µ¼ö Ã³¸®
	private void _ConfirmReceipt(TStoreResponse response)
	{
		Debug.Log("ConfirmReceipt");
		// Only the exact code "0000" counts as success; any other code, including null, passes the
		// result message to the purchase-failure delegate.
		if(string.Compare(response.result.code, "0000") != 0)
		{
			Debug.Log("error message = " + response.result.message);
			if(OnAndPurchaseFail != null)
			{
				OnAndPurchaseFail(ThisPayment, response.result.message);
			}
			return;
		}

		//product info
		//1. Id
		//2. Kind
		//3. Price
		//4. Name
		//5. Type
		if(OnAndPurchaseSucceed != null)
		{
			if(bEnableDebug)
			{
				Debug.Log(string.Format("_ConfirmReceipt purchase : {0}; sign : {1}", response.result.txid, response.result.receipt));
			}

			// pid comes from the first product, so a success reply must list at least one product
			// or product[0] throws. sign carries the receipt string, and appid carries the AID
			// field.
			Dictionary<string, string> dictData = new Dictionary<string, string>
			{   
				{"store", "tstore"},
				{"mode", mode},
				{"txid", response.result.txid},
				{"appid", AID},
				{"pid", response.result.product[0].id},
				{"sign", response.result.receipt}
			};

			OnAndPurchaseSucceed(ThisPayment, dictData);
		}
	}

	// ±¸¸Å ÇÒ item Á¶È¸
	private void _QueryComplete(TStoreResponse response)
	{
		// A code other than "0000" yields a message prefixed with "0:", so the message "no item"
		// becomes "0:no item".
		if(string.Compare(response.result.code, "0000") != 0)
		{
			Debug.Log("error message = " + response.result.message);

			if(AndQueryFailCallback != null)
			{
				string szErrMsg = string.Format("{0}:{1}", 0, response.result.message);
				AndQueryFailCallback(ThisPayment, szErrMsg);
			}
			return;
		}

		//product info
		//1. Id
		//2. Kind
		//3. Price
		//4. Name
		//5. Type
		Debug.Log("product count = " + response.result.product.Count);
		string data = string.Empty;
		// Only the single-item callback fires, once per product. Each string is the id, a colon,
		// the won sign, a space, the price and a colon, so id "P1" with price 1100 gives "P1:₩
		// 1100:". An empty product list fires nothing.
		foreach(TStoreResponse.Product item in response.result.product)
		{
			data = string.Format("{0}:{1} {2}:{3}", item.id, "₩", item.price, string.Empty);
			if(AndQueryCallback_Single != null)
			{
				AndQueryCallback_Single(ThisPayment, data);
			}
		}
	}

	#endregion

	#region Uniy Wrapper Function

	/* @brief °áÁ¦ ÇÔ¼ö */
	public void PurchaseItem(string productID)
	{
		if(bEnableDebug)
		{
			Debug.Log("PurchaseItem pid = " + productID);
		}

		if(m_Plugin == null)
		{
			Debug.Log("m_Plugin is null");
			return;
		}

		m_Plugin.Call("PaymentRequest", AID, productID, string.Empty);
	}

	/* @brief ²¿º¸±â  ÇÔ¼ö */
	public void QueryProduct(string productID)
	{
		if(bEnableDebug)
		{
			Debug.Log("QueryProduct pid = " + productID);
		}

		if(m_Plugin == null)
		{
			Debug.Log("m_Plugin is null");
			return;
		}

		// Sends the product-info command string from cmds with a trailing 0 argument. The reply is
		// handled by the code 102 branch of jcbRequestCallback.
		m_Plugin.Call("CommandRequest", AID, productID, cmds[ECommand.REQUEST_PRODUCT_INFO], 0);
	}

	/* @brief ²¿º¸±â  ÇÔ¼ö */
	public void QueryProduct(List<string> lstProductID)
	{
		// Sends a single request with an empty product ID; the entries of the list are not passed
		// to the plugin.
		QueryProduct(string.Empty);
	}

	public void TestPlugin()
	{
		if(m_Plugin == null)
		{
			Debug.Log("m_Plugin is null");
			return;
		}

		m_Plugin.Call("TestPlugin");
	}

	public void TestJson()
	{
		TextAsset asset = Resources.Load("query_product_info") as TextAsset;
		// Reads a bundled text resource in the same "code|json" layout the plugin sends and parses
		// its second field, so a missing resource leaves asset null and throws here.
		string[] split = asset.text.Split('|');

		TStoreResponse response = TStoreResponseParser.ConvertFromJson(split[1]);
	}

	#endregion
}
