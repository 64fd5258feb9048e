/*
 * Holds the shared purchase plumbing. AppStoreCallBack defines the purchase and query delegate
 * types and holds one of each. AppleStore returns an app ID chosen by a settable index.
 * AppStoreManager is an eagerly created singleton that picks payment kinds once in Initialize and
 * sets each one up. Its products, callbacks, queries and purchases all forward to
 * AndroidStoreManger.Instance. DownloadProducts asks the server for product lists, stores them in
 * ServerProductListSet and then queries through the same forwarding path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Game;
using Platform = Game.PlatformKind;

/// <summary>
/// AppStore callBack
/// </summary>
public class AppStoreCallBack
{
    /// <summary>
    /// 購物事件Handler
    /// </summary>
    /// <param name="mapParam"></param>
    /// <param name="error"></param>
    public delegate void PurchaseHanlder(Dictionary<string, string> mapParam, string error);
    /// <summary>
    ///查詢商品Handler
    /// </summary>
    /// <param name="error"></param>
    public delegate void QueryHanlder(string error);
    /// <summary>
    /// Null until assigned; AppStore sets it back to null after each invocation, making the
    /// callback one-shot.
    /// </summary>
    private PurchaseHanlder mPurchaseCallback = null;
    /// <summary>
    /// 購物時的CallBack
    /// </summary>
    public PurchaseHanlder PurchaseCallback
    {
        get { return mPurchaseCallback; }
        set { mPurchaseCallback = value; }
    }

    private QueryHanlder mQueryCallback = null;
    /// <summary>
    /// 查詢時的callBack
    /// </summary>
    public QueryHanlder QueryCallback
    {
        get { return mQueryCallback; }
        set { mQueryCallback = value; }
    }
}

public class AppleStore
{
    /// <summary>
    /// AppIDIndex is not range-checked, so it must stay within the six entries (0 to 5) or AppID
    /// throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] APP_ID_LIST = { "",
                                                   "<APP_ID_1>",
                                                   "",
                                                   "",
                                                   "",
                                                    "<APP_ID_2>"};
    private static int mAppIDIndex = 0;
    public static int AppIDIndex { get { return mAppIDIndex; } set { mAppIDIndex = value; } }
    public static string AppID { get { return APP_ID_LIST[mAppIDIndex]; } }
}

public class AppStoreManager
{
    /// <summary>
    /// Created during type initialization; the private constructor leaves Instance as the only way
    /// to reach it.
    /// </summary>
    private static readonly AppStoreManager mInstance = new AppStoreManager();

    private AppStoreManager()
    {
        
    }
    /// <summary>
    /// 實體
    /// </summary>
    public static AppStoreManager Instance { get { return mInstance; } }
    /// <summary>
    /// 資料的ID->Payment->商品資訊
    /// </summary>
    public Dictionary<PaymentKind, List<AppStore.Product>> ServerProductListSet { get; private set; }

    /// <summary>
    /// Stays null until Initialize fills it.
    /// </summary>
    public List<PaymentKind> PaymentSet { get; private set; }

    private bool mInitialized = false;

    /// <summary>
    /// 是否初始化
    /// </summary>
    public bool Initialized { get { return mInitialized; } set { mInitialized = value; } }
    /// <summary>
    /// 顯示等待頁面
    /// </summary>
    /// <param name="show"></param>
    public void ShowConnectingDialog(bool show,string id)
    {
        // Does nothing when the message handler is absent; show and hide are matched by the id
        // string.
        if (GameApp.Instance.MsgHandler != null) {
            if (show) {
                GameApp.Instance.MsgHandler.ShowConnectingDialog(id);
            }
            else {
                GameApp.Instance.MsgHandler.HideConnectingDialog(id);
            }
        }
    }
    /// <summary>
    /// 區域商品List
    /// </summary>
    public List<AppStore.Product> ProductList
    {
        get
        {
            // Reads AndroidStoreManger's list, not AppStore's, so it depends on which store
            // manager has queried.
            return AndroidStoreManger.Instance.ProductList;
        }
    }

    /// <summary>
    /// 購物Callback
    /// </summary>
    public AppStoreCallBack.PurchaseHanlder PurchaseCallback
    {
        get
        {
            return AndroidStoreManger.Instance.PurchaseCallback;
        }
        set 
        {
            AndroidStoreManger.Instance.PurchaseCallback = value;
        }
    }

    /// <summary>
    /// 查詢Callback
    /// </summary>
    public AppStoreCallBack.QueryHanlder QueryCallback
    {
        get
        {

            return AndroidStoreManger.Instance.QueryCallback;

        }
        set
        {
            AndroidStoreManger.Instance.QueryCallback = value;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize()
    {
        // Runs only once. Android always uses the single AppStore kind, and other platforms take
        // their kinds from game settings by operator and platform.
        if (!mInitialized)
        {
            if (GameApp.Instance.Platform == Platform.Android)
            {
                PaymentSet = new List<PaymentKind>();
                PaymentSet.Add(PaymentKind.AppStore);
            }
            else
            {
                PaymentSet = CommonData.Instance.GameSettings.OperatorPayments(GameApp.Instance.Operator, GameApp.Instance.Platform);
            }

            // _InitMode has no case for AppStore, so on Android this loop only logs.
            foreach (PaymentKind kind in PaymentSet)
            {
                _InitMode(kind);
            }
            // Set only after every kind is set up, so an exception in _InitMode leaves Initialize
            // retryable.
            mInitialized = true;
        }
    }

    /// <summary>
    /// 除錯使用
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void DebugPayment()
    {

        // Runs only in editor builds, because calls to a Conditional("UNITY_EDITOR") method are
        // compiled out elsewhere.
        string[] paymentList = new string[PaymentSet.Count];
        for (int i = 0; i < paymentList.Length; i++)
        {
            paymentList[i] = PaymentSet[i].ToString();
        }
        Debug.Log("AppStoreManager.Init payments = " + string.Join(", ", paymentList));

    }

    /// <summary>
    /// _Init Mode
    /// </summary>
    /// <param name="payment"></param>
    private void _InitMode(PaymentKind payment)
    {
        Debug.Log(string.Format("AppStoreManager._InitMode mode = {0}", payment));
        // Each handled kind is marked enabled, selected and initialized. Because each case calls
        // SetPaymentMethod, the last handled kind in PaymentSet stays selected. Google also copies
        // its public key, and Hami sets its product key prefix.
        switch (payment)
        {
            case PaymentKind.Google:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.Google] = true;
                GooglePlayIAB.PublicKey = GooglePlay.PublicKey;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.Google);
                AndroidStoreManger.Instance.Initialize(null);
                break;
        	case PaymentKind.Hami:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.Hami] = true;
                HamiMarket.PreProductKey = "com.Hami.AceWarriors";
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.Hami);
                AndroidStoreManger.Instance.Initialize(null);
                break;
            case PaymentKind.TWM:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.TWM] = true;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.TWM);
                AndroidStoreManger.Instance.Initialize(null);
                break;
            case PaymentKind.Tstore:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.Tstore] = true;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.Tstore);
                AndroidStoreManger.Instance.Initialize(null);
                break;
            case PaymentKind.UC:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.UC] = true;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.UC);
                AndroidStoreManger.Instance.Initialize(null);
                break;
        }
    }

    /// <summary>
    /// 送網路訊息拿商品
    /// </summary>
    public void DownloadProducts()
    {
        // The handler is set before the request is sent and replaced on every call. It expects the
        // reply to be an AppStoreProductsMsg and then starts the product query.
        GameApp.Instance.MsgHandler.Listener.OnGetAppStoreProducts = (WebMsg msg) =>
        {
            AppStoreProductsMsg serverProductListMsg = msg as AppStoreProductsMsg;
            ServerProductListSet = serverProductListMsg.m_mapProductList;
            //接著查詢區域商品
            QueryProducts();
        };
        GameApp.Instance.MsgHandler.GetAppStoreProducts();
    }

    /// <summary>
    /// 設置付款方式
    /// </summary>
    /// <param name="kind"> 付款方式</param>
    public void SetPaymentMethod(PaymentKind kind)
    {
        // This and the methods below only forward to AndroidStoreManger.Instance.
        AndroidStoreManger.Instance.SetPaymentMethod(kind);
    }
    /// <summary>
    /// 查詢商品
    /// </summary>
    public void QueryProducts()
    {
        AndroidStoreManger.Instance.QueryProducts();
    }

    /// <summary>
    /// 買東西
    /// </summary>
    /// <param name="itemID"></param>
    public void PurchaseItem(string itemID)
    {
        AndroidStoreManger.Instance.PurchaseItem(itemID);
    }

    public void OnPurchaseVerifyFinish()
    {
        AndroidStoreManger.Instance.OnPurchaseVerifyFinish();
    }
}
