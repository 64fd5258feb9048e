using System.Collections.Generic;

/// <summary>
/// A store that sells the server's products through a platform's billing: what AppStoreManager
/// uses of the store it forwards to. Each callback is called once and then cleared; an error
/// code of "" means success.
/// </summary>
public interface IAppStore
{
    /// <summary>
    /// The products of the current payment, with local prices once queried.
    /// </summary>
    List<AppStore.Product> ProductList { get; }

    AppStoreCallBack.PurchaseHanlder PurchaseCallback { get; set; }

    AppStoreCallBack.QueryHanlder QueryCallback { get; set; }

    /// <summary>
    /// Asks the platform for local prices; answers through QueryCallback.
    /// </summary>
    void QueryProducts();

    /// <summary>
    /// Buys one product of ProductList; answers through PurchaseCallback.
    /// </summary>
    void PurchaseItem(string itemID);

    /// <summary>
    /// Called when the server has checked a purchase.
    /// </summary>
    void OnPurchaseVerifyFinish();
}
