// Stand-in of the Google Play in-app billing wrapper (GooglePlayIAB): there is no device and no Google Play, so
// setup never finishes, a price query finds nothing (the server prices stay) and every purchase fails unpaid with
// the purchase-failed text 5000615. It never reports a purchase of its own; only a test's own call of
// OnAndPurchaseSucceed can.
// It names the game's AndroidCallBack delegates and Game.PaymentKind, so it compiles with the game's code.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Google Play billing, as AndroidStoreManger drives it (CDaemon&lt;GooglePlayIAB&gt;): no billing here.
/// </summary>
public class GooglePlayIAB : MonoBehaviour
{
    /// <summary>
    /// The licence key purchases would be checked with; AppStoreManager sets it from GooglePlay.PublicKey.
    /// </summary>
    public static string PublicKey = string.Empty;

    /// <summary>
    /// Called when billing setup has finished; setup never finishes here.
    /// </summary>
    public Action onEventSetupFinished;

    public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed;
    public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail;
    public AndroidCallBack.AndQueryHanlder AndQueryCallback;
    public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single;
    public AndroidCallBack.AndQueryFail AndQueryFailCallback;

    /// <summary>
    /// Billing setup: there is no Google Play to bind to.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("GooglePlayIAB: Google Play billing is not available");
    }

    /// <summary>
    /// Finds no local price: answers with an empty batch, so the server prices are kept.
    /// </summary>
    public void queryProduct(string productID)
    {
        _AnswerNothingFound();
    }

    public void queryProduct(List<string> lstProductID)
    {
        _AnswerNothingFound();
    }

    /// <summary>
    /// No purchase can be made: reports it failed, unpaid.
    /// </summary>
    public void PurchaseItem(string productID)
    {
        Debug.Log("GooglePlayIAB: cannot buy " + productID + ", Google Play billing is not available");
        if (OnAndPurchaseFail != null)
        {
            OnAndPurchaseFail(Game.PaymentKind.Google, "5000615");
        }
    }

    private void _AnswerNothingFound()
    {
        if (AndQueryCallback != null)
        {
            AndQueryCallback(Game.PaymentKind.Google, string.Empty);
        }
    }
}
