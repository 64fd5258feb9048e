/*
 * Routes Android in-app purchases and price queries through one of several store plugins, chosen
 * by PaymentKind. Initialize walks the kinds enabled in PaymentMethod, and SetPaymentMethod binds
 * each plugin's replies to this class's handlers, so PayWith ends on the last enabled kind.
 * QueryProducts takes the product lists from AppStoreManager and asks the active plugin for
 * prices. The Query* handlers then write local prices into those products and fire QueryCallback
 * once. PurchaseItem allows one transaction at a time through transactingProduct, and the
 * AndPurchase* handlers clear it and fire PurchaseCallback once.
 */
using UnityEngine;
using Product = AppStore.Product;
using System.Collections.Generic;
using System.Globalization;
using Game;

public class AndroidStoreManger : IAppStore
{
	public delegate void FnSearchItem(string ProductID);
	public delegate void FnSearchItemByList(List<string> lstProductID);
	public delegate void FnSetup(Dictionary<string, object> sParam);

	/// <summary>
	/// Read only by _TestPayment; a kind missing from the map counts as disabled, the same as
	/// false.
	/// </summary>
	public Dictionary<Game.PaymentKind, bool>	PaymentMethod = new Dictionary<Game.PaymentKind, bool>();	//是否使用這付費方式

	public FnSetup					Setup;								// 付款初始化function
	public FnSearchItem				SearchItem;							// 查詢單一商品
	public FnSearchItemByList		SearhcItemByList;					// 查詢商品List
	/// <summary>
	/// Null until QueryProducts assigns it from AppStoreManager, so ProductList, PurchaseItem and
	/// the query handlers all need QueryProducts to have run first.
	/// </summary>
	private Dictionary<PaymentKind, List<AppStore.Product>>	_ProductListSet;		// 所有種類的列表
	/// <summary>
	/// The product of the purchase in flight; while it is non-null PurchaseItem refuses new
	/// purchases, and only AndPurchaseFailed and AndPurchaseSuccessful set it back to null.
	/// </summary>
	private AppStore.Product				transactingProduct;
	/// <summary>
	/// Created on the first non-cancelled successful purchase; each such success appends one
	/// record, and nothing in this class removes them.
	/// </summary>
	private List<AppStore.TransactionRecord>	nonVerifiedTransactions;

	#region payment specific setting
	[HideInInspector]
	public string							ProductPrefix = string.Empty;			// 商品 ID前碼 用來識別是哪一個廠商 哪一個APP標的商品

	[HideInInspector]
	public Dictionary<string, string>		ProductMapping = new Dictionary<string, string>();	//這款遊戲商品ID 對錶 商品ID

		
	//---------
	public Game.PaymentKind				PayWith = Game.PaymentKind.Google;	// 付款方式	
	#endregion


	/// <summary>
	/// Holds the purchase and query handlers, which are one-shot: each handler below calls its
	/// callback and then sets it to null, so a later plugin reply cannot reach an earlier caller.
	/// </summary>
	private AppStoreCallBack					_CallBackSet = new AppStoreCallBack();

	/// <summary>
	/// The private constructor leaves Instance as the only source of an object, created on first
	/// access; isActive reports whether that access has happened.
	/// </summary>
	private AndroidStoreManger() { }
	private static AndroidStoreManger mInstance = null;
	public static bool isActive { get { return null != mInstance; } }
	public static AndroidStoreManger Instance
	{
		get
		{
			if ( null == mInstance )
			{
				mInstance = new AndroidStoreManger();
			}
			return mInstance;
		}
	}
			
	public AppStoreCallBack.PurchaseHanlder PurchaseCallback
	{
		get{ return _CallBackSet.PurchaseCallback; }
		set{ _CallBackSet.PurchaseCallback = value; }
	}
	public AppStoreCallBack.QueryHanlder QueryCallback
	{
		get{ return _CallBackSet.QueryCallback; }
		set{ _CallBackSet.QueryCallback = value; }
	}
	/// <summary>
	/// Per payment kind, the number of single-product price replies still expected; QueryProducts
	/// sets it and QueryProductSuccess_Single counts it down.
	/// </summary>
	private Dictionary<Game.PaymentKind, int> _QueryCount = new Dictionary<Game.PaymentKind, int>();
	/// <summary>
	/// Reads and writes the entry for PayWith, the active kind set by SetPaymentMethod; if the
	/// dictionary has no entry for that kind, the indexer throws KeyNotFoundException.
	/// </summary>
	public List<Product> ProductList
	{
		get
		{
			return _ProductListSet[PayWith];
		}
		private set
		{
			_ProductListSet[PayWith] = value;
		}
	}

	/**
	 * query with built-in products
	 */
	public void QueryProducts()
	{
		_ProductListSet = AppStoreManager.Instance.ServerProductListSet;
		if(false == _QueryCount.ContainsKey(PayWith))
		{
			_QueryCount.Add(PayWith, 0);
		}
		
		// Arms the countdown with one expected reply per product: for 3 products the count is 3,
		// and after three single replies (2, 1, 0) QueryProductSuccess_Single fires QueryCallback.
		_QueryCount[PayWith] = ProductList.Count;
		
		if (ProductList.Count > 0)
		{
			// The key looks like "Googleandroid/queryPrice"; the query handlers close the dialog
			// by building the same key from their payment argument.
			string sKind = PayWith.ToString() + "android" + "/queryPrice";
			Debug.Log(string.Format("QueryProducts ({0})", sKind ));
			AppStoreManager.Instance.ShowConnectingDialog(true, sKind );
			
			// Product IDs are sent to the plugin only on an Android device; on other platforms no
			// request goes out and no query handler runs.
			if ( Application.platform == RuntimePlatform.Android )
			{
				List<string> lstProductID = new List<string>();
				foreach(Product iProduct in ProductList)
				{
					lstProductID.Add(iProduct.ID);
				}
				
				if(null != SearhcItemByList) 
				{
					//Invoke
					SearhcItemByList(lstProductID);
				}
			}
		}
		else
		{
			// With an empty list, completion is reported at once with an empty string, the same
			// value the success handlers pass.
			Debug.LogWarning("Empty product list android" + PayWith.ToString());
			if (QueryCallback != null)
			{
				QueryCallback(string.Empty);
				QueryCallback = null;
			}
		}
	}

	/**
	 * Purchase item with PayWith setting item
	 */
	public void PurchaseItem( string itemID )
	{
		// Only one purchase runs at a time: a second request while one is in flight gets error
		// code "5000615", and the first purchase stays active.
		if (transactingProduct != null)
		{
			Debug.LogWarning( string.Format("The transaction already existed") );
			if (PurchaseCallback != null)
			{
				PurchaseCallback(new System.Collections.Generic.Dictionary<string,string>(), "5000615");
				PurchaseCallback = null;
			}
			
			return;
		}
		
		// Looks the ID up in the active kind's list; an unknown ID leaves transactingProduct null,
		// so the failure branch below does not block later purchases.
		transactingProduct = ProductList.Find( x => x.ID == itemID );
		
		if ( transactingProduct != null )
		{
			string sKind = PayWith.ToString() + "android" + "/purchase";
			AppStoreManager.Instance.ShowConnectingDialog(true, sKind );
			
			if ( Application.platform == RuntimePlatform.Android )
			{
				// Dispatches to the plugin for PayWith; each plugin answers through the
				// AndPurchase* handlers that SetPaymentMethod bound.
				switch(PayWith)
				{
				case PaymentKind.Google:
					CDaemon<GooglePlayIAB>.Instance.PurchaseItem( itemID );
					break;
				case PaymentKind.Hami:
					CDaemon<HamiMarket>.Instance.PurchaseItem( itemID );
					break;
				case PaymentKind.TWM:
					CDaemon<TWMStoreIAP>.Instance.PurchaseItem(itemID);
					break;
				case PaymentKind.Tstore:
					CDaemon<TStoreMediator>.Instance.PurchaseItem(itemID);
					break;
				case PaymentKind.UC:
					CDaemon<UCMediator>.Instance.Purchase(transactingProduct);
					break;
				case PaymentKind.Baidu:
					// The description is "AccountID:Price:ID". The amount is Price cast to int, so
					// a fractional price such as 4.99 becomes 4. The values 10 and "coin" fill
					// Recharge's exchange-ratio and coin-name parameters.
					string msg = string.Format("{0}:{1}:{2}", GameApp.Instance.SelfData.AccountID, transactingProduct.Price, transactingProduct.ID);
					CDaemon<BDMediator>.Instance.Recharge((int)transactingProduct.Price, 10, msg, "coin");
					break;
				}
			}
			else
			{
				// Off device every purchase fails: FakingPurchase passes the item ID itself as the
				// error code to AndPurchaseFailed, which also clears transactingProduct.
				FakingPurchase( itemID );
			}
			
		}
		else
		{
			Debug.LogWarning( string.Format("{0} does not exist!!!", itemID) );
			if (PurchaseCallback != null)
			{
				PurchaseCallback(new System.Collections.Generic.Dictionary<string,string>(), "5000615");
				PurchaseCallback = null;
			}
		}
	}
	
	// Server accept the recipe
	public void OnPurchaseVerifyFinish()
	{
		// The success handler leaves the purchase dialog open, and this method closes it using the
		// key for the current PayWith.
		Debug.LogWarning("OnPurchaseVerifyFinish");
		string sKind = PayWith.ToString() + "android" + "/purchase";
		AppStoreManager.Instance.ShowConnectingDialog(false, sKind);
	}
	
	/**
	 * Faking puschase
	 */
	public void FakingPurchase( string itemID )
	{
		AndPurchaseFailed(PayWith, itemID);
	}
	
	#region AndCallback
	public void QueryProductFail( Game.PaymentKind payment, string data )
	{
		// Expects data such as "code:message" and passes only the second ':'-separated field on,
		// so "7:timeout" gives "timeout". With no ':' the callback is dropped without being
		// called.
		string sKind = payment.ToString() + "android" + "/queryPrice";
		Debug.Log(string.Format("QueryProductFail ({0}): {1} : {2}", payment, data, sKind));
		AppStoreManager.Instance.ShowConnectingDialog(false, sKind);
		
		if (QueryCallback != null)
		{
			string[] deco = data.Split(new char[] { ':' });
			if( 1 < deco.Length )
			{
				QueryCallback(deco[1]);
			}
			QueryCallback = null;
		}
	}


	public void QueryProductSuccess_Single(Game.PaymentKind payment, string data)
	{
		Debug.Log(string.Format("QueryProductSuccess_Single ({0}): {1}", payment, data));
		// Throws KeyNotFoundException unless QueryProducts has armed a count for this payment
		// kind.
		_QueryCount[payment] -= 1;

		// The data has the form "ID:price:currency". Indexes 1 and 2 are read without a length
		// check, so fewer than three fields throws IndexOutOfRangeException.
		string[] splitList = data.Split(new char[] { ':' });

		Product iTarget = _ProductListSet[payment].Find(x => x.ID == splitList[0]);
		if(null != iTarget)
		{
			double dPrice = iTarget.Price;
			// A price field of "-1" means no localized price: the server price is kept and the
			// text becomes "<price> <currency> ", so 30 and "￥" give "30 ￥ " with a trailing
			// space.
			if("-1" == splitList[1])
			{
				// google IAP don't give any resolve about the currrency code. we have to set it to leave it as empty.
				iTarget.LocalPrice = (float)dPrice;	// 本地幣值
				iTarget.PriceString = string.Format("{0} {1} ", dPrice, splitList[2]);	// 當地幣值的幣值代碼
			}
			else
			{
				NumberStyles styles = NumberStyles.Currency;
				// Otherwise the price field starts with the currency text: "TWD30.00" with
				// currency "TWD" leaves "30.00", which parses as 30.0 under the current culture.
				// On FormatException, dPrice keeps the server price, and PriceString keeps the
				// full "TWD30.00".
				string Price = splitList[1].Substring(splitList[2].Length);
				// Convert the string.
				try
				{
					dPrice = double.Parse(Price, styles);
				}
				catch (System.FormatException)
				{
					Debug.LogWarning(string.Format("Unable to parse '{0}' with styles {1}.", Price, styles.ToString()));
				}	
				
				iTarget.LocalPrice = (float)dPrice; // 本地幣值
				iTarget.PriceString = splitList[1]; // 當地幣值的幣值代碼
			}
			
		}
		
		// Uses <= 0, so replies beyond the armed count still close the dialog; by then the
		// one-shot callback is already null.
		if( 0 >= _QueryCount[payment])
		{
			string sKind = payment.ToString() + "android" + "/queryPrice";
			Debug.Log(string.Format("QueryProductSuccess ({0}): {1} : {2}", payment, data, sKind));
			AppStoreManager.Instance.ShowConnectingDialog(false, sKind);

			if(QueryCallback != null)
			{
				QueryCallback(string.Empty);
				QueryCallback = null;
			}
		}
	}
	
	/// <summary>
	/// The batch form of the single handler takes entries "ID:price:currency" joined by '@', such
	/// as "a:-1:X@b:TWD30:TWD". Entries with fewer than three fields are skipped and unknown IDs
	/// are ignored. It closes the dialog first, leaves _QueryCount alone, and fires QueryCallback
	/// once after all entries.
	/// </summary>
	public void QueryProductSuccess( Game.PaymentKind payment, string data )
	{
		string sKind = payment.ToString() + "android" + "/queryPrice";
		Debug.Log(string.Format("QueryProductSuccess ({0}): {1} : {2}", payment, data, sKind));
		AppStoreManager.Instance.ShowConnectingDialog(false, sKind);
		string[] deco = data.Split(new char[] { '@' });
		foreach(var e in deco)
		{
			string[] splitList = e.Split(new char[] { ':' });
			if( 3 > splitList.Length )	continue;
			
			Product iTarget = _ProductListSet[payment].Find(x => x.ID == splitList[0]);
			
			if(null != iTarget)
			{
				double dPrice = iTarget.Price;
				if("-1" == splitList[1])
				{
					// google IAP don't give any resolve about the currrency code. we have to set it to leave it as empty.
					iTarget.LocalPrice = (float)dPrice;	// 本地幣值
					iTarget.PriceString = string.Format("{0} {1} ", dPrice, splitList[2]);	// 當地幣值的幣值代碼
				}
				else
				{
					NumberStyles styles = NumberStyles.Currency;
					string Price = splitList[1].Substring(splitList[2].Length);
					// Convert the string.
					try
					{
						dPrice = double.Parse(Price, styles);
					}
					catch (System.FormatException)
					{
						Debug.LogWarning(string.Format("Unable to parse '{0}' with styles {1}.", Price, styles.ToString()));
					}	
					
					
					iTarget.LocalPrice = (float)dPrice; // 本地幣值
					iTarget.PriceString = splitList[1]; // 當地幣值的幣值代碼
				}
			}
		}
		
		if(QueryCallback != null)
		{
			QueryCallback(string.Empty);
			QueryCallback = null;
		}
	}
	

	
	/// <summary>
	/// The callback gets an empty parameter map plus the error code; clearing transactingProduct
	/// last lets the next PurchaseItem go ahead.
	/// </summary>
	public void AndPurchaseFailed( Game.PaymentKind payment, string errorID )
	{
		Debug.LogWarning( "Failed to errorID : " + errorID );
		string sKind = payment.ToString() + "android" + "/purchase";
		AppStoreManager.Instance.ShowConnectingDialog(false, sKind );
		
		if (PurchaseCallback != null)
		{
			PurchaseCallback(new System.Collections.Generic.Dictionary<string,string>(), errorID);
			PurchaseCallback = null;
		}
		transactingProduct = null;
	}
	/// <summary>
	/// A "cancelpurchase" key in mapParam marks a cancel: only the dialog is closed, and
	/// PurchaseCallback is neither called nor cleared.
	/// </summary>
	public void AndPurchaseSuccessful( Game.PaymentKind payment, Dictionary<string, string> mapParam )
	{
		Debug.Log("AndPurchaseSuccessful : mapParam " + mapParam );
		if( false == mapParam.ContainsKey("cancelpurchase"))
		{
            // Records the purchase as unverified, with UTC time and empty data; the purchase
            // dialog stays open until OnPurchaseVerifyFinish.
            AppStore.TransactionRecord aTransaction = new AppStore.TransactionRecord();
			aTransaction.platform = payment;
			aTransaction.time = System.DateTime.UtcNow;
			aTransaction.product = transactingProduct;
			aTransaction.data = string.Empty;

			if(null == nonVerifiedTransactions) nonVerifiedTransactions = new List<AppStore.TransactionRecord>();
			nonVerifiedTransactions.Add(aTransaction);
			
			if ( PurchaseCallback != null )
			{
				PurchaseCallback(mapParam, string.Empty);
				PurchaseCallback = null;
			}
		}
		else
		{
			Debug.Log("AndPurchaseSuccessful : cancelpurchase");
			string sKind = payment.ToString() + "android" + "/purchase";
			AppStoreManager.Instance.ShowConnectingDialog(false, sKind );
		}

		// Cleared on both paths so that a new purchase can start.
		transactingProduct = null;
	}
	#endregion
	
	
	/// <summary>
	/// A kind counts only when it is present in PaymentMethod and set to true; a passing kind is
	/// also bound right away through SetPaymentMethod.
	/// </summary>
	private bool _TestPayment(Game.PaymentKind payment)
	{
		if(PaymentMethod.ContainsKey(payment) && PaymentMethod[payment])
		{
			SetPaymentMethod(payment);
			return true;
		}
		return false;
	}
	
	/**
	 * Initial Store plugin
	 */
	public void Initialize(System.Action act)
	{
		// Kinds are tried in the fixed order Google, Hami, TWM, Tstore, UC, Baidu, and each
		// enabled one rebinds, so the last enabled kind becomes PayWith. With Google enabled, act
		// runs when GooglePlayIAB reports setup finished; otherwise act is called at once at the
		// end.
		bool bGoogle = _TestPayment(Game.PaymentKind.Google);
		if(bGoogle)
		{
			//initialize GooglePlay
			CDaemon<GooglePlayIAB>.Instance.onEventSetupFinished = act;
			CDaemon<GooglePlayIAB>.Instance.Initialize();
		}
		if(_TestPayment(Game.PaymentKind.Hami))
		{
		}
		if(_TestPayment(Game.PaymentKind.TWM))
		{
		}
		if(_TestPayment(Game.PaymentKind.Tstore))
		{
		}
		if(_TestPayment(Game.PaymentKind.UC))
		{
		}
		if(_TestPayment(Game.PaymentKind.Baidu))
		{
		}
		if(ProductMapping != null && 0 == ProductMapping.Count)
		{
		}
		if(!bGoogle && null != act)
		{
			act();
		}
	}

	/**
	 * setup payment way
	 */
	public void SetPaymentMethod(Game.PaymentKind ePayment)
	{
		// Points the search delegates at the chosen plugin, routes its purchase and query replies
		// into this class's handlers, then sets PayWith. The Hami, TWM and Tstore plugins are also
		// initialized here, and a kind not listed changes nothing.
		if (ePayment == PaymentKind.Google)
		{
			Debug.Log("AndroidStoreManager: pay with google billing");

			SearchItem = new FnSearchItem(CDaemon<GooglePlayIAB>.Instance.queryProduct);
			SearhcItemByList = new FnSearchItemByList(CDaemon<GooglePlayIAB>.Instance.queryProduct);
			CDaemon<GooglePlayIAB>.Instance.OnAndPurchaseSucceed = new AndroidCallBack.AndPurchaseSucceed(AndPurchaseSuccessful);
			CDaemon<GooglePlayIAB>.Instance.OnAndPurchaseFail = new AndroidCallBack.AndPurchaseFail(AndPurchaseFailed);
			CDaemon<GooglePlayIAB>.Instance.AndQueryCallback = new AndroidCallBack.AndQueryHanlder(QueryProductSuccess);
			CDaemon<GooglePlayIAB>.Instance.AndQueryCallback_Single = new AndroidCallBack.AndQueryHanlder_Single(QueryProductSuccess_Single);
			CDaemon<GooglePlayIAB>.Instance.AndQueryFailCallback = new AndroidCallBack.AndQueryFail(QueryProductFail);
			PayWith = PaymentKind.Google;
		}
		else if (ePayment == PaymentKind.Hami)
		{
			// initialize CHT
			Debug.Log("AndroidStoreManager: pay with CHT billing");
			CDaemon<HamiMarket>.Instance.Initialize();
			SearchItem = new FnSearchItem(CDaemon<HamiMarket>.Instance.QueryProduct);
			SearhcItemByList = new FnSearchItemByList(CDaemon<HamiMarket>.Instance.QueryProduct);
			CDaemon<HamiMarket>.Instance.OnAndPurchaseSucceed = new AndroidCallBack.AndPurchaseSucceed(AndPurchaseSuccessful);
			CDaemon<HamiMarket>.Instance.OnAndPurchaseFail = new AndroidCallBack.AndPurchaseFail(AndPurchaseFailed);
			CDaemon<HamiMarket>.Instance.AndQueryCallback = new AndroidCallBack.AndQueryHanlder(QueryProductSuccess);
			CDaemon<HamiMarket>.Instance.AndQueryCallback_Single = new AndroidCallBack.AndQueryHanlder_Single(QueryProductSuccess_Single);
			CDaemon<HamiMarket>.Instance.AndQueryFailCallback = new AndroidCallBack.AndQueryFail(QueryProductFail);
			PayWith = PaymentKind.Hami;
		}
		else if (ePayment == PaymentKind.TWM)
		{
			// initialize
			Debug.Log("AndroidStoreManager: pay with TWM billing");
			CDaemon<TWMStoreIAP>.Instance.Initialize();
			SearhcItemByList = new FnSearchItemByList(CDaemon<TWMStoreIAP>.Instance.QueryProduct);
			CDaemon<TWMStoreIAP>.Instance.OnAndPurchaseSucceed = new AndroidCallBack.AndPurchaseSucceed(AndPurchaseSuccessful);
			CDaemon<TWMStoreIAP>.Instance.OnAndPurchaseFail = new AndroidCallBack.AndPurchaseFail(AndPurchaseFailed);
			CDaemon<TWMStoreIAP>.Instance.AndQueryCallback = new AndroidCallBack.AndQueryHanlder(QueryProductSuccess);
			CDaemon<TWMStoreIAP>.Instance.AndQueryCallback_Single = new AndroidCallBack.AndQueryHanlder_Single(QueryProductSuccess_Single);
			PayWith = PaymentKind.TWM;
		}
		else if (ePayment == PaymentKind.Tstore)
		{
			// initialize
			Debug.Log("AndroidStoreManager: pay with Tstore billing");
			CDaemon<TStoreMediator>.Instance.Initialize();
			SearhcItemByList = new FnSearchItemByList(CDaemon<TStoreMediator>.Instance.QueryProduct);
			CDaemon<TStoreMediator>.Instance.OnAndPurchaseSucceed = new AndroidCallBack.AndPurchaseSucceed(AndPurchaseSuccessful);
			CDaemon<TStoreMediator>.Instance.OnAndPurchaseFail = new AndroidCallBack.AndPurchaseFail(AndPurchaseFailed);
			CDaemon<TStoreMediator>.Instance.AndQueryCallback = new AndroidCallBack.AndQueryHanlder(QueryProductSuccess);
			CDaemon<TStoreMediator>.Instance.AndQueryCallback_Single = new AndroidCallBack.AndQueryHanlder_Single(QueryProductSuccess_Single);
			CDaemon<TStoreMediator>.Instance.AndQueryFailCallback = new AndroidCallBack.AndQueryFail(QueryProductFail);
			PayWith = PaymentKind.Tstore;

		}
		else if (ePayment == PaymentKind.UC)
		{
			Debug.Log("AndroidStoreManager: pay with UC billing");
			SearhcItemByList = new FnSearchItemByList(CDaemon<UCMediator>.Instance.QueryProduct);
			CDaemon<UCMediator>.Instance.OnAndPurchaseSucceed = new AndroidCallBack.AndPurchaseSucceed(AndPurchaseSuccessful);
			CDaemon<UCMediator>.Instance.OnAndPurchaseFail = new AndroidCallBack.AndPurchaseFail(AndPurchaseFailed);
			CDaemon<UCMediator>.Instance.AndQueryCallback = new AndroidCallBack.AndQueryHanlder(QueryProductSuccess);
			CDaemon<UCMediator>.Instance.AndQueryCallback_Single = new AndroidCallBack.AndQueryHanlder_Single(QueryProductSuccess_Single);
			CDaemon<UCMediator>.Instance.AndQueryFailCallback = new AndroidCallBack.AndQueryFail(QueryProductFail);
			PayWith = PaymentKind.UC;
		}
		else if (ePayment == PaymentKind.Baidu)
		{
			Debug.Log("AndroidStoreManager: pay with biadu billing");
			SearhcItemByList = new FnSearchItemByList(CDaemon<BDMediator>.Instance.QueryProduct);
			CDaemon<BDMediator>.Instance.OnAndPurchaseSucceed = new AndroidCallBack.AndPurchaseSucceed(AndPurchaseSuccessful);
			CDaemon<BDMediator>.Instance.OnAndPurchaseFail = new AndroidCallBack.AndPurchaseFail(AndPurchaseFailed);
			CDaemon<BDMediator>.Instance.AndQueryCallback = new AndroidCallBack.AndQueryHanlder(QueryProductSuccess);
			CDaemon<BDMediator>.Instance.AndQueryCallback_Single = new AndroidCallBack.AndQueryHanlder_Single(QueryProductSuccess_Single);
			CDaemon<BDMediator>.Instance.AndQueryFailCallback = new AndroidCallBack.AndQueryFail(QueryProductFail);
			PayWith = PaymentKind.Baidu;
		}
	}
	/// <summary>
	/// Both overloads do nothing when the matching delegate has not been bound.
	/// </summary>
	public void CallSearchItem(string sProductID)
	{
		string sGamesku = sProductID;
		if (null != SearchItem)
		{
			SearchItem(sGamesku);
		}
	}

	public void CallSearchItem(List<string> lstProductID)
	{
		if(null != SearhcItemByList) 
		{
			//Invoke
			SearhcItemByList(lstProductID);
		}
	}
	
	/**
	 * translate platform product id to game product id
	 */
	public string GetGameProductID(string sProductID)
	{
		string sGamesku = sProductID;
		// A reverse lookup: when the ID starts with ProductPrefix, the first mapping whose value
		// equals it yields its key. For example, prefix "pfx." and entry "gold1" → "pfx.gold1"
		// turn "pfx.gold1" into "gold1"; unmatched IDs come back unchanged. An ID shorter than the
		// prefix makes Substring throw ArgumentOutOfRangeException.
		if( sGamesku.Substring(0, ProductPrefix.Length) == ProductPrefix)
		{
			foreach(KeyValuePair<string, string> mapItem in ProductMapping)
			{
				if(sGamesku == mapItem.Value)
				{
					sGamesku = mapItem.Key;
					break;
				}
			}

		}

		Debug.Log("GetGameProductID = " + sGamesku);
		return sGamesku;
	}
}
