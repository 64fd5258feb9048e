/*
 * Holds the delegates that Android payment and order-query results are handed to: one delegate
 * type per outcome, each tagged with the PaymentKind that produced it, with a private field behind
 * a plain get/set property for each. Nothing in this class invokes them. The owner of an instance
 * assigns handlers and calls them, and each setter replaces the previous handler instead of adding
 * to it.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class AndroidCallBack
{
    /// <summary>
    /// Andrid平台 支付成功后通知处理
    /// </summary>
    /// <param name="mapParam"></param>
    public delegate void AndPurchaseSucceed(Game.PaymentKind payment, Dictionary<string, string> mapParam);
    /// <summary>
    /// 购买失败
    /// </summary>
    /// <param name="productID"></param>
    public delegate void AndPurchaseFail(Game.PaymentKind payment, string productID);
    /// <summary>
    /// 查询历史订单回调 已通知服务器的
    /// </summary>
    /// <param name="data"></param>
    public delegate void AndQueryHanlder(Game.PaymentKind payment, string data);
    /// <summary>
    /// 查询订单回调 指定订单查询（未通知服务器）
    /// </summary>
    /// <param name="data"></param>
    public delegate void AndQueryHanlder_Single(Game.PaymentKind payment, string data);
    /// <summary>
    /// 查询订单失败
    /// </summary>
    /// <param name="data"></param>
    public delegate void AndQueryFail(Game.PaymentKind payment, string data);

    /// <summary>
    /// Every backing field starts null and no default handler is assigned, so any code invoking one
    /// must check for null first.
    /// </summary>
    private AndPurchaseSucceed mPurchaseSucceed;
    private AndPurchaseFail mPurchaseFail;
    private AndQueryHanlder mQueryCallback;
    private AndQueryHanlder_Single mQueryCallback_Single;
    private AndQueryFail mQueryFail;

    public AndPurchaseSucceed OnAndPurchaseSucceed
    {
        get { return mPurchaseSucceed; }
        set { mPurchaseSucceed = value; }
    }

    public AndPurchaseFail OnAndPurchaseFail
    {
        get { return mPurchaseFail; }
        set { mPurchaseFail = value; }
    }

    public AndQueryHanlder AndQueryCallback
    {
        get { return mQueryCallback; }
        set { mQueryCallback = value; }
    }

    /// <summary>
    /// 指定订单查询
    /// </summary>
    public AndQueryHanlder_Single AndQueryCallback_Single
    {
        get { return mQueryCallback_Single; }
        set { mQueryCallback_Single = value; }
    }

    public AndQueryFail AndQueryFailCallback
    {
        get { return mQueryFail; }
        set { mQueryFail = value; }
    }
}
