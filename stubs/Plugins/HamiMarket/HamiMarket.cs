// Stand-in of the Hami Market (Chunghwa Telecom) billing wrapper (HamiMarket): there is no device and no Hami
// client, so a price query finds nothing (the server prices stay), every purchase fails unpaid with the
// purchase-failed text 5000615 and the update check has no result. It never reports a purchase of its own; only a
// test's own call of OnAndPurchaseSucceed can.
// It names the game's AndroidCallBack delegates and Game.PaymentKind, so it compiles with the game's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hami Market billing, as AndroidStoreManger and GameApp drive it (CDaemon&lt;HamiMarket&gt;): no billing here.
/// </summary>
public class HamiMarket : MonoBehaviour
{
    /// <summary>
    /// Prefix of the market's product IDs; AppStoreManager sets it.
    /// </summary>
    public static string PreProductKey = string.Empty;

    public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed;
    public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail;
    public AndroidCallBack.AndQueryHanlder AndQueryCallback;
    public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single;
    public AndroidCallBack.AndQueryFail AndQueryFailCallback;

    /// <summary>
    /// Binding to the Hami client: there is none.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("HamiMarket: Hami Market is not available");
    }

    /// <summary>
    /// Finds no local price: answers with an empty batch, so the server prices are kept.
    /// </summary>
    public void QueryProduct(string productID)
    {
        _AnswerNothingFound();
    }

    public void QueryProduct(List<string> lstProductID)
    {
        _AnswerNothingFound();
    }

    /// <summary>
    /// No purchase can be made: reports it failed, unpaid.
    /// </summary>
    public void PurchaseItem(string productID)
    {
        Debug.Log("HamiMarket: cannot buy " + productID + ", Hami Market is not available");
        if (OnAndPurchaseFail != null)
        {
            OnAndPurchaseFail(Game.PaymentKind.Hami, "5000615");
        }
    }

    /// <summary>
    /// The Hami client's update check; with no client there is no result (0).
    /// </summary>
    public int checkUpdate()
    {
        return 0;
    }

    private void _AnswerNothingFound()
    {
        if (AndQueryCallback != null)
        {
            AndQueryCallback(Game.PaymentKind.Hami, string.Empty);
        }
    }
}
