/*
 * Drives App Store in-app purchases as a single Unity component. It takes the AppStore product
 * list from AppStoreManager and asks for localized prices, either from the native side on iPhone
 * or from a delayed fake elsewhere. It also starts purchases. Native code reports back through the
 * public QueryProductSuccess/QueryProductFailed and PurchaseSuccessful/PurchaseFailed methods.
 * Each of these hides the connecting dialog, updates products or records the transaction, then
 * calls the stored callback and clears it. transactingProduct allows only one purchase at a time:
 * PurchaseItem sets it and each purchase outcome clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// 蘋果商店
/// </summary>
public class AppStore : MonoBehaviour,IAppStore
{
    #region 資訊物件

    /// <summary>
    /// 商品資訊物件
    /// </summary>
    public class Product
    {
        /// <summary>
        /// LocalPrice starts equal to the server price, and PriceString starts empty. Both keep
        /// these values until QueryProductSuccess overwrites them for this product's ID.
        /// </summary>
        public Product(string id, int num, int price, Game.PaymentKind ePayment, string icon)
        {
            _ID = id;
            _Num = num;
            _Price = price;
            _LocalPrice = price;
            _PaymentType = ePayment;
            _Icon = icon;
        }

        private int _Num = 0;
        /// <summary>
        /// Stored as float although the constructor takes an int; QueryProductSuccess reads it as
        /// the fallback when a store price cannot be parsed.
        /// </summary>
        private float _Price = 0;
        private Game.PaymentKind _PaymentType;
        private float _LocalPrice = 0;
        private string _ID = string.Empty;
        private string _Icon = string.Empty;
        private string _PriceString = string.Empty;

        /// <summary>
        /// 商品Iap ID
        /// </summary>
        public string ID
        {
            get
            {
                return _ID;
            }
        }
        /// <summary>
        /// 數量
        /// </summary>
        public int Num
        {
            get
            {
                return _Num;
            }
        }
        /// <summary>
        /// 價格
        /// </summary>
        public float Price
        {
            get
            {
                return _Price;
            }
            set
            {
                _Price = value;
            }
        }
        /// <summary>
        /// 圖示
        /// </summary>
        public string Icon { get { return _Icon; } }
        /// <summary>
        /// 商店的價格字串
        /// </summary>
        public string PriceString
        {
            get
            {
                return _PriceString;
            }
            set
            {
                _PriceString = value;
            }
        }

        /// <summary>
        /// 付款方式
        /// </summary>
        public Game.PaymentKind PaymentType
        {
            get
            {
                return _PaymentType;
            }
            set
            {
                _PaymentType = value;
            }
        }

        /// <summary>
        /// 當地價格
        /// </summary>
        public float LocalPrice
        {
            get
            {
                return _LocalPrice;
            }
            set
            {
                _LocalPrice = value;
            }
        }
    }

    /// <summary>
    /// 交易紀錄
    /// </summary>
    public class TransactionRecord
    {
        /// <summary>
        /// 平台
        /// </summary>
        public Game.PaymentKind platform;
        /// <summary>
        /// 時間紀錄
        /// </summary>
        public DateTime time;
        /// <summary>
        /// 商品資訊
        /// </summary>
        public Product product;
        /// <summary>
        /// 交易的Data
        /// </summary>
        public string data;
    }
    #endregion

    #region Variable
      /// <summary>
    /// 查詢完商品後
    /// </summary>
    public bool ProductQueried = false;

    /// <summary>
    /// Holds both one-shot callbacks; the PurchaseCallback and QueryCallback properties below read
    /// and write straight through this object.
    /// </summary>
    private AppStoreCallBack _CallBackSet = new AppStoreCallBack();
    #endregion

    #region IAppStore
    /// <summary>
    /// 目前交易中的Product
    /// </summary>
    private Product transactingProduct;
   
 
    /// <summary>
    /// 未驗證的交易清單
    /// </summary>
    private List<TransactionRecord> nonVerifiedTransactions = null;
    #endregion

    #region DoubleCheckingLock
    /// <summary>
    /// Registered instance, set by Awake, OnEnable or the Instance getter and cleared only by the
    /// same object's OnDestroy.
    /// </summary>
    private static AppStore mInstance = null;
    /// <summary>
    /// 是否有工作中的
    /// </summary>
    public static bool isActive
    {
        get
        {
            return mInstance != null;
        }
    }

    /// <summary>
    /// 全域實體
    /// </summary>
    public static AppStore Instance
    {
        get
        {
            // First looks for an existing AppStore in the scene, and only creates a persistent
            // "__AppStore__" object if none is found.
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(AppStore)) as AppStore;
                if (mInstance == null)
                {
                    GameObject obj = new GameObject("__AppStore__"); //We need a game object
                    DontDestroyOnLoad(obj); //Do this so every game has it (you could just make one every time a game is loaded)
                    // AddComponent runs Awake on the new component, which already assigns
                    // mInstance to it; this assignment stores the same object.
                    mInstance = obj.AddComponent<AppStore>(); //Add the singleton to the game object
                }
            }
            return mInstance;
        }
    }

    /// <summary>
    /// 完成交易的Callback
    /// </summary>
    public AppStoreCallBack.PurchaseHanlder PurchaseCallback
    {
        get
        {
            return _CallBackSet.PurchaseCallback;
        }
        set
        {
            _CallBackSet.PurchaseCallback = value;
        }
    }

    /// <summary>
    /// 查詢商品完的callBack
    /// </summary>
    public AppStoreCallBack.QueryHanlder QueryCallback
    {
        get
        {
            return _CallBackSet.QueryCallback;
        }
        set
        {
            _CallBackSet.QueryCallback = value;
        }
    }

    /// <summary>
    /// 商店的商品列表
    /// </summary>
    public List<Product> ProductList { get; private set; }
    /// <summary>
    /// 未訂交易清單
    /// </summary>
    private List<TransactionRecord> NonVerifiedTransactions { get { return nonVerifiedTransactions; } set { nonVerifiedTransactions = value; } }

    /// <summary>
    /// 在第一次的佔存父類activity或gameobject時呼叫
    /// 建構初始方法，為了重生物件實體的初始化方法
    /// </summary>
    void Awake()
    {
        // The first AppStore to wake becomes the instance and survives scene loads; any later one
        // destroys its whole GameObject, not just the component.
        if (mInstance == null)
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Fixed for recreate resource has null instance 
    /// </summary>
    private void OnEnable()
    {
        // Re-registers a component that is enabled again after mInstance was cleared, so Instance
        // does not create a second object.
        if (mInstance == null)
            mInstance = this;
    }

    void OnDestroy()
    {
        // Only the registered instance clears mInstance, so destroying a duplicate from Awake
        // leaves the live instance in place.
        if (mInstance == this)
            mInstance = null;
    }
    #endregion

    #region OK for call from Native
    /// <summary>
    /// 拿商品
    /// </summary>
    public void DownloadProducts()
    { 
    }
    #endregion
    
    /// <summary>
    /// 查詢商店的商品內容
    /// </summary>
    public void QueryProducts()
    {
        // ServerProductListSet must already be filled, which AppStoreManager.DownloadProducts does
        // before it queries.
        Dictionary<Game.PaymentKind, List<Product>> serverProductList = AppStoreManager.Instance.ServerProductListSet;
        List<Product> tempList = null;
        //for apple productList
        ProductList = serverProductList.TryGetValue(Game.PaymentKind.AppStore, out tempList) ? tempList : new List<Product>();

        if (ProductList.Count > 0)
        {
            // Shown under the id "appStore/queryPrice"; QueryProductSuccess and QueryProductFailed
            // hide it with the same id.
            AppStoreManager.Instance.ShowConnectingDialog(true, "appStore/queryPrice");
            #region Real
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Joins the IDs with '@' in list order, e.g. IDs "a" and "b" give "a@b".
                var builder = new StringBuilder();

                for(int i = 0; i < ProductList.Count; ++i) 
                {
                    if (i > 0)
                    {
                        builder.Append('@');
                    }
                    builder.Append(ProductList[i].ID);
                }
                ServerInterface.QueryProduct(builder.ToString());
            }
            else
            #endregion
            {
                // Invoke looks the method up by name after 2 seconds, so renaming
                // FakingQueryProduct breaks this path silently.
                Invoke("FakingQueryProduct", 2f);
            }
        }
        else
        {
            // The empty-list path shows no dialog and reports success with an empty error string.
            // It also sets ProductQueried, just as a real query would.
            Debug.LogWarning("Empty product list");
            if (QueryCallback != null)
            {
                QueryCallback(string.Empty);
                QueryCallback = null;
            }
            ProductQueried = true; 
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void FakingQueryProduct()
    {
        StringBuilder builder = new StringBuilder();

        for(int i = 0; i < ProductList.Count; ++i) 
        {
            if (i > 0)
            {
                builder.Append('@');
            }
            // Produces the same three-field shape the native query returns, e.g. ID "gem1" with
            // LocalPrice 30 gives "gem1:NT30.00:NT". QueryProductSuccess strips the "NT" prefix
            // again.
            builder.AppendFormat("{0}:NT{1:0.00}:NT", ProductList[i].ID, ProductList[i].LocalPrice);
        }
        Debug.Log(builder.ToString());

        QueryProductSuccess(builder.ToString());
    }

    /// <summary>
    /// 買物
    /// </summary>
    /// <param name="itemID"></param>
    public void PurchaseItem(string itemID)
    {
        // A purchase already in progress makes the new request fail with "5000615". The pending
        // transaction is left untouched.
        if (transactingProduct != null)
        {
            Debug.LogWarning(string.Format("The transaction already existed", itemID));
            if (PurchaseCallback != null)
            {
                PurchaseCallback(new Dictionary<string, string>(), "5000615");
                PurchaseCallback = null;
            }
            return;
        }

        // Exact ID match against the list set by QueryProducts, so QueryProducts must run first.
        transactingProduct = ProductList.FirstOrDefault(x => x.ID == itemID);
        if (transactingProduct != null)
        {
            AppStoreManager.Instance.ShowConnectingDialog(true, "appStore/purchase");
            #region Real
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                ServerInterface.PurchaseItem(itemID);
            }
            else
            #endregion
            {
                // Completes synchronously, so PurchaseCallback fires before PurchaseItem returns.
                FakingPurchase(itemID);
            }
        }
        else
        {
            // An unknown ID reports the same "5000615" code and leaves transactingProduct null, so
            // a later purchase is not blocked.
            Debug.LogWarning(String.Format("{0} does not exist!!!", itemID));
            if (PurchaseCallback != null)
            {
                PurchaseCallback(new Dictionary<string, string>(), "5000615");
                PurchaseCallback = null;
            }
        }
    }

    /// <summary>
    /// 在驗證的時候關閉等待時間提示
    /// </summary>
    public void OnPurchaseVerifyFinish()
    {
        Debug.LogWarning("OnPurchaseVerifyFinish");
        // Hides the same "appStore/purchase" dialog that PurchaseSuccessful also hides, so calling
        // both is harmless.
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
    }

    /// <summary>
    /// 假的購買
    /// </summary>
    /// <param name="itemID"></param>
    public void FakingPurchase(string itemID)
    {
        Debug.LogWarning("FakingPurchase");
        // An empty error string means success; the "editor" store value lets the receiver tell
        // fake results from real "apple" ones.
        Dictionary<string, string> mapParam = new Dictionary<string,string> {
                    { "store", "editor" },
                    { "productId", itemID },
                };
        PurchaseCallback(mapParam, string.Empty);
        PurchaseCallback = null;
        transactingProduct = null;
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
    }

    #region OK for call from Native
    /// <summary>
    /// 失敗Callback(IOS端)
    /// </summary>
    public void PurchaseFailed()
    {
        // Clearing transactingProduct at the end lets PurchaseItem start a new transaction.
        Debug.LogWarning("Failed to purchase");
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
        if (PurchaseCallback != null)
        {
            PurchaseCallback(new Dictionary<string, string>(), "5000615");
            PurchaseCallback = null;
        }

        transactingProduct = null;
    }

    /// <summary>
    /// 成功Callback
    /// </summary>
    /// <param name="code"></param>
    public void PurchaseSuccessful(string code)
    {
        // code is the receipt string from the native side; it is stored as the record's data and
        // passed on unchanged.
        Debug.Log("base4 reciept is " + code);
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
        TransactionRecord transRecord = new TransactionRecord();
        #region Real
        // Records made off iPhone get PaymentKind.None, so they can be told apart from real App
        // Store transactions.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            transRecord.platform = Game.PaymentKind.AppStore;
        }
        else
        #endregion
        {
            transRecord.platform = Game.PaymentKind.None;
        }
        transRecord.time = DateTime.UtcNow;
        // This is null if the native side reports success with no PurchaseItem pending.
        transRecord.product = transactingProduct;
        transRecord.data = code;
        // The list is created lazily; records are only appended here and nothing in this class
        // removes them.
        if (nonVerifiedTransactions == null)
        {
            nonVerifiedTransactions = new List<TransactionRecord>();
        }

        nonVerifiedTransactions.Add(transRecord);
        if (PurchaseCallback != null)
        {
            // The success result carries store "apple" and the receipt code.
            Dictionary<string, string> mapParam = new Dictionary<string, string> 
            {
                        { "store", "apple" },
                        { "code", code },
            };
            PurchaseCallback(mapParam, string.Empty);
            PurchaseCallback = null;
        }
        // Cleared after the callback, so a purchase started from inside the callback is rejected
        // as already existing.
        transactingProduct = null;
    }

    /// <summary>
    /// 查詢商品成功的Callback
    /// </summary>
    /// <param name="data"></param>
    public void QueryProductSuccess(string data)
    {
        Debug.Log("QueryProductSuccess : " + data);
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/queryPrice");
        // Expects entries joined by '@', each shaped "id:priceText:prefix", e.g.
        // "gem1:NT30.00:NT".
        var _counts = data.Split('@');
        foreach (var _product_num in _counts)
        {
            string[] splitList = _product_num.Split(':');
            // Malformed entries with fewer than three fields are skipped without a warning.
            if (splitList.Length < 3)
            {
                continue;
            }

            // Entries whose ID is not in ProductList are ignored.
            Product temp = ProductList.FirstOrDefault(x=>x.ID == splitList[0]);
            if (temp != null)
            {
                // Starts from the server price, so a failed parse leaves LocalPrice equal to
                // Price.
                double priceValue = temp.Price;
                const System.Globalization.NumberStyles styles = System.Globalization.NumberStyles.Number |
                    System.Globalization.NumberStyles.AllowParentheses |
                    System.Globalization.NumberStyles.AllowCurrencySymbol;
                // Cuts off as many leading characters as the third field has, e.g. "NT30.00" with
                // prefix "NT" gives "30.00".
                string priceString = splitList[1].Substring(splitList[2].Length);
                try
                {
                    // Parsed with the current culture; grouping separators, currency symbols and
                    // parentheses are accepted, and "(5.00)" parses as -5.
                    priceValue = double.Parse(priceString, styles);
                }
                catch (FormatException)
                {
                    Debug.LogWarning(string.Format("Unable to parse '{0}' with styles {1}.", priceString, styles.ToString()));
                }
                temp.LocalPrice = (float)priceValue;
                // PriceString keeps the whole second field, prefix included, e.g. "NT30.00".
                temp.PriceString = splitList[1];
            }
        }

        // Set even when no entry matched a product, so it only means that a query result arrived.
        ProductQueried = true;
        if (QueryCallback != null)
        {
            QueryCallback(string.Empty);
            QueryCallback = null;
        }
    }

    /// <summary>
    /// 查詢商品失敗的Call back
    /// </summary>
    /// <param name="data"></param>
    public void QueryProductFailed(string data)
    {
        Debug.Log("AppStore QueryProductFailed : " + data);
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/queryPrice");
        if (QueryCallback != null)
        {
            // "5000617" marks a failed query; ProductQueried is not set on this path.
            QueryCallback("5000617");
            QueryCallback = null;
        }
    }
    #endregion
}
