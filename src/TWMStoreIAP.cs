/*
 * Connects a second Android store mediator to the game. Initialize starts the Java mediator once
 * and hands it this GameObject's name, so replies reach the jcb methods by name. Purchases are
 * sent with one Java call, while product queries never reach the store and instead report an empty
 * result after a fixed delay. The jcb handlers parse JSON replies and turn result codes into calls
 * to the success or failure delegates held in _CallBackSet, tagged with Game.PaymentKind.TWM.
 * PreProductKey is a static prefix that converts between game and store product IDs.
 */
using System.Collections.Generic;
using System;
using GLib;
using UnityEngine;

class TWMStoreIAP : CDaemon<TWMStoreIAP>
{
	const string _targetObjectName = "AppStore";
	
	private AndroidJavaObject _mTWMIAP;
	private AndroidCallBack _CallBackSet = new AndroidCallBack();
	
	public static string PreProductKey	= string.Empty;
	
	private static bool _PrintDebug		= true;

	// call back hookup set
	public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed { get {return _CallBackSet.OnAndPurchaseSucceed;}	set { _CallBackSet.OnAndPurchaseSucceed = value;}}
	public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail 	{ get {return _CallBackSet.OnAndPurchaseFail;}	set { _CallBackSet.OnAndPurchaseFail = value;}}

	public AndroidCallBack.AndQueryHanlder AndQueryCallback { get {return _CallBackSet.AndQueryCallback;}	set { _CallBackSet.AndQueryCallback = value;}}
	public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single { get {return _CallBackSet.AndQueryCallback_Single;}	set { _CallBackSet.AndQueryCallback_Single = value;}}

	#region Cocos2d Android Standard Function.
	public void Initialize()
	{
		string className = "com.QualeZa.twmmarket.TWMMediator";		
		string targetObjectName = this.gameObject.name;
		
		// The mediator is created only once. If the Java call throws, the exception is logged and
		// _mTWMIAP stays null, so PurchaseItem returns without doing anything until a later
		// Initialize succeeds.
		if(_mTWMIAP == null)
		{
			try
			{
				AndroidJavaClass jsbClass = new AndroidJavaClass(className);
                _mTWMIAP = jsbClass.CallStatic<AndroidJavaObject>("StartWithUnity", targetObjectName);

                if (_PrintDebug)
                {
                    Debug.Log("TWMStoreIAP Initialize : " + _mTWMIAP.ToString());
                }
			}
			catch ( Exception e )
			{
				Debug.Log("TWMStoreIAP Initialize Exception : " + e.ToString());
			}
		}
	}

	/* @brief 상품 정보 쿼리하자 */
	public void QueryProduct(string _prodcutID)
	{
		// The prefixed ID is computed only for the debug log. The method then schedules FalseQuery
		// two seconds later through MonoBehaviour.Invoke, so the query result arrives
		// asynchronously and is empty.
		string opProductID = toOperatorProductID(_prodcutID);
		if(_PrintDebug)
		{
			Debug.Log("TWMStoreIAP QueryProduct : prodcutID = " + opProductID);
		}

		// 단품이라 쿼리 필요없다.
		Invoke("FalseQuery", 2.0f);
	}
	public void QueryProduct(List<string> _lstProductID)
	{
		// 단품이라 쿼리 필요없다.
		
		Invoke("FalseQuery", 2.0f);
	}

	private void FalseQuery()
	{
		// Reports an empty string as the query result, so handlers must accept a query that lists
		// no products.
		if(AndQueryCallback != null)
		{
			AndQueryCallback(Game.PaymentKind.TWM, string.Empty);
		}
	}

	/* @brief 결제 */
	public void PurchaseItem(string productID)
	{
		if(_mTWMIAP == null)
		{
			return;
		}

		if(_PrintDebug)
		{
			Debug.Log("TWMStoreIAP PurchaseItem : productID = " + productID);
		}

		_mTWMIAP.Call("callAA", productID);
	}

	/* @brief 곱하기 */
	public string toOperatorProductID(string _productID)
	{
		// Prepends the shared prefix: prefix "pk_" and ID "gem10" give "pk_gem10", and an empty
		// prefix leaves the ID unchanged.
		return string.Format("{0}{1}", PreProductKey, _productID);
	}

	/* @brief 나누기 */
	public string toGameProductID(string _operatorProductID)
	{
		// Strips as many leading characters as the prefix has, without checking that they match.
		// "pk_gem10" becomes "gem10", but "abcgem10" also becomes "gem10", and an ID no longer
		// than the prefix is returned whole.
		if(_operatorProductID.Length > PreProductKey.Length)
		{
			return _operatorProductID.Substring(PreProductKey.Length);
		}
		return _operatorProductID;
	}

	[RcmFunc("jcbAAResult", CSharpRcmDependencyType = typeof(TWMStoreIAP))]
	private void jcbAAResult(string js)
	{
		if(_PrintDebug)
		{
			Debug.Log("TWMStoreIAP jcbAAResult input: " + js);			
		}
		JSONObject jsonData = new JSONObject(js);
		GLib.GUtJsSerializeRead read = new GLib.GUtJsSerializeRead(jsonData);
		
		string sUid = read.ReadString("uid", "-1");
		string sTransId = read.ReadString("transid", "-1");
		string sProdcutID = read.ReadString("productID", string.Empty);
		string sFee = "0";
		string sRcode = read.ReadString("code", "-1");
		
        if(_PrintDebug)
        {
		    Debug.Log("TWMStoreIAP jcbAAResult sRcode : " + sRcode);
        }
			
		// A code other than "0", or a missing code read as "-1", calls the purchase-failure
		// delegate. A "0" code fires nothing here.
		if(sRcode != "0")
		{
			// callback purchase failed
			if(OnAndPurchaseFail != null)
			{
				OnAndPurchaseFail(Game.PaymentKind.TWM, "5000615");
			}
		}
	}	
	
	[RcmFunc("jcbLoginResult", CSharpRcmDependencyType = typeof(TWMStoreIAP))]
	private void jcbLoginResult(string js)
	{
		if(_PrintDebug)
		{
			Debug.Log("TWMStoreIAP jcbLoginResult input : " + js);			
		}
		JSONObject jsonData = new JSONObject(js);		
		GLib.GUtJsSerializeRead read = new GLib.GUtJsSerializeRead(jsonData);

		string sRcode = read.ReadString("code", "-1");
		// A failed login is reported through the purchase-failure delegate with the same fixed
		// code as a failed purchase.
		if(sRcode != "0")
		{
			// callback login failed
			if(OnAndPurchaseFail != null)
			{
				OnAndPurchaseFail(Game.PaymentKind.TWM, "5000615");
			}
		}
	}
	
	[RcmFunc("jcbBillingStatus", CSharpRcmDependencyType = typeof(TWMStoreIAP))]
	private void jcbBillingStatus(string js)
	{
        if(_PrintDebug)
        {
            Debug.Log("TWMStoreIAP jcbBillingStatus input : " + js);
        }
        JSONObject jsonData = new JSONObject(js);
        GLib.GUtJsSerializeRead read = new GLib.GUtJsSerializeRead(jsonData);

        string status = read.ReadString("code", "-1");
        string sUid = read.ReadString("uid", "-1");
        string sTransId = read.ReadString("transid", "-1");
        string sProdcutID = read.ReadString("productID", string.Empty);
        string sDesc = read.ReadString("desc", "0");

		// Success needs code "0" and a non-empty productID; code "0" without a product fires no
		// callback at all. The reported ID is mapped through
		// AndroidStoreManger.Instance.GetGameProductID, not toGameProductID.
		if(status == "0")
        {
			if(sProdcutID != string.Empty)
			{
				if(OnAndPurchaseSucceed != null)
				{
					Dictionary<string, string> dictData = new Dictionary<string, string>
					{   
					    { "store", "twm"},
						{ "trans_id", sTransId},
						{ "productID", AndroidStoreManger.Instance.GetGameProductID(sProdcutID)}
					};

                    OnAndPurchaseSucceed(Game.PaymentKind.TWM, dictData);
				}
			}
        }
        else
        {
            // callback purchase failed
            if (OnAndPurchaseFail != null)
            {
                OnAndPurchaseFail(Game.PaymentKind.TWM, "5000615");
            }
        }

	}

    [RcmFunc("jcbCheckStatus", CSharpRcmDependencyType = typeof(TWMStoreIAP))]
    private void jcbCheckStatus(string js)
    {
	}
	#endregion	
}
