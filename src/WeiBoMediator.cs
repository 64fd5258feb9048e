/*
 * Offers Weibo login and sharing, with results delivered through stored callbacks, while the
 * plugin calls are local stubs. Login and Share store the caller's callback and then call the
 * stub, which invokes it at once: login with Fail and share with OK, both carrying
 * "WEIBO_ENABLED==false". The OnWeibo methods turn incoming messages into an EventResult and route
 * it through HandleCallBack to the login or share callback. The user ID and token always read as
 * empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeiBoMediator : CDaemon<WeiBoMediator> {

    #region WeiBo Plugin interface
    private static void WeiboLogin() {
        // Runs synchronously, so the callback passed to Login is called before Login returns.
        CDaemon<WeiBoMediator>.Instance.LoginCallback(new WeiBoMediator.EventResult(WeiBoMediator.Result.Fail, "WEIBO_ENABLED==false"));

    }
    private static string WeiboGetUserID() {
		return string.Empty;
    }
    private static string WeiboGetUserToken() {
		return string.Empty;
    }
    /// <summary>
    /// The text and image data are not used; the share is reported as OK.
    /// </summary>
    private static void WeiboShare(string shareString, byte[] data, int dataSize) {
        CDaemon<WeiBoMediator>.Instance.ShareCallback(new WeiBoMediator.EventResult(WeiBoMediator.Result.OK, "WEIBO_ENABLED==false"));
    }
    #endregion

    public enum EventType {
        Login,
        Share
    }
    public sealed class EventResult {
        public Result m_Result;
        public string m_Data = string.Empty;

        public EventResult(Result result, string data) {
            m_Result = result;
            m_Data = data;
        }
    }
    private Action<EventResult> m_LoginCallback;
    /// <summary>
    /// The getter substitutes a do-nothing delegate when none is set, so invoking it never makes a
    /// null call. Assigning null brings that default back on the next read.
    /// </summary>
    public Action<EventResult> LoginCallback {
        get {
            if (null == m_LoginCallback) {
                m_LoginCallback = (result) => { };
            }
            return m_LoginCallback;
        }
        set {
            m_LoginCallback = value;
        }
    }
    private Action<EventResult> m_ShareCallback;
    public Action<EventResult> ShareCallback {
        get {
            if (null == m_ShareCallback) {
                m_ShareCallback = (result) => { };
            }
            return m_ShareCallback;
        }
        set {
            m_ShareCallback = value;
        }
    }


    /// <summary>
    /// Cast to int for the login JSON, so these numbers are part of that payload.
    /// </summary>
    public enum Result {
        OK = 0,
        Cancel = 1,
        Fail = 2,
        AppNotSupport = 3,
        AppNull = 4,
    }


    void Start() {
    }

    public string uid {
        get { return WeiboGetUserID(); }
    }
    public string token {
        get { return WeiboGetUserToken(); }
    }
    /// <summary>
    /// Login
    /// </summary>
    /// <param name="callback"></param>
    public void Login(Action<EventResult> callback) {
        UnityEngine.Debug.Log("Start Weibo Login");
        // Must come before WeiboLogin, because the stub reports through LoginCallback immediately.
        LoginCallback = callback;
        WeiboLogin();
    }
    /// <summary>
    /// Share
    /// </summary>
    /// <param name="text"></param>
    /// <param name="texture"></param>
    public void Share(UnityEngine.Texture2D texture, string text, Action<EventResult> callback) {
        UnityEngine.Debug.Log("Start Weibo Share");
        ShareCallback = callback;
        // EncodeToPNG needs a texture that is readable from script.
        byte[] im = texture.EncodeToPNG();
        WeiboShare(text, im, im.Length);
    }

    // From Java

    private void OnWeiboLoginEnd() {
        Result result = Result.Cancel;
        // OK needs both a non-empty ID and a non-empty token. With the stubs both are empty, so
        // this reports Cancel.
        if (!string.IsNullOrEmpty(WeiboGetUserID()) && !string.IsNullOrEmpty(WeiboGetUserToken())) {
            result = Result.OK;
        }
        var dict = new Dictionary<string, object>();
        dict["result"] = (int)result;
        dict["user_id"] = WeiboGetUserID() != null ? WeiboGetUserID() : string.Empty;
        dict["user_token"] = WeiboGetUserToken() != null ? WeiboGetUserToken() : string.Empty;
        // The data is JSON such as {"result":1,"user_id":"","user_token":""}.
        HandleCallBack(EventType.Login, result, MiniJSON.Json.Serialize(dict));
    }
    private void OnWeiboShareOK(string data) {
        HandleCallBack(EventType.Share, Result.OK, data);
    }
    private void OnWeiboShareCancel(string data) {
        HandleCallBack(EventType.Share, Result.Cancel, data);
    }
    private void OnWeiboShareFail(string data) {
        HandleCallBack(EventType.Share, Result.Fail, data);
    }
    private void OnWeiboShareNotSupport(string data) {
        HandleCallBack(EventType.Share, Result.AppNotSupport, data);
    }
    private void OnWeiboShareNotApp(string data) {
        HandleCallBack(EventType.Share, Result.AppNull, data);
    }
    void HandleCallBack(EventType eventType, Result result, string data) {
        // Indexed by EventType value, so the array order must match the enum: Login is 0 and Share
        // is 1.
        var callbacks = new Action<EventResult>[]{
            LoginCallback,
            ShareCallback,
        };
        callbacks[(int)eventType](new EventResult(result, data));
        for (int i = 0; i < callbacks.Length; ++i) {
            callbacks[i] = null;
        }
    }
}
